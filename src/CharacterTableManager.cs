/*
 * Loads the "characters" table after patching into one CTable per row, keyed by the row key.
 * LoadTable polls PatchManager, then registers TableListLoadComplateCB with TableManager. The
 * callback reads most columns with the required flag set, but reads wszDest and nDestString
 * without it. It derives isBoss, an optional grade override and a packed skill list. After every
 * row it signals LoadTableManager, unregisters the table and sets the IsLoadComplate flag.
 * FindTable, CheckTableExist and Table all read the same dictionary.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


// --------------------------------------------------------------------
// CharacterTableManager
// --------------------------------------------------------------------
public class CharacterTableManager : MonoBehaviour {

	/// <summary>
	/// Number of skill columns read per row, nSkillID01 to nSkillID04.
	/// </summary>
	public const int MAX_SKILL_COUNT = 4;

	// シングルトンオブジェクト
	static CharacterTableManager instance_ = null;
	public static CharacterTableManager Instance
	{
		get
		{
			return instance_;
		}
	}

	bool loadComplate_ = false;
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

	public class CTable
	{
		public int id;
		public string prefab;
		public int[] partsID;
		public int[] skillID;       //名前だけだと何を意味しているか解らん
		public CharacterType type;
		public int[] weaponItemID;
		public float attackSpeed;
		public float moveSpeed;
		public int attackWeight;
		public int weight;
		public float[] enemyScale;
		public float scale;
		public bool isBoss;
		public int grade;
		public int groupID;
		public float critical;
		public float avoid;
		public float hpValue;
		public int hpPlus;
		public float attackValue;
		public int attackPlus;
		public float magicAttackValue;
		public int magicAttackPlus;
		public float defenseValue;
		public int defensePlus;
		public float magicDefenseValue;
		public int magicDefensePlus;
		public string IconName;
		public string leftHandDummyName;
		public string rightHandDummyName;
		public int attackTableID;
		public int comboTableID;
		public string partsTable;
		public string wszDest;
		public int destString;
		public int[] changeParts;
		public int changeWeaponItemID;
	}


	/// <summary>
	/// Keyed by the table's row key and handed out as is through Table.
	/// </summary>
	Dictionary<int, CTable> table_ = new Dictionary<int, CTable>();


	void Start()
	{
		StartCoroutine("LoadTable");
	}


	IEnumerator LoadTable()
	{
		// パッチが完了するのを待つ
		while(!PatchManager.Instance.IsLoadComplate)
		{
			yield return null;
		}


		TableManager.LoadComplateCB cb = TableListLoadComplateCB;
		TableManager.Instance.AddTable("characters", cb);
	}

	public void TableListLoadComplateCB(MagiTable.Table table) {
		// Clearing first makes a repeated callback replace the data instead of adding to it.
		table_.Clear();

		// Scratch value for nBoss.
		int tmp;

		foreach(int index1 in table.Line.Keys) {
			CTable ctable = new CTable();

			// The ID comes from the row key, not from a column.
			ctable.id = index1;
			table.GetString(out ctable.prefab, index1, "szPrefab", true);		//プレファブ

			table.GetIntSplit(out ctable.partsID, index1, "szParts", true, '#');	//パーツ

			table.GetIntSplit(out ctable.weaponItemID, index1, "szWeaponItemID", true, '#');

			table.GetFloat(out ctable.attackSpeed, index1, "fAttackSpeed", true);
			table.GetFloat(out ctable.moveSpeed, index1, "fMoveSpeed", true);

			table.GetInt(out ctable.weight, index1, "nWeight", true);
			table.GetInt(out ctable.attackWeight, index1, "nAttackWeight", true);

			table.GetFloat(out ctable.scale, index1, "fScale", true);
			table.GetCharacterType(out ctable.type, index1, "szType", true);

			// enemyScale holds the minimum at index 0 and the maximum at index 1.
			ctable.enemyScale = new float[2];
			table.GetFloat(out ctable.enemyScale[0], index1, "fEnemyScaleMin", true);
			table.GetFloat(out ctable.enemyScale[1], index1, "fEnemyScaleMax", true);

			table.GetInt(out tmp, index1, "nBoss", true);
			// Only the exact value 1 marks a boss; 0 or 2 do not.
			ctable.isBoss = tmp.Equals(1);

			table.GetInt(out ctable.grade, index1, "nGrade", true);

			table.GetInt(out ctable.groupID, index1, "nGroupID", true);

			table.GetFloat(out ctable.critical, index1, "fCritical", true);
			table.GetFloat(out ctable.avoid, index1, "fAvoid", true);

			table.GetFloat(out ctable.hpValue, index1, "fHPValue", true);
			table.GetInt(out ctable.hpPlus, index1, "nHPPlus", true);
			
			table.GetFloat(out ctable.attackValue, index1, "fAttackValue", true);
			table.GetInt(out ctable.attackPlus, index1, "nAttackPlus", true);

			table.GetFloat(out ctable.magicAttackValue, index1, "fMagicAttackValue", true);
			table.GetInt(out ctable.magicAttackPlus, index1, "nMagicAttackPlus", true);

			table.GetFloat(out ctable.defenseValue, index1, "fDefenseValue", true);
			table.GetInt(out ctable.defensePlus, index1, "nDefensePlus", true);

			table.GetFloat(out ctable.magicDefenseValue, index1, "fMagicDefenseValue", true);
			table.GetInt(out ctable.magicDefensePlus, index1, "nMagicDefensePlus", true);

			table.GetString(out ctable.IconName, index1, "szIconName", true);

			table.GetString(out ctable.leftHandDummyName, index1, "szLeftHandDummyName", true);
			table.GetString(out ctable.rightHandDummyName, index1, "szRightHandDummyName", true);

			table.GetInt(out ctable.attackTableID, index1, "nAttackTable", true);
			table.GetInt(out ctable.comboTableID, index1, "nComboTable", true);

			table.GetString(out ctable.partsTable, index1, "szPartsTable", true);

			table.GetWString(out ctable.wszDest, index1, "wszDest", false);
			table.GetInt(out ctable.destString, index1, "nDestString", false);

			table.GetIntSplit(out ctable.changeParts, index1, "szChangeParts", true, '#');

			table.GetInt(out ctable.changeWeaponItemID, index1, "nChangeWeaponItemID", true);

			// For row keys of at least 100000000, the nGrade value is replaced by the leading
			// digits, so 300000123 / 100000000 gives grade 3.
			if(index1 >= 100000000) {
				ctable.grade = index1 / 100000000;
			}

			List<int> skillList = new List<int>();

			// Zero skill IDs are skipped, so skillID is packed: columns 5, 0, 7, 0 give [5, 7],
			// and the array holds 0 to 4 entries without keeping column positions.
			for(var i = 0; i < MAX_SKILL_COUNT; i ++) {
				int tmp2 = 0;
				string index2 = string.Format("nSkillID{0:D2}",  i +1);
				table.GetInt(out tmp2, index1, index2, true);
				if(tmp2 == 0) {
					continue;
				}
				
				skillList.Add(tmp2);
			}
			ctable.skillID = skillList.ToArray();

			table_.Add(index1, ctable);
		}

		if(LoadTableManager.Instance != null) {
			LoadTableManager.Instance.ActiveComplete = true;
		}

		TableManager.Instance.RemoveTable(table.Name);
		loadComplate_ = true;
	}

	public bool FindTable(int tableID, out CTable value) {
		return table_.TryGetValue(tableID, out value);
	}

	public bool CheckTableExist(int tableID) {
		return table_.ContainsKey(tableID);
	}
	/// <summary>
	/// Returns the live dictionary, so a caller's changes affect every lookup, and a reload clears
	/// the same object the caller holds.
	/// </summary>
	public Dictionary<int, CTable> Table {
		get {
			return table_;
		}
	}

	void OnDestroy()
	{
		instance_ = null;
		table_ = null;
	}
}
