/*
 * Drives a three-tab friend panel (own friends, requests awaiting acceptance, recommendations),
 * and each tab fills one NGUI grid with list items. OpenFriend shows the object, hooks
 * FriendEventTimer to PatchManager's timer and starts a coroutine that waits for Awake, selects
 * the tab and plays the scale tween. TweenComplete asks the server for the friend list, and
 * RespFriendList fills the tab. Button handlers store the chosen entry in a selection field and
 * open a confirm box; a Send method later reads that field, and each Resp method updates
 * ClientDataManager and rebuilds the list. CloseFriend unhooks the timer and empties the grid.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 友人関係性パネルスクリプトクラス
/// </summary>
public class FriendEvent : MonoBehaviour 
{
    // DOTween
    public GameObject tweenUIGroup;
    /// <summary>
    /// Taken from tweenUIGroup in Awake; StartFriendPanel plays it forward and CloseFriend rewinds
    /// it with ResetToBeginning.
    /// </summary>
    private TweenScale tweenScale;

    // タイトルテキストリスト
    public UILabel titleLb;

    // トグルグループ
    public UIFriendToggle[] toggleGroup;

    // スクロールグループ
    public UIScrollBar listScrollbar;
    public UIScrollView listView;
    public UIGrid listGrid;
    /// <summary>
    /// Row prefabs, also indexed by FriendPanelType: each Set*List method instantiates
    /// listItemGroup[type] under listGrid.
    /// </summary>
    public GameObject[] listItemGroup;

    // テキストリスト
    public UILabel countLb;
    public UILabel helpTextLb;

    public GameObject searchInputGroup;
    public UIInput searchNameInput;
    public UILabel searchInputTitleLb;

    // 色リスト
    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_EnableEdge,
        Type_Disable,
        Type_DisableEdge,
        Type_End,
    }
    /// <summary>
    /// Read by SetToggleButton at ColorIndex positions 0 to 3 (enabled, enabled edge, disabled,
    /// disabled edge), so it needs at least four entries.
    /// </summary>
    public Color[] textColor;

    /// <summary>
    /// パネルタイプ
    /// </summary>
    public enum FriendPanelType
    {
        Type_None = -1,
        Type_MyFriend,
        Type_Accept,
        Type_Recommend,
        Type_End,
    }
    /// <summary>
    /// Current tab; set by StartFriendPanel, OnFriendToggleBtn and SetFriendPanel, and read by
    /// RespFriendList to decide which list to build.
    /// </summary>
    private FriendPanelType friendPanelType;

    // データリスト
    private List<MyFriendListItem> friendListItem = new List<MyFriendListItem>();
    /// <summary>
    /// Friend chosen by the heart-point or delete button; SendFriendDelete, RespFriendPoint and
    /// RespFriendDelete all act on it, so it must keep that friend between the click and the
    /// response.
    /// </summary>
    private ClientDataManager.Game_Friend_Info currentSelectFriendInfo = new ClientDataManager.Game_Friend_Info();
    /// <summary>
    /// Entry chosen by the accept, reject or request buttons; SendAcceptFriend, SendRefusalFriend,
    /// SendFriendRequest and their responses read it.
    /// </summary>
    private ClientDataManager.Recommend_Friend_Info currendSelectRecommendFriendInfo = new ClientDataManager.Recommend_Friend_Info();
    public ClientDataManager.Recommend_Friend_Info GetSelectRecommendFriendInfo
    {
        get { return currendSelectRecommendFriendInfo; }
    }

    // 終了フラグ
    private bool isLoadComplete = false;
    /// <summary>
    /// When true, ResetPosList snaps the scrollbar to the top; the delete, request, accept and
    /// refusal responses set it false so the rebuilt list keeps its scroll position.
    /// </summary>
    private bool isScrollRefresh = true;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        titleLb.text = MagiStringUtil.GetString(1109042);

        for (int trpaly = 0; trpaly < toggleGroup.Length; trpaly++)
        {
            // Tab labels come from consecutive string ids; for example, index 2 gives 1109004 + 2
            // = 1109006.
            toggleGroup[trpaly].titleLb.text = MagiStringUtil.GetString(1109004 + trpaly);
        }

        countLb.text = string.Empty;
        helpTextLb.text = string.Empty;

        searchInputTitleLb.text = MagiStringUtil.GetString(1109043);

        // The panel starts hidden; OpenFriend activates it.
        gameObject.SetActive(false);
        // Releases the wait loop in StartFriendPanel; until this is set, a coroutine started by
        // OpenFriend just yields each frame.
        isLoadComplete = true;
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }

    /// <summary>
    /// タイマー
    /// </summary>
    private void FriendEventTimer()
    {
        // Runs on each PatchManager timer tick while subscribed; with no own-friend rows there is
        // nothing to update.
        if (friendListItem.Count.Equals(0)) return;
        TimeSpan remainTime = new TimeSpan();
        string remainMessage = string.Empty;
        for (int trans = 0; trans < friendListItem.Count; trans++)
        {
            // A future sendPointTime means the heart cooldown is still running, so the button is
            // disabled and shows the remaining time; otherwise it is enabled with no text.
            if (friendListItem[trans].ItemFriendInfo.sendPointTime > System.DateTime.Now)
            {
                remainTime = friendListItem[trans].ItemFriendInfo.sendPointTime - System.DateTime.Now;
                // TimeSpan.Hours is only the hours part (0–23). With 1 h 25 min left, the
                // hour-and-minute string gets 1 and 25; with 40 min left, Hours is 0 and the
                // minute-only string gets 40.
                if (remainTime.Hours > 0)
                {
                    remainMessage = MagiStringUtil.GetReplaceString(1110026, "#@Hour@#", remainTime.Hours.ToString(), "#@Min@#", remainTime.Minutes.ToString());
                }
                else
                {
                    remainMessage = MagiStringUtil.GetReplaceString(1110028, "#@Min@#", remainTime.Minutes.ToString());
                }
                friendListItem[trans].SetFriendPointBtnInit(false, remainMessage);
                // Skips the enabling call below for rows still on cooldown.
                continue;
            }
            friendListItem[trans].SetFriendPointBtnInit(true, string.Empty);
        }
    }
    #region パネル操作

    /// <summary>
    /// パネル起動
    /// </summary>
    /// <param name="selectMode"></param>
    public void OpenFriend(FriendPanelType selectMode = FriendPanelType.Type_MyFriend)
    {
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Friend;

        // Opening the panel always starts the list scrolled to the top.
        isScrollRefresh = true;

        gameObject.SetActive(true);
        // The accept tab (index 1) shows its new marker when CheckRecommendFriendNew returns true;
        // RespFriendList and SetAcceptFriendList set it again after data arrives.
        toggleGroup[1].SetNewObj(ClientDataManager.Instance.CheckRecommendFriendNew());
        PatchManager.Instance.onTimer += FriendEventTimer;

        // Started by name, so selectMode reaches the coroutine as its single argument.
        StartCoroutine("StartFriendPanel", selectMode);
    }

    /// <summary>
    /// パネル起動処理
    /// </summary>
    /// <param name="selectMode"></param>
    /// <returns></returns>
    private IEnumerator StartFriendPanel(FriendPanelType selectMode)
    {
        while (!isLoadComplete) yield return null;

        friendPanelType = selectMode;
        for (int trans = 0; trans < toggleGroup.Length; trans++)
        {
            // Selects only the toggle whose index equals the tab value and colors all others as
            // unselected.
            SetToggleButton(toggleGroup[trans], trans.Equals((int)friendPanelType));
        }
        tweenScale.gameObject.SetActive(true);
        // No list is built here; rows appear once RespFriendList runs after TweenComplete's
        // request.
        tweenScale.PlayForward();
    }

    /// <summary>
    /// 開くTween処理が終わったら呼ばれる
    /// </summary>
    public void TweenComplete()
    {
        // Asks the lobby server for the game friend list; the rows are built in RespFriendList,
        // not here.
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGameFriendList();
    }

    /// <summary>
    /// 友人リスト取得
    /// </summary>
    public void RespFriendList()
    {
        // Builds whichever tab friendPanelType holds, so a tab picked before the data arrived is
        // the one shown.
        SetFriendPanel(friendPanelType);
        toggleGroup[1].SetNewObj(ClientDataManager.Instance.CheckRecommendFriendNew());
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// 友人リストセット
    /// </summary>
    /// <param name="panelType"></param>
    private void SetFriendPanel(FriendPanelType panelType)
    {
        friendPanelType = panelType;

        // The search field is cleared on every tab build and shown only for the recommend tab.
        searchNameInput.value = string.Empty;
        searchInputGroup.SetActive(friendPanelType.Equals(FriendPanelType.Type_Recommend));

        // A value outside the three tabs builds nothing and leaves the grid as it was.
        switch (friendPanelType)
        {
            case FriendPanelType.Type_MyFriend:
                SetMyFriendList();
                break;
            case FriendPanelType.Type_Accept:
                SetAcceptFriendList();
                break;
            case FriendPanelType.Type_Recommend:
                SetRecommendFriendList();
                break;
        }
    }

    /// <summary>
    /// トグルボタンとトグルタイトルテキストの色を設定
    /// </summary>
    /// <param name="toggle"></param>
    /// <param name="isSwitch"></param>
    /// <returns></returns>
    private bool SetToggleButton(UIFriendToggle toggle, bool isSwitch)
    {
        toggle.toggle.value = isSwitch;
        // Selected toggles use textColor[0] for text and [1] for the outline; unselected ones use
        // [2] and [3].
        toggle.titleLb.color = textColor[isSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        toggle.titleLb.effectColor = textColor[isSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
        // Returning the input lets OnFriendToggleBtn recolor a toggle and test whether it was the
        // clicked one in a single call.
        return isSwitch;
    }

    /// <summary>
    /// パネル終了
    /// </summary>
    public void CloseFriend()
    {
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;

        ClientDataManager.Instance.SetOldGameFriendList();
        ClientDataManager.Instance.SetOldAcceptWaitFriendList();

        PatchManager.Instance.onTimer -= FriendEventTimer;
        countLb.text = string.Empty;
        helpTextLb.text = string.Empty;

        DeleteGridList();
        searchInputGroup.SetActive(false);

        // Flags the recommend tab (index 2), so the next time it is chosen OnFriendToggleBtn
        // requests the recommend list from the server instead of building locally.
        toggleGroup[2].isUpdate = true;

        // Rewinds the scale tween so the next OpenFriend plays it from the start.
        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }
    #endregion

    #region ボタン操作

    /// <summary>
    /// トグルボタン処理
    /// </summary>
    /// <param name="obj"></param>
    public void OnFriendToggleBtn(GameObject obj)
    {
        // Clicks are ignored while GetWWWSendPost is true.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        // Every toggle is recolored and the clicked one becomes selected; if it is already the
        // current tab the method returns at once, leaving later toggles untouched.
        for(int trans = 0; trans < toggleGroup.Length; trans++)
        {
            if (SetToggleButton(toggleGroup[trans], toggleGroup[trans].toggle.gameObject.Equals(obj)))
            {
                if (friendPanelType.Equals((FriendPanelType)trans)) return;
                friendPanelType = (FriendPanelType)trans;
            }
        }
        // Clears the new marker on the tab just opened.
        toggleGroup[(int)friendPanelType].SetNewObj(false);
        switch (friendPanelType)
        {
            case FriendPanelType.Type_MyFriend:
                // A pending isUpdate on the own-friend or recommend tab means the data comes from
                // the server first: the flag is cleared, a request is sent and the rest of this
                // method, including the local build, is skipped.
                if (toggleGroup[(int)friendPanelType].isUpdate)
                {
                    toggleGroup[(int)friendPanelType].isUpdate = false;
                    LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGameFriendList();
                    return;
                }
                break;
            case FriendPanelType.Type_Recommend:
                if (toggleGroup[(int)friendPanelType].isUpdate)
                {
                    toggleGroup[(int)friendPanelType].isUpdate = false;
                    LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendRecommendFriendList();
                    return;
                }
                break;
        }
        // Switching tabs locally resets the scroll to the top.
        isScrollRefresh = true;
        SetFriendPanel(friendPanelType);
    }

    /// <summary>
    /// ハートポイント贈る
    /// </summary>
    /// <param name="obj"></param>
    public void OnSendFriendPointBtn(GameObject obj)
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;
        // The button must be a direct child of its MyFriendListItem row; every row-button handler
        // uses this lookup.
        MyFriendListItem item = obj.transform.parent.GetComponent<MyFriendListItem>();
        if (!item.ActionBtnEnable) return;
        // Stored before sending so that RespFriendPoint sets the cooldown on this friend.
        currentSelectFriendInfo = item.ItemFriendInfo;
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendFriendHeartPoint(currentSelectFriendInfo);
    }

    /// <summary>
    /// 友人削除処理
    /// </summary>
    /// <param name="obj"></param>
    public void OnSendFriendDeleteBtn(GameObject obj)
    {
        MyFriendListItem item = obj.transform.parent.GetComponent<MyFriendListItem>();
        currentSelectFriendInfo = item.ItemFriendInfo;
        string Message = MagiStringUtil.GetReplaceString(1109028, "#@Friend@#", currentSelectFriendInfo.wszName);

        // Only opens an OK/Cancel box of type Type_Friend_GameFriend_Delete; nothing is sent here,
        // and SendFriendDelete later sends whatever currentSelectFriendInfo holds at that time.
        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Friend_GameFriend_Delete,
                                               Message,
                                               MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
    }

    /// <summary>
    /// 受注した友人を承認
    /// </summary>
    public void OnSendFriendAcceptBtn(GameObject obj)
    {
        MyFriendListItem item = obj.transform.parent.GetComponent<MyFriendListItem>();

        // Accepting is refused with a warning once the friend count has reached GameFriend_Max;
        // the selection field then stays as it was.
        if (ClientDataManager.Instance.GetGameFriend_List_Count() >= ClientDataManager.Instance.GameFriend_Max)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1109020));
            return;
        }
        
        currendSelectRecommendFriendInfo = item.ItemRecommendFriendInfo;
        string Message = MagiStringUtil.GetReplaceString(1109018, "#@Friend@#", currendSelectRecommendFriendInfo.wszName);
        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Friend_RecommendFriend_Accept,
                                               Message,
                                               MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
    }

    /// <summary>
    /// 受注した友人を拒否
    /// </summary>
    /// <param name="obj"></param>
    public void OnSendFriendRejectBtn(GameObject obj)
    {
        MyFriendListItem item = obj.transform.parent.GetComponent<MyFriendListItem>();
        currendSelectRecommendFriendInfo = item.ItemRecommendFriendInfo;
        string Message = MagiStringUtil.GetReplaceString(1109021, "#@Friend@#", currendSelectRecommendFriendInfo.wszName);

        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Friend_RecommendFriend_Reject,
                                               Message,
                                               MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
    }

    /// <summary>
    /// 名前で検索して友人として申請する
    /// </summary>
    public void OnFindFriendBtn()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        // Searching one's own name, or a name for which Check_Game_Friend_Recommend_Friend_Same
        // returns true, is stopped with a warning before any request is sent.
        if (searchNameInput.value.Equals(ClientDataManager.Instance.OwnName))
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1109053));
            return;
        }

        if (ClientDataManager.Instance.Check_Game_Friend_Recommend_Friend_Same(searchNameInput.value))
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1109052));
            return;
        }

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendSearchFriend(searchNameInput.value);
    }

    /// <summary>
    /// 推薦された友人をフレンド申請
    /// </summary>
    /// <param name="obj"></param>
    public void OnFriendRequestBtn(GameObject obj)
    {
        MyFriendListItem item = obj.transform.parent.GetComponent<MyFriendListItem>();

        // フレンドの上限を確認
        if (ClientDataManager.Instance.GetGameFriend_List_Count() >= ClientDataManager.Instance.GameFriend_Max)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1109020));
            return;
        }

        // Uses the same order as accepting: the friend cap is checked first, then the
        // duplicate-name check on the row's name, and each failure ends with a warning and no
        // change to the selection.
        if (ClientDataManager.Instance.Check_Game_Friend_Recommend_Friend_Same(item.ItemRecommendFriendInfo.wszName))
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1109052));
            return;
        }

        currendSelectRecommendFriendInfo = item.ItemRecommendFriendInfo;
        string Message = MagiStringUtil.GetReplaceString(1109022, "#@Friend@#", currendSelectRecommendFriendInfo.wszName);

        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Friend_RecommendFriend_Request,
                                               Message,
                                               MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
    }
    #endregion

    /// <summary>
    /// 友人リストセット
    /// </summary>
    private void SetMyFriendList()
    {
        // Old rows are destroyed and friendListItem is cleared first, so rebuilding never stacks
        // rows.
        DeleteGridList();
        List<ClientDataManager.Game_Friend_Info> allUpdateFriendList = new List<ClientDataManager.Game_Friend_Info>();
        // The list is filled through ref; if the call returns false no rows are made, but the
        // count label below is still written from allUpdateFriendList.Count.
        if (ClientDataManager.Instance.GetGameFriendList(ref allUpdateFriendList))
        {
            GameObject friendListItemObj;
            MyFriendListItem item;
            for (int trans = 0; trans < allUpdateFriendList.Count; trans++)
            {
                friendListItemObj = NGUITools.AddChild(listGrid.gameObject, listItemGroup[(int)FriendPanelType.Type_MyFriend]);
                item = friendListItemObj.GetComponent<MyFriendListItem>();
                item.SetMyFriendListItem(allUpdateFriendList[trans]);
                // Only own-friend rows are kept in friendListItem, so FriendEventTimer and
                // RespFriendPoint act on these rows alone.
                friendListItem.Add(item);
            }
            ResetPosList();
        }
        // Fills #@Value01@# with the number of friends and #@Value02@# with GameFriend_Max, for
        // example 12 and 30.
        countLb.text = MagiStringUtil.GetReplaceString(1109014, "#@Value01@#", allUpdateFriendList.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.GameFriend_Max.ToString());
        helpTextLb.text = MagiStringUtil.GetString(1109033);
    }

    /// <summary>
    /// 承認待ちリストセット
    /// </summary>
    private void SetAcceptFriendList()
    {
        DeleteGridList();
        List<ClientDataManager.Recommend_Friend_Info> allRecommendFriendInfoList = new List<ClientDataManager.Recommend_Friend_Info>();
        if (ClientDataManager.Instance.GetRecommendFriend_WaitList(ref allRecommendFriendInfoList))
        {
            GameObject friendListItemObj;
            MyFriendListItem item;
            for (int trans = 0; trans < allRecommendFriendInfoList.Count; trans++)
            {
                friendListItemObj = NGUITools.AddChild(listGrid.gameObject, listItemGroup[(int)FriendPanelType.Type_Accept]);
                item = friendListItemObj.GetComponent<MyFriendListItem>();
                item.SetAcceptFriendListItem(allRecommendFriendInfoList[trans]);
                // Accept and recommend rows are activated here and are not added to
                // friendListItem.
                friendListItemObj.SetActive(true);
            }
            ResetPosList();
        }
        // The accept tab's count also uses GameFriend_Max as its limit.
        countLb.text = MagiStringUtil.GetReplaceString(1109014, "#@Value01@#", allRecommendFriendInfoList.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.GameFriend_Max.ToString());
        helpTextLb.text = string.Empty;
        toggleGroup[1].SetNewObj(ClientDataManager.Instance.CheckRecommendFriendNew());
    }

    /// <summary>
    /// 推薦リストセット
    /// </summary>
    private void SetRecommendFriendList()
    {
        DeleteGridList();
        List<ClientDataManager.Recommend_Friend_Info> allRecommendFriendInfoList = new List<ClientDataManager.Recommend_Friend_Info>();
        // This tab writes no count or help text, so countLb and helpTextLb keep what the previous
        // tab set.
        if (ClientDataManager.Instance.GetRecommendFriend_RecList(ref allRecommendFriendInfoList))
        {
            GameObject friendListItemObj;
            MyFriendListItem item;
            for (int trans = 0; trans < allRecommendFriendInfoList.Count; trans++)
            {
                friendListItemObj = NGUITools.AddChild(listGrid.gameObject, listItemGroup[(int)FriendPanelType.Type_Recommend]);
                item = friendListItemObj.GetComponent<MyFriendListItem>();
                item.SetRecommendFriendListItem(allRecommendFriendInfoList[trans]);
                friendListItemObj.SetActive(true);
            }
            ResetPosList();
        }
    }

    /// <summary>
    /// ハートポイント贈る応答
    /// </summary>
    public void RespFriendPoint()
    {
        // Starts the heart cooldown. With AddSendFriendPointTime at 3600, sendPointTime is set one
        // hour ahead; a tick a moment later sees just under an hour, so Hours is 0 and the
        // minute-only text shows 59.
        currentSelectFriendInfo.sendPointTime = System.DateTime.Now.AddSeconds(ClientDataManager.Instance.AddSendFriendPointTime);
        ClientDataManager.Instance.Set_Game_Friend_Info(currentSelectFriendInfo.nFriendID, currentSelectFriendInfo);

        Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadToastMessagePanelCompleteCB);
        // The toast text is built now and passed as the trailing argument, and it arrives as
        // param[0] in LoadToastMessagePanelCompleteCB.
        PrefabManager.Instance.LoadPrefab("", "ui/ui_lobby/ui_lobby_friend/UIToastMessage_Friend".ToLower(), System.Guid.Empty, loadComplateCB,
                                            MagiStringUtil.GetReplaceString(1109051, "#@Name@#", currentSelectFriendInfo.wszName));

        // Finds the row by nFriendID and redraws it with the new time, so its button goes to
        // cooldown without a full rebuild; a result of -1 leaves all rows alone.
        int findIndex = friendListItem.FindIndex(
                        (MyFriendListItem a) =>
                        {
                            ClientDataManager.Game_Friend_Info tempInfo = a.ItemFriendInfo;
                            return tempInfo.nFriendID.Equals(currentSelectFriendInfo.nFriendID);
                        });
        if (findIndex > -1)
        {
            friendListItem[findIndex].SetMyFriendListItem(currentSelectFriendInfo);
        }

        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// 友人削除
    /// </summary>
    public void SendFriendDelete()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendFriendDelete(currentSelectFriendInfo);
    }

    /// <summary>
    /// 友人削除応答
    /// </summary>
    /// <param name="bSuccess"></param>
    public void RespFriendDelete(bool bSuccess = true)
    {
        if (!bSuccess)
        {
            // On failure only a warning is shown, and local data and the list stay unchanged.
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1109029));
            LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
            return;
        }
        // Local data is removed before the rebuild so the deleted friend no longer appears.
        ClientDataManager.Instance.SetDeleteGameFriend_Info(currentSelectFriendInfo);

        isScrollRefresh = false;
        SetFriendPanel(FriendPanelType.Type_MyFriend);
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// 友人申請
    /// </summary>
    public void SendFriendRequest()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendRequestFriend(currendSelectRecommendFriendInfo.nFriendID);
    }

    /// <summary>
    /// 友人申請応答
    /// </summary>
    public void RespFriendRequest()
    {
        // The rebuilt recommend list reads from ClientDataManager, so it reflects what
        // Set_Recommend_Friend_Info just recorded for this friend.
        ClientDataManager.Instance.Set_Recommend_Friend_Info(currendSelectRecommendFriendInfo.nFriendID, currendSelectRecommendFriendInfo, true);

        isScrollRefresh = false;
        SetRecommendFriendList();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// 友人承認
    /// </summary>
    public void SendAcceptFriend()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendAcceptFriend(currendSelectRecommendFriendInfo.nFriendID);
    }

    /// <summary>
    /// 友人承認応答
    /// </summary>
    public void RespAcceptFriend()
    {
        // The accept and refusal responses both record the chosen entry with
        // Set_AcceptWait_Friend_Info(…, true) and then rebuild the accept list.
        ClientDataManager.Instance.Set_AcceptWait_Friend_Info(currendSelectRecommendFriendInfo.nFriendID, currendSelectRecommendFriendInfo, true);

        isScrollRefresh = false;
        SetAcceptFriendList();
        // Flags the own-friend tab so the next switch to it fetches the list from the server, and
        // turns on its new marker.
        toggleGroup[(int)FriendPanelType.Type_MyFriend].isUpdate = true;
        toggleGroup[(int)FriendPanelType.Type_MyFriend].SetNewObj(true);
        LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// 友人拒否
    /// </summary>
    public void SendRefusalFriend()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendRefusalFriend(currendSelectRecommendFriendInfo.nFriendID);
    }

    /// <summary>
    /// 友人拒否応答
    /// </summary>
    public void RespRefusalFriend(bool bSuccess)
    {
        ClientDataManager.Instance.Set_AcceptWait_Friend_Info(currendSelectRecommendFriendInfo.nFriendID, currendSelectRecommendFriendInfo, true);

        isScrollRefresh = false;
        SetAcceptFriendList();
        LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// 友人検索
    /// </summary>
    public void RespFriendSearch()
    {
        // An empty recommend list after a search gives a warning, but the list is still rebuilt
        // and then shows no rows.
        if (ClientDataManager.Instance.GetRecommendFriend_List_Count() <= 0)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1109023));
        }
        isScrollRefresh = true;
        SetRecommendFriendList();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// グループ削除
    /// </summary>
    private void DeleteGridList()
    {
        int grid_childCount = listGrid.transform.childCount;
        if (grid_childCount <= 0) return;
        // Walks from the last child down, so the children not yet visited keep their indices even
        // if a destroy detaches a child at once.
        for (int trans = grid_childCount - 1; trans >= 0; trans--)
        {
            Transform grid_childObj = listGrid.GetChild(trans);
            if (grid_childObj == null) continue;
            NGUITools.Destroy(grid_childObj.gameObject);
        }
        // Clears the row references together with the rows so FriendEventTimer never touches
        // destroyed items.
        friendListItem.Clear();
    }

    /// <summary>
    /// リスト整列
    /// </summary>
    void ResetPosList()
    {
        // When the scroll view has a SpringPanel, its target is zeroed so a spring still in motion
        // settles at the origin.
        SpringPanel springPanel = listView.GetComponent<SpringPanel>();
        if (springPanel)
        {
            Vector3 resetPos = springPanel.target;
            resetPos.Set(0, 0, 0);
            springPanel.target = resetPos;
        }
        // With isScrollRefresh true the bar goes to 0, the top; otherwise its current value is
        // kept.
        listScrollbar.value = (isScrollRefresh ? 0 : listScrollbar.value);
        // The grid is laid out after the rows were added, and then the view recomputes its
        // position.
        listGrid.Reposition();
        listView.UpdatePosition();
    }

    void LoadToastMessagePanelCompleteCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        // The loaded prefab is copied; o itself is not placed in the scene.
        GameObject newUIPanelObj = (UnityEngine.Object)Instantiate(o) as GameObject;
        newUIPanelObj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        newUIPanelObj.transform.localPosition = o.transform.localPosition;
        newUIPanelObj.transform.localScale = Vector3.one;
        // Depth rises by the popup root's child count, so a later toast draws above earlier ones;
        // for example, with 3 children the depth goes up by 3.
        newUIPanelObj.GetComponent<UIPanel>().depth += LobbySceneScriptManager.Instance.m_UIPopupAc.transform.childCount;

        UIToastMessage panelClass = newUIPanelObj.GetComponent<UIToastMessage>();
        // param[0] is the message string passed to LoadPrefab in RespFriendPoint.
        panelClass.Init((string)param[0]);
    }

    void OnDestroy()
    {
        // Unsubscribes only when a PatchManager instance still exists at teardown.
        if(PatchManager.Instance != null)
            PatchManager.Instance.onTimer -= FriendEventTimer;

        tweenUIGroup = null;
        tweenScale = null;
        titleLb = null;
        toggleGroup = null;
        listScrollbar = null;
        listView = null;
        listGrid = null;
        listItemGroup = null;
        countLb = null;
        helpTextLb = null;
        searchInputGroup = null;
        searchNameInput = null;
        searchInputTitleLb = null;
        textColor = null;
        friendListItem = null;
    }
}
