using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of a grid list. The row prefab holds its slots in the array for its kind of list;
/// screens add as many rows as they need and gather the slots through the Get*ItemList getters.
/// </summary>
public class PlayerItemList : MonoBehaviour
{
    public UICharacterIcon[] m_vItem = new UICharacterIcon[0];
    public UIGearIcon[] m_vGearItem = new UIGearIcon[0];
    public UIGoodsIcon[] m_vGoodsItem = new UIGoodsIcon[0];
    public GameObject[] m_vObjectItem = new GameObject[0];
    public UIExpeditionShopItem[] m_vExpeditionShopItem = new UIExpeditionShopItem[0];
    public CharacterIcon_Profile[] m_vProfileItem = new CharacterIcon_Profile[0];

    // Each getter returns a new list, so callers may add the slots of several rows to their own.
    public List<UICharacterIcon> GetPlayerItemList
    {
        get
        {
            return new List<UICharacterIcon>(m_vItem);
        }
    }

    public List<UIGearIcon> GetGearItemList
    {
        get
        {
            return new List<UIGearIcon>(m_vGearItem);
        }
    }

    public List<UIGoodsIcon> GetGoodsItemList
    {
        get
        {
            return new List<UIGoodsIcon>(m_vGoodsItem);
        }
    }

    public List<GameObject> GetObjectItemList
    {
        get
        {
            return new List<GameObject>(m_vObjectItem);
        }
    }

    public List<UIExpeditionShopItem> GetExpeditionShopItemList
    {
        get
        {
            return new List<UIExpeditionShopItem>(m_vExpeditionShopItem);
        }
    }

    public List<CharacterIcon_Profile> GetProfileItemList
    {
        get
        {
            return new List<CharacterIcon_Profile>(m_vProfileItem);
        }
    }

    void OnDestroy()
    {
        m_vItem = null;
        m_vGearItem = null;
        m_vGoodsItem = null;
        m_vObjectItem = null;
        m_vExpeditionShopItem = null;
        m_vProfileItem = null;
    }
}
