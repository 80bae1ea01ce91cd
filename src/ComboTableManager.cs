/*
 * Loads the "characterscombo" table after patching and groups its rows by nComboTable into
 * CharacterComboTable objects, keyed inside each group by the row's nID. LoadTable polls
 * PatchManager, then registers TableListLoadComplateCB with TableManager. The callback turns up to
 * twenty szConditionsNN columns per row into combo entries made of an animator state name, its
 * hash and its conditions. Once every row is filed, it asks each group to build its skill table,
 * then flags completion and unregisters the table.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Magi;

public class ComboTableManager : MonoBehaviour {
	// シングルトンオブジェクト
	static ComboTableManager instance_ = null;
	public static ComboTableManager Instance
	{
		get
		{
			return instance_;
		}
	}

	void Awake()
	{
		instance_ = this;
	}

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private bool loadComplate_ = false;
    private Dictionary<int, CharacterComboTable> table_ = new Dictionary<int, CharacterComboTable>();

	IEnumerator LoadTable()
	{
		// パッチが完了するのを待つ
		while(!PatchManager.Instance.IsLoadComplate)
		{
			yield return null;
		}

		TableManager.LoadComplateCB cb = TableListLoadComplateCB;
		TableManager.Instance.AddTable("characterscombo", cb);
	}

	public bool FindComboTable(int comboID, out CharacterComboTable characterCombo)
	{
		characterCombo = null;
		if(null == table_)
		{
			return false;
		}

        return table_.TryGetValue(comboID, out characterCombo);
	}


	public void TableListLoadComplateCB(MagiTable.Table table)
	{
		Dictionary<int, CharacterComboTable.CTable> comboLineTable = new Dictionary<int, CharacterComboTable.CTable>();

        int comboTableID;
		foreach (int index1 in table.Line.Keys)
		{
			CharacterComboTable.CTable characterComboTable = new CharacterComboTable.CTable();
			table.GetInt(out characterComboTable.id, index1, "nID", false);
            table.GetInt(out comboTableID, index1, "nComboTable", false);
            table.GetInt(out characterComboTable.skillID, index1, "nSkill", false);
            table.GetFloat(out characterComboTable.attackRange, index1, "fAttackRange", false);
			table.GetInt(out characterComboTable.homing, index1, "nHoming", false);
			

			List<CharacterComboTable.SCombo> tmpList = new List<CharacterComboTable.SCombo>();

			// combo
			for(var i = 0; i < 20; i++)
			{
				string index2 = string.Format("szConditions{0:D2}", i + 1);
				string[] tmp;
				if (!table.GetStringSplit(out tmp, index1, index2, false, '#'))
				{
					break;
				}
				
				if (index2 == null)
				{
					continue;
				}
				
				if (tmp.Length != 3)
				{
					continue;
				}
				
			
				List<ModelTemplate.SCondition> conditionList = new List<ModelTemplate.SCondition>();
			CharacterComboTable.SCombo addcombo;
			addcombo = new CharacterComboTable.SCombo();
			addcombo.stateName = tmp[0];
			addcombo.stateNameHash = Animator.StringToHash(tmp[0]);
			// With three parts the loop runs once: 'Attack02#combo#1' yields stateName Attack02
			// and one condition named combo with value 1.
			for (var j = 1; j < tmp.Length; j += 2)
			{
				ModelTemplate.SCondition tmp2;
				tmp2 = new ModelTemplate.SCondition();
				tmp2.name = tmp[j];
				// Convert.ToInt32 throws FormatException on non-numeric text, and nothing here
				// catches it, so the exception leaves the callback before loadComplate_ is set.
				tmp2.value = Convert.ToInt32(tmp[j + 1]);
				
				conditionList.Add(tmp2);
			}
			addcombo.conditions = conditionList.ToArray();
			tmpList.Add(addcombo);
		}
			
			characterComboTable.combos = tmpList.ToArray();
			
			comboLineTable.Add(characterComboTable.id, characterComboTable);

            // Rows sharing nComboTable are gathered into one CharacterComboTable; table_ is not
            // cleared first, so a second callback adds to existing groups.
            if (!table_.ContainsKey(comboTableID))
            {
                CharacterComboTable ccc = new CharacterComboTable();
                ccc.AddTable(characterComboTable.id, characterComboTable);
                table_.Add(comboTableID, ccc);
            }
            else
            {
                table_[comboTableID].AddTable(characterComboTable.id, characterComboTable);
            }
		}

		// Runs only after every row is filed, so each group builds its skill table from its
		// complete set of rows.
		foreach(KeyValuePair<int, CharacterComboTable> pair in table_) {
			pair.Value.MakeSkillTable();
		}

		if(LoadTableManager.Instance != null)
		{
			LoadTableManager.Instance.ActiveComplete = true;
		}

		loadComplate_ = true;

		TableManager.Instance.RemoveTable(table.Name);
	}


    public bool IsLoadComplate
    {
        get
        {
            return loadComplate_;
        }
    }
    // データの削除
    void OnDestroy()
	{
		instance_ = null;
		table_ = null;
	}
}
