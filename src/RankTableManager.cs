/*
 * Keeps the rank table as a list of rows, each pairing a rank with a cumulative experience total.
 * It turns a player's accumulated experience into a rank, the progress within that rank and the
 * span of that rank. Start runs a coroutine that waits for PatchManager and then registers the
 * "rank" table with TableManager, whose callback fills the list and raises the load flag. Lookups
 * treat row i as rank i + 1, with totals rising from row to row. Set_Rank_Exp and
 * Set_Current_Rank_Exp write their results into ClientDataManager, while Get_Rank_Exp only returns
 * them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RankTableManager : MonoBehaviour
{
    public struct STable
    {
        public int nRank;
        public long i64Exp;
    };

    /// <summary>
    /// Rows are kept in the order the loader enumerates the table keys; every lookup indexes by
    /// position, so that order must match rank order.
    /// </summary>
    List<STable> table_ = new List<STable>();

    bool loadComplate_ = false;

    private static RankTableManager instance_ = null;
    public static RankTableManager Instance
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
        // The coroutine is started by its name, so renaming LoadTable means changing this string
        // as well.
        StartCoroutine("LoadTable");
    }

    IEnumerator LoadTable()
    {
        // Polls once per frame until PatchManager reports its load complete, so the table is
        // requested only after that point.
        while (!PatchManager.Instance.IsLoadComplate)
        {
            yield return null;
        }
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("rank", cb);
    }

    /// <summary>
    /// Appends one row per table key without clearing the list first. It then notifies
    /// LoadTableManager if one exists, removes the table from TableManager and finally raises the
    /// flag that IsLoadComplate exposes.
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.nRank, onekey, "nRank", true);
            table.GetInt64(out tbl.i64Exp, onekey, "i64Exp", true); 
            
            table_.Add(tbl);
        }

        if(LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    /// <summary>
    /// Returns the experience span of one rank and also writes it to nMaxExp. With row totals 100,
    /// 250 and 450, level 2 gives 250 - 100 = 150 and level 1 gives 100; a level below 1 or above
    /// the row count gives 0.
    /// </summary>
    public long GetMaxExp(int nLevel, out long nMaxExp)
    {
        nMaxExp = 0;
        if (nLevel < 1 || nLevel > table_.Count)
        {
            return nMaxExp;
        }
        int index = nLevel - 1;
        if (index > 0)
        {
            nMaxExp = table_[index].i64Exp - table_[index - 1].i64Exp;
        }
        else
        {
            nMaxExp = table_[index].i64Exp;
        }
        return nMaxExp;
    }

    /// <summary>
    /// Returns the same span as GetMaxExp except that level 1 returns 0, because the check requires
    /// a previous row. With totals 100 and 250, level 2 gives 150.
    /// </summary>
    public long Get_Level_MaxExp(int nLevel_)
    {
        if (table_.Count < nLevel_ || (nLevel_ - 2) < 0)
            return 0;

        return table_[nLevel_ - 1].i64Exp - table_[nLevel_ - 2].i64Exp;
    }

    // 누적 경험치를 가지고 현재 마스터 랭크 최대치, 레벨, 경험치를 설정
    // 경험치를 설정했을때 레벨이 바꼈나 여부를 반환
    public bool Set_Rank_Exp(long plusExp)
    {
        // Adds plusExp to the stored total and picks the first row whose total is at least that
        // sum. With totals 100, 250 and 450, a sum of 180 lands on row 1 with progress 80 and span
        // 150. A sum of exactly 250 still lands on row 1, with progress 150.
        int nRankSum = table_.Count;
        // 누적 경험치 
        long totalExp = ClientDataManager.Instance.OwnRankTotalExp + plusExp;

        int nLevel = 0;
        long nExp = 0;
        long nMaxExp = 0;
        bool bFinal = false;

        bool bLevelUp = false;
        bool bIsTable = false;

        for (int i = 0; i < nRankSum; i++)        // 레벨 테이블 전체 중
        {
            // 전체 경험치 테이블과 누적 경험치 비교
            if (table_[i].i64Exp >= totalExp)
            {
                bIsTable = true;

                // 레벨은 인덱스 + 1
                nLevel = table_[i].nRank;

                // This comparison runs before OwnRankLevel is overwritten below, so it reports
                // whether the new rank differs from the stored one.
                bLevelUp = !ClientDataManager.Instance.OwnRankLevel.Equals(nLevel);

                if (i > 0)
                {
                    nExp = totalExp - table_[i - 1].i64Exp;
                    nMaxExp = table_[i].i64Exp - table_[i - 1].i64Exp;
                }
                else
                {
                    nExp = totalExp;
                    nMaxExp = table_[i].i64Exp;
                }

                // Reaching the last rank (the row count or more) sets the maximum flag and zeroes
                // progress; the span stays that of the matched row.
                if (nLevel >= nRankSum)
                {
                    bFinal = true;
                    nExp = 0;
                }
                break;
            }
        }

        // 만렙
        if( !bIsTable )
        {
            // When the sum is above every total, the result is the last row's rank with zero
            // progress and the span between the last two rows, so this branch needs at least two
            // rows.
            nLevel = table_[nRankSum - 1].nRank;
            bLevelUp = !ClientDataManager.Instance.OwnRankLevel.Equals(nLevel);
            nExp = 0;
            nMaxExp = table_[nRankSum - 1].i64Exp - table_[nRankSum - 2].i64Exp;
            bFinal = true;
        }

        // 설정
        ClientDataManager.Instance.OwnRankTotalExp = totalExp;
        // The new total is stored even when the rank does not change.
        ClientDataManager.Instance.OwnRankExp = nExp;
        ClientDataManager.Instance.OwnRankMaxExp = nMaxExp;
        ClientDataManager.Instance.OwnRankLevel = nLevel;
        ClientDataManager.Instance.OwnRankMax = bFinal;

        return bLevelUp;
    }

    /// <summary>
    /// Runs the same lookup as Set_Rank_Exp but takes the accumulated total directly. It returns
    /// the results through the out parameters and stores them in ClientDataManager, but does not
    /// report a rank change.
    /// </summary>
    public void Set_Current_Rank_Exp(long nAccrueExp, out int nCurLevel, out long nCurExp, out long nCurMaxExp, out bool bIsMaxLevel)
    {
        int nRankSum = table_.Count;
        // 누적 경험치 

        nCurLevel = 0;
        nCurExp = 0;
        nCurMaxExp = 0;
        bIsMaxLevel = false;

        bool bIsTable = false;

        for (int i = 0; i < nRankSum; i++)        // 레벨 테이블 전체 중
        {
            // 전체 경험치 테이블과 누적 경험치 비교
            if (table_[i].i64Exp >= nAccrueExp)
            {
                bIsTable = true;

                // 레벨은 인덱스 + 1
                nCurLevel = table_[i].nRank;
                if (i > 0)
                {
                    nCurExp = nAccrueExp - table_[i - 1].i64Exp;
                    nCurMaxExp = table_[i].i64Exp - table_[i - 1].i64Exp;
                }
                else
                {
                    nCurExp = nAccrueExp;
                    nCurMaxExp = table_[i].i64Exp;
                }

                if (nCurLevel >= nRankSum)
                {
                    bIsMaxLevel = true;
                    nCurExp = 0;
                }
                break;
            }
        }

        // 만렙
        if (!bIsTable)
        {
            nCurLevel = table_[nRankSum - 1].nRank;
            nCurExp = 0;
            nCurMaxExp = table_[nRankSum - 1].i64Exp - table_[nRankSum - 2].i64Exp;
            bIsMaxLevel = true;
        }

        // 설정
        ClientDataManager.Instance.OwnRankTotalExp = nAccrueExp;
        ClientDataManager.Instance.OwnRankExp = nCurExp;
        ClientDataManager.Instance.OwnRankMaxExp = nCurMaxExp;
        ClientDataManager.Instance.OwnRankLevel = nCurLevel;
        ClientDataManager.Instance.OwnRankMax = bIsMaxLevel;
    }

    /// <summary>
    /// Computes the same values without storing them and uses a strict comparison. With totals 100,
    /// 250 and 450, an accumulated 250 lands on row 2, the last rank: progress 0, span 200 and the
    /// maximum flag set. Set_Rank_Exp would instead place that sum on row 1 with progress 150.
    /// </summary>
    public void Get_Rank_Exp(long nAccrueExp, out int nCurLevel, out long nCurExp, out long nCurMaxExp, out bool bIsMaxLevel)
    {
        int nRankSum = table_.Count;
        // 누적 경험치 

        nCurLevel = 0;
        nCurExp = 0;
        nCurMaxExp = 0;
        bIsMaxLevel = false;

        bool bIsTable = false;

        for (int i = 0; i < nRankSum; i++)        // 레벨 테이블 전체 중
        {
            // 전체 경험치 테이블과 누적 경험치 비교
            if (table_[i].i64Exp > nAccrueExp)
            {
                bIsTable = true;

                // 레벨은 인덱스 + 1
                nCurLevel = table_[i].nRank;
                if (i > 0)
                {
                    nCurExp = nAccrueExp - table_[i - 1].i64Exp;
                    nCurMaxExp = table_[i].i64Exp - table_[i - 1].i64Exp;
                }
                else
                {
                    nCurExp = nAccrueExp;
                    nCurMaxExp = table_[i].i64Exp;
                }

                if (nCurLevel >= nRankSum)
                {
                    bIsMaxLevel = true;
                    nCurExp = 0;
                }
                break;
            }
        }

        // 만렙
        if (!bIsTable)
        {
            nCurLevel = table_[nRankSum - 1].nRank;
            nCurExp = 0;
            nCurMaxExp = table_[nRankSum - 1].i64Exp - table_[nRankSum - 2].i64Exp;
            bIsMaxLevel = true;
        }
    }

    void OnDestroy()
    {
        // Clears the static reference so Instance returns null after this component is destroyed,
        // and drops the rows.
        instance_ = null;
        table_ = null;
    }
}
