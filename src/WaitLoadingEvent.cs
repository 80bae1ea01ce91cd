/*
 * Loading overlay that starts hidden. Once shown through SetFrame(true), it hides itself after 14
 * seconds unless SetFrame(false) hides it first.
 */
using System.Collections;
using UnityEngine;

public class WaitLoadingEvent : MonoBehaviour
{

	private float delayTime = 14.0f;

	void Awake()
	{
		gameObject.SetActive(false);
	}

	private IEnumerator WaitLoading()
	{
		yield return new WaitForSeconds(delayTime);
		SetFrame(false);
	}

	public void SetFrame(bool bActive)
	{
		bool onTrue = true;
		if (bActive.Equals(false))
		{
			if (gameObject.activeSelf)
			{
				StopCoroutine("WaitLoading");
			}
			gameObject.SetActive(false);
		}
		else if (bActive.Equals(onTrue))
		{
			// When the overlay is already active in the hierarchy, returning here avoids starting
			// a second timeout.
			if (gameObject.activeInHierarchy)
			{
				return;
			}
			gameObject.SetActive(true);
			if (gameObject.activeSelf)
			{
				StartCoroutine("WaitLoading");
			}
		}
	}
}
