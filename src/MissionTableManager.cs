using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "mission" table: the definition of every mission (its category, what it counts, the
/// target and the reward), keyed by mission id.
/// </summary>
public class MissionTableManager : MonoBehaviour
{
    /// <summary>
    /// The mission panel's toggles follow these values (toggle i is category i), and so do the
    /// table's nCategory numbers.
    /// </summary>
    public enum MissionCategory
    {
        Type_Daily = 0,
        Type_Achievement = 1,
        Type_Story = 2,
    }

    /// <summary>
    /// What a mission counts; values are the table's nCode numbers.
    /// </summary>
    public enum MissionCode
    {
        Type_Adventure = 1,
        Type_Clear_Stage = 2,
        Type_Expedition = 3,
        Type_Clear_Conquest = 4,
        Type_Arena = 5,
        Type_Explore = 6,
        Type_Send_Heart = 7,
        // Counted by the server only; their rows have no shortcut.
        Type_Login = 8,
        Type_Change_Profile = 9,
    }

    /// <summary>
    /// Achievements scale their target and reward with the rank reached, up to limitRank (see
    /// MissionListItem.SetItem).
    /// </summary>
    public class STable
    {
        public int id;
        public MissionCategory category;
        public MissionCode code;
        public int conditionValue;
        public float addValue;
        public float addFactor;
        public int rewardType;
        public int rewardValue;
        public int limitRank;
        public bool isSticky;
        public int missionString;
        public int rewardString;
        public string iconName;
    }

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vMission_List = new Dictionary<int, STable>();

    private static MissionTableManager instance_ = null;
    public static MissionTableManager Instance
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
        TableManager.Instance.AddTable("mission", cb);
    }

    public bool FindTable(int id, out STable table)
    {
        table = null;
        if (m_vMission_List == null)
        {
            return false;
        }

        return m_vMission_List.TryGetValue(id, out table);
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        m_vMission_List.Clear();

        int tmp;

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.id, onekey, "nID", false);

            table.GetInt(out tmp, onekey, "nCategory", false);
            tbl.category = (MissionCategory)tmp;
            table.GetInt(out tmp, onekey, "nCode", false);
            tbl.code = (MissionCode)tmp;

            table.GetInt(out tbl.conditionValue, onekey, "nConditionValue", false);
            table.GetFloat(out tbl.addValue, onekey, "fAddValue", false);
            table.GetFloat(out tbl.addFactor, onekey, "fAddFactor", false);
            table.GetInt(out tbl.rewardType, onekey, "nRewardType", false);
            table.GetInt(out tbl.rewardValue, onekey, "nRewardValue", false);
            table.GetInt(out tbl.limitRank, onekey, "nLimitRank", false);

            // Only exactly 1 marks a sticky (time-limited) mission.
            table.GetInt(out tmp, onekey, "nSticky", false);
            tbl.isSticky = tmp.Equals(1);

            table.GetInt(out tbl.missionString, onekey, "nMissionString", false);
            table.GetInt(out tbl.rewardString, onekey, "nRewardString", false);
            table.GetString(out tbl.iconName, onekey, "szIconName", false);

            m_vMission_List.Add(tbl.id, tbl);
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
        m_vMission_List = null;
    }
}
