/*
 * Drives one menu or result-screen button from the MenuIcon it holds. Awake sets the label once
 * from a localized string chosen by the icon type. OnEnable calls RefreshIcon, which updates lock
 * overlays, badge objects and, for the special attendance icon, the button's own visibility from
 * several singleton managers. Clicks arrive through one of several public handlers, so the handler
 * wired to the button decides the scene: OnIconClick serves the lobby, clearing tutorial sequences
 * and opening panels before closing the lobby menu, while the others forward the icon type to a
 * matching result event on the dungeon scene manager. The option panel is loaded on first use
 * through LoadPanelCompleteCB and cached on the lobby manager for later clicks.
 */
using UnityEngine;
using LitJson;

public class UIMenuIcon : MonoBehaviour {
	/// <summary>
	/// Every method dereferences this without a null check, so it must be assigned before Awake
	/// runs; its text, lockObj, newObj and newText members are optional and each is null-checked
	/// where it is used.
	/// </summary>
	public MenuIcon menuIcon;
	void Awake (){
		// The label is written only here, once per component lifetime; icon types without a case,
		// such as the result-screen action and retry icons, keep whatever text they already show.
		// The in-game summon and character icons reuse the same string IDs as the lobby summon and
		// character icons.
		switch(menuIcon.icon){
            case EIcon.Type_Adventure:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000001);
                break;
            case EIcon.Type_Expedition:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1112004);
                break;
            case EIcon.Type_Arena:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1112003);
                break;
            case EIcon.Type_Infinity:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1112002);
                break;
            case EIcon.Type_Sleep:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1140001);
                break;
			case EIcon.Type_EventDungeonSelect:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(2410014);
				break;
            case EIcon.Type_Mission:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000010);
                break;
            case EIcon.Type_Book:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000009);
                break;
            case EIcon.Type_Character:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000011);
                break;
            case EIcon.Type_Friend:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000008);
                break;
            case EIcon.Type_Shop:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000012);
                break;
            case EIcon.Type_Summon:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000015);
                break;
            case EIcon.Type_Attendance:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1116005);
                break;            
            case EIcon.Type_Option:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1009001);
                break;
            case EIcon.Type_Mail:
                if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1101001);
                break;
			case EIcon.Type_InGame_Summon:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000015);
				break;
			case EIcon.Type_InGame_Character:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000011);
				break;
			case EIcon.Type_InGame_Home:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1000016);
				break;
			case EIcon.Type_Arena_Next:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1112058);
				break;
			case EIcon.Type_Arena_Information:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1120073);
				break;
			case EIcon.Type_TimeAttack_Next:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(2410011);
				break;
			case EIcon.Type_Special_Attendance:
				if (menuIcon.text != null) menuIcon.text.text = MagiStringUtil.GetString(1116007);
				break;			
			default:
				break;
		}
	}
	/// <summary>
	/// Runs on every activation, so lock and badge states catch up with changes made while the
	/// button was hidden; Awake has already run by the first activation, so the label is in place
	/// before the first refresh.
	/// </summary>
	void OnEnable(){
		RefreshIcon();
	}

	/// <summary>
	/// Public so other code can force an update without toggling the object. Each case touches only
	/// the objects it null-checks, and icon types without a case are left as they are. For the lock
	/// cases the overlay is made active exactly when CheckCloseContents returns true for the
	/// matching content, so a true result shows the lock.
	/// </summary>
	public void RefreshIcon(){
		switch(menuIcon.icon){
            case EIcon.Type_Expedition:
				if(menuIcon.lockObj != null){
					menuIcon.lockObj.SetActive( ContentActiveTableManager.Instance.CheckCloseContents( ContentActiveTableManager.ActiveContents.Expedition ));
				}
				break;
            case EIcon.Type_Arena:
				if(menuIcon.lockObj != null){
					menuIcon.lockObj.SetActive( ContentActiveTableManager.Instance.CheckCloseContents( ContentActiveTableManager.ActiveContents.Arena ));
				}
				break;
            case EIcon.Type_Infinity:
				if(menuIcon.lockObj != null){
					menuIcon.lockObj.SetActive( ContentActiveTableManager.Instance.CheckCloseContents( ContentActiveTableManager.ActiveContents.Infinity ));
				}
				break;
            case EIcon.Type_Sleep:
				if(menuIcon.lockObj != null){
					menuIcon.lockObj.SetActive( ContentActiveTableManager.Instance.CheckCloseContents( ContentActiveTableManager.ActiveContents.Sleep ));
				}

				// A positive OwnSleepEnter turns the badge on whatever the time check below
				// decides; zero or less hides it.
				if(menuIcon.newObj != null){
					if(ClientDataManager.Instance.OwnSleepEnter > 0)
					{
						// Compared against the local clock. While OwnSleepTime is still ahead, the
						// label changes only if a sleep table exists for the entered ID; if none
						// is found, newText keeps its previous string but the badge is still
						// shown. Once the time has passed, the other string is set without any
						// table lookup.
						if(ClientDataManager.Instance.OwnSleepTime > System.DateTime.Now)
						{
							SleepTableManager.STable table;
							if(SleepTableManager.Instance.FindTable(ClientDataManager.Instance.OwnSleepEnter, out table))
							{
								//构回家时间>当前时间
								if(menuIcon.newText != null) menuIcon.newText.text = MagiStringUtil.GetString(1140024);
							}
						}
						else
						{
							if(menuIcon.newText != null) menuIcon.newText.text = MagiStringUtil.GetString(1140026);
						}
						
						menuIcon.newObj.SetActive(true);
					}	
					else
					{
						menuIcon.newObj.SetActive(false);
					}
				}
				
				break;
			case EIcon.Type_EventDungeonSelect:
				if(menuIcon.lockObj != null){
					// Event dungeon selection uses the same lock rule as the other mode icons,
					// keyed on the Event content.
					menuIcon.lockObj.SetActive( ContentActiveTableManager.Instance.CheckCloseContents( ContentActiveTableManager.ActiveContents.Event ));
				}
				break;
			case EIcon.Type_Mission:
				if(menuIcon.newObj != null){
					menuIcon.newObj.SetActive(MissionManager.Instance.CheckMissionNew);
				}
				break;
			case EIcon.Type_Book:
				if(menuIcon.newObj != null){
					menuIcon.newObj.SetActive(ClientDataManager.Instance.CheckBookNew());
				}
				break;
            case EIcon.Type_Character:
                if (menuIcon.newObj != null)
                {
                    // The badge shows only when the current monster count is larger than the
                    // stored old count, e.g. 12 now against 10 stored shows it, while 10 against
                    // 10 hides it.
                    menuIcon.newObj.SetActive(ClientDataManager.Instance.GetAllMonster_List_Count() > ClientDataManager.Instance.GetOldAllMonsterID_List_Count());
                }
                break;			
			case EIcon.Type_Friend:
				if(menuIcon.newObj != null)
				{
					menuIcon.newObj.SetActive(ClientDataManager.Instance.CheckRecommendFriendNew());
				}
				break;
			case EIcon.Type_Shop:
				if(menuIcon.newObj != null)
				{
					// Either a free character or a free gear being available is enough to show the
					// badge.
					bool bEnable = ShopManager.Instance.CheckFreeGetCharacterTime || ShopManager.Instance.CheckFreeGetGearTime;
					menuIcon.newObj.SetActive(bEnable);
				}
				break;			
			case EIcon.Type_Mail:
				if(menuIcon.newObj != null){
					menuIcon.newObj.SetActive(ClientDataManager.Instance.CheckMailNew);
				}
				break;
			case EIcon.Type_Special_Attendance:
				// Starts false so that a missing SpecialEventManager hides the icon.
				bool bEvningEnable = false;
				if(SpecialEventManager.Instance != null)
					bEvningEnable = SpecialEventManager.Instance.CheckEventEnable;
				// Hides the whole button GameObject, not just a badge; the badge below is set only
				// while the event is enabled, so a hidden button keeps its last badge state.
				this.gameObject.SetActive(bEvningEnable);
				
				if(bEvningEnable && menuIcon.newObj != null)
				{
					// The badge stays up until the event reward has been taken.
					menuIcon.newObj.SetActive(!SpecialEventManager.Instance.CheckEventOnRewarded);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Lobby click handler. Most branches clear any pending tutorial select-event sequence, open
	/// their target and then close the lobby menu; the Character and Mail branches can instead show
	/// a warning and return early, which leaves the menu open and skips the close.
	/// </summary>
	public void OnIconClick (){
		switch(menuIcon.icon){
            case EIcon.Type_Adventure:
            case EIcon.Type_Expedition:
            case EIcon.Type_Arena:
            case EIcon.Type_Infinity:
            case EIcon.Type_Sleep:
			// All six mode buttons share one path: they use the parameterless tutorial check
			// together with SelectEventSequenceDisable, not the clear call the other branches use,
			// and pass this component itself to StartButtonAction so the start action receives the
			// clicked icon.
			case EIcon.Type_EventDungeonSelect:
			{
				//튜토리얼 중일 때, SelectEvent 순서 해제
				if (TutorialManager.Instance.CheckTutorialProgress)
				{
					if (TutorialManager.Instance.CheckSelectEventSequence())		
						TutorialManager.Instance.SelectEventSequenceDisable();
				}

				LobbySceneScriptManager.Instance.m_LobbyEvent.StartButtonAction(this);
				LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
			}
				break;
            case EIcon.Type_Book:
                // If the book panel is already on top, a second click only closes the menu, and
                // only when it is open, instead of reopening the panel.
                if (ClientDataManager.Instance.CurrentTopPanel.Equals(ClientDataManager.Panel_Type.Panel_Book))
                {
                    if (LobbySceneScriptManager.Instance.menuEvent.MenuActive) LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                } else {
					//튜토리얼 해금 요소 처리
					if (TutorialManager.Instance.CheckTutorialProgress)
					{
						bool isUnlock = true;
						if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
						{
							TutorialManager.Instance.ClearSelectEventSequence();
						}
					}

					// OpenBook is handed over as a callback, so the panel opens through
					// SetCameraFade rather than directly, while the menu close follows at once.
					MagiUtil.CameraFadeCB cb = LobbySceneScriptManager.Instance.OpenBook;
                    LobbySceneScriptManager.Instance.SetCameraFade(cb);
                    LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                }
                break;
            case EIcon.Type_Character:
                if (ClientDataManager.Instance.CurrentTopPanel.Equals(ClientDataManager.Panel_Type.Panel_Character))
                {
                    if (LobbySceneScriptManager.Instance.menuEvent.MenuActive) LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                } else {
					// With no monsters at all the character manager is not opened; the warning
					// returns before the tutorial sequence is cleared or the menu is closed.
					if (ClientDataManager.Instance.GetAllMonster_List_Count() <= 0)
                    {
                        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1000168));
                        return;
                    }
										
					//튜토리얼 해금 요소 처리
					if (TutorialManager.Instance.CheckTutorialProgress)
					{
						bool isUnlock = true;
						if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
						{
							TutorialManager.Instance.ClearSelectEventSequence();
						}
					}

					MagiUtil.CameraFadeCB cb = LobbySceneScriptManager.Instance.OpenCharacterManager;
                    LobbySceneScriptManager.Instance.SetCameraFade(cb);
                    LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                }
                break;
            case EIcon.Type_Shop:
                if (ClientDataManager.Instance.CurrentTopPanel.Equals(ClientDataManager.Panel_Type.Panel_Shop))
                {
                    if (LobbySceneScriptManager.Instance.menuEvent.MenuActive) LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                } else
                {
					//튜토리얼 해금 요소 처리
					if (TutorialManager.Instance.CheckTutorialProgress)
					{
						bool isUnlock = true;
						if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
						{
							TutorialManager.Instance.ClearSelectEventSequence();
						}
					}

					// Unlike Book and Character, the shop opens directly without a camera fade and
					// always on the character category.
					LobbySceneScriptManager.Instance.OpenShop(ShopCategory.Type_Character);
					LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                }
                break;
            case EIcon.Type_Mission:
            {
				//튜토리얼 해금 요소 처리
				if (TutorialManager.Instance.CheckTutorialProgress)
				{
					bool isUnlock = true;
					if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
					{
						TutorialManager.Instance.ClearSelectEventSequence();
					}
				}

				// Mission always opens on the daily category.
				LobbySceneScriptManager.Instance.OpenMission(MissionTableManager.MissionCategory.Type_Daily);
				LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
            }
                break;
            case EIcon.Type_Friend:
            {
				//튜토리얼 해금 요소 처리
				if (TutorialManager.Instance.CheckTutorialProgress)
				{
					bool isUnlock = true;
					if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
					{
						TutorialManager.Instance.ClearSelectEventSequence();
					}
				}

				LobbySceneScriptManager.Instance.OpenFriend();
				LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
            }
                break;
            case EIcon.Type_Attendance:
            {
				//튜토리얼 해금 요소 처리
				if (TutorialManager.Instance.CheckTutorialProgress)
				{
					bool isUnlock = true;
					if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
					{
						TutorialManager.Instance.ClearSelectEventSequence();
					}
				}

				LobbySceneScriptManager.Instance.attendanceEvent.ReOpenPanel();
				LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
            }
                break;
			case EIcon.Type_Special_Attendance:
				{
					//튜토리얼 해금 요소 처리
					if (TutorialManager.Instance.CheckTutorialProgress)
					{
						bool isUnlock = true;
						if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
						{
							TutorialManager.Instance.ClearSelectEventSequence();
						}
					}

					LobbySceneScriptManager.Instance.OpenSpecialEvent();
					LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
				}
				break;
            case EIcon.Type_Option:
            {
				//튜토리얼 해금 요소 처리
				if (TutorialManager.Instance.CheckTutorialProgress)
				{
					bool isUnlock = true;
					if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
					{
						TutorialManager.Instance.ClearSelectEventSequence();
					}
				}

				{
					// The first click requests the option panel prefab and the opening happens in
					// LoadPanelCompleteCB; once m_GameOption is cached, later clicks open the
					// existing panel.
					if (LobbySceneScriptManager.Instance.m_GameOption == null)
                    {
                        Magi.LoadAssetbundle.LoadPrefabComplateCB cb = LoadPanelCompleteCB;
                        PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_option_panel/Panel_Game_Option_UI".ToLower(), System.Guid.Empty,cb);
                    }
                    else
                    {
                        LobbySceneScriptManager.Instance.m_GameOption.OpenUIGameOption();
                    }
				}
				LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
            }
                break;
            case EIcon.Type_Mail:
                {
					//튜토리얼 해금 요소 처리
					if (TutorialManager.Instance.CheckTutorialProgress)
					{
						//우편함 해금 처리
						bool isUnlock = true;
						if (TutorialManager.Instance.CheckSelectEventSequence(out isUnlock))
						{
							TutorialManager.Instance.ClearSelectEventSequence();
						}
						else		//튜토리얼에서 해금 이후 부터 우편함 클릭 가능해야 되는데, 아직 해금이 안되었다면 MessageBox 출력해주고 종료.
						{
							// Only reached when the select-event check fails; if the main bar
							// click is already allowed, mail opens normally.
							if (!TutorialManager.Instance.CheckTutorialMainBarClick)
							{
								LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(10003002));
								return;
							}
						}
					}

					// Mail always opens on the Type_Sword category.
					LobbySceneScriptManager.Instance.OpenMail(MailCategory.Type_Sword);
					LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                }
                break;
			default:
                // Icon types without a case, including the in-game ones, still close the menu.
                LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
                break;
		}
	}

	/// <summary>
	/// Result-screen handler for adventure. The same in-game icon types map to a different result
	/// event in each of the handlers below, so a button must be wired to the handler for its scene;
	/// icons without a case do nothing.
	/// </summary>
	public void OnAdventureIconClick (){
		switch (menuIcon.icon) {
		case EIcon.Type_Adventure_Action:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventureOpenRewardBoxFrame ();
			break;
		case EIcon.Type_InGame_Character:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventureCharacterManage ();
			break;
		case EIcon.Type_InGame_Home:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventureHome ();
			break;
		case EIcon.Type_InGame_Summon:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventureSummon ();
			break;
		case EIcon.Type_Adveuture_NextDungeon:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventureNextDungeon ();
			break;
		case EIcon.Type_Adventure_PrevDungeon:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventurePrevDungeon ();
			break;
		case EIcon.Type_Adventure_Retry:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventureTryAgain ();
			break;
		case EIcon.Type_InGame_Back:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OnAdventureBack ();
			break;
		default:
			break;

		}
	}

	/// <summary>
	/// Arena routing has the arena-only next and information entries and no retry case.
	/// </summary>
	public void OnArenaIconClick (){
		switch (menuIcon.icon) {
		case EIcon.Type_Arena_Next:
			DungeonSceneScriptManager.Instance.m_ArenaResultEvent.OnArenaNext ();
			break;
		case EIcon.Type_InGame_Summon:
			DungeonSceneScriptManager.Instance.m_ArenaResultEvent.OnArenaSummon ();
			break;
		case EIcon.Type_InGame_Character:
			DungeonSceneScriptManager.Instance.m_ArenaResultEvent.OnArenaCharacter ();
			break;
		case EIcon.Type_InGame_Home:
			DungeonSceneScriptManager.Instance.m_ArenaResultEvent.OnArenaHome ();
			break;
		case EIcon.Type_InGame_Back:
			DungeonSceneScriptManager.Instance.m_ArenaResultEvent.OnArenaBack ();
			break;
		case EIcon.Type_Arena_Information:
			DungeonSceneScriptManager.Instance.m_ArenaResultEvent.OnArenaInformation ();
			break;
		default:
			break;
		}
	}

    /// <summary>
    /// Expedition routing includes its own action, next and retry icons alongside the shared
    /// in-game ones.
    /// </summary>
    public void OnExpeditionIconClick() {
        switch (menuIcon.icon) {
            case EIcon.Type_Expedition_Action:
                DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OnExpeditionOpenRewardBoxFrame();
            break;
            case EIcon.Type_InGame_Summon:
                DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OnExpeditionSummon();
            break;
            case EIcon.Type_InGame_Character:
                DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OnExpeditionCharacterManage();
            break;
            case EIcon.Type_InGame_Home:
                DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OnExpeditionHome();
            break;
            case EIcon.Type_InGame_Back:
                DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OnExpeditionBack();
            break;
            case EIcon.Type_Expedition_Next:
                DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OnExpeditionNext();
            break;
            case EIcon.Type_Expedition_Retry:
                DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OnExpeditionTryAgain();
            break;
            default:
            break;
        }        
    }

	/// <summary>
	/// Infinity routing has next and retry but no action icon case, unlike adventure and
	/// expedition.
	/// </summary>
	public void OnInfinityIconClick (){
		switch (menuIcon.icon) {
		case EIcon.Type_InGame_Summon:
			DungeonSceneScriptManager.Instance.m_InfinityResultEvent.OnInfinitySummon ();
			break;
		case EIcon.Type_InGame_Character:
			DungeonSceneScriptManager.Instance.m_InfinityResultEvent.OnInfinityCharacterManage ();
			break;
		case EIcon.Type_InGame_Home:
			DungeonSceneScriptManager.Instance.m_InfinityResultEvent.OnInfinityHome ();
			break;
		case EIcon.Type_InGame_Back:
			DungeonSceneScriptManager.Instance.m_InfinityResultEvent.OnInfinityBack ();
			break;
		case EIcon.Type_Infinity_Next:
			DungeonSceneScriptManager.Instance.m_InfinityResultEvent.OnInfinityNext ();
			break;
		case EIcon.Type_Infinity_Retry:
			DungeonSceneScriptManager.Instance.m_InfinityResultEvent.OnInfinityTryAgain ();
			break;
		default:
			break;			
		}		
	}

	/// <summary>
	/// Time attack routing has a next case but no retry.
	/// </summary>
	public void OnTimeAttackIconClick (){
		switch (menuIcon.icon) {
		case EIcon.Type_InGame_Summon:
			DungeonSceneScriptManager.Instance.m_TimeAttackResultEvent.OnTimeAttackSummon ();
			break;
		case EIcon.Type_InGame_Character:
			DungeonSceneScriptManager.Instance.m_TimeAttackResultEvent.OnTimeAttackCharacter ();
			break;
		case EIcon.Type_InGame_Home:
			DungeonSceneScriptManager.Instance.m_TimeAttackResultEvent.OnTimeAttackHome ();
			break;
		case EIcon.Type_InGame_Back:
			DungeonSceneScriptManager.Instance.m_TimeAttackResultEvent.OnTimeAttackBack ();
			break;
		case EIcon.Type_TimeAttack_Next:
			DungeonSceneScriptManager.Instance.m_TimeAttackResultEvent.OnTimeAttackNext ();
			break;
		default:
			break;	
		}		
	}
	
	/// <summary>
	/// Boss attack routing has a retry case but no next.
	/// </summary>
	public void OnBossAttackIconClick (){
		switch (menuIcon.icon) {
		case EIcon.Type_InGame_Summon:
			DungeonSceneScriptManager.Instance.m_BossAttackResultEvent.OnBossAttackSummon ();
			break;
		case EIcon.Type_InGame_Character:
			DungeonSceneScriptManager.Instance.m_BossAttackResultEvent.OnBossAttackCharacter ();
			break;
		case EIcon.Type_InGame_Home:
			DungeonSceneScriptManager.Instance.m_BossAttackResultEvent.OnBossAttackHome ();
			break;
		case EIcon.Type_InGame_Back:
			DungeonSceneScriptManager.Instance.m_BossAttackResultEvent.OnBossAttackBack ();
			break;
		case EIcon.Type_BossAttack_Retry:
			DungeonSceneScriptManager.Instance.m_BossAttackResultEvent.OnBossAttackTryAgain ();
			break;
		default:
			break;	
		}		
	}

	/// <summary>
	/// Completion callback for the option prefab load; of its arguments only the loaded object o is
	/// used.
	/// </summary>
	void LoadPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        GameObject newgo = GameObject.Instantiate(o) as GameObject;
        // Setting transform.parent keeps the world transform, so the local position and scale are
        // reset afterwards to place the panel at the popup anchor's origin at unit scale.
        newgo.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        newgo.transform.localPosition = Vector3.zero;
        newgo.transform.localScale = Vector3.one;

        // Cached so that OnIconClick skips loading next time; if the prefab lacks UIGameOption the
        // cache stays null and the next click requests the prefab again.
        LobbySceneScriptManager.Instance.m_GameOption = newgo.GetComponent<UIGameOption>();
        if (LobbySceneScriptManager.Instance.m_GameOption != null)
        {
            LobbySceneScriptManager.Instance.m_GameOption.OpenUIGameOption();
        }
    }

	/// <summary>
	/// Passes destruction on to the held MenuIcon and then drops the reference to it.
	/// </summary>
	void OnDestroy(){
		menuIcon.OnDestroy ();
		menuIcon = null;
	}

}
