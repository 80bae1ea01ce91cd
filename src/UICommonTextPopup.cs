/*
 * Shows a plain text popup whose labels the opener fills. OpenFrame activates the object and
 * starts a coroutine that waits for the ready flag set in Awake, then plays the scale tween
 * forward. CloseFrame rewinds the tween and hides the object, and the OK button only closes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Plain help popup: a title, a help text, optional extra text rows and one close button. The
/// opener fills the labels before OpenFrame.
/// </summary>
public class UICommonTextPopup : MonoBehaviour
{
    public GameObject tweenUIGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel helpTextLb;
    public UILabel okBtnLb;

    public UILabel[] textLbGroup;

    private bool isLoadComplete;

    //------------------------------------------------------------------------------
    void Awake()
    {
        // tweenUIGroup must carry a TweenScale, because OpenFrame and CloseFrame use it without a
        // null check.
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        isLoadComplete = true;
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Open
    /// </summary>
    public void OpenFrame()
    {
        this.gameObject.SetActive(true);
        // Started by name on this object, which has just been activated, since a coroutine cannot
        // start on an inactive object.
        StartCoroutine("InitFrame");
    }
    //------------------------------------------------------------------------------
    IEnumerator InitFrame()
    {
        while (!isLoadComplete) yield return null;

        // The tween's object is switched on before playing, so the scale-in shows even when the
        // group was left inactive.
        tweenScale.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Close
    /// </summary>
    public void CloseFrame()
    {
        // Rewinding before hiding makes the next OpenFrame play the scale-in from its start again.
        tweenScale.ResetToBeginning();
        this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    public void OnOk()
    {
        CloseFrame();
    }
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
        tweenUIGroup = null;
        tweenScale = null;
        titleLb = null;
        helpTextLb = null;
        okBtnLb = null;
        textLbGroup = null;
    }
}
