/*
 * Fills one shop entry's UI widgets from a ShopInfo, either as a list row (SetItem) or as a
 * purchase popup (SetPopupItem). Both entry points store the info and then dispatch on its
 * category to a per-category initializer, which writes only to widget references that are
 * assigned, because any of them may be left empty in the inspector. List initializers also attach
 * the lobby shop click handler to the buy button, while popup initializers set the button caption
 * instead. For character and item entries that have a free-edge group, SetFree or SetPopupFree
 * asks ShopManager whether a free claim applies. In list mode, a claim that is not yet available
 * subscribes SetTimer to PatchManager's onTimer, which redraws a countdown until free time arrives
 * and then hands control back to SetFree; OnDestroy removes that subscription.
 */
using System;
using UnityEngine;

/// <summary>
/// 상점 리스트 아이템
/// </summary>
public class ShopListItem : MonoBehaviour
{
    // 리스트 아이템 사용타입에 따라 UI 참조가 다르므로 전부 옵션처리
    public UILabel titleLb;             // 제목
    public UISprite itemIconSp;         // 아이템 아이콘
    public UILabel gradeLb;             // 아이템 등급
    public UILabel itemValueLb;         // 아이템 설명
    public UILabel itemBonusLb;         // 아이템 보너스 타이틀
    public GameObject freeEdgeGroup;    // 무료 테두리 그룹
    public UILabel freeTitleLb;         // 무료 타이틀
    public GameObject firstBuyGroup;    // 캐쉬 초회 그룹
    public UILabel firstBuyTextLb;      // 캐쉬 초회 텍스트
    public UILabel helpTextLb;          // 도움 텍스트
    public UILabel warningTextLb;       // 주의 텍스트
    public GameObject buyBtn;           // 아이템 구입버튼
    public UILabel buyBtnTitleLb;       // 구입 버튼 타이틀(팝업)
    public UISprite buyIconSp;          // 아이템 금액 아이콘
    public UILabel buyValueLb;          // 아이템 금액

    /// <summary>
    /// Indexed by the ColorIndex values, so it needs at least three entries: 0 is the free price
    /// colour, 1 the waiting-countdown colour and 2 the bonus label colour.
    /// </summary>
    public Color[] textColor;

    /// <summary>
    /// Starts as a default-constructed ShopInfo, so GetCurrentShopInfo returns an object rather
    /// than null even before SetItem or SetPopupItem has run.
    /// </summary>
    ShopInfo shopInfo = new ShopInfo();

    /// <summary>
    /// Only Type_Free (0), Type_Free_Wait (1) and Type_Bonus (2) are cast to array indices here;
    /// Type_None (-1) and Type_End (3) are never used to index textColor.
    /// </summary>
    enum ColorIndex
    {
        Type_None = -1,
        Type_Free,
        Type_Free_Wait,
        Type_Bonus,
        Type_End
    }

    /// <summary>
    /// Returns whatever ShopInfo was last passed to SetItem or SetPopupItem, not a copy made by
    /// this class.
    /// </summary>
    public ShopInfo GetCurrentShopInfo { get { return shopInfo; } }
    /// <summary>
    /// List-row setup. The info is stored before the switch because every Init method and the free
    /// and timer logic read the shopInfo field rather than a parameter.
    /// </summary>
    public void SetItem( ShopInfo info )
    {
        shopInfo = info;
        // A category with no case here still replaces shopInfo, but it leaves every widget showing
        // its previous content.
        switch ( shopInfo.category )
        {
        case ShopCategory.Type_Term_Cash:
            InitTerm();
            break;
        case ShopCategory.Type_Cash:
            InitCash();
            break;
        case ShopCategory.Type_Gold:
            InitGold();
            break;
        case ShopCategory.Type_Sword:
            InitSword();
            break;
        case ShopCategory.Type_Character:
            InitCharacter();
            break;
        case ShopCategory.Type_Item:
            InitItem();
            break;
        }
    }

