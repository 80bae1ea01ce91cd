/*
 * Runs the game option popup. It has an information tab with the user's name, number, member type
 * and version, and a settings tab with on/off switches for background music, effect sound,
 * vibration and push, plus a language button. Opening loads the stored options from PatchManager
 * into optionInfo and draws the switches. Each switch handler flips one field, redraws it and
 * sends the whole optionInfo to PatchManager and OptionManager. Each toggleGroup entry is a tab
 * whose index matches an OptionCategory value. The language picker panel is loaded from a prefab
 * on first use and cached.
 */
using UnityEngine;
using System;

using Magi;

/// <summary>
/// Serializable so that the label, sprite and button object of one switch can be assigned together
/// in the inspector.
/// </summary>
[System.Serializable]
public class UIButtonAssetGameOption
{
    public UILabel buttonText;
    public UISprite buttonSprite;
    public GameObject buttonGameobject;

    ~UIButtonAssetGameOption()
    {
        buttonText = null;
        buttonSprite = null;
        buttonGameobject = null;
    }
}

[System.Serializable]
public class UIButtonAssetLanguageOption
{
    public UILabel buttonText;
    public UISprite buttonSprite;

    [HideInInspector]
    public SystemLanguage systemLanguage = SystemLanguage.Unknown;

    ~UIButtonAssetLanguageOption()
    {
        buttonText = null;
        buttonSprite = null;
    }
}

[System.Serializable]
public class UIInfomationGameOption
{
    public UILabel nicknameTypeText;
    public UILabel nicknameInfoText;
    public UISprite memberTypeSp;
    public UILabel numberTypeText;
    public UILabel numberInfoText;
    public UILabel versionTypeText;
    public UILabel versionInfoText;

    //버튼
	public UILabel noticeButtonLb;
	public UILabel customerCenterButtonLb;
	public UILabel CafeButtonLb;
	public UILabel LogoutButtonLb;

    /// <summary>
    /// Fills the fixed captions from the string table, the value labels from the current user's
    /// data in ClientDataManager, and the version from OptionManager.
    /// </summary>
    public void InitText()
    {
        nicknameTypeText.text = MagiStringUtil.GetString(1009119);
        numberTypeText.text = MagiStringUtil.GetString(1009122);
        versionTypeText.text = MagiStringUtil.GetString(1009102);

        memberTypeSp.spriteName = FenvirioSDKManager.Instance.GetUserTypeSpriteName(ClientDataManager.Instance.OwnUserType);
        nicknameInfoText.text = ClientDataManager.Instance.OwnName;
        numberInfoText.text = ClientDataManager.Instance.OwnUserNo.ToString();

    	//버젼정보
    	versionInfoText.text = OptionManager.Instance.version;

		//버튼	
		noticeButtonLb.text = MagiStringUtil.GetString(1009104);
		customerCenterButtonLb.text = MagiStringUtil.GetString(1009109);
		CafeButtonLb.text = MagiStringUtil.GetString(1009107);
		LogoutButtonLb.text = MagiStringUtil.GetString(1009110);
    }

    /// <summary>
    /// This is not a Unity message, since this class is not a MonoBehaviour; UIGameOption.OnDestroy
    /// calls it before dropping its reference.
    /// </summary>
    public void OnDestroy()
    {
        nicknameTypeText = null;
        nicknameInfoText = null;
        memberTypeSp = null;
        numberTypeText = null;
        numberInfoText = null;
        
        versionTypeText = null;
        versionInfoText = null;
        
		noticeButtonLb = null;
		customerCenterButtonLb = null;
		CafeButtonLb = null;
		LogoutButtonLb = null;
    }
}

[System.Serializable]
public class UISettingGameOption
{
    public UILabel backgroundSoundText;
    public UIButtonAssetGameOption backgroundSoundButton;
    public UILabel vibrationText;
    public UIButtonAssetGameOption effectSoundButton;
    public UILabel effectSoundText;
    public UIButtonAssetGameOption vibrationButton;
    public UILabel pushText;
    public UIButtonAssetGameOption pushButton;
    public UILabel languageText;
    public UIButtonAssetGameOption languageBtn;
    public UILabel languageButtonLb;
    public UILabel freeButtonLb;
    public UILabel couponButtonLb;

