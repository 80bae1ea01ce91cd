/*
 * Holds one friend-screen toggle with its label and an optional marker object, which SetNewObj
 * shows or hides only when that object is assigned.
 */
using UnityEngine;

/// <summary>
/// フレンド画面 Toggle
/// </summary>
[System.Serializable]
public class UIFriendToggle
{
    public UIToggle toggle = null;
    public UILabel titleLb = null;
    public GameObject newObj = null;

    [HideInInspector]
    public bool isUpdate = false;

    /// New表示設定
    public void SetNewObj(bool isSwitch)
    {
        if (this.newObj != null)
        {
            this.newObj.SetActive(isSwitch);
        }
    }

    ~UIFriendToggle()
    {
        this.toggle = null;
        this.titleLb = null;
        this.newObj = null;
    }
}
