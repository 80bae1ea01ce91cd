using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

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
    /// The shop list reply: every category's products ("shop_list"; the tabs switch without asking
    /// again), the purchase state ("first_purchase", "period_id", "period_end") and the free draw
    /// times.
    /// </summary>
    public void SetShopHash(Hashtable hash)
    {
        shopListTable.Clear();
        if (hash.ContainsKey("shop_list") && hash["shop_list"] != null)
        {
            ArrayList products = (ArrayList)hash["shop_list"];
            for (int i = 0; i < products.Count; ++i)
            {
                Hashtable product = (Hashtable)products[i];

                ShopInfo info = new ShopInfo();
                info.nID = GetInt(product, "product_id");
                info.category = (ShopCategory)GetInt(product, "category");
                info.nItemType = GetInt(product, "item_type");
                info.nItemCount = GetInt(product, "item_count");
                info.nBonusCount = GetInt(product, "bonus_count");
                info.nFirstBonusCount = GetInt(product, "first_bonus_count");
                info.nPriceType = GetInt(product, "price_type");
                info.fPrice_ios = GetFloat(product, "price_ios");
                info.fPrice_Android = GetFloat(product, "price_android");
                info.szAndroidItemID = GetString(product, "android_item_id");
                info.szIconName = GetString(product, "icon_name");
                info.nItemNameStringID = GetInt(product, "name_string");
                info.nItemDescStringID = GetInt(product, "desc_string");
                info.nItemBonusStringID = GetInt(product, "bonus_string");
                info.nItemGradeStringID = GetInt(product, "grade_string");
                info.nSubscriptionDay = GetInt(product, "subscription_day");
                info.nSubscriptionCount = GetInt(product, "subscription_count");

                if (!shopListTable.ContainsKey(info.category))
                {
                    shopListTable.Add(info.category, new List<ShopInfo>());
                }
                shopListTable[info.category].Add(info);
            }
        }

        if (hash.ContainsKey("first_purchase"))
        {
            purchaseInfo.isFirstPurchase = GetInt(hash, "first_purchase").Equals(1);
        }

        if (hash.ContainsKey("period_id"))
        {
            purchaseInfo.periodID = GetInt(hash, "period_id");
            purchaseInfo.isPeriodPurchase = purchaseInfo.periodID > 0;
            DateTime.TryParse(GetString(hash, "period_end"), out periodEndTime);
        }

        SetFreeTimeHash(hash);
    }

    /// <summary>
    /// The free draw times, named as in the user info; a time left out keeps the one held.
    /// </summary>
    public void SetFreeTimeHash(Hashtable hash)
    {
        DateTime characterTime = freeCharacterTime;
        DateTime gearTime = freeGearTime;

        if (hash.ContainsKey("free_lottery_char_diff_time"))
        {
            DateTime.TryParse(GetString(hash, "free_lottery_char_diff_time"), out characterTime);
        }

        if (hash.ContainsKey("free_lottery_item_diff_time"))
        {
            DateTime.TryParse(GetString(hash, "free_lottery_item_diff_time"), out gearTime);
        }

        SetDateTime(characterTime, gearTime);
    }

    private static int GetInt(Hashtable hash, string key)
    {
        int value = 0;
        if (hash.ContainsKey(key) && hash[key] != null)
        {
            int.TryParse(hash[key].ToString(), out value);
        }
        return value;
    }

    // Prices come as JSON numbers or as text; either reads the same whatever the phone's culture.
    private static float GetFloat(Hashtable hash, string key)
    {
        float value = 0f;
        if (hash.ContainsKey(key) && hash[key] != null)
        {
            float.TryParse(Convert.ToString(hash[key], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
        return value;
    }

    private static string GetString(Hashtable hash, string key)
    {
        if (hash.ContainsKey(key) && hash[key] != null)
        {
            return hash[key].ToString();
        }
        return string.Empty;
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
        if (info.nPriceType.Equals((int)ItemType.Type_Cash))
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
