using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps, per game mode, which battle items (damage and defense boosts, auto command, auto loop)
/// the player has switched on for the next run, and what they cost in gold.
/// </summary>
public class BattleItemManager
{
    private static BattleItemManager instance_ = null;
    public static BattleItemManager Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new BattleItemManager();
            }
            return instance_;
        }
    }

    /// <summary>
    /// Gold price of one run with each item, in BattleItemType order. The server charges the same.
    /// </summary>
    private static readonly int[] itemGoldPrice = new int[] { 1000, 1000, 500, 500 };

    private Dictionary<ClientDataManager.GameMode, bool[]> battleItemStateTable = new Dictionary<ClientDataManager.GameMode, bool[]>();

    public bool GetBattleItemState(BattleItemType type, ClientDataManager.GameMode mode)
    {
        return GetStateGroup(mode)[(int)type];
    }

    public void SetBattleItemState(bool isSwitch, BattleItemType type, ClientDataManager.GameMode mode)
    {
        GetStateGroup(mode)[(int)type] = isSwitch;
    }

    /// <summary>
    /// True when the gold held pays for every item switched on in this mode.
    /// </summary>
    public bool CheckGoldEnable(ClientDataManager.GameMode mode)
    {
        return GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, GetTotalGoldPrice(mode));
    }

    /// <summary>
    /// The "option_info" of the entry request: the items switched on, as a list of BattleItemType
    /// numbers in text.
    /// </summary>
    public object InitBattleItemState(ClientDataManager.GameMode mode)
    {
        bool[] stateGroup = GetStateGroup(mode);

        ArrayList optionList = new ArrayList();
        for (int i = 0; i < stateGroup.Length; ++i)
        {
            if (stateGroup[i])
            {
                optionList.Add(i.ToString());
            }
        }
        return optionList;
    }

    /// <summary>
    /// The "used_option" of the entry reply: the items the server charged for. Items it left out
    /// (gold ran short) are switched off.
    /// </summary>
    public void RespBattleItemState(ClientDataManager.GameMode mode, ArrayList usedOptionList)
    {
        bool[] stateGroup = GetStateGroup(mode);
        for (int i = 0; i < stateGroup.Length; ++i)
        {
            stateGroup[i] = false;
        }

        int type = 0;
        foreach (object option in usedOptionList)
        {
            if (option != null && int.TryParse(option.ToString(), out type) && type >= 0 && type < stateGroup.Length)
            {
                stateGroup[type] = true;
            }
        }
    }

    private int GetTotalGoldPrice(ClientDataManager.GameMode mode)
    {
        bool[] stateGroup = GetStateGroup(mode);

        int total = 0;
        for (int i = 0; i < stateGroup.Length; ++i)
        {
            if (stateGroup[i])
            {
                total += itemGoldPrice[i];
            }
        }
        return total;
    }

    private bool[] GetStateGroup(ClientDataManager.GameMode mode)
    {
        bool[] stateGroup = null;
        if (!battleItemStateTable.TryGetValue(mode, out stateGroup))
        {
            stateGroup = new bool[(int)BattleItemType.Type_End];
            battleItemStateTable.Add(mode, stateGroup);
        }
        return stateGroup;
    }
}