    /// <summary>
    /// Popup setup. It mirrors SetItem, but the popup initializers never hook the buy button, and
    /// for free claims they use SetPopupFree, which starts no timer.
    /// </summary>
    public void SetPopupItem( ShopInfo info )
    {
        shopInfo = info;
        switch ( shopInfo.category )
        {
        case ShopCategory.Type_Term_Cash:
            InitPopupTerm();
            break;
        case ShopCategory.Type_Cash:
            InitPopupCash();
            break;
        case ShopCategory.Type_Gold:
            InitPopupGold();
            break;
        case ShopCategory.Type_Sword:
            InitPopupSword();
            break;
        case ShopCategory.Type_Character:
            InitPopupCharacter();
            break;
        case ShopCategory.Type_Item:
            InitPopupItem();
            break;
        }
    }

    /// <summary>
    /// Reached from InitCharacter and InitItem only when freeEdgeGroup is assigned. It also writes
    /// freeTitleLb without a null check, so that label must be assigned on any row that has a free
    /// edge.
    /// </summary>
    public void SetFree()
    {
        // When ShopManager reports no free claim for this entry, the edge is hidden and the normal
        // price set by the Init method stays in place.
        bool isFree = ShopManager.Instance.CheckFreeInfo( shopInfo );

        if ( !isFree )
        {
            freeEdgeGroup.SetActive( false );
            return;
        }

        freeTitleLb.text = MagiStringUtil.GetString( 1102201 );

        // Character entries follow the character free timer; every other category falls through to
        // the gear timer.
        bool isFreeTime = shopInfo.category.Equals( ShopCategory.Type_Character ) ? ShopManager.Instance.CheckFreeGetCharacterTime : ShopManager.Instance.CheckFreeGetGearTime;

        // In free time, the bonus and price labels are overwritten, so this must run after the
        // Init method has set the regular price; running it earlier would let the regular price
        // replace the free text.
        if ( isFreeTime )
        {
            freeEdgeGroup.SetActive( true );

            if ( itemBonusLb != null )
            {
                itemBonusLb.text = MagiStringUtil.GetString( 1102212 );
                itemBonusLb.color = textColor[ ( int )ColorIndex.Type_Bonus ];
            }

            if ( buyValueLb != null )
            {
                buyValueLb.text = MagiStringUtil.GetString( 1102201 );
                buyValueLb.color = textColor[ ( int )ColorIndex.Type_Free ];
            }
        }
        else
        {
            // While waiting, the edge stays hidden and the bonus label becomes a countdown in
            // place of any bonus text.
            freeEdgeGroup.SetActive( false );

            // Called once right away so the countdown appears immediately instead of after the
            // first onTimer tick.
            SetTimer();                 // 무료 타이머

            // From here on, every onTimer tick calls SetTimer. The subscription is removed either
            // by SetTimer once free time arrives or by OnDestroy.
            PatchManager.Instance.onTimer += SetTimer;
        }
    }

    /// <summary>
    /// Popup version of SetFree. It has no waiting branch, so while the claim is not yet usable the
    /// popup keeps its normal price and hides the edge.
    /// </summary>
    public void SetPopupFree()
    {
        bool isFree = ShopManager.Instance.CheckFreeInfo( shopInfo );

        if ( !isFree )
        {
            freeEdgeGroup.SetActive( false );
            return;
        }

        // Uses the same category split as SetFree: the character timer for character entries and
        // the gear timer for everything else.
        bool isFreeTime = shopInfo.category.Equals( ShopCategory.Type_Character ) ? ShopManager.Instance.CheckFreeGetCharacterTime : ShopManager.Instance.CheckFreeGetGearTime;

        if ( isFreeTime )
        {
            // Both the title and the price are set only in free time; outside it, freeTitleLb
            // keeps whatever text it had before.
            freeTitleLb.text = MagiStringUtil.GetString( 1102201 );

            if ( buyValueLb != null )
            {
                buyValueLb.text = MagiStringUtil.GetString( 1102201 );
                buyValueLb.color = textColor[ ( int )ColorIndex.Type_Free ];
            }
        }

        // Visibility follows isFreeTime directly, so a single call both shows and hides the edge.
        freeEdgeGroup.SetActive( isFreeTime );
    }

