/*
 * Runs the gear management window for one character: a scrollable grid of owned gear icons, sort
 * toggles, the equipped-gear info panel and up to two lazily loaded detail popups. UpdateGearList
 * rebuilds the grid for the current mode by destroying old rows, refilling uiGearIconList from
 * fresh row prefabs and binding one icon per gear item. In list mode an icon click opens the
 * non-equipped detail frame; in power-up and compose mode the click goes to the character
 * manager's power-up or compose frame. The chosen sort lives in sortType and only applies in list
 * mode. The Resp methods receive equip, release and sell results, update client data, refresh
 * views and close the detail popups, while SetPanelDepth reorders panel depths by which detail
 * frame is showing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIGearManageFrame : MonoBehaviour
{
    /// <summary>
    /// Values are Type_List 0, Type_PowerUp 1 and Type_Compose 2; Type_End closes the range.
    /// </summary>
    public enum ManageMode
    {
        Type_None = -1,
        Type_List,
        Type_PowerUp,
        Type_Compose,
        Type_End,
    }

    /// <summary>
    /// Indexes into textColor, so textColor needs at least four entries: label and outline colour
    /// when selected, then label and outline colour when not.
    /// </summary>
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
    /// Indexes into uiGearDetailFrameGroup; Type_End (2) sizes that array.
    /// </summary>
    public enum DetailFrameIndex
    {
        Type_None = -1,
        Type_EquipGear,
        Type_NonEquipGear,
        Type_End,
    }

    public UILabel titleLb;

    public UILabel countLb;

    /// <summary>
    /// One toggle per GearSortType in enum order: toggle i selects sort type i and gets title
    /// string 1007065 + i.
    /// </summary>
    public UIGearListToggle[] toggleGroup;

    public GameObject listGroup;

    public UIScrollView gearView;

    public UIGrid gearGrid;

    /// <summary>
    /// Row prefab whose PlayerItemList supplies a fixed number of icons per row; that number sets
    /// how many rows a list needs.
    /// </summary>
    public GameObject gearItem;

    public UIScrollBar gearScrollBar;

    public UIGearInfo uiGearInfo;

    public Color[] textColor;

    /// <summary>
    /// Mode the grid was last built for; Refresh rebuilds with it.
    /// </summary>
    private ManageMode modeType;

    /// <summary>
    /// Kept across OpenFrame calls, so reopening restores the previous sort.
    /// </summary>
    private GearSortType sortType;

    private ClientDataManager.Mon_Info characterInfo;

    /// <summary>
    /// Slots filled by LoadFrameComplateCB; a null slot means that frame has not been loaded yet.
    /// </summary>
    private UIGearDetailFrame[] uiGearDetailFrameGroup;

    private UIPanel gearInfoPanel;

    private UIPanel gearListPanel;

    private UIPanel gearViewPanel;

    /// <summary>
    /// Icons of every row now in the grid, in display order; icon i shows gear list[i].
    /// </summary>
    private List<UIGearIcon> uiGearIconList = new List<UIGearIcon>();

    public ManageMode SelectModeType
    {
        get { return modeType; }
        set { modeType = value; }
    }

    public List<UIGearIcon> GetGearIconList
    {
        get { return uiGearIconList; }
    }

    private void Awake()
    {
        // Created here so that it exists before any detail frame is opened, refreshed or queried.
        uiGearDetailFrameGroup = new UIGearDetailFrame[(int)DetailFrameIndex.Type_End];

        titleLb.text = MagiStringUtil.GetString( 1000118);    //장비 보유 목록 타이틀
        // The count label shows zero until a list is built.
        countLb.text = MagiStringUtil.GetReplaceString( 1007067, "#@Value01@#", "0", "#@Value02@#", ClientDataManager.Instance.OwnGearMax.ToString());

        for (int i = 0; i < toggleGroup.Length; i++)
        {
            toggleGroup[i].titleLb.text = MagiStringUtil.GetString(1007065 + i);
        }

        // Panels cached for SetPanelDepth.
        gearInfoPanel = uiGearInfo.gameObject.GetComponent<UIPanel>();
        gearListPanel = listGroup.GetComponent<UIPanel>();
        gearViewPanel = gearView.gameObject.GetComponent<UIPanel>();
    }

    public void OpenFrame(ClientDataManager.Mon_Info info)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        characterInfo = info;

        // Toggle states are restored from the remembered sortType.
        for (int i = 0; i < toggleGroup.Length; i++)
        {
            SetToggleButton(toggleGroup[i], sortType.Equals((GearSortType)i));
        }

        // Opening always starts in list mode, whatever mode was last used.
        modeType = ManageMode.Type_List;
        UpdateGearList(modeType);
        
        uiGearInfo.SetFrame(characterInfo, false);
    }

    /// <summary>
    /// Rebuilds the grid in the current mode, then refreshes the option-change and promote frames
    /// and any loaded detail frames so they all match the new data.
    /// </summary>
    public void Refresh(ClientDataManager.Mon_Info info)
    {
        characterInfo = info;
        UpdateGearList( modeType);
        uiGearInfo.SetFrame(characterInfo, true);

        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearOptionChangeFrame != null)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearOptionChangeFrame.Refresh();
        }

        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPromoteFrame != null)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPromoteFrame.Refresh();
        }

        for (int i = 0; i < uiGearDetailFrameGroup.Length; i++)
        {
            if (uiGearDetailFrameGroup[i] != null)
            {
                uiGearDetailFrameGroup[i].Refresh();
            }
        }
    }

    /// <summary>
    /// Closes the info panel, the character manager's gear frames and both detail popups before
    /// hiding this window.
    /// </summary>
    public void CloseFrame()
    {
        uiGearInfo.CloseFrame();
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.CloseGearFrame();
        CloseDetailFrame();

        gameObject.SetActive(false);
    }

    public void CloseDetailFrame()
    {
        for (int i = 0; i < uiGearDetailFrameGroup.Length; i++)
        {
            if (uiGearDetailFrameGroup[i] != null)
            {
                uiGearDetailFrameGroup[i].CloseFrame();
            }
        }
    }

    /// <summary>
    /// Each index gets its own instance of the same prefab. The first request loads it and passes
    /// info and index through the callback parameters; later requests reuse the instance.
    /// </summary>
    public void OpenGearDetailFrame(ClientDataManager.Gear_Info info, DetailFrameIndex index)
    {
        if (uiGearDetailFrameGroup[(int)index] == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadFrameComplateCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_gear/Gear_Detail_Info_Frame".ToLower(), Guid.Empty, callback, new object[] { info, index });
        }
        else
        {
            uiGearDetailFrameGroup[(int)index].OpenFrame(info, index);
        }
    }

    /// <summary>
    /// Toggle handler. A tutorial select-event step is cleared first, then the sort type is taken
    /// from the pressed toggle's position.
    /// </summary>
    public void OnSort(GameObject obj)
    {
        if(TutorialManager.Instance.CheckTutorialProgress == true)
        {
            if(TutorialManager.Instance.CheckSelectEventSequence() == true)
            {
                TutorialManager.Instance.ClearSelectEventSequence(); 
            }
        }

        for (int i = 0; i < toggleGroup.Length; i++)
        {
            // Every toggle is set, the pressed one to on. Pressing the sort already active returns
            // before the grid is rebuilt, and toggles later in the array are not reassigned in
            // that case.
            if(SetToggleButton(toggleGroup[i], toggleGroup[i].toggle.gameObject.Equals(obj)))
            {
                if (sortType.Equals((GearSortType)i))
                {
                    return;
                }
                sortType = (GearSortType)i;
            }
        }
        UpdateGearList( modeType);
    }

    /// <summary>
    /// Click handler for list-mode icons; the icon's gear opens in the non-equipped detail slot.
    /// </summary>
    private void OnGearGroupClick(GameObject obj)
    {
        UIGearIcon icon = obj.GetComponent<UIGearIcon>();

        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence() == true)
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        OpenGearDetailFrame(icon.GearItemInfo, DetailFrameIndex.Type_NonEquipGear);
    }

    /// <summary>
    /// Sort toggles show only in list mode. Old rows are destroyed and the icon list cleared before
    /// the mode's builder adds new rows, and then the scroll view is reset to its start.
    /// </summary>
    public void UpdateGearList( ManageMode mode = ManageMode.Type_List)
    {
        DeleteGridList(gearGrid.transform);
        uiGearIconList.Clear();

        for (int i = 0; i < toggleGroup.Length; i++)
        {
            toggleGroup[i].SetActive(mode.Equals(ManageMode.Type_List));
        }

        switch (mode)
        {
            case ManageMode.Type_List:
                UpdateListModeGearList();
                break;
            case ManageMode.Type_PowerUp:
                UpdatePowerUpModeGearList();
                break;
            case ManageMode.Type_Compose:
                UpdateComposeModeGearList();
                break;
        }
        
        //리스트 포지션 초기화
        ResetPositionView();
    }

    /// <summary>
    /// Builds the list-mode grid from every owned gear item in the chosen sort order; clicks open
    /// the detail frame.
    /// </summary>
    private void UpdateListModeGearList()
    {
        List<ClientDataManager.Gear_Info> list = new List<ClientDataManager.Gear_Info>();
        if (ClientDataManager.Instance.GetGearList(sortType, ref list))
        {
            //장비 리스트
            GameObject itemGroup = null;
            // Rows needed = count / icons per row + 1. With 5 icons per row, 7 gear items give 2
            // rows (10 icons) and 10 give 3 rows (15 icons). Icons past list.Count are skipped
            // below and left as the prefab made them.
            for (int i = 0; i < (list.Count / gearItem.GetComponent<PlayerItemList>().GetGearItemList.Count) + 1; i++)
            {
                itemGroup = NGUITools.AddChild(gearGrid.gameObject, gearItem);
                PlayerItemList item = itemGroup.GetComponent<PlayerItemList>();
                uiGearIconList.AddRange(item.GetGearItemList);
            }
        
            for (int i = 0; i < uiGearIconList.Count; i++)
            {
                if (list.Count <= i)
                {
                    continue;
                }

                // The click listener is added only once per icon object.
                if (uiGearIconList[i].gameObject.GetComponent<UIEventListener>() == null)
                {
                    UIEventListener listener = uiGearIconList[i].gameObject.AddComponent<UIEventListener>();
                    listener.onClick += OnGearGroupClick;
                }

                uiGearIconList[i].SetItem(list[i]);
                uiGearIconList[i].SetSelectGroup(false);
                uiGearIconList[i].gameObject.SetActive(true);
            }
        }

        // Shows the list size against OwnGearMax; if the data call fails, the list stays empty and
        // 0 is shown.
        countLb.text = MagiStringUtil.GetReplaceString(1007067, "#@Value01@#", list.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.OwnGearMax.ToString());
    }

    /// <summary>
    /// Lists candidate gear for the item held by the power-up frame, always sorted by grade, and
    /// routes clicks to that frame's OnGearGroupClick, so uiGearPowerUpFrame must be set.
    /// </summary>
    private void UpdatePowerUpModeGearList()
    {
        List<ClientDataManager.Gear_Info> list = new List<ClientDataManager.Gear_Info>();
        if (ClientDataManager.Instance.GetAwakeGearList(GearSortType.Type_Grade, LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPowerUpFrame.GetGearInfo.itemID, ref list))
        {
            //장비 리스트
            GameObject itemGroup = null;
            for (int i = 0; i < (list.Count / gearItem.GetComponent<PlayerItemList>().GetGearItemList.Count) + 1; i++)
            {
                itemGroup = NGUITools.AddChild(gearGrid.gameObject, gearItem);
                PlayerItemList item = itemGroup.GetComponent<PlayerItemList>();
                uiGearIconList.AddRange(item.GetGearItemList);
            }

            for (int i = 0; i < uiGearIconList.Count; i++)
            {
                if (list.Count <= i)
                {
                    continue;
                }

                if (uiGearIconList[i].gameObject.GetComponent<UIEventListener>() == null)
                {
                    UIEventListener listener = uiGearIconList[i].gameObject.AddComponent<UIEventListener>();
                    listener.onClick += LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPowerUpFrame.OnGearGroupClick;
                }

                uiGearIconList[i].SetItem(list[i]);
                uiGearIconList[i].SetSelectGroup(false);
                uiGearIconList[i].gameObject.SetActive(true);
            }
        }

        countLb.text = MagiStringUtil.GetReplaceString(1007067, "#@Value01@#", list.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.OwnGearMax.ToString());
    }

    /// <summary>
    /// Lists gear that can be composed with the compose frame's base item, always sorted by grade,
    /// and routes clicks to that frame's OnGearGroupClick, so uiGearComposeFrame must be set.
    /// </summary>
    private void UpdateComposeModeGearList()
    {
        List<ClientDataManager.Gear_Info> list = new List<ClientDataManager.Gear_Info>();
        if (ClientDataManager.Instance.GetComposeGearList(GearSortType.Type_Grade, LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearComposeFrame.GetBaseGearInfo.itemID, ref list))
        {
            //장비 리스트
            GameObject itemGroup = null;
            for (int i = 0; i < (list.Count / gearItem.GetComponent<PlayerItemList>().GetGearItemList.Count) + 1; i++)
            {
                itemGroup = NGUITools.AddChild(gearGrid.gameObject, gearItem);
                PlayerItemList item = itemGroup.GetComponent<PlayerItemList>();
                uiGearIconList.AddRange(item.GetGearItemList);
            }

            for (int i = 0; i < uiGearIconList.Count; i++)
            {
                if (list.Count <= i)
                {
                    continue;
                }

                if (uiGearIconList[i].gameObject.GetComponent<UIEventListener>() == null)
                {
                    UIEventListener listener = uiGearIconList[i].gameObject.AddComponent<UIEventListener>();
                    listener.onClick += LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearComposeFrame.OnGearGroupClick;
                }

                uiGearIconList[i].SetItem(list[i]);
                uiGearIconList[i].SetSelectGroup(false);
                uiGearIconList[i].gameObject.SetActive(true);
            }
        }

        countLb.text = MagiStringUtil.GetReplaceString(1007067, "#@Value01@#", list.Count.ToString(), "#@Value02@#", ClientDataManager.Instance.OwnGearMax.ToString());
    }

    /// <summary>
    /// Destroys every child of the grid. It walks from the last index to the first, so the
    /// remaining indices stay valid if a child is detached during the loop.
    /// </summary>
    private void DeleteGridList(Transform grid)
    {
        int childCount = grid.childCount;
        if (childCount <= 0)
        {
            return;
        }

        for (int i = childCount - 1; i >= 0; i--)
        {
            Transform childObj = grid.GetChild(i);

            if (childObj == null)
            {
                continue;
            }

            NGUITools.Destroy(childObj.gameObject);
        }
    }

    /// <summary>
    /// Moves the scroll view back to its start after a rebuild.
    /// </summary>
    private void ResetPositionView()
    {
        SpringPanel sp = gearView.GetComponent<SpringPanel>();
        
        if (sp)
        {
            // Zeroing the spring target stops a running spring from pulling the view back to its
            // old offset.
            Vector3 v = sp.target;
            v.Set(0,0,0);
            sp.target = v;
        }

        gearScrollBar.value = 0f;
        // Repositioning the grid lays out the newly added rows before the view recomputes its
        // position.
        gearGrid.GetComponent<UIGrid>().Reposition();
        gearView.UpdatePosition();
    }

    /// <summary>
    /// Sets the toggle state and the label and outline colours from textColor, and returns isSwitch
    /// so that OnSort can detect the pressed toggle in the same call.
    /// </summary>
    private bool SetToggleButton(UIGearListToggle toggle, bool isSwitch)
    {
        toggle.toggle.value = isSwitch;
        toggle.titleLb.color = textColor[isSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        toggle.titleLb.effectColor = textColor[isSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
        return isSwitch;
    }

    /// <summary>
    /// param holds { info, index } from OpenGearDetailFrame; the index is unboxed as int and cast
    /// back. The instance goes under the popup anchor with its transform reset, then opens.
    /// </summary>
    void LoadFrameComplateCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        GameObject go = Instantiate(o) as GameObject;
        go.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        DetailFrameIndex index = (DetailFrameIndex)((int)param[1]);

        uiGearDetailFrameGroup[(int)index] = go.GetComponent<UIGearDetailFrame>();
        uiGearDetailFrameGroup[(int)index].OpenFrame((ClientDataManager.Gear_Info)param[0], index);
    }

    /// <summary>
    /// A frame counts as showing only if it is loaded and active. With the non-equipped frame open,
    /// the list panel drops from 17 to 12, the view from 18 to 13, and the equipped frame's
    /// background is hidden. With the equipped frame open, the info panel drops from 15 to 13 and
    /// gear effects are turned off.
    /// </summary>
    public void SetPanelDepth()
    {
        bool isSubFrameSwitch1 = uiGearDetailFrameGroup[(int)DetailFrameIndex.Type_EquipGear] != null && uiGearDetailFrameGroup[(int)DetailFrameIndex.Type_EquipGear].gameObject.activeSelf;
        bool isSubFrameSwitch2 = uiGearDetailFrameGroup[(int)DetailFrameIndex.Type_NonEquipGear] != null && uiGearDetailFrameGroup[(int)DetailFrameIndex.Type_NonEquipGear].gameObject.activeSelf;

        if (uiGearDetailFrameGroup[(int)DetailFrameIndex.Type_EquipGear] != null)
        {
            //장비 설명 백그라운드
            uiGearDetailFrameGroup[(int)DetailFrameIndex.Type_EquipGear].bgGroup.SetActive(!isSubFrameSwitch2);
        }

        if (uiGearInfo != null)
        {
            //장비 이펙트 설정
            uiGearInfo.SetEffectActive(!isSubFrameSwitch1);
        }

        if (gearInfoPanel != null)
        {
            gearInfoPanel.depth                     = isSubFrameSwitch1 ? 13 : 15;
        }

        if (gearListPanel != null)
        {
            gearListPanel.depth                     = isSubFrameSwitch2 ? 12 : 17;
        }
        
        if (gearViewPanel != null)
        {
            gearViewPanel.depth                     = isSubFrameSwitch2 ? 13 : 18;
        }
    }

    /// <summary>
    /// Reads the gear from the detail frame at index, so that frame must be loaded; marks the gear
    /// equipped on the current character, plays the slot tween, then closes both detail frames.
    /// </summary>
    public void RespGearEquip(DetailFrameIndex index)
    {
        ClientDataManager.Mon_Info monInfo  = LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo;

        ClientDataManager.Gear_Info gearInfo = uiGearDetailFrameGroup[(int)index].GetCurrentGearInfo;
        ClientDataManager.Instance.SetEquipGearMonInfo(monInfo.nMonID, gearInfo, true);
        uiGearInfo.StartGearSlotTween(gearInfo);
        CloseDetailFrame();
    }

    /// <summary>
    /// Unlike equip, this refreshes the whole character manager instead of playing a tween.
    /// </summary>
    public void RespGearRelease(DetailFrameIndex index)
    {
        ClientDataManager.Mon_Info monInfo  = LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo;
        ClientDataManager.Gear_Info gearInfo = uiGearDetailFrameGroup[(int)index].GetCurrentGearInfo;
        ClientDataManager.Instance.SetEquipGearMonInfo(monInfo.nMonID, gearInfo, false);
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();
        CloseDetailFrame();
    }

    /// <summary>
    /// Refreshes the character manager and closes both detail frames.
    /// </summary>
    public void RespGearSell()
    {
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();
        CloseDetailFrame();
    }

    /// <summary>
    /// Drops the references this component holds when it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        titleLb = null;
        countLb = null;
        toggleGroup = null;
        listGroup = null;
        gearView = null;
        gearGrid = null;
        gearItem = null;
        gearScrollBar = null;
        textColor = null;

        uiGearIconList = null;
        gearInfoPanel = null;
        gearListPanel = null;
    }
}
