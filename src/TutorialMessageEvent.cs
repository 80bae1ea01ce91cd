/*
 * Shows a tutorial message with an optional background and fades it in. When the fade completes,
 * it clears the event sequence and hides itself, rewinding the tween for the next message.
 */
using UnityEngine;

public class TutorialMessageEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public GameObject tweenGroup;
    private TweenAlpha tweenAlpha;

    public UILabel textLb;

    public UISprite bgSp;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        tweenAlpha = tweenGroup.GetComponent<TweenAlpha>();

        // Starts hidden, and OpenFrame shows it.
        gameObject.SetActive(false);
    }


    public void OpenFrame(EventSequenceTableManager.EventSequence eventSequence)
    {
        // 배경 출력 값이 없다면 끄고, 그렇지 않다면 키고 변경
        if (eventSequence.bgSpriteName.Equals(string.Empty))
        {
            bgSp.gameObject.SetActive(false);
        }
        else
        {
            bgSp.gameObject.SetActive(true);
            bgSp.spriteName = eventSequence.bgSpriteName;
        }

        textLb.text = MagiStringUtil.GetString(eventSequence.stringID);
        gameObject.SetActive(true);

        tweenAlpha.PlayForward();
    }

    /// <summary>
    /// 인스펙터에서 연결이 가능한 TweenAlpha 함수.
    /// </summary>
    public void TweenComplete()
    {
        // Triggered by the end of the fade, so the message stays up until the fade-in finishes.
        TutorialManager.Instance.ClearEventSequence();

        tweenAlpha.ResetToBeginning();
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        tweenGroup = null;
        tweenAlpha = null;
        textLb = null;
        bgSp = null;
    }
}
