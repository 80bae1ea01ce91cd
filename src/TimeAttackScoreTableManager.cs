using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "timeattackscore" table: the gold milestones of the time attack, each shown as a title
/// when the dropped gold reaches it.
/// </summary>
public class TimeAttackScoreTableManager : MonoBehaviour
{
    bool loadComplate_ = false;
    List<int> m_vGoldCount_List = new List<int>();

    private static TimeAttackScoreTableManager instance_ = null;
    public static TimeAttackScoreTableManager Instance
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
        TableManager.Instance.AddTable("timeattackscore", cb);
    }

    /// <summary>
    /// The gold milestones in table order. False when the table holds none.
    /// </summary>
    public bool GetTable(out List<int> goldCountList)
    {
        goldCountList = m_vGoldCount_List;
        return goldCountList != null && goldCountList.Count > 0;
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        m_vGoldCount_List.Clear();

        int gold;
        foreach (int onekey in table.Line.Keys)
        {
            table.GetInt(out gold, onekey, "nGold", false);
            m_vGoldCount_List.Add(gold);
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
        m_vGoldCount_List = null;
    }
}
