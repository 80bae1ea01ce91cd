/*
 * Plays a full-screen chain-break presentation while game time is frozen. Init shows the frame,
 * sets timeScale to 0 and starts the tween coroutines of the tokens and the title; TweenComplete
 * routes a finished tween to the part that owns that object. TweenAlphaComplete starts CloseFrame,
 * which waits exitTime seconds, restores timeScale to 1, triggers the power-up effect, resets the
 * title and tokens and hides the frame.
 */
using UnityEngine;
using System.Collections;

public class UIChainBreak : MonoBehaviour {
	
	public UIChainBreakTitle chainTitle;
	public UIChainBreakToken[] chainTokenArray;
	public float exitTime;
	
	void Awake() {
		gameObject.SetActive(false);
	}
	
	public void Init(ChainBreakTableManager.STable table) {
		gameObject.SetActive(true);
		Time.timeScale = 0.0f;
		for(int i = 0; i < chainTokenArray.Length; i++) {
			if(null != chainTokenArray[i]) {
				// Token i takes entry i of setEffectGroup, clamped to the last entry: with 2
				// entries, tokens 2 and 3 both reuse entry 1.
				chainTokenArray[i].Init(string.Format("{0}", table.setEffectGroup[Mathf.Clamp(i, 0, (table.setEffectGroup.Count - 1))].characterID.ToString()));
				StartCoroutine(chainTokenArray[i].LightTween());
			}
		}
		if(null != chainTitle) {
			StartCoroutine(chainTitle.TitleTween());
		}
	}
	
	#region Tween Function
	public void TweenComplete(GameObject obj) {
		if(chainTitle.obj.Equals(obj)) {
			chainTitle.TweenComplete();
		} else {
			for(int i = 0; i < chainTokenArray.Length; i++) {
				if(chainTokenArray[i].obj.Equals(obj)) {
					chainTokenArray[i].TweenComplete();
					break;
				}
			}
		}
	}
	
	public void TweenAlphaComplete() {
		if(TutorialManager.Instance.CheckTutorialProgress) {
			bool isEnterEvent = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out isEnterEvent)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		StartCoroutine("CloseFrame");
	}
	#endregion
	
	IEnumerator CloseFrame() {
		// Real time is used here because timeScale is still 0.
		float timer = (exitTime + Time.realtimeSinceStartup);
		while(timer > Time.realtimeSinceStartup) {
			yield return null;
		}
		Time.timeScale = 1.0f;
		
		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.powerUpFrame.PowerUpEffect();
		
		if(null != chainTitle) {
			chainTitle.Reset();
		}
		
		for(int i = 0; i < chainTokenArray.Length; i++) {
			if(null != chainTokenArray[i]) {
				chainTokenArray[i].Reset();
			}
		}
		gameObject.SetActive(false);
	}
	
	private void OnDestroy() {
		chainTitle = null;
		chainTokenArray = null;
	}
}
