/*
 * Holds the serialized setup for one event dungeon mode button: its clickable object, its labels
 * with string IDs, and a lock flag. Init fills each label that is assigned from its string ID and
 * shows the lock overlay when the mode is locked.
 */
using UnityEngine;

[System.Serializable]
public class UIButtonEventDungeonMode {

    public GameObject item;
    public UILabel titleLabel;
    public int titleStringID;
    public UILabel subLabel;
    public int subTitleStringID;
    public GameObject lockGroup;
    public UILabel helpTextLb;
    public int helpTextStringID;
    /// <summary>
    /// The ready button reads this flag to refuse a locked mode.
    /// </summary>
    public bool isLock;

    public void Init() {
        if (titleLabel != null) {
            titleLabel.text = MagiStringUtil.GetString(titleStringID);
        }

        if (subLabel != null) {
            subLabel.text = MagiStringUtil.GetString(subTitleStringID);
        }

        if (helpTextLb != null) {
            helpTextLb.text = MagiStringUtil.GetString(helpTextStringID);
        }

        if (lockGroup != null) {
            lockGroup.SetActive(isLock);
        }
    }

    /// <summary>
    /// Drops the scene object references when the instance is finalized.
    /// </summary>
    ~UIButtonEventDungeonMode() {
        item = null;
        titleLabel = null;
        subLabel = null;
        helpTextLb = null;
        lockGroup = null;
    }
}
