/*
 * Serializable holder for one book list tab: a toggle, its title label and a badge that SetNewObj
 * shows or hides when it is assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class UIBookListToggle {
    public UIToggle       toggle;
    public UILabel        titleLb;
    public GameObject     newObj;

    public void SetNewObj(bool isSwitch) {
        if (newObj != null) {
            newObj.SetActive(isSwitch);
        }
    }

    ~UIBookListToggle() {
        toggle = null;
        titleLb = null;
        newObj = null;
    }
}
