/*
 * Shows one character type as an icon and a localized name, and switches the block on only after
 * both widgets are set.
 */
using System;
using UnityEngine;

[Serializable]
public class UIAttributePair
{
    public GameObject obj;
    public UISprite typeSp;
    public UILabel textLb;

    public void Init(CharacterType type)
    {
        // If either widget is missing, the block is left untouched and not switched on. A type
        // other than the three listed keeps the previous icon and text but is still shown.
        if (typeSp == null || textLb == null)
            return;

        switch (type)
        {
            case CharacterType.POWER:
                typeSp.spriteName = "Type_Power_icon_big";
                textLb.text = MagiStringUtil.GetString(1006101);
                break;
            case CharacterType.SPEED:
                typeSp.spriteName = "Type_Speed_icon_big";
                textLb.text = MagiStringUtil.GetString(1006102);
                break;
            case CharacterType.MAGIC:
                typeSp.spriteName = "Type_Magic_icon_big";
                textLb.text = MagiStringUtil.GetString(1006103);
                break;
        }

        obj.SetActive(true);
    }

    public void SetActive(bool isSwitch)
    {
        obj.SetActive(isSwitch);
    }

    ~UIAttributePair()
    {
        obj = null;
        typeSp = null;
        textLb = null;
    }
}
