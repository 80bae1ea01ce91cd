/*
 * Decides which gear set bonuses are active. Rows load after the patch step through TableManager's
 * callback; each row names a shape, the attribute group that must all be worn in that shape, and
 * one option. GetSetEffect checks every row against a gear list, the Mon_Info overload first
 * turning the character's equipped gear ids into gear info, and CheckMatchSet tells whether two
 * attributes share any set. Before the load and after destroy the lookups find nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "item_seteffect". A set effect is active while gear of its shape is worn in every
/// attribute of its type group. Ids are the shape, shape + 100 and shape + 1000, one per set of
/// that shape.
/// </summary>
public class ItemSetEffectTableManager : MonoBehaviour
{
    private static ItemSetEffectTableManager instance_ = null;
    public static ItemSetEffectTableManager Instance { get { return instance_; } }


    public class STable
    {
        public int id;
        public ItemTableManager.ItemShape shape;
        public ItemTableManager.ItemType[] typeGroup;
        public ItemTableManager.Option setOption;
    }


    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    private Dictionary<int, STable> table_ = new Dictionary<int, STable>();


    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private IEnumerator LoadTable()
    {
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;

        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("item_seteffect", cb);
    }

    public bool FindTable(int id, out STable table)
    {
        table = null;
        if (table_ == null)
            return false;

        return table_.TryGetValue(id, out table);
    }

    /// <summary>
    /// The set effects that this gear completes, in table order. False when there is none.
    /// </summary>
    public bool GetSetEffect(List<ClientDataManager.Gear_Info> gearList, out List<STable> list)
    {
        // The list is created before the null check, so callers get an empty list, never null,
        // even when false is returned.
        list = new List<STable>();
        if (table_ == null)
            return false;

        foreach (STable stable in table_.Values)
        {
            if (CheckSetComplete(stable, gearList))
                list.Add(stable);
        }

        return list.Count > 0;
    }

    /// <summary>
    /// The set effects of the gear the character wears.
    /// </summary>
    public bool GetSetEffect(ClientDataManager.Mon_Info info, out List<STable> list)
    {
        List<ClientDataManager.Gear_Info> gearList = new List<ClientDataManager.Gear_Info>();
        ClientDataManager.Gear_Info gearInfo;

        for (int i = 0; i < info.equipGearList.Count; i++)
        {
            // Gear ids that FindGearInfo does not resolve for the character's team are skipped, so
            // missing gear only leaves sets incomplete.
            if (ClientDataManager.Instance.FindGearInfo(info.equipGearList[i], out gearInfo, info.team))
                gearList.Add(gearInfo);
        }

        return GetSetEffect(gearList, out list);
    }

    /// <summary>
    /// True when the two attributes are different and belong to one set.
    /// </summary>
    public bool CheckMatchSet(ItemTableManager.ItemType type1, ItemTableManager.ItemType type2)
    {
        // Equal types give false even when they are in a group, so a match always means two
        // distinct attributes.
        if (table_ == null || type1.Equals(type2))
            return false;

        foreach (STable stable in table_.Values)
        {
            if (Array.IndexOf(stable.typeGroup, type1) >= 0 && Array.IndexOf(stable.typeGroup, type2) >= 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Every attribute of the group needs its own worn piece of the set's shape. With shape 2 and
    /// group {Fire, Water}, a shape-2 Fire piece and a shape-2 Water piece complete the set; a
    /// shape-3 Water piece does not count. Null entries in the list are skipped.
    /// </summary>
    private bool CheckSetComplete(STable stable, List<ClientDataManager.Gear_Info> gearList)
    {
        for (int i = 0; i < stable.typeGroup.Length; i++)
        {
            bool isWorn = false;
            for (int j = 0; j < gearList.Count; j++)
            {
                if (gearList[j] == null)
                    continue;

                if (gearList[j].itemShape.Equals(stable.shape) && gearList[j].itemType.Equals(stable.typeGroup[i]))
                {
                    isWorn = true;
                    break;
                }
            }

            if (!isWorn)
                return false;
        }

        // An empty group passes the loop without checks, so this keeps a row with no types from
        // counting as complete.
        return stable.typeGroup.Length > 0;
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        int tmp;
        int[] typeGroup;

        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            stable.id = key;
            table.GetInt(out tmp, key, "nShape", false);
            stable.shape = (ItemTableManager.ItemShape)tmp;

            // szTypeGroup is a '#'-separated list of attribute numbers, such as "2#6" for Fire and
            // Water.
            table.GetIntSplit(out typeGroup, key, "szTypeGroup", false, '#');
            stable.typeGroup = new ItemTableManager.ItemType[typeGroup.Length];
            for (int i = 0; i < typeGroup.Length; i++)
            {
                stable.typeGroup[i] = (ItemTableManager.ItemType)typeGroup[i];
            }

            // Each row carries exactly one option; whether fValue is a flat amount or a fraction
            // follows from the option type.
            stable.setOption = new ItemTableManager.Option();
            table.GetInt(out tmp, key, "nOption", false);
            stable.setOption.option = (ItemOptionType)tmp;
            table.GetFloat(out stable.setOption.value, key, "fValue", false);

            table_.Add(key, stable);
        }

        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        table_ = null;
    }
}
