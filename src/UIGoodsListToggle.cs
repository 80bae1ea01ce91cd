/*
 * Serializable pair of a toggle and its title label.
 */
using System;

[System.Serializable]
public class UIGoodsListToggle
{
    public UIToggle toggle;
    public UILabel titleLb;

    ~UIGoodsListToggle()
    {
        toggle = null;
        titleLb = null;
    }
}
