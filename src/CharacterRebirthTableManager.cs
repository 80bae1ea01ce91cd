using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "character_rebirth": per character grade, the gold of a rebirth, and the gold and goods
/// of an evolution. The evolution goods depend on the evolved character's type.
/// </summary>
public class CharacterRebirthTableManager : MonoBehaviour
{
    private static CharacterRebirthTableManager instance_ = null;
    public static CharacterRebirthTableManager Instance { get { return instance_; } }


    public class STable
    {
        public int grade;
        public int rebGoldValue;
        public int evoGoldValue;
        /// <summary>
        /// Goods item type per CharacterType (POWER, SPEED, MAGIC).
        /// </summary>
        public int[] evoGoodsGroup;
        public int evoGoodsValue;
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
        TableManager.Instance.AddTable("character_rebirth", cb);
    }

    /// <summary>
    /// The row of this grade, or null.
    /// </summary>
    public STable GetRebirthData(int grade)
    {
        STable stable = null;
        if (table_ != null)
            table_.TryGetValue(grade, out stable);

        return stable;
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            stable.grade = key;
            table.GetInt(out stable.rebGoldValue, key, "nRebGold", false);
            table.GetInt(out stable.evoGoldValue, key, "nEvoGold", false);
            table.GetIntSplit(out stable.evoGoodsGroup, key, "szEvoGoods", false, '#');
            table.GetInt(out stable.evoGoodsValue, key, "nEvoGoodsValue", false);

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
