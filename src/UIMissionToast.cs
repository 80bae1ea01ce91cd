/*
 * Shows a mission-clear toast that slides in, holds, slides out and then destroys itself.
 * TweenComplete flips a flag on each call. The first call spawns a completion effect, plays the
 * sound, waits waitTime and reverses the position tween. The next call destroys the object.
 */
using UnityEngine;
using System.Collections;

public class UIMissionToast : MonoBehaviour {
	public GameObject tweenGroup;

	public UILabel titleLb;
	public UILabel textLb;
	public float waitTime;
	public AudioClip audioClip;

	private TweenPosition tweenPosition;
	private bool isTweenComplete = false;

	public void Init(string clearText) {
		if(null != titleLb) {
			titleLb.text	= MagiStringUtil.GetString(1110008);
		}
		if(null != textLb) {
			textLb.text		= clearText;
		}
		if(null != tweenGroup) {
			tweenPosition	= tweenGroup.GetComponent<TweenPosition>();
		}
		// Needs tweenGroup to be set, since tweenPosition is only assigned from it.
		tweenPosition.PlayForward();
	}

	public void TweenComplete() {
		isTweenComplete	= !isTweenComplete;
		StartCoroutine("PanelTweenComplete", isTweenComplete);
	}

	private IEnumerator PanelTweenComplete(bool isComplete) {
		if(true == isComplete) {
			Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB	= LoadEffectCompleteCB;
			PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_lobby_etc/mission_complete".ToLower(), System.Guid.Empty, loadComplateCB);
			if(null != audioClip) {
				NGUITools.PlaySound(audioClip);
			}
			// waitTime is measured in scaled game time.
			yield return new WaitForSeconds(waitTime);
			tweenPosition.PlayReverse();
		}
		else {
			GameObject.Destroy(gameObject);
		}
	}

	private void LoadEffectCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param) {
		GameObject rootObj = null;
		// The effect is placed under the current scene's root; in any other scene mode it is not
		// created.
		if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby)) {
			rootObj	= LobbySceneScriptManager.Instance.m_Root;
		}
		else if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon)) {
			rootObj	= DungeonSceneScriptManager.Instance.m_Root;	
		}
		else {
			return;	
		}
		GameObject effect	= NGUITools.AddChild(rootObj, o, true);
		// Keeps the prefab's own local position relative to the new parent.
		effect.transform.localPosition	= o.transform.localPosition;
		effect.SetActive(true);
	}

	private void OnDestroy() {
		tweenGroup	= null;
		titleLb		= null;
		textLb		= null;
		audioClip	= null;
		tweenPosition	= null;
	}
}
