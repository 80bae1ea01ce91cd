using UnityEngine;

/// <summary>
/// Shakes its object: for duration seconds each frame puts it at a random offset of up to range
/// units from where it stood, then puts it back.
/// </summary>
public class RandomTweenPosition : MonoBehaviour
{
	public float range = 5.0f;
	public float duration = 0.2f;

	private Vector3 originPosition;
	private float endTime;
	private bool isPlaying;

	public void TweenPlay()
	{
		if(!isPlaying)
		{
			originPosition = transform.localPosition;
		}

		endTime = Time.time + duration;
		isPlaying = true;
	}

	void Update()
	{
		if(!isPlaying)
			return;

		if(Time.time >= endTime)
		{
			transform.localPosition = originPosition;
			isPlaying = false;
			return;
		}

		transform.localPosition = originPosition + new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0f);
	}
}
