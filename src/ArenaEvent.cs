/*
 * Drives the arena lobby screen. Four tabs switch between a user info panel, a top rank panel and
 * two lists built from the reward and tier tables. Awake fills the tab and button labels, hides
 * the object and flags loading as done. OpenArena hooks the back button and a timer that refreshes
 * the weekly reset countdown, then starts a coroutine that waits for that flag before showing the
 * chosen tab. CloseArena undoes these hooks and clears the list. Clicking a ranker's info button
 * requests their team, and the team popups are loaded as prefabs on first use and reused after
 * that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Kakera;
using Magi;

[Serializable]
public class UIArenaToggle {
	public UIToggle toggle = null;
	public UILabel titleLb = null;
	
	~UIArenaToggle(  ) {
		toggle = null;
		titleLb = null;
	}
}

public class ArenaEvent : MonoBehaviour {
	
	/// <summary> 토글 버튼 인덱스 </summary>
	public enum ArenaPanelType
	{
		Type_None = -1,	// 최초 타입
		
		/// <summary>
		/// Values 0 to 3 double as indices into toggleGroup, so the order of the tab array must
		/// follow this enum.
		/// </summary>
		Type_UserInfo = 0,	// 내정보
		Type_TopRank,		// 상위 클래스
		Type_RewardInfo,	// 보상 정보
		Type_RankInfo,		// 등급 안내
		
		Type_End	// 최종 타입
	}
	
	/// <summary>
	/// Indices into textColor. Type_Enable to Type_DisableEdge color the tabs here, and
	/// Type_Special and Type_Normal color list rows in ArenaListItem, so textColor needs at least
	/// six entries.
	/// </summary>
	public enum ColorIndex
	{
		Type_None = -1,			// 최초 타입
		
		Type_Enable = 0,		// 타입 사용 가능
		Type_EnableEdge,		// 타입 사용 가능 (Edge)
		Type_Disable,			// 타입 사용 불가
		Type_DisableEdge,		// 타입 사용 불가 (Edge)
		Type_Special,			// 타입 사용 특별
		Type_Normal,			// 타입 사용 일반
		
		Type_End	// 최종 타입
	}
	
	public GameObject tweenGroup = null;
	
	public ArenaPanel_UserInfo arenaUserInfo = null;
	public ArenaPanel_TopRank arenaTopRank = null;
	public ArenaPanel_RewardInfo arenaRewardInfo = null;
	public ArenaPanel_RankInfo arenaRankInfo = null;
	
	public UIArenaToggle[ ] toggleGroup = null;
	public UILabel resetTitleLb = null;
	public UILabel arenaEnterBtnLb = null;
	
	public GameObject listGroup = null;
	/// <summary> 리스트 위치 이동 관련 </summary>
	public UIScrollBar listScrollbar = null;
	public UIScrollView listView = null;
	/// <summary> 리스트 created object </summary>
	public GameObject listGrid = null;
	public GameObject listTopRankItem = null;
	public GameObject listRewardInfoItem = null;
	public GameObject listRankInfoItem = null;
	
	public Color[ ] textColor = null;
	
	private ClientDataManager.Arena_Ranker_Info rankerUserInfo = null;
	/// <summary>
	/// Write-only; OnClickInformationButton also sets the backing field, and OpenTeamInfo does
	/// nothing while it is null.
	/// </summary>
	public ClientDataManager.Arena_Ranker_Info RankerUserInfo {
		set {
			rankerUserInfo = value;
		}
	}
	
	[HideInInspector]
	public ArenaRankerTeamInfo rankerTeamInfo = null;
	[HideInInspector]
	public ArenaRankerTeamInfo_Detail rankerTeamDetailInfo = null;
	
	/// <summary>
	/// Tab built by the next SetArenaPanel; CloseArena resets it to the user info tab.
	/// </summary>
	private ArenaPanelType arenaPanelType = ArenaPanelType.Type_UserInfo;
	public ArenaPanelType SetArenaPanelType {
		set {
			arenaPanelType = value;
		}
	}
	
	/// <summary> 아레나 패널 사용시 아레나 프리팹의 full 패널 loading 완료 여부 </summary>
	private bool isLoadComplete = false;
	private string teamInfoPrefabPath = "ui/ui_lobby/ui_lobby_arena/panel_arena_rankerteamInfo_ui";
	private string teamDetailInfoPrefabPath = "ui/ui_lobby/ui_lobby_arena/panel_arena_rankerteamInfo_detail_ui";
	private static Action arenaTierInfoClickCB = null;
	/// <summary>
	/// Time left until the next Monday 00:00 local time, recomputed by every SeasonEndTimer call.
	/// </summary>
	private TimeSpan seasonEndTimerSpan = new TimeSpan( );

	private List<ArenaListItem> arenaListItem = new List<ArenaListItem>( );

	public string soundPathName = string.Empty;

	/// <summary>
	/// Runs on first activation. It leaves the object inactive until OpenArena, and setting
	/// isLoadComplete releases the SetArenaPanel coroutine.
	/// </summary>
	void Awake(  ) {
		for( int i = 0; i < toggleGroup.Length; ++i ) {
			// Tab titles come from consecutive string IDs, one per toggle in array order.
			toggleGroup[ i ].titleLb.text = MagiStringUtil.GetString( 1120001 + i );
		}

		resetTitleLb.text = MagiStringUtil.GetString( 1120019 );
		arenaEnterBtnLb.text = MagiStringUtil.GetString( 1120021 );

		SeasonEndTimer( );

		gameObject.SetActive( false );
		isLoadComplete = true;
		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

	/// <summary>
	/// Builds the reset countdown label from the time until next Monday midnight, leaving out any
	/// day, hour or minute part that is zero.
	/// </summary>
	void SeasonEndTimer(  ) {
		// Shifts DayOfWeek so Monday is 0 and Sunday is 6. For example, Wednesday (3) gives 2, so
		// AddDays(5) lands on next Monday; on a Monday it gives 0 and a full week.
		int dayOfWeek = ( ( int )DateTime.Now.DayOfWeek + 6 ) % 7;
		DateTime seasonEndDate = DateTime.Today.AddDays( -dayOfWeek + 7 );
		seasonEndTimerSpan = seasonEndDate - System.DateTime.Now;
		int seasonEndSecond = ( int )seasonEndTimerSpan.TotalSeconds;
		
		string day = string.Empty;
		string hour = string.Empty;
		string minute = string.Empty;
		int remainDay = MagiUtil.GetRemainTime_Day( seasonEndSecond );
		if( remainDay > 0 ) {
			day = MagiStringUtil.GetReplaceString( 1112032, "#@Day@#", remainDay.ToString( ) );;
		}
		
		int remainHour = MagiUtil.GetRemainTime_Hour( seasonEndSecond );
		if( remainHour > 0 ) {
			hour = MagiStringUtil.GetReplaceString( 1112033, "#@Hour@#", remainHour.ToString( ) );
		}
		
		int remainMinute = MagiUtil.GetRemainTime_Minute( seasonEndSecond );
		if( remainMinute > 0 ) {
			minute = MagiStringUtil.GetReplaceString( 1112034, "#@Minute@#", remainMinute.ToString( ) );
		}
		
		// Empty parts still leave their separating spaces in the joined text.
		resetTitleLb.text = MagiStringUtil.GetReplaceString( 1120019, "#@Time@#",  string.Format( "{0} {1} {2}", day, hour, minute ) );
	}
	
	/// <summary>
	/// Each call adds one back-button handler and one timer handler, and CloseArena removes one of
	/// each, so the two calls must be paired or the handlers fire twice.
	/// </summary>
	public void OpenArena(  ) {
		ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_Arena;
		ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.ArenaMode;
		
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar( true, ItemType.Type_None );
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnArenaPrevBtn;
		AudioClipManager.Instance.LoadSound( soundPathName );

		gameObject.SetActive( true );
		if( !tweenGroup.activeSelf ) {
			tweenGroup.SetActive( true );
		}

		// The countdown label refreshes on every PatchManager timer tick while the screen is open.
		PatchManager.Instance.onTimer += SeasonEndTimer;

		this.StartCoroutine( "SetArenaPanel" );
	}

	public void CloseArena(  ) {
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnArenaPrevBtn;
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar( false, ItemType.Type_None );
		// Destroys the reward or tier rows so that reopening starts with an empty list.
		DeleteGridList( );

		PatchManager.Instance.onTimer -= SeasonEndTimer;

		arenaPanelType = ArenaPanelType.Type_UserInfo;
		if( null != rankerTeamInfo ) {
			rankerTeamInfo.CloseFrame( );
		}
		
		if( null != rankerTeamDetailInfo ) {
			rankerTeamDetailInfo.CloseFrame( );
		}
		
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Shows or hides the screen and the tween group together, without touching the hooks or lists
	/// that OpenArena and CloseArena manage.
	/// </summary>
	public void SetActive( bool isSwitch ) {
		gameObject.SetActive( isSwitch );
		
		if( !tweenGroup.activeSelf.Equals( isSwitch ) ) {
			tweenGroup.SetActive( isSwitch );
		}
	}
	
	/// <summary>
	/// Waits for Awake's flag, highlights the tab matching arenaPanelType and builds that panel. It
	/// then dismisses the wait-loading frame and opens the reward alarm if the own arena info marks
	/// a reward as ready.
	/// </summary>
	IEnumerator SetArenaPanel(  ) {		
		while( false == isLoadComplete ) {
			yield return null;
		}

		for( int i = 0; i < toggleGroup.Length; ++i ) {
			SetToggleButton( toggleGroup[ i ], i.Equals( ( int )arenaPanelType ) );
		}
		
		SetArenaPanel( arenaPanelType );
		listScrollbar.value = 0.0f;
		
		if( TutorialManager.Instance.CheckTutorialProgress ) {
			TutorialManager.Instance.CheckTutorial( );
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );

		if( ClientDataManager.Instance.GetArenaOwnInfo( ).isRewardEnable ) {
			LobbySceneScriptManager.Instance.OpenAlarmDialogue( UILobbyDialogue.TypeIndex.Type_Arena );
		}
	}
	
	/// <summary>
	/// Clears the old list rows first, then activates only the panel for selectType; Type_None or
	/// Type_End hide all four panels and build nothing.
	/// </summary>
	private void SetArenaPanel( ArenaPanelType selectType ) {
		arenaPanelType = selectType;
		DeleteGridList( );
		arenaUserInfo.gameObject.SetActive( arenaPanelType.Equals( ArenaPanelType.Type_UserInfo ) );
		arenaTopRank.gameObject.SetActive( arenaPanelType.Equals( ArenaPanelType.Type_TopRank ) );
		arenaRewardInfo.gameObject.SetActive( arenaPanelType.Equals( ArenaPanelType.Type_RewardInfo ) );
		arenaRankInfo.gameObject.SetActive( arenaPanelType.Equals( ArenaPanelType.Type_RankInfo ) );
		
		switch( arenaPanelType ) {
		case ArenaPanelType.Type_UserInfo:
			SetUserInfoPanel( );
			break;
		case ArenaPanelType.Type_TopRank:
			SetTopRankPanel(  );
			break;
		case ArenaPanelType.Type_RewardInfo:
			SetRewardInfoPanel(  );
			break;
		case ArenaPanelType.Type_RankInfo:
			SetRankInfoPanel(  );
			break;
		}
	}
	
	private void SetUserInfoPanel(  ) {
		listGroup.SetActive( false );
		
		arenaUserInfo.Init( ClientDataManager.Instance.GetArenaOwnInfo(  ) );
	}
	
	private void SetTopRankPanel(  ) {
		listGroup.SetActive( false );

		arenaTopRank.Init( );
	}
	
	/// <summary>
	/// Adds one row per reward table entry under listGrid, passing the index so ArenaListItem can
	/// shade alternate rows. The list is repositioned only after all rows exist.
	/// </summary>
	private void SetRewardInfoPanel(  ) {
		listGroup.SetActive( true );
		
		List<PvpRewardTableManager.STable> pvpRewardTableList = PvpRewardTableManager.Instance.GetPvpRewardTableList;
		GameObject pvpRewardItemObj = null;
		ArenaListItem pvpRewardItem = null;
		
		for( int i = 0; i < pvpRewardTableList.Count; ++i ) {
			pvpRewardItemObj = NGUITools.AddChild( listGrid, listRewardInfoItem );
			pvpRewardItem = pvpRewardItemObj.GetComponent<ArenaListItem>( );
			pvpRewardItem.RewardInfoItemInit( pvpRewardTableList[ i ], i );
			arenaListItem.Add( pvpRewardItem );
			pvpRewardItemObj.SetActive( true );
		}
		
		ResetListPos( );
	}
	
	/// <summary>
	/// Works like SetRewardInfoPanel, but builds one row per tier table entry through
	/// RankInfoItemInit.
	/// </summary>
	private void SetRankInfoPanel(  ) {
		listGroup.SetActive( true );
		
		List<PvpTierTableManager.STable> pvpTierTableList = PvpTierTableManager.Instance.GetPvpTierTableList;
		GameObject pvpTierItemObj = null;
		ArenaListItem pvpTierItem = null;
		
		for( int i = 0; i < pvpTierTableList.Count; ++i ) {
			pvpTierItemObj = NGUITools.AddChild( listGrid, listRankInfoItem );
			pvpTierItem = pvpTierItemObj.GetComponent<ArenaListItem>( );
			pvpTierItem.RankInfoItemInit( pvpTierTableList[ i ], i );
			arenaListItem.Add( pvpTierItem );
			pvpTierItemObj.SetActive( true );
		}
		
		ResetListPos( );
	}
	
	/// <summary>
	/// Clears a pending tutorial select step, then fades the camera and opens the previous panel
	/// when the fade ends.
	/// </summary>
	void OnArenaPrevBtn( GameObject obj ) {
		if( TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence( ) ) {
			TutorialManager.Instance.ClearSelectEventSequence( );
		}
		
		MagiUtil.CameraFadeCB CameraFadeEnd = ClientDataManager.Instance.OpenPrevPanel;
		LobbySceneScriptManager.Instance.SetCameraFade( CameraFadeEnd );
	}

	/// <summary>
	/// Turns on only the toggle whose object is obj and takes its index as the panel type. If obj
	/// matches none, all tabs turn off and the previous type is rebuilt.
	/// </summary>
	public void OnArenaToggleBtn( GameObject obj ) {
		for( int j = 0; j < toggleGroup.Length; ++j ) {
			if( SetToggleButton( toggleGroup[ j ], toggleGroup[ j ].toggle.gameObject.Equals( obj ) ) ) {
				arenaPanelType = ( ArenaPanelType )j;
			}
		}
		
		if( TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence( ) ) {
			TutorialManager.Instance.ClearSelectEventSequence( );
		} 
		
		SetArenaPanel( arenaPanelType );
	}

	/// <summary>
	/// Returns isSwitch so the caller can test which toggle was turned on.
	/// </summary>
	bool SetToggleButton( UIArenaToggle toggle, bool isSwitch ) {
		toggle.toggle.value = isSwitch;
		toggle.titleLb.color = textColor[ ( isSwitch ? ( int )ColorIndex.Type_Enable : ( int )ColorIndex.Type_Disable ) ];
		toggle.titleLb.effectColor = textColor[ ( isSwitch ? ( int )ColorIndex.Type_EnableEdge : ( int )ColorIndex.Type_DisableEdge ) ];
		return isSwitch;
	}
	
	/// <summary>
	/// After the camera fade, opens the game-ready screen with false.
	/// </summary>
	public void OnArenaReadyEnterBtn( ) {
		if( TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence( ) ) {
			TutorialManager.Instance.ClearSelectEventSequence( );
		}
		
		System.Action CameraFadeEnd = 
			( ) => {
			LobbySceneScriptManager.Instance.OpenGameReady( false );
						};
		
		LobbySceneScriptManager.Instance.SetCameraFade( CameraFadeEnd );
	}

	/// <summary>
	/// Destroys every row under listGrid and forgets the tracked items; with no children it returns
	/// before clearing the list.
	/// </summary>
	public void DeleteGridList(  ) {
		int childCount = listGrid.transform.childCount;
		
		if( childCount <= 0 ) {
			return;
		}
		
		for( int i = childCount - 1; i >= 0; --i ){
			Transform ca = listGrid.transform.GetChild( i );

			if( null == ca ) {
				continue;
			}

			NGUITools.Destroy( ca.gameObject );
		}
		
		arenaListItem.Clear( );
	}
	
	/// <summary>
	/// Scrolls the list back to its start. It zeroes the SpringPanel target if one is present, sets
	/// the scrollbar to 0, lays out the grid again and updates the scroll view.
	/// </summary>
	public void ResetListPos(  ) {
		SpringPanel scView = listView.GetComponent<SpringPanel>( );
		if( scView ) {
			Vector3 targetPos = scView.target;
			targetPos.Set( 0.0f, 0.0f, 0.0f );
			scView.target = targetPos;
		}
		
		listScrollbar.value = 0.0f;
		listGrid.GetComponent<UIGrid>( ).Reposition( );
		listView.UpdatePosition( );
	}

	/// <summary>
	/// Forwards the top ranker list response to the top rank panel.
	/// </summary>
	public void RespArenaTopRankerList( bool isComplete ) {
		arenaTopRank.RespArenaTopRankerList( isComplete );
	}
	
	/// <summary>
	/// Ignored while a lobby request is in flight. obj is a row's info button, so its parent holds
	/// the ArenaListItem whose ranker is stored for the team popup.
	/// </summary>
	public void OnClickInformationButton( GameObject obj ) {
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost ) {
			return;
		}

		rankerUserInfo = obj.transform.parent.GetComponent<ArenaListItem>( ).RankerInfo;
		
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendArenaRankerTeamInfo( rankerUserInfo.accID );
	}
	
	/// <summary>
	/// isOpenArena reopens the arena screen first. On first use the team popup prefab is loaded,
	/// and the two arrays travel through the load so the callback reads them back as param[0] and
	/// param[1]; later calls reuse the instance.
	/// </summary>
	public void OpenTeamInfo( int[ ] codeArray, int[ ] idArray, bool isOpenArena = false ) {
		if( isOpenArena ) {
			OpenArena( );
		}

		if( null == rankerUserInfo ) {
			return;
		}

		if( null == rankerTeamInfo ) {
			LoadAssetbundle.LoadPrefabComplateCB teamInfoCompleteCB = LoadTeamInfoPrefabCompleteCB;
			PrefabManager.Instance.LoadPrefab( string.Empty, 
				teamInfoPrefabPath.ToLower( ), System.Guid.Empty, teamInfoCompleteCB, codeArray, idArray );
		} else {
			tweenGroup.SetActive( false );
			rankerTeamInfo.OpenFrame( rankerUserInfo, codeArray, idArray );
		}
		
		ClientDataManager.Instance.Clear_Enemy_Team_Info(  );
	}

	/// <summary>
	/// Instantiates the popup under the lobby UI root only once, hides the arena tweens and opens
	/// the frame with the arrays passed to LoadPrefab.
	/// </summary>
	void LoadTeamInfoPrefabCompleteCB( string tableName, GameObject go, System.Guid uid, string name, params object[ ] param ) {
		if( null == go ) {
			return;
		}
		
		if( null == rankerTeamInfo ) {
			GameObject prefabObj = Instantiate( go ) as GameObject;
			prefabObj.transform.parent = LobbySceneScriptManager.Instance.m_UIAc.transform;
			prefabObj.transform.localPosition = Vector3.zero;
			prefabObj.transform.localScale = Vector3.one;

			rankerTeamInfo = prefabObj.GetComponent<ArenaRankerTeamInfo>( );
		}

		tweenGroup.SetActive( false );
		rankerTeamInfo.OpenFrame( rankerUserInfo, ( int[ ] )param[ 0 ], ( int[ ] )param[ 1 ] );
	}

	/// <summary>
	/// index selects an entry of ClientDataManager.EnemyList and, on first use, travels boxed as
	/// the load parameter. The team popup is hidden while the detail is shown.
	/// </summary>
	public void OpenTeamDetailInfo( int index ) {
		if( null == rankerTeamDetailInfo ) {
			LoadAssetbundle.LoadPrefabComplateCB teamDetailInfoCompleteCB = LoadTeamDetailInfoPrefabCompleteCB;
			PrefabManager.Instance.LoadPrefab( string.Empty, 
				teamDetailInfoPrefabPath.ToLower( ), System.Guid.Empty, teamDetailInfoCompleteCB, index );
		} else {
			rankerTeamInfo.SetActive( false );
			rankerTeamDetailInfo.OpenFrame( ClientDataManager.Instance.EnemyList[ index ], rankerUserInfo );
		}
	}

	/// <summary>
	/// The detail popup is parented under the popup root instead of the main UI root.
	/// </summary>
	void LoadTeamDetailInfoPrefabCompleteCB( string tableName, GameObject go, System.Guid uid, string name, params object[ ] param ) {
		if( null == go ) {
			return;
		}
		
		if( null == rankerTeamDetailInfo ) {
			GameObject prefabObj = Instantiate( go ) as GameObject;
			prefabObj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
			prefabObj.transform.localPosition = Vector3.zero;
			prefabObj.transform.localScale = Vector3.one;

			rankerTeamDetailInfo = prefabObj.GetComponent<ArenaRankerTeamInfo_Detail>( );
		}

		rankerTeamInfo.SetActive( false );
		rankerTeamDetailInfo.OpenFrame( ClientDataManager.Instance.EnemyList[ ( int )param[ 0 ] ], rankerUserInfo );
	}

	/// <summary>
	/// PatchManager may already be gone when this runs, so it is checked before unsubscribing.
	/// </summary>
	void OnDestroy(  ) {
		if( null != PatchManager.Instance ) {
			PatchManager.Instance.onTimer -= SeasonEndTimer;
		}

		tweenGroup = null;
		arenaUserInfo = null;
		arenaTopRank = null;
		arenaRewardInfo = null;
		arenaRankInfo = null;
		toggleGroup = null;
		resetTitleLb = null;
		arenaEnterBtnLb = null;
		listGroup = null;
		listScrollbar = null;
		listView = null;
		listGrid = null;
		listTopRankItem = null;
		listRewardInfoItem = null;
		listRankInfoItem = null;
		textColor = null;
		rankerUserInfo = null;
		rankerTeamInfo = null;
		rankerTeamDetailInfo = null;
		arenaListItem = null;
	}
}
