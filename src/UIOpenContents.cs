/*
 * Shows one content entry: SetContents puts the given sprite on the icon and the looked-up string
 * on the title.
 */
using UnityEngine;

public class UIOpenContents : MonoBehaviour
{
    public UISprite contentsSp;
    public UILabel titleLb;
    
    public void SetContents(string iconName, int stringID) {
        contentsSp.spriteName = iconName;
        titleLb.text = MagiStringUtil.GetString(stringID);
    }

    void OnDestroy()
    {
        contentsSp = null;
        titleLb = null;
    }
}
