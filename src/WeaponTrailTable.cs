using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The weapon trails of one model kind: per animator state, the equip slots (lowercase names, as
/// the model keys its equipment) whose trail shows, and when.
/// </summary>
public class WeaponTrailTable
{
	public class CTable
	{
		public int stateNameHash;
		public float startNormalizedTime;
		public float endNormalizedTime;
	}

	private Dictionary<int, Dictionary<string, CTable>> table_ = new Dictionary<int, Dictionary<string, CTable>>();

	public void AddTable(string equipName, CTable table)
	{
		Dictionary<string, CTable> equipTable;
		if (!table_.TryGetValue(table.stateNameHash, out equipTable))
		{
			equipTable = new Dictionary<string, CTable>();
			table_.Add(table.stateNameHash, equipTable);
		}

		equipTable[equipName] = table;
	}

	public bool FindWeaponTrail(int stateNameHash, out Dictionary<string, CTable> table)
	{
		return table_.TryGetValue(stateNameHash, out table);
	}
}
