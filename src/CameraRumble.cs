using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes the camera it sits on. Each of numberOfShakes moves goes to a random offset within
/// shakeAmount * distance (and a random turn within rotationAmount degrees) in 1/speed seconds;
/// every move is weaker by decay. The offsets are undone when the shake ends.
/// </summary>
public class CameraRumble : MonoBehaviour
{
	public enum ShakeType
	{
		CameraMatrix,
		LocalPosition,
	}

	public ShakeType shakeType = ShakeType.LocalPosition;
	public int numberOfShakes = 2;
	public Vector3 shakeAmount = Vector3.one;
	public Vector3 rotationAmount = Vector3.one;
	public float distance = 0.1f;
	public float speed = 50.0f;
	public float decay = 0.2f;
	/// <summary>
	/// Scale of the shake applied to the GUI; the stand-in GUI is not shaken.
	/// </summary>
	public float guiShakeModifier = 1.0f;
	/// <summary>
	/// True: the shake runs on scaled time (stops while the game is paused).
	/// </summary>
	public bool multiplyByTimeScale = true;

	private Vector3 appliedOffset_ = Vector3.zero;
	private Vector3 appliedRotation_ = Vector3.zero;

	public void Shake()
	{
		StopCoroutine( "DoShake" );
		ApplyOffset( Vector3.zero, Vector3.zero );
		StartCoroutine( "DoShake" );
	}

	IEnumerator DoShake()
	{
		float amount = 1.0f;
		for( int i = 0; i < numberOfShakes; i++ )
		{
			Vector3 fromOffset = appliedOffset_;
			Vector3 fromRotation = appliedRotation_;
			Vector3 toOffset = Vector3.Scale( Random.insideUnitSphere, shakeAmount ) * distance * amount;
			Vector3 toRotation = Vector3.Scale( Random.insideUnitSphere, rotationAmount ) * amount;

			float duration = speed > 0.0f ? 1.0f / speed : 0.0f;
			float t = 0.0f;
			while( t < duration )
			{
				t += multiplyByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
				float k = Mathf.Clamp01( t / duration );
				ApplyOffset( Vector3.Lerp( fromOffset, toOffset, k ), Vector3.Lerp( fromRotation, toRotation, k ) );
				yield return null;
			}
			ApplyOffset( toOffset, toRotation );

			amount *= Mathf.Clamp01( 1.0f - decay );
		}

		ApplyOffset( Vector3.zero, Vector3.zero );
	}

	// Replaces the offset applied last time with the new one, leaving any other movement of the
	// camera in place.
	void ApplyOffset( Vector3 offset, Vector3 rotation )
	{
		transform.localPosition += offset - appliedOffset_;
		transform.localEulerAngles += rotation - appliedRotation_;
		appliedOffset_ = offset;
		appliedRotation_ = rotation;
	}
}
