/*
 * Loads the "reward" table into a dictionary keyed by reward ID once PatchManager reports
 * completion, and answers lookups by ID through FindRewardTable. IsLoadComplate turns true only
 * after the callback has filled the dictionary and removed the table from TableManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public struct RewardKeyPair
{
    public int id;
    public string type;
    public int code;
    public int count;

    public RewardKeyPair(int id, string type, int code, int count)
    {
        this.id = id;
        this.type = type;
        this.code = code;
        this.count = count;
    }
}

public class RewardTableManager : MonoBehaviour
{
    public class STable
    {
        public int nRewardID;
        public int nPostType;

        public int nItemType;
        public int nItemTypeValue;

        public float fRewardValue00;
        public int nRewardValue01;
    };

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vReward_List = new Dictionary<int, STable>();

    private static RewardTableManager instance_ = null;
    public static RewardTableManager Instance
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
        TableManager.Instance.AddTable("reward", cb);
    }

    public bool FindRewardTable(int nID, out STable table)
    {
        table = null;
        // The dictionary is null only after OnDestroy, so a lookup on a destroyed manager returns
        // false instead of throwing.
        if (m_vReward_List == null)
        {
            return false;
        }

        return m_vReward_List.TryGetValue(nID, out table);
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Clearing first means a repeated load replaces the rows instead of adding to them.
        m_vReward_List.Clear();

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.nRewardID, onekey, "nRewardID", false);
            table.GetInt(out tbl.nPostType, onekey, "nPostType", false);

            table.GetInt(out tbl.nItemType, onekey, "nItemType", false);
            table.GetInt(out tbl.nItemTypeValue, onekey, "nItemTypeValue", false);

            table.GetFloat(out tbl.fRewardValue00, onekey, "fRewardValue00", false);
            table.GetInt(out tbl.nRewardValue01, onekey, "nRewardValue01", false);

            // Dictionary.Add throws on a repeated reward ID; the catch logs the ID and keeps the
            // first row with that ID.
            try
            {
                m_vReward_List.Add(tbl.nRewardID, tbl);
            }
            catch
            {
                MagiDebug.LogError(string.Format("RewardTable Id already {0}", tbl.nRewardID));
            }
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
        m_vReward_List = null;
    }
}
