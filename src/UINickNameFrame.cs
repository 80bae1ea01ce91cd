/*
 * Runs the nickname prompt at sign-in. Awake fills the labels from the string table and marks the
 * frame ready, and OpenFrame shows it and plays the scale tween once ready. OK hands the typed
 * text to the login scene. Cancel closes the frame, signs out and reloads the start scene.
 * CloseFrame empties the input and puts back the default help text, so a reopened frame starts
 * clean.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Nickname input popup: OK registers the typed name through the login scene.
/// </summary>
public class UINickNameFrame : MonoBehaviour
{
    public GameObject tweenUIGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel helpTextLb;
    public UILabel okBtnLb;
    public UILabel cancelBtnLb;

    public UIInput nickNameInput;

    private bool isLoadComplete;

    //------------------------------------------------------------------------------
    void Awake()
    {
        // tweenUIGroup must carry a TweenScale; every open and close uses it without a null check.
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        // The labels come from the string table by fixed ids. CloseFrame restores the help text
        // with the same id 1000193, so the two ids must stay the same.
        titleLb.text = MagiStringUtil.GetString(1000192);
        helpTextLb.text = MagiStringUtil.GetString(1000193);
        okBtnLb.text = MagiStringUtil.GetString(1000128);
        cancelBtnLb.text = MagiStringUtil.GetString(1000129);

        isLoadComplete = true;
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Open
    /// </summary>
    public void OpenFrame()
    {
        this.gameObject.SetActive(true);
        StartCoroutine("InitFrame");
    }
    //------------------------------------------------------------------------------
    IEnumerator InitFrame()
    {
        while (!isLoadComplete) yield return null;

        // The tween's object is switched on before playing, so the scale-in shows even when it was
        // left inactive.
        tweenScale.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Close
    /// </summary>
    public void CloseFrame()
    {
        // Clearing the input and the help text here means a reopened frame shows no name or
        // message left from an earlier try.
        nickNameInput.value = string.Empty;
        helpTextLb.text = MagiStringUtil.GetString(1000193);
        // Rewinding before hiding lets the next OpenFrame play the scale-in from its start.
        tweenScale.ResetToBeginning();
        this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    public void OnOk()
    {
        // OK does not close the frame; it only sends the current input text, which may be empty.
        GameLoginScene.Instance.SendNickName(nickNameInput.value);
    }
    //------------------------------------------------------------------------------
    /// <summary>Back to the start, as the lobby's logout: the next sign-in asks for the nickname again.</summary>
    public void OnCancel()
    {
        // CloseFrame runs first so the input and help text are reset before the scene changes.
        CloseFrame();
        FenvirioSDKManager.Instance.Logout();
        // The reload coroutine runs on the login scene's object, because CloseFrame has just
        // deactivated this frame and an inactive object cannot run a coroutine.
        GameLoginScene.Instance.StartCoroutine(ClientManager.Instance.LoadStartScene());
    }
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
        tweenUIGroup = null;
        tweenScale = null;
        titleLb = null;
        helpTextLb = null;
        okBtnLb = null;
        cancelBtnLb = null;
        nickNameInput = null;
    }
}
