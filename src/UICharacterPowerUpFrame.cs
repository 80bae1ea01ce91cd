/*
 * Power-up screen where a target monster (characterInfo) gains power-up exp by using material
 * monsters picked from a grid. Picks are kept in selectCharacterList, and every change goes
 * through UpdateAddGroup, which works out addExp, the gold cost, the predicted power-up level and
 * isMaxPowerUp. OnPlayerGroupClick checks isMaxPowerUp before allowing another pick.
 * OnCharacterPowerUp checks for a pending request, enough gold and a non-empty selection. It then
 * either applies the result locally during one tutorial step or sends the request to the server,
 * and AddExpResult applies the same data changes afterwards. OpenFrame must run first, because the
 * list and every calculation read characterInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UICharacterPowerUpFrame : MonoBehaviour
{
    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_EnableEdge,
        Type_Disable,
        Type_DisableEdge,
        Type_End
    }

    /// <summary>
    /// Shows the target monster being powered up.
    /// </summary>
    public UICharacterIcon characterIcon;

    public UILabel levelLb;

    public UILabel powerUpLb;
    public UISlider powerUpExpSl;
    /// <summary>
    /// One pip sprite per power-up level; the sprite's parent is its slot frame. The array needs at
    /// least ClientDataManager.Instance.MaxPowerUp entries.
    /// </summary>
    public UISprite[] powerUpSpGroup;

    public UILabel countLb;
    public UILabel useValueLb;
    public UILabel addValueLb;

    /// <summary>
    /// Slots that show the chosen materials. Only materials that fit in these slots are counted in
    /// addExp.
    /// </summary>
    public UICharacterIcon[] uiSelectIconGroup;

    public UICharacterPowerUpTooltip tooltip;

    public UIScrollView playerView;
    public UIGrid playerGrid;
    public GameObject playerItem;
    public UIScrollBar playerScrollBar;

    public UIToggle attributeSortBtn;
    public UIToggle levelSortBtn;
    public UIToggle gradeSortBtn;

    public UILabel attributeSortBtnLb;
    public UILabel levelSortBtnLb;
    public UILabel gradeSortBtnLb;

    public GameObject confirmBtn;
    public UILabel confirmBtnLb;

    public Color[] textColor;

    private ClientDataManager.Mon_Info characterInfo;
    /// <summary>
    /// Filled in OpenFrame; if the lookup fails, an error is logged and the frame still opens.
    /// </summary>
    private CharacterTableManager.CTable characterTable;

    /// <summary>
    /// Total exp the selected materials give, recomputed by UpdateAddGroup and used by both ways of
    /// applying the result.
    /// </summary>
    private int addExp;
    /// <summary>
    /// Gold cost of the current selection, set by UpdateAddGroup and checked in OnCharacterPowerUp.
    /// </summary>
    private int useGoldValue;
    /// <summary>
    /// True once the predicted power-up level reaches nMaxPowerUp; while it is set, no more
    /// materials can be picked.
    /// </summary>
    private bool isMaxPowerUp;

    /// <summary>
    /// Grid icons in slot order, matched by nMonID in OnRemoveCharacter to clear a material's
    /// selected mark.
    /// </summary>
    private List<UICharacterIcon> characterItemList = new List<UICharacterIcon>();
    /// <summary>
    /// Chosen materials. Remove and Contains use the list's default equality for Mon_Info.
    /// </summary>
    private List<ClientDataManager.Mon_Info> selectCharacterList = new List<ClientDataManager.Mon_Info>();

    private void Awake()
    {
        attributeSortBtnLb.text = MagiStringUtil.GetString(1103111);
        levelSortBtnLb.text = MagiStringUtil.GetString(1103112);
        gradeSortBtnLb.text = MagiStringUtil.GetString(1103113);

        confirmBtnLb.text = MagiStringUtil.GetString(1000162);

        // Init caches the tooltip's tween before the frame hides itself, so Open and Close can use
        // it later.
        tooltip.Init();

        gameObject.SetActive(false);
    }

    public void OpenFrame(ClientDataManager.Mon_Info info)
    {
        gameObject.SetActive(true);

        characterInfo = info;

        if (CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable) == false)
            MagiDebug.LogError(string.Format("CharacterTable not found. {0}", info.nTableID));
        // The selection is cleared before the grid is built, so no icon keeps a selected mark from
        // an earlier visit.
        selectCharacterList.Clear();

        UpdateCharacterInfo();

        UpdateOwnPlayerSortBtn();

        // The grid is built before UpdateAddGroup, which then shows the empty selection, a cost of
        // 0 and a hidden confirm button.
        UpdatePlayerList();
        UpdateAddGroup();
    }

    /// <summary>
    /// Resets the cost, the exp, the max flag and the selection, so the next OpenFrame starts
    /// clean.
    /// </summary>
    public void CloseFrame()
    {
        addExp = 0;
        useGoldValue = 0;

        isMaxPowerUp = false;
        selectCharacterList.Clear();

        if (tooltip != null)
            tooltip.Close();

        gameObject.SetActive(false);
    }

    public void OnOwnPlayerTypeSort()
    {
        if (ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Type))
            return;

        if (TutorialManager.Instance.CheckTutorialProgress == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        ClientDataManager.Instance.Monster_Sort_Type = ClientDataManager.SortType.Type_Type;

        // Unlike the list frame, the grid is rebuilt before the toggles. The selection survives a
        // sort because UpdatePlayerList marks icons again from selectCharacterList.
        UpdatePlayerList();
        UpdateOwnPlayerSortBtn();
    }

    public void OnOwnPlayerLevelSort()
    {
        if (ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Level))
            return;

        if (TutorialManager.Instance.CheckTutorialProgress == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        ClientDataManager.Instance.Monster_Sort_Type = ClientDataManager.SortType.Type_Level;

        UpdatePlayerList();
        UpdateOwnPlayerSortBtn();
    }

    public void OnOwnPlayerGradeSort()
    {
        if (ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Grade))
            return;

        if (TutorialManager.Instance.CheckTutorialProgress == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        ClientDataManager.Instance.Monster_Sort_Type = ClientDataManager.SortType.Type_Grade;

        UpdatePlayerList();
        UpdateOwnPlayerSortBtn();
    }

    /// <summary>
    /// Only Type_Level lights the level toggle here; under Type_New_Level all three toggles show as
    /// off.
    /// </summary>
    private void UpdateOwnPlayerSortBtn()
    {
        SetToggleButton(attributeSortBtn, attributeSortBtnLb, ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Type));
        SetToggleButton(gradeSortBtn, gradeSortBtnLb, ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Grade));
        SetToggleButton(levelSortBtn, levelSortBtnLb, ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Level));
    }

    private void SetToggleButton(UIToggle toggle, UILabel textLb, bool isSwitch)
    {
        toggle.value = isSwitch;
        textLb.color = textColor[isSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        textLb.effectColor = textColor[isSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
    }

    /// <summary>
    /// Called from a selection slot. It finds the grid icon with the same nMonID so the grid mark
    /// is cleared along with the list entry. Does nothing when nothing is selected.
    /// </summary>
    public void OnRemoveCharacter(UICharacterIcon icon)
    {
        if (selectCharacterList.Count.Equals(0))
            return;

        UICharacterIcon findItem = characterItemList.Find(a => 
        {
            ClientDataManager.Mon_Info monInfo = a.CharacterItemMonInfo;
            return monInfo.nMonID.Equals(icon.CharacterItemMonInfo.nMonID);
        });

        selectCharacterList.Remove(findItem.CharacterItemMonInfo);
        findItem.SetSelectGroup(false);

        UpdateAddGroup();
    }

    /// <summary>
    /// The checks run in order: a pending server post blocks the call, a gold shortage opens a
    /// confirm box, and an empty selection shows a warning.
    /// </summary>
    public void OnCharacterPowerUp()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost == true)
            return;

        if (GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, useGoldValue) == false)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gold_Lack, MagiStringUtil.GetString(1102205), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
            return;
        }

        if (selectCharacterList.Count.Equals(0))
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1002115));
            return;
        }

        // Material IDs are sent to the server as strings.
        List<string> monsterInfoGuidList = new List<string>();
        for (int i = 0; i < selectCharacterList.Count; i++)
            monsterInfoGuidList.Add(selectCharacterList[i].nMonID.ToString());

        // During the tutorial, if the select-event sequence passes its check and reports isExist
        // as false, the power-up is applied locally with no server call: gold is subtracted, the
        // main bar is refreshed, the materials are deleted, the exp is added and the result frame
        // opens. In every other tutorial case the sequence is disabled and the request goes to the
        // server.
        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            bool isExist = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isExist) == true)
            {
                if (isExist == false)
                {
                    TutorialManager.Instance.SelectEventSequenceDisable();

                    GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -useGoldValue);
                    LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

                    ClientDataManager.Instance.DeleteMonsterList_Item(selectCharacterList);
                    ClientDataManager.Instance.SetPowerUpExp(characterInfo.guid, addExp);

                    LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterResultFrame(CharacterManagerResultType.Type_PowerUp);

                    return;
                }
                else
                    TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterPowerUp(characterInfo.nMonID, monsterInfoGuidList.ToArray());
    }

    /// <summary>
    /// Applies the same data changes as the local tutorial path, except for the gold deduction and
    /// the bar refresh. It relies on selectCharacterList and addExp still holding the submitted
    /// values, so it must run before CloseFrame clears them.
    /// </summary>
    public void AddExpResult()
    {
        ClientDataManager.Instance.DeleteMonsterList_Item(selectCharacterList);
        ClientDataManager.Instance.SetPowerUpExp(characterInfo.guid, addExp);

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterResultFrame(CharacterManagerResultType.Type_PowerUp);
    }

    private void UpdateCharacterInfo()
    {
        characterIcon.SetItem(characterInfo, false);

        // The level text uses string 1000108 when nEnchantLevel is 0 and string 1000110 otherwise,
        // both filled with the current and max level.
        if (levelLb != null)
            levelLb.text = characterInfo.nEnchantLevel.Equals(0) ? MagiStringUtil.GetReplaceString(1000108, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString()) : MagiStringUtil.GetReplaceString(1000110, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString());

        if (powerUpLb != null)
            powerUpLb.text = MagiStringUtil.GetReplaceString(1000109, "#@Value01@#", characterInfo.nPowerUp.ToString(), "#@Value02@#", characterInfo.nMaxPowerUp.ToString());

        // A pip slot is shown for each level below nMaxPowerUp, and a pip is filled for each level
        // already gained.
        for (int i = 0; i < ClientDataManager.Instance.MaxPowerUp; ++i)
        {
            powerUpSpGroup[i].transform.parent.gameObject.SetActive(characterInfo.nMaxPowerUp > i);

            if (characterInfo.nPowerUp > i)
                powerUpSpGroup[i].gameObject.SetActive(true);
            else
                powerUpSpGroup[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The grid is cleared before the fetch, so if GetPowerUpMatMonsterList fails the grid stays
    /// empty.
    /// </summary>
    private void UpdatePlayerList()
    {
        DeleteGridList(playerGrid.transform);
        characterItemList.Clear();

        List<ClientDataManager.Mon_Info> powerUpMonsterList = new List<ClientDataManager.Mon_Info>();
        if (ClientDataManager.Instance.GetPowerUpMatMonsterList(ref powerUpMonsterList) == false)
            return;

        GameObject playerDataObj = null;
        // Same row formula as the list frame: integer count divided by icons per row, plus one, so
        // a partly filled or empty last row is possible.
        for (int i = 0; i < powerUpMonsterList.Count / playerItem.GetComponent<PlayerItemList>().GetPlayerItemList.Count + 1; ++i)
        {
            playerDataObj = NGUITools.AddChild(playerGrid.gameObject, playerItem);
            PlayerItemList playerItemList = playerDataObj.GetComponent<PlayerItemList>();
            characterItemList.AddRange(playerItemList.GetPlayerItemList);
        }

        for (int i = 0; i < characterItemList.Count; i++)
        {
            if (powerUpMonsterList.Count <= i)
                continue;

            if (characterItemList[i].gameObject.GetComponent<UIEventListener>() == null)
            {
                UIEventListener uieventLiseter = characterItemList[i].gameObject.AddComponent<UIEventListener>();
                uieventLiseter.onClick += OnPlayerGroupClick;
            }

            characterItemList[i].SetItem(powerUpMonsterList[i], false);
            // Each material icon is given the target so it can show its bonus exp against that
            // target.
            characterItemList[i].SetBonusExp(characterInfo);
            // Icons for materials that are already selected are marked again after a rebuild or a
            // sort.
            characterItemList[i].SetSelectGroup(selectCharacterList.Contains(powerUpMonsterList[i]));
            characterItemList[i].gameObject.SetActive(true);
        }

        ResetPositionView();
    }

    /// <summary>
    /// For each counted material, base exp comes from its level and grade. The same amount is added
    /// again when it shares the target's nTableID, plus 0.2 × base for each of its power-up levels,
    /// with each term truncated. Example: base 100, same table, nPowerUp 2 gives addExp_temp = 100
    /// + (int)(100 × 0.4) = 140, so 240 is added.
    /// </summary>
    private void UpdateAddGroup()
    {
        int saveExp_temp = 0;
        addExp = 0;
        useGoldValue = 0;

        int monster_powerUp = 0;
        long src_powerLevel = 0;
        long dest_powerLevel = 0;

        int src_exp = 0;
        int addExp_temp = 0;

        countLb.text = MagiStringUtil.GetReplaceString(1000116, "#@Value01@#", selectCharacterList.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.PowerUpAddMax.ToString());

        for (int i = 0; i < uiSelectIconGroup.Length; ++i)
        {
            if (selectCharacterList.Count <= i)
                uiSelectIconGroup[i].gameObject.SetActive(false);
            else
            {
                uiSelectIconGroup[i].SetItem(selectCharacterList[i], false);
                uiSelectIconGroup[i].gameObject.SetActive(true);

                ServerValueTableManager.Instance.Get_Src_Exp(selectCharacterList[i].nLevel, selectCharacterList[i].nGrade, out src_exp);
                addExp_temp = 0;

                if (characterInfo.nTableID.Equals(selectCharacterList[i].nTableID))
                    addExp_temp += (int)(src_exp * 1f);

                if (selectCharacterList[i].nPowerUp > 0)
                    addExp_temp += (int)(src_exp * (0.2f * selectCharacterList[i].nPowerUp));

                addExp += src_exp + addExp_temp;
            }
        }

        // The gold cost scales addExp by a factor tied to the target's current power-up level and
        // is truncated. Example: 240 exp at a factor of 1.5 costs 360.
        useGoldValue = (int)(addExp * CharacterPowerUpTableManager.Instance.GetPowerUpAddGoldFactor(characterInfo.nPowerUp));
        useValueLb.text = string.Format("{0:n0}", useGoldValue);

        // Uses the target's stored exp plus addExp and its grade to get the predicted power-up
        // level and the progress pair (src_powerLevel, dest_powerLevel) for the bar.
        CharacterPowerUpTableManager.Instance.GetPowerUpExp(characterInfo.nPowerUpExp + addExp, characterInfo.nGrade, out monster_powerUp, out src_powerLevel, out dest_powerLevel);

        // The bar fill is src/dest, and the label shows it as a truncated percentage, so 0.456
        // shows as 45%.
        powerUpExpSl.value = (float)src_powerLevel / (float)dest_powerLevel;
        if (powerUpExpSl.valueWidget != null)
            powerUpExpSl.valueWidget.text = string.Format("{0}%", (int)(powerUpExpSl.value * 100));

        // The number of levels this selection would add. Example: predicted 3 with current 1 gives
        // 2; a result of 0 leaves the label empty.
        saveExp_temp = Mathf.Clamp(monster_powerUp - characterInfo.nPowerUp, 0, monster_powerUp);
        if (addValueLb != null)
            addValueLb.text = saveExp_temp.Equals(0) ? string.Empty : MagiStringUtil.GetReplaceString(1000187, "#@Value@#", saveExp_temp.ToString());

        if (powerUpLb != null)
            powerUpLb.text = MagiStringUtil.GetReplaceString(1000109, "#@Value01@#", monster_powerUp.ToString(), "#@Value02@#", characterInfo.nMaxPowerUp.ToString());

        for (int i = 0; i < ClientDataManager.Instance.MaxPowerUp; ++i)
        {
            powerUpSpGroup[i].transform.parent.gameObject.SetActive(characterInfo.nMaxPowerUp > i);

            if (monster_powerUp > i)
                powerUpSpGroup[i].gameObject.SetActive(true);
            else
                powerUpSpGroup[i].gameObject.SetActive(false);
        }

        // The confirm button is shown only while at least one material is selected.
        isMaxPowerUp = monster_powerUp >= characterInfo.nMaxPowerUp;
        confirmBtn.SetActive(!selectCharacterList.Count.Equals(0));
    }

    /// <summary>
    /// Toggles a material. Deselecting is always allowed. Selecting is refused when the predicted
    /// level is already at max or the selection is full. A material that sits in a team opens a
    /// confirm box carrying the icon, and OnAddPlayerGroup finishes the pick if the player
    /// confirms. These early returns skip UpdateAddGroup because nothing has changed.
    /// </summary>
    private void OnPlayerGroupClick(GameObject player_Item)
    {
        UICharacterIcon icon = player_Item.GetComponent<UICharacterIcon>();

        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        if (icon.selectGroup.activeSelf == true)
        {
            selectCharacterList.Remove(icon.CharacterItemMonInfo);
            icon.SetSelectGroup(false);
        }
        else
        {
            if (isMaxPowerUp == true)
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1002117));
                return;
            }

            if (selectCharacterList.Count.Equals(ClientDataManager.Instance.PowerUpAddMax))
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1007085));
                return;
            }

            if (ClientDataManager.Instance.CheckPlayerTeamExist(icon.CharacterItemMonInfo.teamSlot))
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_PowerUp_Check_Team, MagiStringUtil.GetString(1002118), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel, icon);
                return;
            }

            selectCharacterList.Add(icon.CharacterItemMonInfo);
            icon.SetSelectGroup(true);
        }

        UpdateAddGroup();
    }

    /// <summary>
    /// Completes a pick that the team confirm box deferred. It skips the max and count checks,
    /// which OnPlayerGroupClick has already passed.
    /// </summary>
    public void OnAddPlayerGroup(UICharacterIcon characterIcon)
    {
        selectCharacterList.Add(characterIcon.CharacterItemMonInfo);
        characterIcon.SetSelectGroup(true);

        UpdateAddGroup();
    }

    /// <summary>
    /// Walks from the last child down, so the indices of children not yet visited stay valid even
    /// if destroying a child detaches it at once.
    /// </summary>
    private void DeleteGridList(Transform grid)
    {
        int itemCount = grid.childCount;

        if (itemCount <= 0)
            return;

        for (int i = itemCount - 1; i >= 0; i--)
        {
            Transform item = grid.GetChild(i);

            if (item == null)
                continue;

            NGUITools.Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Zeroes the spring target and the scroll bar, then lays out the grid and updates the view, so
    /// a rebuilt list starts at the top.
    /// </summary>
    private void ResetPositionView()
    {
        SpringPanel m_springPanel = playerView.GetComponent<SpringPanel>();
        if (m_springPanel)
        {
            Vector3 m_v3 = m_springPanel.target;
            m_v3.Set(0f, 0f, 0f);
            m_springPanel.target = m_v3;
        }

        playerScrollBar.value = 0;
        playerGrid.GetComponent<UIGrid>().Reposition();
        playerView.UpdatePosition();
    }

    /// <summary>
    /// Opens the help tooltip; the tooltip click closes it again.
    /// </summary>
    public void OnQustionButton()
    {
        if (tooltip != null)
            tooltip.Open();
    }

    public void OnTooltipClick()
    {
        if (tooltip != null)
            tooltip.Close();
    }

    /// <summary>
    /// Drops the inspector and list references when the component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        characterIcon = null;
        powerUpLb = null;
        powerUpExpSl = null;
        powerUpSpGroup = null;
        uiSelectIconGroup = null;
        countLb = null;
        useValueLb = null;
        tooltip = null;

        playerView = null;
        playerGrid = null;
        playerItem = null;
        playerScrollBar = null;

        attributeSortBtn = null;
        levelSortBtn = null;
        gradeSortBtn = null;

        attributeSortBtnLb = null;
        levelSortBtnLb = null;
        gradeSortBtnLb = null;

        confirmBtn = null;
        confirmBtnLb = null;

        textColor = null;

        characterItemList = null;
        characterTable = null;
        selectCharacterList = null;
    }
}
