using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The combo rows of one combo table id (a row group of "characterscombo"), keyed by row id, and
/// after MakeSkillTable the rows that use a skill, keyed by skill id.
/// </summary>
public class CharacterComboTable
{
	/// <summary>
	/// One szConditionsNN entry: the state it leads to and the animator parameters that select it.
	/// </summary>
	public class SCombo
	{
		public string stateName;
		public int stateNameHash;
		public ModelTemplate.SCondition[] conditions;
	}

	public class CTable
	{
		public int id;
		public int skillID;
		public float attackRange;
		public int homing;
		public SCombo[] combos;
	}

	private Dictionary<int, CTable> table_ = new Dictionary<int, CTable>();
	private Dictionary<int, CTable> skillTable_ = new Dictionary<int, CTable>();

	public void AddTable(int id, CTable table)
	{
		table_.Add(id, table);
	}

	/// <summary>
	/// The plain attack's row (the first row without a skill), or null.
	/// </summary>
	public CTable FindAttackRow()
	{
		CTable found = null;
		foreach (CTable table in table_.Values)
		{
			if (table.skillID.Equals(0) && (found == null || table.id < found.id))
			{
				found = table;
			}
		}
		return found;
	}

	/// <summary>
	/// The row whose motion casts this skill.
	/// </summary>
	public bool FindSkillRow(int skillID, out CTable table)
	{
		return skillTable_.TryGetValue(skillID, out table);
	}

	/// <summary>
	/// Indexes the rows with a skill (skillID not 0) by skill id; a later row of the same skill
	/// replaces an earlier one.
	/// </summary>
	public void MakeSkillTable()
	{
		skillTable_.Clear();
		foreach (CTable table in table_.Values)
		{
			if (table.skillID.Equals(0))
			{
				continue;
			}

			skillTable_[table.skillID] = table;
		}
	}
}
