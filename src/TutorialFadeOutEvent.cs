/*
 * Plays a white fade, then advances the tutorial after a delay, and later destroys itself once
 * another tutorial panel is showing. OpenFrame waits for Awake and starts the alpha tween.
 * TweenComplete, wired to the tween's finish, turns delayValue from a length into a deadline, and
 * Update clears the event sequence when that deadline passes. ClosePanel sets a flag, and Update
 * then destroys the object when tutorial progress has ended or another active panel is current.
 */
using UnityEngine;
using System.Collections;

public class TutorialFadeOutEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public GameObject whiteOutObj;
    private TweenAlpha whiteTweenAlpha;

    // ======================================= 내부 변수 ======================================= 

    public float delayValue;

    /// <summary>
    /// OnUpdate에 Time.deltaTime 체크
    /// </summary>
    private bool isWait;

    private bool isLoadComplete;
    private bool isDestroy;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        whiteTweenAlpha = whiteOutObj.GetComponent<TweenAlpha>();

        whiteOutObj.SetActive(false);

        isLoadComplete = true;
    }

    void Update()
    {
        // Uses real time, so the wait does not depend on Time.timeScale.
        if (isWait && Time.realtimeSinceStartup >= delayValue)
        {
            isWait = false;
            TutorialManager.Instance.ClearEventSequence();
        }

        if (isDestroy)
        {
            if (!TutorialManager.Instance.CheckTutorialProgress)
            {
                isDestroy = false;
                Destroy(gameObject);
            }
            else
            {
                // While this object is still the current panel, or the current panel is inactive,
                // destruction is put off to a later frame.
                if (TutorialManager.Instance.CurrentOpenTutorialPanel.Equals(gameObject))
                {
                    return;
                }

                if (!TutorialManager.Instance.CurrentOpenTutorialPanel.activeInHierarchy)
                {
                    return;
                }

                isDestroy = false;
                Destroy(gameObject);
            }
        }
    }

    public void OpenFrame()
    {
        // 로드가 완료되었는지 체크
        StartCoroutine("InitComplete");
    }

    private void ClosePanel()
    {
        isDestroy = true;
    }

    IEnumerator InitComplete()
    {
        while (!isLoadComplete)
        {
            yield return null;
        }

        whiteOutObj.SetActive(true);
        whiteTweenAlpha.PlayForward();
    }

    /// <summary>
    /// 인스펙터에서 연결이 가능한 TweenAlpha 함수.
    /// </summary>
    public void TweenComplete()
    {
        // Fade Out 완료 대기.
        delayValue += Time.realtimeSinceStartup;
        // delayValue comes in as a length, and adding the current time makes it a deadline. For
        // example, 1.5 at time 20 gives 21.5.
        isWait = true;
    }

    void OnDestroy()
    {
        whiteOutObj = null;
        whiteTweenAlpha = null;
    }
}
