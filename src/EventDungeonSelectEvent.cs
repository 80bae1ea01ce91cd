/*
 * Drives the lobby screen where the player picks an event dungeon mode (time attack or boss
 * attack) and then starts it. Opening the screen hooks the main bar's back button, applies a
 * starting mode and may open the boss attack frame. Closing unhooks the button and hides any open
 * child frames. Mode buttons move a glow marker and record selectModeType, which the ready button
 * reads to pick the server request to send. The help popup and boss attack frame are each built
 * from a prefab on first use, kept in a field and reused afterwards.
 */
using UnityEngine;
using Magi;
using System;

/// <summary>
/// The index of each entry in buttonItems must match an EventDungeonMode value: 0 is TimeAttack, 1
/// is BossAttack and 2 is BossAttack_LevelSelect.
/// </summary>
public class EventDungeonSelectEvent : MonoBehaviour {
    
    public GameObject tweenGroup;                               //트윈 그룹
    public UIButtonEventDungeonMode[] buttonItems;              //버튼 그룹
    public GameObject selectGlowGroup;                          //선택 발광 그룹
    public UILabel enterBtnLb;

    private UICommonTextPopup helpPopup;                        //헬프 팝업창
    private BossAttackDayEvent bossAttackDayEvent;              //요일의 보스전 이벤트 오브젝트
    public string soundPathName = string.Empty;

    private EventDungeonMode selectModeType;

    /// <summary>
    /// The panel starts hidden and reports that it has loaded, so it stays invisible until
    /// OpenEventDungeonSelect shows it.
    /// </summary>
    void Awake() {
        gameObject.SetActive(false);
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }

    void Start() {
        for (int i = 0; i < buttonItems.Length; i++) {
            buttonItems[i].Init();
        }
        enterBtnLb.text = MagiStringUtil.GetString(2410006);
    }

    /// <summary>
    /// Calls must be paired with CloseEventDungeonSelect, because each open adds OnPrevButton to
    /// the back button's onClick again.
    /// </summary>
    public void OpenEventDungeonSelect(EventDungeonMode mode = EventDungeonMode.Type_TimeAttack) {
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_EventDungeonSelect;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnPrevButton;

        if (TutorialManager.Instance.CheckTutorialProgress)
            TutorialManager.Instance.CheckTutorial();

        if (!tweenGroup.activeSelf)
            tweenGroup.SetActive(true);

        // Called before the object is made active, so a boss mode starts loading or opening the
        // boss frame while this panel is still hidden.
        SetFrame(mode);

        AudioClipManager.Instance.LoadSound(soundPathName);

        gameObject.SetActive(true);
    }

    public void CloseEventDungeonSelect() {
        // Removing the handler here balances the += in OpenEventDungeonSelect, so later back
        // presses do not reach a closed panel.
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnPrevButton;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);

        if (helpPopup != null)
            helpPopup.CloseFrame();

        if (bossAttackDayEvent != null)
            bossAttackDayEvent.CloseFrame();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Type_None falls back to TimeAttack. Both boss modes open the boss frame, and
    /// OpenBossAttackFrame reads selectModeType to tell the level-select variant apart. TimeAttack
    /// needs no extra frame.
    /// </summary>
    private void SetFrame(EventDungeonMode mode) {
        selectModeType = (EventDungeonMode.Type_None.Equals(mode) ? EventDungeonMode.Type_TimeAttack : mode);
        SetSelectLevel(selectModeType);

        switch (selectModeType) {
            case EventDungeonMode.Type_TimeAttack:

                break;
            case EventDungeonMode.Type_BossAttack:
            case EventDungeonMode.Type_BossAttack_LevelSelect:
                OpenBossAttackFrame();
                break;
        }
    }

    private void OnPrevButton(GameObject obj) {
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence()) {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        // While the boss frame is showing, back closes only that frame behind a camera fade and
        // leaves this screen open. Otherwise the fade returns to the previous panel.
        if(bossAttackDayEvent != null && bossAttackDayEvent.gameObject.activeSelf) {
            Action action = delegate() {
                bossAttackDayEvent.CloseFrame();
            };
            LobbySceneScriptManager.Instance.SetCameraFade(action);
        } else {
            MagiUtil.CameraFadeCB fadeCB = ClientDataManager.Instance.OpenPrevPanel;
            LobbySceneScriptManager.Instance.SetCameraFade(fadeCB);
        }
    }

    public void SetActive(bool isSwitch) { gameObject.SetActive(isSwitch); }
    public void SetActiveTweenGroup(bool isSwitch) {
        if (tweenGroup != null)
            tweenGroup.SetActive(isSwitch);
    }

    /// <summary>
    /// Finds the pressed button by its GameObject and uses its array index as the mode. For
    /// example, the second button selects BossAttack, value 1.
    /// </summary>
    public void OnClick(GameObject obj) {
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence()) {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        for (int i = 0; i < buttonItems.Length; i++) {
            if (buttonItems[i].item.Equals(obj)) {
                SetSelectLevel((EventDungeonMode)i);
            }
        }
    }

    /// <summary>
    /// The clamp keeps the glow index in range for any enum value. Type_None (-1) maps to button 0,
    /// and Type_End (3) maps to the last button when there are three buttons.
    /// </summary>
    private void SetSelectLevel(EventDungeonMode type) {
        selectModeType = type;
        selectGlowGroup.transform.localPosition = buttonItems[Mathf.Clamp((int)selectModeType, 0, buttonItems.Length - 1)].item.transform.localPosition;
    }

