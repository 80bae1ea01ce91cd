/*
 * Loads the "characterskill" table once patching has finished and keeps each row as a CTable.
 * Start launches the LoadTable coroutine, which waits on PatchManager and then asks TableManager
 * for the table. TableListLoadComplateCB parses every row, turns three numbered column groups into
 * ESkillProperty entries, flags LoadTableManager, releases the raw table and sets IsLoadComplate.
 * FindSkillTable answers lookups, and CTable's two-argument constructor makes level-adjusted
 * copies. CheckSkillExist tells whether a skill index is available at a given grade.
 */
using System.Collections;
using System.Collections.Generic;
using MagiTable;
using MiniJSON;
using UnityEngine;

public class SkillTableManager : MonoBehaviour {
    /// <summary>
    /// The table.
    /// </summary>
    private Dictionary<int, CTable> table_ = new Dictionary<int, CTable>();

    private static SkillTableManager instance_ = null;

    /// <summary>
    /// Stays false until every row has been parsed, so lookups made before then can miss.
    /// </summary>
    private bool loadComplate_ = false;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static SkillTableManager Instance {
        get { return instance_; }
    }

    public bool IsLoadComplate {
        get { return loadComplate_; }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        instance_ = this;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
        // The coroutine is started by name, so renaming LoadTable means changing this string too.
        StartCoroutine("LoadTable");
    }

    /// <summary>
    /// Loads the table.
    /// </summary>
    /// <returns>The table.</returns>
    private IEnumerator LoadTable() {
        // Yields one frame per check and requests the table only after PatchManager reports
        // completion.
        while (!PatchManager.Instance.IsLoadComplate) {
            yield return null;
        }

        TableManager.LoadComplateCB loadComplateCB = TableListLoadComplateCB;
        TableManager.Instance.AddTable("characterskill", loadComplateCB);
    }

    /// <summary>
    /// Finds the skill table.
    /// </summary>
    /// <returns><c>true</c>, if skill table was found, <c>false</c> otherwise.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="ctable">Ctable.</param>
    public bool FindSkillTable(int id, out CTable ctable) {
        // On a miss, TryGetValue overwrites this with null, so callers get the empty instance only
        // when table_ has been cleared by OnDestroy.
        ctable = new CTable();
        if (table_ == null) {
            return false;
        }

        return table_.TryGetValue(id, out ctable);
    }

