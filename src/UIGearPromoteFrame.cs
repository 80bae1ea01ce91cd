/*
 * Shows what promoting a gear costs and sends the promote request. UIGearPromoteGoodsInfo fills
 * one material row with the amount held, the amount required and whether there is enough.
 * UIGearPromoteFrame looks up the advance table entry for the gear's grade, fills one row per
 * material type plus the gold cost, and plays an opening tween. OnGearPromote sends the request
 * unless gold is short or a tutorial step stops it. RespGearPromote deducts the costs on the
 * client, stores the gear under its new code and opens the result frame with copies from before
 * and after.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class UIGearPromoteGoodsInfo
{
    public UILabel titleLb;
    public UISprite iconSp;
    public UILabel valueLb;

    /// <summary>
    /// Fills the row for one goods type and returns whether the player holds at least needValue of
    /// it; the value text uses a different string for enough and for not enough.
    /// </summary>
    public bool Init(ItemType type, int needValue)
    {
        if (titleLb != null)
        {
            titleLb.text = GoodsManager.Instance.GetItemName(type);
        }

        if (iconSp != null)
        {
            iconSp.spriteName = GoodsManager.Instance.GetSpriteName(type);
        }

        int goods = GoodsManager.Instance.GetGoodsValue(type);
        bool isEnable = GoodsManager.Instance.CheckGoodsValue(type, needValue);

        if (valueLb != null)
        {
            valueLb.text = MagiStringUtil.GetReplaceString(isEnable ? 1007189 : 1007190, "#@Value@#", string.Format("{0:n0}", goods), "#@NeedValue@#", string.Format("{0:n0}", needValue));
        }

        return isEnable;
    }

    ~UIGearPromoteGoodsInfo()
    {
        titleLb = null;
        iconSp = null;
        valueLb = null;
    }
}

public class UIGearPromoteFrame : MonoBehaviour
{
    public GameObject tweenGroup;                 // 트윈 그룹
    private TweenScale tweenScale;                  // 트윈 스케일

    public UILabel titleLb;                         // 타이틀 레이블
    public UIGearIcon uiGearIcon;                   // 기어 정보

    public UILabel goodsTitleLb;                    // 재료 타이틀 레이블
    public UILabel helpTextLb;                      // 도움말 레이블
    public UILabel okBtnLb;

    public UILabel useGoldTitleLb;                  // 지불 하는 Gold 타이틀 레이블
    public UILabel useGoldValueLb;                  // 지불 하는 Gold 값 레이블

    public UIGearPromoteGoodsInfo[] goodsInfo;      // 재료 정보

    public Color[] textColor;

    private ClientDataManager.Gear_Info gearInfo;   // 진화 시킬 기어 정보

    private ItemAdvanceTableManager.STable advanceTable;    // 승급 정보 데이터
    /// <summary>
    /// Set at the end of Awake; SetFrame waits on it so it never runs before tweenScale has been
    /// fetched.
    /// </summary>
    private bool isLoadComplete;

    private bool isGoodsLack;
    /// <summary>
    /// Decides the colour of the gold cost and blocks OnGearPromote when true.
    /// </summary>
    private bool isGoldLack;

    private void Awake()
    {
        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(1007179);
        }

        if (goodsTitleLb != null)
        {
            goodsTitleLb.text = MagiStringUtil.GetString(1007180);
        }

        if (helpTextLb != null)
        {
            helpTextLb.text = MagiStringUtil.GetString(1007181);
        }

        if (useGoldTitleLb != null)
        {
            useGoldTitleLb.text = MagiStringUtil.GetString(1007182);
        }
        if (okBtnLb != null)
        {
            okBtnLb.text = MagiStringUtil.GetString(1007183);
        }
        
        tweenScale = tweenGroup.GetComponent<TweenScale>();
        gameObject.SetActive(false);

        isLoadComplete = true;
    }

    /// <summary>
    /// Activates the panel first, because Unity cannot start a coroutine on an inactive object,
    /// then fills it in SetFrame.
    /// </summary>
    public void OpenFrame(ClientDataManager.Gear_Info info)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        gearInfo = info;

        StartCoroutine("SetFrame");
    }

    private IEnumerator SetFrame()
    {
        while (!isLoadComplete)
        {
            yield return null;
        }

        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(gearInfo);
        }

        // Rows and costs are filled only when the grade has a table entry; otherwise only the icon
        // is updated.
        if (ItemAdvanceTableManager.Instance.FindTable(gearInfo.grade, out advanceTable))
        {
            // One goodsInfo row per material type, so goodsInfo needs at least as many entries as
            // materialTypeArray; every material requires the same materialValue.
            for (int i = 0; i < advanceTable.materialTypeArray.Length; i++)
            {
                if (!goodsInfo[i].Init(advanceTable.materialTypeArray[i], advanceTable.materialValue))
                {
                    isGoodsLack = true;
                }
            }

            isGoldLack = !GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, advanceTable.upgradeGold);

            if (useGoldValueLb != null)
            {
                useGoldValueLb.text = string.Format("{0:n0}", advanceTable.upgradeGold);
                useGoldValueLb.color = textColor[isGoldLack ? (int)ColorIndex.Type_Disable : (int)ColorIndex.Type_Enable];
            }
        }

        tweenScale.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }

    /// <summary>
    /// Redraws the same data as SetFrame without playing the tween, and does nothing while the
    /// panel is closed.
    /// </summary>
    public void Refresh()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(gearInfo);
        }

        if (ItemAdvanceTableManager.Instance.FindTable(gearInfo.grade, out advanceTable))
        {
            for (int i = 0; i < advanceTable.materialTypeArray.Length; i++)
            {
                if (!goodsInfo[i].Init(advanceTable.materialTypeArray[i], advanceTable.materialValue))
                {
                    isGoodsLack = true;
                }
            }

            isGoldLack = !GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, advanceTable.upgradeGold);

            if (useGoldValueLb != null)
            {
                useGoldValueLb.text = string.Format("{0:n0}", advanceTable.upgradeGold);
                useGoldValueLb.color = textColor[isGoldLack ? (int)ColorIndex.Type_Disable : (int)ColorIndex.Type_Enable];
            }
        }
    }

    /// <summary>
    /// Clears the tutorial event sequence while a tutorial is in progress.
    /// </summary>
    public void TweenComplete()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }

    public void OnCloseButton()
    {
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        CloseFrame();
    }

    /// <summary>
    /// Resets the tween so the next open scales in from the start.
    /// </summary>
    public void CloseFrame()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing while a lobby request is pending, and shows the gold-lack dialog instead of
    /// sending when isGoldLack is set.
    /// </summary>
    public void OnGearPromote()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            return;
        }

        if (isGoldLack)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gold_Lack,
                                                                                 MagiStringUtil.GetString(1102205),
                                                                                 MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
            return;
        }

        // In a tutorial step the select event is cleared in both branches, but when it reports
        // exist as false the request is not sent.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool exist = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out exist))
            {
                if (exist)
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                }
                else
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                    return;
                }
            }
        }

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearPromote(gearInfo.itemID);
    }

    #region Server Connect

    public void RespGearPromote(int newCode)
    {
        // Copies the gear before any change so the result frame can compare the old and new
        // versions.
        ClientDataManager.Gear_Info beforeGearInfo = new ClientDataManager.Gear_Info(gearInfo);
        ClientDataManager.Gear_Info afterGearInfo = null;

        // Deducts gold and each material by the table amounts on the client, using the
        // advanceTable loaded when the frame was filled.
        if (advanceTable != null)
        {
            GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -advanceTable.upgradeGold);

            for (int i = 0; i < advanceTable.materialTypeArray.Length;i++ )
            {
                GoodsManager.Instance.AddGoodsValue(advanceTable.materialTypeArray[i], -advanceTable.materialValue);
            }
        }

        // Stores the gear again under the same item ID with newCode, keeping its equipped monster.
        ClientDataManager.Instance.Add_Gear_Info(gearInfo.itemID, newCode, 0, 0, gearInfo.equipMonID, CharacterTeam.Type_Player);

        // Monster data is refreshed only when the gear is equipped, meaning equipMonID is not
        // zero.
        if (!gearInfo.equipMonID.Equals(0))
        {
            ClientDataManager.Instance.Refresh_Monster_Info(gearInfo.equipMonID);
        }

        if (!ClientDataManager.Instance.FindGearInfo(gearInfo.itemID, out afterGearInfo, CharacterTeam.Type_Player))
        {
            MagiDebug.LogError(string.Format("Promote GearInfo Found Fail. {0}", gearInfo.itemID));
        }

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenGearResultFrame(beforeGearInfo, afterGearInfo, GearManagerResultType.Type_Promote);
    }

    #endregion

    private void OnDestroy()
    {
        tweenGroup = null;
        tweenScale = null;

        titleLb = null;
        uiGearIcon = null;
        goodsTitleLb = null;
        helpTextLb = null;
        okBtnLb = null;

        useGoldTitleLb = null;
        useGoldValueLb = null;

        goodsInfo = null;
        advanceTable = null;
        textColor = null;

        gearInfo = null;
    }

    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_Disable,
        Type_End,
    }
}
