using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "expedition" table: one row per marker on the expedition map, keyed by its position
/// (nID 1, 2, ...), which SelectedExpeditionStageLv counts. Markers are stages or medal boxes; each
/// belongs to a class (step) that needs a best arena score of nPvpPoint.
/// </summary>
public class ExpeditionTableManager : MonoBehaviour
{
    /// <summary>
    /// Values are the table's nCategory numbers.
    /// </summary>
    public enum Category
    {
        Type_Stage = 1,
        Type_Reward = 2,
    }

    public class CTable
    {
        public int nID;
        public int nStep;
        public int nStageNo;
        public int nStageID;
        public int nStepString;
        public int nPvpPoint;
        public int nGold;
        public float fGoldBonus;
        public float fDebuffValue;
        public string szIconName;
        public Category category;
    }

    bool loadComplate_ = false;
    Dictionary<int, CTable> m_vExpedition_List = new Dictionary<int, CTable>();

    private static ExpeditionTableManager instance_ = null;
    public static ExpeditionTableManager Instance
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
        while (!PatchManager.Instance.IsLoadComplate)
        {
            yield return null;
        }
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("expedition", cb);
    }

    public bool FindTableByID(int nID, out CTable table)
    {
        table = null;
        if (m_vExpedition_List == null)
        {
            return false;
        }

        return m_vExpedition_List.TryGetValue(nID, out table);
    }

    /// <summary>
    /// True when a marker with this position exists, so false once the last one is passed.
    /// </summary>
    public bool CheckExistStep(int nID)
    {
        if (m_vExpedition_List == null)
        {
            return false;
        }

        return m_vExpedition_List.ContainsKey(nID);
    }

    /// <summary>
    /// The first marker of the given class (1-based).
    /// </summary>
    public bool FindExpeditionTebleByStep(int nStep, out CTable table)
    {
        table = null;
        if (m_vExpedition_List == null)
        {
            return false;
        }

        foreach (CTable value in m_vExpedition_List.Values)
        {
            if (value.nStep.Equals(nStep) && (table == null || value.nID < table.nID))
                table = value;
        }

        return table != null;
    }

    /// <summary>
    /// The highest class that an arena score of pvpPoint reaches. False when the score is below
    /// every class.
    /// </summary>
    public bool FindExpeditionClass(int pvpPoint, out CTable table)
    {
        table = null;
        if (m_vExpedition_List == null)
        {
            return false;
        }

        foreach (CTable value in m_vExpedition_List.Values)
        {
            if (value.nPvpPoint > pvpPoint)
                continue;

            if (table == null || value.nStep > table.nStep || (value.nStep.Equals(table.nStep) && value.nID < table.nID))
                table = value;
        }

        return table != null;
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        m_vExpedition_List.Clear();

        int category;

        foreach (int onekey in table.Line.Keys)
        {
            CTable tbl = new CTable();

            table.GetInt(out tbl.nID, onekey, "nID", false);
            table.GetInt(out tbl.nStep, onekey, "nStep", false);
            table.GetInt(out tbl.nStageNo, onekey, "nStageNo", false);
            table.GetInt(out tbl.nStageID, onekey, "nStageID", false);
            table.GetInt(out tbl.nStepString, onekey, "nStepString", false);
            table.GetInt(out tbl.nPvpPoint, onekey, "nPvpPoint", false);
            table.GetInt(out tbl.nGold, onekey, "nGold", false);
            table.GetFloat(out tbl.fGoldBonus, onekey, "fGoldBonus", false);
            table.GetFloat(out tbl.fDebuffValue, onekey, "fDebuffValue", false);
            table.GetString(out tbl.szIconName, onekey, "szIconName", false);

            table.GetInt(out category, onekey, "nCategory", false);
            tbl.category = (Category)category;

            m_vExpedition_List.Add(tbl.nID, tbl);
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
        m_vExpedition_List = null;
    }
}
