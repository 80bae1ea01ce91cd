/*
 * Holds per-level rows, each with a cumulative experience total and six source values, in a fixed
 * array of 70 slots where slot n - 1 belongs to the row whose nID is n. After PatchManager
 * finishes, the "server_value" table is registered with TableManager, and its callback places each
 * row by ID. GetValue and Get_Src_Exp read a slot by level, and Get_Level_Exp turns an accumulated
 * total into a level, progress and span.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerValueTableManager : MonoBehaviour
{
    public class STable
    {
        public int nID;
        public long i64Exp;
        public int[] nSrcExp = new int[6];

        ~STable()
        {
            nSrcExp = null;
        }
    };

    /// <summary>
    /// Sets the size of the slot array; MAX_LEVEL_LIMIT bounds GetValue separately.
    /// </summary>
    const int MAX_COUNT = 70;

    const int MAX_LEVEL_LIMIT = 70;

    bool loadComplate_ = false;
    STable[] table_ = new STable[MAX_COUNT];

    private static ServerValueTableManager instance_ = null;
    public static ServerValueTableManager Instance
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
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(this.TableListLoadComplateCB);
        TableManager.Instance.AddTable("server_value", cb);
    }

    public bool GetValue(int nLevel, out STable stable)
    {
        stable = null;
        // Levels 1 to 70 pass this check; the returned slot is null if no row with that nID was
        // loaded.
        if (nLevel < 1 || nLevel > MAX_LEVEL_LIMIT)
        {
            return false;
        }
        stable = table_[nLevel - 1];
        return true;
    }

    public long Get_Level_MaxExp(int nLevel_)
    {
        // Level 1 and levels past the array length give 0. Level n gives the difference between
        // the totals of levels n and n - 1.
        if (table_.Length < nLevel_ || (nLevel_ - 2) < 0)
            return 0;

        return table_[nLevel_ - 1].i64Exp - table_[nLevel_ - 2].i64Exp;
    }
    
    public void Get_Level_Exp(long nAccrueExp, out int nCurLevel, out long nCurExp, out long nCurMaxExp)
    {
        nCurLevel = 0;
        nCurExp = 0;
        nCurMaxExp = 0;

        bool bIsTable = false;

        // Scans all 70 slots, so every slot must hold a row; the first total strictly above the
        // accumulated one picks the level. With totals 100 and 250, an accumulated 100 gives the
        // second slot's ID, progress 0 and span 150.
        for (int i = 0; i < MAX_COUNT; i++)        // 레벨 테이블 전체 중
        {
            // 전체 경험치 테이블과 누적 경험치 비교
            if (table_[i].i64Exp > nAccrueExp)
            {
                bIsTable = true;

                nCurLevel = table_[i].nID;
                if (i > 0)
                {
                    nCurExp = nAccrueExp - table_[i - 1].i64Exp ;
                    nCurMaxExp = table_[i].i64Exp - table_[i - 1].i64Exp ;
                }
                else
                {
                    nCurExp = nAccrueExp ;
                    nCurMaxExp = table_[i].i64Exp ;
                }
                break;
            }
        }

        // 만렙
        if (!bIsTable)
        {
            // Past the last total, the result is the last slot's ID, zero progress and the span
            // between the last two slots.
            nCurLevel = table_[MAX_COUNT-1].nID;
            nCurExp = 0;
            nCurMaxExp = table_[MAX_COUNT - 1].i64Exp - table_[MAX_COUNT - 2].i64Exp;
        }
    }

    public void Get_Src_Exp(int nLevel, int nGrade, out int nExp)
    {
        nExp = 0;
        if (nLevel < 1 || nLevel > 70)
            return;
        // nGrade counts from 1 and must be 1 to 6; grade 2 reads the second of the six values.
        nExp = table_[nLevel - 1].nSrcExp[nGrade-1];
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.nID, onekey, "nID", true);
            table.GetInt64(out tbl.i64Exp, onekey, "i64Exp", true);
            for(int j = 0; j < 6; ++j)
            {
                // Builds the column names nSrcExp01 through nSrcExp06.
                string compose = string.Format("nSrcExp{0:D2}", j + 1);
                table.GetInt(out tbl.nSrcExp[j], onekey, compose, true);
            }

            // A row's nID must be 1 to 70 to fit the array.
            table_[tbl.nID - 1] = tbl;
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
        table_ = null;
    }
}
