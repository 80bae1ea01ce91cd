/*
 * Drives the gear awakening panel. OpenFrame shows the target gear and puts the shared gear list
 * into power-up mode. OnGearGroupClick and OnRemoveGear then add or drop material gears in
 * selectGearList, up to PowerUpAddMax of them. After each change, UpdateAddGroup sums the
 * materials' awake EXP into addExp, uses that sum as the gold cost, and previews the resulting
 * awake level, option values and progress bar. OnPowerUp either sends the chosen IDs to the lobby
 * server or, in one tutorial case, applies the result on the client and calls RespGearPowerUp
 * itself. CloseFrame puts the list back in list mode and clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGearPowerUpFrame : MonoBehaviour
{    
    public UILabel titleLb;               // 타이틀 레이블
    public UIGearIcon gearIcon;           // 기어 아이콘
    public UILabel gearPowerUpCountLb;    // 기어 각성레벨 표시 레이블
    public UISlider gearPowerUpSl;        // 기어 각성 슬라이더

    public UILabel gearAddLevelLb;        // 추가될 기어 각성레벨 표시 레이블

    public UIGearOptionInfo[] basicOptionGroup;       // 기어 기본 옵션 정보
    
    public UILabel addOptionTitleLb;             // 추가 옵션 레이블
    public UIGearOptionInfo addOptionGroup;      // 추가 옵션 정보

    public UILabel countLb;               // 추가 개수 레이블 

    public UILabel useValueLb;            // 사용량 레이블

    public UIGearIcon[] uiSelectIconGroup; // 선택된 아이콘 그룹

    public UILabel useValueTitleLb;       // 사용량 타이틀 레이블
    public UILabel helpTextLb;            // 도움말 레이블
    public GameObject confirmBtn;              // 승인 버튼
    public UILabel confirmBtnLb;          // 승인 버튼 레이블

    public Color[] textColor;             // 텍스트 컬러

    public GameObject gearUpgradeEffect;

    private ClientDataManager.Gear_Info gearInfo;

    /// <summary>
    /// Sum of the selected materials' awake EXP, rebuilt from zero by UpdateAddGroup; the same
    /// number is shown, checked against gold and charged as gold.
    /// </summary>
    private int addExp;                   // 사용되는 확정 경험치

    /// <summary>
    /// True when the previewed level equals ItemAwakeMax; while set, OnGearGroupClick refuses new
    /// materials.
    /// </summary>
    private bool isMaxPowerUp;            // 최대 각성 EXP 초과되는지
    
    /// <summary>
    /// Material gears in click order; that order decides which slot of uiSelectIconGroup shows each
    /// one.
    /// </summary>
    private List<ClientDataManager.Gear_Info> selectGearList = new List<ClientDataManager.Gear_Info>();

    public ClientDataManager.Gear_Info GetGearInfo { get { return gearInfo; } }

    /// <summary>
    /// Sets the fixed label texts once and hides the panel until OpenFrame activates it.
    /// </summary>
    private void Awake()
    {
        if (addOptionTitleLb != null)
        {
            addOptionTitleLb.text = MagiStringUtil.GetString(1007127);
        }

        if (confirmBtnLb != null)
        {
            confirmBtnLb.text = MagiStringUtil.GetString(1007058);
        }

        if (useValueTitleLb != null)
        {
            useValueTitleLb.text = MagiStringUtil.GetString(1007176);
        }

        if (helpTextLb != null)
        {
            helpTextLb.text = MagiStringUtil.GetString(1007053);
        }

        gameObject.SetActive(false);
    }

    public void OpenFrame(ClientDataManager.Gear_Info info)
    {
        gameObject.SetActive(true);

        gearInfo = info;

        // SetFrame reads gearInfo, so it must run after the assignment above.
        SetFrame();

        // Drops any selection from an earlier opening so no stale materials count toward addExp.
        selectGearList.Clear();

        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo != null)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.SelectModeType = UIGearManageFrame.ManageMode.Type_PowerUp;
        }

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.UpdateGearList(UIGearManageFrame.ManageMode.Type_PowerUp);

        // Runs with an empty selection, so the preview starts at the gear's current level and the
        // confirm button is hidden.
        UpdateAddGroup();

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }

    /// <summary>
    /// Button handler that finishes a pending tutorial select step before the shared close path.
    /// </summary>
    public void OnCloseButton()
    {
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        CloseFrame();
    }

    public void CloseFrame()
    {
        // Returning when already hidden makes repeated close calls harmless.
        if (!gameObject.activeSelf)
        {
            return;
        }

        // Resets the preview state so the next open starts from zero.
        addExp = 0;
        isMaxPowerUp = false;

        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo != null)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.SelectModeType = UIGearManageFrame.ManageMode.Type_List;
        }

        selectGearList.Clear();

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.Refresh(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fetches the gear again from ClientDataManager by item ID so the view matches the stored data
    /// after a power-up, then redraws and clears the material selection.
    /// </summary>
    public void Refresh()
    {
        int itemID = gearInfo.itemID;

        gearInfo = ClientDataManager.Instance.FindGearInfo(itemID);

        SetFrame();

        selectGearList.Clear();

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.UpdateGearList(UIGearManageFrame.ManageMode.Type_PowerUp);

        UpdateAddGroup();
    }

    /// <summary>
    /// Removes a material through its slot icon. It finds the icon with the same itemID in the
    /// shared gear list, removes that icon's gear info from the selection and unmarks it there,
    /// which keeps both views in step.
    /// </summary>
    public void OnRemoveGear(UIGearIcon icon)
    {
        if (selectGearList.Count.Equals(0))
        {
            return;
        }

        UIGearIcon removeIcon = LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.GetGearIconList.Find(listIcon => listIcon.GetGearInfo.itemID.Equals(icon.GetGearInfo.itemID));

        selectGearList.Remove(removeIcon.GetGearInfo);

        removeIcon.SetSelectGroup(false);

        UpdateAddGroup();
    }

    /// <summary>
    /// Shows the gear and its option values at its current awake level.
    /// </summary>
    private void SetFrame()
    {
        if (gearIcon != null)
        {
            gearIcon.SetItem(gearInfo);
        }

        SetBaseOption(gearInfo.trans);
    }

    /// <summary>
    /// Computes each option at awake level trans as the base value times the table factor, and also
    /// passes the gain over the base value; for example, base 100 with factor 1.2 gives 120 and a
    /// gain of 20. Each basicOptionGroup entry reads its own index, and the add option always reads
    /// index 2, so baseOptionList needs at least three entries and at least as many as
    /// basicOptionGroup.
    /// </summary>
    private void SetBaseOption(int trans)
    {
        float baseValue = 0f;
        float diffValue = 0f;

        for (int i = 0; i < basicOptionGroup.Length; i++)
        {
            baseValue = gearInfo.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[i].option, trans);
            diffValue = baseValue - gearInfo.baseOptionList[i].value;

            basicOptionGroup[i].PowerUpValue(gearInfo.baseOptionList[i].option, baseValue, diffValue);
        }

        baseValue = gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, trans);
        diffValue = baseValue - gearInfo.baseOptionList[2].value;

        addOptionGroup.PowerUpValue(gearInfo.baseOptionList[2].option, baseValue, diffValue);
    }

    /// <summary>
    /// Recomputes everything that depends on the selection; every change to selectGearList ends by
    /// calling this.
    /// </summary>
    private void UpdateAddGroup()
    {
        addExp = 0;

        int powerUp = 0;
        long powerUpExp = 0;
        long powerUpMaxExp = 0;

        countLb.text = MagiStringUtil.GetReplaceString(1007059, "#@Value01@#", selectGearList.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.PowerUpAddMax.ToString());

        long selectGearExp = 0L;

        // Fills one slot per selected gear and hides the rest. Only gears placed in a slot add
        // their EXP to addExp.
        for (int i = 0; i < uiSelectIconGroup.Length; i++)
        {
            if (selectGearList.Count <= i)
            {
                uiSelectIconGroup[i].gameObject.SetActive(false);
            }
            else
            {
                uiSelectIconGroup[i].SetItem(selectGearList[i]);
                uiSelectIconGroup[i].gameObject.SetActive(true);

                selectGearExp = ItemUpgradeTableManager.Instance.GetAwakeExpPoint(selectGearList[i]);
                addExp += (int)selectGearExp;
            }
        }

        if (useValueLb != null)
        {
            useValueLb.text = string.Format("{0:n0}", addExp);
            // Cost text takes the enable or disable colour depending on whether the player's gold
            // covers addExp.
            useValueLb.color = textColor[GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, addExp) ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        }

        // Gets the level the gear reaches with addExp added, plus the EXP inside that level and
        // the EXP that level needs.
        ItemUpgradeTableManager.Instance.GetAwakeExp(gearInfo, addExp, out powerUp, out powerUpExp, out powerUpMaxExp);

        // Levels gained, never below zero. For example, powerUp 5 from trans 3 gives 2, and
        // powerUp equal to trans gives 0, which empties the label.
        int diffLv = Mathf.Clamp(powerUp - gearInfo.trans, 0, powerUp);

        if (gearAddLevelLb != null)
        {
            gearAddLevelLb.text = diffLv.Equals(0) ?  string.Empty : MagiStringUtil.GetReplaceString(1000121, "#@Value@#", diffLv.ToString());
        }

        // The option preview shows values at the predicted level, not the current one.
        SetBaseOption(powerUp);

        gearIcon.SetTransValue(powerUp, false);

        if (gearPowerUpCountLb != null)
        {
            gearPowerUpCountLb.text = MagiStringUtil.GetReplaceString(1000109, "#@Value01@#", powerUp.ToString(), "#@Value02@#", ClientDataManager.Instance.ItemAwakeMax.ToString());
        }

        isMaxPowerUp = powerUp.Equals(ClientDataManager.Instance.ItemAwakeMax);

        // At max level the bar is full. Otherwise it shows progress inside the level: 30 of 120
        // EXP gives 0.25 and the text 25%.
        gearPowerUpSl.value = isMaxPowerUp ? 1f : (float)powerUpExp / (float)powerUpMaxExp;
        gearPowerUpSl.valueWidget.text = isMaxPowerUp ? MagiStringUtil.GetString(1000146) : string.Format("{0}%", (int)(gearPowerUpSl.value * 100f));

        // The confirm button appears only once at least one material is chosen.
        confirmBtn.SetActive(!selectGearList.Count.Equals(0));
    }

    /// <summary>
    /// Toggles a gear from the shared list; the icon's selectedCheck object is what decides whether
    /// the gear is already chosen.
    /// </summary>
    public void OnGearGroupClick(GameObject obj)
    {
        UIGearIcon icon = obj.GetComponent<UIGearIcon>();

        if (icon.selectedCheck.activeSelf)
        {
            // Deselecting is always allowed, even at max level or with a full selection.
            selectGearList.Remove(icon.GetGearInfo);
            icon.selectedCheck.SetActive(false);
        }
        else
        {
            // New picks are refused once the preview reaches max awake level, or when
            // PowerUpAddMax gears are already chosen.
            if (isMaxPowerUp)
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1007061));
                return;
            }

            if (selectGearList.Count.Equals(ClientDataManager.Instance.PowerUpAddMax))
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1007085));
                return;
            }

            selectGearList.Add(icon.GetGearInfo);
            icon.selectedCheck.SetActive(true);
        }

        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        UpdateAddGroup();
    }

    #region Server Connect

    public void OnPowerUp()
    {
        // Does nothing while another lobby request is still pending.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            return;
        }

        // The checks run in order: gold first, then an empty selection.
        if (!GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, addExp))
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gold_Lack,
                                                                                 MagiStringUtil.GetString(1102205),
                                                                                 MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
            return;
        }

        if (selectGearList.Count.Equals(0))
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1002115));
            return;
        }

        List<int> idList = new List<int>();

        for (int i = 0; i < selectGearList.Count; i++)
        {
            idList.Add(selectGearList[i].itemID);
        }

        // In a tutorial step whose select event reports exist as false, the power-up is done on
        // the client. Gold is deducted, the level from GetAwakeExp is stored with transExp raised
        // by addExp, the equipping monster is refreshed, the materials are deleted, and
        // RespGearPowerUp runs with no server call.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool exist = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out exist))
            {
                TutorialManager.Instance.SelectEventSequenceDisable();

                if (!exist)
                {
                    GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -addExp);
                    LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

                    int newTransValue = 0;
                    long transExp = 0L;
                    long transMaxExp = 0L;

                    ItemUpgradeTableManager.Instance.GetAwakeExp(gearInfo, addExp, out newTransValue, out transExp, out transMaxExp);

                    gearInfo.trans = newTransValue;
                    gearInfo.transExp += addExp;

                    ClientDataManager.Instance.Set_Gear_Info(gearInfo.itemID, gearInfo);

                    ClientDataManager.Instance.Refresh_Monster_Info(gearInfo.equipMonID);

                    for (int i = 0; i < idList.Count; i++)
                    {
                        ClientDataManager.Instance.DeleteGearList_Item(idList[i]);
                    }

                    RespGearPowerUp();
                    return;
                }
            }
        }

        // Otherwise the request carries the target gear ID and the material IDs.
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearPowerUp(gearInfo.itemID, idList.ToArray());
    }

    /// <summary>
    /// Spawns a copy of the upgrade effect under the lobby root, keeping the template's local
    /// position and scale, then refreshes the character view and this panel.
    /// </summary>
    public void RespGearPowerUp()
    {
        if (gearUpgradeEffect != null)
        {
            GameObject upgradeEffect = Instantiate(gearUpgradeEffect) as GameObject;
            // The parent is set before the local position and scale are copied, so those values
            // apply relative to the root.
            upgradeEffect.transform.parent = LobbySceneScriptManager.Instance.m_Root.transform;
            upgradeEffect.transform.localPosition = gearUpgradeEffect.transform.localPosition;
            upgradeEffect.transform.localScale = gearUpgradeEffect.transform.localScale;
        }

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();

        Refresh();
    }

    #endregion

    /// <summary>
    /// Drops references to scene objects and data when the component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        titleLb = null;

        gearIcon = null;
        gearPowerUpCountLb = null;
        gearPowerUpSl = null;
        basicOptionGroup = null;

        addOptionTitleLb = null;

        addOptionGroup = null;
        countLb = null;
        useValueLb = null;
        gearAddLevelLb = null;

        uiSelectIconGroup = null;

        confirmBtn = null;
        confirmBtnLb = null;

        selectGearList = null;
        useValueTitleLb = null;

        textColor = null;

        helpTextLb = null;

        gearInfo = null;
    }

    /// <summary>
    /// Indexes into textColor: Type_Enable is 0 and Type_Disable is 1, so textColor needs at least
    /// two entries.
    /// </summary>
    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_Disable,
        Type_End,
    }
}
