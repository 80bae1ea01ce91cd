/*
 * Shows the player's owned monsters in a scrolling grid built from a row prefab, ordered by the
 * sort type kept in ClientDataManager.Instance.Monster_Sort_Type. UICharacterPowerUpFrame reads
 * and writes the same sort type, so a sort chosen on one screen carries over to the other.
 * OpenFrame, Refresh and SetActive(true) each redraw the three sort toggles and then rebuild the
 * grid. While the grid is rebuilt, characterItemList is refilled in the same order as the icons,
 * and the nearby-item methods use that order to step to the previous or next monster. Clicking an
 * icon opens the character info frame for that monster.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UICharacterListFrame : MonoBehaviour
{
    /// <summary>
    /// Indexes into textColor, so the inspector array needs at least four colors in this order:
    /// enabled text, enabled outline, disabled text, disabled outline.
    /// </summary>
    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_EnableEdge,
        Type_Disable,
        Type_DisableEdge,
        Type_End
    }

    public UILabel m_Count_Title_Lb;
    public UILabel m_Count_Lb;

    public UIScrollView m_Player_View;
    public UIGrid m_Player_Grid;
    public GameObject m_Player_Item;
    public UIScrollBar m_Player_Scroll_Bar;

    public UIToggle m_Attribute_Sort_Btn;
    public UIToggle m_Level_Sort_Btn;
    public UIToggle m_Grade_Sort_Btn;

    public UILabel m_Attribute_Sort_Btn_Lb;
    public UILabel m_Level_Sort_Btn_Lb;
    public UILabel m_Grade_Sort_Btn_Lb;

    public Color[] textColor;

    /// <summary>
    /// Monsters in the order they appear in the grid, refilled by UpdatePlayerList and
    /// UpdateCharacterList; the nearby-item lookups depend on this order.
    /// </summary>
    private List<ClientDataManager.Mon_Info> characterItemList = new List<ClientDataManager.Mon_Info>();

    private void Awake()
    {
        m_Count_Title_Lb.text = MagiStringUtil.GetString(1000101);
        // The owned count shows 0 until UpdatePlayerList writes the real number.
        m_Count_Lb.text = MagiStringUtil.GetReplaceString(1000102, "#@Value01@#", "0", "#@Value02@#", ClientDataManager.Instance.OwnPlayerMax.ToString());

        m_Attribute_Sort_Btn_Lb.text = MagiStringUtil.GetString(1103111);
        m_Level_Sort_Btn_Lb.text = MagiStringUtil.GetString(1103112);
        m_Grade_Sort_Btn_Lb.text = MagiStringUtil.GetString(1103113);

        // The frame starts hidden and appears only when OpenFrame or SetActive(true) is called.
        gameObject.SetActive(false);
    }

    public void OpenFrame()
    {
        gameObject.SetActive(true);

        UpdateSortBtn();
        UpdatePlayerList();
    }

    public void CloseFrame()
    {
        gameObject.SetActive(false);
    }

    public void Refresh()
    {
        UpdateSortBtn();
        UpdatePlayerList();
    }

    /// <summary>
    /// The list is rebuilt only when the frame is shown, so hiding it costs no rebuild.
    /// </summary>
    public void SetActive(bool isSwitch)
    {
        gameObject.SetActive(isSwitch);

        if (isSwitch == true)
            Refresh();
    }

    public void OnOwnPlayerTypeSort()
    {
        // Clicking the sort that is already active returns at once, so the grid is not destroyed
        // and rebuilt for nothing.
        if (ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Type))
            return;

        // While a tutorial is running, any sort click clears its pending select-event sequence.
        if (TutorialManager.Instance.CheckTutorialProgress == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        ClientDataManager.Instance.Monster_Sort_Type = ClientDataManager.SortType.Type_Type;

        UpdateSortBtn();
        UpdatePlayerList();
    }

    public void OnOwnPlayerLevelSort()
    {
        if (ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Level))
            return;

        if (TutorialManager.Instance.CheckTutorialProgress == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        ClientDataManager.Instance.Monster_Sort_Type = ClientDataManager.SortType.Type_Level;

        UpdateSortBtn();
        UpdatePlayerList();
    }

    public void OnOwnPlayerGradeSort()
    {
        if (ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Grade))
            return;

        if (TutorialManager.Instance.CheckTutorialProgress == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        ClientDataManager.Instance.Monster_Sort_Type = ClientDataManager.SortType.Type_Grade;

        UpdateSortBtn();
        UpdatePlayerList();
    }

    /// <summary>
    /// Finds the current monster by nMonID, steps one place forward when isSwitch is true or back
    /// otherwise, and clamps to the list ends. Example: with 5 entries and the current at index 4,
    /// forward gives Clamp(5, 0, 4) = 4, which is the same monster. The result comes from
    /// FindMonsterInfo, not from the list entry. Returns false, with nearByMonInfo set to a new
    /// default value, when the monster is not in the list.
    /// </summary>
    public bool GetNearByCharacterItemListIndex(ClientDataManager.Mon_Info currentMonInfo, bool isSwitch, out ClientDataManager.Mon_Info nearByMonInfo)
    {
        nearByMonInfo = new ClientDataManager.Mon_Info();

        int index = characterItemList.FindIndex(a => a.nMonID.Equals(currentMonInfo.nMonID));
        if (index < 0)
            return false;

        int clampValue = Mathf.Clamp(index + (isSwitch ? 1 : -1), 0, characterItemList.Count - 1);
        int monInfoItemID = characterItemList[clampValue].nMonID;
        nearByMonInfo = ClientDataManager.Instance.FindMonsterInfo(monInfoItemID);

        return true;
    }

    /// <summary>
    /// Tells whether a step in the given direction would reach a different entry. Example: with 3
    /// entries, index 2 gives false going forward and true going back.
    /// </summary>
    public bool CheckNearByCharacterItemListExist(ClientDataManager.Mon_Info currentMonInfo, bool isSwitch)
    {
        int index = characterItemList.FindIndex(a => a.nMonID.Equals(currentMonInfo.nMonID));

        return isSwitch ? (index < (characterItemList.Count - 1)) : (index > 0);
    }

    /// <summary>
    /// Refreshes the ordered list without touching the grid. If the data fetch fails, the previous
    /// list is kept as it was.
    /// </summary>
    public void UpdateCharacterList()
    {
        List<ClientDataManager.Mon_Info> sortList = new List<ClientDataManager.Mon_Info>();

        if (ClientDataManager.Instance.GetMonsterListNonSort(ref sortList, ClientDataManager.GameMode.None, ClientDataManager.Instance.Monster_Sort_Type) == false)
            return;

        characterItemList.Clear();
        characterItemList.AddRange(sortList);
    }

    private void UpdateSortBtn()
    {
        SetToggleButton(m_Attribute_Sort_Btn, m_Attribute_Sort_Btn_Lb, ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Type));
        // The level toggle also lights for Type_New_Level, so either level ordering shows as the
        // level sort.
        SetToggleButton(m_Level_Sort_Btn, m_Level_Sort_Btn_Lb, ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Level) || ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_New_Level));
        SetToggleButton(m_Grade_Sort_Btn, m_Grade_Sort_Btn_Lb, ClientDataManager.Instance.Monster_Sort_Type.Equals(ClientDataManager.SortType.Type_Grade));
    }

    /// <summary>
    /// Sets the toggle state and chooses the matching text and outline colors from textColor
    /// through ColorIndex.
    /// </summary>
    private void SetToggleButton(UIToggle toggle, UILabel textLb, bool isSwitch)
    {
        toggle.value = isSwitch;
        textLb.color = textColor[isSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        textLb.effectColor = textColor[isSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
    }

    private void UpdatePlayerList()
    {
        List<ClientDataManager.Mon_Info> sort_List = new List<ClientDataManager.Mon_Info>();

        // If the fetch fails, the grid, the count label and characterItemList keep their previous
        // contents.
        if (ClientDataManager.Instance.GetMonsterListNonSort(ref sort_List, ClientDataManager.GameMode.None, ClientDataManager.Instance.Monster_Sort_Type) == false)
            return;

        m_Count_Lb.text = MagiStringUtil.GetReplaceString(1000102, "#@Value01@#", sort_List.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.OwnPlayerMax.ToString());

        DeleteGridList(m_Player_Grid.transform);

        characterItemList.Clear();

        List<UICharacterIcon> uiCharacterIconList = new List<UICharacterIcon>();
        GameObject playerDataObj = null;
        // The number of rows is the monster count divided, as an integer, by the icons per prefab
        // row, plus one. Example: with 4 icons per row, 10 monsters give 10/4 + 1 = 3 rows (12
        // slots), and 8 monsters also give 3 rows, the last one empty.
        for (int i = 0; i < sort_List.Count / m_Player_Item.GetComponent<PlayerItemList>().GetPlayerItemList.Count + 1; ++i)
        {
            playerDataObj = NGUITools.AddChild(m_Player_Grid.gameObject, m_Player_Item);
            PlayerItemList playerItemList = playerDataObj.GetComponent<PlayerItemList>();
            uiCharacterIconList.AddRange(playerItemList.GetPlayerItemList);
        }

        // Slots past the end of sort_List are skipped and keep the state the prefab gave them.
        for (int i = 0; i < uiCharacterIconList.Count; i++)
        {
            if (sort_List.Count <= i)
                continue;

            // The click listener is added only where none exists, so OnPlayerGroupClick is not
            // subscribed twice on one icon.
            if (uiCharacterIconList[i].gameObject.GetComponent<UIEventListener>() == null)
            {
                UIEventListener uieventLiseter = uiCharacterIconList[i].gameObject.AddComponent<UIEventListener>();
                uieventLiseter.onClick += OnPlayerGroupClick;
            }

            uiCharacterIconList[i].SetItem(sort_List[i], false);
            uiCharacterIconList[i].SetNew(ClientDataManager.Instance.Check_New_Monster(sort_List[i].nMonID));
            uiCharacterIconList[i].gameObject.SetActive(true);
            // Entries are added in slot order, keeping characterItemList matched to the icons'
            // positions.
            characterItemList.Add(sort_List[i]);
        }

        ResetPositionView();
    }

    /// <summary>
    /// Opens the info frame for the Mon_Info held by the clicked icon, first clearing a pending
    /// tutorial select step if one is active.
    /// </summary>
    private void OnPlayerGroupClick(GameObject player_Item)
    {
        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
            TutorialManager.Instance.ClearSelectEventSequence();

        UICharacterIcon icon = player_Item.GetComponent<UICharacterIcon>();

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterInfoFrame(icon.CharacterItemMonInfo, UICharacterInfoButtonIndex.Type_Character_Info);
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
    /// Moves the view back to the top: it zeroes any SpringPanel target so a running spring does
    /// not drag the view back to the old offset, resets the scroll bar, lays out the new rows, and
    /// then updates the scroll view.
    /// </summary>
    private void ResetPositionView()
    {
        SpringPanel m_springPanel = m_Player_View.GetComponent<SpringPanel>();
        if (m_springPanel)
        {
            Vector3 m_v3 = m_springPanel.target;
            m_v3.Set(0f, 0f, 0f);
            m_springPanel.target = m_v3;
        }

        m_Player_Scroll_Bar.value = 0;
        m_Player_Grid.GetComponent<UIGrid>().Reposition();
        m_Player_View.UpdatePosition();
    }

    /// <summary>
    /// Drops the inspector and list references when the component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        m_Count_Title_Lb = null;
        m_Count_Lb = null;

        m_Player_View = null;
        m_Player_Grid = null;
        m_Player_Item = null;
        m_Player_Scroll_Bar = null;

        m_Attribute_Sort_Btn = null;
        m_Level_Sort_Btn = null;
        m_Grade_Sort_Btn = null;

        m_Attribute_Sort_Btn_Lb = null;
        m_Level_Sort_Btn_Lb = null;
        m_Grade_Sort_Btn_Lb = null;

        textColor = null;

        characterItemList = null;
    }
}
