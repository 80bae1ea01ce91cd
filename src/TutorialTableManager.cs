using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "tutorial" table: one row per tutorial step, keyed by the step number, naming the
/// event sequence it plays and what finishing it reports to the server.
/// </summary>
public class TutorialTableManager : MonoBehaviour
{
    /// <summary>
    /// Values are the table's nEventType numbers. A scenario step reports the step number; any
    /// other value is a ContentActiveTableManager.ActiveContents id that the step unlocks.
    /// </summary>
    public enum EventType
    {
        Type_Scenario = -1,
    }

    public class STable
    {
        public int id;
        public EventType eventType;
        public int eventID;
        public int chapterTitleStringID;
    }

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vTutorial_List = new Dictionary<int, STable>();

    private static TutorialTableManager instance_ = null;
    public static TutorialTableManager Instance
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
        TableManager.Instance.AddTable("tutorial", cb);
    }

    public bool FindTable(int step, out STable table)
    {
        table = null;
        if (m_vTutorial_List == null)
        {
            return false;
        }

        return m_vTutorial_List.TryGetValue(step, out table);
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        m_vTutorial_List.Clear();

        int tmp;

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.id, onekey, "nID", false);
            table.GetInt(out tmp, onekey, "nEventType", false);
            tbl.eventType = (EventType)tmp;
            table.GetInt(out tbl.eventID, onekey, "nEventID", false);
            table.GetInt(out tbl.chapterTitleStringID, onekey, "nChapterTitleString", false);

            m_vTutorial_List.Add(tbl.id, tbl);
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
        m_vTutorial_List = null;
    }
}
