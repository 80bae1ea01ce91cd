/*
 * Runs the lobby's character screen. Opening it shows the main bar and hooks the back button, and
 * closing it undoes that. Each character or gear panel is created from a prefab on first use and
 * reused after that. Every Open method works the same way: if the field is null, it asks
 * PrefabManager for the prefab and passes a CharacterPanelType plus that panel's arguments, and
 * LoadPanelComplateCB later instantiates the prefab, stores the component in the matching field
 * and opens it with those arguments. currentMode records which full-screen frame is showing, and
 * CloseFrame, Refresh, SetActive and the back button all branch on it.
 */
using UnityEngine;
using Magi;

/// <summary>
/// 캐릭터 매니저.
/// </summary>
public class CharacterManagerEvent : MonoBehaviour
{
	/// <summary>
	/// 캐릭터 패널 타입.
	/// </summary>
	private enum CharacterPanelType : int
	{
		/// <summary>
		/// Panel_None is -1, so the real panels number from 0 and each value doubles as its index
		/// into panelPath: list 0, info 1, sell 2, growth 3, result 4, evolution 5, rebirth 6,
		/// enchant 7, gear result 8.
		/// </summary>
		Panel_None = -1,

		Panel_CharacterList,
		Panel_CharacterInfo,
		Panel_CharacterSell,
		Panel_CharacterGrowth,
		Panel_CharacterResult,
		Panel_CharacterEvolution,
		Panel_CharacterRebirth,
		Panel_CharacterEnchant,

		Panel_GearResult,
		/// <summary>
		/// Panel_End works out to 9, the number of entries in panelPath.
		/// </summary>
		Panel_End,
	}

    [HideInInspector]
    public UICharacterListFrame uiCharacterListFrame;

    [HideInInspector]
    public UICharacterInfoFrame uiCharacterInfoFrame;

    [HideInInspector]
    public UICharacterSellFrame uiCharacterSellPopupFrame;

    [HideInInspector]
    public UICharacterPowerUpFrame uiCharacterPowerUpFrame;
	
	[HideInInspector]
	public UICharacterEnchantFrame uiCharacterEnchantFrame;
	
    [HideInInspector]
    public UICharacterResultFrame uiCharacterResultFrame;

	/// <summary>
	/// 진화합성.
	/// </summary>
	[HideInInspector]
	public UICharacterRebirthFrame uiCharacterEvolutionFrame;

	/// <summary>
	/// 진화.
	/// </summary>
	[HideInInspector]
	public UICharacterRebirthFrame uiCharacterRebirthFrame;
	
	[HideInInspector]
	public UICharacterRebirthConfirmFrame uiCharacterRebirthConfirmFrame;

    [HideInInspector]
    public UICommonTextPopup uiGearEquipLimitFrame;
    [HideInInspector]
    public UIGearSellFrame uiGearSellFrame;
    [HideInInspector]
    public UIGearOptionChangeFrame uiGearOptionChangeFrame;
    [HideInInspector]
    public UIGearPowerUpFrame uiGearPowerUpFrame;
    [HideInInspector]
    public UIGearComposeFrame uiGearComposeFrame;
    [HideInInspector]
    public UIGearPromoteFrame uiGearPromoteFrame;
    [HideInInspector]
    public UIGearResultFrame uiGearResultFrame;

    /// <summary>
    /// Set by the Open methods for list, info, growth result and gear result before the prefab
    /// finishes loading, so CloseFrame and Refresh see the new mode even while that instance is
    /// still null. Sell, power-up, enchant, evolution and rebirth frames open over the current
    /// frame without changing it.
    /// </summary>
    [HideInInspector]
    public CharacterManagerMode currentMode;
    /// <summary>
    /// Handed to AudioClipManager.LoadSound on every open; empty unless set on the object.
    /// </summary>
    public string soundPathName = string.Empty;
    /// <summary>
    /// Indexed by CharacterPanelType value, but the Open methods use literal indices, so reordering
    /// this array or the enum means updating both. Each path is lowercased before loading.
    /// </summary>
    private string[] panelPath = new string[]
    {
        "ui/ui_lobby/ui_lobby_character_info/Character_List_UI",    // 0
        "ui/ui_lobby/ui_lobby_character_info/Character_Info_UI",    // 1
        "ui/ui_lobby/ui_lobby_character_info/Character_Sell_Frame", // 2
        "ui/ui_lobby/ui_lobby_character_powerup/Character_PowerUp_Frame", // 3
        "ui/ui_lobby/ui_lobby_character_powerup/Character_Result_UI", // 4
        "ui/ui_lobby/ui_lobby_character_powerup/Character_Evolution_UI", // 5
        "ui/ui_lobby/ui_lobby_character_powerup/Character_Rebirth_UI", // 6
		"ui/ui_lobby/ui_lobby_character_powerup/Character_Enchant_Frame", // 7

        "ui/ui_lobby/ui_lobby_character_gear/Gear_Result_UI",       // 8
    };

