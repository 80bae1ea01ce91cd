/*
 * Loads the "pvptier" table the same way as the other table managers. Once PatchManager reports
 * complete, the coroutine registers the table, and the callback fills the tier list, marks
 * LoadTableManager's step done, unregisters the table and sets the load flag.
 * FindPvpTierTable_Point and CheckPvpTierChange search that list by point, so both give no tier
 * until the load has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "pvptier" table: the arena tiers, each covering the points nMinpoint to nMaxpoint.
/// </summary>
public class PvpTierTableManager : MonoBehaviour
{
    public class STable
    {
        public int nTier;
        public int nMinpoint;
        public int nMaxpoint;
        public int nStringID;
        public string szIconName;
    }

    bool loadComplate_ = false;
    List<STable> m_vPvpTier_List = new List<STable>();

    private static PvpTierTableManager instance_ = null;
    public static PvpTierTableManager Instance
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
    /// Every tier in table order.
    /// </summary>
    public List<STable> GetPvpTierTableList
    {
        get
        {
            // Returns the held list, not a copy.
            return m_vPvpTier_List;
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
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("pvptier", cb);
    }

    /// <summary>
    /// The tier whose range holds the point, bounds included.
    /// </summary>
    public bool FindPvpTierTable_Point(int point, out STable table)
    {
        table = null;
        // The list is null only after OnDestroy.
        if (m_vPvpTier_List == null)
        {
            return false;
        }

        // Find returns the first tier in table order whose range holds the point. With tiers 0–99
        // and 100–199, point 100 gives the second tier. Where ranges overlap, the earlier row
        // wins. A point outside every range gives null and false.
        table = m_vPvpTier_List.Find(a => a.nMinpoint <= point && point <= a.nMaxpoint);
        return table != null;
    }

    /// <summary>
    /// True when the two points fall in different tiers (or only one of them in any tier).
    /// </summary>
    public bool CheckPvpTierChange(int prevPoint, int currentPoint)
    {
        STable prevTable;
        STable currentTable;

        FindPvpTierTable_Point(prevPoint, out prevTable);
        FindPvpTierTable_Point(currentPoint, out currentTable);

        // Compares the tier objects by reference. With tiers 0–99 and 100–199, points 95 and 105
        // give true. Two points that both lie outside every range give null == null, which is
        // false.
        return prevTable != currentTable;
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Clearing first lets a second load replace the tiers rather than append them.
        m_vPvpTier_List.Clear();

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            // The field names differ from the columns: nTier is read from "nID" and nStringID from
            // "nString".
            table.GetInt(out tbl.nTier, onekey, "nID", false);
            table.GetInt(out tbl.nMinpoint, onekey, "nMinPoint", false);
            table.GetInt(out tbl.nMaxpoint, onekey, "nMaxPoint", false);
            table.GetInt(out tbl.nStringID, onekey, "nString", false);
            table.GetString(out tbl.szIconName, onekey, "szIconName", false);

            m_vPvpTier_List.Add(tbl);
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
        m_vPvpTier_List = null;
    }
}
