/*
 * Plays a sequence of full-screen flashes, each a background sprite with a localized text, timed
 * by per-entry values set in the inspector. OpenFrame resets the index and starts TweenStart.
 * TweenStart handles one entry, then starts itself again for the next, so entries play strictly in
 * order. After the last entry both tweens reverse and the tutorial event sequence is cleared.
 * ClosePanel destroys the object, first waiting while tutorial progress is on until another active
 * panel is current.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One flash entry, with times in seconds of real time. nextTweenWaitTime is waited before the
/// entry starts, and again after the last entry before the sequence is cleared. textTweenStartTime
/// is waited before the text appears, and tweenWaitTime while the entry stays shown.
/// </summary>
[System.Serializable]
public class UITutorialFlash
{
    public string spriteName;

    public int stringID;

    public float textTweenStartTime;

    public float tweenWaitTime;

    public float nextTweenWaitTime;
}

public class TutorialFlashEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public UISprite bgSp;
    private TweenAlpha tweenBgSp;

    public UILabel textLb;
    private TweenAlpha tweenTextSp;

    public UITutorialFlash[] flashGroup;

    public GameObject skipBtn;
    public UILabel skipBtnLb;

    // ======================================= 내부 변수 ======================================= 

    private int flashCount;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        tweenBgSp = bgSp.GetComponent<TweenAlpha>();
        tweenTextSp = textLb.GetComponent<TweenAlpha>();
        textLb.text = string.Empty;

        bgSp.gameObject.SetActive(false);

        if (skipBtnLb != null)
        {
            skipBtnLb.text = MagiStringUtil.GetString(6000003); // 스킵
        }
    }

    public void OpenFrame()
    {
        flashCount = 0;

        skipBtn.SetActive(TutorialManager.Instance.CheckSkipExist());

        StartCoroutine("TweenStart", flashCount);
    }

    IEnumerator TweenStart(int count)
    {
        // Each wait is a real-time deadline, so a time of zero passes without yielding a frame.
        float nextTweenWaitTime = flashGroup[count].nextTweenWaitTime + Time.realtimeSinceStartup;
        while (nextTweenWaitTime > Time.realtimeSinceStartup)
        {
            yield return null;
        }

        textLb.text = string.Empty;
        if (!bgSp.gameObject.activeSelf)
        {
            bgSp.gameObject.SetActive(true);
        }

        // The first entry always fades the background in. A later entry that keeps the sprite
        // already shown skips that fade.
        bool isEquals = count.Equals(0) ? false : bgSp.spriteName.Equals(flashGroup[count].spriteName);
        bgSp.spriteName = flashGroup[count].spriteName;

        if (!isEquals)
        {
            tweenBgSp.PlayForward();
        }

        float textTweenStartTime = flashGroup[count].textTweenStartTime + Time.realtimeSinceStartup;
        while (textTweenStartTime > Time.realtimeSinceStartup)
        {
            yield return null;
        }

        textLb.text = MagiStringUtil.GetString(flashGroup[count].stringID);
        tweenTextSp.PlayForward();

        float tweenWaitTime = flashGroup[count].tweenWaitTime + Time.realtimeSinceStartup;
        while (tweenWaitTime > Time.realtimeSinceStartup)
        {
            yield return null;
        }

        flashCount++;

        // When the last entry is done, for example flashCount reaching 3 out of 3 entries, both
        // tweens reverse and the last entry's nextTweenWaitTime is waited before the sequence is
        // cleared.
        if (flashGroup.Length.Equals(flashCount))
        {
            tweenBgSp.PlayReverse();
            tweenTextSp.PlayReverse();

            float closeTweenWaitTime = flashGroup[count].nextTweenWaitTime + Time.realtimeSinceStartup;
            while (closeTweenWaitTime > Time.realtimeSinceStartup)
            {
                yield return null;
            }

            TutorialManager.Instance.ClearEventSequence();
        }
        else
        {
            // The background fades out only when the next entry uses a different sprite. The text
            // always fades out.
            bool isNextEquals = bgSp.spriteName.Equals(flashGroup[flashCount].spriteName);

            if (!isNextEquals)
            {
                tweenBgSp.PlayReverse();
            }
            tweenTextSp.PlayReverse();

            // A new coroutine is started by name with the next index, and this one then ends.
            StartCoroutine("TweenStart", flashCount);
        }
    }

    private void ClosePanel()
    {
        StartCoroutine("DestroyObject");
    }

    private IEnumerator DestroyObject()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            // Current 스택이 다시 쌓인 상태를 체크한다.
            while (TutorialManager.Instance.CurrentOpenTutorialPanel.Equals(gameObject))
            {
                yield return null;
            }

            // Delay 갯수만큼 러프문을 실행하지 않는 경우가 발생할 수 있으니....
            while (!TutorialManager.Instance.CurrentOpenTutorialPanel.activeInHierarchy)
            {
                yield return null;
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// 튜터리얼 스킵 이벤트
    /// </summary>
    public void OnSkip()
    {
        TutorialManager.Instance.SkipEventSequence();
    }

    void OnDestroy()
    {
        bgSp = null;
        tweenBgSp = null;
        textLb = null;
        tweenTextSp = null;
        flashGroup = null;
        skipBtn = null;
        skipBtnLb = null;
    }
}
