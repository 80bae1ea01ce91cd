/*
 * Waits in a coroutine until PatchManager reports its load complete, then registers "pvpreward"
 * with TableManager, which later calls TableListLoadComplateCB with the parsed table. That
 * callback turns each line into an STable, marks LoadTableManager's step done, unregisters the
 * table and only then sets the load flag. Readers reach the rows through Instance and
 * GetPvpRewardTableList and should check IsLoadComplate first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "pvpreward" table: the weekly arena rewards by ranking. nType 1 is a single rank
/// (nMax), types 2 and 3 a range of ranks (nMin to nMax); nRewardID points into the reward table.
/// </summary>
public class PvpRewardTableManager : MonoBehaviour
{
    public class STable
    {
        public int nType;
        public int nRankString;
        public int nMin;
        public int nMax;
        public int nRewardID;
    }

    /// <summary>
    /// Stays false until the callback has put every row in the list, so an empty list with this
    /// false means not loaded yet.
    /// </summary>
    bool loadComplate_ = false;
    List<STable> m_vPvpReward_List = new List<STable>();

    private static PvpRewardTableManager instance_ = null;
    public static PvpRewardTableManager Instance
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
    /// Every reward row in table order.
    /// </summary>
    public List<STable> GetPvpRewardTableList
    {
        get
        {
            // Hands out the held list itself, not a copy, so a caller that changes it changes the
            // rows every other reader sees.
            return m_vPvpReward_List;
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
        // Polls once per frame; the table is only requested after patching has finished.
        while (!PatchManager.Instance.IsLoadComplate)
        {
            yield return null;
        }
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("pvpreward", cb);
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // A second load replaces the rows rather than appending to them.
        m_vPvpReward_List.Clear();

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.nType, onekey, "nType", false);
            table.GetInt(out tbl.nRankString, onekey, "nRankString", false);
            table.GetInt(out tbl.nMin, onekey, "nMin", false);
            table.GetInt(out tbl.nMax, onekey, "nMax", false);
            table.GetInt(out tbl.nRewardID, onekey, "nRewardID", false);

            // Rows keep the order table.Line.Keys yields; nothing sorts them by rank.
            m_vPvpReward_List.Add(tbl);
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
        m_vPvpReward_List = null;
    }
}
