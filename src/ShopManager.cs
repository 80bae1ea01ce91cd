using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the shop products per category, the times of the next free character and gear draws,
/// and the player's purchase state (first cash purchase, running fixed-term product).
/// </summary>
public class ShopManager
{
    public class ShopPurchaseInfo
    {
        /// <summary>
        /// True once the first cash purchase, with its first-buy bonus, has been made.
        /// </summary>
        public bool isFirstPurchase = false;
        public bool isPeriodPurchase = false;
        /// <summary>
        /// nID of the running fixed-term product.
        /// </summary>
        public int periodID = 0;
    }

    private static ShopManager instance_ = null;
    public static ShopManager Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new ShopManager();
            }
            return instance_;
        }
    }

    private Dictionary<ShopCategory, List<ShopInfo>> shopListTable = new Dictionary<ShopCategory, List<ShopInfo>>();

    private ShopPurchaseInfo purchaseInfo = new ShopPurchaseInfo();
    private DateTime periodEndTime = DateTime.MinValue;

    // The free draw is available from these times on.
    private DateTime freeCharacterTime = DateTime.MinValue;
    private DateTime freeGearTime = DateTime.MinValue;

    public ShopPurchaseInfo GetShopPurchaseInfo
    {
        get
        {
            return purchaseInfo;
        }
    }

    public DateTime GetFreeCharacterTime
    {
        get
        {
            return freeCharacterTime;
        }
    }

    public DateTime GetFreeGearTime
    {
        get
        {
            return freeGearTime;
        }
    }

    public bool CheckFreeGetCharacterTime
    {
        get
        {
            return DateTime.Now >= freeCharacterTime;
        }
    }

    public bool CheckFreeGetGearTime
    {
        get
        {
            return DateTime.Now >= freeGearTime;
        }
    }

    public TimeSpan GetFreeCharacterRemainTime
    {
        get
        {
            return freeCharacterTime - DateTime.Now;
        }
    }

    public TimeSpan GetFreeGearRemainTime
    {
        get
        {
            return freeGearTime - DateTime.Now;
        }
    }

    public void SetDateTime(DateTime characterTime, DateTime gearTime)
    {
        freeCharacterTime = characterTime;
        freeGearTime = gearTime;
    }

    /// <summary>
    /// The single character draw and the single gear draw are the products that turn free when
    /// their free time comes.
    /// </summary>
    public bool CheckFreeInfo(ShopInfo info)
    {
        bool isDraw = info.category.Equals(ShopCategory.Type_Character) || info.category.Equals(ShopCategory.Type_Item);
        return isDraw && info.nItemCount.Equals(1);
    }

    public bool GetShopList(ShopCategory category, ref List<ShopInfo> shopList)
    {
        shopList.Clear();

        List<ShopInfo> list = null;
        if (shopListTable.TryGetValue(category, out list))
        {
            shopList.AddRange(list);
        }

        return shopList.Count > 0;
    }

    public void SetPeriodInfo(ShopInfo info)
    {
        purchaseInfo.isPeriodPurchase = true;
        purchaseInfo.periodID = info.nID;
        periodEndTime = DateTime.Now.AddDays(info.nSubscriptionDay);
    }

    public void SetFirstPurchase()
    {
        purchaseInfo.isFirstPurchase = true;
    }

    /// <summary>
    /// Days left of the running fixed-term product; a started day counts as a whole one.
    /// </summary>
    public int CheckPeriodRemainDate()
    {
        TimeSpan remainTime = periodEndTime - DateTime.Now;
        return Mathf.Max(0, Mathf.CeilToInt((float)remainTime.TotalDays));
    }

    /// <summary>
    /// Whether the result screen may offer the same draw again: the price can be paid (or the draw
    /// is free now) and the inventory has room for it, bonus included.
    /// </summary>
    public bool CheckMoreBuyPossible(ShopInfo info)
    {
        bool isFreeTime = false;
        switch (info.category)
        {
            case ShopCategory.Type_Character:
                isFreeTime = CheckFreeGetCharacterTime;
                break;
            case ShopCategory.Type_Item:
                isFreeTime = CheckFreeGetGearTime;
                break;
            default:
                return false;
        }

        // Store payments go through the SDK, never through this button.
        if (info.nPriceType.Equals(1000))
        {
            return false;
        }

        int price = Application.platform.Equals(RuntimePlatform.IPhonePlayer) ? (int)info.fPrice_ios : (int)info.fPrice_Android;
        if (!(CheckFreeInfo(info) && isFreeTime) && !GoodsManager.Instance.CheckGoodsValue((ItemType)info.nPriceType, price))
        {
            return false;
        }

        int totalCount = info.nItemCount + info.nBonusCount;
        if (info.category.Equals(ShopCategory.Type_Character))
        {
            return ClientDataManager.Instance.OwnPlayerMax >= ClientDataManager.Instance.GetAllMonster_List_Count() + totalCount;
        }

        return ClientDataManager.Instance.OwnGearMax >= ClientDataManager.Instance.GetGear_List_Count() + totalCount;
    }

    /// <summary>
    /// Buys the product again, as the buy popup does once its checks have passed.
    /// </summary>
    public void SendShopBuy(ShopInfo info)
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            return;
        }

        switch (info.category)
        {
            case ShopCategory.Type_Character:
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopBuyCharacterItem(info, CheckFreeInfo(info) ? CheckFreeGetCharacterTime : false);
                break;
            case ShopCategory.Type_Item:
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopBuyCharacterItem(info, CheckFreeInfo(info) ? CheckFreeGetGearTime : false);
                break;
            default:
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopBuyItem(info.nID);
                break;
        }
    }
}