    /// <summary>
    /// Only the captions are set here; UIGameOption draws the switch states separately when the
    /// popup opens.
    /// </summary>
    public void InitText()
    {
        backgroundSoundText.text = MagiStringUtil.GetString(1009003);
        effectSoundText.text = MagiStringUtil.GetString(1009004);
        vibrationText.text = MagiStringUtil.GetString(1009005);
        pushText.text = MagiStringUtil.GetString(1009121);

        languageText.text = MagiStringUtil.GetString(1009006);
        languageButtonLb.text = MagiStringUtil.GetString(1009129);

        freeButtonLb.text = MagiStringUtil.GetString(1009120);
        couponButtonLb.text = MagiStringUtil.GetString(1009108);
    }
    
    public void OnDestroy()
    {
        backgroundSoundText = null;
        backgroundSoundButton = null;
        vibrationText = null;
        effectSoundButton = null;
        effectSoundText = null;
        vibrationButton = null;
        pushText = null;
        pushButton = null;
        languageText = null;
        languageBtn = null;

        languageButtonLb = null;
        freeButtonLb = null;
        couponButtonLb = null;
    }
}

[System.Serializable]
public class UIGameOptionToggle
{
    public UIToggle toggle;
    public GameObject groupObj;
    public UILabel titleLb;

    ~UIGameOptionToggle()
    {
        toggle = null;
        groupObj = null;
        titleLb = null;
    }
}

public class UIGameOption : MonoBehaviour
{
    public UIInfomationGameOption uiInfomation;
    public UISettingGameOption uiSetting;

    /// <summary>
    /// Tab entries; position i corresponds to OptionCategory value i, so entry 0 is the information
    /// tab and entry 1 is the settings tab.
    /// </summary>
    public UIGameOptionToggle[] toggleGroup;

    enum OptionCategory
    {
        Type_None = -1,

        Type_Info = 0,
        Type_Setting,

        Type_End,
    }

    /// <summary>
    /// The tab currently shown; SetUIGameOptionInfo resets it to the information tab on every open.
    /// </summary>
    OptionCategory category = OptionCategory.Type_None;

    //이동 시킬 텍스트 위치.
    float[] settingTextPosition = new float[] { -10, 10 }; // 0 - off, 1 - on
    //이동 시킬 버튼 배경 위치.
    float[] settingButtonPosition = new float[] { 35, -35 }; // 0 - off, 1 - on

    public UIToggle settingButton;
    public UILabel settingButtonText;
    public UIToggle informationButton;
    public UILabel infomationButtonText;

    public UILabel titleText;

    public GameObject tweenUIGroup;
    TweenScale tweenScale;

    enum ColorIndex
    {
        Type_None = -1,

        Type_Enable,
        Type_EnableEdge,
        Type_Disable,
        Type_DisableEdge,

        Type_End
    }

    /// <summary>
    /// Indexed by ColorIndex, so it needs at least four entries: enable, enable edge, disable and
    /// disable edge.
    /// </summary>
    public Color[] textColor;

    /// <summary>
    /// Filled by PatchManager.GetOption when the popup opens; the switch handlers edit this
    /// instance and write it back.
    /// </summary>
    PatchManager.OptionInfo optionInfo;

    void Awake()
    {
        if (tweenUIGroup != null)
        {
            tweenScale = tweenUIGroup.GetComponent<TweenScale>();
        }

        // Hidden at load; OpenUIGameOption makes it visible.
        gameObject.SetActive(false);
    }

    void Start()
    {
        // Start runs once, on the first frame the object is active, so the captions are set on the
        // first open only.
        SetOnceUIGameOption();
    }

    void SetOnceUIGameOption()
    {
        SetUILabelText(titleText, 1009101);

        for (int i = 0; i < toggleGroup.Length; ++i)
        {
            // Tab titles use consecutive string ids, so entry 0 gets 1009001 and entry 1 gets
            // 1009002.
            toggleGroup[i].titleLb.text = MagiStringUtil.GetString(1009001 + i);
        }

        if (uiSetting != null)
        {
            uiSetting.InitText();
        }

        if (uiInfomation != null)
        {
            uiInfomation.InitText();
        }
    }

