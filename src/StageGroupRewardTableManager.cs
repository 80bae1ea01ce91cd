/*
 * Loads the "stage_groupreward" table into a dictionary from group ID to reward ID once
 * PatchManager finishes. It offers two lookups: one returns the whole row and the other just its
 * reward ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageGroupRewardTableManager : MonoBehaviour
{
    public class STable
    {
        public int nID;
        public int nReward;
    };

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vStageGroupReward_List = new Dictionary<int, STable>();

    private static StageGroupRewardTableManager _instance = null;
    public static StageGroupRewardTableManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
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
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(this.TableListLoadComplateCB);
        TableManager.Instance.AddTable("stage_groupreward", cb);
    }

    public bool FindStageGroupRewardTable_ID(int nID, out STable table)
    {
        table = null;
        if (m_vStageGroupReward_List == null)
        {
            return false;
        }

        return m_vStageGroupReward_List.TryGetValue(nID, out table);
    }

	public int FindStageGroupRewardID(int groupID)
	{
		// Returns 0 both when the manager has been destroyed and when the group is missing, so a
		// caller cannot tell either case apart from a row whose nReward is 0.
		if( m_vStageGroupReward_List == null )
		{
			return 0;
		}

		STable stgroup_reward_table;
		if( m_vStageGroupReward_List.TryGetValue( groupID, out stgroup_reward_table ) )
		{
			return stgroup_reward_table.nReward;
		}

		return 0;
	}

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Clearing first lets a repeated load replace the rows.
        m_vStageGroupReward_List.Clear();

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.nID, onekey, "nID", false);
            table.GetInt(out tbl.nReward, onekey, "nReward", false);

            // Dictionary.Add throws on a repeated ID; the catch logs it and keeps the first row.
            try
            {
                m_vStageGroupReward_List.Add(tbl.nID, tbl);
            }
            catch
            {
                MagiDebug.LogError(string.Format("StageGroupRewardTable id key already {0}", tbl.nID));
            }
        }

        if (LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    public bool IsLoadComplate
    {
        get
        {
            return loadComplate_;
        }
    }

    void OnDestroy()
    {
        _instance = null;
        m_vStageGroupReward_List = null;
    }
}