    // 시간권
    void InitTerm()
    {
        // Term entry for the list. The title comes from a fixed string ID, while the name, icon
        // and help text come from shopInfo.
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102001 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetString( shopInfo.nItemNameStringID );
        }

        if ( helpTextLb != null )
        {
            // Fills two placeholders, the subscription day count and the subscription count, into
            // the bonus template; for example, 30 and 1 become "30" and "1".
            helpTextLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value1@#", shopInfo.nSubscriptionDay.ToString(), "#@Value2@#", shopInfo.nSubscriptionCount.ToString() );
        }

        if ( warningTextLb != null )
        {
            // nItemCount is inserted with plain ToString, without the group separators used by the
            // "{0:n0}" formatting elsewhere.
            warningTextLb.text = MagiStringUtil.GetReplaceString( 1102234, "#@Value@#", shopInfo.nItemCount.ToString() );        // 캐시 추가 지급 안내
        }

        if ( buyValueLb != null )
        {
            // Three outcomes. If a period purchase is active and its periodID equals this entry's
            // nID, the label shows the remaining time from CheckPeriodRemainDate. If a different
            // period product is active, it shows fixed string 1102226. Otherwise it shows the
            // platform price: the iOS price on IPhonePlayer and the Android price on every other
            // platform, including the editor.
            buyValueLb.text = ShopManager.Instance.GetShopPurchaseInfo.isPeriodPurchase ?                       // 기간제 상품 구매여부
                                                    ShopManager.Instance.GetShopPurchaseInfo.periodID.Equals( shopInfo.nID ) ?  // 구입중인 상품과 같은지?
                                                        MagiStringUtil.GetReplaceString( 1102227, "#@Value@#", ShopManager.Instance.CheckPeriodRemainDate().ToString() ) : // 남은시간 표시
                                                        MagiStringUtil.GetString( 1102226 ) : // ios : android 표시
                                                    Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? MagiStringUtil.GetReplaceString( 1102104, "#@Value@#", shopInfo.fPrice_ios.ToString() ) :
                                                        MagiStringUtil.GetReplaceString( 1102103, "#@Value@#", shopInfo.fPrice_Android.ToString() );
        }