    public void OpenUIGameOption()
    {
        // Recorded so other panels can tell that the option popup is open; CloseUIGameOption sets
        // it back to Panel_None.
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Option;

        gameObject.SetActive(true);

        SetUIGameOptionInfo();

		tweenScale.gameObject.SetActive(true);
        // tweenScale is taken from tweenUIGroup in Awake, so opening requires that object to carry
        // a TweenScale.
        tweenScale.Play(true);
    }

    void SetUIGameOptionInfo()
    {
        category = OptionCategory.Type_Info;

        for (int i = 0; i < toggleGroup.Length; ++i)
        {
            // Only the entry whose index equals the category is switched on; every other entry is
            // switched off.
            SetToggleButton(toggleGroup[i], i.Equals((int)category));
        }

        // If no stored options are found, the switches and the language button keep whatever they
        // showed before.
        if (PatchManager.Instance.GetOption(out optionInfo))
        {
            SetSettingButton(uiSetting.backgroundSoundButton, optionInfo.bgmOnOff);
            SetSettingButton(uiSetting.effectSoundButton, optionInfo.soundOnOff);
            SetSettingButton(uiSetting.vibrationButton, optionInfo.vibrationOnOff);
            SetSettingButton(uiSetting.pushButton, optionInfo.pushOnOff);

            SetLanguageOption(optionInfo.systemLanguage);
        }
    }

    void SetSettingButton(UIButtonAssetGameOption buttonAsseet, int state)
    {
        // Any value other than 1 is drawn as off, but state is also used as an array index, so it
        // must be 0 or 1.
        if (state == 1)
        {
            buttonAsseet.buttonText.color = Color.white;
            buttonAsseet.buttonText.text = MagiStringUtil.GetString(1009127);
        }
        else
        {
            buttonAsseet.buttonText.color = Color.gray;
            buttonAsseet.buttonText.text = MagiStringUtil.GetString(1009128);
        }

        //앵커 위치이동
        buttonAsseet.buttonSprite.transform.localPosition = new Vector3(settingButtonPosition[state], buttonAsseet.buttonSprite.transform.localPosition.y, 0);
        // Sprite and label slide horizontally to the x for the state while keeping their y; off
        // puts the sprite at 35 and the text at -10, and on puts them at -35 and 10.
        buttonAsseet.buttonText.transform.localPosition = new Vector3(settingTextPosition[state], buttonAsseet.buttonText.transform.localPosition.y, 0);
    }

    void SetLanguageOption(SystemLanguage language)
    {
        int id = 0;
        string icon = string.Empty;

        // GetCountryIcon supplies both the string id of the language name and the sprite name for
        // its icon.
        OptionManager.Instance.GetCountryIcon(language, out id, out icon);

        uiSetting.languageBtn.buttonText.text = MagiStringUtil.GetString(id);
        uiSetting.languageBtn.buttonSprite.spriteName = icon;
    }

    public void CloseUIGameOption()
    {
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;

        // Rewinding the scale tween lets the next open play it from the start.
        tweenScale.ResetToBeginning();

        gameObject.SetActive(false);
    }

    void SetUILabelText(UILabel text, int stringID)
    {
        if (text != null)
        {
            text.text = MagiStringUtil.GetString(stringID);
        }
    }

    void SetEventDelegate(UIButtonAssetGameOption option, EventDelegate.Callback method)
    {
        // Requires a UIButton on buttonGameobject; the callback is appended to that button's
        // onClick list.
        EventDelegate.Add(option.buttonGameobject.GetComponent<UIButton>().onClick, method);
    }

    void SetUILanguage(UIButtonAssetLanguageOption option, int stringID, SystemLanguage language)
    {
        if (option.buttonText != null)
        {
            option.buttonText.text = MagiStringUtil.GetString(stringID);
        }
    }

    public void OnGameOptionToggle(GameObject obj)
    {
        for (int i = 0; i < toggleGroup.Length; ++i)
        {
            // Each entry is switched on only if its toggle object is the one clicked;
            // SetToggleButton returns that result, so this branch runs for the clicked entry
            // alone.
            if (SetToggleButton(toggleGroup[i], toggleGroup[i].toggle.gameObject.Equals(obj)))
            {
                // Clicking the tab already shown returns right away; otherwise the category
                // becomes the clicked entry's index.
                if (category.Equals((OptionCategory)i)) return;

                category = (OptionCategory)i;
            }
        }
    }

