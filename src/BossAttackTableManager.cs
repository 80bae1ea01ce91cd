/*
 * Builds the boss attack lookups once patching has finished. Start launches a coroutine that polls
 * PatchManager each frame and then registers the table with TableManager. TableManager's callback
 * fills a dictionary keyed by each row's nID and a list in row order. Both collections hold the
 * same STable objects, so FindTable and GetTableList see one data set. IsLoadComplate turns true
 * only after the fill, and OnDestroy nulls both collections, so later lookups return false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "bossattack" table: one row per day of the boss attack event (nID 1 to 7), each with
/// its bosses and its six levels.
/// </summary>
public class BossAttackTableManager : MonoBehaviour
{
    /// <summary>
    /// Fixed number of levels per day: every row must carry six sets of level columns, numbered 01
    /// to 06.
    /// </summary>
    private const int LEVEL_COUNT = 6;

    /// <summary>
    /// One level of a day: the stage played and its rewards.
    /// </summary>
    public struct BossAttackStagePair
    {
        public int stageID;
        public int[] rewardTypeGroup;
        public int rewardCount;
    }

    public class STable
    {
        public int id;
        public int titleStringID;
        public List<int> bossIDList;
        public BossAttackStagePair[] bossAttackStageGroup;
    }

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vBossAttack_List = new Dictionary<int, STable>();
    List<STable> m_vBossAttack_Order = new List<STable>();

    private static BossAttackTableManager instance_ = null;
    public static BossAttackTableManager Instance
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

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    IEnumerator LoadTable()
    {
        // Checks once per frame until PatchManager reports its load done; only then is the table
        // registered.
        while (!PatchManager.Instance.IsLoadComplate)
        {
            yield return null;
        }
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("bossattack", cb);
    }

    public bool FindTable(int day, out STable table)
    {
        table = null;
        // Null only after OnDestroy has run.
        if (m_vBossAttack_List == null)
        {
            return false;
        }

        return m_vBossAttack_List.TryGetValue(day, out table);
    }

    /// <summary>
    /// Rows in table order (day 1 first). False when the table holds no row.
    /// </summary>
    public bool GetTableList(out List<STable> list)
    {
        list = m_vBossAttack_Order;
        // After OnDestroy the list comes back null and the result is false.
        return list != null && list.Count > 0;
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Cleared first so that a second callback replaces the rows instead of appending to them.
        m_vBossAttack_List.Clear();
        m_vBossAttack_Order.Clear();

        int[] bossIDs;

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.id, onekey, "nID", false);
            table.GetInt(out tbl.titleStringID, onekey, "nTitleString", false);

            table.GetIntSplit(out bossIDs, onekey, "szBossID", false, '#');
            tbl.bossIDList = new List<int>(bossIDs);

            // Level i + 1 reads the columns ending in i + 1: nStageID01, szRewardType01, nRewardCount01.
            tbl.bossAttackStageGroup = new BossAttackStagePair[LEVEL_COUNT];
            for (int i = 0; i < LEVEL_COUNT; i++)
            {
                table.GetInt(out tbl.bossAttackStageGroup[i].stageID, onekey, string.Format("nStageID{0:D2}", i + 1), false);
                table.GetIntSplit(out tbl.bossAttackStageGroup[i].rewardTypeGroup, onekey, string.Format("szRewardType{0:D2}", i + 1), false, '#');
                table.GetInt(out tbl.bossAttackStageGroup[i].rewardCount, onekey, string.Format("nRewardCount{0:D2}", i + 1), false);
            }

            // Keyed by the nID column, not by the line key, so two rows with the same nID make
            // Dictionary.Add throw.
            m_vBossAttack_List.Add(tbl.id, tbl);
            m_vBossAttack_Order.Add(tbl);
        }

        if (LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        // Set last, so a caller that sees IsLoadComplate finds both collections filled.
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        m_vBossAttack_List = null;
        m_vBossAttack_Order = null;
    }
}
