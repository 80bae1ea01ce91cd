/*
 * Runs the sleep panel. On load it fills each menu entry from the sleep table and hides itself
 * until opened. Opening hooks the main bar's back button and the patch timer's tick, and SetFrame
 * highlights the entry whose ID matches the running sleep in client data, where zero means no
 * sleep is running. Starting either spends the entry's sword count through a server request or, in
 * a non-quick tutorial step, goes straight to RespStartSleep. Each tick redraws the countdown or,
 * once the end time passes, requests the reward and unhooks itself until CloseReward resets state
 * and hooks it again.
 */
using UnityEngine;
using System;

public class SleepEvent : MonoBehaviour
{
	public UISleepMenu[] menuGroup;
	public GameObject selectGlowObj;
	public GameObject startBtn;
	public UILabel startBtnLb;
	public UILabel startBtnTicketLb;

	public string soundPathName;

	/// <summary>
	/// Index into menuGroup of the highlighted entry, shared by the glow, ticket label, countdown
	/// and the start and reward requests.
	/// </summary>
	private int selectMenuIndex;

	private void Awake()
	{
		startBtnLb.text = MagiStringUtil.GetString(1140023);
		
		SleepTableManager.STable sTable;

		for (int i = 0; i < menuGroup.Length; i++)
		{			
			// Table rows are looked up in menu order starting at 1, so entry i shows row i + 1,
			// and an entry whose row is not found is left unset.
			if (SleepTableManager.Instance.FindTable(i + 1, out sTable))
			{
				menuGroup[i].SetMenu(sTable);
			}
		}

		gameObject.SetActive(false);
		// Reports this panel as loaded only after its menus are built and it has hidden itself.
		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;

	}

	public void OpenSleepEvent()
	{
		ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_Sleep;

		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true);
		// Added here and removed in CloseSleepEvent, so open and close must stay paired or one
		// back press would call OnSleepPrevBtn more than once.
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnSleepPrevBtn;

		AudioClipManager.Instance.LoadSound(soundPathName);
		
		gameObject.SetActive(true);
		SetFrame();

