/*
 * Drives the pre-battle preparation panel. OpenGameReady shows it, hooks the main bar's back
 * button and calls SetGameReady, which lays out the background, title, help text and one
 * entry-button group from ClientDataManager's selected game mode, and chooses which team index the
 * panel edits. The team, roster and enemy subpanels are drawn from that shared state, and the sort
 * and character-click handlers change it and redraw them. Pressing start first checks the current
 * team, then runs a mode-specific check on cost, inventory room or tickets, and either sends an
 * enter request or, during a tutorial step, jumps ahead directly. The Resp methods deduct local
 * costs where shown and switch to the dungeon scene or load the arena match popup, and
 * CloseGameReady undoes OpenGameReady's back-button subscription.
 */
using UnityEngine;
using LoadPrefabComplateCB = Magi.LoadAssetbundle.LoadPrefabComplateCB;

public class GameReadyEvent : MonoBehaviour 
{
	#region Magi.인게임 사용 상수 변수 모음
	/// <summary>
	/// Out target of the normal-mode group lookup in SetGameReady; the stage name is shown only
	/// when this lookup and the stage lookup both succeed.
	/// </summary>
	private StageSelectTableManager.STable m_Stage_Select_table; //스테이지 테이블

	/// <summary>
	/// Set from SelectedStage in normal mode, and from the floor's stage ID in infinity mode;
	/// cleared in OnDestroy.
	/// </summary>
	private StageTableManager.CTable m_Stage_Table; //스테이지 테이블
	#endregion
	
	#region editor property
	//적군
	public GameReadyPanel_EnemyGroup enemyFrame;
	
	//팀관리
	public GameReadyPanel_TeamSetup teamSetupFrame;
	
	//팀원
	public GameReadyPanel_TeamGroup teamFrame;
	
	//구입 아이템
	public UIGameReadyBuyItem uiGameReadyBuyItem;
	
	/// <summary>
	/// 스테이지 이름.
	/// </summary>
	public UILabel m_Dungeon_Name_Lb;
	
	/// <summary>
	/// 배경.
	/// </summary>
	public UISprite m_BackGround;
	
	/// <summary>
	/// 모험 티케일 경우 .
	/// </summary>
	public GameObject m_Ticket_Group;
	/// <summary>
	/// 대전을 시작하는 판상 ui 스위치.
	/// </summary>
	public UILabel m_Ticket_Lb;
	/// <summary>
	/// 대전 시작하는 버튼 텍스트/
	/// </summary>
	public UILabel m_Enter_Btn_Lb;
	
	/// <summary>
	/// 제한 티겟트  .
	/// </summary>
	public GameObject m_Limit_Ticket_Group;
	/// <summary>
	/// 대전 시작하는 버튼 텍스트/
	/// </summary>
	public UILabel m_Limit_Enter_Btn_Lb;
	/// <summary>
	/// 제한 티켓 남은수.
	/// </summary>
	public UILabel m_Limit_Remain_Count_Lb;
	
	

	/// <summary>
	/// 티켓 없을 경우 .
	/// </summary>
	public GameObject m_Non_Ticket_Group;
	
	/// <summary>
	/// 대전 시작하는 버튼 텍스트/
	/// </summary>
	public UILabel m_Non_Ticket_Enter_Btn_Lb;
	
	
	//도움말.
	public UILabel helpText;
	/// <summary>
	/// 정렬커서 색상을 저장하는곳.
	/// </summary>
	public Color[] textColor;
	/// <summary>
	/// 정렬 커서를 저장.
	/// </summary>
	private ClientDataManager.SortType teamSortType;// 몬스터 리스트 정렬방식.

	#endregion

	#region 설정변수.
	/// <summary>
	/// 틔토리얼에서 나오는 사운드. 이부분을 사운드 종류에 맞게 퍼블릭으로 두고 칸 을 나눠서 경로를 입력한다.
	/// </summary>
	public string soundPathName = string.Empty;
	#endregion

	#region 참조변수

	/// <summary>
	/// Created lazily through OnSetEffect and LoadCharacterSetEffectPanelCompleteCB; while it is
	/// null, OnSetEffect loads the prefab instead of reopening the frame.
	/// </summary>
	[HideInInspector]
	public UIChainBreakListFrame uiChainBreakListFrame;
	#endregion
	
	#region 색상관련
	//색상상수
	
	//정렬 커서.
	enum ColorIndex
	{
		/// <summary>
		/// These values index textColor: with Type_None at -1, Type_Enable is 0, Type_EnableEdge 1,
		/// Type_Disable 2 and Type_DisableEdge 3, so textColor needs at least four entries for
		/// SetToggleButton.
		/// </summary>
		Type_None = -1,
		Type_Enable,	//Normal,
		Type_EnableEdge,
		Type_Disable,	//Select,
		Type_DisableEdge,
		Type_End,
	};
	#endregion


