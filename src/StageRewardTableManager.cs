/*
 * Combines two tables registered after PatchManager finishes. "stage_reward" fills a dictionary of
 * per-stage rows keyed by stage ID, and "stage_rewardlist" fills a list of reward entries, each
 * naming a stage. Each callback raises its own flag, and IsLoadComplete is true only when both
 * have run, in either order. FindStageRewardList merges a stage's goods entry with its list
 * entries, and FindStageRewardGearGrade reports which grades have a non-zero probability.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageRewardTableManager : MonoBehaviour
{
    public class SRewardTable
    {
        public int nStageID;
        public int nExp;
        public int nGold;

        public int nGoodsType;
        public int nGoodsCount;

        public int nStarTime00;
        public int nStarTime01;

        /// <summary>
        /// Holds one probability per item grade, sized from ClientDataManager.Instance.ItemMaxGrade
        /// when the row is loaded.
        /// </summary>
        public float[] probItemValue;

        ~SRewardTable()
        {
            probItemValue = null;
        }
    };

    public class SRewardListTable
    {
        public int nID;
        public int nStageID;
        public int nRewardID;
        public bool isCharacterReward;

        /// <summary>
        /// isCharacterReward stays false when the row's reward type column cannot be read.
        /// </summary>
        public SRewardListTable()
        {
            nID = 0;
            nStageID = 0;
            nRewardID = 0;
            isCharacterReward = false;
        }
    }

    bool loadRewardTableComplete_ = false;
    bool loadRewardListComplete_ = false;

    Dictionary<int, SRewardTable> m_vStageReward_Table = new Dictionary<int, SRewardTable>();
    List<SRewardListTable> m_vStageReward_List = new List<SRewardListTable>();

    private static StageRewardTableManager _instance = null;
    public static StageRewardTableManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool IsLoadComplete
    {
        get { return loadRewardTableComplete_ && loadRewardListComplete_; }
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
        TableManager.LoadComplateCB loadTableCompleteCB = new TableManager.LoadComplateCB(this.RewardTableLoadCompleteCB);
        TableManager.Instance.AddTable("stage_reward", loadTableCompleteCB);
        TableManager.LoadComplateCB loadListCompleteCB = new TableManager.LoadComplateCB(this.RewardListLoadCompleteCB);
        TableManager.Instance.AddTable("stage_rewardlist", loadListCompleteCB);
    }

    public bool FindStageRewardTable(int nID, out SRewardTable table)
    {
        table = null;
        // The dictionary is null only after OnDestroy, so lookups then return false.
        if (m_vStageReward_Table == null)
        {
            return false;
        }

        return m_vStageReward_Table.TryGetValue(nID, out table);
    }

    /// <summary>
    /// Clears the caller's list. It adds the stage's goods entry first when its count is non-zero,
    /// then the stage's list rows sorted by type ascending and value descending. Example:
    /// Type_Gear_Reward 5, Type_Character_Reward 3, Type_Character_Reward 9 become Type_Character_Reward 9, Type_Character_Reward 3, Type_Gear_Reward 5
    /// after the goods entry.
    /// </summary>
    public bool FindStageRewardList(int stageID, ref List<GoodsManager.GoodsPair> rewardPairList)
    {
        rewardPairList.Clear();

        SRewardTable tbl = null;
        if(FindStageRewardTable(stageID, out tbl))
        {
            // The goods entry is skipped when its count is 0 or the stage has no row; the stage's
            // list entries are still added.
            if(!tbl.nGoodsCount.Equals(0))
            {
                rewardPairList.Add(new GoodsManager.GoodsPair((ItemType)tbl.nGoodsType, tbl.nGoodsCount));
            }
        }

        //캐릭터, 아이템 정렬
        List<GoodsManager.GoodsPair> myGoodsPairList = new List<GoodsManager.GoodsPair>();
        // Scans every list entry, so the cost grows with the whole list, not just the stage's own
        // entries.
        for (int n = 0; n < m_vStageReward_List.Count; ++n)
        {
            if (m_vStageReward_List[n].nStageID.Equals(stageID))
            {
                // The reward ID is stored as the pair's value, and the flag picks the character
                // or gear reward type.
                myGoodsPairList.Add(new GoodsManager.GoodsPair(
                    m_vStageReward_List[n].isCharacterReward ? ItemType.Type_Character_Reward : ItemType.Type_Gear_Reward,
                    m_vStageReward_List[n].nRewardID));
            }
        }
        myGoodsPairList.Sort(delegate(GoodsManager.GoodsPair a, GoodsManager.GoodsPair b)
        {
            if (a.type < b.type) return -1;
            if (a.type > b.type) return 1;
            return b.value.CompareTo(a.value);
        });

        rewardPairList.AddRange(myGoodsPairList);

        // Returns true when at least one entry was added.
        return !rewardPairList.Count.Equals(0);
    }

    /// <summary>
    /// Reports the first and last grade, counted from 1, whose probability is non-zero. With
    /// probabilities 0, 0.5, 0.3 and 0 it gives "2" and "3". When every value is 0 both stay empty
    /// yet the result is true; only a null table returns false.
    /// </summary>
    public bool FindStageRewardGearGrade(SRewardTable table, out string firstGrade, out string lastGrade)
    {
        firstGrade = string.Empty;
        lastGrade = string.Empty;

        if (table == null)
            return false;

        for (int i = 0; i < table.probItemValue.Length; ++i)
        {
            if (!table.probItemValue[i].Equals(0f))
            {
                firstGrade = (i + 1).ToString();
                break;
            }
        }

        for(int i = table.probItemValue.Length - 1; i >= 0; --i)
        {
            if(!table.probItemValue[i].Equals(0f))
            {
                lastGrade = (i + 1).ToString();
                break;
            }
        }

        return true;
    }
    public void RewardTableLoadCompleteCB(MagiTable.Table table)
    {
        m_vStageReward_Table.Clear();

        float fProbItem = 0f;
        string strProbItem = string.Empty;

        foreach (int onekey in table.Line.Keys)
        {
            SRewardTable tbl = new SRewardTable();

            table.GetInt(out tbl.nStageID, onekey, "nStageID", false);
            table.GetInt(out tbl.nExp, onekey, "nExp", false);
            table.GetInt(out tbl.nGold, onekey, "nGold", false);

            table.GetInt(out tbl.nStarTime00, onekey, "nStarTime00", false);
            table.GetInt(out tbl.nStarTime01, onekey, "nStarTime01", false);

            table.GetInt(out tbl.nGoodsType, onekey, "nGoodsType_00", false);
            table.GetInt(out tbl.nGoodsCount, onekey, "nGoodsCount_00", false);

            tbl.probItemValue = new float[ClientDataManager.Instance.ItemMaxGrade];

            for (int i = 0; i < ClientDataManager.Instance.ItemMaxGrade; ++i)
            {
                fProbItem = 0f;
                // Column names start at fProbItem00, so with ItemMaxGrade 3 the columns are
                // fProbItem00, fProbItem01 and fProbItem02, which become grades 1 to 3 in
                // FindStageRewardGearGrade.
                strProbItem = string.Format("fProbItem{0:D2}", i);
                table.GetFloat(out fProbItem, onekey, strProbItem, false);

                tbl.probItemValue[i] = fProbItem;
            }

            m_vStageReward_Table.Add(tbl.nStageID, tbl);
        }

        // Unlike the list callback, this one does not set LoadTableManager.ActiveComplete.
        TableManager.Instance.RemoveTable(table.Name);
        loadRewardTableComplete_ = true;
    }

    public void RewardListLoadCompleteCB(MagiTable.Table table)
    {
        int nReward = 0;
        m_vStageReward_List.Clear();

        foreach (int onekey in table.Line.Keys)
        {
            SRewardListTable tbl = new SRewardListTable();

            table.GetInt(out tbl.nID, onekey, "nID", false);
            table.GetInt(out tbl.nStageID, onekey, "nStageID", false);
            table.GetInt(out tbl.nRewardID, onekey, "nRewardID", false);
            // A reward type of 0 marks a character reward and any other value a gear reward;
            // FindStageRewardList maps the flag to those two item types.
            if (table.GetInt(out nReward, onekey, "nRewardType", false))
            {
                tbl.isCharacterReward = nReward.Equals(0);
            }

            m_vStageReward_List.Add(tbl);
        }

        if (LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }
        
        TableManager.Instance.RemoveTable(table.Name);
        loadRewardListComplete_ = true;
    }

    void OnDestroy()
    {
        _instance = null;
        m_vStageReward_Table = null;
        m_vStageReward_List = null;
    }
}
