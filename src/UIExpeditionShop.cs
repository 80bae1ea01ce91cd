/*
 * Runs the expedition medal shop panel. Opening it plays a scale tween, and TweenComplete then
 * requests shop data from the server. RespShopInfo builds the item grid from the shop table and
 * the sold-out flags, then starts a reset countdown on the patch timer. A click on an item opens a
 * purchase popup, and RespShopBuy marks that item sold out, deducts medals locally and queues the
 * reward. Closing the panel clears the grid, then asks the server for details of each character or
 * item reward one at a time before hiding the panel.
 */
using UnityEngine;
using Magi;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIExpeditionShop : MonoBehaviour {
    /// <summary>
    /// Once resetCount reaches this value, a reset shows a warning instead of the confirm prompt.
    /// </summary>
    private const int MAX_RESET_COUNT = 3;

    public GameObject tweenGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel restoreCountLb;
    public UILabel restoreBtnLb;

    public UILabel ownMedalLb;
    public UILabel ownMedalValueLb;

    public UIScrollBar shopScrollBar;
    public UIScrollView shopView;
    public GameObject shopGrid;
    public GameObject shipItem;
    public TweenSprite npcSprite;

    public GameObject[] uiShopIcon;

    /// <summary>
    /// Set at the end of Awake. SetFrame waits on this flag before it starts the tween.
    /// </summary>
    private bool isLoadComplete = false;
    private bool isTweenComplete = false;
    private int resetCount = 0;
    /// <summary>
    /// Remaining time until the shop resets. Both ResetTimer overloads lower it by one after each
    /// redraw.
    /// </summary>
    private int resetRemainTimer = 0;

    private PointShopTableManager.STable shopTable = null;
    /// <summary>
    /// shopInfoList and shopItemList are filled in the same order, so one index refers to the same
    /// product in both lists.
    /// </summary>
    private List<PointShopInfo> shopInfoList = new List<PointShopInfo>();
    private List<UIExpeditionShopItem> shopItemList = new List<UIExpeditionShopItem>();
    private PointShopInfo selectShopInfo = null;

    private UIExpeditionShopPopupFrame uiPopupFrame;

    /// <summary>
    /// Rewards bought during this visit. They are used when the panel closes to request fresh
    /// character or gear data.
    /// </summary>
    private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();

    void Awake() {
        tweenScale = tweenGroup.GetComponent<TweenScale>();

        if (titleLb != null)
            titleLb.text = MagiStringUtil.GetString(1118051);
        if (restoreBtnLb != null)
        restoreBtnLb.text = MagiStringUtil.GetString(1118054);
        if (ownMedalLb != null)
            ownMedalLb.text = MagiStringUtil.GetString(1118052);
        if (restoreCountLb != null)
            restoreCountLb.text = string.Empty;

        gameObject.SetActive(false);
        isLoadComplete = true;
    }

    /// <summary>
    /// The object is activated first because a string-named coroutine can only start on an active
    /// object. On the first open, this also runs Awake.
    /// </summary>
    public void OpenFrame() {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        StartCoroutine("SetFrame");
    }

    private IEnumerator SetFrame() {
        while (!isLoadComplete) {
            yield return null;
        }

        rewardList.Clear();
        isTweenComplete = false;
        tweenGroup.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }

    public void TweenComplete() {
        isTweenComplete = true;

        if (TutorialManager.Instance.CheckTutorialProgress) {
            TutorialManager.Instance.ClearEventSequence();
        }
		// Shop contents always come from the server after the open tween, and RespShopInfo
		// receives the reply.
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionShopInfo();
    }

    public void OnCloseButton() {
        // A close during a pending request is ignored, so the response does not arrive on a
        // torn-down panel.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) {
            return;
        }
        
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence()) {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        CloseFrame();
    }

	public void CloseFrame() {
        if (gameObject.activeSelf) {
            StartCoroutine("RefreshInfo");
        }
	}

    /// <summary>
    /// Runs as a coroutine so it can wait between reward requests. After each Character or Item
    /// request, the loop waits until the lobby server type returns to Type_None. Goods rewards send
    /// no request.
    /// </summary>
    private IEnumerator RefreshInfo() {
        npcSprite.TweenOff();
        ResetFrame();

        if (uiPopupFrame != null) {
            uiPopupFrame.ClosePanel();
        }
        
        for (int i = 0; i < rewardList.Count; i++) {
            switch (rewardList[i].type) {
                case "Character":
                    LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterInfo(rewardList[i].id);
                    break;
                case "Item":
                    LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearInfo(rewardList[i].id);
                    break;
            }
            while (!LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWType.Equals(WWW_Lobby_Server.WWW_Lobby_Type.Type_None)) {
                yield return null;
            }
        }
        rewardList.Clear();

        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Each row prefab holds a fixed number of item cells. The row count is items divided by cells
    /// per row, plus one. For example, 10 items with 4 cells per row gives 3 rows and 12 cells, and
    /// the 2 spare cells are left uninitialised. The click listener is added only once per cell.
    /// </summary>
    private void UpdateList() {
        GameObject addGo = null;
        PlayerItemList item = null;
        int tmpCount = (shopInfoList.Count / shipItem.GetComponent<PlayerItemList>().GetExpeditionShopItemList.Count) + 1;

        for (int i = 0; i < tmpCount; i++) {
            addGo = NGUITools.AddChild(shopGrid.gameObject, shipItem);
            item = addGo.GetComponent<PlayerItemList>();
            shopItemList.AddRange(item.GetExpeditionShopItemList);
        }
  
        for (int i = 0; i < shopItemList.Count; i++) {
            if (shopInfoList.Count <= i) {
                continue;
            }
            // The product type, cast to int, selects the icon prefab, so uiShopIcon must be
            // ordered by PointShopType value.
            shopItemList[i].Init(shopInfoList[i], uiShopIcon[(int)shopInfoList[i].type]);
            if (shopItemList[i].gameObject.GetComponent<UIEventListener>() == null) {
                UIEventListener listener = shopItemList[i].gameObject.AddComponent<UIEventListener>();
                listener.onClick += OnShopItemClick;
            }
        }
        ResetPosList();
    }

    /// <summary>
    /// Clears any pending spring target before repositioning, so the scroll view settles at the top
    /// instead of gliding back to an old offset.
    /// </summary>
    private void ResetPosList() {
        SpringPanel springPanel = shopView.GetComponent<SpringPanel>();

        if (springPanel) {
            Vector3 temp = springPanel.target;
            temp.Set(0f, 0f, 0f);
            springPanel.target = temp;
        }
        
        shopGrid.GetComponent<UIGrid>().Reposition();
        shopView.ResetPosition();
    }

    /// <summary>
    /// With an empty grid the method returns early, and the lists and timer subscription are left
    /// as they are. Otherwise children are destroyed from the last one back.
    /// </summary>
    private void ResetFrame() {
        int childCount = shopGrid.transform.childCount;
        if (childCount <= 0) {
            return;
        }
        for (int i = childCount - 1; i >= 0; i--) {
            Transform tr = shopGrid.transform.GetChild(i);

            if (tr == null) {
                continue;
            }

            NGUITools.Destroy(tr.gameObject);
        }
        
        if (PatchManager.Instance != null)
            PatchManager.Instance.onTimer -= ResetTimer;

        shopInfoList.Clear();
        shopItemList.Clear();
    }

    /// <summary>
    /// Sold-out items ignore clicks. The product is saved in selectShopInfo for RespShopBuy. The
    /// popup receives the item's position as a 1-based index, so the first item is 1.
    /// </summary>
    public void OnShopItemClick(GameObject obj) {
        UIExpeditionShopItem shopItem = obj.GetComponent<UIExpeditionShopItem>();

        if (shopItem != null) {
            if (shopItem.GetInfo.isSoldOut) {
                return;
            }

            selectShopInfo = shopItem.GetInfo;
            int selectIndex = shopInfoList.FindIndex(delegate(PointShopInfo a) {
                return a.Equals(shopItem.GetInfo);
            });

            if (uiPopupFrame == null) {
                LoadAssetbundle.LoadPrefabComplateCB loadPrefabCB = LoadPanelComplateCB;
                PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_expedition/Panel_Expedition_Shop_Popup_UI".ToLower(), System.Guid.Empty, loadPrefabCB, shopItem.GetInfo, selectIndex + 1);
            } else {
                uiPopupFrame.OpenFrame(shopItem.GetInfo, shopTable.id, selectIndex + 1, uiShopIcon[(int)shopItem.GetInfo.type]);
            }
        }
    }

    public void OnShopReset() {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) {
            return;
        }
        // The cost shown is 30 times (resetCount + 1), formatted with separators. This gives 30
        // for the first reset, 60 for the second and 90 for the third.
        if (!resetCount.Equals(MAX_RESET_COUNT)) {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Expedition_Shop_Reset, MagiStringUtil.GetReplaceString(1118056, "#@value1@#", string.Format("{0:n0}", 30 * (resetCount + 1)), "#@value2@#", resetCount.ToString()), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
        } else {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(401300000));
        }
    }

    /// <summary>
    /// soldOutArray is indexed in step with the table's pointShopList and must be at least as long.
    /// ResetFrame runs first so that repeated responses do not stack grids or timer handlers.
    /// </summary>
    public void RespShopInfo(int productID, int reset, int resetTimer, bool[] soldOutArray) {
        ResetFrame();
        if (PointShopTableManager.Instance.FindTable(productID, out shopTable)) {
            for (int i = 0; i < shopTable.pointShopList.Count; i++) {
                shopInfoList.Add(new PointShopInfo(shopTable.pointShopList[i].type, shopTable.pointShopList[i].code, shopTable.pointShopList[i].value, shopTable.pointShopList[i].price, soldOutArray[i]));
            }
            UpdateList();
        }

        if (ownMedalValueLb != null) {
            ownMedalValueLb.text = string.Format("{0:n0}", GoodsManager.Instance.GetGoodsValue(ItemType.Type_Expedition_Medal));
        }

        resetCount = reset;
        // Draws the countdown once right away, then the patch timer keeps it updating.
        ResetTimer(resetTimer);
        if (PatchManager.Instance != null)
            PatchManager.Instance.onTimer += ResetTimer;

        LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
        npcSprite.TweenOn();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    public void RespShopBuy(int rewardID) {
        if (selectShopInfo != null) {
            int selectIndex = shopInfoList.FindIndex(delegate(PointShopInfo a) {
                return a.Equals(selectShopInfo);
            });
            // The same index is used for both lists, which stay aligned because UpdateList builds
            // them in the same order.
            if (selectIndex > -1) {
                selectShopInfo.isSoldOut = true;
                shopInfoList[selectIndex] = selectShopInfo;
                shopItemList[selectIndex].Refresh(selectShopInfo);
            }

            // Medals are deducted locally by the item's price, so the label matches without
            // another server call.
            GoodsManager.Instance.AddGoodsValue(ItemType.Type_Expedition_Medal, -selectShopInfo.price);
            if (ownMedalValueLb != null) {
                ownMedalValueLb.text = string.Format("{0:n0}", GoodsManager.Instance.GetGoodsValue(ItemType.Type_Expedition_Medal));
            }

            RewardKeyPair tempReward = new RewardKeyPair();
            switch (selectShopInfo.type) {
                case PointShopType.Type_Character:
                    tempReward.type = "Character";
                    tempReward.id = rewardID;
                    tempReward.code = selectShopInfo.code;
                    tempReward.count = selectShopInfo.value;
                    break;
                case PointShopType.Type_Gear:
                    tempReward.type = "Item";
                    tempReward.id = rewardID;
                    // Gear codes are offset by one here, the same offset UIExpeditionShopItem uses
                    // when it looks up the gear table.
                    tempReward.code = selectShopInfo.code + 1;
                    tempReward.count = selectShopInfo.value;
                    break;
                case PointShopType.Type_Goods:
                    // Goods rewards carry no id, and RefreshInfo sends no request for them.
                    tempReward.type = "Goods";
                    tempReward.code = selectShopInfo.code;
                    tempReward.count = selectShopInfo.value;
                    break;
            }
            rewardList.Add(tempReward);
            LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(tempReward, false);
        }

        uiPopupFrame.ClosePanel();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// Stores the server's remaining time and draws it. Day, hour and minute parts appear only when
    /// above zero. Seconds appear even when zero, so the label never goes empty. The four parts are
    /// joined with spaces, so missing parts leave extra spaces.
    /// </summary>
    private void ResetTimer(int timer) {
        resetRemainTimer = timer;

        string remainDayString = string.Empty;
        string remainHourString = string.Empty;
        string remainMinuteString = string.Empty;
        string remainSecondString = string.Empty;

        int remainTimeDay = MagiUtil.GetRemainTime_Day(resetRemainTimer);
        if (remainTimeDay > 0) {
            remainDayString = MagiStringUtil.GetReplaceString(1112032, "#@Day@#", remainTimeDay.ToString());
        }

        int remainTimeHour = MagiUtil.GetRemainTime_Hour(resetRemainTimer, false);
        if (remainTimeHour > 0) {
            remainHourString = MagiStringUtil.GetReplaceString(1112033, "#@Hour@#", remainTimeHour.ToString());
        }

        int remainTimeMinute = MagiUtil.GetRemainTime_Minute(resetRemainTimer, false);
        if (remainTimeMinute > 0) {
            remainMinuteString = MagiStringUtil.GetReplaceString(1112034, "#@Minute@#", remainTimeMinute.ToString());
        }

        int remainTimeSecond = MagiUtil.GetRemainTime_Second(resetRemainTimer, false);
        if (remainTimeSecond > -1) {
            remainSecondString = MagiStringUtil.GetReplaceString(1112031, "#@Sec@#", remainTimeSecond.ToString());
        }
        
        if (restoreCountLb != null)
            restoreCountLb.text = MagiStringUtil.GetReplaceString(1118053, "#@Timer@#", string.Format("{0} {1} {2} {3}", remainDayString, remainHourString, remainMinuteString, remainSecondString));

        resetRemainTimer--;
    }

    /// <summary>
    /// Redraws from the stored resetRemainTimer instead of a passed value, then decrements it, so
    /// repeated calls count the display down one step each time.
    /// </summary>
    private void ResetTimer() {
        string remainDayString = string.Empty;
        string remainHourString = string.Empty;
        string remainMinuteString = string.Empty;
        string remainSecondString = string.Empty;

        int remainTimeDay = MagiUtil.GetRemainTime_Day(resetRemainTimer);
        if (remainTimeDay > 0) {
            remainDayString = MagiStringUtil.GetReplaceString(1112032, "#@Day@#", remainTimeDay.ToString());
        }

        int remainTimeHour = MagiUtil.GetRemainTime_Hour(resetRemainTimer, false);
        if (remainTimeHour > 0) {
            remainHourString = MagiStringUtil.GetReplaceString(1112033, "#@Hour@#", remainTimeHour.ToString());
        }

        int remainTimeMinute = MagiUtil.GetRemainTime_Minute(resetRemainTimer, false);
        if (remainTimeMinute > 0) {
            remainMinuteString = MagiStringUtil.GetReplaceString(1112034, "#@Minute@#", remainTimeMinute.ToString());
        }

        int remainTimeSecond = MagiUtil.GetRemainTime_Second(resetRemainTimer, false);
        if (remainTimeSecond > -1) {
            remainSecondString = MagiStringUtil.GetReplaceString(1112031, "#@Sec@#", remainTimeSecond.ToString());
        }

        if (restoreCountLb != null)
            restoreCountLb.text = MagiStringUtil.GetReplaceString(1118053, "#@Timer@#", string.Format("{0} {1} {2} {3}", remainDayString, remainHourString, remainMinuteString, remainSecondString));

        resetRemainTimer--;
    }

    /// <summary>
    /// Reads the product back from param[0] and its 1-based position from param[1], the values
    /// OnShopItemClick passed to LoadPrefab, then opens the popup with the current table id.
    /// </summary>
    private void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param) {
        GameObject go = Instantiate(o) as GameObject;
        go.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        uiPopupFrame = go.GetComponent<UIExpeditionShopPopupFrame>();

        PointShopInfo info = (PointShopInfo)param[0];
        uiPopupFrame.OpenFrame(info, shopTable.id, (int)param[1], uiShopIcon[(int)info.type]);
    }
    
    /// <summary>
    /// The timer handler is removed here as well, because ResetFrame skips removing it when the
    /// grid is empty.
    /// </summary>
    void OnDestroy() {
        if (PatchManager.Instance != null)
            PatchManager.Instance.onTimer -= ResetTimer;

        tweenGroup = null;
        tweenScale = null;
        titleLb = null;
        restoreCountLb = null;
        restoreBtnLb = null;
        ownMedalLb = null;
        ownMedalValueLb = null;
        shopScrollBar = null;
        shopView = null;
        shopGrid = null;
        shipItem = null;
        npcSprite = null;
        uiShopIcon = null;
        shopTable = null;
        shopInfoList = null;
        shopItemList = null;
        selectShopInfo = null;
        uiPopupFrame = null;
        rewardList = null;
    }
}