    /// <summary>
    /// Tables the list load complate cb.
    /// </summary>
    /// <param name="table">Table.</param>
    public void TableListLoadComplateCB(MagiTable.Table table) {
        foreach (int i in table.Line.Keys) {
            CTable cTable = new CTable();

            string szSkillType = string.Empty;
            string szCategory = string.Empty;
            int nTarget = 0;
            string szBaseStatus = string.Empty;
            float fValue = 0;
            float fAddValue = 0;
            float fDuration = 0;
            int nStringId = 0;
            string szEffectPath = string.Empty;
            ESkillProperty skillProperty;

            table.GetInt(out cTable.id, i, "nID");
            table.GetInt(out cTable.hitCount, i, "nHitCount");
            table.GetString(out szCategory, i, "szCategory");
            // Any value other than exactly "Active", including an empty string, is treated as
            // Passtive.
            if (szCategory.Equals("Active")) {
                cTable.category = ESkillCategory.Active;
            } else {
                cTable.category = ESkillCategory.Passtive;
            }
            table.GetInt(out cTable.nNameString, i, "nNameString");
            table.GetInt(out cTable.nDescString, i, "nDescString");
            table.GetString(out cTable.skillIcon, i, "szSkillIcon");
            table.GetFloat(out cTable.coolTime, i, "fCoolTime");
            table.GetFloat(out cTable.useCoolTime, i, "fUseCoolTime");
            table.GetFloat(out cTable.enemyUseCoolTime, i, "fEnemyUseCoolTime");
            table.GetFloat(out cTable.directingCameraValue, i, "fDirectingCamera");

            cTable.skillPropertyList = new List<ESkillProperty>();
            // Every row always gets three properties, read from columns with two-digit suffixes;
            // index 0 reads "szSkillType01" and index 2 reads "szSkillType03". A slot whose type
            // string matches no case in SetType still gets an entry, with type None.
            for (int index = 0; index < 3; index++) {
                table.GetString(out szSkillType, i, string.Format("szSkillType{0:D2}",(index + 1)));
                table.GetInt(out nTarget, i, string.Format("nTarget{0:D2}",(index + 1)));
                table.GetString(out szBaseStatus, i, string.Format("szBaseStatus{0:D2}",(index + 1)));
                table.GetFloat(out fValue, i, string.Format("fValue{0:D2}",(index + 1)));
                table.GetFloat(out fAddValue, i, string.Format("fAddValue{0:D2}",(index + 1)));
                table.GetFloat(out fDuration, i, string.Format("fDuration{0:D2}",(index + 1)));
                table.GetInt(out nStringId, i, string.Format("nStringID{0:D2}",(index + 1)));
                table.GetString(out szEffectPath, i, string.Format("szAddEffect{0:D2}",(index + 1)));

                SetSkillProperty(szSkillType, nTarget, szBaseStatus, fValue, fAddValue, fDuration, nStringId, szEffectPath, out skillProperty);

                cTable.skillPropertyList.Add(skillProperty);
            }

            // Rows are stored under the line key i rather than the nID column, so FindSkillTable
            // ids are line keys, and a repeated key throws.
            table_.Add(i, cTable);
        }

        // The null check lets the table load even when no LoadTableManager exists.
        if (LoadTableManager.Instance != null) {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        // The raw table is released only after all rows have been copied into CTable objects.
        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    /// <summary>
    /// addLevel, useValue and useAddValue keep their default of 0 here; a level is applied later
    /// through CTable(int, CTable). A target of 1 marks a team effect, and any other value does
    /// not.
    /// </summary>
    private void SetSkillProperty(string skillType, int target, string baseStatus,
                                  float value, float addValue, float duration, int stringID, string effectPath, out ESkillProperty skillProperty) {
        skillProperty = new ESkillProperty();
        skillProperty.SetType(skillType);
        skillProperty.SetBaseStatus(baseStatus);

        skillProperty.isTeamEffect = target.Equals(1);
        skillProperty.value = value;
        skillProperty.addValue = addValue;
        skillProperty.durationTime = duration;
        skillProperty.stringID = stringID;
        skillProperty.effectPath = effectPath;
    }

    /// <summary>
    /// Grades 1 and 2 allow index 0 only, grade 3 allows 0 to 1, grade 4 allows 0 to 2, grades 5
    /// and 6 allow every index, and any other grade allows none. For example, grade 3 with index 2
    /// returns false. Negative indexes pass for grades 1 to 4.
    /// </summary>
    public bool CheckSkillExist(int grade, int index) {
        switch (grade) {
        case 1:
        case 2:
            return index <= 0;
        case 3:
            return index <= 1;
        case 4:
            return index <= 2;
        case 5:
        case 6:
            return true;

        default:
            return false;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy() {
        // After this, FindSkillTable returns false for every id.
        instance_ = null;
        table_ = null;
    }

    /// <summary>
    /// C table.
    /// </summary>
    public class CTable {
        /// <summary>
        /// The identifier.
        /// </summary>
        public int id = 0;

        /// <summary>
        /// The hit count.
        /// </summary>
        public int hitCount = 0;

        /// <summary>
        /// The category.
        /// </summary>
        public ESkillCategory category;

        /// <summary>
        /// The string identifier.
        /// </summary>
        public int nNameString = 0;

        /// <summary>
        /// The skill desc identifier.
        /// </summary>
        public int nDescString = 0;

        /// <summary>
        /// The skill icon.
        /// </summary>
        public string skillIcon;

        /// <summary>
        /// The use cool time.
        /// </summary>
        public float useCoolTime = 0;

        /// <summary>
        /// The ai use cool time.
        /// </summary>
        public float enemyUseCoolTime = 0;

        /// <summary>
        /// The cool time.
        /// </summary>
        public float coolTime;

        /// <summary>
        /// The directing camera value.
        /// </summary>
        public float directingCameraValue;

        /// <summary>
        /// The skill property list.
        /// </summary>
        public List<ESkillProperty> skillPropertyList;

        /// <summary>
        /// Initializes a new instance of the <see cref="CTable"/> class.
        /// </summary>
        public CTable() { }
        /// <summary>
        /// Copies the scalar fields and makes a new ESkillProperty for each entry, with the given
        /// addLevel, so the cached source keeps level 0. For example, value 10, addValue 2 and
        /// addLevel 3 give GetValue 16. The source's skillPropertyList must not be null.
        /// </summary>
        public CTable(int addLevel, CTable table) {
            this.id = table.id;
            this.hitCount = table.hitCount;
            this.category = table.category;
            this.nNameString = table.nNameString;
            this.nDescString = table.nDescString;
            this.skillIcon = table.skillIcon;
            this.useCoolTime = table.useCoolTime;
            this.enemyUseCoolTime = table.enemyUseCoolTime;
            this.coolTime = table.coolTime;
            this.directingCameraValue = table.directingCameraValue;
            this.skillPropertyList = new List<ESkillProperty>();

            for (int i = 0; i < table.skillPropertyList.Count; i++) {
                ESkillProperty eSkillProperty = new ESkillProperty(table.skillPropertyList [i]);
                eSkillProperty.addLevel = addLevel;

                this.skillPropertyList.Add(eSkillProperty);
            }
        }

        ~CTable() {
            skillPropertyList = null;
        }
    }
}
