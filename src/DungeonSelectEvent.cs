/*
 * Runs the lobby dungeon-select panel, where the player picks a stage group and then a stage.
 * Awake builds ten level icons and hides the panel. OpenDungeonSelectManager shows it and waits
 * for the load flag, then UpdateDungeonSelect maps the stage stored in ClientDataManager to its
 * stage group, and UpdateDungeonGroup fills the icons, reward frame, world map, path sprite and
 * arrow tweens. The arrow buttons step through the groups of the current type, wrapping at both
 * ends, move the world map and rebuild. Clicking an icon stores the stage and opens a detail frame
 * that is loaded from an asset bundle on first use. ClientDataManager's selected stage, group type
 * and group ID are the state these classes share.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Magi;

/// <summary>
/// Controller for the panel; the helper components below are linked to it through its public fields
/// and through LobbySceneScriptManager.
/// </summary>
public class DungeonSelectEvent : MonoBehaviour {

    public string soundPathName = string.Empty;
    /// <summary>
    /// Icon i has levelItemIndex i, which is also the slot in the current group's nStageID list and
    /// in the act's position array.
    /// </summary>
    private List<UIDungeonSelectIcon> levelItemList_ = new List<UIDungeonSelectIcon>();

    public DungeonSelectPanel_DungeonSelectGroup dungeonSelectFrame;
    public DungeonSelectPanel_RewardFrame rewardFrame;
    public DungeonSelectPanel_LevelGroupFrame levelGroupFrame;

    /// <summary>
    /// Stays null until the first stage click loads the detail prefab, and is reused after that.
    /// </summary>
    private DungeonSelectPanel_SelectedGroup selectedFrame;

    public GameObject worldMapGroup;
    public UISprite worldMapSp;
    public TweenScale tweenLeftBtn;
    public TweenScale tweenRightBtn;

    /// <summary>
    /// Row for the stage group on screen; both arrow handlers and UpdateDungeonGroup overwrite it.
    /// </summary>
    private StageSelectTableManager.STable m_Stage_Select_table;
    private StageSelectTableManager.STable m_Find_Stage_Select_table;
    /// <summary>
    /// Last stage row looked up; the detail frame opens with it, including from the asynchronous
    /// load callback.
    /// </summary>
    private StageTableManager.CTable m_Stage_Table;

    #region Variable
    private int m_nSelectStageID = 0;
    private int m_nSelectStageGroupID = 1;
    /// <summary>
    /// Set only by CheckPrevStageInfo when the prerequisite stage is cleared; SetDirectBtn passes
    /// it to GetShortDistanceStageGroup.
    /// </summary>
    private int lastStageGroupID;

    /// <summary>
    /// Holds the nGroup type of the group chosen by arrow navigation, which is written back to
    /// SelectedStageGroup_Type.
    /// </summary>
    private int m_nSelect_Group_Index = 0;

    private int m_nCurStageGroup_StarCount;

    private bool isLoadComplete = false;
    /// <summary>
    /// True while WorldMapMove is running, despite the name; the arrow handlers ignore clicks while
    /// it is set.
    /// </summary>
    private bool isWorldMapMoveComplete = false;
    #endregion

    #region Awake
    /// <summary>
    /// Creates all ten icons in one frame, then deactivates the panel so it stays hidden until
    /// OpenDungeonSelectManager, and raises the load flags for this panel and for the lobby
    /// manager.
    /// </summary>
    void Awake()
    {
        // Instantiate level icon in frame
        for (int i = 0; i < 10; i++)
        {
            GameObject createLevelItem = NGUITools.AddChild(dungeonSelectFrame.m_Dungeon_Item, dungeonSelectFrame.m_Level_Item.gameObject);
            UIDungeonSelectIcon levelIcon = createLevelItem.GetComponent<UIDungeonSelectIcon>();
            levelIcon.levelItemIndex = i;
            levelItemList_.Add(levelIcon);
        }

        gameObject.SetActive(false);

        isLoadComplete = true;
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }

    /// <summary>
    /// Creates the same ten icons one per iteration, waiting Time.deltaTime seconds before each,
    /// then raises the same two load flags.
    /// </summary>
    IEnumerator LoadObject()
    {
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(Time.deltaTime);

            // Instantiate level icon in frame
            GameObject createLevelItem = NGUITools.AddChild(dungeonSelectFrame.m_Dungeon_Item, dungeonSelectFrame.m_Level_Item.gameObject);
            UIDungeonSelectIcon levelIcon = createLevelItem.GetComponent<UIDungeonSelectIcon>();
            levelIcon.levelItemIndex = i;
            levelItemList_.Add(levelIcon);
        }

        isLoadComplete = true;
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }
    #endregion

    #region Manager
    /// <summary>
    /// With a stored stage, the group is derived from it. With none (0), the selection resets to
    /// the first normal group, NormalGroup_Start_ID + 1, with no stage chosen. Either path rebuilds
    /// the group before the level tabs are refreshed.
    /// </summary>
    public void UpdateDungeonSelect()
    {
        if (ClientDataManager.Instance.SelectedStage != 0)
        {
            Find_DungeonGroupStage(ClientDataManager.Instance.SelectedStage);
        }
        else
        {
            ClientDataManager.Instance.SelectedStage = 0;
            ClientDataManager.Instance.SelectedStageGroup_Type = StageSelectTableManager.Instance.NormalGroup;
            ClientDataManager.Instance.SelectedStageGroup_ID = 1 + StageSelectTableManager.Instance.NormalGroup_Start_ID;
            m_nSelectStageGroupID = 1 + StageSelectTableManager.Instance.NormalGroup_Start_ID;
            m_nSelect_Group_Index = 1;
            m_nSelectStageID = 0;
            UpdateDungeonGroup();
        }
        levelGroupFrame.UpdateLevelGroupFrame();

        // 게기전 튜토리얼 진행 중일 경우
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.CheckTutorial();
        }
        // Hides the lobby's waiting frame once the panel content is in place.
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// Looks up the select row that contains nStage and copies its group type and group ID into
    /// ClientDataManager and the local fields. If no row is found it applies the same reset to the
    /// first normal group as UpdateDungeonSelect. It always ends by rebuilding the group.
    /// </summary>
    public void Find_DungeonGroupStage(int nStage)
    {
        bool isGetTable = StageSelectTableManager.Instance.FindStageTable(nStage, out m_Find_Stage_Select_table);
        if (isGetTable)
        {
            int nGroupIndex = m_Find_Stage_Select_table.nGroup;
            int nGroupID = m_Find_Stage_Select_table.nStageGroupID;
            ClientDataManager.Instance.SelectedStageGroup_Type = nGroupIndex;
            ClientDataManager.Instance.SelectedStageGroup_ID = m_Find_Stage_Select_table.nStageGroupID;
            m_nSelectStageGroupID = nGroupID;
            m_nSelectStageID = nStage;
        }
        else
        {
            ClientDataManager.Instance.SelectedStage = 0;
            ClientDataManager.Instance.SelectedStageGroup_Type = StageSelectTableManager.Instance.NormalGroup;
            ClientDataManager.Instance.SelectedStageGroup_ID = 1 + StageSelectTableManager.Instance.NormalGroup_Start_ID;
            m_nSelectStageGroupID = 1 + StageSelectTableManager.Instance.NormalGroup_Start_ID;
            m_nSelect_Group_Index = 1;
            m_nSelectStageID = 0;
        }
        UpdateDungeonGroup();
    }

    /// <summary>
    /// Finds the group by a linear search of all sections for m_nSelectStageGroupID; if nothing
    /// matches, the previous m_Stage_Select_table stays in use.
    /// </summary>
    void UpdateDungeonGroup(bool isTitleInit = true)
    {
        List<StageSelectTableManager.STable> selectTable = StageSelectTableManager.Instance.GetStageSectionList;
        for (int i = 0; i < selectTable.Count; i++)
        {
            if (selectTable[i].nStageGroupID.Equals(m_nSelectStageGroupID))
            {
                m_Stage_Select_table = selectTable[i];
                break;
            }
        }

        #region Dungeon & Level select frame setting
        // Act01 values are the defaults, so an unknown section name keeps Act01 positions but
        // leaves the path sprite name empty.
        Vector3[] num = dungeonSelectFrame.v_Act01;
        string spPath = string.Empty;
        Vector3 path = dungeonSelectFrame.v_Act01_Path_Pos;
        Vector2 size = dungeonSelectFrame.v_Act01_Path_Size;

        switch (m_Stage_Select_table.szWorldSectionName)
        {
            case "Act01_Group":
                {
                    num = dungeonSelectFrame.v_Act01;
                    spPath = "map_bg_road";
                    path = dungeonSelectFrame.v_Act01_Path_Pos;
                    size = dungeonSelectFrame.v_Act01_Path_Size;
                    break;
                }
            case "Act02_Group":
                {
                    num = dungeonSelectFrame.v_Act02;
                    spPath = "map_bg_road2";
                    path = dungeonSelectFrame.v_Act02_Path_Pos;
                    size = dungeonSelectFrame.v_Act02_Path_Size;
                    break;
                }
            case "Act03_Group":
                {
                    num = dungeonSelectFrame.v_Act03;
                    spPath = "map_bg_road3";
                    path = dungeonSelectFrame.v_Act03_Path_Pos;
                    size = dungeonSelectFrame.v_Act03_Path_Size;
                    break;
                }
            case "Act04_Group":
                {
                    num = dungeonSelectFrame.v_Act04;
                    spPath = "map_bg_road4";
                    path = dungeonSelectFrame.v_Act04_Path_Pos;
                    size = dungeonSelectFrame.v_Act04_Path_Size;
                    break;
                }
            case "Act05_Group":
                {
                    num = dungeonSelectFrame.v_Act05;
                    spPath = "map_bg_road5";
                    path = dungeonSelectFrame.v_Act05_Path_Pos;
                    size = dungeonSelectFrame.v_Act05_Path_Size;
                    break;
                }
        }

        // The total is rebuilt on every call and counts only stages whose table row was found.
        m_nCurStageGroup_StarCount = 0;
        int prevStarCount = 0;

        for (int i = 0; i < m_Stage_Select_table.nStageID.Count; i++)
        {
            // Stops at the shortest of stage IDs, icons and positions. For example, 12 stage IDs
            // with ten icons stop at i = 10, and a position array of length 8 stops at i = 8.
            if (levelItemList_.Count <= i || num.Length <= i)
            {
                break;
            }

            if (levelItemList_[i] != null)
            {
                if (StageTableManager.Instance.FindStageIDTable(m_Stage_Select_table.nStageID[i], out m_Stage_Table))
                {
                    // The last argument is true only for the final stage ID of the group; with 10
                    // IDs that is i = 9.
                    levelItemList_[i].Init(m_Stage_Table, num[i], out prevStarCount, i.Equals(m_Stage_Select_table.nStageID.Count - 1));
                    m_nCurStageGroup_StarCount += prevStarCount;
                }
            }
        }
        #endregion

        #region Reward Setting
        // The reward frame keeps this row and star total for its Refresh and its reward request.
        rewardFrame.UpdateRewardFrame(m_Stage_Select_table, m_nCurStageGroup_StarCount);
        #endregion

        #region Location of the world map
        // Snaps the map to the group's position and chooses its sprite; after WorldMapMove the map
        // is already there.
        SetWorldMap(m_Stage_Select_table);
        #endregion

        #region Path image setting
        dungeonSelectFrame.m_Path_Sp.spriteName = spPath;
        dungeonSelectFrame.m_Path_Sp.gameObject.transform.localPosition = path;
        dungeonSelectFrame.m_Path_Sp.width = (int)size.x;
        dungeonSelectFrame.m_Path_Sp.height = (int)size.y;
        #endregion

        // Shown again here because WorldMapMove hides the frame during the move.
        dungeonSelectFrame.gameObject.SetActive(true);
        SetDirectBtn();
    }

    /// <summary>
    /// The sign of the gap picks the arrow that pulses: positive the right one, negative the left
    /// one, zero neither. A disabled tween keeps its current scale, which is why each stopped
    /// button is reset to Vector3.one.
    /// </summary>
    void SetDirectBtn()
    {
        int nGap = StageSelectTableManager.Instance.GetShortDistanceStageGroup(ClientDataManager.Instance.SelectedStageGroup_Type, m_Stage_Select_table.nStageGroupID, lastStageGroupID);
        if (nGap.Equals(0))
        {
            tweenLeftBtn.enabled = false;
            tweenLeftBtn.transform.localScale = Vector3.one;
            tweenRightBtn.enabled = false;
            tweenRightBtn.transform.localScale = Vector3.one;
        }
        else if (nGap > 0)
        {
            tweenLeftBtn.enabled = false;
            tweenLeftBtn.transform.localScale = Vector3.one;
            tweenRightBtn.enabled = true;
        }
        else
        {
            tweenLeftBtn.enabled = true;
            tweenRightBtn.enabled = false;
            tweenRightBtn.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Returns true only when the table manager finds a prerequisite stage for stageTable within
    /// the current group and ClientDataManager holds clear info for it. On true it records the
    /// current group in lastStageGroupID; the two index outputs are not used.
    /// </summary>
    public bool CheckPrevStageInfo(StageTableManager.CTable stageTable)
    {
        int nNeedClearStage = 0;
        int nIndex = 0;
        int nIndex2 = 0;
        if (StageSelectTableManager.Instance.FindPrevStageTable(m_Stage_Select_table.nGroup, m_Stage_Select_table.nStageGroupID, stageTable.id, out nIndex, out nNeedClearStage, out nIndex2))
        {
            ClientDataManager.Stage_Clear_Info test;
            if (ClientDataManager.Instance.FindStage_Info(nNeedClearStage, out test))
            {
                lastStageGroupID = m_Stage_Select_table.nStageGroupID;
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
    #endregion

    #region MouseEvent
    /// <summary>
    /// Maps the clicked icon's index to the stage ID in the current group; an index at or beyond
    /// the group's stage count changes nothing.
    /// </summary>
    public void OnDungeonStageClick(GameObject item)
    {
        UIDungeonSelectIcon icon = item.GetComponent<UIDungeonSelectIcon>();

        for (int i = 0; i < m_Stage_Select_table.nStageID.Count; i++)
        {
            if (icon.levelItemIndex.Equals(i) == true)
            {
                ClientDataManager.Instance.SelectedStage = m_Stage_Select_table.nStageID[i];
                m_nSelectStageID = ClientDataManager.Instance.SelectedStage;
                if (TutorialManager.Instance.CheckTutorialProgress)
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                }
                SelectDungeonStage();
                break;
            }
        }
    }

    /// <summary>
    /// A stage ID with no table row is logged and ignored. On the first selection the detail prefab
    /// loads asynchronously and its callback opens it with m_Stage_Table, so that field must still
    /// hold this stage when the callback runs.
    /// </summary>
    void SelectDungeonStage()
    {
        if (StageTableManager.Instance.FindStageIDTable(m_nSelectStageID, out m_Stage_Table) == false)
        {
            MagiDebug.LogError(string.Format("Stage Table not found. -> {0}", m_nSelectStageID));
            return;
        }

        if (selectedFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB loadCallBack = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadSelectedGroupCompleteCB);
            // The asset path is lowercased before loading.
            PrefabManager.Instance.LoadPrefab("", "ui/ui_lobby/ui_lobby_adventureselect/Dungeon_Info_Group".ToLower(), Guid.Empty, loadCallBack);
        }

        else
        {
            selectedFrame.OpenPanel(m_Stage_Table);
        }
    }

    /// <summary>
    /// The flag is raised first so the arrows are blocked at once. The frame is hidden, the map
    /// tweens for 0.24 s, and the 0.28 s wait lets the tween finish before the rebuild and before
    /// the flag is cleared.
    /// </summary>
    IEnumerator WorldMapMove()
    {
        isWorldMapMoveComplete = true;
        dungeonSelectFrame.gameObject.SetActive(false);
        iTween.MoveTo(worldMapGroup, iTween.Hash(
               "position", m_Stage_Select_table.vWorldPosition,
               "islocal", true,
               "time", 0.24f,
               "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(0.28f);
        UpdateDungeonGroup(false);
        isWorldMapMoveComplete = false;
    }

    /// <summary>
    /// Steps back one group within the current type, wrapping: in a list of 5, i = 0 goes to index
    /// 4. If the current ID is not in the list, the fields stay unchanged, but the move and rebuild
    /// still run.
    /// </summary>
    public void OnDungeonSelectLeftBtn()
    {
        if (isWorldMapMoveComplete)
        {
            return;
        }

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        List<StageSelectTableManager.STable> selectTable = StageSelectTableManager.Instance.GetStageGroupList(ClientDataManager.Instance.SelectedStageGroup_Type);
        for (int i = 0; i < selectTable.Count; i++)
        {
            if (selectTable[i].nStageGroupID.Equals(m_nSelectStageGroupID))
            {
                if (i - 1 < 0)
                {
                    m_nSelect_Group_Index = selectTable[selectTable.Count - 1].nGroup;
                    m_nSelectStageGroupID = selectTable[selectTable.Count - 1].nStageGroupID;
                    m_Stage_Select_table = selectTable[selectTable.Count - 1];
                }
                else
                {
                    m_nSelect_Group_Index = selectTable[i - 1].nGroup;
                    m_nSelectStageGroupID = selectTable[i - 1].nStageGroupID;
                    m_Stage_Select_table = selectTable[i - 1];
                }

                break;
            }
        }
        // Written back so that SetDirectBtn and later rebuilds see the newly chosen group.
        ClientDataManager.Instance.SelectedStageGroup_Type = m_nSelect_Group_Index;
        ClientDataManager.Instance.SelectedStageGroup_ID = m_nSelectStageGroupID;

        StartCoroutine(WorldMapMove());
    }

    /// <summary>
    /// Steps forward one group within the current type, wrapping: in a list of 5, i = 4 goes back
    /// to index 0.
    /// </summary>
    public void OnDungeonSelectRightBtn()
    {
        if (isWorldMapMoveComplete)
        {
            return;
        }

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        List<StageSelectTableManager.STable> selectTable = StageSelectTableManager.Instance.GetStageGroupList(ClientDataManager.Instance.SelectedStageGroup_Type);
        for (int i = 0; i < selectTable.Count; i++)
        {
            if (selectTable[i].nStageGroupID.Equals(m_nSelectStageGroupID))
            {
                if (i + 1 == selectTable.Count)
                {
                    m_nSelect_Group_Index = selectTable[0].nGroup;
                    m_nSelectStageGroupID = selectTable[0].nStageGroupID;
                    m_Stage_Select_table = selectTable[0];
                }
                else
                {
                    m_nSelect_Group_Index = selectTable[i + 1].nGroup;
                    m_nSelectStageGroupID = selectTable[i + 1].nStageGroupID;
                    m_Stage_Select_table = selectTable[i + 1];
                }

                break;
            }
        }
        ClientDataManager.Instance.SelectedStageGroup_Type = m_nSelect_Group_Index;
        ClientDataManager.Instance.SelectedStageGroup_ID = m_nSelectStageGroupID;

        StartCoroutine(WorldMapMove());
    }

    /// <summary>
    /// Passes OpenPrevPanel to SetCameraFade as its fade callback instead of calling it directly.
    /// </summary>
    void OnDungeonSelectLobbyBack(GameObject obj)
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }
        MagiUtil.CameraFadeCB fadeCB = new MagiUtil.CameraFadeCB(ClientDataManager.Instance.OpenPrevPanel);
        LobbySceneScriptManager.Instance.SetCameraFade(fadeCB);
    }
    #endregion

    #region Panel
    /// <summary>
    /// Subscribes the back handler, which CloseDungeonSelectManager removes; opening again without
    /// closing adds the handler a second time.
    /// </summary>
    public void OpenDungeonSelectManager()
    {
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_Dungeon_Select;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnDungeonSelectLobbyBack;
        gameObject.SetActive(true);
        AudioClipManager.Instance.LoadSound(soundPathName);

        // Started by name; the content is built only after Awake's load flag is set.
        StartCoroutine("WaitLoadComplete");
    }

    IEnumerator WaitLoadComplete()
    {
        while (!isLoadComplete)
        {
            yield return null;
        }
        UpdateDungeonSelect();
    }

    /// <summary>
    /// Undoes OpenDungeonSelectManager: removes the back handler, hides the main bar and closes the
    /// detail frame if it exists.
    /// </summary>
    public void CloseDungeonSelectManager()
    {
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnDungeonSelectLobbyBack;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);
        if (selectedFrame != null)
        {
            selectedFrame.ClosePanel();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike CloseDungeonSelectManager, this leaves the back-button subscription and the main bar
    /// as they are.
    /// </summary>
    public void SetActive(bool isSwitch)
    {
        if (selectedFrame != null)
        {
            selectedFrame.ClosePanel();
        }
        gameObject.SetActive(isSwitch);
    }
    #endregion

    /// <summary>
    /// Shows a warning message, marks mail as new and refreshes the main bar and reward frame, so
    /// the reward button re-checks CheckAreaReward.
    /// </summary>
    public void RespStageGroupReward()
    {
        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(2002003));
        ClientDataManager.Instance.MailNew = true;
        LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
        rewardFrame.Refresh();
    }

    /// <summary>
    /// nGroup 1 to 3 selects the three map sprites in order; the clamp turns 0 into index 0 and 5
    /// into index 2.
    /// </summary>
    void SetWorldMap(StageSelectTableManager.STable selectTable)
    {
        string[] mapName = {
			"Normal_Adventure_Map",
			"Hero_Adventure_Map",
			"Legend_Adventure_Map"
		};

        worldMapGroup.transform.localPosition = selectTable.vWorldPosition;
        worldMapSp.spriteName = mapName[Mathf.Clamp(selectTable.nGroup - 1, 0, mapName.Length - 1)];
    }

    #region LoadPrefabCompleteCB
    /// <summary>
    /// Parents the new frame under this panel at the origin with unit scale and caches its
    /// component, so later clicks call OpenPanel directly.
    /// </summary>
    void LoadSelectedGroupCompleteCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        GameObject frameObj = Instantiate(o) as GameObject;
        frameObj.transform.parent = this.transform;
        frameObj.transform.localPosition = Vector3.zero;
        frameObj.transform.localScale = Vector3.one;

        selectedFrame = frameObj.GetComponent<DungeonSelectPanel_SelectedGroup>();

        selectedFrame.OpenPanel(m_Stage_Table);
    }
    #endregion
    void OnDestroy()
    {
        dungeonSelectFrame = null;
        rewardFrame = null;
        levelGroupFrame = null;
        selectedFrame = null;
        m_Stage_Select_table = null;
        m_Find_Stage_Select_table = null;
        m_Stage_Table = null;
        worldMapGroup = null;
        worldMapSp = null;
        tweenLeftBtn = null;
        tweenRightBtn = null;
        levelItemList_ = null;
    }
}

/// <summary>
/// Layout data for the group frame: the icon parent, the icon template, the path sprite, and for
/// each act the path placement and icon positions by stage slot.
/// </summary>
public class DungeonSelectPanel_DungeonSelectGroup : MonoBehaviour
{
    public GameObject m_Dungeon_Item;
    public UIDungeonSelectIcon m_Level_Item;
    public UISprite m_Path_Sp;

    public Vector3 v_Act01_Path_Pos;
    public Vector2 v_Act01_Path_Size;
    public Vector3[] v_Act01;

    public Vector3 v_Act02_Path_Pos;
    public Vector2 v_Act02_Path_Size;
    public Vector3[] v_Act02;

    public Vector3 v_Act03_Path_Pos;
    public Vector2 v_Act03_Path_Size;
    public Vector3[] v_Act03;

    public Vector3 v_Act04_Path_Pos;
    public Vector2 v_Act04_Path_Size;
    public Vector3[] v_Act04;

    public Vector3 v_Act05_Path_Pos;
    public Vector2 v_Act05_Path_Size;
    public Vector3[] v_Act05;

    void OnDestroy()
    {
        m_Dungeon_Item = null;
        m_Level_Item = null;
        m_Path_Sp = null;
        v_Act01 = null;
        v_Act02 = null;
        v_Act03 = null;
        v_Act04 = null;
        v_Act05 = null;
    }
}

#region UIDungeonSelectLevelButton
/// <summary>
/// Serializable so LevelGroupFrame can hold these in an inspector array; each one is a tab for one
/// group type.
/// </summary>
[System.Serializable]
public class UIDungeonSelectLevelButton
{
    private TweenScale tweenScale;

    public UIButton button;
    public UILabel buttonLb;
    public GameObject iconObj;

    public Color[] textColor;

    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_Disable,
        Type_End
    }

    /// <summary>
    /// typeIndex is 1-based. The button is enabled only when ClientDataManager has clear info for
    /// the stage ID that FindLastStageID returns for this type.
    /// </summary>
    public void Init(int typeIndex)
    {
        if (iconObj != null)
        {
            tweenScale = iconObj.GetComponent<TweenScale>();
        }

        if (buttonLb != null)
        {
            buttonLb.text = MagiStringUtil.GetString(StageSelectTableManager.Instance.GetDungeonTypeStringID(typeIndex));
        }

        SetButton(ClientDataManager.Instance.FindStage_Info(StageSelectTableManager.Instance.FindLastStageID(typeIndex)));
    }

    void SetButton(bool isSwitch)
    {
        if (button != null)
        {
            button.isEnabled = isSwitch;
        }
        if (buttonLb != null)
        {
            // textColor[0] is used when enabled and textColor[1] when disabled, so at least two
            // entries are needed.
            buttonLb.color = textColor[isSwitch ? 0 : 1];
        }
    }

    /// <summary>
    /// True plays the icon's scale tween forward; false resets it to its start.
    /// </summary>
    public void TweenScale(bool isSwitch)
    {
        if (tweenScale != null)
        {
            if (isSwitch == true)
            {
                tweenScale.PlayForward();
            }
            else
            {
                tweenScale.ResetToBeginning();
            }
        }
    }

    ~UIDungeonSelectLevelButton()
    {
        button = null;
        buttonLb = null;
        iconObj = null;
        textColor = null;
        tweenScale = null;
    }
}
#endregion

/// <summary>
/// Tab row that switches the group type; its Awake passes i + 1, so button 0 stands for type 1.
/// </summary>
public class DungeonSelectPanel_LevelGroupFrame : MonoBehaviour
{
    public GameObject selectObj;
    public UIDungeonSelectLevelButton[] buttonGroup;

    void Awake()
    {
        for (int i = 0; i < buttonGroup.Length; i++)
        {
            if (buttonGroup[i] != null)
            {
                buttonGroup[i].Init(i + 1);
            }
        }
    }

    /// <summary>
    /// A type of 1 maps to button 0. The marker moves to that button and only its tween plays, so
    /// SelectedStageGroup_Type must be between 1 and buttonGroup.Length.
    /// </summary>
    public void UpdateLevelGroupFrame()
    {
        int cutggroup = ClientDataManager.Instance.SelectedStageGroup_Type - 1;

        if (selectObj != null)
        {
            selectObj.transform.localPosition = buttonGroup[cutggroup].button.transform.localPosition;
        }

        for (int i = 0; i < buttonGroup.Length; i++)
        {
            if (buttonGroup[i] != null)
            {
                buttonGroup[i].TweenScale(cutggroup.Equals(i));
            }
        }
    }

    /// <summary>
    /// If no button matches the clicked object, index stays 0 and type 1 is chosen. The selected
    /// stage becomes the last cleared stage of the new type; if that returns 0, UpdateDungeonSelect
    /// falls back to the first normal group.
    /// </summary>
    public void OnLevelSelectBtn(GameObject obj)
    {
        int index = 0;
        for (int i = 0; i < buttonGroup.Length; i++)
        {
            if (obj.Equals(buttonGroup[i].button.gameObject))
            {
                index = i;
                break;
            }
        }
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }
        ClientDataManager.Instance.SelectedStageGroup_Type = index + 1;
        ClientDataManager.Instance.SelectedStage = StageSelectTableManager.Instance.FindLastClearStageID(ClientDataManager.Instance.SelectedStageGroup_Type);
        LobbySceneScriptManager.Instance.m_DungeonSelectEvent.UpdateDungeonSelect();
    }

    void OnDestroy()
    {
        selectObj = null;
        buttonGroup = null;
    }
}

/// <summary>
/// Shows a group's star total against the fixed maximum and enables the reward request when it is
/// reached.
/// </summary>
public class DungeonSelectPanel_RewardFrame : MonoBehaviour
{
    #region Variable
    /// <summary>
    /// Compared with Equals, so only a total of exactly 30 can enable the reward button.
    /// </summary>
    private int maxStarCount = 30;
    private int currentStarCount;

    private StageSelectTableManager.STable currentStageSelectTable;

    public UILabel rewardCountLb;
    public UILabel rewardGradeLb;

    public GameObject rewardBtn;
    public UISprite rewardBtnSp;
    public UILabel rewardBtnLb;

    public Color[] textColor;
    #endregion

    #region ColorIndex
    enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_EnableEdge,
        Type_Disable,
        Type_DisableEdge,
        Type_End,
    }
    #endregion

    void Awake()
    {
        rewardBtnLb.text = MagiStringUtil.GetString(2002002);
    }

    /// <summary>
    /// Stores the row and count for Refresh and OnStarRewardBtn. Counts are padded to two digits,
    /// so 7 becomes "07" over "30".
    /// </summary>
    public void UpdateRewardFrame(StageSelectTableManager.STable stageSelectTable, int curStarCount)
    {
        currentStageSelectTable = stageSelectTable;
        currentStarCount = curStarCount;
        int itemIndex = StageGroupRewardTableManager.Instance.FindStageGroupRewardID(stageSelectTable.nStageGroupID);
        rewardGradeLb.text = GoodsManager.Instance.GetRandomItemsGrade((ItemType)itemIndex).ToString();

        rewardCountLb.text = MagiStringUtil.GetReplaceString(1106016, "#@Value01@#", string.Format("{0:D2}", currentStarCount), "#@Value02@#", string.Format("{0:D2}", maxStarCount));

        // Enabled only when the stars are full and CheckAreaReward is true for this group.
        bool isTextSwitch = (currentStarCount.Equals(maxStarCount) && ClientDataManager.Instance.CheckAreaReward(currentStageSelectTable.nStageGroupID));

        rewardBtn.GetComponent<UIButton>().isEnabled = isTextSwitch;
        rewardBtnSp.spriteName = isTextSwitch ? "map_bt_present_on" : "map_bt_present_off";

        // textColor is indexed by ColorIndex (0 enabled, 1 enabled edge, 2 disabled, 3 disabled
        // edge), so four entries are needed.
        rewardBtnLb.color = textColor[isTextSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        rewardBtnLb.effectColor = textColor[isTextSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
    }

    /// <summary>
    /// Repeats UpdateRewardFrame with the stored row and count, so the button state follows a
    /// changed CheckAreaReward.
    /// </summary>
    public void Refresh()
    {
        int itemIndex = StageGroupRewardTableManager.Instance.FindStageGroupRewardID(currentStageSelectTable.nStageGroupID);
        rewardGradeLb.text = GoodsManager.Instance.GetRandomItemsGrade((ItemType)itemIndex).ToString();

        rewardCountLb.text = MagiStringUtil.GetReplaceString(1106016, "#@Value01@#", string.Format("{0:D2}", currentStarCount), "#@Value02@#", string.Format("{0:D2}", maxStarCount));

        bool isTextSwitch = (currentStarCount.Equals(maxStarCount) && ClientDataManager.Instance.CheckAreaReward(currentStageSelectTable.nStageGroupID));

        rewardBtn.GetComponent<UIButton>().isEnabled = isTextSwitch;
        rewardBtnSp.spriteName = isTextSwitch ? "map_bt_present_on" : "map_bt_present_off";

        rewardBtnLb.color = textColor[isTextSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        rewardBtnLb.effectColor = textColor[isTextSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
    }

    /// <summary>
    /// Ignored while GetWWWSendPost is true. The tutorial step is cleared only when
    /// CheckSelectEventSequence returns true, then the stored group ID is sent.
    /// </summary>
    public void OnStarRewardBtn()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            return;
        }

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isClear = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isClear))
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }
        
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendStageGroupReward(currentStageSelectTable.nStageGroupID);
    }

    void OnDestroy()
    {
        rewardCountLb = null;
        rewardGradeLb = null;
        rewardBtn = null;
        rewardBtnSp = null;
        rewardBtnLb = null;
        currentStageSelectTable = null;
        textColor = null;
    }
}

#region UIDungeonSelectFrameBasicReward
/// <summary>
/// Basic exp and gold reward labels; "{0:n0}" adds group separators with no decimals, so 12345
/// shows as "12,345" in an English culture.
/// </summary>
[System.Serializable]
public class UIDungeonSelectFrameBasicReward
{
    public UILabel titleLb;

    public UILabel expTitleLb;
    public UILabel expValueLb;

    public UILabel goldValueLb;

    public void InitText()
    {
        titleLb.text = MagiStringUtil.GetString(2002009);
        expTitleLb.text = MagiStringUtil.GetString(2002011);
    }

    public void InitReward(StageRewardTableManager.SRewardTable table)
    {
        expValueLb.text = string.Format("{0:n0}", table.nExp);
        goldValueLb.text = string.Format("{0:n0}", table.nGold);
    }

    ~UIDungeonSelectFrameBasicReward()
    {
        titleLb = null;
        expTitleLb = null;
        expValueLb = null;
        goldValueLb = null;
    }
}
#endregion
