/*
 * Plays the title for a chain-break effect as a serializable helper driven by its owner.
 * TitleTween, a coroutine, hides the title, waits tweenStartTime in real time, then shows it and
 * plays its scale tween; TweenComplete then fades it with the alpha tween. Reset rewinds both
 * tweens and hides the object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class UIChainBreakTitle {
	public GameObject obj;
	public float tweenStartTime;
	private TweenScale tweenScale;
	private TweenAlpha tweenAlpha;	// to end

	public UIChainBreakTitle() {}

	public IEnumerator TitleTween() {
		if(tweenScale == null) {
			tweenScale = obj.GetComponent<TweenScale>();
		}
		obj.SetActive(false);

		// The wait uses real time, so a changed Time.timeScale does not affect it.
		float timer = tweenStartTime + Time.realtimeSinceStartup;
		while(timer > Time.realtimeSinceStartup) {
			yield return null;
		}

		obj.SetActive(true);
		tweenScale.PlayForward();
	}

	public void TweenComplete() {
		if(tweenAlpha == null) {
			tweenAlpha = obj.GetComponent<TweenAlpha>();
		}
		tweenAlpha.PlayForward();
	}

	public void Reset() {
		if(tweenScale != null) {
			tweenScale.ResetToBeginning();
		}

		if(tweenAlpha != null) {
			tweenAlpha.ResetToBeginning();
		}

		obj.SetActive(false);
	}

	~UIChainBreakTitle() {
		obj = null;
		tweenScale = null;
		tweenAlpha = null;
	}
}
