/*
 * Loads the "stage" table, after the patch step completes, into a static dictionary of CTable
 * records keyed by stage ID, and looks them up by ID. Text fields are converted while loading: the
 * category string becomes a Category value, the '#'-separated spawn pattern becomes a list of
 * RespawnPatternSet flags, and BGM names are lowercased with an .ogg suffix. Because the
 * dictionary is static, every instance shares it. OnDestroy nulls it and the load callback
 * recreates it when null. Callers should check IsLoadComplate before FindStageIDTable, which only
 * sees entries already added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageTableManager : MonoBehaviour
{
    static StageTableManager _instance = null;
    /// <summary>
    /// Static and never cleared on load, so a row whose id is already present keeps the earlier
    /// entry.
    /// </summary>
    static Dictionary<int, CTable> stage_table_ = new Dictionary<int, CTable>();
    public const int BATTLE_SWORD_COUNT = 2;
    /// <summary>
    /// Size of every middleBossIDGroup array and the index at which GetMidBossID wraps.
    /// </summary>
    private const int MID_BOSS_COUNT = 2;

    // 스테이지 정보
    public enum StageLevelLimit
    {
        /// <summary>
        /// Each type's limit is its Const.Stage type number scaled by 10000, and
        /// StageSelectTableManager passes these values to ClientDataManager; Type_End is one past
        /// Type_Legend.
        /// </summary>
        Type_None = -1,
        Type_Normal = Const.Stage.TYPE_NORMAL * 10000,
        Type_Hero = Const.Stage.TYPE_HERO * 10000,
        Type_Legend = Const.Stage.TYPE_LEGEND * 10000,     
        Type_End,
    }

    public static StageTableManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Set during load to the id of the last row read with nDivision above 0; stays 0 if there is
    /// none.
    /// </summary>
    private int divisionStageID;

    public int GetDivisingStageID
    {
        get
        {
            // While the field is 0, the dictionary is scanned and the first entry with
            // divisionCheck above 0 is returned, in the dictionary's enumeration order; returns 0
            // if none.
            if (divisionStageID.Equals(0))
            {
                foreach (CTable element in stage_table_.Values)
                {
                    if (element.divisionCheck > 0)
                        return element.id;
                }
            }

            return divisionStageID;
        }
    }

    // category
    public enum Category
    {
        NONE = -1,
        TUTORIAL = 0,
        NORMAL,
        INFINITE,
        PVP33,
        PVP_TEST,
        EXPEDITION,
        TIME_ATTACK,
        BOSS_ATTACK,
        END
    }


    // battleCharacter id
    public struct RespawnMonsterTypeID
    {
        public int powerTypeMonsterID;
        public int speedTypeMonsterID;
        public int magicTypeMonsterID;
    }

    // respawn pattern
    public struct RespawnPatternSet
    {
        public bool isPowerType;
        public bool isSpeedType;
        public bool isMagicType;
    }

    // stageTable 정보
    public class CTable
    {
        /// <summary>
        /// One stage row; fields are filled once during load, and midBossIndex is the only one
        /// changed afterwards, by GetMidBossID.
        /// </summary>
        public int id;                                                      // key값
        public int level;
        public int battlePower;                                             // 스테이지 권장 전투력
        public int nDest;
        public int nStageDest;

        /// <summary>
        /// Left at the enum default, TUTORIAL, when the row's category string is not recognised.
        /// </summary>
        public Category category;

        public string[] sectionPath;                                        // 섹션 경로

        public string bossSectionPath;                                          // 보스 섹션 경로

        public RespawnMonsterTypeID normalMonsterID;                        // 일반 몬스터 타입ID
        public RespawnMonsterTypeID specialMonsteID;                        // 특수 몬스터 타입ID
        public RespawnMonsterTypeID elitMonsterID;                          // 엘리트 몬스터 타입ID

        public int[] middleBossIDGroup;
        public int bossID;                                                  // 보스 캐릭터ID

        public int sectionNum;                                              // 총 섹션갯수

        public List<RespawnPatternSet> respawnPatternsSet;                  // 몬스터 출연 패턴 조합

        public string backgroundImg;                                        // 백그라운드

        public string sectionBGM;                                           // 일반섹션 BGM
        public string bossSectionBGM;                                       // 보스섹션 BGM
        
        public int divisionCheck;
        public int normalMob_Gold;                                          // 일반몹 골드 획득값
        public int elitMob_Gold;                                            // 엘리트몹 골드 획득값


        private int midBossIndex;


        public CTable()
        {
        }

        /// <summary>
        /// Copies fields shallowly: sectionPath, middleBossIDGroup and respawnPatternsSet refer to
        /// the same array or list as the source. midBossIndex is reset so the copy's mid-boss
        /// rotation starts at slot 0.
        /// </summary>
        public CTable(CTable table)
        {
            this.id = table.id;
            this.level = table.level;
            this.battlePower = table.battlePower;
            this.nDest = table.nDest;
            this.nStageDest = table.nStageDest;
            this.category = table.category;
            this.sectionPath = table.sectionPath;
            this.bossSectionPath = table.bossSectionPath;
            this.normalMonsterID = table.normalMonsterID;
            this.specialMonsteID = table.specialMonsteID;
            this.elitMonsterID = table.elitMonsterID;
            this.middleBossIDGroup = table.middleBossIDGroup;
            this.bossID = table.bossID;
            this.sectionNum = table.sectionNum;
            this.respawnPatternsSet = table.respawnPatternsSet;
            this.backgroundImg = table.backgroundImg;
            this.sectionBGM = table.sectionBGM;
            this.bossSectionBGM = table.bossSectionBGM;
            this.divisionCheck = table.divisionCheck;
            this.normalMob_Gold = table.normalMob_Gold;
            this.elitMob_Gold = table.elitMob_Gold;

            this.midBossIndex = 0;
        }

        /// <summary>
        /// A getter with a side effect: each read moves midBossIndex. From a fresh index it returns
        /// slots 0 and 1. The third read sees the index equal to MID_BOSS_COUNT, resets it to 0 and
        /// returns slot 0 without advancing, so the fourth read returns slot 0 again. Returns -1
        /// only when the array is null.
        /// </summary>
        public int GetMidBossID
        {
            get
            {
                if (this.middleBossIDGroup == null)
                    return -1;

                int retBossID = middleBossIDGroup[midBossIndex.Equals(MID_BOSS_COUNT) ? midBossIndex = 0 : midBossIndex++];
                return retBossID;
            }
        }

        ~CTable()
        {
            sectionPath = null;
            respawnPatternsSet = null;
        }
    }
    
    

    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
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

    private IEnumerator LoadTable()
    {
        // Polls once per frame until patching is done; the table is not requested before then.
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;

        TableManager.LoadComplateCB cbLoadComplate = new TableManager.LoadComplateCB(TableListLoadComplateCB);

        TableManager.Instance.AddTable("stage", cbLoadComplate);
    }

    /// <summary>
    /// Returns false with table null when OnDestroy has nulled the dictionary or the id is absent.
    /// </summary>
    public bool FindStageIDTable(int nID, out CTable table)
    {
        table = null;

        if (null == stage_table_)
        {
            return false;
        }

        return stage_table_.TryGetValue(nID, out table);
    }

    /// <summary>
    /// Called by TableManager with the parsed table. Each row is converted into a CTable and added
    /// under its id. Existing entries are not removed, so a reload keeps earlier rows. The table is
    /// then released, and loadComplate_ is set last.
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        string respawnPatternField = string.Empty;
        string categoryStr = string.Empty;
        string[] respawnPatternsStr;

        RespawnPatternSet sepawnPatternSet;

        if (null == stage_table_)
            stage_table_ = new Dictionary<int, CTable>();

        foreach (int key in table.Line.Keys)
        {
            CTable tempTable = new CTable();

            table.GetInt(out tempTable.id, key, "nID", false                                              );
            table.GetInt(out tempTable.level, key, "nLevel", false                                              );
            table.GetInt(out tempTable.battlePower, key, "nRecomBP", false                                        );
            table.GetInt(out tempTable.nDest, key, "nDest", false                                         );
            table.GetInt(out tempTable.nStageDest, key, "nStageDest", false                                     );

            table.GetString(out categoryStr, key, "szCategory", false                                        );
            
            #region Const.CHAR_CATEGORY
            // Matching is exact and case-sensitive; PVP33AI maps to PVP_TEST, and an unmatched
            // string leaves the default category.
            switch (categoryStr)
            {
                case "TUTORIAL":
                    tempTable.category = Category.TUTORIAL;
                    break;

                case "NORMAL":
                    tempTable.category = Category.NORMAL;
                    break;

                case "INFINITE":
                    tempTable.category = Category.INFINITE;
                    break;

                case "PVP33":
                    tempTable.category = Category.PVP33;
                    break;

                case "PVP33AI":
                    tempTable.category = Category.PVP_TEST;
                    break;

                case "EXPEDITION":
                    tempTable.category = Category.EXPEDITION;
                    break;

                case "TIMEATTACK":
                     tempTable.category = Category.TIME_ATTACK;
                     break;
                case "BOSSATTACK":
                     tempTable.category = Category.BOSS_ATTACK;
                     break;
            }
            #endregion


            // szMap is split on '#' into one path per section.
            table.GetStringSplit(out tempTable.sectionPath, key, "szMap", false, '#'                                       );

            table.GetString(out tempTable.bossSectionPath, key, "szBossMap", false                                                );

            tempTable.normalMonsterID = new RespawnMonsterTypeID();
            table.GetInt(out tempTable.normalMonsterID.powerTypeMonsterID, key, "nNormalMob_P", false                                   );
            table.GetInt(out tempTable.normalMonsterID.speedTypeMonsterID, key, "nNormalMob_S", false                                   );
            table.GetInt(out tempTable.normalMonsterID.magicTypeMonsterID, key, "nNormalMob_M", false                                   );

            tempTable.specialMonsteID = new RespawnMonsterTypeID();
            table.GetInt(out tempTable.specialMonsteID.powerTypeMonsterID, key, "nSpecialMob_P", false                                  );
            table.GetInt(out tempTable.specialMonsteID.speedTypeMonsterID, key, "nSpecialMob_S", false                                  );
            table.GetInt(out tempTable.specialMonsteID.magicTypeMonsterID, key, "nSpecialMob_M", false                                  );

            tempTable.elitMonsterID = new RespawnMonsterTypeID();
            table.GetInt(out tempTable.elitMonsterID.powerTypeMonsterID, key, "nElitMob_P", false                                     );
            table.GetInt(out tempTable.elitMonsterID.speedTypeMonsterID, key, "nElitMob_S", false                                     );
            table.GetInt(out tempTable.elitMonsterID.magicTypeMonsterID, key, "nElitMob_M", false                                     );

            // Always MID_BOSS_COUNT slots, read from columns nMiddleBossMob_1 and
            // nMiddleBossMob_2.
            tempTable.middleBossIDGroup = new int[MID_BOSS_COUNT];
            for (int i = 0; i < MID_BOSS_COUNT; i++)
            {
                respawnPatternField = string.Format("nMiddleBossMob_{0}", (i + 1).ToString());
                table.GetInt(out tempTable.middleBossIDGroup[i], key, respawnPatternField, false                       );
            }

            table.GetInt(out tempTable.bossID, key, "nBossMob", false                                               );

            table.GetInt(out tempTable.sectionNum, key, "nSectionNum", false                                             );

            table.GetStringSplit(out respawnPatternsStr,key, "szSpawnPattern", false, '#'                             );

            tempTable.respawnPatternsSet = new List<RespawnPatternSet>();
            // One pattern per '#'-separated token, in column order.
            for (int i = 0; i < respawnPatternsStr.Length; i++)
            {
                this.SetRespawnPattern(respawnPatternsStr[i], out sepawnPatternSet);

                tempTable.respawnPatternsSet.Add(sepawnPatternSet);
            }

            table.GetString(out tempTable.backgroundImg, key, "szBackImg", false                                                 );

            table.GetString(out tempTable.sectionBGM, key, "szSectionBGM", false                                            );
            table.GetString(out tempTable.bossSectionBGM, key, "szBossSectionBGM", false                                        );
            // Example: a value of Stage01 becomes stage01.ogg.
            tempTable.sectionBGM = tempTable.sectionBGM.ToLower() + ".ogg";
            tempTable.bossSectionBGM = tempTable.bossSectionBGM.ToLower() + ".ogg";
            
            table.GetInt(out tempTable.divisionCheck, key, "nDivision", false                                        );
            // Later rows overwrite earlier ones, so the last division row read wins.
            if(tempTable.divisionCheck > 0)
            {
                divisionStageID = tempTable.id;
            }
            table.GetInt(out tempTable.normalMob_Gold, key, "nNormalMob_Gold", false                                   );
            table.GetInt(out tempTable.elitMob_Gold, key, "nElitMob_Gold", false                                     );
            

            // Dictionary.Add throws on a duplicate key; the error is logged and the first row for
            // that id stays.
            try
            {
                stage_table_.Add(tempTable.id, tempTable);
            }
            catch
            {
                MagiDebug.LogError(string.Format("StageTable id key already {0}",tempTable.id));
            }
        }

        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        TableManager.Instance.RemoveTable(table.Name);


        loadComplate_ = true;
    }

    /// <summary>
    /// Any token other than the seven listed leaves all three flags false, the struct default.
    /// </summary>
    private void SetRespawnPattern(string spawnStr, out RespawnPatternSet pattern)
    {
        pattern = new RespawnPatternSet();

        switch (spawnStr)
        {
            case "P":
                pattern.isPowerType = true;
                pattern.isSpeedType = false;
                pattern.isMagicType = false;
                break;
            case "S":
                pattern.isPowerType = false;
                pattern.isSpeedType = true;
                pattern.isMagicType = false;
                break;
            case "M":
                pattern.isPowerType = false;
                pattern.isSpeedType = false;
                pattern.isMagicType = true;
                break;
            case "PS":
                pattern.isPowerType = true;
                pattern.isSpeedType = true;
                pattern.isMagicType = false;
                break;
            case "PM":
                pattern.isPowerType = true;
                pattern.isSpeedType = false;
                pattern.isMagicType = true;
                break;
            case "SM":
                pattern.isPowerType = false;
                pattern.isSpeedType = true;
                pattern.isMagicType = true;
                break;
            case "PSM":
                pattern.isPowerType = true;
                pattern.isSpeedType = true;
                pattern.isMagicType = true;
                break;
        }
    }

    /// <summary>
    /// Nulling the static dictionary makes FindStageIDTable return false until a new load recreates
    /// it.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        stage_table_ = null;
    }
}
