/*
 * Loads the "skill_powerup" table into a dictionary keyed by row ID. Each row records a level
 * increase, a material type and an amount. Loading waits for PatchManager, then the callback fills
 * the dictionary and raises the load flag, and FindTable looks rows up by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillPowerUpTableManager : MonoBehaviour
{
    /// <summary>
    /// Type_Gold is 0 and LOW, MID and HIGH follow as 1, 2 and 3, so the table's nMaterialType
    /// values map directly onto these members.
    /// </summary>
    public enum MaterialType
    {
        Type_None = -1,
        Type_Gold,
        Type_LOW,
        Type_MID,
        Type_HIGH,
        Type_End
    }

    public class STable
    {
        public int nID;
        public int nPlusLevel;
        public bool isUsingGold;
        public MaterialType type;
        public int useValue;
    };

    bool loadComplate_ = false;

    Dictionary<int, STable> tableGroup = new Dictionary<int, STable>();

    private static SkillPowerUpTableManager instance_ = null;
    public static SkillPowerUpTableManager Instance
    {
        get
        {
            return instance_;
        }
    }
    public bool IsLoadComplate
    {
        get
        {
            return loadComplate_;
        }
    }

    void Awake()
    {
        instance_ = this;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine("LoadTable");
    }

    IEnumerator LoadTable()
    {
        while (!PatchManager.Instance.IsLoadComplate)
        {
            yield return null;
        }
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("skill_powerup", cb);
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Clearing first lets a repeated load replace the rows.
        tableGroup.Clear();
        int type = 0;
        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.nID, onekey, "nID", false);
            table.GetInt(out tbl.nPlusLevel, onekey, "nPlusLevel",false);

            table.GetInt(out type, onekey, "nMaterialType", false);
            // isUsingGold is true only for material type 0. The cast below keeps any other number
            // as it is, even one with no named member.
            tbl.isUsingGold = type.Equals((int)MaterialType.Type_Gold);
            tbl.type = (MaterialType)type;
            table.GetInt(out tbl.useValue, onekey, "nMaterialValue", false);

            tableGroup.Add(tbl.nID,tbl);
        }

        if(LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    public bool FindTable(int index, out STable table)
    {
        // Returns false and a null row when the ID is absent.
        return tableGroup.TryGetValue(index, out table);
    }

    void OnDestroy()
    {
        instance_ = null;
        tableGroup = null;
    }
}
