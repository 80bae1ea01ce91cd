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
    /// Runs the current row when its situation matches the screen on top.
    /// </summary>
    public void CheckTutorial()
    {
        throw new System.NotImplementedException("tutorial");
    }

    /// <summary>
    /// Runs the current row with a condition the caller worked out (an IF row's screen check, or
    /// the dungeon result).
    /// </summary>
    public void CheckTutorial(bool isCondition)
    {
        throw new System.NotImplementedException("tutorial");
    }

    /// <summary>
    /// Ends the running row and starts the next one.
    /// </summary>
    public void ClearEventSequence()
    {
        throw new System.NotImplementedException("tutorial");
    }

    /// <summary>
    /// Hides the tap guide while the tap stays pending (a popup opened by the tap finishes it).
    /// </summary>
    public void SelectEventSequenceDisable()
    {
        throw new System.NotImplementedException("tutorial");
    }

    /// <summary>
    /// Jumps to the running row's skip target.
    /// </summary>
    public void SkipEventSequence()
    {
        throw new System.NotImplementedException("tutorial");
    }

    /// <summary>
    /// Ends the tutorial's progress (the SKIP confirm's close button).
    /// </summary>
    public void ClearTutorialProgress()
    {
        throw new System.NotImplementedException("tutorial");
    }

    /// <summary>
    /// The message of the content-unlock reply.
    /// </summary>
    public void SetContentsClose(Hashtable result)
    {
        throw new System.NotImplementedException("tutorial");
    }

    /// <summary>
    /// The server has stored the step (or the unlock): the clear panel closes and the next step
    /// begins.
    /// </summary>
    public void RespClear()
    {
        throw new System.NotImplementedException("tutorial");
    }
}
