/*
 * Fills one friend row from a Game_Friend_Info: the icon sprite, the level as "Lv" plus the
 * account rank (rank 7 shows "Lv7"), and the name cut by MagiStringUtil.StringCutByte with a limit
 * of 8 and ".." appended. Each widget is skipped when unassigned.
 */
using UnityEngine;

public class InfinityFriendItem : MonoBehaviour
{
    public UISprite                         iconSp                  = null;
    public UILabel                          levelLb                 = null;
    public UILabel                          nameLb                  = null;

    string                                  attachString            = "..";

    public void SetFriendItem(ClientDataManager.Game_Friend_Info friendInfo)
    {
        if (iconSp != null)
            iconSp.spriteName = friendInfo.wszIconName;
        if(levelLb != null)
            levelLb.text = string.Format("Lv{0}", friendInfo.nAccountRank);
        if(nameLb != null)
            nameLb.text = MagiStringUtil.StringCutByte(friendInfo.wszName, 8, attachString);
    }

    void OnDestroy()
    {
        iconSp  = null;
        levelLb = null;
        nameLb  = null;
    }
}
