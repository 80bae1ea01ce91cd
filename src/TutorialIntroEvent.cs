/*
 * Shows the chapter intro title and advances the tutorial when the title fade finishes. OpenIntro
 * runs as a coroutine: it waits for Awake, puts the chapter number into the heading and the
 * sequence's string into the title, then fades the title in. TweenComplete, wired to that tween,
 * clears the event sequence.
 */
using UnityEngine;
using System.Collections;

public class TutorialIntroEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public UILabel tutorialTitleLb;
    public UILabel titleLb;
    private TweenAlpha titleTweenAlpha;

    // ======================================= 내부 변수 ======================================= 

    private bool isLoadComplete;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        titleTweenAlpha = titleLb.gameObject.GetComponent<TweenAlpha>();
        titleTweenAlpha.gameObject.SetActive(false);

        tutorialTitleLb.text = string.Empty;
        titleLb.text = string.Empty;

        isLoadComplete = true;
    }

    public IEnumerator OpenIntro(EventSequenceTableManager.EventSequence currentEventSequence)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        while (!isLoadComplete)
        {
            yield return null;
        }

        // The current chapter number replaces the #@Count@# token in the heading.
        tutorialTitleLb.text = MagiStringUtil.GetReplaceString(6000002, "#@Count@#", TutorialManager.Instance.GetCurrentTutorialChapter.ToString());
        titleLb.text = MagiStringUtil.GetString(currentEventSequence.stringID);

        titleTweenAlpha.gameObject.SetActive(true);
        titleTweenAlpha.PlayForward();
    }

    /// <summary>
    /// 인스펙터에서 연결이 가능한 TweenAlpha 함수.
    /// </summary>
    public void TweenComplete()
    {
        TutorialManager.Instance.ClearEventSequence();
    }

    /// <summary>
    /// Hides and rewinds the title tween, so the next OpenIntro fades in from the start.
    /// </summary>
    private void ClosePanel()
    {
        titleTweenAlpha.gameObject.SetActive(false);
        titleTweenAlpha.ResetToBeginning();

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        tutorialTitleLb = null;
        titleLb = null;
        titleTweenAlpha = null;
    }
}
