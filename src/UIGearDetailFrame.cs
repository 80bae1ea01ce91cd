/*
 * Shows the details of one selected gear item and drives its action buttons. OpenFrame places and
 * layers the frame through SetFrame, stores the gear, then SetInfo fills the basic info and picks
 * which buttons appear; Refresh later re-reads the same gear by item ID. OnGearEquip checks
 * inventory and slot limits, then either completes a tutorial step directly or sends an equip or
 * release request. The other action buttons open a shared popup, loading its prefab on first use,
 * after which LoadPanelComplateCB instantiates it, registers it on m_CharacterManagerEvent and
 * opens it with the current gear.
 */
using UnityEngine;
public class UIGearDetailFrame : MonoBehaviour 
{
    public GameObject tweenGroup;

    /// <summary>
    /// Indexed by (int)DetailFrameIndex in SetFrame, so it needs an entry for every index OpenFrame
    /// can receive.
    /// </summary>
    public Vector3[] tweenGroupPos;
    
    public GameObject bgGroup;

    public UILabel titleLb;

    public UIGearBasicInfo uiBasicInfo;

    /// <summary>
    /// Indexed by ButtonIndex: Awake labels entries 0 to 4 and SetInfo uses Type_Equip (5), so the
    /// inspector order must match the enum and hold at least six buttons.
    /// </summary>
    public UIGearInfoButton[] buttonGroup;
    /// <summary>
    /// Type_None is -1 so that Type_Power_Up starts at 0 and each value can index buttonGroup
    /// directly.
    /// </summary>
    private enum ButtonIndex {Type_None = -1, Type_Power_Up, Type_Evolution, Type_Compose, Type_Option_Change, Type_Sell, Type_Equip, Type_End}

    private bool isEquipFrame;

    /// <summary>
    /// Snapshot set by OpenFrame and replaced by Refresh; the popup frames receive this instance.
    /// </summary>
    private ClientDataManager.Gear_Info gearInfo;
    /// <summary>
    /// Looks the gear up again by the stored item ID instead of returning the snapshot, so it needs
    /// OpenFrame to have set gearInfo first.
    /// </summary>
    public ClientDataManager.Gear_Info GetCurrentGearInfo{
        get {
            return ClientDataManager.Instance.FindGearInfo(gearInfo.itemID);
        }
    }

    /// <summary>
    /// Values 0 to 4 index popUpPath, so the enum order and the array order must stay in step; the
    /// value also travels to LoadPanelComplateCB as param[0].
    /// </summary>
    private enum GearManagePopupType { Type_None = -1, Type_Gear_Sell, Type_Gear_Option_Change, Type_Gear_Power_Up_Frame, Type_Gear_Compose_Frame, Type_Gear_Promote_Frame, Type_End }

    private string[] popUpPath = new string[] 
    {
    	"ui/ui_lobby/ui_lobby_character_gear/Gear_Sell_Frame",
        "ui/ui_lobby/ui_lobby_character_gear/Gear_Option_Change_Frame",
        "ui/ui_lobby/ui_lobby_character_gear/Gear_PowerUp_Frame",
        "ui/ui_lobby/ui_lobby_character_gear/Gear_Compose_Frame",
		"ui/ui_lobby/ui_lobby_character_gear/Gear_Promote_Frame"
    };

