/*
 * Displays the auto-loop banner with its effect, and ends auto loop when asked. Start waits frame
 * by frame for PrefabManager to exist, then loads the effect and places it under the scene root. A
 * touch opens an OK/Cancel confirmation of type Type_AutoLoop_Cancel. ReleaseAutoLoop turns the
 * item off, refreshes the buff icons, cancels the loop in normal mode, and destroys the effect and
 * this banner.
 */
using UnityEngine;
using System.Collections;

public class UIAutoLoopFrame : MonoBehaviour {
	public UILabel textLb;
	public GameObject coverObj;

	private GameObject effectObj;

	private void Awake() {
		if(textLb != null)
			textLb.text = MagiStringUtil.GetString((int)MagiStringUtil.eStringIndexDefine.UIAutoLoopFrame_Auto);
	}

	private IEnumerator Start() {
		// The prefab request can only be made once the manager singleton exists.
		while(PrefabManager.Instance == null) {
			yield return null;
		}

		Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadEffectCompleteCB);
		PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_etc/continuous_at".ToLower(), System.Guid.Empty, loadComplateCB);
	}

	public void OnTouch() {
		DungeonSceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(
			MessageBoxEvent.Type.Type_AutoLoop_Cancel,	MagiStringUtil.GetString((int)MagiStringUtil.eStringIndexDefine.UIAutoLoopFrame_Cancel),
			MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
	}

	public void SetFullScreenCollider() {
		BoxCollider collider = coverObj.GetComponent<BoxCollider>();
		collider.center = Vector3.zero;
		// The cover collider is resized to 1280 by 720 at its center, so it takes every touch
		// across a screen of that size.
		collider.size = new Vector3(1280.0f, 720.0f, 0.0f);
	}

	public void ReleaseAutoLoop() {
		if(BattleItemManager.Instance != null) {
			// Turning off the item state first means the buff icon refresh below no longer shows
			// the loop icon.
			BattleItemManager.Instance.SetBattleItemState(false, BattleItemType.Type_Auto_Loop, ClientDataManager.Instance.SelectGameMode);
		}

		if(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.buffIconFrame != null) {
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.buffIconFrame.Init();
		}

		switch(ClientDataManager.Instance.SelectGameMode)
		{
		// Only normal mode has a result screen that also holds loop state to cancel.
		case ClientDataManager.GameMode.NormalMode:
			if(DungeonSceneScriptManager.Instance.m_AdventureResultEvent != null) {
				DungeonSceneScriptManager.Instance.m_AdventureResultEvent.CancelAutoLoop();
			}
			break;
		}
		
		if(effectObj != null) {
			Destroy(effectObj);
		}
		Destroy(this.gameObject);
	}

	private void LoadEffectCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param) {
		effectObj = Instantiate(o) as GameObject;
		effectObj.transform.parent = DungeonSceneScriptManager.Instance.m_Root.transform;
		effectObj.transform.localScale = o.transform.localScale;
		effectObj.transform.localPosition = o.transform.localPosition;
	}

	private void OnDestroy() {
		textLb = null;
		effectObj = null;
	}
}