    /// <summary>
    /// Looks the shown character up again in ClientDataManager by its nMonID, so it reflects data
    /// changed since the info frame opened; GetLastCharacterInfo instead returns the object the
    /// info frame still holds. Both need uiCharacterInfoFrame to exist.
    /// </summary>
    public ClientDataManager.Mon_Info GetCurrentCharacterInfo { get { return ClientDataManager.Instance.FindMonsterInfo(uiCharacterInfoFrame.GetCurrentCharacterInfo.nMonID); } }
    public ClientDataManager.Mon_Info GetLastCharacterInfo { get { return uiCharacterInfoFrame.GetCurrentCharacterInfo; } }

    private void Awake()
    {
        // The object starts hidden and becomes visible only through OpenCharacterManager; it then
        // tells LobbySceneScriptManager that this panel has loaded.
        gameObject.SetActive(false);
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }

    /// <summary>
    /// 캐릭터 매니저 오픈.
    /// </summary>
	public void OpenCharacterManager()
    {
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_Character;
		AudioClipManager.Instance.LoadSound(soundPathName);
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
        // Adds the back handler on every call and CloseCharacterManager removes it, so two opens
        // without a close between them would make one back press run OnCharacterPrevBtn twice.
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += this.OnCharacterPrevBtn;

        gameObject.SetActive(true);
        
        OpenCharacterListFrame();

		// 현재 튜토리얼 진행중이라면 해당 튜토리얼 UI로 이동시킴.
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.CheckTutorial();
		}

		// The loading wait frame is hidden only after the list request and the tutorial check have
		// been issued.
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// 캐릭터 매니저 닫기.
    /// </summary>
	public void CloseCharacterManager()
    {
        // Unsubscribes before closing anything, so a back press can no longer route here while
        // frames are shutting.
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= this.OnCharacterPrevBtn;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);

        // Any frame field is still null if that panel was never opened, hence each check. The gear
        // frames, the gear result frame included, are handled by CloseGearFrame rather than here.
        if (uiCharacterListFrame != null)
        {
            uiCharacterListFrame.CloseFrame();
        }
        if (uiCharacterInfoFrame != null)
        {
            uiCharacterInfoFrame.CloseFrame();
        }
		if (uiCharacterPowerUpFrame != null)
		{
			uiCharacterPowerUpFrame.CloseFrame();
		}
		if (uiCharacterEnchantFrame != null)
		{
			uiCharacterEnchantFrame.CloseFrame();
		}
        if (uiCharacterResultFrame != null)
        {
            uiCharacterResultFrame.CloseFrame();
        }
		if (uiCharacterEvolutionFrame != null)
		{
			uiCharacterEvolutionFrame.CloseFrame();
		}
		if (uiCharacterRebirthFrame != null)
		{
			uiCharacterRebirthFrame.CloseFrame();
		}
		if (uiCharacterSellPopupFrame != null)
		{
			uiCharacterSellPopupFrame.CloseFrame();
		}
		if (uiCharacterRebirthConfirmFrame != null)
		{
			uiCharacterRebirthConfirmFrame.CloseFrame();
		}
       
        ClientDataManager.Instance.Set_All_Old_MonID_List();
        ClientDataManager.Instance.Set_All_Old_GearID_List();

