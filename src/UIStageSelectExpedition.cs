/*
 * Runs the expedition stage-select panel. LoadObject must run before OpenStageSelectExpedition: it
 * creates the help and stage-info popups, one stage item per entry in itemListPosition and the
 * scroll range, and later methods index into those without building them again. Opening the panel
 * switches the lobby to expedition mode, hooks the back button, fills the player's class and rank,
 * and scrolls to the current stage. A click on an item shows a message, opens stage info or sends
 * a server request. The public Receive methods let other code open stage info, apply a reward or
 * reload every item state. The selection marker's position is kept in selectGroupPos and written
 * back every LateUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIStageSelectExpedition : MonoBehaviour
{
    /// <summary>
    /// One entry per stage item: its length sets how many items LoadObject creates, entry i belongs
    /// to stage ID i + 1, and its x values are divided by scrollFactor to get scroll bar positions.
    /// </summary>
    public Vector3[] itemListPosition = null;

    public GameObject itemListView = null;
    public GameObject itemListGrid = null;
    public GameObject mapGroup = null;
    public GameObject stageItemExpeditionPrefab = null;
    public GameObject uiHelpExpedetionPrefab = null;
    public GameObject uiStageInfoExpedetionPrefab = null;
    public UILabel resetButtonText = null;
    public UILabel medalShopButtonText = null;
    public UISprite arenaRankSp = null;
    public UILabel myInfoTitleLb = null;
    public UILabel expeditionClassLb = null;
    public UILabel arenaRankTitleLb = null;
    public UILabel arenaRankLb = null;
    public UIScrollBar uiScrollBar = null;
    public GameObject selectGroup = null;

    /// <summary>
    /// Filled in the same order as itemListPosition, so the item for stage level L sits at index L
    /// - 1.
    /// </summary>
    private List<UIStageItemExpedition> uiStageItemExpeditionList = null;

    /// <summary>
    /// Scrollable width: the map collider's width minus the panel's visible width.
    /// StartScrollBarPosition divides an item's x by it to get a scroll bar value from 0 to 1.
    /// </summary>
    private float scrollFactor = 0.0f;

    private Transform thisTransform = null;

    /// <summary>
    /// Shared row buffer. SetAllStageItemFromTable overwrites it for each item, and
    /// SetUIStageSelectExpeditionInfo sets it to the class row for the player's max point, so its
    /// contents depend on which of the two ran last.
    /// </summary>
    private ExpeditionTableManager.CTable expeditionTable = null;

    [HideInInspector]
    public UIHelpExpedition uiHelpExpedition = null;
    [HideInInspector]
    public UIStageInfoExpedition uiStageInfoExpedition = null;
    [HideInInspector]
    public UIExpeditionShop uiExpeditionShop = null;
    [HideInInspector]
    public bool isLoadComplete = false;

	// BGMのパス.
	public string soundPathName = "sound/BGM/01_Support_BGM";
    private float scaleTimeConst = 0.25f; // オブジェクトが拡大縮小するまでにかかる時間.
    private float scaleDelayTimeConst = 0.3f; // オブジェクトが拡大し始めるまでにかかる時間.
	/// <summary>
	/// Local position the selection marker is pinned to. It is taken from the current stage item's
	/// ItemPosition and stays at zero until a valid stage level has been seen.
	/// </summary>
	private Vector3 selectGroupPos = Vector3.zero;

    private void Awake()
    {
        // The panel starts hidden and reports itself as loaded to the lobby manager at once; the
        // real setup waits for LoadObject.
        this.gameObject.SetActive(false);
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }

    public void LoadObject()
    {
        this.thisTransform = this.gameObject.transform;

        GameObject newObj = null;
        UIStageItemExpedition uiStageItem = null;

        // Each popup is created only while its reference is still null. NGUITools.AddChild resets
        // the local position, so the prefab's own local position is copied back.
        if (uiHelpExpedition == null)
        {
            newObj = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_UIPopupAc, uiHelpExpedetionPrefab);
            if (newObj != null)
            {
                newObj.name = "Panel_Help_Expedition_UI";
                newObj.transform.localPosition = uiHelpExpedetionPrefab.transform.localPosition;

                this.uiHelpExpedition = newObj.GetComponent<UIHelpExpedition>();
            }
        }

        if (uiStageInfoExpedition == null)
        {
            newObj = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_UIPopupAc, uiStageInfoExpedetionPrefab);
            if (newObj != null)
            {
                newObj.name = "Panel_Stage_Info_Expedition_UI";
                newObj.transform.localPosition = uiStageInfoExpedetionPrefab.transform.localPosition;

                this.uiStageInfoExpedition = newObj.GetComponent<UIStageInfoExpedition>();
            }
        }

        this.uiStageItemExpeditionList = new List<UIStageItemExpedition>();

        // Stage IDs are 1-based: the third position (i = 2) becomes "StageItem3" with stage ID 3.
        // The click delegate is hooked here, so every created item routes clicks to
        // StageItemButtonClick.
        for (int i = 0; i < this.itemListPosition.Length; i++)
        {
            if (stageItemExpeditionPrefab != null)
            {
                newObj = NGUITools.AddChild(itemListGrid, this.stageItemExpeditionPrefab);
                if (newObj != null)
                {
                    uiStageItem = newObj.GetComponent<UIStageItemExpedition>();
                    newObj.name = "StageItem" + (i + 1).ToString();
                    uiStageItem.Init(this.itemListView.GetComponent<UIScrollView>());
                    uiStageItem.ItemPosition = this.itemListPosition[i];
                    uiStageItem.SetStageItemID(i + 1);
                    uiStageItem.delegateStageItemButtonClick += StageItemButtonClick;
                    this.uiStageItemExpeditionList.Add(newObj.GetComponent<UIStageItemExpedition>());
                }
            }
        }

        // Worked example: a map collider 3000 wide and a view 960 wide give 2040, so an item at x
        // = 1020 maps to a scroll value of 0.5.
        this.scrollFactor = this.mapGroup.GetComponent<BoxCollider>().size.x - this.itemListView.GetComponent<UIPanel>().GetViewSize().x;

        // Both calls need the item list that was just built.
        this.SetText();
        this.SetAllStageItemFromTable();

        this.isLoadComplete = true;

	}

	/// <summary>
	/// Runs after the frame's other updates and overwrites any change made earlier in the frame, so
	/// the marker stays on the selected stage item.
	/// </summary>
	void LateUpdate()
	{
		if (this.selectGroup != null) {
			this.selectGroup.transform.localPosition = this.selectGroupPos;
		}
	}

    /// <summary>
    /// Fills the fixed labels from the string table. Any label that is not assigned is skipped.
    /// </summary>
    private void SetText()
    {
        if (this.resetButtonText != null)
        {
            this.resetButtonText.text = MagiStringUtil.GetString(1010003);
        }

        if (this.myInfoTitleLb != null)
        {
            this.myInfoTitleLb.text = MagiStringUtil.GetString(1010007);
        }

        if (this.arenaRankTitleLb != null)
        {
            this.arenaRankTitleLb.text = MagiStringUtil.GetString(1010009);
        }

        if (medalShopButtonText != null)
        {
            medalShopButtonText.text = MagiStringUtil.GetString(1118050);
        }
    }

    /// <summary>
    /// Recomputes each item's icon state from its table row, the current stage level and the
    /// player's max arena point. With level 3, rows 1 and 2 become Clear. Row 3 becomes
    /// Impossibility only when the max point is below its nPvpPoint; otherwise it keeps whatever
    /// state info.Clear() left. Rows 4 and above become RewardBox for reward rows, and otherwise
    /// Impossibility or Possibility depending on the point check.
    /// </summary>
    private void SetAllStageItemFromTable()
    {
        int id = -1;

        UIStageItemExpeditionInfo info = new UIStageItemExpeditionInfo();

        ClientDataManager.Arene_Own_Info ownInfo = ClientDataManager.Instance.GetArenaOwnInfo();

        foreach (UIStageItemExpedition stageItem in this.uiStageItemExpeditionList)
        {
            // The item's own info object is edited and then handed back through
            // SetStageItemExpedition, so the object created above is just a placeholder.
            info = stageItem.GetStageItemExpeditionInfo;
            id = info.itemId;
            if (ExpeditionTableManager.Instance.FindTableByID(id, out expeditionTable))
            {
                // The info is reset before it is refilled, so itemId and the rank name are written
                // again from the row.
                info.Clear();

                info.itemId = this.expeditionTable.nID;
                info.itemRankName = MagiStringUtil.GetString(this.expeditionTable.nStepString);
                // 解放されている場合.
                if (this.expeditionTable.nID < ClientDataManager.Instance.SelectedExpeditionStageLv)
                {
                    info.itemIconStateType = eItemIconStateType.Clear;
                }
                else if (this.expeditionTable.nID > ClientDataManager.Instance.SelectedExpeditionStageLv)
                {
                    if (this.expeditionTable.category.Equals((ExpeditionTableManager.Category)ExpeditionTableManager.Category.Type_Reward))
                    {
                        info.itemIconStateType = eItemIconStateType.RewardBox;
                    }
                    else if (ownInfo.nMaxPoint < this.expeditionTable.nPvpPoint)
                    {
                        info.itemIconStateType = eItemIconStateType.Impossibility;
                    }
                    else
                    {
                        info.itemIconStateType = eItemIconStateType.Possibility;
                    }
                }
                else if (ownInfo.nMaxPoint < this.expeditionTable.nPvpPoint)
                {
                    info.itemIconStateType = eItemIconStateType.Impossibility;
                }

                stageItem.SetStageItemExpedition(info, this.expeditionTable);
            }
            else
            {
                // A missing row is only logged, and that item keeps its previous display.
                MagiDebug.LogError(string.Format("Expedition Table not found. {0}", id));
            }
        }
    }

	public void OpenStageSelectExpedition()
    {
        // Order matters: the mode and main bar are set first, then the panel is activated before
        // its info, scroll position and marker are refreshed.
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_Expedition;
        ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.ExpeditionMode;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_Expedition_Medal);
        // A handler is added on every open, and CloseStageSelectExpedition removes one, so each
        // open must be paired with a close or the back button will fire twice.
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnStageSelectExpeditionPrevButton;
        // The BGM is loaded only when a path is set; an empty soundPathName skips it.
        if (this.soundPathName.Length > 0)
        {
            AudioClipManager.Instance.LoadSound(this.soundPathName);
        }
        this.gameObject.SetActive(true);
        this.SetUIStageSelectExpeditionInfo();

        this.StartScrollBarPosition();

        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            TutorialManager.Instance.CheckTutorial();
        }

        // Hides the loading frame once the panel is ready.
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);

    }

    /// <summary>
    /// Shows the player's expedition class and arena tier icon, both looked up from their max arena
    /// point. A failed lookup is only logged; the tier icon then falls back to the
    /// default-constructed STable.
    /// </summary>
    private void SetUIStageSelectExpeditionInfo()
    {
        ClientDataManager.Arene_Own_Info ownInfo = ClientDataManager.Instance.GetArenaOwnInfo();

        if (!ExpeditionTableManager.Instance.FindExpeditionClass(ownInfo.nMaxPoint, out this.expeditionTable))
        {
            MagiDebug.LogError(string.Format("Expedition Table not found. {0}", ownInfo.nMaxPoint));
        }

        PvpTierTableManager.STable pvpTierTable = new PvpTierTableManager.STable();
        if (!PvpTierTableManager.Instance.FindPvpTierTable_Point(ownInfo.nMaxPoint, out pvpTierTable))
        {
            MagiDebug.LogError(string.Format("PvpTier Table not found. {0}", ownInfo.nMaxPoint));
        }

        if (this.arenaRankSp != null)
        {
            this.arenaRankSp.spriteName = pvpTierTable.szIconName;
        }

        if (this.expeditionClassLb != null)
        {
            this.expeditionClassLb.text = MagiStringUtil.GetString(this.expeditionTable.nStepString);
        }

        if (arenaRankLb != null)
        {
            // "{0:n0}" adds group separators, so 12345 shows as "12,345" under an English culture.
            // That text replaces the placeholder in string 1010008.
            arenaRankLb.text = MagiStringUtil.GetReplaceString(1010008, "#@Value@#", string.Format("{0:n0}", ownInfo.nMaxPoint));
        }
    }

    private void StartScrollBarPosition()
    {
        // The index is clamped to the list: level 0 gives index 0, and level 10 with 8 positions
        // gives index 7. The scroll value is also clamped to 0..1, so items close to either end do
        // not scroll past the edge.
        int index = Mathf.Clamp(ClientDataManager.Instance.SelectedExpeditionStageLv - 1, 0, this.itemListPosition.Length - 1);
        this.uiScrollBar.value = Mathf.Clamp(this.itemListPosition[index].x / this.scrollFactor, 0.0f, 1.0f);
        // Applies the new scroll bar value to the scroll view.
        this.itemListView.GetComponent<UIScrollView>().UpdatePosition();

        this.SetSelectGroupPosition();
    }

    private void SetSelectGroupPosition()
    {
        // Only a level from 1 up to the item count moves the marker; any other level leaves
        // selectGroupPos as it was.
        if (ClientDataManager.Instance.SelectedExpeditionStageLv > 0 && this.uiStageItemExpeditionList.Count >= ClientDataManager.Instance.SelectedExpeditionStageLv)
        {
            int index = ClientDataManager.Instance.SelectedExpeditionStageLv - 1;
            UIStageItemExpedition uiStageItem = this.uiStageItemExpeditionList[index];
            this.selectGroupPos = uiStageItem.ItemPosition;
        }
    }

    /// 選択クエスト画面表示終了
    public void CloseStageSelectExpedition()
    {
        // A panel that is already inactive returns early, so a second close neither unsubscribes
        // the handler again nor closes the popups again.
        if (null == this.gameObject)
        {
            return;
        }

        if (false == this.gameObject.activeInHierarchy)
        {
            return;
        }

        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnStageSelectExpeditionPrevButton;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);
        // These two popups are called without null checks, so LoadObject must have created them
        // first.
        this.uiHelpExpedition.CloseUIHelpExpedition();
        this.uiStageInfoExpedition.CloseUIStageInfoExpedition();
        if (this.uiExpeditionShop != null)
        {
            this.uiExpeditionShop.CloseFrame();
        }

        // The tutorial's select sequence is cleared only when a tutorial is running and that
        // sequence is active.
        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        this.gameObject.SetActive(false);
    }

    private void OnStageSelectExpeditionPrevButton(GameObject obj)
    {
        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }
        // OpenPrevPanel is handed to SetCameraFade as its callback, not called directly.
        MagiUtil.CameraFadeCB cb = ClientDataManager.Instance.OpenPrevPanel;
        LobbySceneScriptManager.Instance.SetCameraFade(cb);
    }

    private void StageItemButtonClick(UIStageItemExpeditionInfo info)
    {
        // Clicks are ignored while a lobby server post is in progress.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        ExpeditionTableManager.CTable expeditionTable;
        if (!ExpeditionTableManager.Instance.FindTableByID(info.itemId, out expeditionTable))
        {
            MagiDebug.LogError(string.Format("Expedition table not found. {0}", info.itemId));
        }

        /// 選択クエストがまだ進めない場合
        if (info.itemIconStateType == eItemIconStateType.Impossibility)
        {
            // Fills two placeholders: the class name of the row and the arena point it needs.
            string value = MagiStringUtil.GetReplaceString(1010108, "#@Value@#", MagiStringUtil.GetString(expeditionTable.nStepString), "#@Point@#", expeditionTable.nPvpPoint.ToString());
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Expedition_Need_Class, value, MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
        }
        /// 既にクリアされている場合
        else if (info.itemIconStateType == eItemIconStateType.Clear)
        {
            string value = MagiStringUtil.GetString(1010109);
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(value);
        }
        else if (this.uiStageInfoExpedition != null && info.itemId.Equals(ClientDataManager.Instance.SelectedExpeditionStageLv))
        {
            if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }

            // Stage rows open stage info; every other category requests that row's reward from the
            // server.
            if (expeditionTable.category.Equals(ExpeditionTableManager.Category.Type_Stage))
            {
                this.uiStageInfoExpedition.CurrentStageItemID = info.itemId;
                // When ExpeditionInfoCheck is set, the stage info is requested from the server
                // instead of opened here. Opening it is then left to other code, such as
                // ReceiveOpenStageInfoExpedition.
                if (ClientDataManager.Instance.ExpeditionInfoCheck)
                {
                    LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionInfo(info.itemId, false);
                }
                else
                {
                    this.uiStageInfoExpedition.OpenUIStageInfoExpedition();
                }
            }
            else
            {
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionGetReward(info.itemId);
            }
        }
    }

    /// <summary>
    /// Opens the stage info popup from outside, with the same tutorial handling as a direct click.
    /// </summary>
    public void ReceiveOpenStageInfoExpedition()
    {
        if (this.uiStageInfoExpedition != null)
        {
            if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }

            this.uiStageInfoExpedition.OpenUIStageInfoExpedition();
        }
    }

    public void ReceiveSetAllStageItemFromTable()
    {
        // Started by name as a coroutine, so the reload can wait for user info to finish.
        this.StartCoroutine("StartSetAllStageItemFromTable");
    }

    /// <summary>
    /// Shows a single "Goods" reward entry with code 35 and the given count. It then refreshes the
    /// item states, scrolls back to the current stage and hides the loading frame.
    /// </summary>
    public void ReceiveGetReward(int medalCount)
    {
        List<RewardKeyPair> rewardList = new List<RewardKeyPair>();
        RewardKeyPair medalReward = new RewardKeyPair();

        medalReward.type = "Goods";
        medalReward.code = 35;
        medalReward.count = medalCount;
        rewardList.Add(medalReward);
        LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(rewardList, false);

        this.SetAllStageItemFromTable();
        this.StartScrollBarPosition();

        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    private IEnumerator StartSetAllStageItemFromTable()
    {
        while (ClientDataManager.Instance.UserInfo_Complete == false) yield return null;

        // ステージ選択.
        this.SetAllStageItemFromTable();
        // Unlike StartScrollBarPosition, this resets the scroll to the start instead of moving to
        // the current stage; only the marker follows the stage level.
        this.uiScrollBar.value = 0.0f;
        this.itemListView.GetComponent<UIScrollView>().ResetPosition();

        this.SetSelectGroupPosition();

        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    public void OnResetButton()
    {
        // With at least one reset left, this asks for confirmation with message type
        // Type_Expedition_Reset and does not reset anything itself. With no resets left, it shows
        // a warning.
        if (ClientDataManager.Instance.OwnExpeditionResetCount > 0)
        {
            if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }

            string value = MagiStringUtil.GetString(1010110);
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Expedition_Reset, value, MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
        }
        else
        {
            string value = MagiStringUtil.GetString(1010114);
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(value);
        }
    }

    public void OnExpeditionShopButton()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
        {
            TutorialManager.Instance.SelectEventSequenceDisable();
        }

        // The shop is loaded only once: the first press loads the prefab through PrefabManager,
        // which opens it in LoadPanelComplateCB. Later presses reopen the cached instance.
        if (this.uiExpeditionShop == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB cb = LoadPanelComplateCB;
            string prefabPath = "ui/ui_lobby/ui_lobby_expedition/Panel_Expedition_Shop_UI".ToLower();
            PrefabManager.Instance.LoadPrefab(string.Empty, prefabPath, System.Guid.Empty, cb);
        }
        else
        {
            this.uiExpeditionShop.OpenFrame();
        }
    }

    public void OnHelpButton()
    {
        if (this.uiHelpExpedition != null)
        {
            // The help popup always opens with the HelpNeedArenaPoint type.
            sHelpExpeditionInfo info = new sHelpExpeditionInfo();
            info.Clear();
            info.type = eHelpExpeditionType.HelpNeedArenaPoint;

            if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }

            this.uiHelpExpedition.OpenUIHelpExpedition(info);
        }
    }

    /// <summary>
    /// Places the loaded shop under the lobby popup root with zero position and unit scale. It
    /// caches the component so the next shop press reopens it instead of loading again.
    /// </summary>
    private void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        GameObject expeditionShopObj = GameObject.Instantiate(o) as GameObject;
        expeditionShopObj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        expeditionShopObj.transform.localPosition = Vector3.zero;
        expeditionShopObj.transform.localScale = Vector3.one;

        this.uiExpeditionShop = expeditionShopObj.GetComponent<UIExpeditionShop>();
        this.uiExpeditionShop.OpenFrame();
    }

    /// <summary>
    /// Releases the references this panel holds when it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        this.itemListPosition = null;

        this.itemListView = null;
        this.itemListGrid = null;
        this.mapGroup = null;

        this.stageItemExpeditionPrefab = null;
        this.uiHelpExpedetionPrefab = null;
        this.uiStageInfoExpedetionPrefab = null;

        this.resetButtonText = null;
        this.medalShopButtonText = null;

        this.arenaRankSp = null;

        this.myInfoTitleLb = null;
        this.expeditionClassLb = null;
        this.arenaRankTitleLb = null;
        this.arenaRankLb = null;
        this.uiScrollBar = null;
        this.selectGroup = null;

        this.uiStageItemExpeditionList = null;

        this.thisTransform = null;

        this.expeditionTable = null;

        this.uiHelpExpedition = null;
        this.uiStageInfoExpedition = null;
    }
}