        if ( buyBtn != null )
        {
            // Uses +=, so each SetItem call on the same row adds one more subscription and the
            // shop handler then runs once per subscription. The same holds for every list Init
            // method.
            buyBtn.GetComponent<UIEventListener>().onClick += LobbySceneScriptManager.Instance.m_ShopEvent.OnShopItemBtn;
        }
    }

    // 캐쉬
    void InitCash()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102002 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            // "{0:n0}" adds culture group separators and drops decimals; for example, an
            // nItemCount of 12000 is shown as "12,000" in cultures that use a comma separator.
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemNameStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        // Read once and reused for both the first-buy group and the bonus label so that the two
        // stay consistent.
        bool isFirst = ShopManager.Instance.GetShopPurchaseInfo.isFirstPurchase;

        if ( firstBuyGroup != null )
        {
            // The group is visible exactly when isFirstPurchase is false, and its text is filled
            // only in that same case.
            firstBuyGroup.SetActive( !isFirst );

            if ( !isFirst && firstBuyTextLb != null )
            {
                firstBuyTextLb.text = MagiStringUtil.GetReplaceString( 1102219, "#@Value@#", string.Format( "{0:n0}", shopInfo.nFirstBonusCount ) );
            }
        }

        // A zero nBonusCount always gives an empty label. A nonzero bonus is also hidden when
        // isFirstPurchase is false, so it appears only when both conditions allow it; for example,
        // 500 with isFirstPurchase true gives the template with "500".
        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거. 초회구입이면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : !isFirst ? string.Empty: MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( buyValueLb != null )
        {
            // Cash prices use the float's own ToString inside a currency template, so decimals
            // such as 1.99 survive, unlike the integer display used for goods bought with in-game
            // currency.
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? MagiStringUtil.GetReplaceString( 1102104, "#@Value@#", shopInfo.fPrice_ios.ToString() ) :
                                                        MagiStringUtil.GetReplaceString( 1102103, "#@Value@#", shopInfo.fPrice_Android.ToString() );
        }

        if ( buyBtn != null )
        {
            buyBtn.GetComponent<UIEventListener>().onClick += LobbySceneScriptManager.Instance.m_ShopEvent.OnShopItemBtn;
        }
        
    }

    // 골드
    void InitGold()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102003 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemNameStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( buyIconSp != null )
        {
            // nPriceType is cast to ItemType so that GoodsManager can return the sprite of the
            // currency this entry is paid with.
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }

        if ( buyValueLb != null )
        {
            // The float price is cast to int before formatting, which truncates toward zero; for
            // example, 1500.9 becomes 1500 and is shown as "1,500".
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}", ( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }

        if ( buyBtn != null )
        {
            buyBtn.GetComponent<UIEventListener>().onClick += LobbySceneScriptManager.Instance.m_ShopEvent.OnShopItemBtn;
        }
    }

    // 대검
    void InitSword()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102004 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemNameStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( buyIconSp != null )
        {
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }

        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}",( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }

        if ( buyBtn != null )
        {
            buyBtn.GetComponent<UIEventListener>().onClick += LobbySceneScriptManager.Instance.m_ShopEvent.OnShopItemBtn;
        }
    }

    // 캐릭터
    void InitCharacter()
    {
        if ( titleLb != null )
        {
            // Character and item entries take their title from the item's own name string and use
            // the description string for the value label, unlike the fixed category titles used
            // for term, cash, gold and sword entries.
            titleLb.text = MagiStringUtil.GetString( shopInfo.nItemNameStringID );
        }

        if ( itemIconSp != null )
        {
            // Unlike the term, cash, gold and sword entries, no MakePixelPerfect call is made
            // here, so the sprite keeps its existing size.
            itemIconSp.spriteName = shopInfo.szIconName;
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemDescStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( gradeLb != null )
        {
            gradeLb.text = MagiStringUtil.GetString( shopInfo.nItemGradeStringID );
        }

        if ( buyIconSp != null )
        {
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }

        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}", ( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }

        if ( freeEdgeGroup != null )
        {
            // Placed after the price is set, because SetFree may replace the price and bonus text
            // with free text or with a countdown.
            SetFree();
        }

        if ( buyBtn != null )
        {
            buyBtn.GetComponent<UIEventListener>().onClick += LobbySceneScriptManager.Instance.m_ShopEvent.OnShopItemBtn;
        }
    }

    // 아이템
    void InitItem()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( shopInfo.nItemNameStringID );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemDescStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( gradeLb != null )
        {
            gradeLb.text = MagiStringUtil.GetString( shopInfo.nItemGradeStringID );
        }

        if ( buyIconSp != null )
        {
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }

        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}", ( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }

        if ( freeEdgeGroup != null )
        {
            SetFree();
        }

        if ( buyBtn != null )
        {
            buyBtn.GetComponent<UIEventListener>().onClick += LobbySceneScriptManager.Instance.m_ShopEvent.OnShopItemBtn;
        }
    }

    // 시간권
    void InitPopupTerm()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102001 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetString( shopInfo.nItemNameStringID );
        }

        if ( itemBonusLb != null )
        {
            // In the popup, the subscription day and count template goes to the bonus label rather
            // than to the help label used by the list row.
            itemBonusLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value1@#", shopInfo.nSubscriptionDay.ToString(), "#@Value2@#", shopInfo.nSubscriptionCount.ToString() );
        }

        if ( helpTextLb != null )
        {
            helpTextLb.text = MagiStringUtil.GetString( 1102224 );      // 구입시 특권 프로필, 일일 임무 및 특권 혜택이 제공됩니다.
        }

        if ( warningTextLb != null )
        {
            warningTextLb.text = MagiStringUtil.GetString( 1102230);    // 중복 구입은 불가능합니다.
        }

        if ( buyValueLb != null )
        {
            // Unlike the list row, the popup shows the platform price without checking for an
            // active period purchase.
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? MagiStringUtil.GetReplaceString( 1102104, "#@Value@#", shopInfo.fPrice_ios.ToString() ) :
                                                        MagiStringUtil.GetReplaceString( 1102103, "#@Value@#", shopInfo.fPrice_Android.ToString() );
        }

    }

    // 캐쉬
    void InitPopupCash()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102002 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemNameStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        // The same first-purchase flag decides both the first-buy group and the bonus label, as in
        // InitCash.
        bool isFirst = ShopManager.Instance.GetShopPurchaseInfo.isFirstPurchase;

        if ( firstBuyGroup != null )
        {
            firstBuyGroup.SetActive( !isFirst );

            if ( !isFirst )
            {
                if ( firstBuyTextLb != null )
                {
                    firstBuyTextLb.text = MagiStringUtil.GetReplaceString( 1102219, "#@Value@#", string.Format( "{0:n0}", shopInfo.nFirstBonusCount ) );
                }

                // Help text is written only when the first-buy group exists and is shown, so a
                // popup without that group keeps its previous help text.
                if ( helpTextLb != null )
                {
                    helpTextLb.text = MagiStringUtil.GetString( 1102220 );
                }
            }
        }

        if ( warningTextLb != null )
        {
            warningTextLb.text = MagiStringUtil.GetString( 1102230 );    // 중복 구입은 불가능합니다.
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거. 초회구입이면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : !isFirst ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? MagiStringUtil.GetReplaceString( 1102104, "#@Value@#", shopInfo.fPrice_ios.ToString() ) :
                                                        MagiStringUtil.GetReplaceString( 1102103, "#@Value@#", shopInfo.fPrice_Android.ToString() );
        }
    }

    // 골드
    void InitPopupGold()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102003 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemNameStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        // Gold and sword popups use string 1102202 as the button caption, while character and item
        // popups use 1102211.
        if ( buyBtnTitleLb != null )
        {
            buyBtnTitleLb.text = MagiStringUtil.GetString( 1102202 );   // 구매
        }

        if ( buyIconSp != null )
        {
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }

        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}", ( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }
    }

    // 대검
    void InitPopupSword()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( 1102004 );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
            itemIconSp.MakePixelPerfect();
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemNameStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( buyBtnTitleLb != null )
        {
            buyBtnTitleLb.text = MagiStringUtil.GetString( 1102202 );   // 구매
        }

        if ( buyIconSp != null )
        {
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }

        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}", ( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }
    }

    // 캐릭터
    void InitPopupCharacter()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( shopInfo.nItemNameStringID );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemDescStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }
        
        if ( gradeLb != null )
        {
            gradeLb.text = MagiStringUtil.GetString( shopInfo.nItemGradeStringID );
        }

        if ( buyBtnTitleLb != null )
        {
            buyBtnTitleLb.text = MagiStringUtil.GetString( 1102211 );   // 고용
        }

        if ( buyIconSp != null )
        {
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }
        
        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}", ( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }

        if ( freeEdgeGroup != null )
        {
            // Runs last so that the free price, when it applies, replaces the currency price set
            // just above.
            SetPopupFree();
        }
    }

    // 아이템
    void InitPopupItem()
    {
        if ( titleLb != null )
        {
            titleLb.text = MagiStringUtil.GetString( shopInfo.nItemNameStringID );
        }

        if ( itemIconSp != null )
        {
            itemIconSp.spriteName = shopInfo.szIconName;
        }

        if ( itemValueLb != null )
        {
            itemValueLb.text = MagiStringUtil.GetReplaceString( shopInfo.nItemDescStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nItemCount ) );
        }

        if ( itemBonusLb != null )
        {
            // 보너스가 없으면 제거.
            itemBonusLb.text = shopInfo.nBonusCount.Equals( 0 ) ? string.Empty : MagiStringUtil.GetReplaceString( shopInfo.nItemBonusStringID, "#@Value@#", string.Format( "{0:n0}", shopInfo.nBonusCount ) );
        }

        if ( gradeLb != null )
        {
            gradeLb.text = MagiStringUtil.GetString( shopInfo.nItemGradeStringID );
        }

        if ( buyBtnTitleLb != null )
        {
            // Same caption ID as the character popup.
            buyBtnTitleLb.text = MagiStringUtil.GetString( 1102211 );
        }

        if ( buyIconSp != null )
        {
            buyIconSp.spriteName = GoodsManager.Instance.GetSpriteName( ( ItemType )shopInfo.nPriceType );
        }

        if ( buyValueLb != null )
        {
            buyValueLb.text = Application.platform.Equals( RuntimePlatform.IPhonePlayer ) ? string.Format( "{0:n0}", ( int )shopInfo.fPrice_ios ) : string.Format( "{0:n0}", ( int )shopInfo.fPrice_Android );
        }

        if ( freeEdgeGroup != null )
        {
            SetPopupFree();
        }
    }

    /// <summary>
    /// Timer callback, also called once directly by SetFree. It writes itemBonusLb without a null
    /// check, so that label must be assigned on any row that can enter the waiting state.
    /// </summary>
    void SetTimer()
    {
        // Uses the same character-versus-gear split as SetFree, so the timer watches the same
        // clock that put the row into the waiting state.
        bool isFreeTime = shopInfo.category.Equals( ShopCategory.Type_Character ) ? ShopManager.Instance.CheckFreeGetCharacterTime : ShopManager.Instance.CheckFreeGetGearTime;

        if ( isFreeTime )
        {
            // Unsubscribes before calling SetFree. With free time now active, SetFree takes its
            // free branch and does not subscribe again, so the tick loop ends here.
            PatchManager.Instance.onTimer -= SetTimer;
            SetFree();
            return;
        }

        // The remaining time comes from the same clock chosen above.
        TimeSpan remainTime = shopInfo.category.Equals( ShopCategory.Type_Character ) ? ShopManager.Instance.GetFreeCharacterRemainTime : ShopManager.Instance.GetFreeGearRemainTime;

        // Only the Hours, Minutes and Seconds components are shown, each padded to two digits. For
        // example, 1 h 5 m 9 s gives "01", "05", "09", and because Hours excludes whole days, a
        // 25-hour remainder shows "01".
        itemBonusLb.text = MagiStringUtil.GetReplaceString( 1102213, "#@Hour@#", string.Format( "{0:D2}", remainTime.Hours ), "#@Min@#", string.Format( "{0:D2}", remainTime.Minutes ), "#@Sec@#", string.Format( "{0:D2}", remainTime.Seconds ) );

        // The waiting colour replaces any bonus colour previously applied to this label.
        itemBonusLb.color = textColor[ ( int )ColorIndex.Type_Free_Wait ];
    }


    void OnDestroy()
    {
        // The null check lets teardown proceed when the PatchManager instance is already gone.
        // Removing a handler that was never added has no effect on a C# delegate.
        if ( PatchManager.Instance != null )
        {
            PatchManager.Instance.onTimer -= SetTimer;
        }

        // Clears every inspector reference and the colour array; a later SetItem or timer call on
        // this object would find them null.
        titleLb = null;
        itemIconSp = null;
        gradeLb = null;
        itemValueLb = null;
        itemBonusLb = null;
        freeEdgeGroup = null;
        freeTitleLb = null;
        firstBuyGroup = null;
        firstBuyTextLb = null;
        helpTextLb = null;
        warningTextLb = null;
        buyBtn = null;
        buyBtnTitleLb = null;
        buyIconSp = null;
        buyValueLb = null;
        textColor = null;
    }
}
