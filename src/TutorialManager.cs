using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the tutorial. The server reports the step (TutorialInit); the "tutorial" table names the
/// event sequence of that step, and each row of the "event" table opens one tutorial panel. A
/// "select" row makes the player tap one thing; screens ask CheckSelectEventSequence before they
/// act and ClearSelectEventSequence once the tap is done.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    private static TutorialManager instance_ = null;
    public static TutorialManager Instance
    {
        get
        {
            return instance_;
        }
    }

    private int tutorialStep = 0;
    private bool isTutorialProgress = false;
    private TutorialTableManager.STable currentTutorialTable = null;

    // Rows of the current step still to run, lowest id first.
    private Queue<EventSequenceTableManager.EventSequence> eventSequenceQueue = new Queue<EventSequenceTableManager.EventSequence>();
    private EventSequenceTableManager.EventSequence currentEventSequence = null;
    // The row whose tap is pending; null when none is.
    private EventSequenceTableManager.EventSequence selectEventSequence = null;

    private GameObject currentOpenTutorialPanel = null;

    // What the running row lets the player do besides its own tap.
    private bool isTutorialSituation = false;
    private bool isMainBarClick = false;
    private bool isSkillClick = false;
    private bool isDungeonPlayClick = false;

    // Dialogue portraits already loaded, by prefab path.
    private Dictionary<string, TweenSprite> npcGroup = new Dictionary<string, TweenSprite>();

    // The panels of this scene by name (ui/ui_tutorial/panel_tutorial_<name>_ui), loaded on first use.
    private const string PanelPath = "ui/ui_tutorial/panel_tutorial_{0}_ui";
    private Dictionary<string, GameObject> panelGroup = new Dictionary<string, GameObject>();

    // The step a CLEAR row moves to once the server has kept it.
    private int clearStep = 0;
    // A panel prefab is on its way.
    private bool isPanelLoading = false;
    // The rows to go back to when the skip is called off.
    private Queue<EventSequenceTableManager.EventSequence> skipReturnQueue = null;

    // A SELECT row's szPrefab ends with the name of the object to tap; while the tap is pending,
    // each such object is lifted above the tutorial's touch blocker by a panel of greater depth.
    private string selectTargetName = string.Empty;
    private int selectTargetDepth = 0;
    private List<UIPanel> selectTargetPanelList = new List<UIPanel>();

    // =================================== Unity 메세지 ===================================

    void Awake()
    {
        instance_ = this;
    }

    void OnDestroy()
    {
        instance_ = null;

        currentTutorialTable = null;
        eventSequenceQueue = null;
        currentEventSequence = null;
        selectEventSequence = null;
        currentOpenTutorialPanel = null;
        npcGroup = null;
        panelGroup = null;
        skipReturnQueue = null;
        selectTargetPanelList = null;
    }

    // ======================================= 상태 =======================================

    public bool CheckTutorialProgress
    {
        get
        {
            return isTutorialProgress;
        }
    }

    public GameObject CurrentOpenTutorialPanel
    {
        get
        {
            return currentOpenTutorialPanel;
        }
    }

    public EventSequenceTableManager.EventSequence GetCurrentEventSequence
    {
        get
        {
            return currentEventSequence;
        }
    }

    /// <summary>
    /// The tutorial table has one row per step, and each row is a chapter.
    /// </summary>
    public int GetCurrentTutorialChapter
    {
        get
        {
            return tutorialStep;
        }
    }

    public int GetCurrentTutorialStep
    {
        get
        {
            return tutorialStep;
        }
    }

    /// <summary>
    /// True while the row started by CheckTutorial(bool) still runs; the dungeon waits on it
    /// before sending the result.
    /// </summary>
    public bool CheckTutorialSituation
    {
        get
        {
            return isTutorialSituation;
        }
    }

    public bool CheckTutorialMainBarClick
    {
        get
        {
            return isMainBarClick;
        }
    }

    public bool CheckTutorialSkillClick
    {
        get
        {
            return isSkillClick;
        }
    }

    public bool CheckTutorialDungeonPlayClick
    {
        get
        {
            return isDungeonPlayClick;
        }
    }

    /// <summary>
    /// Sets the step the server reports. A step with no tutorial row means the tutorial is over.
    /// The same step again keeps the rows already run.
    /// </summary>
    public void TutorialInit(int step, bool isStart)
    {
        if (!(isTutorialProgress && tutorialStep.Equals(step)))
        {
            tutorialStep = step;
            currentEventSequence = null;
            selectEventSequence = null;
            eventSequenceQueue.Clear();

            isTutorialProgress = TutorialTableManager.Instance.FindTable(step, out currentTutorialTable);
            if (isTutorialProgress)
            {
                EventSequenceTableManager.Instance.GetEventList(currentTutorialTable.eventID, out eventSequenceQueue);
            }
        }

        if (isStart && isTutorialProgress)
        {
            CheckTutorial();
        }
    }

    /// <summary>
    /// True while a tap is pending.
    /// </summary>
    public bool CheckSelectEventSequence()
    {
        return selectEventSequence != null;
    }

    /// <summary>
    /// isNormalAction is false when the pending row's fValue is 0: the screen then applies the
    /// tutorial's result itself and sends nothing to the server.
    /// </summary>
    public bool CheckSelectEventSequence(out bool isNormalAction)
    {
        isNormalAction = true;
        if (selectEventSequence == null)
        {
            return false;
        }

        isNormalAction = !selectEventSequence.value.Equals(0.0f);
        return true;
    }

    /// <summary>
    /// The next row runs once the pending tap is done. Without one nothing happens; the lobby
    /// calls this on every screen it opens during the tutorial.
    /// </summary>
    public void ClearSelectEventSequence()
    {
        if (selectEventSequence == null)
        {
            return;
        }

        selectEventSequence = null;
        ClearEventSequence();
    }

    /// <summary>
    /// True when the running row names a row to skip to.
    /// </summary>
    public bool CheckSkipExist()
    {
        return currentEventSequence != null && currentEventSequence.skipID > 0;
    }

    public bool FindNpcObject(string pathName, out TweenSprite npcSprite)
    {
        npcSprite = null;
        if (!npcGroup.TryGetValue(pathName, out npcSprite))
        {
            return false;
        }

        // A portrait destroyed with its panel no longer counts.
        return npcSprite != null;
    }

    public void AddNpcObject(string pathName, TweenSprite npcSprite)
    {
        npcGroup[pathName] = npcSprite;
    }

    public void ResetNpcGroup()
    {
        npcGroup.Clear();
    }

    // ======================================= 진행 =======================================

    /// <summary>
    /// Runs the next row when its trigger (situation) is the screen on top, or is Everywhere.
    /// Nothing happens while a row still runs.
    /// </summary>
    public void CheckTutorial()
    {
        // A row whose panel went with its scene (the scene was left by its tap) is over.
        if (currentEventSequence != null && !isPanelLoading && currentOpenTutorialPanel == null)
        {
            ClosePanel();
        }

        if (!isTutorialProgress || currentEventSequence != null || eventSequenceQueue.Count.Equals(0))
        {
            return;
        }

        ClientDataManager.Panel_Type situation = eventSequenceQueue.Peek().situation;
        if (situation.Equals(ClientDataManager.Panel_Type.Panel_None) || situation.Equals(ClientDataManager.Instance.CurrentTopPanel))
        {
            StartEventSequence(eventSequenceQueue.Dequeue());
        }
    }

    /// <summary>
    /// Runs the next row with a condition the caller worked out (an IF row's screen check, or
    /// the dungeon result): true runs it whatever its trigger, and the dungeon waits on it while
    /// CheckTutorialSituation holds; false leaves it to wait for its trigger.
    /// </summary>
    public void CheckTutorial(bool isCondition)
    {
        isTutorialSituation = false;
        if (!isTutorialProgress)
        {
            return;
        }

        // An IF row ends here, whatever the condition.
        if (currentEventSequence != null && currentEventSequence.method.Equals(EventSequenceTableManager.EventMethod.IF))
        {
            ClosePanel();
        }

        if (!isCondition)
        {
            CheckTutorial();
            return;
        }

        if (currentEventSequence == null && eventSequenceQueue.Count > 0)
        {
            isTutorialSituation = true;
            StartEventSequence(eventSequenceQueue.Dequeue());
        }
    }

    /// <summary>
    /// Ends the running row and starts the next one. After a CLEAR row the next step begins.
    /// </summary>
    public void ClearEventSequence()
    {
        if (!isTutorialProgress)
        {
            return;
        }

        isTutorialSituation = false;
        EventSequenceTableManager.EventSequence finished = currentEventSequence;
        ClosePanel();

        if (finished != null && finished.method.Equals(EventSequenceTableManager.EventMethod.CLEAR))
        {
            TutorialInit(clearStep, true);
            return;
        }

        CheckTutorial();
    }

    /// <summary>
    /// Hides the tap guide while the tap stays pending (a popup opened by the tap finishes it).
    /// </summary>
    public void SelectEventSequenceDisable()
    {
        if (selectEventSequence == null)
        {
            return;
        }

        LowerSelectTarget();
        if (currentOpenTutorialPanel != null)
        {
            currentOpenTutorialPanel.SendMessage("ClosePanel", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Jumps to the running row's skip target, a row of the same sequence.
    /// </summary>
    public void SkipEventSequence()
    {
        if (!CheckSkipExist())
        {
            return;
        }

        List<EventSequenceTableManager.EventSequence> eventList;
        EventSequenceTableManager.Instance.GetEventList(currentTutorialTable.eventID, out eventList);
        int skipID = currentEventSequence.skipID;
        int index = eventList.FindIndex(a => { return a.id.Equals(skipID); });
        if (index < 0)
        {
            return;
        }

        skipReturnQueue = new Queue<EventSequenceTableManager.EventSequence>();
        skipReturnQueue.Enqueue(currentEventSequence);
        foreach (EventSequenceTableManager.EventSequence eventSequence in eventSequenceQueue)
        {
            skipReturnQueue.Enqueue(eventSequence);
        }

        ClosePanel();
        eventSequenceQueue = new Queue<EventSequenceTableManager.EventSequence>(eventList.GetRange(index, eventList.Count - index));
        CheckTutorial();
    }

    /// <summary>
    /// The SKIP confirm's close button: the skip is called off and the row it came from runs again.
    /// </summary>
    public void ClearTutorialProgress()
    {
        if (skipReturnQueue == null)
        {
            return;
        }

        ClosePanel();
        eventSequenceQueue = skipReturnQueue;
        skipReturnQueue = null;
        CheckTutorial();
    }

    /// <summary>
    /// The message of the content-unlock reply: {"contents":[ids], "tutorial_step":step}, the
    /// contents now open and the step the server moved on to.
    /// </summary>
    public void SetContentsClose(Hashtable result)
    {
        if (result == null)
        {
            return;
        }

        if (result.ContainsKey("tutorial_step"))
        {
            int.TryParse(result["tutorial_step"].ToString(), out clearStep);
        }

        ArrayList contents = result["contents"] as ArrayList;
        if (contents == null || contents.Count.Equals(0))
        {
            return;
        }

        List<int> unlockContents = new List<int>();
        foreach (object content in contents)
        {
            unlockContents.Add(System.Convert.ToInt32(content));
        }

        LoadPanel("opencontents", delegate(GameObject panel)
        {
            panel.GetComponent<TutorialOpenContentsEvent>().OpenFrame(unlockContents);
        });
    }

    /// <summary>
    /// The server has stored the step (or the unlock): the clear panel closes and the next step
    /// begins.
    /// </summary>
    public void RespClear()
    {
        GameObject panel;
        if (panelGroup.TryGetValue("clear", out panel) && panel != null)
        {
            panel.GetComponent<TutorialClearEvent>().RespClear();
        }
    }

    void Update()
    {
        // Objects to tap may come later than the guide (a list filled after the screen opens).
        if (selectEventSequence != null && currentOpenTutorialPanel != null && currentOpenTutorialPanel.activeInHierarchy)
        {
            RaiseSelectTarget();
        }
    }

    /// <summary>
    /// Opens the row's panel (szEventType) in this scene, loading it first if needed.
    /// </summary>
    private void StartEventSequence(EventSequenceTableManager.EventSequence eventSequence)
    {
        currentEventSequence = eventSequence;

        string panelName;
        switch (eventSequence.method)
        {
            case EventSequenceTableManager.EventMethod.IF:
                panelName = "delay";
                break;
            case EventSequenceTableManager.EventMethod.SKIP:
                panelName = "confirm";
                break;
            case EventSequenceTableManager.EventMethod.NONE:
            case EventSequenceTableManager.EventMethod.INSERT:
            case EventSequenceTableManager.EventMethod.END:
                // No panel offers these: the row passes.
                ClearEventSequence();
                return;
            default:
                panelName = eventSequence.method.ToString().ToLower();
                break;
        }

        LoadPanel(panelName, delegate(GameObject panel)
        {
            if (currentEventSequence == eventSequence)
            {
                OpenEventPanel(panel, eventSequence);
            }
        });
    }

    private void OpenEventPanel(GameObject panel, EventSequenceTableManager.EventSequence eventSequence)
    {
        currentOpenTutorialPanel = panel;
        panel.SetActive(true);

        switch (eventSequence.method)
        {
            case EventSequenceTableManager.EventMethod.DIALOGUE:
            case EventSequenceTableManager.EventMethod.SELECT:
            case EventSequenceTableManager.EventMethod.SELECT_GUIDE:
            case EventSequenceTableManager.EventMethod.TITLE:
            case EventSequenceTableManager.EventMethod.GUIDE:
            case EventSequenceTableManager.EventMethod.SKIP:
                // The fight stops under these panels; their ClosePanel starts it again.
                if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
                {
                    Time.timeScale = 0.0f;
                    GameManager.Instance.GamePause = true;
                }
                break;
        }

        switch (eventSequence.method)
        {
            case EventSequenceTableManager.EventMethod.INTRO:
                {
                    TutorialIntroEvent intro = panel.GetComponent<TutorialIntroEvent>();
                    intro.StartCoroutine(intro.OpenIntro(eventSequence));
                }
                break;
            case EventSequenceTableManager.EventMethod.OUTRO:
                panel.GetComponent<TutorialOutroEvent>().OpenOutro();
                break;
            case EventSequenceTableManager.EventMethod.DIALOGUE:
                panel.GetComponent<TutorialDialogueEvent>().OpenDialogue(eventSequence);
                break;
            case EventSequenceTableManager.EventMethod.SELECT:
                selectEventSequence = eventSequence;
                selectTargetName = eventSequence.prefabPath.Substring(eventSequence.prefabPath.LastIndexOf('/') + 1);
                selectTargetDepth = panel.GetComponent<UIPanel>().depth + 1;
                panel.GetComponent<TutorialSelectEvent>().OpenTutorialSelect(eventSequence);
                RaiseSelectTarget();
                break;
            case EventSequenceTableManager.EventMethod.SELECT_GUIDE:
                panel.GetComponent<TutorialSelectGuideEvent>().OpenTutorialSelectGuide(eventSequence);
                break;
            case EventSequenceTableManager.EventMethod.GAIN:
                {
                    List<RewardKeyPair> gainList;
                    TutorialAddIn.Instance.TutorialGain(eventSequence, out gainList);
                    if (gainList.Count.Equals(0))
                    {
                        ClearEventSequence();
                        return;
                    }

                    TutorialGainEvent gain = panel.GetComponent<TutorialGainEvent>();
                    gain.StartCoroutine(gain.OpenFrame(eventSequence, gainList));
                }
                break;
            case EventSequenceTableManager.EventMethod.DELAY:
            case EventSequenceTableManager.EventMethod.IF:
                panel.GetComponent<TutorialDelayEvent>().DelayInit(eventSequence, eventSequence.method.Equals(EventSequenceTableManager.EventMethod.IF));
                break;
            case EventSequenceTableManager.EventMethod.TITLE:
                panel.GetComponent<TutorialTitleEvent>().OpenTitleFrame(eventSequence);
                break;
            case EventSequenceTableManager.EventMethod.MESSAGE:
                panel.GetComponent<TutorialMessageEvent>().OpenFrame(eventSequence);
                break;
            case EventSequenceTableManager.EventMethod.SKIP:
                panel.GetComponent<TutorialConfirmEvent>().OpenFrame(eventSequence, currentTutorialTable);
                break;
            case EventSequenceTableManager.EventMethod.GUIDE:
                panel.GetComponent<TutorialGuideEvent>().OpenGuide();
                break;
            case EventSequenceTableManager.EventMethod.FADEOUT:
                panel.GetComponent<TutorialFadeOutEvent>().OpenFrame();
                break;
            case EventSequenceTableManager.EventMethod.FLASH:
                panel.GetComponent<TutorialFlashEvent>().OpenFrame();
                break;
            case EventSequenceTableManager.EventMethod.CLEAR:
                // fValue names the step to go to (the end of the tutorial, for a skip); 0 is the next.
                clearStep = eventSequence.value > 0.0f ? (int)eventSequence.value : tutorialStep + 1;
                panel.GetComponent<TutorialClearEvent>().SendClear(eventSequence, currentTutorialTable, clearStep);
                break;
        }
    }

    /// <summary>
    /// Closes the running row's panel without running the next.
    /// </summary>
    private void ClosePanel()
    {
        LowerSelectTarget();
        selectEventSequence = null;
        currentEventSequence = null;

        if (currentOpenTutorialPanel != null)
        {
            currentOpenTutorialPanel.SendMessage("ClosePanel", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Calls open with this scene's panel of that name, instantiating it under the scene's popups.
    /// </summary>
    private void LoadPanel(string panelName, System.Action<GameObject> open)
    {
        GameObject panel;
        if (panelGroup.TryGetValue(panelName, out panel) && panel != null)
        {
            open(panel);
            return;
        }

        isPanelLoading = true;
        Magi.LoadAssetbundle.LoadPrefabComplateCB cb = LoadPanelCompleteCB;
        PrefabManager.Instance.LoadPrefab(string.Empty, string.Format(PanelPath, panelName), System.Guid.Empty, cb, panelName, open);
    }

    private void LoadPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        bool isLobby = ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby);
        GameObject parent = isLobby ? LobbySceneScriptManager.Instance.m_UIPopupAc : DungeonSceneScriptManager.Instance.m_UIPopupAc;
        GameObject panel = NGUITools.AddChild(parent, o);
        panelGroup[(string)param[0]] = panel;
        isPanelLoading = false;
        ((System.Action<GameObject>)param[1])(panel);
    }

    private void RaiseSelectTarget()
    {
        bool isLobby = ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby);
        GameObject root = isLobby ? LobbySceneScriptManager.Instance.m_Root : DungeonSceneScriptManager.Instance.m_Root;
        foreach (Transform target in root.GetComponentsInChildren<Transform>())
        {
            if (target.name.Equals(selectTargetName) && target.GetComponent<UIPanel>() == null)
            {
                UIPanel panel = target.gameObject.AddComponent<UIPanel>();
                panel.depth = selectTargetDepth;
                selectTargetPanelList.Add(panel);
            }
        }
    }

    private void LowerSelectTarget()
    {
        for (int i = 0; i < selectTargetPanelList.Count; ++i)
        {
            if (selectTargetPanelList[i] != null)
            {
                Destroy(selectTargetPanelList[i]);
            }
        }

        selectTargetPanelList.Clear();
    }
}
