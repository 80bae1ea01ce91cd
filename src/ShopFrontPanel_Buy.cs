/*
 * Shows a confirmation popup for one shop entry, checks whether it can be bought, sends the
 * purchase, and then handles the server's reply. OpenPanel stores the ShopInfo, builds a preview
 * matching its category through SetItem, and plays a scale tween. OnOk checks tutorial state,
 * price and inventory space, then hands off to either a payment SDK or a lobby server request.
 * RespShopBuyCharacter and RespShopBuyGoods read currentShopInfo, so it must still hold the bought
 * entry when they run. The preview object shopToken is shared by SetItem and ClosePanel, and both
 * destroy it.
 */
using System;
using System.Collections.Generic;
using Magi;
using UnityEngine;

public class ShopFrontPanel_Buy : MonoBehaviour
{
    public GameObject tweenUIGroup;

    private TweenScale tweenScale;

    /// <summary>
    /// Indexed by the integer value of ShopCategory, so it needs a prefab at every index that a
    /// shown category can produce.
    /// </summary>
    public GameObject[] shopItemGroup;

    public UILabel buyItemTextLb;

    public UILabel cancelBtnLb;

    /// <summary>
    /// The preview instance currently under tweenUIGroup; SetItem replaces it on every call.
    /// </summary>
    private GameObject shopToken;

    /// <summary>
    /// Set by OpenPanel and read later by OnOk and both response handlers.
    /// </summary>
    private ShopInfo currentShopInfo = default(ShopInfo);

    private void Awake()
    {
        // OpenPanel calls Play on this without a null check, so tweenUIGroup must carry a
        // TweenScale.
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();
        cancelBtnLb.text = MagiStringUtil.GetString(1102210);
    }

    /// <summary>
    /// SetItem runs before the tween is shown, so the preview is already in place when the scale
    /// animation starts.
    /// </summary>
    public void OpenPanel(ShopInfo info)
    {
        gameObject.SetActive(true);
        currentShopInfo = info;
        SetItem();
        tweenScale.gameObject.SetActive(true);
        tweenScale.Play(true);
    }

