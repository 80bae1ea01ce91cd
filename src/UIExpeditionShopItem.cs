/*
 * Shows one cell of the expedition shop: its price, a sold-out cover and an icon built from the
 * prefab for its product type. Init creates a new icon child on each call, while Refresh updates
 * only the price and cover. Characters and gear use their table entries for the icon, and any
 * other type treats the code as an ItemType for a goods icon.
 */
using UnityEngine;

using Magi;

public class UIExpeditionShopItem : MonoBehaviour {

    public UILabel costValueLb;
    public GameObject coverObj;
    public UILabel coverTextLb;

    private PointShopInfo info;
    public PointShopInfo GetInfo { get { return info; } }

    void Awake() {
        if (coverTextLb != null)
            coverTextLb.text = MagiStringUtil.GetString(1118060);
    }

    public void Init(PointShopInfo shopInfo, GameObject iconObj) {
        info = shopInfo;

        if (costValueLb != null)
            costValueLb.text = string.Format("{0:n0}", shopInfo.price);

        if (coverObj != null)
            coverObj.SetActive(shopInfo.isSoldOut);

        // The icon is added as a new child on each Init call, so calling Init twice on a cell
        // would stack icons.
        GameObject iconGo = NGUITools.AddChild(gameObject, iconObj, true, true);

        switch (shopInfo.type) {
            case PointShopType.Type_Character:
                UICharacterIcon characterIcon = iconGo.GetComponent<UICharacterIcon>();
                CharacterTableManager.CTable characterTable = null;
                // If the table lookup fails, the method returns before the cell is activated and
                // the icon is left unset.
                if (CharacterTableManager.Instance.FindTable(shopInfo.code, out characterTable)) {
                    characterIcon.SetItem(characterTable, 1);
                } else {
                    return;
                }
                break;
            case PointShopType.Type_Gear:
                UIGearIcon gearIcon = iconGo.GetComponent<UIGearIcon>();
                ItemTableManager.STable gearTable = null;
                // Gear table ids are the product code plus one. For example, code 1000 looks up
                // 1001.
                if (ItemTableManager.Instance.FindTable(shopInfo.code + 1, out gearTable)) {
                    gearIcon.SetItem(gearTable);
                } else {
                    return;
                }
                break;
            default:
                UIGoodsIcon item = iconGo.GetComponent<UIGoodsIcon>();
                item.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)shopInfo.code), string.Format("x{0:n0}", shopInfo.value), GoodsManager.Instance.GetItemName((ItemType)shopInfo.code), false);
                break;
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Keeps the existing icon and only updates the price and the sold-out cover, as after a
    /// purchase.
    /// </summary>
    public void Refresh(PointShopInfo shopInfo) {
        info = shopInfo;

        if (costValueLb != null) {
            costValueLb.text = string.Format("{0:n0}", shopInfo.price);
        }
            
        if (coverObj != null) {
            coverObj.SetActive(shopInfo.isSoldOut);
        }
    }

    void OnDestroy() {
        costValueLb = null;
        coverObj = null;
        coverTextLb = null;
        info = null;
    }
}
