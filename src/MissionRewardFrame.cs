/*
 * Shows or hides a reward popup with single- and multi-reward groups and an OK button, using a
 * scale tween read in Awake. OpenPanel activates the frame and plays the tween; ClosePanel resets
 * it and hides the frame.
 */
using UnityEngine;

public class MissionRewardFrame : MonoBehaviour
{
    public GameObject tweenUIGroup;
    public UILabel titleLb;

    public GameObject singleRewardGroup;
    public UISprite singleValueSp;
    public UILabel singleValueLb;

    public GameObject multiRewardGroup;
    public UISprite[] multiValueSp;
    public UILabel[] multiValueLb;

    public UIEventListener okBtn;
    public UILabel okBtnLb;

    private TweenScale tweenScale;

    private void Awake()
    {
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();
    }

    public void OpenPanel()
    {
        gameObject.SetActive(true);

        tweenScale.gameObject.SetActive(true);
        tweenScale.Play(true);
    }

    public void ClosePanel()
    {
        // Returns without hiding if Awake has not yet set the tween.
        if (tweenScale == null)
        {
            return;
        }

        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        tweenUIGroup = null;
        titleLb = null;

        singleRewardGroup = null;
        singleValueSp = null;
        singleValueLb = null;

        multiRewardGroup = null;
        multiValueSp = null;
        multiValueLb = null;

        okBtn = null;
        okBtnLb = null;

        tweenScale = null;
    }
}