    /// <summary>
    /// Does nothing once tweenScale is null, as it is after OnDestroy. Resetting the tween makes
    /// the next OpenPanel play from its starting scale.
    /// </summary>
    public void ClosePanel()
    {
        if (!(tweenScale == null))
        {
            if (shopToken != null)
            {
                UnityEngine.Object.Destroy(shopToken);
            }
            tweenScale.ResetToBeginning();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// While a tutorial is in progress, this clears the current event sequence step.
    /// </summary>
    public void TweenComplete()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }

    private void SetItem()
    {
        if (shopToken != null)
        {
            UnityEngine.Object.Destroy(shopToken);
        }
        // The category's underlying integer picks the prefab from shopItemGroup, and NGUITools
        // parents the new copy under tweenUIGroup.
        shopToken = NGUITools.AddChild(tweenUIGroup, shopItemGroup[(int)currentShopInfo.category]);
        ShopListItem shopListItem = shopToken.GetComponent<ShopListItem>();
        shopListItem.SetPopupItem(currentShopInfo);
        // Character and item entries fill the text from their description string, and other
        // categories use the name string. In both, the count is formatted with "n0", so 12000
        // becomes "12,000" under a culture that groups with commas.
        switch (currentShopInfo.category)
        {
            case ShopCategory.Type_Item:
            case ShopCategory.Type_Character:
                buyItemTextLb.text = MagiStringUtil.GetReplaceString(1102215, "#@Name@#", MagiStringUtil.GetReplaceString(currentShopInfo.nItemDescStringID, "#@Value@#", $"{currentShopInfo.nItemCount:n0}"));
                break;
            default:
                buyItemTextLb.text = MagiStringUtil.GetReplaceString(1102216, "#@Name@#", MagiStringUtil.GetReplaceString(currentShopInfo.nItemNameStringID, "#@Value@#", $"{currentShopInfo.nItemCount:n0}"));
                break;
        }
    }

    public void OnOk()
    {
        // The whole purchase flow is skipped while GetWWWSendPost is true.
        if (!LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            if (TutorialManager.Instance.CheckTutorialProgress)
            {
                bool groupFlag = true;
                // When the tutorial's select step matches, a fixed monster code goes straight to
                // RespBuyCharacter. This skips the price check, the inventory check and the server
                // request.
                if (TutorialManager.Instance.CheckSelectEventSequence(out groupFlag))
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                    List<int> monCodeList = new List<int>();
                    monCodeList.Add(310000214);
                    LobbySceneScriptManager.Instance.m_ShopEvent.RespBuyCharacter(monCodeList);
                    return;
                }
                TutorialManager.Instance.ClearSelectEventSequence();
            }
            // Uses the iOS price on iPhone players and the Android price everywhere else. The cast
            // truncates, so 4.99 becomes 4.
            int price = (!Application.platform.Equals(RuntimePlatform.IPhonePlayer)) ? (int)currentShopInfo.fPrice_Android : (int)currentShopInfo.fPrice_ios;
            switch (currentShopInfo.nPriceType)
            {
                // Price type 1000 closes the panel and hands the whole entry to the SDK's Pay
                // without any balance check.
                case 1000:
                    ClosePanel();
                    FenvirioSDKManager.Instance.Pay(currentShopInfo);
                    return;
                case 2:
                    // For the balance check, the price type is cast to ItemType and used as the
                    // currency to test against price.
                    if (!GoodsManager.Instance.CheckGoodsValue((ItemType)currentShopInfo.nPriceType, price))
                    {
                        ClosePanel();
                        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1102205));
                        return;
                    }
                    break;
                case 4:
                    // A free character or gear entry whose free timer allows it skips the balance
                    // check and keeps going to the purchase request.
                    if (currentShopInfo.category.Equals(ShopCategory.Type_Character) && ShopManager.Instance.CheckFreeInfo(currentShopInfo) && ShopManager.Instance.CheckFreeGetCharacterTime)
                    {
                        break;
                    }
                    if (currentShopInfo.category.Equals(ShopCategory.Type_Item) && ShopManager.Instance.CheckFreeInfo(currentShopInfo) && ShopManager.Instance.CheckFreeGetGearTime)
                    {
                        break;
                    }
                    if (!GoodsManager.Instance.CheckGoodsValue((ItemType)currentShopInfo.nPriceType, price))
                    {
                        ClosePanel();
                        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Cash_Lack, MagiStringUtil.GetString(1102204), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
                        return;
                    }
                    break;
                default:
                    if (!GoodsManager.Instance.CheckGoodsValue((ItemType)currentShopInfo.nPriceType, price))
                    {
                        ClosePanel();
                        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetReplaceString(1102208, "#@PriceType@#", GoodsManager.Instance.GetItemName((ItemType)currentShopInfo.nPriceType)));
                        return;
                    }
                    break;
            }
            // Bonus items count toward the capacity check. For example, with a max of 100, 98
            // owned and 3 + 0 bought, 100 < 101, so a confirm message appears instead of a
            // request.
            int totalCount = currentShopInfo.nItemCount + currentShopInfo.nBonusCount;
            switch (currentShopInfo.category)
            {
                case ShopCategory.Type_Character:
                    if (ClientDataManager.Instance.OwnPlayerMax < ClientDataManager.Instance.GetAllMonster_List_Count() + totalCount)
                    {
                        // The panel stays open in this branch because ClosePanel is not called.
                        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Character_Inv_Lack, MagiStringUtil.GetReplaceString(10003009, "#@value@#", totalCount.ToString()), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
                    }
                    else
                    {
                        // The free flag is true only when the entry has free info and the
                        // character free timer allows it.
                        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopBuyCharacterItem(currentShopInfo, ShopManager.Instance.CheckFreeInfo(currentShopInfo) ? ShopManager.Instance.CheckFreeGetCharacterTime : false);
                    }
                    break;
                case ShopCategory.Type_Item:
                    if (ClientDataManager.Instance.OwnGearMax < ClientDataManager.Instance.GetGear_List_Count() + totalCount)
                    {
                        LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gear_Inv_Lack, MagiStringUtil.GetReplaceString(10003011, "#@value@#", totalCount.ToString()), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
                    }
                    else
                    {
                        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopBuyCharacterItem(currentShopInfo, ShopManager.Instance.CheckFreeInfo(currentShopInfo) ? ShopManager.Instance.CheckFreeGetGearTime : false);
                    }
                    break;
                default:
                    // Categories other than character and item send only the entry's ID.
                    LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopBuyItem(currentShopInfo.nID);
                    break;
            }
        }
    }

    /// <summary>
    /// On the first call, the result panel prefab is loaded asynchronously and monCodeList travels
    /// as the callback's first param. Later calls reuse the cached ResultEvent.
    /// </summary>
    public void RespShopBuyCharacter(List<int> monCodeList)
    {
        if (LobbySceneScriptManager.Instance.m_ResultEvent == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB complateCB = LoadPanelCompleteCB;
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_result_panel/Panel_Result_UI".ToLower(), Guid.Empty, complateCB, monCodeList);
        }
        else
        {
            ClosePanel();
            LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame(monCodeList, true);
        }
    }

    public void RespShopBuyGoods()
    {
        switch (currentShopInfo.category)
        {
            case ShopCategory.Type_Term_Cash:
                // Timed cash entries record their period, flag new mail, and refresh both the shop
                // list and the main bar.
                ShopManager.Instance.SetPeriodInfo(currentShopInfo);
                LobbySceneScriptManager.Instance.m_ShopEvent.Refresh();
                ClientDataManager.Instance.MailNew = true;
                LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1102229));
                break;
            case ShopCategory.Type_Cash:
                {
                    List<RewardKeyPair> rewardKeyPairList = new List<RewardKeyPair>();
                    RewardKeyPair item = new RewardKeyPair();
                    item.type = "Goods";
                    item.code = currentShopInfo.nItemType;
                    // The count adds nBonusCount when isFirstPurchase is true and nFirstBonusCount
                    // otherwise. It is read before SetFirstPurchase runs below.
                    item.count = (currentShopInfo.nItemCount + ((ShopManager.Instance.GetShopPurchaseInfo.isFirstPurchase ? currentShopInfo.nBonusCount : currentShopInfo.nFirstBonusCount)));
                    rewardKeyPairList.Add(item);
                    LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(rewardKeyPairList, false);
                    ShopManager.Instance.SetFirstPurchase();
                    LobbySceneScriptManager.Instance.m_ShopEvent.Refresh();
                    break;
                }
            default:
                {
                    List<RewardKeyPair> rewardKeyPairList2 = new List<RewardKeyPair>();
                    RewardKeyPair item2 = new RewardKeyPair();
                    item2.type = "Goods";
                    item2.code = currentShopInfo.nItemType;
                    // Every other category grants the item count plus nBonusCount of goods
                    // nItemType.
                    item2.count = currentShopInfo.nItemCount + currentShopInfo.nBonusCount;
                    rewardKeyPairList2.Add(item2);
                    LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(rewardKeyPairList2, false);
                    break;
                }
        }
        // Runs after every branch, which also destroys the preview.
        ClosePanel();
    }

    private void LoadPanelCompleteCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        // The new panel goes under m_UIAc with its position and scale reset, and is cached in
        // m_ResultEvent so RespShopBuyCharacter opens it directly next time.
        GameObject panelObject = UnityEngine.Object.Instantiate(o) as GameObject;
        panelObject.transform.parent = LobbySceneScriptManager.Instance.m_UIAc.transform;
        panelObject.transform.localPosition = Vector3.zero;
        panelObject.transform.localScale = Vector3.one;
        LobbySceneScriptManager.Instance.m_ResultEvent = panelObject.GetComponent<ResultEvent>();
        // This is the monCodeList passed as the last argument to LoadPrefab in
        // RespShopBuyCharacter.
        List<int> monCodeList = (List<int>)param[0];
        ClosePanel();
        LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame(monCodeList, true);
    }

    private void OnDestroy()
    {
        // Once these are cleared, ClosePanel returns early because tweenScale is null.
        tweenUIGroup = null;
        tweenScale = null;
        shopItemGroup = null;
        buyItemTextLb = null;
        cancelBtnLb = null;
        shopToken = null;
    }
}
