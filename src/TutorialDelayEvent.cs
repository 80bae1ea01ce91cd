using UnityEngine;

/// <summary>
/// Waits on Time.realtimeSinceStartup, so the delay runs even when Time.timeScale is 0.
/// </summary>
public class TutorialDelayEvent : MonoBehaviour
{
    private float delayValue;
    private bool isStart;

    // RETRY : 서버를 통해 튜터리얼을 진행하지 않는 경우 이벤트 진행의 타입을 체크
    // IF : 서버를 통해 튜터리얼을 진행할 경우 panel 상태를 체크한다.
    private bool isMethodIF;

    /// <summary>
    /// 현재 인덱스의 이벤트 시퀀스에서 진행 중인 이벤트에 딜레이를 적용한다.
    /// </summary>
    /// <param name="eventSequence"></param>
    public void DelayInit(EventSequenceTableManager.EventSequence eventSequence, bool isNextMethodIF)
    {
        // Turns the seconds into an absolute deadline. For example, a value of 1.5 at time 100.0
        // gives 101.5.
        delayValue = eventSequence.value + Time.realtimeSinceStartup;
        isMethodIF = isNextMethodIF;

        isStart = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 기존의 이벤트 시퀀스 인덱스는 유지하고, 진행중인 이벤트에 딜레이를 적용한다.
    /// </summary>
    /// <param name="value"></param>
    public void DelayInit(float value, bool isNextMethodIF)
    {
        delayValue = value + Time.realtimeSinceStartup;
        isMethodIF = isNextMethodIF;

        isStart = true;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (isStart)
        {
            EventSequenceTableManager.EventSequence currEventSeq = TutorialManager.Instance.GetCurrentEventSequence;
            // Checked every frame: does the sequence's situation match the panel currently on top?
            bool isEquals = currEventSeq.situation.Equals(ClientDataManager.Instance.CurrentTopPanel);

            if (Time.realtimeSinceStartup >= delayValue)
            {
                if (isMethodIF)
                {
                    TutorialManager.Instance.CheckTutorial(isEquals);
                }
                else
                {
                    TutorialManager.Instance.ClearEventSequence();
                }

                // Cleared so each DelayInit reports exactly once.
                isStart = false;
                gameObject.SetActive(false);
            }
            else
            {
                // In IF mode a panel mismatch ends the wait early and reports false without
                // reaching the deadline.
                if (isMethodIF && !isEquals)
                {
                    TutorialManager.Instance.CheckTutorial(isEquals);

                    isStart = false;
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
