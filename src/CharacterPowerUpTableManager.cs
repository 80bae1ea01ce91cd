using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "character_powerup": one row per power-up level (0 and up) with the levels it adds to a
/// character's stats, the gold paid per exp point while at that level, and, per grade, the total
/// power-up exp that reaches it. A character of grade g can power up to g - 1.
/// </summary>
public class CharacterPowerUpTableManager : MonoBehaviour
{
    private static CharacterPowerUpTableManager instance_ = null;
    public static CharacterPowerUpTableManager Instance { get { return instance_; } }


    private class STable
    {
        public int addLevel;
        public float goldFactor;
        public long[] exp = new long[MAX_GRADE];
    }


    private const int MAX_GRADE = 6;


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
        TableManager.Instance.AddTable("character_powerup", cb);
    }

    /// <summary>
    /// Levels added to the character's stats at this power-up level; 0 for a level not in the table.
    /// </summary>
    public int GetPowerUpAddLevelValue(int powerUp)
    {
        STable stable;
        if (table_ == null || !table_.TryGetValue(powerUp, out stable))
            return 0;

        return stable.addLevel;
    }

    /// <summary>
    /// Gold per power-up exp point for a character at this power-up level.
    /// </summary>
    public float GetPowerUpAddGoldFactor(int powerUp)
    {
        STable stable;
        if (table_ == null || !table_.TryGetValue(powerUp, out stable))
            return 0f;

        return stable.goldFactor;
    }

    /// <summary>
    /// The power-up level that totalExp reaches for this grade, the exp gained inside that level
    /// and the exp the next level needs. At the cap (grade - 1) both exp values are the last
    /// level's step.
    /// </summary>
    public void GetPowerUpExp(long totalExp, int grade, out int powerUp, out long curExp, out long maxExp)
    {
        int maxPowerUp = grade - 1;

        powerUp = 0;
        for (int level = 1; level <= maxPowerUp; level++)
        {
            if (totalExp < GetLevelExp(level, grade))
                break;

            powerUp = level;
        }

        if (powerUp >= maxPowerUp)
        {
            maxExp = (maxPowerUp > 0) ? GetLevelExp(maxPowerUp, grade) - GetLevelExp(maxPowerUp - 1, grade) : 0;
            curExp = maxExp;
            return;
        }

        curExp = totalExp - GetLevelExp(powerUp, grade);
        maxExp = GetLevelExp(powerUp + 1, grade) - GetLevelExp(powerUp, grade);
    }

    private long GetLevelExp(int level, int grade)
    {
        STable stable;
        if (table_ == null || !table_.TryGetValue(level, out stable))
            return 0;

        if (grade < 1 || grade > MAX_GRADE)
            return 0;

        return stable.exp[grade - 1];
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            table.GetInt(out stable.addLevel, key, "nAddLevel", false);
            table.GetFloat(out stable.goldFactor, key, "fGoldFactor", false);
            for (int i = 0; i < MAX_GRADE; i++)
            {
                table.GetInt64(out stable.exp[i], key, string.Format("i64Exp{0:D2}", i + 1), false);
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