	#region  Game Ready Start Cycle( Load => Use => Unload )

	/// <summary>
	/// Unity calls Start once, before the first frame the object is active; here it only tells the
	/// lobby manager that this panel has finished loading.
	/// </summary>
	void Start() 
	{		
		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

	/// <summary>
	/// 대전준비 화면 시작 함수.
	/// </summary>
	public void OpenGameReady() 
	{
		// Records this panel as the top one and copies the shared sort type into teamSortType,
		// which UpdateOwnPlayerSortBtn reads to highlight the matching button.
		ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_GameReady;
		teamSortType = ClientDataManager.Instance.Monster_Sort_Type;	// 정렬타입 초기화.
	
		//튜토리얼에서 사용되는 사운드 Ldata.
		AudioClipManager.Instance.LoadSound( soundPathName );
		
		// CloseGameReady removes this handler, so each open must be paired with a close; a second
		// open without a close adds the handler again, and one click would then run
		// OnGameReadyPrevBtn twice.
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnGameReadyPrevBtn;

		gameObject.SetActive(true);
		
		//대전 상대 준비.
		SetGameReady();
		
		//트로리얼 준비가 완료가 되었을 경우.
		if( TutorialManager.Instance.CheckTutorialProgress ) 
		{
			TutorialManager.Instance.CheckTutorial();
		}
		// 로딩화면 끝내기.
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	
	}
	/// <summary>
	/// 대전준비 화면 종료 함수.
	/// </summary>
	public void CloseGameReady()
	{
		// Clears any pending tutorial select step before teardown, then unhooks the back button
		// and hides the main bar.
		if( TutorialManager.Instance.CheckTutorialProgress ) TutorialManager.Instance.ClearSelectEventSequence();
				
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnGameReadyPrevBtn;
		
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);
		
		gameObject.SetActive(false);
	}
	/// <summary>
	/// 대기시간 화면 나가기 함수. 틔토리얼 체크 .
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	private void OnGameReadyPrevBtn(GameObject obj)
	{
		// During a tutorial, going back is allowed when a select step is pending (which is then
		// cleared) or when the tutorial allows main-bar clicks; otherwise a warning is shown and
		// the panel stays open.
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out temp))
				TutorialManager.Instance.ClearSelectEventSequence();
			else if(!TutorialManager.Instance.CheckTutorialMainBarClick)
			{
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(10003002));
				return;
			}
		}
		// Leaving goes through a camera fade whose callback opens the previous panel that
		// ClientDataManager tracks.
		MagiUtil.CameraFadeCB cb = ClientDataManager.Instance.OpenPrevPanel;
		LobbySceneScriptManager.Instance.SetCameraFade(cb);
	}
	
	/// <summary>
	/// 대전준비 시.
	/// </summary>
	private void SetGameReady()
	{
		// All three entry-button groups are hidden first, so that the mode below shows one of
		// them: the ticket group for normal mode, the limit group for arena, time attack and boss
		// attack, and the non-ticket group for infinity and expedition. A mode with no case leaves
		// all three hidden.
		m_Ticket_Group.SetActive(false);	
		m_Limit_Ticket_Group.SetActive(false);	
		m_Non_Ticket_Group.SetActive(false);	
		
		
		// Each case also sets Cur_Select_Team, the team index that CheckGameStart_TeamPlayer,
		// OnTeamPlayerClick and TeamSet read: 0 for normal, time attack and boss attack, 1 for
		// expedition, 2 for arena and 3 for infinity.
		switch( ClientDataManager.Instance.SelectGameMode )
		{
		case ClientDataManager.GameMode.NormalMode:		// 노멀 모드.
			// If the stage lookup fails, the background keeps the sprite it already had.
			if( StageTableManager.Instance.FindStageIDTable( ClientDataManager.Instance.SelectedStage, out m_Stage_Table ) ) 
			{
				m_BackGround.spriteName = m_Stage_Table.backgroundImg;
			}
			
			ClientDataManager.Instance.Cur_Select_Team = 0;
			// The title is set only when both the group lookup and the stage lookup succeed;
			// otherwise m_Dungeon_Name_Lb keeps its previous text.
			if (StageSelectTableManager.Instance.FindStageTable (ClientDataManager.Instance.SelectedStageGroup_Type,
			                                                     ClientDataManager.Instance.SelectedStageGroup_ID,
			                                                     out m_Stage_Select_table) &&
			    StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage,out m_Stage_Table)) 
			{				
				m_Dungeon_Name_Lb.text = MagiStringUtil.GetString(m_Stage_Table.nDest);
			}
			
			helpText.text = string.Empty;				
			m_Ticket_Group.SetActive(true);				
			// Shows 2 as the entry cost, the same number of swords that Check_AdventureConnect
			// requires and RespAdventureConnect deducts.
			m_Ticket_Lb.text = string.Format("{0}", 2.ToString());
			m_Enter_Btn_Lb.text = MagiStringUtil.GetString( 1130001 );
			
			//껌.
			LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
			break;
		case ClientDataManager.GameMode.InfinityMode:
			
			// Infinity, expedition, arena and the mission modes use fixed background sprite names
			// instead of a stage table lookup.
			m_BackGround.spriteName = "bg_infinity";
			ClientDataManager.Instance.Cur_Select_Team = 3;
			
			InfinityTableManager.STable infinity_table = null;
			// When the floor is found, its number is substituted into the title string and
			// SelectedStage is overwritten with the floor's stage ID; a missing stage entry for
			// that ID is only logged.
			if(InfinityTableManager.Instance.FindTable(ClientDataManager.Instance.InfinityFloor, out infinity_table))
			{
				m_Dungeon_Name_Lb.text = MagiStringUtil.GetReplaceString(1112083, "#@Floor@#", ClientDataManager.Instance.InfinityFloor.ToString());
				ClientDataManager.Instance.SelectedStage = infinity_table.stageID;
				if( ! StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out m_Stage_Table))
					MagiDebug.LogError(string.Format("Stage Table not found. {0}", ClientDataManager.Instance.SelectedStage));
			}
			
			helpText.text = string.Empty;				
			m_Non_Ticket_Group.SetActive(true);				
			m_Non_Ticket_Enter_Btn_Lb.text = MagiStringUtil.GetString( 1112081 );
			
			LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
			break;
			
		case ClientDataManager.GameMode.ExpeditionMode:// 원정.
			m_BackGround.spriteName = "bg_expedition";
			
			ClientDataManager.Instance.Cur_Select_Team = 1;
			
			ExpeditionTableManager.CTable expeditionTable = null;
			// The title joins a localized prefix and the expedition stage number with a dash, for
			// example prefix-3 when nStageNo is 3.
			if( ExpeditionTableManager.Instance.FindTableByID(ClientDataManager.Instance.SelectedExpeditionStageLv, out expeditionTable) ) 
			{
				m_Dungeon_Name_Lb.text = string.Format("{0}-{1}", MagiStringUtil.GetString(1010001), expeditionTable.nStageNo.ToString());
			}
			
			helpText.text = MagiStringUtil.GetString( 1010102 );
			m_Non_Ticket_Group.SetActive(true);				
			m_Non_Ticket_Enter_Btn_Lb.text = MagiStringUtil.GetString( 1010115 );	
			
			// 메뉴바.
			LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
			break;
			
		case ClientDataManager.GameMode.ArenaMode: //아레나 모드.
			
			// 배경 이미지.
			m_BackGround.spriteName = "bg_arena";
			
			ClientDataManager.Instance.Cur_Select_Team = 2;
			
			// 제목.
			m_Dungeon_Name_Lb.text = string.Empty;
			
			// 도움말.
			helpText.text = string.Empty;				
			
			m_Limit_Ticket_Group.SetActive(true);				
			m_Limit_Enter_Btn_Lb.text = MagiStringUtil.GetString( 1112063 );	// 대전시작.
			// The remaining arena ticket count replaces the #@Value@# token; Check_ArenaConnect
			// refuses entry when this count is zero or less.
			m_Limit_Remain_Count_Lb.text = MagiStringUtil.GetReplaceString( 1112053, "#@Value@#",  ClientDataManager.Instance.OwnArenaTicket.ToString());				
			
			// 메뉴바.
			LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
			break;
			
		case ClientDataManager.GameMode.TimeAttackMode:
			// 배경 이미지.
			m_BackGround.spriteName = "bg_mission";
			ClientDataManager.Instance.Cur_Select_Team = 0;
			
			// 제목.
			m_Dungeon_Name_Lb.text = MagiStringUtil.GetString(2410001);
			
			// 도움말.
			helpText.text = string.Empty;				
			
			m_Limit_Ticket_Group.SetActive(true);				
			m_Limit_Enter_Btn_Lb.text = MagiStringUtil.GetString( 2410011 );	// 대전시작.
			// Time attack and boss attack share the same button and count strings and differ only
			// in which ticket count fills #@Value@#.
			m_Limit_Remain_Count_Lb.text = MagiStringUtil.GetReplaceString( 2410010, "#@Value@#",  ClientDataManager.Instance.OwnTimeAttackTicket.ToString());				
			
			// 메뉴바.
			LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
			break;
		case ClientDataManager.GameMode.BossAttackMode:
			// 배경 이미지.
			m_BackGround.spriteName = "bg_mission";
			ClientDataManager.Instance.Cur_Select_Team = 0;
			
			// 제목.
			BossAttackTableManager.STable table = null;
			// The title is keyed by BossAttackDay; if no row is found, the label keeps its
			// previous text.
			if(BossAttackTableManager.Instance.FindTable(ClientDataManager.Instance.BossAttackDay, out table))
                m_Dungeon_Name_Lb.text = MagiStringUtil.GetString(table.titleStringID);
			
			// 도움말.
			helpText.text = string.Empty;				
			
			m_Limit_Ticket_Group.SetActive(true);				
			m_Limit_Enter_Btn_Lb.text = MagiStringUtil.GetString( 2410011 );	// 대전시작.
			m_Limit_Remain_Count_Lb.text = MagiStringUtil.GetReplaceString( 2410010, "#@Value@#",  ClientDataManager.Instance.BossAttackTicket.ToString());				
			
			// 메뉴바.
			LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
			break;
		}
		
		// 자신의 캐릭터 정렬버튼 업데이트.
		UpdateOwnPlayerSortBtn();
		
		// Cur_Select_Team is already set at this point, so the team setup and roster panels draw
		// that team. enemyFrame gets Init here but only Refresh in the other methods.
		teamSetupFrame.UpdateTeamGroup();
		teamFrame.UpdatePlayerList();
		enemyFrame.Init();
		
		uiGameReadyBuyItem.Init();
	}
	
	/// <summary>
	/// Shows or hides the panel without re-running SetGameReady; showing it redraws the sort
	/// buttons and subpanels through Refresh.
	/// </summary>
	public void SetActive(bool isSwitch)
	{
		gameObject.SetActive(isSwitch);
		if( isSwitch )
		{
			Refresh();
		}
	}
	
	/// <summary>
	/// Redraws from the current shared state. Unlike SetGameReady, it leaves the mode layout,
	/// titles and buy-item panel untouched and refreshes the enemy panel rather than reinitialising
	/// it.
	/// </summary>
	public void Refresh()
	{
		// 자신의 캐릭터 정렬버튼 업데이트.
		UpdateOwnPlayerSortBtn();
		
		teamSetupFrame.UpdateTeamGroup();
		teamFrame.UpdatePlayerList();
		enemyFrame.Refresh();
	}
	
	/// <summary>
	/// 대전시작 체크.
	/// </summary>
	private bool CheckGameStart_TeamPlayer()
	{
		ClientDataManager.Mon_Info memberTable;
		// True when ClientDataManager finds team info for the current team with argument 1;
		// OnGameReadyGameStart refuses to start otherwise.
		if(ClientDataManager.Instance.Find_All_Monster_TeamInfo(ClientDataManager.Instance.Cur_Select_Team, 1, out memberTable)) return true;

		return false;
	}
	
	#endregion
		
	#region 무기.

	#region 참전 리스트.
	/// <summary>
	/// 전투 캐릭터 리스트 선택시 ...
	/// </summary>
	public void OnTeamPlayerClick(UICharacterIcon player_Item)
	{
		// Ignored while a server request is still pending, so a second click cannot start another
		// slot request.
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) return; 
		

		// A monster for which CheckRemainTeamInfo fails gets a confirm box and no slot change.
		if( ! ClientDataManager.Instance.CheckRemainTeamInfo( player_Item.CharacterItemMonInfo.nMonID ) ) 
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( 
				MessageBoxEvent.Type.Type_Normal,
				MagiStringUtil.GetString( 1120075 ), 
				MessageBoxEvent.MessageBoxType.Type_Confirm);
			
			return;
		}
		// During a tutorial select step whose out flag is false, the slot is cleared locally
		// through RespTeamSlot with slot 0 instead of asking the server.
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out temp))
			{
				if(!temp)
				{
					RespTeamSlot(player_Item.CharacterItemMonInfo.nMonID, 0, false);
					return;
				}
			}
		}
		
		// teamSlot is indexed by Cur_Select_Team, which is 3 in infinity mode, so the icon's array
		// must hold at least four entries there.
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTeamSlotClear
			( 
			 player_Item.CharacterItemMonInfo.nMonID, ClientDataManager.Instance.Cur_Select_Team, 
			 player_Item.CharacterItemMonInfo.teamSlot[ClientDataManager.Instance.Cur_Select_Team], false); // 왼쪽 리스트 팀 표시 삭제 요청.
	}
	#endregion

	#region 캐릭터 정렬.
	/// <summary>
	/// 자산 캐릭터 정렬버튼 맥주어 주기.
	/// </summary>
	private void UpdateOwnPlayerSortBtn()
	{
		// Exactly one of the three sort buttons is on when teamSortType is type, grade or level;
		// any other value turns all three off.
		SetToggleButton(teamFrame.m_Attribute_Sort_Btn, teamFrame.m_Attribute_Sort_Lb, teamSortType.Equals(ClientDataManager.SortType.Type_Type));
		SetToggleButton(teamFrame.m_Grade_Sort_Btn, teamFrame.m_Grade_Sort_Lb, teamSortType.Equals(ClientDataManager.SortType.Type_Grade));
		SetToggleButton(teamFrame.m_Level_Sort_Btn, teamFrame.m_Level_Sort_Lb, teamSortType.Equals(ClientDataManager.SortType.Type_Level));
	}
	/// <summary>
	/// 토글버튼용 차트 삽입용.
	/// </summary>
	/// <param name='toggle'>
	/// Toggle.
	/// </param>
	/// <param name='textLb'>
	/// Text lb.
	/// </param>
	/// <param name='isSwitch'>
	/// Is switch.
	/// </param>
	private void SetToggleButton(UIToggle toggle, UILabel textLb, bool isSwitch)
	{
		toggle.value = isSwitch;
		// When on, the label uses textColor[0] for its colour and textColor[1] for its outline;
		// when off, textColor[2] and textColor[3].
		textLb.color = textColor[ isSwitch ? (int)ColorIndex.Type_Enable		: (int)ColorIndex.Type_Disable ];
		textLb.effectColor = textColor[ isSwitch ? (int)ColorIndex.Type_EnableEdge	: (int)ColorIndex.Type_DisableEdge ];
	}
	/// <summary>
	/// 타입별 순서로 정렬.
	/// </summary>
	public void OnOwnPlayerTypeSortGameReady()
	{
		// Returns early when this sort is already active, so the list is not rebuilt. Otherwise it
		// clears a pending tutorial step, stores the new type in both the local field and
		// ClientDataManager so the two stay equal, re-sorts the roster and then updates the
		// buttons. The level and grade handlers below follow the same steps.
		if( ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Type) ) return;
		
		if(TutorialManager.Instance.CheckTutorialProgress) TutorialManager.Instance.ClearSelectEventSequence();
		
		teamSortType = ClientDataManager.SortType.Type_Type;
		ClientDataManager.Instance.Monster_Sort_Type = teamSortType;
		
		teamFrame.UpdatePlayerList();
		UpdateOwnPlayerSortBtn();
	}
	/// <summary>
	/// 레벨순으로 정렬.
	/// </summary>
	public void OnOwnPlayerLevelSortGameReady()
	{
		if( ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Level))return;
		
		if(TutorialManager.Instance.CheckTutorialProgress) TutorialManager.Instance.ClearSelectEventSequence();
		
		teamSortType = ClientDataManager.SortType.Type_Level;
		ClientDataManager.Instance.Monster_Sort_Type = teamSortType;
		
		teamFrame.UpdatePlayerList();
		UpdateOwnPlayerSortBtn();
	}
	/// <summary>
	/// 등급순으로 정렬.
	/// </summary>
	public void OnOwnPlayerGradeSortGameReady()
	{
		if( ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Grade))return;
		
		if(TutorialManager.Instance.CheckTutorialProgress) TutorialManager.Instance.ClearSelectEventSequence();
		
		teamSortType = ClientDataManager.SortType.Type_Grade;
		ClientDataManager.Instance.Monster_Sort_Type = teamSortType;
		
		teamFrame.UpdatePlayerList();
		UpdateOwnPlayerSortBtn();
	}

	#endregion
	/// <summary>
	/// 팀 셋팅.
	/// </summary>
	private void TeamSet(int monID, int slotNum, bool isSwitch)
	{
		// Writes the slot change into ClientDataManager for the current team, then redraws the
		// team setup and enemy panels from it.
		ClientDataManager.Instance.SetPlayerTeamSlot(monID, ClientDataManager.Instance.Cur_Select_Team, slotNum, isSwitch);
		
		teamSetupFrame.UpdateTeamGroup();
		enemyFrame.Refresh();
	}

	#region 대전 시작하기
	/// <summary>
	/// 대전 시작하기 버튼 함수(대전시작 하기).
	/// </summary>
	public void OnGameReadyGameStart()
	{
		
		// The team check runs before the mode-specific checks, so a failing team check shows its
		// warning even when other requirements also fail.
		if( ! CheckGameStart_TeamPlayer() ) 
		{	
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage( MagiStringUtil.GetString(1000138));
			return;
		}

		// A mode without a case does nothing.
		switch (ClientDataManager.Instance.SelectGameMode) 
		{
		case ClientDataManager.GameMode.NormalMode:			// 노말.
			Check_AdventureConnect();
			break;
		case ClientDataManager.GameMode.InfinityMode:			// 아웃랜드.
			Check_InfinityConnect();
			break;
		case ClientDataManager.GameMode.ExpeditionMode:		// 원정.
			Check_ExpeditionConnect();
			break;
		case ClientDataManager.GameMode.ArenaMode:			// 아레나.
			Check_ArenaConnect();
			break;
		case ClientDataManager.GameMode.TimeAttackMode:		// 타임어택.
			Check_TimeAttackConnect();
			break;
		case ClientDataManager.GameMode.BossAttackMode:		// 보스공략.
			Check_BossAttackConnect();
			break;
		}
	}
	/// <summary>
	/// 모험 시작하는 버톤 체크.
	/// </summary>
	private void Check_AdventureConnect()
	{
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) return; // 아무 것도 받지 않았을때만 Send 할수 있게 함.
		
		// Requires at least 2 swords; if there are fewer, a sword-lack box with OK and cancel is
		// shown and nothing is sent.
		if( ! GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Sword, 2) ) 
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Sword_Lack, MagiStringUtil.GetString( 1102207 ), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			return;
		}
		
		int Add_Player_Max_Count = 1;
		
		// Entry needs room for one more character and one more gear item. With OwnPlayerMax 50 and
		// 50 characters owned, 50 < 51 blocks entry; with 49 owned, 50 < 50 is false and the check
		// passes. The gear check below works the same way with OwnGearMax.
		if( ClientDataManager.Instance.OwnPlayerMax < ( ClientDataManager.Instance.GetAllMonster_List_Count() + Add_Player_Max_Count) ) 
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( 
				MessageBoxEvent.Type.Type_Character_Inv_Lack, 
				MagiStringUtil.GetReplaceString( 10003009, "#@value@#", Add_Player_Max_Count.ToString() ), 
				MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			return;
		}
		
		// 장비 개수에 따라 표시.
		if( ClientDataManager.Instance.OwnGearMax < ( ClientDataManager.Instance.GetGear_List_Count() + Add_Player_Max_Count) ) 
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(
				MessageBoxEvent.Type.Type_Gear_Inv_Lack, 
				MagiStringUtil.GetReplaceString( 10003011, "#@value@#", Add_Player_Max_Count.ToString() ), 
				MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			return;
		}
		
		
		//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
		ClientDataManager.Instance.SetPlay_Team_List();
		
		// Tutorial shortcut: when a select step is pending with its out flag false, the scene
		// changes straight to the dungeon with no server request and no sword deduction. With the
		// flag true, the step is cleared and the normal request is sent.
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out temp))
			{
				if(!temp)
				{
					ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
					TutorialManager.Instance.ClearSelectEventSequence();
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence(); 
			}
		}
		
		
		// No swords are deducted here; RespAdventureConnect subtracts them.
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendAdventureEnter();
	}
	/// <summary>
	/// 원정시작하는 버튼 체크.
	/// </summary>
	private void Check_ExpeditionConnect()
	{
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) return; // 아무 것도 받지 않았을때만 Send 할수 있게 함.
		
		// Same inventory rule as adventure mode, but expedition has no sword cost and builds the
		// battle team list instead of the play team list.
		int Add_Player_Max_Count = 1;
		
		if( ClientDataManager.Instance.OwnPlayerMax < ( ClientDataManager.Instance.GetAllMonster_List_Count() + Add_Player_Max_Count) ) 
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( 
				MessageBoxEvent.Type.Type_Character_Inv_Lack, 
				MagiStringUtil.GetReplaceString( 10003009, "#@value@#", Add_Player_Max_Count.ToString() ), 
				MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			return;
		}
		
		// 장비 개수에 따라 표시.
		if( ClientDataManager.Instance.OwnGearMax < ( ClientDataManager.Instance.GetGear_List_Count() + Add_Player_Max_Count) ) 
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(
				MessageBoxEvent.Type.Type_Gear_Inv_Lack, 
				MagiStringUtil.GetReplaceString( 10003011, "#@value@#", Add_Player_Max_Count.ToString() ), 
				MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			return;
		}
		
		//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
		ClientDataManager.Instance.SetBattlePlayer_Team_List();
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if( TutorialManager.Instance.CheckSelectEventSequence(out temp))
			{
				if(!temp)
				{
					ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
					TutorialManager.Instance.ClearSelectEventSequence();
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence(); 
			}
		}

		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionEnter();
	}
	/// <summary>
	/// 아레나 시작하는 버튼 체크.
	/// </summary>
	private void Check_ArenaConnect()
	{
		
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) return; // 아무 것도 받지 않았을때만 Send 할수 있게 함.

		// A count of zero or less blocks entry with an OK/cancel box.
		if( ClientDataManager.Instance.OwnArenaTicket <= 0 ) 
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Arena_Ticket_Lack, MagiStringUtil.GetString(1120048), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			return;
		}
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out temp))
			{
				if(!temp)
				{
					// In the tutorial shortcut the arena match popup is loaded directly, with the
					// same two steps that RespArenaConnect uses.
					ClientDataManager.Instance.SetBattlePlayer_Team_List();
					LoadPrefabComplateCB cb = LoadArenaMatchPanelComplateCB;
					PrefabManager.Instance.LoadPrefab (string.Empty, "ui/ui_lobby/ui_lobby_arena/panel_arenamatch_ui".ToLower(), System.Guid.Empty, cb);
					
					TutorialManager.Instance.ClearSelectEventSequence();
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence(); 
			}
		}

		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendArenaEnter();
	}
	/// <summary>
	/// 아웃랜드 시작하는 버튼 체크
	/// </summary>
	private void Check_InfinityConnect()
	{
		// Infinity entry has no cost, ticket or inventory check here; only the pending-request
		// guard and the tutorial shortcut apply.
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) return; // 아무 것도 받지 않았을때만 Send 할수 있게 함.
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out temp))
			{
				if(!temp)
				{
					//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
					ClientDataManager.Instance.SetPlay_Team_List();
	            	ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
					TutorialManager.Instance.ClearSelectEventSequence();
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence(); 
			}
		}
		
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendInfinityEnter();
	}
	/// <summary>
	/// 타임어택 시작하는 버튼 체크
	/// </summary>
	private void Check_TimeAttackConnect()
	{
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) return; // 아무 것도 받지 않았을때만 Send 할수 있게 함.
		
		// Unlike arena, a missing ticket shows a warning rather than an OK/cancel box; boss attack
		// below uses the same string.
		if (ClientDataManager.Instance.OwnTimeAttackTicket <= 0) 
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(2410018));
            return;
        }
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out temp))
			{
				if(!temp)
				{
					//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
					ClientDataManager.Instance.SetPlay_Team_List();
					// The tutorial shortcut sets the same fixed SelectedStage as
					// RespTimeAttackConnect, but it does not decrement the ticket count.
					ClientDataManager.Instance.SelectedStage = 401;
	            	ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
					TutorialManager.Instance.ClearSelectEventSequence();
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence(); 
			}
		}
		
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTimeAttackEnter();
	}

	/// <summary>
	/// 보스공략 시작하는 버튼 체크
	/// </summary>
	private void Check_BossAttackConnect()
	{
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) return; // 아무 것도 받지 않았을때만 Send 할수 있게 함.
		
		if (ClientDataManager.Instance.BossAttackTicket <= 0) 
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(2410018));
            return;
        }
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool temp = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out temp))
			{
				if(!temp)
				{
					//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
					ClientDataManager.Instance.SetPlay_Team_List();
	            	ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
					TutorialManager.Instance.ClearSelectEventSequence();
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence(); 
			}
		}

		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendBossAttackEnter();
	}
    #endregion
	
	#endregion
	#region 서버 응답 함수 .
	/// <summary>
	/// 모험 준비 .
	/// </summary>
	public void RespAdventureConnect()
	{
		// The 2 swords checked in Check_AdventureConnect are subtracted here, before SetNextScene.
		GoodsManager.Instance.AddGoodsValue(ItemType.Type_Sword, -2);
		ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
	}
	/// <summary>
	/// 인피니티 준비 .
	/// </summary>
	public void RespInfinityConnect()
	{
		//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
		ClientDataManager.Instance.SetPlay_Team_List();
		// Builds the play team list before switching scenes, as the tutorial shortcut in
		// Check_InfinityConnect does.
		ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
	}
	/// <summary>
	/// 원정 준비 .
	/// </summary>
	public void RespExpeditionConnect()
	{
		// No team list is built here; Check_ExpeditionConnect builds the battle team list before
		// sending.
		ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
	}
	/// <summary>
	/// 아레나 준비 .
	/// </summary>
	public void RespArenaConnect() 
	{		
		// Builds the battle team list and starts loading the arena match popup;
		// LoadArenaMatchPanelComplateCB instantiates it and opens it.
		ClientDataManager.Instance.SetBattlePlayer_Team_List();
		LoadPrefabComplateCB cb = LoadArenaMatchPanelComplateCB;
		PrefabManager.Instance.LoadPrefab (string.Empty, "ui/ui_lobby/ui_lobby_arena/panel_arenamatch_ui".ToLower(), System.Guid.Empty, cb);
	}
	/// <summary>
	/// 타임어택 준비 .
	/// </summary>
	public void RespTimeAttackConnect()
    {
		//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
		ClientDataManager.Instance.SetPlay_Team_List();
        ClientDataManager.Instance.SelectedStage = 401;
		// Decrements the local time attack ticket count that SetGameReady displays.
		ClientDataManager.Instance.OwnTimeAttackTicket--;
        ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
    }

	/// <summary>
	/// 보스어택 준비 .
	/// </summary>
	public void RespBossAttackConnect()
    {
		//로컬 이기 때문에 다른 영웅 에 대한 소팅 들어 있지 않다.
		ClientDataManager.Instance.SetPlay_Team_List();
        ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
    }

	//서버 팀에서 넣어줌
	public void RespTeamSlot(int monID, int slot, bool isSwitch)
	{
		// Any pending tutorial select step is cleared before the slot change is applied.
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			if(TutorialManager.Instance.CheckSelectEventSequence())
				TutorialManager.Instance.ClearSelectEventSequence();
		}
		
		//팀 설정
		TeamSet(monID, slot, isSwitch);
		// After TeamSet updates the data and the team panels, the roster marks the monster as
		// selected or not, matching isSwitch.
		teamFrame.SetSelectGroup(monID, isSwitch);
	}
	
	public void OnSetEffect()
	{
		// The first call loads the popup prefab and returns, and the load callback caches the
		// frame and opens it. Later calls reopen the cached frame.
		if( uiChainBreakListFrame == null )
		{
			LoadPrefabComplateCB cb = LoadCharacterSetEffectPanelCompleteCB;
			PrefabManager.Instance.LoadPrefab (string.Empty, "ui/ui_lobby/ui_lobby_gameready/UIGameReadyChainBreakFrame".ToLower(), System.Guid.Empty, cb);

			return;
		}
		uiChainBreakListFrame.OpenFrame(true);
	}
	#endregion

	private void LoadArenaMatchPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{		
		// The copy is parented under the lobby UI root and reset to its parent's origin at unit
		// scale before its ArenaMatchEvent is opened.
		GameObject popup_prefab = (GameObject)Instantiate(o) as GameObject;
		popup_prefab.transform.parent = LobbySceneScriptManager.Instance.m_UIAc.transform;
		popup_prefab.transform.localPosition = Vector3.zero;
		popup_prefab.transform.localScale = Vector3.one;
		
		ArenaMatchEvent arenaMatchEvent = popup_prefab.GetComponent<ArenaMatchEvent> ();
		arenaMatchEvent.OpenFrame ();
	}
	
	private void LoadCharacterSetEffectPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject popup_prefab = (GameObject)Instantiate(o) as GameObject;
		// Placed the same way as the arena popup, but under the popup root; storing the component
		// lets OnSetEffect reuse this instance.
		popup_prefab.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
		popup_prefab.transform.localPosition = Vector3.zero;
		popup_prefab.transform.localScale = Vector3.one;
		
		uiChainBreakListFrame = popup_prefab.GetComponent<UIChainBreakListFrame>();
		uiChainBreakListFrame.OpenFrame(true);
	}
	
	void OnDestroy( )
	{
		// Unity calls this when the component is destroyed; it drops every reference the component
		// holds.
		m_Stage_Select_table = null;
		m_Stage_Table = null;
		m_Dungeon_Name_Lb = null;
		m_BackGround = null;
		m_Ticket_Group = null;
		m_Ticket_Lb = null;
		m_Enter_Btn_Lb = null;
		m_Limit_Ticket_Group = null;
		m_Limit_Enter_Btn_Lb = null;
		m_Limit_Remain_Count_Lb = null;
		m_Non_Ticket_Group = null;
		m_Non_Ticket_Enter_Btn_Lb = null;
		helpText = null;
		textColor = null;
		uiChainBreakListFrame = null;
		enemyFrame = null;
		teamSetupFrame = null;
		teamFrame = null;
		uiGameReadyBuyItem = null;
	}
}
