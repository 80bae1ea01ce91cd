/*
 * Drives the in-dungeon pause panel: it labels and shows the panel, resumes play, and handles
 * leaving the dungeon. The leave button's label and its action both depend on
 * ClientDataManager.SelectGameMode. Leaving in Arena reports an arena completion to the dungeon
 * server, while other modes reset the panel stack to Expedition or Lobby and send user info.
 */
using UnityEngine;

public class GamePauseEvent : MonoBehaviour {
	public UILabel m_Game_Continue_Btn_Lb;
	public UILabel m_Game_Out_Btn_Lb;
	/// <summary>
	/// Set after the first open, so the labels are filled in only once per instance.
	/// </summary>
	private bool isSetText;

	public void OpenGamePauseManager() {
		if(!isSetText) {
			m_Game_Continue_Btn_Lb.text = MagiStringUtil.GetString((int)MagiStringUtil.eStringIndexDefine.CommonString_Resume);
			switch(ClientDataManager.Instance.SelectGameMode) {
			case ClientDataManager.GameMode.ArenaMode:
			case ClientDataManager.GameMode.TimeAttackMode:
			// These timed or ranked modes label the leave button as giving up; every other mode
			// labels it as exit.
			case ClientDataManager.GameMode.BossAttackMode:	
				m_Game_Out_Btn_Lb.text = MagiStringUtil.GetString((int)MagiStringUtil.eStringIndexDefine.CommonString_GiveUp);
				break;
			default:
				m_Game_Out_Btn_Lb.text = MagiStringUtil.GetString((int)MagiStringUtil.eStringIndexDefine.CommonString_Exit);
				break;
			}
			isSetText = true;
		}
		gameObject.SetActive(true);
	}

	public void CloseGamaPauseManager() {
		gameObject.SetActive(false);
	}

	public void OnGameContinueBtn() {
		// Puts the game clock back to normal speed before the panel hides.
		Time.timeScale = 1.0f;
		CloseGamaPauseManager();
	}

	public void OnGameOutBtn() {
		// Ignores the tap while a server request is still in flight, so a second leave request is
		// never sent on top of one that is pending.
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		if(TutorialManager.Instance.CheckTutorialProgress) {
			DungeonSceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString((int)MagiStringUtil.eStringIndexDefine.ExceptionString_NoExit));
			return;
		}

		switch(ClientDataManager.Instance.SelectGameMode) {
		case ClientDataManager.GameMode.ArenaMode:
			// The play time is cut to whole units before it is sent.
			int _play_time = (int)DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime;
			DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendArenaComplete("2", _play_time, ClientDataManager.Instance.GetPlayTeamMonID, true);
			break;
		case ClientDataManager.GameMode.ExpeditionMode:
			// The previous-panel stack is cleared and then given one target, so the result flow
			// goes back to the expedition panel.
			ClientDataManager.Instance.AllReset_PrevPanel_Value();
			ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Expedition);
			DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
			break;
		default:
			ClientDataManager.Instance.AllReset_PrevPanel_Value();
			ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
			DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
			break;
		}
	}

	private void OnDestroy() {
		m_Game_Continue_Btn_Lb = null;
		m_Game_Out_Btn_Lb = null;
	}
}
