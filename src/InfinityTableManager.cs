/*
 * Holds the tower floor rows in two views that share the same row objects: a dictionary by floor
 * number for direct lookup and a list in load order for scans. Loading waits for the patch step,
 * then registers the table with TableManager, whose callback fills both views and marks the load
 * done. The result screen finds the played floor by stage id in the list and the next one with
 * FindTable(floorID + 1), so Next only appears when floor numbers are consecutive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "infinity" table: one row per tower floor, keyed by the floor number.
/// </summary>
public class InfinityTableManager : MonoBehaviour
{
    public class STable
    {
        public int floorID;
        public int stageID;
        public int itemType;
        public int itemValue;
        public int openLevel;
    }

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vInfinity_List = new Dictionary<int, STable>();
    List<STable> m_vInfinity_Order = new List<STable>();

    private static InfinityTableManager instance_ = null;
    public static InfinityTableManager Instance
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

    /// <summary>
    /// Every floor in table order, floor 1 first.
    /// </summary>
    public List<STable> GetInfinityTable
    {
        get
        {
            return m_vInfinity_Order;
        }
    }

    void Awake()
    {
        instance_ = this;
    }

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
        // TableListLoadComplateCB runs later, when TableManager delivers the rows; until then both
        // views are empty and every lookup returns false.
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("infinity", cb);
    }

    public bool FindTable(int floorID, out STable table)
    {
        table = null;
        if (m_vInfinity_List == null)
        {
            return false;
        }

        return m_vInfinity_List.TryGetValue(floorID, out table);
    }

    /// <summary>
    /// The floor that opens at exactly this rank level, if any.
    /// </summary>
    public bool FindTableByLevel(int level, out STable table)
    {
        table = null;
        if (m_vInfinity_Order == null)
        {
            return false;
        }

        // Find returns the first row in list order, so when two floors share an openLevel the
        // later one is never returned here.
        table = m_vInfinity_Order.Find(a => a.openLevel.Equals(level));
        return table != null;
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Both views are cleared first, so a second delivery replaces the rows instead of adding
        // to them.
        m_vInfinity_List.Clear();
        m_vInfinity_Order.Clear();

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.floorID, onekey, "nID", false);
            table.GetInt(out tbl.stageID, onekey, "nStageID", false);
            table.GetInt(out tbl.itemType, onekey, "nItemType", false);
            table.GetInt(out tbl.itemValue, onekey, "nItemValue", false);
            table.GetInt(out tbl.openLevel, onekey, "nOpenLevel", false);

            // A repeated nID makes Dictionary.Add throw, which stops the load before loadComplate_
            // is set.
            m_vInfinity_List.Add(tbl.floorID, tbl);
            m_vInfinity_Order.Add(tbl);
        }

        if (LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        // After destroy both views are null, and the lookups above return false instead of
        // throwing.
        m_vInfinity_List = null;
        m_vInfinity_Order = null;
    }
}
