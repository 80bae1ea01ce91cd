/*
 * Drives the infinity-mode screen in the lobby. OpenInfinity records the panel and game mode in
 * ClientDataManager, shows the main bar with its back button wired to OnInfinityCloseBtn, loads
 * the background sound and builds the tower. CloseInfinity closes the floor info, removes that
 * listener and hides the main bar. The back button clears a tutorial step and fades the camera
 * before returning to the previous panel.
 */
using UnityEngine;

public class InfinityEvent : MonoBehaviour
{
    public InfinityPanel_Tower towerFrame;                  //탑
    public InfinityPanel_FloorInfo floorInfoFrame;          //층 정보

    public string soundPathName = string.Empty;             //배경 사운드 경로

    void Awake()
    {
        // Starts hidden so it only appears through OpenInfinity, and tells the lobby manager this
        // panel has finished loading.
        gameObject.SetActive(false);
        
        LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
    }

    //--------내무호출 모듈
    public void OpenInfinity()
    {
        ClientDataManager.Instance.CurrentTopPanel      = ClientDataManager.Panel_Type.Panel_Infinity;
        ClientDataManager.Instance.SelectGameMode       = ClientDataManager.GameMode.InfinityMode;

        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);
        // Each call adds the handler again, so every OpenInfinity must be matched by
        // CloseInfinity, which removes it; two opens without a close would run the handler twice
        // per click.
        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnInfinityCloseBtn;

        AudioClipManager.Instance.LoadSound(this.soundPathName);
        gameObject.SetActive(true);

        towerFrame.SetInfinityTower();
        
        #region Tutorial
        if (TutorialManager.Instance.CheckTutorialProgress)
            TutorialManager.Instance.CheckTutorial();
        #endregion Tutorial

        // Turns off the waiting/loading frame once the screen is set up.
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    public void CloseInfinity()
    {
        //오브젝트가 파괴된 상황
        if(gameObject == null)
            return;

        //이미 오브젝트가 꺼져 있는 상황
        if (!gameObject.activeInHierarchy)
            return;

        // The floor-info panel is closed first so it is not left open on the next OpenInfinity.
        if(floorInfoFrame != null)
            floorInfoFrame.ClosePanel();

        LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnInfinityCloseBtn;
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);
        gameObject.SetActive(false);
    }
    #region Event
    void OnInfinityCloseBtn(GameObject obj)
    {
        #region Tutorial
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();
        #endregion Tutorial

        // The previous panel is opened from the fade callback, after the camera fade, not right
        // away.
        MagiUtil.CameraFadeCB cb = new MagiUtil.CameraFadeCB(ClientDataManager.Instance.OpenPrevPanel);
        LobbySceneScriptManager.Instance.SetCameraFade(cb);
    }

    public void OnTowerItemClick(GameObject obj)
    {
        InfinityPanel_TowerItem currTowerItem = obj.GetComponent<InfinityPanel_TowerItem>();

        // Returns early unless the tower frame's CheckEqualsItem accepts the clicked item; only
        // then is the tutorial's select step cleared.
        if (!towerFrame.CheckEqualsItem(currTowerItem))
            return;

        #region Tutorial
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();
        #endregion Tutorial
    }
    #endregion Event

    void OnDestroy()
    {
        towerFrame      = null;
        floorInfoFrame  = null;
    }
}