		// UpdateTimer may remove this subscription itself once a reward request is sent.
		PatchManager.Instance.onTimer += UpdateTimer;
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.CheckTutorial();
		}
	}

	public void CloseSleepEvent()
	{
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnSleepPrevBtn;

		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false);
		
		PatchManager.Instance.onTimer -= UpdateTimer;

		if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
		{
			TutorialManager.Instance.ClearSelectEventSequence();
		}

		gameObject.SetActive(false);
	}

	public void SetActive(bool isSwitch)
	{
		gameObject.SetActive(isSwitch);
	}

	private void OnSleepPrevBtn(GameObject obj)
	{
		if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
		{
			TutorialManager.Instance.ClearSelectEventSequence();
		}

		MagiUtil.CameraFadeCB fadeCB = ClientDataManager.Instance.OpenPrevPanel;
		LobbySceneScriptManager.Instance.SetCameraFade(fadeCB);
	}

	public void OnSelectMenu(GameObject obj)
	{
		// Selection is locked while a sleep is running, which is any non-zero ID.
		if (!ClientDataManager.Instance.OwnSleepEnter.Equals(0)) return;

		if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
		{
			TutorialManager.Instance.ClearSelectEventSequence();
		}
		
		// If obj matches no entry, the previous index is kept.
		for (int i = 0; i < menuGroup.Length; i++)
		{
			if (menuGroup[i].obj.Equals(obj))
			{
				selectMenuIndex = i;
				break;
			}
		}

		selectGlowObj.transform.localPosition = menuGroup[selectMenuIndex].obj.transform.localPosition;
		startBtnTicketLb.text = menuGroup[selectMenuIndex].GetTable.nPlayCount.ToString();
	}
	
	public void OnStart()
	{		
		// Ignores presses while a lobby request is already in flight.
		if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

		// The entry's nPlayCount is the number of swords the start costs, and having too few shows
		// an OK/Cancel shortage message and stops here.
		if (!GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Sword,
			menuGroup[selectMenuIndex].GetTable.nPlayCount))
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Sword_Lack, MagiStringUtil.GetString(1102207),
				MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);		// 장검 부족		
			return;
		}

		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isQuick = true;
			// In the tutorial's select step, a non-quick step skips the server and applies the
			// start locally, while a quick step still sends the request below.
			if (TutorialManager.Instance.CheckSelectEventSequence(out isQuick))
			{
				if (!isQuick)
				{
					TutorialManager.Instance.SelectEventSequenceDisable();

					RespStartSleep();

					return;
				}
				
				TutorialManager.Instance.SelectEventSequenceDisable();
			}
		}
		
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendSleepEnter(menuGroup[selectMenuIndex].GetTable.nSleepID);
	}
	
	private void UpdateTimer()
	{
		if (ClientDataManager.Instance.OwnSleepTime <= DateTime.Now)
		{
			bool isReward = CheckSleepReward();
			
			if (isReward)
			{
				// Ticking stops only after a reward request is sent, so with no sleep running the
				// check simply repeats on every tick.
				PatchManager.Instance.onTimer -= UpdateTimer;
			}
			
		}
		else
		{
			SetTimeText();
		}		
	}

	private void SetTimeText()
	{
		if (menuGroup == null) return;
		
		TimeSpan ts = ClientDataManager.Instance.OwnSleepTime - DateTime.Now;
		
		// Only the hours, minutes and seconds parts are shown, so 1h 5m 9s left becomes 01, 05 and
		// 09 after D2 formatting.
		int h = Mathf.Clamp(ts.Hours, 0, 23);
		int m = Mathf.Clamp(ts.Minutes, 0, 60);
		int s = Mathf.Clamp(ts.Seconds, 0, 60);
		
		string hour = string.Format("{0:D2}", h, false);
		string min =  string.Format("{0:D2}", m, false);
		string sec =  string.Format("{0:D2}", s, false);

		if (menuGroup[selectMenuIndex].timerLb != null)
		{
			menuGroup[selectMenuIndex].timerLb.text = MagiStringUtil.GetReplaceString(1140020, "#@Hour@#", hour, "#@Min@#", min, "#@Sec@#", sec);
		}
	}

	private bool CheckSleepReward()
	{
		// Needs both a running sleep and an elapsed end time, so the time check in UpdateTimer is
		// made again here.
		bool isReward = !ClientDataManager.Instance.OwnSleepEnter.Equals(0) &&
		                ClientDataManager.Instance.OwnSleepTime <= DateTime.Now;

		if (isReward)
		{
			LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendSleepReward(menuGroup[selectMenuIndex].GetTable.nSleepID);	
		}
		
		return isReward;
	}
	
	private void SetFrame()
	{
		selectMenuIndex = 0;
		for (int i = 0; i < menuGroup.Length; i++)
		{
			// Highlights the entry matching the running sleep ID and otherwise keeps entry 0.
			if (menuGroup[i].GetTable.nSleepID.Equals(ClientDataManager.Instance.OwnSleepEnter))
			{
				selectMenuIndex = i;
			}
			
			menuGroup[i].Refresh();			
		}
		
		SetTimeText();

		selectGlowObj.transform.localPosition = menuGroup[selectMenuIndex].obj.transform.localPosition;
		startBtnTicketLb.text = menuGroup[selectMenuIndex].GetTable.nPlayCount.ToString();
		// The start button only shows when no sleep is running.
		startBtn.SetActive(ClientDataManager.Instance.OwnSleepEnter.Equals(0));

		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}
	
	// 수면시작
	public void RespStartSleep()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.ClearEventSequence();
		}

		// Hands the selected row to client data, and SetFrame then redraws against the updated
		// state.
		ClientDataManager.Instance.Set_Sleep_Info(menuGroup[selectMenuIndex].GetTable);

		SetFrame();
	}
	
	// 보상수령
	public void CloseReward()
	{
		// Clears the running sleep, sets the end time to now and hooks the tick again, since
		// UpdateTimer removed it when it sent the reward request.
		ClientDataManager.Instance.OwnSleepEnter = 0;
		ClientDataManager.Instance.OwnSleepTime = DateTime.Now;
		PatchManager.Instance.onTimer += UpdateTimer;
		
		SetFrame();
	}

	private void OnDestroy()
	{
		if (PatchManager.Instance != null)
		{
			PatchManager.Instance.onTimer -= UpdateTimer;	
		}

		// References are dropped only after the timer handler has been detached.
		menuGroup = null;

		selectGlowObj = null;

		startBtn = null;

		startBtnLb = null;

		startBtnTicketLb = null;

		soundPathName = null;
	}
}