    /// <summary>
    /// On the first call the prefab loads asynchronously and the mode is passed as an extra
    /// argument, which LoadHelpPopupPanelComplateCB reads back as param[0]. Later calls reuse the
    /// same popup and only reset its text.
    /// </summary>
    public void OnClickTimeAttackHelpButton() {
        if (helpPopup == null) {
            LoadAssetbundle.LoadPrefabComplateCB loadPrefabCB = LoadHelpPopupPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_eventselect/UIHelpEventDungeonFrame".ToLower(), System.Guid.Empty, loadPrefabCB, EventDungeonMode.Type_TimeAttack);
        } else {
            SetHelpPopup(EventDungeonMode.Type_TimeAttack);
            helpPopup.OpenFrame();
        }
    }

    public void OnClickBossAttackHelpButton() {
        if (helpPopup == null) {
            LoadAssetbundle.LoadPrefabComplateCB loadPrefabCB = LoadHelpPopupPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_eventselect/UIHelpEventDungeonFrame".ToLower(), System.Guid.Empty, loadPrefabCB, EventDungeonMode.Type_BossAttack);
        } else {
            SetHelpPopup(EventDungeonMode.Type_BossAttack);
            helpPopup.OpenFrame();
        }
    }

    /// <summary>
    /// Does nothing while a lobby request is in flight. A locked mode shows a message instead of
    /// sending anything. Otherwise the selected mode picks the info request to send.
    /// </summary>
    public void OnClickGameReadyButton() {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) {
            return;
        }

        if (buttonItems[Mathf.Clamp((int)selectModeType, 0, buttonItems.Length - 1)].isLock) {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_None, MagiStringUtil.GetString(2410016), MessageBoxEvent.MessageBoxType.Type_Confirm);
            return;
        }
        if (TutorialManager.Instance.CheckTutorialProgress) {
            TutorialManager.Instance.ClearSelectEventSequence();
        }
        
        switch (selectModeType) {
            case EventDungeonMode.Type_TimeAttack:
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTimeAttackInfo();
                break;
            case EventDungeonMode.Type_BossAttack:
            case EventDungeonMode.Type_BossAttack_LevelSelect:
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendBossAttackInfo();
                break;
        }
    }
    /// <summary>
    /// Creates the help popup under the shared popup root at zero position and unit scale, caches
    /// it in helpPopup, then fills and shows it for the mode that was passed in.
    /// </summary>
    private void LoadHelpPopupPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param) {
        GameObject go = Instantiate(o) as GameObject;
        go.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        helpPopup = go.GetComponent<UICommonTextPopup>();
        SetHelpPopup((EventDungeonMode)param[0]);
        helpPopup.OpenFrame();
    }

    /// <summary>
    /// Only TimeAttack and BossAttack have text here. Any other mode leaves the popup showing
    /// whatever text it had before. The TimeAttack help text has the ticket maximum inserted into
    /// its placeholder.
    /// </summary>
    private void SetHelpPopup(EventDungeonMode mode) {
        switch (mode) {
            case EventDungeonMode.Type_TimeAttack:
                helpPopup.titleLb.text = MagiStringUtil.GetString(2410001);
                helpPopup.helpTextLb.text = MagiStringUtil.GetReplaceString(2410007, "#@Value@#", ClientDataManager.Instance.TimeAttackTicketMax.ToString());
                helpPopup.okBtnLb.text = MagiStringUtil.GetString(2410017);
                break;
            case EventDungeonMode.Type_BossAttack:
                helpPopup.titleLb.text = MagiStringUtil.GetString(2410003);
                helpPopup.helpTextLb.text = MagiStringUtil.GetString(2420009);
                helpPopup.okBtnLb.text = MagiStringUtil.GetString(2410017);
                break;
        }
    }

    /// <summary>
    /// The frame opens in level-select form only when selectModeType is BossAttack_LevelSelect. The
    /// waiting loader is hidden as soon as the prefab load has been requested, without waiting for
    /// it to finish.
    /// </summary>
    public void OpenBossAttackFrame() {
        if (bossAttackDayEvent == null) {
            LoadAssetbundle.LoadPrefabComplateCB loadPrefabCB = LoadBossAttackPanelComplateCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_eventselect/UIBossAttackDayFrame".ToLower(), System.Guid.Empty, loadPrefabCB);
        } else {
            bossAttackDayEvent.OpenFrame(selectModeType.Equals(EventDungeonMode.Type_BossAttack_LevelSelect));
        }
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    /// <summary>
    /// Opens the new frame right away using selectModeType as it is when the load completes, not as
    /// it was when the load was requested.
    /// </summary>
    private void LoadBossAttackPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param) {
        GameObject go = Instantiate(o) as GameObject;
        go.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        bossAttackDayEvent = go.GetComponent<BossAttackDayEvent>();
        bossAttackDayEvent.OpenFrame(selectModeType.Equals(EventDungeonMode.Type_BossAttack_LevelSelect));
    }

    void OnDestroy() {
        if (buttonItems != null) {
            for (int i = 0; i < buttonItems.Length; i++) {
                buttonItems[i] = null;
            }
            buttonItems = null;
        }
        tweenGroup = null;
        selectGlowGroup = null;
        enterBtnLb = null;
        helpPopup = null;
        bossAttackDayEvent = null;
    }

    /// <summary>
    /// Type_None is -1, so the real modes run from 0 to 2 and can be used directly as button
    /// indices. Type_End is 3.
    /// </summary>
    public enum EventDungeonMode {
        Type_None = -1,
        Type_TimeAttack,
        Type_BossAttack,
        Type_BossAttack_LevelSelect,
        Type_End
    }
}
