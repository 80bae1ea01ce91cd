/*
 * Runs the lobby mission panel: the category tabs, the mission list, reward claiming and shortcut
 * buttons into other lobby content. Opening goes through OpenMission, which either refreshes a
 * panel that is already visible or activates it and plays the scale tween through SetMissionPanel;
 * TweenComplete then requests the list from the lobby server and RespMissionList builds it.
 * Claiming starts in OnMissionAcceptBtn, which sends a reward request, and RespRewardMission
 * updates the mission locally, records the reward in rewardList and rebuilds the list. On close,
 * RefreshInfo requests fresh data for each recorded character or item reward one at a time, then
 * clears the shared state and hides the panel.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MissionEvent : MonoBehaviour
{
    public GameObject tweenUIGroup;                                     // 트윈 오브젝트
    /// <summary>
    /// Read from tweenUIGroup in Awake; played forward when the panel opens and reset to its start
    /// when it closes.
    /// </summary>
    private TweenScale tweenScale;                                      // 트윈 스크립트

    public UILabel titleLb;                                             // 타이틀 출력 텍스트
    public UIMissionToggle[] toggleGroup;                               // 미션 카테고리 토글 리스트

    public GameObject normalListGroup;                                  // 일반 리스트 오브젝트
    public UIScrollBar normalListScrollBar;                             // 일반 리스트 스크롤 바
    public UIScrollView normalListView;                                 // 일반 리스트 스크롤 뷰
    public UIGrid normalListGrid;                                       // 일반 리스트 그리드

    public GameObject stickyListGroup;                                  // 고정 리스트 오브젝트
    public UIScrollBar stickyListScrollBar;                             // 고정 리스트 스크롤 바
    public UIScrollView stickyListView;                                 // 고정 리스트 스크롤 뷰
    public UIGrid stickyListGrid;                                       // 고정 리스트 그리드

    public GameObject stickyMissionItem;                                // 고정 아이템 프리팹
    public GameObject missionItem;                                      // 일반 아이템 프리팹

    public Color[] textColor;                                           // 문자열 색상 (0,1:enable / 2,3:disable / 0,2:fore / 1,3:edge)
    /// <summary>
    /// Names the four slots of textColor used by SetToggleButton; Type_None and Type_End are never
    /// used as indices in this class.
    /// </summary>
    private enum ColorIndex
    {
        Type_None           = -1,

        Type_Enable         = 0,
        Type_EnableEdge     = 1,
        Type_Disable        = 2,
        Type_DisableEdge    = 3,

        Type_End            = 4,
    }

    /// <summary>
    /// Written by tab clicks, SetMissionPanel and RefreshMissionPanel, and read again when
    /// SetActive(true) reopens the panel and when the list is rebuilt after a reward.
    /// </summary>
    private MissionTableManager.MissionCategory currentMissionMode;      // 현재 미션 모드
    public MissionTableManager.MissionCategory GetCurrentMissionMode
    {
        get
        {
            return currentMissionMode;
        }
    }

    /// <summary>
    /// Rows created by SetMissionType; DeleteItem destroys their objects and empties the list
    /// before each rebuild and on close.
    /// </summary>
    private List<MissionListItem> missionItemList = new List<MissionListItem>();    // 미션 아이템 리스트

    /// <summary>
    /// Set at the end of Awake; SetMissionPanel waits on it before touching the tabs or the tween.
    /// </summary>
    private bool isLoadComplete = false;

    // 사용자 정의 - 보상 목록
    private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();

    /// <summary>
    /// Set when a reward button is pressed so RespRewardMission can match the response's mission
    /// id; replaced by a fresh instance once the response is handled.
    /// </summary>
    private MissionInfo currentSelectMissionInfo;

#region NGUI
    void Awake()
    {
        // Each toggle label gets string 1110002 + its index, so the third toggle (i = 2) reads
        // string 1110004. The panel then hides itself and reports to the lobby manager that it has
        // loaded.
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        titleLb.text = MagiStringUtil.GetString( 1110001 );
        for(int i = 0; i < toggleGroup.Length; ++i)
        {
            toggleGroup[i].titleLb.text = MagiStringUtil.GetString( (1110002 + i) );
        }

        rewardList.Clear();

        gameObject.SetActive(false);
        isLoadComplete = true;
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }
#endregion

#region 미션 패널 카테고리 버튼
    public void OnMissionToggle(GameObject obj)
    {
        // Ignores clicks while a lobby server request is in flight.
        if ( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost == true)
            return;

        for (int i = 0; i < toggleGroup.Length; ++i)
        {
            // Each toggle is switched on only if it is the clicked object. Its index is cast to a
            // category, so the toggle array must follow the order of
            // MissionTableManager.MissionCategory.
            if ( SetToggleButton(toggleGroup[i], toggleGroup[i].toggle.gameObject.Equals(obj)) )
            {
                // Clicking the tab that is already current returns here, so no refresh or request
                // is made.
                if ( currentMissionMode.Equals((MissionTableManager.MissionCategory)i) )
                    return;

                currentMissionMode = (MissionTableManager.MissionCategory)i;
            }
        }

        // Shows the list directly when MissionManager already holds this category's response;
        // otherwise asks the server for it.
        if ( MissionManager.Instance.CheckRespMissionListComplete(currentMissionMode) )
        {
            OpenMission(currentMissionMode);
        }
        else
        {
            LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendMissionList(currentMissionMode);
        }
    }

    /// <summary>
    /// Applies the on or off state and its label colors, and returns isSwitch so OnMissionToggle
    /// can branch on it. textColor needs at least four entries (indices 0 to 3).
    /// </summary>
    private bool SetToggleButton(UIMissionToggle toggle, bool isSwitch)
    {
        toggle.toggle.value = isSwitch;
        toggle.titleLb.color = textColor[ ((isSwitch == true) ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable) ];
        toggle.titleLb.effectColor = textColor[ ((isSwitch == true) ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge) ];

        return isSwitch;
    }
#endregion

#region 보상 수령 버튼
    public void OnMissionAcceptBtn(GameObject obj)
    {
        if ( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost == true)
            return;

        // The reward button is a child of the row, so the row's MissionListItem is found on the
        // button's parent.
        MissionListItem item = obj.transform.parent.GetComponent<MissionListItem>();
        currentSelectMissionInfo = item.ItemMissionInfo;

        // Reward types in the first group check character capacity and those in the second check
        // gear capacity; any other type goes straight to the request.
        switch(currentSelectMissionInfo.missionTable.rewardType)
        {
                // 캐릭터
            case 73:
            case 74:
            case 75:
            case 76:
            case 26:
            case 21:
                // A full inventory stops the claim: with OwnPlayerMax 50 and 50 monsters owned,
                // the message box opens and no reward request is sent.
                if ( ClientDataManager.Instance.OwnPlayerMax <= ClientDataManager.Instance.GetAllMonster_List_Count() )
                {
                    LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Character_Inv_Lack,             // 타입
                                                                                         MagiStringUtil.GetReplaceString(10003009, "#@value@#", "1"),                     // 텍스트
                                                                                         MessageBoxEvent.MessageBoxType.Type_Ok_Cancel       // 버튼 타입
                                                                                        );
                    return;
                }
                break;

                // 장비
            case 82:
            case 83:
            case 84:
            case 85:
            case 86:
            case 27:
            case 22:
                if ( ClientDataManager.Instance.OwnGearMax <= ClientDataManager.Instance.GetGear_List_Count() )
                {
                    LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gear_Inv_Lack,         // 타입
                                                                                         MagiStringUtil.GetReplaceString(10003011, "#@value@#", "1"),                     // 텍스트
                                                                                         MessageBoxEvent.MessageBoxType.Type_Ok_Cancel       // 버튼 타입
                                                                                        );
                    return;
                }
                break;
        }

        // Sends the claim; the server reply is expected to reach RespRewardMission, which reads
        // currentSelectMissionInfo set above.
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendMissionReward(item.ItemMissionInfo.id);
    }
#endregion

#region 미션 패널 열기
    public void OpenMission(MissionTableManager.MissionCategory selectMode = MissionTableManager.MissionCategory.Type_Daily)
    {
        // Marks the mission panel as the current popup; RefreshInfo resets this to Panel_None on
        // close.
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Mission;

        // 패널 활성화
        bool isActive = gameObject.activeInHierarchy;
        // Activity is read before activating, so a panel that was already shown only rebuilds its
        // list, while a hidden one runs the opening tween first.
        gameObject.SetActive(true);

        if(isActive == true)
        {
            RefreshMissionPanel(selectMode);
        }
        else
        {
            StartCoroutine("SetMissionPanel", selectMode);
        }
    }
#endregion

#region 미션 패널 닫기
    /// <summary>
    /// Unity cannot start a coroutine on an inactive object, so this only hides the panel when it
    /// is active.
    /// </summary>
    public void CloseMission()
    {
        StartCoroutine("RefreshInfo");
    }
#endregion
#region 미션 패널에서 보상받은 소숫점이상 재화를 보고있으면 갱신
    /// <summary>
    /// Works through rewardList in order: character rewards ask for character info, item rewards
    /// ask for gear info, and goods send nothing.
    /// </summary>
    private IEnumerator RefreshInfo()
    {
        for ( int i = 0; i < rewardList.Count ; ++i )
        {
            switch ( rewardList[i].type )
            {
            case "Character":
                // 캐릭터 정보갱신
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterInfo(rewardList[i].id);
                break;
            case "Item":
                // 아이템 정보갱신
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearInfo(rewardList[i].id);
                break;
            }

            // Waits until the lobby server reports no request in progress, so each info request
            // finishes before the next one is sent.
            while (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWType.Equals(WWW_Lobby_Server.WWW_Lobby_Type.Type_None) == false)
            {
                yield return null;
            }
        }

        // Once every reward has been handled, the popup state, list rows, new markers,
        // MissionManager's cached lists and completed missions are cleared before the tween is
        // reset and the panel hidden.
        rewardList.Clear();
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;

        DeleteItem();
        LobbySceneScriptManager.Instance.m_MainBarEvent.RefreshNew();
        MissionManager.Instance.ClearMissionListCheck();
        MissionManager.Instance.ClearCompleteMission();

        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }
#endregion
    public void SetActive(bool isSwitch)
    {
        // When switching on, the object is activated first, so OpenMission finds it active and
        // only refreshes the list for currentMissionMode.
        gameObject.SetActive(isSwitch);

        if (isSwitch == true)
        {
            OpenMission(currentMissionMode);
        }
    }

    // 미션 패널 초기 팝업
    private IEnumerator SetMissionPanel(MissionTableManager.MissionCategory selectMode)
    {
        // Returns at once once Awake has run; the loop only holds the tab setup until then.
        while(isLoadComplete == false)
        {
            yield return null;
        }

        currentMissionMode = selectMode;

        int i = 0;
        while (i < toggleGroup.Length)
        {
            // Only the toggle whose index matches the chosen category is switched on; all others
            // get the disabled colors.
            SetToggleButton(toggleGroup[i], i.Equals((int)currentMissionMode));
            ++i;
        }

        tweenScale.gameObject.SetActive(true);
        // The list is not built here; TweenComplete requests it once the tween finishes.
        tweenScale.PlayForward();
    }
    /// <summary>
    /// 트윈 끝나면 호출 됨
    /// </summary>
    public void TweenComplete()
    {
        // Requests the list for the category chosen in SetMissionPanel.
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendMissionList(currentMissionMode);
    }

    // 미션 패널 불러오기 이벤트
    public void RespMissionList()
    {
#region new UI
        // Builds the list from MissionManager's data for currentMissionMode and then hides the
        // loading frame.
        SetMissionTabNew();
#endregion
        SetMissionType(currentMissionMode);
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    // 미션 패널 새로고침 하기
    private void RefreshMissionPanel(MissionTableManager.MissionCategory selectMode)
    {
        // Same steps as RespMissionList, but for a panel that is already visible and with the mode
        // passed in.
        currentMissionMode = selectMode;

#region new UI
        SetMissionTabNew();
#endregion
        SetMissionType(currentMissionMode);
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

#region new UI
    private void SetMissionTabNew()
    {
        // Collects each tab's new marker in toggle order so MissionManager can switch them per
        // category.
        List<GameObject> newSelectedChan = new List<GameObject>();
        for (int i = 0; i < toggleGroup.Length; ++i)
        {
            newSelectedChan.Add(toggleGroup[i].newObj);
        }
        MissionManager.Instance.SetMissionListNew( newSelectedChan.ToArray() );
    }
#endregion

    // 미션 리스트 업데이트
    private void SetMissionType(MissionTableManager.MissionCategory selectMode, bool isScrollRefresh = true)
    {
        // 각 미션 리스트의 부모가 오브젝트가 다름
        bool isNormal = selectMode.Equals(MissionTableManager.MissionCategory.Type_Achievement) || selectMode.Equals(MissionTableManager.MissionCategory.Type_Story);
        // Achievement and Story missions use the normal list; every other category uses the sticky
        // list, and only one of the two groups is visible at a time.
        normalListGroup.SetActive(isNormal);
        stickyListGroup.SetActive(!isNormal);

        UIScrollView view = (isNormal == true) ? normalListView : stickyListView;
        UIGrid grid = (isNormal == true) ? normalListGrid : stickyListGrid;
        UIScrollBar scroll = (isNormal == true) ? normalListScrollBar : stickyListScrollBar;

        // Old rows are destroyed before new ones are added, so rows never pile up across rebuilds.
        DeleteItem();

        List<MissionInfo> originMissionList = new List<MissionInfo>();
        // If MissionManager has no list for this category, nothing is added and the empty view is
        // still repositioned below.
        if (MissionManager.Instance.GetMissionList(selectMode, ref originMissionList) == true)
        {
            GameObject missionGroup;

            for (int i = 0; i < originMissionList.Count; ++i)
            {
                // Sticky missions go under the sticky group object, all others under the selected
                // grid.
                if (originMissionList[i].missionTable.isSticky == true)
                {
                    missionGroup = NGUITools.AddChild(stickyListGroup, stickyMissionItem, true, true);
                }
                else
                {
                    missionGroup = NGUITools.AddChild(grid.gameObject, missionItem);
                }

                MissionListItem item = missionGroup.GetComponent<MissionListItem>();
                item.SetItem(originMissionList[i]);
                missionItemList.Add(item);
            }
        }

        // isScrollRefresh is false after a reward claim, so the scroll bar keeps its place instead
        // of jumping to the top.
        ResetPosList(view, grid, scroll, isScrollRefresh);
    }

    // 아이템 삭제
    private void DeleteItem()
    {
        for (int i = 0; i < missionItemList.Count; ++i)
        {
            // Unity's overloaded null check also skips rows whose objects were already destroyed
            // elsewhere.
            if (missionItemList[i].gameObject != null)
            {
                NGUITools.Destroy(missionItemList[i].gameObject);
            }
        }

        missionItemList.Clear();
    }

    // 리스트 재계산
    private void ResetPosList(UIScrollView view, UIGrid grid, UIScrollBar scroll, bool isScrollRefresh = true)
    {
        // Zeroing the SpringPanel target stops a spring still in progress from pulling the view
        // back to its old offset.
        SpringPanel panel = view.GetComponent<SpringPanel>();
        if (panel)
        {
            Vector3 resetVer = panel.target;
            resetVer.Set(0.0f, 0.0f, 0.0f);
            panel.target = resetVer;
        }
        grid.Reposition();
        // 0 moves the scroll bar back to its start; otherwise the current value is kept.
        scroll.value = (isScrollRefresh) ? 0.0f : scroll.value;

        view.UpdatePosition();
    }

    // 미션 보상 수령
    public void RespRewardMission(int rewardID, int rewardType, int rewardValue, int completeMissionID)
    {
        // 해당 미션을 클라이언트 상에서도 보상처리 해준다.
        if ( currentSelectMissionInfo.id.Equals(completeMissionID) == true )
        {
            // 반복형일 경우 구분하여 처리해준다.
            if ( currentSelectMissionInfo.missionTable.category.Equals(MissionTableManager.MissionCategory.Type_Achievement) == true )
            {
                // Achievement missions repeat by rank. Each claim raises the rank, and both flags
                // turn true only when rank reaches limitRank: with limitRank 3, a claim taking
                // rank 1 to 2 leaves both false so the next rank starts, while a claim taking rank
                // 2 to 3 sets both true.
                currentSelectMissionInfo.rank++;
                currentSelectMissionInfo.isRewarded = currentSelectMissionInfo.rank.Equals(currentSelectMissionInfo.missionTable.limitRank);
                currentSelectMissionInfo.isComplete = currentSelectMissionInfo.rank.Equals(currentSelectMissionInfo.missionTable.limitRank);
            }
            else
            {
                // Any other category is claimed once and is marked rewarded.
                currentSelectMissionInfo.isRewarded = true;
            }

            // 변경된 수령 조건 값
            currentSelectMissionInfo.value = (currentSelectMissionInfo.isRewarded == true) ? currentSelectMissionInfo.value : 0;

            MissionManager.Instance.SetMissionInfo(currentSelectMissionInfo);
        }
        // The selection is replaced after every response, whether or not the id matched.
        currentSelectMissionInfo = new MissionInfo();

        RewardKeyPair reward = new RewardKeyPair();
        // Plain character or gear rewards and goods fall through to the token popup and list
        // rebuild. Draw rewards open the result panel and return early, leaving the list unrebuilt
        // and the mission panel hidden.
        switch (rewardType)
        {
            case 21:
                reward.id = rewardID;
                reward.type = "Character";
                reward.code = rewardValue;
                reward.count = 1;
                break;

            case 22:
                reward.id = rewardID;
                reward.type = "Item";
                reward.code = rewardValue;
                reward.count = 1;
                break;

                // 캐릭터 뽑기
            case 73:
            case 74:
            case 75:
            case 76:
            case 26:
                reward.id = rewardID;
                reward.type = "Character";

                // Draw rewards are recorded here because the early return skips the common Add
                // further down.
                rewardList.Add(reward);

                // 결과 패널을 연다.
                if(LobbySceneScriptManager.Instance.m_ResultEvent == null)
                {
                    Magi.LoadAssetbundle.LoadPrefabComplateCB callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelCompleteCB);
                    PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_result_panel/Panel_Result_UI".ToLower(), System.Guid.Empty, callback, rewardValue);
                }
                else
                {
                    SetActive(false);
                    LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame(rewardValue, false);
                }
                return;

                // 장비 뽑기
            case 82:
            case 83:
            case 84:
            case 85:
            case 86:
            case 27:
                reward.id = rewardID;
                reward.type = "Item";

                rewardList.Add(reward);

                // 결과 패널을 연다.
                if (LobbySceneScriptManager.Instance.m_ResultEvent == null)
                {
                    Magi.LoadAssetbundle.LoadPrefabComplateCB callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelCompleteCB);
                    PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_result_panel/Panel_Result_UI".ToLower(), System.Guid.Empty, callback, rewardValue);
                }
                else
                {
                    SetActive(false);
                    LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame(rewardValue, false);
                }
                return;

            default:
                reward.type = "Goods";
                reward.code = rewardType;
                reward.count = rewardValue;

                // 임시 - 클라이언트 재화 증감
                GoodsManager.Instance.AddGoodsValue((ItemType) rewardType, rewardValue);
                break;
        }

        rewardList.Add(reward);
        LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(reward, false);

#region new UI
        SetMissionTabNew();
#endregion
        // Rebuilds the list so the claimed mission shows its new state, keeping the scroll
        // position.
        SetMissionType(currentMissionMode, false);
        LobbySceneScriptManager.Instance.m_LobbyEvent.RefreshLobbyManager();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

#region 보상 수령에 따른 던전/원정 입장 버튼
    public void OnDungeonEnter(GameObject obj)
    {
        // Each shortcut first starts closing the mission panel, then opens its content inside a
        // camera fade and resets the stored previous-panel values.
        CloseMission();

        Action action = () =>
        {
            LobbySceneScriptManager.Instance.OpenDungeonSelectManager(false);
            ClientDataManager.Instance.AllReset_PrevPanel_Value();
        };

        LobbySceneScriptManager.Instance.SetCameraFade(action);
    }

    public void OnExpeditionEnter(GameObject obj)
    {
        CloseMission();

        Action action = () =>
        {

            LobbySceneScriptManager.Instance.OpenExpedition(false);
            ClientDataManager.Instance.AllReset_PrevPanel_Value();
        };

        LobbySceneScriptManager.Instance.SetCameraFade(action);
    }

    public void OnArenaEnter(GameObject obj)
    {
        CloseMission();

        Action action = () =>
        {
            // The flag passed is whether the arena is already the current top panel.
            LobbySceneScriptManager.Instance.OpenArena(ClientDataManager.Instance.CurrentTopPanel.Equals(ClientDataManager.Panel_Type.Panel_Arena));
            ClientDataManager.Instance.AllReset_PrevPanel_Value();
        };

        LobbySceneScriptManager.Instance.SetCameraFade(action);
    }

    public void OnSleepEnter(GameObject obj)
    {
        CloseMission();

        Action action = () =>
        {
            LobbySceneScriptManager.Instance.OpenSleep();
            ClientDataManager.Instance.AllReset_PrevPanel_Value();
        };

        LobbySceneScriptManager.Instance.SetCameraFade(action);
    }

    public void OnFriendEnter(GameObject obj)
    {
        CloseMission();

        // The friend shortcut opens directly, without a camera fade.
        LobbySceneScriptManager.Instance.OpenFriend();
    }
#endregion

    private void LoadPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // Parents the loaded result panel under the lobby UI root with zero position and unit
        // scale, and caches its ResultEvent so later draws skip the load.
        GameObject resultPrefab = Instantiate(o) as GameObject;
        resultPrefab.transform.parent = LobbySceneScriptManager.Instance.m_UIAc.transform;
        resultPrefab.transform.localPosition = Vector3.zero;
        resultPrefab.transform.localScale = Vector3.one;
        LobbySceneScriptManager.Instance.m_ResultEvent = resultPrefab.GetComponent<ResultEvent>();

        SetActive(false);
        // param[0] is the rewardValue that RespRewardMission passed to LoadPrefab.
        LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame((int)param[0], false);
    }

    private void OnDestroy()
    {
        // Drops the references to scene objects and the row list when this component is destroyed.
        tweenUIGroup = null;
        tweenScale = null;

        titleLb = null;
        toggleGroup = null;

        normalListGroup = null;
        normalListScrollBar = null;
        normalListView = null;
        normalListGrid = null;

        stickyListGroup = null;
        stickyListScrollBar = null;
        stickyListView = null;
        stickyListGrid = null;

        stickyMissionItem = null;
        missionItem = null;

        textColor = null;
        missionItemList = null;
    }
}