    /// <summary>
    /// The five fixed button labels are set once here; the equip button's label depends on the gear
    /// and is set in SetInfo.
    /// </summary>
    void Awake()
    {
        if(titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(1007109);
        }
        uiBasicInfo.Init();

        // Order pairs with ButtonIndex 0 to 4: power up, evolution, compose, option change, sell.
        int[] stringIndex = new int[]
        {
            1007100,
            1007102,
            1007104,
            1007101,
            1007106,
        };
        
        for(int i = 0; i < stringIndex.Length; i++)
        {
            buttonGroup[i].SetText(stringIndex[i]);
        }
    }
    /// <summary>
    /// SetFrame runs before gearInfo is assigned, which works because it reads only the index;
    /// SetInfo needs the new gearInfo.
    /// </summary>
    public void OpenFrame(ClientDataManager.Gear_Info info, UIGearManageFrame.DetailFrameIndex index)
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        SetFrame(index);
        gearInfo = info;
        SetInfo();
    }
    /// <summary>
    /// Re-fetches the gear by ID so changes made elsewhere, such as after a server reply, show
    /// here; when the lookup yields null SetInfo leaves the display unchanged.
    /// </summary>
    public void Refresh ()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (gearInfo != null)
        {
            int currentItemID = gearInfo.itemID;
            gearInfo = ClientDataManager.Instance.FindGearInfo(currentItemID);
            SetInfo();
        }
    }
    /// <summary>
    /// An open tutorial select sequence is cleared before closing so the tutorial does not keep
    /// waiting on this frame.
    /// </summary>
    public void OnCloseButton()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
            {
               TutorialManager.Instance.ClearSelectEventSequence();
            }
        }
        CloseFrame();
    }
    /// <summary>
    /// The selection glow is turned off under the same !isEquipFrame condition SetInfo used to turn
    /// it on; SetPanelDepth runs after deactivation so the manager recalculates depths without this
    /// panel.
    /// </summary>
    public void CloseFrame()
    {
        if (!isEquipFrame)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.uiGearInfo.SetSelectGlow(false);
        }
        gameObject.SetActive(false);
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.SetPanelDepth();
    }

    void SetFrame(UIGearManageFrame.DetailFrameIndex index)
    {
        isEquipFrame = index.Equals(UIGearManageFrame.DetailFrameIndex.Type_EquipGear);
        if(tweenGroup != null)
        {
            // Moves the content group to the preset position for the view the frame was opened
            // from.
            tweenGroup.transform.localPosition = tweenGroupPos[(int)index];
        }
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        if(panel != null)
        {
            // The equip view sits at depth 16 and the other view at 14, before the manager
            // recalculates its own depths.
            panel.depth = (isEquipFrame ? 16 : 14);
        }
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.SetPanelDepth();
    }
    void SetInfo()
    {
        if (gearInfo != null)
        {
            // A nonzero equipMonID means the gear is worn by some character.
            bool equipState = !gearInfo.equipMonID.Equals(0);
            bool isMaxGrade = gearInfo.grade.Equals(ClientDataManager.Instance.ItemMaxGrade);
            bool isMaxAwake = gearInfo.trans.Equals(ClientDataManager.Instance.ItemAwakeMax);
            uiBasicInfo.Init(gearInfo, equipState);
            
            // The same button toggles between release (1007108) and equip (1007107) text.
            buttonGroup[(int)ButtonIndex.Type_Equip].SetText(equipState ? 1007108 : 1007107);
            // Equipped gear cannot be sold, so its sell button is hidden.
            buttonGroup[(int)ButtonIndex.Type_Sell].SetActive(!equipState);
            // Power up shows until awakening is maxed; evolution and compose show only after that
            // and while grade is below max. Example: trans equals ItemAwakeMax and grade below
            // ItemMaxGrade hides power up and shows the other two; both maxed hides all three. The
            // option change button is never hidden here.
            buttonGroup[(int)ButtonIndex.Type_Power_Up].SetActive(!isMaxAwake);
            buttonGroup[(int)ButtonIndex.Type_Evolution].SetActive(isMaxAwake && !isMaxGrade);
            buttonGroup[(int)ButtonIndex.Type_Compose].SetActive(isMaxAwake && !isMaxGrade);
            if(!isEquipFrame)
            {
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.uiGearInfo.SetSelectGlow(true, gearInfo.itemType);
            }
        }
    }

    /// <summary>
    /// Toggles equip state: release when equipped, equip otherwise, ignoring the press while a
    /// lobby request is still pending.
    /// </summary>
    public void OnGearEquip()
    {
        if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            return;
        }
        bool equipState = !gearInfo.equipMonID.Equals(0);
        // Releasing returns the gear to the owned list, so the list must have room for one more.
        if(equipState)
        {
            if(CheckGearListMax())
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1007075));
                return;
            }
        }
        else
        {
            // Same type already worn means a swap that returns the old gear to the list, so list
            // capacity is checked; otherwise a new slot is used, so the slot limit is checked.
            if(CheckGearEquipEqualsType(gearInfo.itemType))
            {
                if(CheckGearListMax())
                {
                    LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1007075));
                    return;
                }
            }
            else
            {
                if(CheckGearEquipMax())
                {
                    LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1007115));
                    return;
                }
            }
        }
        // Casts 0 when isEquipFrame and 1 otherwise into DetailFrameIndex; the value is passed on
        // to the response or request so the reply can tell which view started it.
        UIGearManageFrame.DetailFrameIndex detailFrameInex = (UIGearManageFrame.DetailFrameIndex)(isEquipFrame ? 0 : 1);
        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            bool seqParam = true;
            // When the tutorial sequence reports seqParam false, the response handler runs
            // directly with no server request and the method returns; otherwise the sequence is
            // cleared and the normal request follows.
            if(TutorialManager.Instance.CheckSelectEventSequence(out seqParam))
            {
                if(!seqParam)
                {
                    if(equipState)
                    {
                        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.RespGearRelease(detailFrameInex);
                    }
                    else
                    {
                        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.RespGearEquip(detailFrameInex);
                    }
                    TutorialManager.Instance.ClearSelectEventSequence();
                    return;
                }
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        if(equipState)
        {
            // Sends the current character's ID, the item type shifted up by one, and the gear's
            // item ID.
            LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearRelease(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo.nMonID, (int)gearInfo.itemType + 1, gearInfo.itemID, detailFrameInex);
        }
        else
        {
            LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearEquip(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo.nMonID, (int)gearInfo.itemType + 1, gearInfo.itemID, detailFrameInex);
        }
    }
    /// <summary>
    /// Unlike closing, action buttons only disable the tutorial select sequence; an already loaded
    /// sell frame is reused, otherwise its prefab is loaded and opened in LoadPanelComplateCB.
    /// </summary>
    public void OnGearSell()
    {
        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            if(TutorialManager.Instance.CheckSelectEventSequence())
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }
        if(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearSellFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callBack = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
            // The enum value passed as the extra parameter tells the shared callback which frame
            // to register and open.
            PrefabManager.Instance.LoadPrefab("", popUpPath[(int)GearManagePopupType.Type_Gear_Sell].ToLower(), System.Guid.Empty, callBack, new object[] {GearManagePopupType.Type_Gear_Sell});
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearSellFrame.OpenFrame(gearInfo);
        }
    }
    /// <summary>
    /// Power up and compose also ask the manager to close this detail frame right after opening or
    /// starting the load; sell, option change and promote leave it open.
    /// </summary>
    public void OnGearPowerUp()
    {
        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            if(TutorialManager.Instance.CheckSelectEventSequence())
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPowerUpFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callBack = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
            PrefabManager.Instance.LoadPrefab("", popUpPath[(int)GearManagePopupType.Type_Gear_Power_Up_Frame].ToLower(), System.Guid.Empty, callBack, new object[] { GearManagePopupType.Type_Gear_Power_Up_Frame });
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPowerUpFrame.OpenFrame(gearInfo);
        }
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.CloseDetailFrame();
    }
    public void OnGearOptionChange()
    {
        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            if(TutorialManager.Instance.CheckSelectEventSequence())
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearOptionChangeFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callBack = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
            PrefabManager.Instance.LoadPrefab("", popUpPath[(int)GearManagePopupType.Type_Gear_Option_Change].ToLower(), System.Guid.Empty, callBack, new object[] { GearManagePopupType.Type_Gear_Option_Change });
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearOptionChangeFrame.OpenFrame(gearInfo);
        }
    }
    public void OnGearCompose()
    {
        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            if(TutorialManager.Instance.CheckSelectEventSequence())
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearComposeFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callBack = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
            PrefabManager.Instance.LoadPrefab("", popUpPath[(int)GearManagePopupType.Type_Gear_Compose_Frame].ToLower(), System.Guid.Empty, callBack, new object[] { GearManagePopupType.Type_Gear_Compose_Frame });
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearComposeFrame.OpenFrame(gearInfo);
        }
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.CloseDetailFrame();
    }
    public void OnGearPromote()
    {
        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            if(TutorialManager.Instance.CheckSelectEventSequence())
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPromoteFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callBack = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
            PrefabManager.Instance.LoadPrefab("", popUpPath[(int)GearManagePopupType.Type_Gear_Promote_Frame].ToLower(), System.Guid.Empty, callBack, new object[] { GearManagePopupType.Type_Gear_Promote_Frame });
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPromoteFrame.OpenFrame(gearInfo);
        }
    }

    /// <summary>
    /// Shared load callback for every popup: builds the frame under the popup root, stores its
    /// component on m_CharacterManagerEvent so later clicks reuse it, and opens it with gearInfo as
    /// it is when the load completes.
    /// </summary>
    void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        GameObject GearManageFrame = GameObject.Instantiate(o) as GameObject;
        GearManageFrame.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        // Local position and scale are set after reparenting, since assigning transform.parent
        // keeps world values and would otherwise change them.
        GearManageFrame.transform.localPosition = o.transform.localPosition;
        GearManageFrame.transform.localScale = Vector3.one;
        // param[0] is boxed as GearManagePopupType; it is unboxed to int, then cast back to the
        // enum.
        switch((GearManagePopupType)(int)param[0])
        {
            case GearManagePopupType.Type_Gear_Sell:
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearSellFrame = GearManageFrame.GetComponent<UIGearSellFrame>() as UIGearSellFrame;
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearSellFrame.OpenFrame(gearInfo);
                break;
            case GearManagePopupType.Type_Gear_Option_Change:
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearOptionChangeFrame = GearManageFrame.GetComponent<UIGearOptionChangeFrame>() as UIGearOptionChangeFrame;
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearOptionChangeFrame.OpenFrame(gearInfo);
                break;
            case GearManagePopupType.Type_Gear_Power_Up_Frame:
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPowerUpFrame = GearManageFrame.GetComponent<UIGearPowerUpFrame>() as UIGearPowerUpFrame;
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPowerUpFrame.OpenFrame(gearInfo);
                break;
            case GearManagePopupType.Type_Gear_Compose_Frame:
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearComposeFrame = GearManageFrame.GetComponent<UIGearComposeFrame>() as UIGearComposeFrame;
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearComposeFrame.OpenFrame(gearInfo);
                break;
            case GearManagePopupType.Type_Gear_Promote_Frame:
				LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPromoteFrame = GearManageFrame.GetComponent<UIGearPromoteFrame>() as UIGearPromoteFrame;
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPromoteFrame.OpenFrame(gearInfo);
                break;
        }
    }

    /// <summary>
    /// True when one more gear would exceed the cap. Example: OwnGearMax 100 with 100 gears owned
    /// gives 100 &lt; 101, so true.
    /// </summary>
    bool CheckGearListMax()
    {
        return (ClientDataManager.Instance.OwnGearMax < (ClientDataManager.Instance.GetGear_List_Count() + 1));
    }

    /// <summary>
    /// Slots allowed are 1 + level / 10 with integer division, so level 25 allows 3; nonzero
    /// entries of equipGearList count as used, and the result is true only when the count equals
    /// that limit.
    /// </summary>
    bool CheckGearEquipMax()
    {
        ClientDataManager.Mon_Info mon_info = LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo;
        int maxEquipLenth = 1 + (mon_info.nLevel / 10);
        int currentEquipedCount = 0;
        for(int i = 0; i < mon_info.equipGearList.Count; i++)
        {
            if(!mon_info.equipGearList[i].Equals(0))
            {
                currentEquipedCount++;
            }
        }
        return (currentEquipedCount.Equals(maxEquipLenth));
    }

    /// <summary>
    /// Returns true on the first equipped gear, found among player-team gear, whose item type
    /// matches; the initial new Gear_Info is only a placeholder overwritten by the out argument.
    /// </summary>
    bool CheckGearEquipEqualsType(ItemTableManager.ItemType type)
    {
        ClientDataManager.Mon_Info mon_info = LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo;
        ClientDataManager.Gear_Info gear_info = new ClientDataManager.Gear_Info();
        for(int i = 0; i < mon_info.equipGearList.Count; i++)
        {
            if(ClientDataManager.Instance.FindGearInfo(mon_info.equipGearList[i], out gear_info, CharacterTeam.Type_Player))
            {
                if(gear_info.itemType.Equals(type))
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Drops references to serialized objects and the gear snapshot when the component is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        this.tweenGroup = null;
        this.bgGroup = null;
        this.titleLb = null;
        this.uiBasicInfo = null;
        this.buttonGroup = null;
        this.tweenGroupPos = null;
        this.gearInfo = null;
    }
}