        gameObject.SetActive(false);
    }

	// 강화장비 메뉴 닫기.
	public void CloseGearFrame()
	{
		// Closes whichever gear frames have been created. currentMode is left untouched, so
		// Type_GearPromoteResult stays set after the result frame closes here.
		if (uiGearEquipLimitFrame != null)
		{
			uiGearEquipLimitFrame.CloseFrame();
		}
		if (uiGearSellFrame != null)
		{
			uiGearSellFrame.CloseFrame();
		}
		if (uiGearOptionChangeFrame != null)
		{
			uiGearOptionChangeFrame.CloseFrame();
		}
		if (uiGearPowerUpFrame != null)
		{
			uiGearPowerUpFrame.CloseFrame();
		}
		if (uiGearComposeFrame != null)
		{
			uiGearComposeFrame.CloseFrame();
		}
		if (uiGearPromoteFrame != null)
		{
			uiGearPromoteFrame.CloseFrame();
		}
		if (uiGearResultFrame != null)
		{
			uiGearResultFrame.CloseFrame();
		}
	}

    /// <summary>
    /// Only the list and info modes refresh anything; in the result modes or Type_None this does
    /// nothing.
    /// </summary>
    public void Refresh()
    {
        switch (currentMode)
        {
            case CharacterManagerMode.Type_CharacterList:
                if (uiCharacterListFrame != null)
                {
                    uiCharacterListFrame.Refresh();
                }
                break;

            case CharacterManagerMode.Type_CharacterInfo:
                if (uiCharacterInfoFrame != null)
                {
                    uiCharacterInfoFrame.Refresh();
                }

                // 진화창이 열려 있는 상태라면 갱신.
				if (uiCharacterRebirthFrame != null && uiCharacterRebirthFrame.gameObject.activeSelf)
				{
					uiCharacterRebirthFrame.Refresh();
				}

				// The evolution frame shares the rebirth frame's type and follows the same rule:
				// it is refreshed only while its object is active.
				if (uiCharacterEvolutionFrame != null && uiCharacterEvolutionFrame.gameObject.activeSelf)
				{
					uiCharacterEvolutionFrame.Refresh();
				}
				break;
        }
    }

    /// <summary>
    /// Shows or hides the frame of the current mode together with this object; other modes' frames
    /// and the overlay frames keep their own state.
    /// </summary>
    public void SetActive(bool isSwitch)
    {
        switch (currentMode)
        {
            case CharacterManagerMode.Type_CharacterList:
                if (uiCharacterListFrame != null)
                {
                    uiCharacterListFrame.SetActive(isSwitch);
                }
                break;
            case CharacterManagerMode.Type_CharacterInfo:
                if (uiCharacterInfoFrame != null)
                {
                    uiCharacterInfoFrame.SetActive(isSwitch);
                }
                break;
        }

        gameObject.SetActive(isSwitch);
    }

    #region Event

    /// <summary>
    /// 이전 버튼.
    /// </summary>
    /// <param name="obj"></param>
    private void OnCharacterPrevBtn(GameObject obj)
    {
        // During a tutorial, any pending select-event sequence is cleared first, whichever branch
        // the mode switch then takes.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool bCheckEventSequence = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out bCheckEventSequence) == true)
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        // Back from the list, or with no mode, fades the camera and gives
        // ClientDataManager.OpenPrevPanel as the fade-finish callback. Back from info returns to
        // the list. Back in either result mode does nothing.
        switch(currentMode)
        {
            case CharacterManagerMode.Type_None:
            case CharacterManagerMode.Type_CharacterList:
                {
                    MagiUtil.CameraFadeCB fadeFinishCB = ClientDataManager.Instance.OpenPrevPanel;
                    LobbySceneScriptManager.Instance.SetCameraFade(fadeFinishCB);
                }
                break;
            case CharacterManagerMode.Type_CharacterInfo:
                OpenCharacterListFrame();
                break;
        }
    }

    /// <summary>
    /// 열려있는 창을 닫습니다.
    /// </summary>
    private void CloseFrame()
    {
        // Closes only the frame matching currentMode, so Open methods that change mode call this
        // first, while currentMode still names the frame being left.
        switch (currentMode)
        {
            case CharacterManagerMode.Type_CharacterList:
                if (uiCharacterListFrame != null)
                {
                    uiCharacterListFrame.CloseFrame();
                }
                break;

            case CharacterManagerMode.Type_CharacterInfo:
                if (uiCharacterInfoFrame != null)
                {
                    uiCharacterInfoFrame.CloseFrame();
                }
                break;

            case CharacterManagerMode.Type_CharacterGrowthResult:
                if (uiCharacterResultFrame != null)
                {
                    uiCharacterResultFrame.CloseFrame();
                }
                break;
            case CharacterManagerMode.Type_GearPromoteResult:
                if (uiGearResultFrame != null)
                {
                    uiGearResultFrame.CloseFrame();
                }
                break;
        }
    }

    #endregion

    #region Character

    /// <summary>
    /// 캐릭터 리스트 창 열기.
    /// </summary>
    public void OpenCharacterListFrame()
    {
        // Must run before currentMode changes so that it closes the frame being left, for example
        // the info frame when coming back from info.
        CloseFrame();

        currentMode = CharacterManagerMode.Type_CharacterList;
        // On first use the prefab load is given this object's completion callback and the panel
        // type, and the frame opens inside LoadPanelComplateCB; later calls reopen the stored
        // instance.
        if (uiCharacterListFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[0].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterList);
        }
        else
        {
            uiCharacterListFrame.OpenFrame();   
        }
    }

    /// <summary>
    /// 캐릭터 정보 창 열기.
    /// </summary>
    public void OpenCharacterInfoFrame(ClientDataManager.Mon_Info info, UICharacterInfoButtonIndex index = 0)
    {
        CloseFrame();

        currentMode = CharacterManagerMode.Type_CharacterInfo;
        if (uiCharacterInfoFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
            // info and index travel as extra load arguments and come back as param[1] and
            // param[2]; index defaults to the enum's 0 value.
            PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[1].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterInfo, info, index);
        }
        else
        {
            uiCharacterInfoFrame.OpenFrame(info, index);
        }
    }

    /// <summary>
    /// 캐릭터 판매 창 열기.
    /// </summary>
    public void OpenCharacterSellFrame(ClientDataManager.Mon_Info info)
    {
        // Sell opens as a popup over the current frame, with no CloseFrame and no mode change, so
        // back still follows the list or info rule.
        if (uiCharacterSellPopupFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[2].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterSell, info);
        }
        else
        {
            uiCharacterSellPopupFrame.OpenFrame(info);
        }
    }

    /// <summary>
    /// 캐릭터 강화 창 열기.
    /// </summary>
    /// <param name="info"></param>
	public void OpenCharacterPowerUpFrame(ClientDataManager.Mon_Info info)
    {
        // Like the sell popup, this leaves currentMode and the underlying frame as they are.
        if (uiCharacterPowerUpFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[3].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterGrowth, info);
        }
        else
        {
            uiCharacterPowerUpFrame.OpenFrame(info);
        }
    }
	
	/// <summary>
    /// 캐릭터 인챈트 창 열기.
    /// </summary>
    /// <param name="info"></param>
	public void OpenCharacterEnchantFrame(ClientDataManager.Mon_Info info)
    {
        // Enchant uses panelPath[7] and Panel_CharacterEnchant, both of which are 7.
        if (uiCharacterEnchantFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[7].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterEnchant, info);
        }
        else
        {
            uiCharacterEnchantFrame.OpenFrame(info);
        }
    }

    /// <summary>
    /// 캐릭터 성장 결과 창 열기.
    /// </summary>
    /// <param name="type"></param>
	public void OpenCharacterResultFrame(CharacterManagerResultType type)
	{
		// The power-up, enchant, evolution and rebirth frames are not tracked by currentMode, so
		// CloseFrame would miss them; they are closed explicitly before the result is shown.
		if (uiCharacterPowerUpFrame != null)
		{
			uiCharacterPowerUpFrame.CloseFrame();
		}

        if (uiCharacterEnchantFrame != null)
        {
            uiCharacterEnchantFrame.CloseFrame();
        }

        if (uiCharacterEvolutionFrame != null)
        {
            uiCharacterEvolutionFrame.CloseFrame();
        }

		if (uiCharacterRebirthFrame != null)
		{
			uiCharacterRebirthFrame.CloseFrame();
		}

		// Then closes the mode frame, for example the info frame when currentMode is
		// Type_CharacterInfo.
		CloseFrame();

		currentMode = CharacterManagerMode.Type_CharacterGrowthResult;
        if (uiCharacterResultFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
            // type is passed boxed and unboxed through int in LoadPanelComplateCB, which only
            // succeeds if CharacterManagerResultType has int as its underlying type.
            PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[4].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterResult, type);
        }
        else
        {
            uiCharacterResultFrame.OpenFrame(type);
        }
    }

    /// <summary>
    /// 기어 강화 & 진화 결과창 오픈.
    /// </summary>
    /// <param name="beforeGearInfo"></param>
    /// <param name="afterGearInfo"></param>
    /// <param name="type"></param>
	public void OpenGearResultFrame(ClientDataManager.Gear_Info beforeGearInfo, ClientDataManager.Gear_Info afterGearInfo, GearManagerResultType type)
	{
		CloseFrame();

		currentMode = CharacterManagerMode.Type_GearPromoteResult;
        if (uiGearResultFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
            // The before info, after info and type arrive in the callback as param[1], param[2]
            // and param[3], in that order.
            PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[8].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_GearResult, beforeGearInfo, afterGearInfo, type);
        }
        else
        {
            uiGearResultFrame.OpenFrame(beforeGearInfo, afterGearInfo, type);
        }
    }

	/// <summary>
	/// 전직 창 열기
	/// </summary>
	/// <param name="info"></param>
	public void OpenCharacterRebirthFrame(ClientDataManager.Mon_Info info)
	{
		// Characters whose table ID passes CheckEvolutionID get the evolution frame (panel 5), and
		// all others get the rebirth frame (panel 6). Both fields hold UICharacterRebirthFrame
		// built from different prefabs, and neither branch changes currentMode.
		if (EvolutionTableManager.Instance.CheckEvolutionID(info.nTableID))
		{
			if (uiCharacterEvolutionFrame == null)
			{
				LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
				PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[5].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterEvolution, info);
			}
			else
			{
				uiCharacterEvolutionFrame.OpenFrame(info);
			}
		}
		else
		{
			if (uiCharacterRebirthFrame == null)
			{
				LoadAssetbundle.LoadPrefabComplateCB completeCB = this.LoadPanelComplateCB;
				PrefabManager.Instance.LoadPrefab(string.Empty, panelPath[6].ToLower(), System.Guid.Empty, completeCB, CharacterManagerEvent.CharacterPanelType.Panel_CharacterRebirth, info);
			}
			else
			{
				uiCharacterRebirthFrame.OpenFrame(info);
			}
		}
	}

    /// <summary>
    /// 가장 가까운 캐릭터 리스트를 인덱스를 찾습니다.
    /// </summary>
    /// <returns></returns>
    public bool GetNearByCharacterItemListIndex(ClientDataManager.Mon_Info currentMonInfo, bool isSwitch, out ClientDataManager.Mon_Info nearByMonInfo)
    {
        // Forwards to the list frame, which must already have been created; nearByMonInfo is
        // whatever that frame sets.
        return uiCharacterListFrame.GetNearByCharacterItemListIndex(currentMonInfo, isSwitch, out nearByMonInfo);
    }

    /// <summary>
    /// 캐릭터 리스트 내 가까운 정보가 있는가.
    /// </summary>
    /// <param name="currentMonInfo"></param>
    /// <param name="isSwitch"></param>
    /// <returns></returns>
    public bool CheckNearByCharacterItemListExist(ClientDataManager.Mon_Info currentMonInfo, bool isSwitch)
    {
        return uiCharacterListFrame.CheckNearByCharacterItemListExist(currentMonInfo, isSwitch);
    }

    /// <summary>
    /// 캐릭터 리스트 갱신.
    /// </summary>
    public void UpdateCharacterListFrame()
    {
        // Needs the list frame to have been created, as do the two lookups above.
        uiCharacterListFrame.UpdateCharacterList();
    }

    #endregion

    #region Req Result

    /// <summary>
    /// 성장성공시 결과 출력.
    /// </summary>
    public void SetPowerUpResult()
    {
        // This and the other response handlers below forward a server result to a frame assumed to
        // be already created and open.
        uiCharacterPowerUpFrame.AddExpResult();
    }
    /// <summary>
    /// 인챈트 결과 출력.
    /// </summary>
    public void SetEnchantResult()
    {
        uiCharacterEnchantFrame.RespEnchantResult();
    }

    /// <summary>
    /// 스킬 응답 받은후. index에 해당하는 위치에서 스킬레벨 업.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="index"></param>
    public void RespSkillUp(int level, int index)
    {
        uiCharacterInfoFrame.RespSkillUp(level, index);
    }


    #endregion
    
    private void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // Clones the loaded prefab; the asset object o itself is never placed in the scene.
        GameObject go = Instantiate(o) as GameObject;
        // Assigning transform.parent keeps the world transform, so local position and scale are
        // reset to put the panel at the popup root's origin at unit scale.
        go.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        // param[0] is the boxed CharacterPanelType from the Open method, unboxed through int
        // because the enum is int-backed. Later entries follow that call's argument order; for
        // example, Panel_GearResult expects before info, after info and result type.
        switch ((CharacterPanelType)(int)param[0])
        {
            case CharacterPanelType.Panel_CharacterList:
                // Stores the component so later opens skip loading. A panel type without a case
                // here is instantiated but never stored or opened.
                uiCharacterListFrame = go.GetComponent<UICharacterListFrame>();
                uiCharacterListFrame.OpenFrame();
                break;
            case CharacterPanelType.Panel_CharacterInfo:
                {
                    uiCharacterInfoFrame = go.GetComponent<UICharacterInfoFrame>();
                    uiCharacterInfoFrame.OpenFrame((ClientDataManager.Mon_Info)param[1], (UICharacterInfoButtonIndex)(int)param[2]);
                }
                break;
            case CharacterPanelType.Panel_CharacterSell:
                {
                    uiCharacterSellPopupFrame = go.GetComponent<UICharacterSellFrame>();
                    uiCharacterSellPopupFrame.OpenFrame((ClientDataManager.Mon_Info)param[1]);
                }
                break;
            case CharacterPanelType.Panel_CharacterGrowth:
                {
                    uiCharacterPowerUpFrame = go.GetComponent<UICharacterPowerUpFrame>();
                    uiCharacterPowerUpFrame.OpenFrame((ClientDataManager.Mon_Info)param[1]);
                }
                break;
            case CharacterPanelType.Panel_CharacterResult:
                {
                    uiCharacterResultFrame = go.GetComponent<UICharacterResultFrame>();
                    uiCharacterResultFrame.OpenFrame((CharacterManagerResultType)(int)param[1]);
                }
                break;
            // Evolution and rebirth use the same component type; only the panel type decides which
            // field receives it.
            case CharacterPanelType.Panel_CharacterEvolution:
                {
                    uiCharacterEvolutionFrame = go.GetComponent<UICharacterRebirthFrame>();
                    uiCharacterEvolutionFrame.OpenFrame((ClientDataManager.Mon_Info)param[1]);
                }
                break;
            case CharacterPanelType.Panel_CharacterRebirth:
                {
                    uiCharacterRebirthFrame = go.GetComponent<UICharacterRebirthFrame>();
                    uiCharacterRebirthFrame.OpenFrame((ClientDataManager.Mon_Info)param[1]);
                }
                break;
            case CharacterPanelType.Panel_CharacterEnchant:
                {
                    uiCharacterEnchantFrame = go.GetComponent<UICharacterEnchantFrame>();
                    uiCharacterEnchantFrame.OpenFrame((ClientDataManager.Mon_Info)param[1]);
                }
                break;
            case CharacterPanelType.Panel_GearResult:
                {
                    uiGearResultFrame = go.GetComponent<UIGearResultFrame>();
                    uiGearResultFrame.OpenFrame((ClientDataManager.Gear_Info)param[1], (ClientDataManager.Gear_Info)param[2], (GearManagerResultType)(int)param[3]);
                }
                break;
        }
    }

    #region Destroy

    private void OnDestroy()
    {
        // Drops references when the manager is destroyed; the panel objects live under the popup
        // root and are not destroyed here.
        uiCharacterListFrame = null;
        uiCharacterInfoFrame = null;
        uiCharacterSellPopupFrame = null;
        uiCharacterPowerUpFrame = null;
        uiCharacterEnchantFrame = null;
        uiCharacterResultFrame = null;
		uiCharacterEvolutionFrame = null;
		uiCharacterRebirthFrame = null;
		uiCharacterRebirthConfirmFrame = null;

        uiGearEquipLimitFrame = null;
        uiGearSellFrame = null;
        uiGearOptionChangeFrame = null;
        uiGearPowerUpFrame = null;
        uiGearComposeFrame = null;
        uiGearPromoteFrame = null;

        panelPath = null;
    }

    #endregion
}
