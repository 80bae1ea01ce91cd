/*
 * Builds the scrollable list of owned monsters on the game-ready screen and turns clicks on it
 * into team-slot requests. UpdatePlayerList destroys the old rows, fetches the monsters for the
 * current mode and sort type, and adds enough row prefabs to hold them. It then fills one icon per
 * monster and marks those already in the selected team. A click on a marked icon asks to clear its
 * slot, and a click on an unmarked one asks to add it to the slot FindEmptySlot reports. Both
 * requests go to the lobby server unless a tutorial step answers locally.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameReadyPanel_TeamGroup : MonoBehaviour
{
    #region Public Value
    public UILabel m_Count_Name_Lb;             //GUI Name
    public UILabel m_Count_Value_Lb;            //GUI Count
    public UILabel m_Attribute_Sort_Lb;         //GUI Attribute_Sort_Btn.Lb
    public UILabel m_Level_Sort_Lb;             //GUI Level_Sort_Btn.Lb
    public UILabel m_Grade_Sort_Lb;             //GUI Grade_Sort_Btn.Lb
    public UIToggle m_Attribute_Sort_Btn;       //GUI Attribute_Sort_Btn
    public UIToggle m_Level_Sort_Btn;           //GUI Level_Sort_Btn
    public UIToggle m_Grade_Sort_Btn;           //GUI Grade_Sort_Btn
    public UIScrollView m_Player_View;          //GUI Player_View
    public GameObject m_Player_Grid;            //GUI Player_Grid
    public GameObject m_Player_Item;            //GUI Player_Prefab
    public UIScrollBar m_Player_Scroll_Bar;     //GUI Player_Scroll_Bar
    #endregion

    #region Private Value
    /// <summary>
    /// Icons of every row in the grid, in row order; index i shows monster i of the last fetched
    /// list.
    /// </summary>
    private List<UICharacterIcon> characterItemList = new List<UICharacterIcon>();
    #endregion

    #region System
    /// <summary>
    /// The count label starts as 0 of OwnPlayerMax until UpdatePlayerList writes the real count.
    /// </summary>
    private void Awake()
    {
        m_Count_Name_Lb.text = MagiStringUtil.GetString(1005208);
        m_Count_Value_Lb.text = MagiStringUtil.GetReplaceString(1103109, "#@Value01@#", "0", "#@Value02@#", ClientDataManager.Instance.OwnPlayerMax.ToString());
        m_Attribute_Sort_Lb.text = MagiStringUtil.GetString(1103111);
        m_Level_Sort_Lb.text = MagiStringUtil.GetString(1103112);
        m_Grade_Sort_Lb.text = MagiStringUtil.GetString(1103113);
    }
    #endregion

    #region Player_Group
    /// <summary>
    /// UpdatePlayerList
    /// </summary>
    public void UpdatePlayerList()
    {
        DeleteGridList(m_Player_Grid.transform);
        // The old rows are being destroyed, so their icons are dropped before new rows are added.
        characterItemList.Clear();
        m_Count_Value_Lb.text = MagiStringUtil.GetReplaceString(1103109, "#@Value01@#", "0", "#@Value02@#", ClientDataManager.Instance.OwnPlayerMax.ToString());

        List<ClientDataManager.Mon_Info> getMonList = new List<ClientDataManager.Mon_Info>();
        if (!ClientDataManager.Instance.GetMonsterListNonSort(ref getMonList, ClientDataManager.Instance.SelectGameMode, ClientDataManager.Instance.Monster_Sort_Type))
            return;

        GameObject createObj = null;

        // Each row prefab holds a fixed number of icons, and count / perRow + 1 rows are added.
        // For example, 10 monsters with 4 icons per row gives 10 / 4 + 1 = 3 rows and 12 icons.
        for (int i = 0; i < getMonList.Count / m_Player_Item.GetComponent<PlayerItemList>().GetPlayerItemList.Count + 1; i++)
        {
            createObj = NGUITools.AddChild(m_Player_Grid.gameObject, m_Player_Item);
            PlayerItemList item = createObj.GetComponent<PlayerItemList>();

            characterItemList.AddRange(item.GetPlayerItemList);
        }

        m_Count_Value_Lb.text = MagiStringUtil.GetReplaceString(1103109, "#@Value01@#", getMonList.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.OwnPlayerMax.ToString());

        for (int i = 0; i < characterItemList.Count; i++)
        {
            // Icons beyond the monster count are left as the prefab has them.
            if (getMonList.Count <= i)
                continue;

            characterItemList[i].CharacterItemMonInfo = getMonList[i];
            // The check keeps a repeat pass from subscribing OnPlayerGroupClick twice to the same
            // icon.
            if (characterItemList[i].gameObject.GetComponent<UIEventListener>() == null)
            {
                UIEventListener player_Listener = characterItemList[i].gameObject.AddComponent<UIEventListener>();
                player_Listener.onClick += new UIEventListener.VoidDelegate(OnPlayerGroupClick);
            }

            characterItemList[i].SetItem(getMonList[i], ClientDataManager.Instance.SelectGameMode.Equals(ClientDataManager.GameMode.ExpeditionMode));

            if (characterItemList[i].m_Selected_Check_Sp != null)
            {
                // A positive teamSlot entry for the selected team means the monster is already in
                // that team. Its icon then gets the selected sprite that the click handler checks.
                int getSelectTeam = ClientDataManager.Instance.Cur_Select_Team;
                if (getMonList[i].teamSlot[getSelectTeam] > 0)
                {
                    characterItemList[i].SetSelectGroup(true);
                    characterItemList[i].m_Selected_Check_Sp.spriteName = "team_icon_select_A";
                }
            }

            characterItemList[i].gameObject.SetActive(true);
        }
        ResetPositionView();
    }

    /// <summary>
    /// Sets the mark on the icon showing monID, which must be one of the listed monsters.
    /// </summary>
    public void SetSelectGroup(int monID, bool isSwitch)
    {
        int index = characterItemList.FindIndex(a =>
        {
            ClientDataManager.Mon_Info getMonInfo = a.CharacterItemMonInfo;
            return getMonInfo.nMonID.Equals(monID);
        });

        characterItemList[index].SetSelectGroup(isSwitch);
    }
    #endregion

    #region Player_Events
    /// <summary>
    /// PlayerGroup_Event
    /// </summary>
    private void OnPlayerGroupClick(GameObject player_Item)
    {
        // Clicks are ignored while a lobby request is still being sent, so a click cannot start a
        // second request while one is pending.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
            return;

        UICharacterIcon clickIcon = player_Item.GetComponent<UICharacterIcon>();

        // The mark's sprite name decides the action: team_icon_select_A is a team member, and
        // clicking it removes the member; ingame_cha_dead ignores the click; any other name falls
        // through to the add path.
        if (clickIcon.selectGroup.activeInHierarchy)
        {
            switch (clickIcon.m_Selected_Check_Sp.spriteName)
            {
                case "team_icon_select_A":
                    //LastUnit Check
                    {
                        // Removal is refused with a message when CheckRemainTeamInfo returns false
                        // for this monster.
                        if (!ClientDataManager.Instance.CheckRemainTeamInfo(clickIcon.CharacterItemMonInfo.nMonID))
                        {
                            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Normal, MagiStringUtil.GetString(1120075), MessageBoxEvent.MessageBoxType.Type_Confirm);
                        }
                        else if (TutorialManager.Instance.CheckTutorialProgress)
                        {
                            bool isExpected = true;
                            // During a tutorial, if CheckSelectEventSequence returns true but
                            // reports this click as unexpected, RespTeamSlot answers directly and
                            // no server request is sent.
                            if (TutorialManager.Instance.CheckSelectEventSequence(out isExpected) && !isExpected)
                            {
                                LobbySceneScriptManager.Instance.m_GameReadyEvent.RespTeamSlot(clickIcon.CharacterItemMonInfo.nMonID, 0, false);
                            }
                            else
                            {
                                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTeamSlotClear(clickIcon.CharacterItemMonInfo.nMonID, ClientDataManager.Instance.Cur_Select_Team, clickIcon.CharacterItemMonInfo.teamSlot[ClientDataManager.Instance.Cur_Select_Team], false);
                            }
                        }
                        else
                        {
                            LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTeamSlotClear(clickIcon.CharacterItemMonInfo.nMonID, ClientDataManager.Instance.Cur_Select_Team, clickIcon.CharacterItemMonInfo.teamSlot[ClientDataManager.Instance.Cur_Select_Team], false);
                        }
                    }
                    return;
                case "ingame_cha_dead":
                    return;
            }
        }

        //SlotSet
        int emptySlotNum = 0;
        if (FindEmptySlot(out emptySlotNum))
        {
            if (TutorialManager.Instance.CheckTutorialProgress)
            {
                bool isExpected = true;
                if (TutorialManager.Instance.CheckSelectEventSequence(out isExpected) && !isExpected)
                {
                    LobbySceneScriptManager.Instance.m_GameReadyEvent.RespTeamSlot(clickIcon.CharacterItemMonInfo.nMonID, emptySlotNum, true);
                }
                else
                {
                    LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTeamSlotAdd(clickIcon.CharacterItemMonInfo.nMonID, ClientDataManager.Instance.Cur_Select_Team, emptySlotNum, false);   
                }
            }
            else
            {
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTeamSlotAdd(clickIcon.CharacterItemMonInfo.nMonID, ClientDataManager.Instance.Cur_Select_Team, emptySlotNum, false);    
            }
        }
    }

    /// <summary>
    /// Checks slots 1 to 3 of the selected team in order and reports the first one for which
    /// Find_All_Monster_EmptyTeam returns false. For example, if slot 1 returns true and slot 2
    /// returns false, slotNum_ is 2. If all three return true, slotNum_ is 0, the result is false
    /// and the click does nothing.
    /// </summary>
    private bool FindEmptySlot(out int slotNum_)
    {
        int getSelectTeam = ClientDataManager.Instance.Cur_Select_Team;
        bool isEmpty = false;
        for (int k = 1; k < 4; k++)
        {
            isEmpty = ClientDataManager.Instance.Find_All_Monster_EmptyTeam(getSelectTeam, k);
            if (isEmpty)
                continue;

            slotNum_ = k;
            return true;
        }

        slotNum_ = 0;
        return false;
    }
    #endregion

    /// <summary>
    /// Walks from the last index down, so the indices still to visit stay valid even if a destroyed
    /// child leaves the hierarchy at once.
    /// </summary>
    private void DeleteGridList(Transform grid)
    {
        int count = grid.childCount;
        if (count <= 0)
            return;

        for (int i = count - 1; i >= 0; i--)
        {
            Transform t = grid.GetChild(i);
            if (t == null)
                continue;

            NGUITools.Destroy(t.gameObject);
        }
    }

    #region Sort_Group
    /// <summary>
    /// Zeroes the spring target so a running spring does not pull the view back. It then resets the
    /// scroll bar, lays out the grid again and updates the view to match.
    /// </summary>
    private void ResetPositionView()
    {
        SpringPanel sp = m_Player_View.GetComponent<SpringPanel>();
        if (sp)
        {
            Vector3 target = sp.target;
            target.Set(0.0f, 0.0f, 0.0f);
            sp.target = target;
        }

        m_Player_Scroll_Bar.value = 0.0f;
        m_Player_Grid.GetComponent<UIGrid>().Reposition();
        m_Player_View.UpdatePosition();
    }
    #endregion

    private void OnDestroy()
    {
        m_Count_Value_Lb = null;
        m_Attribute_Sort_Lb = null;
        m_Level_Sort_Lb = null;
        m_Grade_Sort_Lb = null;
        m_Attribute_Sort_Btn = null;
        m_Level_Sort_Btn = null;
        m_Grade_Sort_Btn = null;
        m_Player_View = null;
        m_Player_Grid = null;
        m_Player_Item = null;
        m_Player_Scroll_Bar = null;
        characterItemList = null;
    }
}
