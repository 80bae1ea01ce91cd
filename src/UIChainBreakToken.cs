/*
 * Plays one chain-break token as a serializable helper. Init sets the icon and plays a position
 * tween. LightTween hides the light, waits lightingStartTime in real time, then shows it with an
 * alpha tween. Reset rewinds both tweens and hides the light, so the token can be played again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class UIChainBreakToken {
	public GameObject obj;
	public UISprite iconSp;
	public GameObject lightObj;
	public float lightingStartTime;
	private TweenPosition tweenPos;
	private TweenAlpha lightTweenAlpha;	// to end

	public UIChainBreakToken() {}

	public void Init(string spriteName) {
		// The tween component is looked up once and then reused by Reset.
		if(tweenPos == null) {
			tweenPos = obj.GetComponent<TweenPosition>();
		}
		
		if(tweenPos != null) {
			tweenPos.PlayForward();
		}
		iconSp.spriteName = spriteName;
	}
	
	public IEnumerator LightTween() {
		if(lightTweenAlpha == null) {
			lightTweenAlpha = lightObj.GetComponent<TweenAlpha>();
		}
		lightObj.SetActive(false);
		
		float timer = lightingStartTime + Time.realtimeSinceStartup;
		while(timer > Time.realtimeSinceStartup) {
			yield return null;
		}
		
		lightObj.SetActive(true);
		lightTweenAlpha.PlayForward();
	}

	public void TweenComplete() {/*nothing*/}

	public void Reset() {
		if(tweenPos != null) {
			tweenPos.ResetToBeginning();
		}

		if(lightTweenAlpha != null) {
			lightTweenAlpha.ResetToBeginning();
		}

		// Only the light is hidden here; the token object keeps its active state.
		lightObj.SetActive(false);
	}

	~UIChainBreakToken() {
		obj = null;
		iconSp = null;
		lightObj = null;
		tweenPos = null;
		lightTweenAlpha = null;
	}
}
