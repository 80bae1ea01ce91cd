using UnityEngine;

/// <summary>
/// One shop product as the shop list reply gives it.
/// </summary>
public class ShopInfo
{
    public int nID;
    public ShopCategory category;

    /// <summary>
    /// Goods type granted (an ItemType value) for goods products.
    /// </summary>
    public int nItemType;
    public int nItemCount;
    public int nBonusCount;
    public int nFirstBonusCount;

    /// <summary>
    /// An ItemType value of the goods paid, or 1000 for a store (in-app) payment.
    /// </summary>
    public int nPriceType;
    public float fPrice_ios;
    public float fPrice_Android;
    public string szAndroidItemID = string.Empty;

    public string szIconName = string.Empty;
    public int nItemNameStringID;
    public int nItemDescStringID;
    public int nItemBonusStringID;
    public int nItemGradeStringID;

    /// <summary>
    /// Fixed-term products: the term in days, and the count handed out over it.
    /// </summary>
    public int nSubscriptionDay;
    public int nSubscriptionCount;
}
