using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "chainbreak", the team set effects: a team holding a character of every listed group gets
/// the row's chain-break skill.
/// </summary>
public class ChainBreakTableManager : MonoBehaviour
{
    private static ChainBreakTableManager instance_ = null;
    public static ChainBreakTableManager Instance { get { return instance_; } }


    public class SetEffect
    {
        /// <summary>
        /// The character shown for this member.
        /// </summary>
        public int characterID;
        /// <summary>
        /// The character group a team member must belong to.
        /// </summary>
        public int groupID;
    }

    public class STable
    {
        public int id;
        public int skillID;
        public int shortDescStringID;
        public int descStringID;
        public List<SetEffect> setEffectGroup;

        /// <summary>
        /// True when every group of the set is in groupIDArray.
        /// </summary>
        public bool CheckGroupID(int[] groupIDArray)
        {
            for (int i = 0; i < setEffectGroup.Count; i++)
            {
                if (Array.IndexOf(groupIDArray, setEffectGroup[i].groupID) < 0)
                    return false;
            }

            return true;
        }
    }


    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    private Dictionary<int, STable> table_ = new Dictionary<int, STable>();


    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private IEnumerator LoadTable()
    {
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;

        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("chainbreak", cb);
    }

    /// <summary>
    /// The set whose group ids add up to teamGroupID and are all in groupIDArray.
    /// </summary>
    public bool FindTable(int teamGroupID, int[] groupIDArray, out STable table)
    {
        table = null;
        if (table_ == null)
            return false;

        foreach (STable stable in table_.Values)
        {
            int sum = 0;
            for (int i = 0; i < stable.setEffectGroup.Count; i++)
            {
                sum += stable.setEffectGroup[i].groupID;
            }

            if (sum.Equals(teamGroupID) && stable.CheckGroupID(groupIDArray))
            {
                table = stable;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Replaces list's contents with every set, in table order.
    /// </summary>
    public bool GetCharacterSetEffectList(ref List<STable> list)
    {
        list.Clear();
        if (table_ == null)
            return false;

        list.AddRange(table_.Values);
        return list.Count > 0;
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        int[] characterID;
        int[] groupID;

        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            stable.id = key;
            table.GetInt(out stable.skillID, key, "nSkillID", false);
            table.GetInt(out stable.shortDescStringID, key, "nShortDescString", false);
            table.GetInt(out stable.descStringID, key, "nDescString", false);
            table.GetIntSplit(out characterID, key, "szCharacterID", false, '#');
            table.GetIntSplit(out groupID, key, "szGroupID", false, '#');

            stable.setEffectGroup = new List<SetEffect>();
            for (int i = 0; i < characterID.Length && i < groupID.Length; i++)
            {
                SetEffect setEffect = new SetEffect();
                setEffect.characterID = characterID[i];
                setEffect.groupID = groupID[i];
                stable.setEffectGroup.Add(setEffect);
            }

            table_.Add(key, stable);
        }

        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        table_ = null;
    }
}
