/*
 * Loads the "stageselect" table into section records once the patch step reports completion, and
 * answers stage-navigation queries over them. Each row becomes an STable with m_nStageMax stage-ID
 * slots and parallel lists of each slot's neighbouring IDs. Every row goes into one list of all
 * sections, and rows with group 1, 2 or 3 also go into the normal, hero or legend list. The Find
 * methods walk these lists to locate a stage's section and its next or previous stage. When the
 * current section has no neighbour they cross into the section named by nNext or nPrevious.
 * Callers should wait for IsLoadComplate before querying, since the lists stay empty until the
 * load callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class StageSelectTableManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after
    /// destruction.
    /// </summary>
    private static StageSelectTableManager instance_ = null;
    public static StageSelectTableManager Instance { get { return instance_; } }




    /// <summary>
    /// Set only at the end of TableListLoadComplateCB, after every list is filled.
    /// </summary>
    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    /// <summary>
    /// Number of stage slots read per row; every STable gets exactly this many entries in each of
    /// its three ID lists, zeros included.
    /// </summary>
    private int m_nStageMax         = 10;
    private int m_NormalGroup_Start_ID = 1000;
    private int m_HeroGroup_Start_ID = 2000;
    private int m_LegendGroup_Start_ID = 3000;


    /// <summary>
    /// Holds every row in load order, including rows whose group is not 1 to 3; the three lists
    /// below hold the same STable objects, split by nGroup.
    /// </summary>
    private List<STable> m_vAllStage    = new List<STable>();
    private List<STable> m_vNormalStage = new List<STable>();
    private List<STable> m_vHeroStage   = new List<STable>();
    private List<STable> m_vLegendStage = new List<STable>();

    /// <summary>
    /// Values match the nGroup numbers the load callback uses to sort rows; the int properties
    /// below expose them for comparison against plain ints.
    /// </summary>
    public enum StageLevelGroup
    {
        NormalGroup = 1,
        HeroGroup = 2,
        LegendGroup = 3
    }

    public int NormalGroup
    {
        get
        {
            return ((int)StageLevelGroup.NormalGroup);
        }
    }
    public int HeroGroup
    {
        get
        {
            return ((int)StageLevelGroup.HeroGroup);
        }
    }
    public int LegendGroup
    {
        get
        {
            return ((int)StageLevelGroup.LegendGroup);
        }
    }

    public int NormalGroup_Start_ID
    {
        get
        {
            return m_NormalGroup_Start_ID;
        }
    }
    public int HeroGroup_Start_ID
    {
        get
        {
            return m_HeroGroup_Start_ID;
        }
    }
    public int LegendGroup_Start_ID
    {
        get
        {
            return m_LegendGroup_Start_ID;
        }
    }

    void Awake()
    {
        instance_ = this;
    }

    // Use this for initialization
    void Start()
    {
        // Loading runs in a coroutine because it must wait for the patch step first.
        StartCoroutine("LoadTable");
    }

    private IEnumerator LoadTable()
    {
        // Polls once per frame until patching is done; the table is not requested before then.
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;

        TableManager.LoadComplateCB cbLoadComplate = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        // TableManager later calls TableListLoadComplateCB with the parsed table; nothing is read
        // here.
        TableManager.Instance.AddTable("stageselect", cbLoadComplate);
    }


    /// <summary>
    /// One row of the table, describing a world-map section. nStageID, nNextStageID and
    /// nPrevStageID are parallel: index c holds slot c's stage ID and the IDs in slots c+1 and c-1
    /// of the same row, with 0 meaning an empty slot. nNext and nPrevious hold the nID of a
    /// neighbouring section, not a stage ID.
    /// </summary>
    public class STable
    {
        public int nID;
        public int nGroup;
        public Vector3 vWorldPosition;
        public string szWorldSectionName;
        public int nStageGroupID;
        /// <summary>
        /// Counts only slots with a positive stage ID, unlike nStageID.Count, which is always the
        /// full slot count.
        /// </summary>
        public int nStageItemCount;
        public int nStageGroupName;
        public int nPrevious;
        public int nNext;
        public List<int> nStageID                   = new List<int>();
        public List<int> nNextStageID               = new List<int>();
        public List<int> nPrevStageID               = new List<int>();

        ~STable()
        {
            nStageID = null;
            nNextStageID = null;
            nPrevStageID = null;
        }
    }

    /// <summary>
    /// Reports whether a stage after nStageID exists, without saying which. It first scans sections
    /// matching both nGroup and nStageGroupID, and a positive next-slot ID there gives true.
    /// Otherwise it keeps the matched section's nNext and returns true if a section with that nID
    /// exists, since every loaded section has a non-empty nStageID list.
    /// </summary>
    public bool FindNextStageTable(int nGroup, int nStageGroupID, int nStageID)
    {
        if (m_vAllStage == null)
            return false;

        int         nNextStageSectionID = 0;
        int         nGetStageID = 0;
        int         nGetStageNext = 0;
        int         i = 0;
        int         c = 0;

        //  stageGroup
        for (i = 0; i < m_vAllStage.Count; ++i)
        {
            //group 체크
            if (nGroup != m_vAllStage[i].nGroup)
                continue;

            if (nStageGroupID != m_vAllStage[i].nStageGroupID)
                continue;

            for (c = 0; c < m_vAllStage[i].nStageID.Count; ++c)
            {
                nGetStageID = m_vAllStage[i].nStageID[c];
                nGetStageNext = m_vAllStage[i].nNextStageID[c];

                if (nGetStageID == nStageID)
                {
                    // Recorded even when the next slot is 0, so the search can fall through to the
                    // following section; a later match overwrites it.
                    nNextStageSectionID = m_vAllStage[i].nNext;
                    if (nGetStageNext > 0)
                        return true;
                }
            }
        }

        if (nNextStageSectionID > 0)
        {
            foreach(STable value in m_vAllStage)
            {
                if (value.nID == nNextStageSectionID)
                {
                    if (value.nStageID.Count > 0)
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Same search as the three-argument overload, but also returns the target. Example: a section
    /// with slots 101,102,0,... and nNext 7; asking for 101 yields 102 in the same section, while
    /// asking for 102 finds next 0, moves to section 7 and returns its slot 0 with that section's
    /// group ID and nGroup. nNextStageID is 0 whenever false is returned.
    /// </summary>
    public bool FindNextStageTable(int nGroup, int nStageGroupID, int nStageID,
                    out int nNextStageGroupID, out int nNextStageID, out int nNextStageType)
    {
        nNextStageID = 0;
        nNextStageGroupID = 0;
        nNextStageType = 0;

        if (m_vAllStage == null)
            return false;

        int         nNextStageSectionID = 0;
        int         nGetStageID = 0;
        int         nGetStageNext = 0;
        int         nGetNextStageGroupID = 0;
        int         nGetNextStageType = 0;
        int         i = 0;
        int         c = 0;

        //  stageGroup
        for (i = 0; i < m_vAllStage.Count; ++i)
        {
            //group 체크
            if (nGroup != m_vAllStage[i].nGroup)
                continue;

            if (nStageGroupID != m_vAllStage[i].nStageGroupID)
                continue;

            for (c = 0; c < m_vAllStage[i].nStageID.Count; ++c)
            {
                nGetStageID = m_vAllStage[i].nStageID[c];
                nGetStageNext = m_vAllStage[i].nNextStageID[c];
                // Read for every slot but only copied into the outs when the stage ID matches.
                nGetNextStageGroupID = m_vAllStage[i].nStageGroupID;
                nGetNextStageType = m_vAllStage[i].nGroup;

                if (nGetStageID == nStageID)
                {
                    nNextStageSectionID = m_vAllStage[i].nNext;
                    nNextStageID = nGetStageNext;
                    nNextStageGroupID = nGetNextStageGroupID;
                    nNextStageType = nGetNextStageType;

                    if (nNextStageID > 0)
                        return true;
                }
            }
        }

        if (nNextStageSectionID > 0)
        {
            foreach(STable value in m_vAllStage)
            {
                if (value.nID == nNextStageSectionID)
                {
                    if (value.nStageID.Count > 0)
                    {
                        // Enters the next section at its first slot, even if that slot holds 0.
                        nNextStageID = value.nStageID[0];
                        nNextStageGroupID = value.nStageGroupID;
                        nNextStageType = value.nGroup;
                        return true;
                    }
                    
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Backward counterpart of the first FindNextStageTable: checks the matched slot's
    /// previous-slot ID, then falls back to the section named by nPrevious.
    /// </summary>
    public bool FindPrevStageTable(int nGroup, int nStageGroupID, int nStageID)
    {
        if (m_vAllStage == null)
            return false;

        int         nPrevStageSectionID = 0;
        int         nGetStageID = 0;
        int         nGetStagePrev = 0;
        int         i = 0;
        int         c = 0;

        //  stageGroup
        for (i = 0; i < m_vAllStage.Count; ++i)
        {
            //group 체크
            if (nGroup != m_vAllStage[i].nGroup)
                continue;

            if (nStageGroupID != m_vAllStage[i].nStageGroupID)
                continue;

            for (c = 0; c < m_vAllStage[i].nStageID.Count; ++c)
            {
                nGetStageID = m_vAllStage[i].nStageID[c];
                nGetStagePrev = m_vAllStage[i].nPrevStageID[c];

                if (nGetStageID == nStageID)
                {
                    // Recorded even when the previous slot is 0, so the search can fall through to
                    // the section before.
                    nPrevStageSectionID = m_vAllStage[i].nPrevious;
                    if (nGetStagePrev > 0)
                        return true;
                }
            }
        }

        if (nPrevStageSectionID > 0)
        {
            foreach(STable value in m_vAllStage)
            {
                if (value.nID == nPrevStageSectionID)
                {
                    if (value.nStageID.Count > 0)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Backward counterpart of the out overload of FindNextStageTable; nPrevStageID is 0 whenever
    /// false is returned.
    /// </summary>
    public bool FindPrevStageTable(int nGroup, int nStageGroupID, int nStageID,
        out int nPrevStageGroupID, out int nPrevStageID, out int nPrevStageType)
    {
        nPrevStageGroupID = 0;
        nPrevStageID = 0;
        nPrevStageType = 0;

        if (m_vAllStage == null)
            return false;

        int         nPrevStageSectionID = 0;
        int         nGetStageID = 0;
        int         nGetStagePrev = 0;
        int         nGetPrevStageGroupID = 0;
        int         nGetPrevStageType = 0;
        int         i = 0;
        int         c = 0;

        //  stageGroup
        for (i = 0; i < m_vAllStage.Count; ++i)
        {
            //group 체크
            if (nGroup != m_vAllStage[i].nGroup)
                continue;

            if (nStageGroupID != m_vAllStage[i].nStageGroupID)
                continue;

            for (c = 0; c < m_vAllStage[i].nStageID.Count; ++c)
            {
                nGetStageID = m_vAllStage[i].nStageID[c];
                nGetStagePrev = m_vAllStage[i].nPrevStageID[c];
                nGetPrevStageGroupID = m_vAllStage[i].nStageGroupID;
                nGetPrevStageType = m_vAllStage[i].nGroup;

                if (nGetStageID == nStageID)
                {
                    nPrevStageSectionID = m_vAllStage[i].nPrevious;
                    nPrevStageID = nGetStagePrev;
                    nPrevStageGroupID = nGetPrevStageGroupID;
                    nPrevStageType = nGetPrevStageType;

                    if (nPrevStageID > 0)
                        return true;
                }
            }
        }

        if (nPrevStageSectionID > 0)
        {
            foreach(STable value in m_vAllStage)
            {
                if (value.nID == nPrevStageSectionID)
                {
                    if (value.nStageID.Count > 0)
                    {
                        // Moving backward into another section enters at its last filled slot.
                        int iIdx_Last = Mathf.Max(0, value.nStageID.FindLastIndex(a => a > 0));
                        // FindLastIndex gives -1 when no slot is positive, and Mathf.Max clamps
                        // that to slot 0. Example: slots 201,202,203,0,... give index 2 and stage
                        // 203.
                        nPrevStageID = value.nStageID[iIdx_Last];
                        nPrevStageGroupID = value.nStageGroupID;
                        nPrevStageType = value.nGroup;
                        return true;
                    }
                    
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first section, in load order, whose slots contain stageID, regardless of group.
    /// Because empty slots hold 0, passing 0 matches the first section that has any empty slot.
    /// </summary>
    public bool FindStageTable(int stageID, out STable table)
    {
        table = null;

        if (m_vAllStage == null)
            return false;


        for (int i = 0; i < m_vAllStage.Count; i++)
        {
            for (int j = 0; j < m_vAllStage[i].nStageID.Count; j++)
            {
                if (m_vAllStage[i].nStageID[j].Equals(stageID))
                {
                    table = m_vAllStage[i];
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// stageType 1, 2 and 3 select the normal, hero and legend lists, the same numbers as
    /// StageLevelGroup; any other value returns false with table null.
    /// </summary>
    public bool FindStageTable(int stageType, int stageGroupID, out STable table)
    {
        table = null;

        if (stageType.Equals(1))
        {
            return FindValue(m_vNormalStage, stageGroupID, out table);
        }
        else if (stageType.Equals(2))
        {
            return FindValue(m_vHeroStage, stageGroupID, out table);
        }
        else if (stageType.Equals(3))
        {
            return FindValue(m_vLegendStage, stageGroupID, out table);
        }

        return false;
    }

    private bool FindValue(List<STable> list, int stageGroupID, out STable table)
    {
        // List.Find returns null when nothing matches, which becomes the false result; if several
        // sections share a group ID the first in the list wins.
        table = list.Find(a => a.nStageGroupID.Equals(stageGroupID));

        if (table == null)
            return false;

        return true;

    }

    /// <summary>
    /// Returns the ID in the last filled slot of the last section in a list chosen by stageType;
    /// for the normal type it returns the first slot of the first normal section instead. Throws if
    /// the chosen list is empty, which includes an unknown stageType.
    /// </summary>
    public int FindLastStageID(int stageType)
    {
        List<STable> list = new List<STable>(); 
        int stageGroup = 0;
        int stageLevel = 0;

        if (stageType.Equals(Const.Stage.TYPE_NORMAL))
            return m_vNormalStage[stageGroup].nStageID[stageLevel];

        else if (stageType.Equals(Const.Stage.TYPE_HERO))
            list = m_vNormalStage;

        else if (stageType.Equals(Const.Stage.TYPE_LEGEND))
            list = m_vHeroStage;

        stageGroup = list.Count - 1;

        // Same clamp as in FindPrevStageTable: a section with no positive slot yields slot 0.
        stageLevel = Mathf.Max(0, list[stageGroup].nStageID.FindLastIndex(a => a > 0));

        return list[stageGroup].nStageID[stageLevel];
    }

    /// <summary>
    /// Picks a level-limit value and a section list by stageType and asks ClientDataManager for the
    /// last cleared stage under that limit. A result of 0 is treated as nothing cleared and
    /// replaced by the first slot of the type's first section, so that list must not be empty.
    /// </summary>
    public int FindLastClearStageID(int stageType)
    {
        int stageLevelLimit = 0;
        List<STable> tableOfList = new List<STable>();

        if (stageType.Equals(Const.Stage.TYPE_NORMAL))
        {
            // The limit is the type constant times 10000, taken from
            // StageTableManager.StageLevelLimit.
            stageLevelLimit = (int)StageTableManager.StageLevelLimit.Type_Normal;
            tableOfList = m_vNormalStage;
        }
        
        else if (stageType.Equals(Const.Stage.TYPE_HERO))
        {
            stageLevelLimit = (int)StageTableManager.StageLevelLimit.Type_Hero;
            tableOfList = m_vHeroStage;
        }
        
        else if (stageType.Equals(Const.Stage.TYPE_LEGEND))
        {
            stageLevelLimit = (int)StageTableManager.StageLevelLimit.Type_Legend;
            tableOfList = m_vLegendStage;
        }

        int clearStageID = ClientDataManager.Instance.FindLastClearStageID(stageLevelLimit);
        
        if (clearStageID.Equals(0))
            return tableOfList[0].nStageID[0];
        else
            return clearStageID;
    }

    /// <summary>
    /// True when the player's last cleared stage equals what FindLastStageID gives for this type;
    /// always false for the normal type.
    /// </summary>
    public bool CheckNewStageLevel(int stageType)
    {
        int lastClearStageID = ClientDataManager.Instance.Get_Last_Stage_Clear();
        int lastStageID = 0;

        if (stageType.Equals(Const.Stage.TYPE_NORMAL))
        {
            return false;
        }
       
        lastStageID = FindLastStageID(stageType);

        if (lastClearStageID.Equals(lastStageID))
            return true;

        return false;
    }

    /// <summary>
    /// Returns 0 for any type other than the three known ones.
    /// </summary>
    public int GetDungeonTypeStringID(int stageType)
    {
        if (stageType.Equals(Const.Stage.TYPE_NORMAL))
            return 1150002;
        else if (stageType.Equals(Const.Stage.TYPE_HERO))
            return 1150003;
        else if (stageType.Equals(Const.Stage.TYPE_LEGEND))
            return 1150004;

        return 0;
    }

    /// <summary>
    /// Unknown types fall back to the disabled dropdown sprite.
    /// </summary>
    public string GetDungeonTypeSpriteName(int stageType)
    {
        if (stageType.Equals(Const.Stage.TYPE_NORMAL))
            return "Dropdown_enable_btn";
        else if (stageType.Equals(Const.Stage.TYPE_HERO))
            return "Dropdown_hero_btn";
        else if (stageType.Equals(Const.Stage.TYPE_LEGEND))
            return "Dropdown_Legend_btn";

        return "Dropdown_disable_btn";
    }

    /// <summary>
    /// Unknown types fall back to the plain title background.
    /// </summary>
    public string GetDungeonTitleSpriteName(int stageType)
    {
        if (stageType.Equals(Const.Stage.TYPE_NORMAL))
            return "MapTitle_nomal_bg";
        else if (stageType.Equals(Const.Stage.TYPE_HERO))
            return "MapTitle_hero_bg";
        else if (stageType.Equals(Const.Stage.TYPE_LEGEND))
            return "MapTitle_legend_bg";

        return "MapTitle_bg";
    }

    /// <summary>
    /// Called by TableManager once the table is parsed. Each row becomes an STable, is placed in
    /// the group list matching nGroup, and is then appended to m_vAllStage. The completion flags
    /// are set only after all rows are stored.
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        STable temp;

        m_vAllStage.Clear();

        foreach(int key in table.Line.Keys)
        {
            temp = new STable();
            table.GetInt(out temp.nID, key, "nID", false);
            table.GetInt(out temp.nGroup, key, "nGroup", false);
            // The position column is split on '#' into a Vector3.
            table.GetVectorSplit(out temp.vWorldPosition, key, "szWorldMapPosition", false, '#');
            table.GetString(out temp.szWorldSectionName, key, "szWorldMapName", false);
            table.GetInt(out temp.nStageGroupID, key, "nStageGroupID", false);
            table.GetInt(out temp.nStageGroupName, key, "nStageGroupName", false);
            table.GetInt(out temp.nPrevious, key, "nPrevious", false);
            table.GetInt(out temp.nNext, key, "nNext", false);

            temp.nStageItemCount = 0;

            // Fills the three parallel lists one slot at a time, so each ends with m_nStageMax
            // entries. Example: a row with nStageID00=101, nStageID01=102 and later slots 0 gives
            // nStageID 101,102,0,..., nNextStageID 102,0,..., nPrevStageID[1]=101, and
            // nStageItemCount 2.
            for (int ns = 0; ns < m_nStageMax; ns++)
            {
                int nStageID = 0;
                string strKeyID = string.Empty;
                // D2 pads the index to two digits, so slot 3 reads column nStageID03; the last
                // slot's next-key uses index m_nStageMax and slot 0's previous-key formats -1.
                strKeyID = string.Format("nStageID{0:D2}",ns);

                table.GetInt(out nStageID, key, strKeyID, false);

                temp.nStageID.Add(nStageID);
         

                if (nStageID > 0)
                {
                    temp.nStageItemCount++;
                }

                int nNextStageID = 0;
                strKeyID = string.Format("nStageID{0:D2}", (ns + 1));
                table.GetInt(out nNextStageID, key, strKeyID, false);

                temp.nNextStageID.Add(nNextStageID);

                int nPrevStageID = 0;
                strKeyID = string.Format("nStageID{0:D2}", (ns - 1));
                table.GetInt(out nPrevStageID, key, strKeyID, false);

                temp.nPrevStageID.Add(nPrevStageID);
            }


            if (temp.nGroup.Equals(1))
            {
                m_vNormalStage.Add(temp);
            }
            else if (temp.nGroup.Equals(2))
            {
                m_vHeroStage.Add(temp);
            }
            else if (temp.nGroup.Equals(3))
            {
                m_vLegendStage.Add(temp);
            }
            else
            {
                // Rows with another group are logged but still added to m_vAllStage below.
                MagiDebug.LogError(string.Format("NOT EXIST STAGE GROUP"));
            }

            m_vAllStage.Add(temp);
        }

        // LoadTableManager may be absent, so its flag is set only when an instance exists.
        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        // Releases the table from TableManager once its rows are copied; loadComplate_ is set
        // last, so it only turns true with the data in place.
        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    /// <summary>
    /// 현재 월드 섹션리스트.
    /// </summary>
    public List<STable> GetStageSectionList
    {
        get { return m_vAllStage; }
    }


    /// <summary>
    /// Returns the live list, not a copy, so changes by callers affect later lookups; returns null
    /// for an unknown group.
    /// </summary>
    public List<STable> GetStageGroupList(int stageGroup)
    {
        if (stageGroup.Equals(NormalGroup))
            return m_vNormalStage;
        else if (stageGroup.Equals(HeroGroup))
            return m_vHeroStage;
        else if (stageGroup.Equals(LegendGroup))
            return m_vLegendStage;

        return null;
    }

    /// <summary>
    /// Returns 0 when the groups are equal or when lastStageGroup is not in the chosen type's list.
    /// Otherwise current minus last is kept as is when its magnitude is 3 or more, and negated when
    /// smaller. Example: current 5, last 1 gives 4; current 3, last 2 gives -1.
    /// </summary>
    public int GetShortDistanceStageGroup(int type, int currentStageGroup, int lastStageGroup)
    {
        if (currentStageGroup.Equals(lastStageGroup))
            return 0;

        List<STable> list = new List<STable>();

        if (type.Equals(NormalGroup))
            list = m_vNormalStage;

        else if (type.Equals(HeroGroup))
            list = m_vHeroStage;

        else if (type.Equals(LegendGroup))
            list = m_vLegendStage;
        
        bool hasStage = list.Exists(a => a.nStageGroupID.Equals(lastStageGroup));

        if (hasStage == false)
            return 0;


        int distanceMain = currentStageGroup - lastStageGroup;

        int distance = 0;

        if (Mathf.Abs(distanceMain) >= 3)
            distance = distanceMain;
        else
            distance = -distanceMain;

        return distance;
    }
    /// <summary>
    /// Nulling m_vAllStage makes the FindNext, FindPrev and FindStageTable(int) null checks return
    /// false after destruction.
    /// </summary>
    void OnDestroy()
    {
        instance_ = null;
        m_vAllStage = null;
        m_vNormalStage = null;
        m_vHeroStage = null;
        m_vLegendStage = null;
    }
}
