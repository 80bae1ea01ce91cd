using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "item_upgrade", the gear awakening table: one row per awake level (0 and up) with the
/// total awake exp that reaches it, the option multipliers at that level, and the exp a gear of
/// that level gives when used as material, per grade. The level-0 row also holds the gold cost of
/// an option change.
/// </summary>
public class ItemUpgradeTableManager : MonoBehaviour
{
    private static ItemUpgradeTableManager instance_ = null;
    public static ItemUpgradeTableManager Instance { get { return instance_; } }


    private class STable
    {
        public long exp;
        public float valueRate;
        public float ratioRate;
        public int[] expPoint = new int[MAX_GRADE];
    }


    private const int MAX_GRADE = 6;


    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    private Dictionary<int, STable> table_ = new Dictionary<int, STable>();
    private int maxLevel_ = 0;
    private int changeValue_ = 0;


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
        TableManager.Instance.AddTable("item_upgrade", cb);
    }

    /// <summary>
    /// The multiplier of an option at awake level trans: flat options use the level's value rate,
    /// the others its ratio rate. A level missing from the table gives 1.
    /// </summary>
    public float GetAddValue(ItemOptionType option, int trans)
    {
        STable stable;
        if (table_ == null || !table_.TryGetValue(trans, out stable))
            return 1f;

        switch (option)
        {
            case ItemOptionType.Type_Hp_Value:
            case ItemOptionType.Type_Physical_Attack_Value:
            case ItemOptionType.Type_Magic_Attack_Value:
            case ItemOptionType.Type_Physical_Defence_Value:
            case ItemOptionType.Type_Magic_Defence_Value:
                return stable.valueRate;
        }

        return stable.ratioRate;
    }

    /// <summary>
    /// The awake level that the gear's exp reaches.
    /// </summary>
    public void GetAwakeExp(ClientDataManager.Gear_Info gearInfo, out int trans)
    {
        long curExp, needExp;
        GetAwakeExp(gearInfo, 0, out trans, out curExp, out needExp);
    }

    /// <summary>
    /// The awake level reached by the gear's exp plus addExp, the exp gained inside that level and
    /// the exp the level needs. At the top level both exp values are the last level's step.
    /// </summary>
    public void GetAwakeExp(ClientDataManager.Gear_Info gearInfo, int addExp, out int trans, out long curExp, out long needExp)
    {
        long total = gearInfo.transExp + addExp;

        trans = 0;
        for (int level = 1; level <= maxLevel_; level++)
        {
            if (total < GetLevelExp(level))
                break;

            trans = level;
        }

        if (trans >= maxLevel_)
        {
            needExp = GetLevelExp(maxLevel_) - GetLevelExp(maxLevel_ - 1);
            curExp = needExp;
            return;
        }

        curExp = total - GetLevelExp(trans);
        needExp = GetLevelExp(trans + 1) - GetLevelExp(trans);
    }

    /// <summary>
    /// The awake exp this gear gives when it is used up to awaken another.
    /// </summary>
    public long GetAwakeExpPoint(ClientDataManager.Gear_Info gearInfo)
    {
        STable stable;
        if (table_ == null || !table_.TryGetValue(gearInfo.trans, out stable))
            return 0;

        if (gearInfo.grade < 1 || gearInfo.grade > MAX_GRADE)
            return 0;

        return stable.expPoint[gearInfo.grade - 1];
    }

    /// <summary>
    /// Gold cost of changing a gear's bonus option.
    /// </summary>
    public int GetChangeValue()
    {
        return changeValue_;
    }

    private long GetLevelExp(int level)
    {
        STable stable;
        if (table_ == null || !table_.TryGetValue(level, out stable))
            return 0;

        return stable.exp;
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        table_.Clear();
        maxLevel_ = 0;
        changeValue_ = 0;

        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            table.GetInt64(out stable.exp, key, "i64Exp", false);
            table.GetFloat(out stable.valueRate, key, "fValueRate", false);
            table.GetFloat(out stable.ratioRate, key, "fRatioRate", false);
            for (int i = 0; i < MAX_GRADE; i++)
            {
                table.GetInt(out stable.expPoint[i], key, string.Format("nExpPoint{0:D2}", i + 1), false);
            }

            if (key.Equals(0))
                table.GetInt(out changeValue_, key, "nChangeGold", false);

            maxLevel_ = Mathf.Max(maxLevel_, key);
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
