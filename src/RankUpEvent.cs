using UnityEngine;
using System.Collections;

/// <summary>
/// Rank-up popup of the dungeon result screens: the new rank level and the swords the rank-up
/// grants. Closing it leaves ClientDataManager.CheckRankUp set, so the lobby can still show its
/// rank-up reminder.
/// </summary>
public class RankUpEvent : MonoBehaviour
{
    public GameObject tweenUIGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel rankLb;
    public UILabel rewardLb;
    public UILabel okBtnLb;

    private bool isLoadComplete;

    //------------------------------------------------------------------------------
    void Awake()
    {
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        titleLb.text = MagiStringUtil.GetString(1000190);
        okBtnLb.text = MagiStringUtil.GetString(1000128);

        isLoadComplete = true;
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Open
    /// </summary>
    public void OpenRankUp()
    {
        this.gameObject.SetActive(true);

        rankLb.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", ClientDataManager.Instance.OwnRankLevel.ToString());
        rewardLb.text = MagiStringUtil.GetReplaceString(1000191, "#@Value@#", ClientDataManager.Instance.SowrdTicketLevelUpValue.ToString());

        StartCoroutine("InitFrame");
    }
    //------------------------------------------------------------------------------
    IEnumerator InitFrame()
    {
        while (!isLoadComplete) yield return null;

        tweenScale.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Close
    /// </summary>
    public void CloseRankUp()
    {
        tweenScale.ResetToBeginning();
        this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    public void OnOk()
    {
        CloseRankUp();

        // AdventureResultEvent.RewardComplete clears the tutorial step only when no rank-up
        // shows, so with a rank-up the step is cleared here.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
        tweenUIGroup = null;
        tweenScale = null;
        titleLb = null;
        rankLb = null;
        rewardLb = null;
        okBtnLb = null;
    }
}
