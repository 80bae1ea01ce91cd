/*
 * Keeps one row per gear grade. After the patch step it registers "item_advance" with
 * TableManager; the callback builds the rows, flags the load manager and marks the load done.
 * FindTable(grade) reads them, and returns false before that load and after destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "item_advance": per gear grade, the gold cost of a fusion and of a promotion, and the
/// goods a promotion uses up (each material type, materialValue of each).
/// </summary>
public class ItemAdvanceTableManager : MonoBehaviour
{
    private static ItemAdvanceTableManager instance_ = null;
    public static ItemAdvanceTableManager Instance { get { return instance_; } }


    public class STable
    {
        public int grade;
        public int fusionGold;
        public int upgradeGold;
        public ItemType[] materialTypeArray;
        public int materialValue;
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
        TableManager.Instance.AddTable("item_advance", cb);
    }

    public bool FindTable(int grade, out STable table)
    {
        table = null;
        if (table_ == null)
            return false;

        return table_.TryGetValue(grade, out table);
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        int[] materialType;

        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            // The grade is the row key itself, so the table needs no grade column.
            stable.grade = key;
            table.GetInt(out stable.fusionGold, key, "nFusionGold", false);
            table.GetInt(out stable.upgradeGold, key, "nUpgradeGold", false);
            // szMaterialType is a '#'-separated list of item type numbers, so "3#5" gives the two
            // types 3 and 5; materialValue below is the amount of each type, not a total.
            table.GetIntSplit(out materialType, key, "szMaterialType", false, '#');
            stable.materialTypeArray = new ItemType[materialType.Length];
            for (int i = 0; i < materialType.Length; i++)
            {
                stable.materialTypeArray[i] = (ItemType)materialType[i];
            }
            table.GetInt(out stable.materialValue, key, "nMaterialValue", false);

            table_.Add(key, stable);
        }

        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        // The table is dropped from TableManager once its rows are copied into table_.
        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        table_ = null;
    }
}
