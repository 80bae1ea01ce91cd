/*
 * Drives a tutorial confirmation popup, where only the SKIP method fills texts and shows the
 * OK/Cancel pair. Awake hides the popup. OpenFrame stores the table row and sequence, fills the
 * texts through SetFrame and plays the scale tween. OK clears the current event sequence, while
 * Cancel calls ClearTutorialProgress. Both buttons then close the popup, which in the dungeon also
 * restores time scale and input. OpenFrame must run before either button, since both switch on the
 * stored sequence.
 */
using UnityEngine;
using System;

public class TutorialConfirmEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public GameObject tweenUIGroup;
    private TweenScale tweenScale;

    public UISprite backGroundSp;
    public UISprite BoxBgSp;

    public UILabel titleLb;
    public UILabel textLb;
    public UILabel helpTextLb;

    public GameObject confirmGroup;
    public UILabel confirmBtnLb;

    public GameObject okCancelGroup;
    public UILabel okBtnLb;
    public UILabel cancelBtnLb;

    // ======================================= 내부 변수 ======================================= 

    private object[] paramArray;
    private TutorialTableManager.STable tutorialTable;
    private EventSequenceTableManager.EventSequence eventSequence;

    // =================================== Unity 메세지 =================================== 
    void Awake()
    {
        // The tween is fetched once here and used by OpenFrame and ClosePanel, so tweenUIGroup
        // must carry a TweenScale.
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        // SetActive 초기화
        confirmGroup.SetActive(false);
        okCancelGroup.SetActive(false);

        // 국어화
        if (confirmBtnLb != null)
        {
            // The label references are optional, so each one is localized only when it is
            // assigned.
            confirmBtnLb.text = MagiStringUtil.GetString(1000128); // 확인
        }

        if (okBtnLb != null)
        {
            okBtnLb.text = MagiStringUtil.GetString(1000128); // 확인
        }
        if (cancelBtnLb != null)
        {
            cancelBtnLb.text = MagiStringUtil.GetString(1000129); // 취소
        }

        // The popup starts hidden, and OpenFrame reactivates it.
        gameObject.SetActive(false);
    }

    public void OpenFrame(EventSequenceTableManager.EventSequence eSequence, TutorialTableManager.STable table)
    {
        gameObject.SetActive(true);

        tutorialTable = table;
        eventSequence = eSequence;

        SetFrame();

        tweenScale.PlayForward();
    }

    private void SetFrame()
    {
        // Both groups are reset first, so a method other than SKIP ends with neither button group
        // visible.
        confirmGroup.SetActive(false);
        okCancelGroup.SetActive(false);

        switch (eventSequence.method)
        {
            case EventSequenceTableManager.EventMethod.SKIP:
                {
                    // 튜터리얼 스킵 할까요?(6000005)
                    if (titleLb != null)
                    {
                        titleLb.text = MagiStringUtil.GetString(6000005);
                    }

                    // 튜터리얼 스킵 되돌릴 수 없습니다.(6000007)
                    if (helpTextLb != null)
                    {
                        helpTextLb.text = MagiStringUtil.GetString(6000007);
                    }

                    // %튜터리얼#에 있는 모든 안내를 스킵할 수 있습니다.
                    if (textLb != null)
                    {
                        // The localized chapter title is substituted for the #@Title@# token in
                        // the message.
                        textLb.text = MagiStringUtil.GetReplaceString(6000006, "#@Title@#", MagiStringUtil.GetString(tutorialTable.chapterTitleStringID));
                        if (BoxBgSp != null)
                        {
                            // The box is the label width plus 50, kept within 461 to 1280. A
                            // 300-wide label gives 461, and a 600-wide label gives 650.
                            BoxBgSp.width = Mathf.Clamp(textLb.width + 50, 461, 1280);
                        }
                    }

                    okCancelGroup.SetActive(true);
                }
                break;

            default:
                {

                }
                break;
        }
    }

    /// <summary>
    /// 버튼 이벤트 : 튜터리얼 이벤트 처리 프로세스
    /// </summary>
    public void OnOk()
    {
        // For SKIP, confirming clears the current event sequence. Any other method only closes the
        // popup.
        switch (eventSequence.method)
        {
            case EventSequenceTableManager.EventMethod.SKIP:
                {
                    TutorialManager.Instance.ClearEventSequence();
                }
                break;

            default:
                {

                }
                break;
        }

        ClosePanel();
    }

    /// <summary>
    /// 버튼 이벤트 : 튜터리얼 이벤트 처리 프로세스
    /// </summary>
    public void OnClose()
    {
        switch (eventSequence.method)
        {
            case EventSequenceTableManager.EventMethod.SKIP:
                {
                    // Cancelling a skip calls ClearTutorialProgress instead of advancing the
                    // sequence.
                    TutorialManager.Instance.ClearTutorialProgress();
                }
                break;

            default:
                {

                }
                break;
        }

        ClosePanel();
    }

    private void ClosePanel()
    {
        if (confirmGroup.activeSelf)
        {
            confirmGroup.SetActive(false);
        }

        if (okCancelGroup.activeSelf)
        {
            okCancelGroup.SetActive(false);
        }

        paramArray = null;

        // Time scale and input are restored only in dungeon mode. The lobby leaves them unchanged.
        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
        {
            // 시간 정지 푼다.
            Time.timeScale = 1.0f;
            // 터치 온 한다.
            GameManager.Instance.GamePause = false;
        }

        // Rewinding the tween lets the next OpenFrame play it from the start.
        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    // =================================== Unity 메세지 =================================== 

    void OnDestroy()
    {
        tweenUIGroup = null;
        tweenScale = null;

        backGroundSp = null;
        BoxBgSp = null;

        titleLb = null;
        textLb = null;
        helpTextLb = null;

        confirmGroup = null;
        confirmBtnLb = null;

        okCancelGroup = null;
        okBtnLb = null;
        cancelBtnLb = null;

        paramArray = null;
    }
}
