/*
 * Loads the "explore" table into a dictionary keyed by row ID. Each row holds a play count, lead
 * time, reward count, three string IDs and a background name. The table is registered only after
 * PatchManager finishes, and FindTable answers lookups by ID once the callback has filled the
 * dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SleepTableManager : MonoBehaviour
{
    /// <summary>
    /// Numbering starts at 1, so Mode_Fourth is 4.
    /// </summary>
    public enum SelectMode
    {
        Mode_First = 1,
        Mode_Second,
        Mode_Third,
        Mode_Fourth
    }
    public class STable
    {
        public int nSleepID;
        public int nPlayCount;
        public int nLeadTime;
        public int nLevelStringID;
        public int nNameStringID;
        public int nSelectStringID;
        public int nRewardCount;
        public string strBackroundName;
    };

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vSleep_List = new Dictionary<int, STable>();

    private static SleepTableManager instance_ = null;
    public static SleepTableManager Instance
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
        TableManager.Instance.AddTable("explore", cb);
    }

    public bool FindTable(int nSleepID, out STable table)
    {
        table = null;
        // The dictionary is null only after OnDestroy; lookups then return false.
        if (m_vSleep_List == null)
        {
            return false;
        }

        return m_vSleep_List.TryGetValue(nSleepID, out table);
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Clearing first lets a repeated load replace the rows.
        m_vSleep_List.Clear();

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            // The key is read from the "nID" column.
            table.GetInt(out tbl.nSleepID, onekey, "nID", false);

            table.GetInt(out tbl.nPlayCount, onekey, "nPlayCount", false);
            table.GetInt(out tbl.nLeadTime, onekey, "nLeadTime", false);
            // The reward count is read from the "nRewardTime" column.
            table.GetInt(out tbl.nRewardCount, onekey, "nRewardTime", false);

            // The three string IDs come from nString00, nString01 and nString02, in the order
            // name, level, select.
            table.GetInt(out tbl.nNameStringID, onekey, "nString00", false);
            table.GetInt(out tbl.nLevelStringID, onekey, "nString01", false);
            table.GetInt(out tbl.nSelectStringID, onekey, "nString02", false);

            table.GetString(out tbl.strBackroundName, onekey, "szBgname", false);

            m_vSleep_List.Add(tbl.nSleepID, tbl);
        }

        if(LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        m_vSleep_List = null;
    }
}
