/*
 * Holds the labels of an invite panel and shows or hides its GameObject; SetActive changes the
 * state only when it differs from isSwitch, and OnDestroy clears the label references.
 */
using UnityEngine;
using System;

public class FriendPanel_Invite : MonoBehaviour
{
    public UILabel titleLb;
    public UILabel textLb;
    public UILabel btnTitleLb;
    public UILabel inviteBtnLb;
    public UILabel shareBtnLb;
    public UILabel googleInviteBtnLb;

    /// <summary>
    /// アクトブ設定
    /// </summary>
    /// <param name="isSwitch"></param>
    public void SetActive(bool isSwitch)
    {
        if (gameObject.activeSelf.Equals(!isSwitch))
            gameObject.SetActive(isSwitch);
    }

    void OnDestroy()
    {
        titleLb = null;
        textLb = null;
        btnTitleLb = null;
        inviteBtnLb = null;
        shareBtnLb = null;
        googleInviteBtnLb = null;
    }
}