    bool SetToggleButton(UIGameOptionToggle toggle, bool isSwitch)
    {
        toggle.toggle.value = isSwitch;
        toggle.groupObj.SetActive(isSwitch);
        toggle.titleLb.color = textColor[isSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        toggle.titleLb.effectColor = textColor[isSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];

        // Returns the applied state so that callers can test, in the same expression, whether this
        // entry was switched on.
        return isSwitch;
    }

    public void OnNoticeButton()
    {
        FenvirioSDKManager.Instance.ShowNoticeWebView();
    }

    public void OnCustomerButton()
    {
        FenvirioSDKManager.Instance.ShowCustomerCenterWebView();
    }

    public void OnCafeButton()
    {
        FenvirioSDKManager.Instance.ShowCafeWebView();
    }

    public void OnLogoutButton()
    {
        // Only asks for confirmation; the logout itself is left to the message box of type
        // Type_Logout_Check.
        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Logout_Check, MagiStringUtil.GetString(1009111), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
    }

	public void OnFreeChargeButton()
	{
        FenvirioSDKManager.Instance.ShowOfferWall();
	}

    public void OnCouponButton()
    {
        FenvirioSDKManager.Instance.ShowCouponWebView();
    }

    public void OnBackgroundSoundButton()
    {
        // Flips the value between 0 and 1, redraws the switch, then stores the change and applies
        // it; the other three switch handlers follow the same order.
        optionInfo.bgmOnOff = (optionInfo.bgmOnOff == 0 ? 1 : 0);
        SetSettingButton(uiSetting.backgroundSoundButton, optionInfo.bgmOnOff);

        PatchManager.Instance.UpdateOption(optionInfo);
        OptionManager.Instance.UpdateGameOption(optionInfo);
    }

    public void OnVibrationButton()
    {
        optionInfo.vibrationOnOff = (optionInfo.vibrationOnOff == 0 ? 1 : 0);
        SetSettingButton(uiSetting.vibrationButton, optionInfo.vibrationOnOff);

        PatchManager.Instance.UpdateOption(optionInfo);
        OptionManager.Instance.UpdateGameOption(optionInfo);
    }

    public void OnEffectSoundButton()
    {
        optionInfo.soundOnOff = (optionInfo.soundOnOff == 0 ? 1 : 0);
        SetSettingButton(uiSetting.effectSoundButton, optionInfo.soundOnOff);

        PatchManager.Instance.UpdateOption(optionInfo);
        OptionManager.Instance.UpdateGameOption(optionInfo);
    }

    public void OnPushButton()
    {
        optionInfo.pushOnOff = (optionInfo.pushOnOff == 0 ? 1 : 0);
        SetSettingButton(uiSetting.pushButton, optionInfo.pushOnOff);

        PatchManager.Instance.UpdateOption(optionInfo);
        OptionManager.Instance.UpdateGameOption(optionInfo);
    }

    UILanguageSelect languageSelectFrame;

    public void OnLanguage()
    {
        // The panel is loaded only when no instance is cached; later presses reopen the same
        // instance.
        if (languageSelectFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB loadCompleteCB = LoadPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_option_panel/Panel_Game_Option_Language_UI".ToLower(), Guid.Empty, loadCompleteCB);
        }
        else
        {
            languageSelectFrame.OpenPanel();
        }
    }

    void LoadPanelComplateCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        GameObject obj = Instantiate(o) as GameObject;
        // Parented under the lobby's popup anchor with zero position and unit scale, so it appears
        // at the anchor at prefab size.
        obj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        languageSelectFrame = obj.GetComponent<UILanguageSelect>();
        languageSelectFrame.OpenPanel();
    }

    void OnDestroy()
    {
        // The nested sections' clean-up methods are called here because Unity does not call
        // OnDestroy on plain serializable classes.
        uiInfomation.OnDestroy();
        uiInfomation = null;
        uiSetting.OnDestroy();
        uiSetting = null;
        toggleGroup = null;

        settingButton = null;
        settingButtonText = null;
        informationButton = null;
        infomationButtonText = null;

        titleText = null;

        tweenUIGroup = null;
        tweenScale = null;
        
        textColor = null;

        optionInfo = null;

        languageSelectFrame = null;
        settingTextPosition = null;
        settingButtonPosition = null;
    }
}
