/*
 * Popup where the player types a chat channel number. Awake fills the labels and marks the popup
 * loaded, OpenFrame shows it and plays the scale tween once loaded, and OnOk passes a valid
 * channel to ChatManager and closes.
 */
using UnityEngine;
using System.Collections;
using Magi;

public class UIChatChangeChannelFrame : MonoBehaviour
{
    public GameObject tweenUIGroup;
    private TweenScale tweenScale;

    public UILabel titleText;
    public UILabel helpText;

    public UILabel okBtnLb;
    public UILabel cancelBtnLb;

    public UIInput uiInput;

    /// <summary>
    /// Set at the end of Awake. InitFrame waits on it so the tween is not played before tweenScale
    /// has been fetched.
    /// </summary>
    private bool isLoadComplete;

    //------------------------------------------------------------------------------
    void Awake()
    {
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        titleText.text = MagiStringUtil.GetString(10005030);
        helpText.text = MagiStringUtil.GetString(10005021);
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
    /// <summary>
    /// Panel Load 후
    /// </summary>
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
    public void CloseFrame()
    {
        // Clears the typed text and rewinds the tween so the next open starts empty and animates
        // from the start.
        uiInput.value = string.Empty;
        tweenScale.ResetToBeginning();
        this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    public void OnOk()
    {
        int channel = 0;
        if(int.TryParse(uiInput.value, out channel))
        {
            // Accepts channels 1 to 100 inclusive. For example, "100" changes channel and closes
            // the popup, while "0" or "101" shows the lobby warning box and keeps it open. Text
            // that does not parse as an int does nothing.
            if (channel > 0 && channel <= 100)
            {
                ChatManager.Instance.ChangeChannel(channel);
                CloseFrame();
            }
            else
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(10005022));
            }
        }
    }
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
        tweenUIGroup = null;
        tweenScale = null;
        titleText = null;
        helpText  = null;
        okBtnLb  = null;
        cancelBtnLb  = null;
        uiInput  = null;
    }
}
