/*
 * Fills a goods icon prefab with a sprite, an amount and an optional level text. The SetItem
 * overloads take either ready-made strings, or a goods type and value that GoodsManager turns into
 * a sprite name and text. Every label and sprite is null-checked, so a prefab may omit any of
 * them.
 */
using UnityEngine;

public class UIGoodsIcon : MonoBehaviour
{
	public UISprite iconSp;
	public UILabel levelLb;
	public UILabel valueLb;

    public void SetItem(string iconName, string valueText, bool isMakePixelPerfect = false)
    {
        if (iconSp != null)
        {
            iconSp.spriteName = iconName;
            if (isMakePixelPerfect)
            {
                // Resizes the sprite to its native size, so the icon's pixel size follows the new
                // sprite.
                iconSp.MakePixelPerfect();
            }
        }

        if (valueLb != null)
        {
            valueLb.text = valueText;
        }
    }

    public void SetItem(string iconName, string valueText, string tempText, bool isMakePixelPerfect = false)
    {
        if (iconSp != null)
        {
            iconSp.spriteName = iconName;
            if (isMakePixelPerfect)
            {
                iconSp.MakePixelPerfect();
            }
        }

        if (valueLb != null)
        {
            valueLb.text = valueText;
        }

        if (levelLb != null)
        {
            levelLb.text = tempText;
        }
    }

    public void SetItem(int type, int value, bool isMakePixelPerfect = false)
    {
        if (iconSp != null)
        {
            // The int type is cast to ItemType, so it must match that enum's values.
            iconSp.spriteName = GoodsManager.Instance.GetSpriteName((ItemType)type);
            if (isMakePixelPerfect)
            {
                iconSp.MakePixelPerfect();
            }
        }

        if (valueLb != null)
        {
            valueLb.text = GoodsManager.Instance.GetRewardGoodsValueText((ItemType)type, value);
        }
    }

    public void SetItem(GoodsManager.GoodsPair goodsPair)
    {
        if (iconSp != null)
        {
            iconSp.spriteName = GoodsManager.Instance.GetSpriteName(goodsPair.type);
        }

        if (levelLb != null)
        {
            levelLb.text = GoodsManager.Instance.GetGoodsLevel((int)goodsPair.type);
        }

        if (valueLb != null)
        {
            // The n0 format adds group separators and no decimals; for example, 1234567 becomes
            // 1,234,567 under an English culture.
            valueLb.text = string.Format("{0:n0}", goodsPair.value);
        }
    }

	public void SetLevel(string text)
	{
		if (levelLb != null)
		{
			levelLb.text = text;
		}
	}

	void OnDestroy()
	{
		iconSp = null;
		valueLb = null;
		levelLb = null;
	}
}
