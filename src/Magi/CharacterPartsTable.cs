/*
 * Wraps an id-to-STable dictionary handed in by SetPartsTable, keeping the reference rather than a
 * copy; TryGetValue reads straight from it, so SetPartsTable must come first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Magi
{
	public class CharacterPartsTable {
		public class STable
		{
			public int		id;
			public string	name;
			public string	prefab;
		}

		public string name;

		Dictionary<int, STable>  partstable_;

		public void SetPartsTable(Dictionary<int, STable> partstable)
		{
			partstable_ = partstable;
		}

		public bool TryGetValue(int id, out STable stable)
		{
			return partstable_.TryGetValue(id, out stable);
		}

		~CharacterPartsTable()
		{
			partstable_ = null;
		}
	}
}
