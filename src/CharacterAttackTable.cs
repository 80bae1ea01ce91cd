using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The attacks of one attack table id (a row group of "charactersattack"), keyed by the animator
/// hash of the attack's state name.
/// </summary>
public class CharacterAttackTable
{
	/// <summary>
	/// One parsed szMethodNN entry; method is its keyword.
	/// </summary>
	public class SMethod
	{
		public string method;
	}

	public class SMethodEnemyPush : SMethod
	{
		public float damageDist;
	}

	public class SMethodEnemyRising : SMethod
	{
		public float risingDist;
		public float risingAngle;
	}

	public class SMethodShoot : SMethod
	{
		public float frame;
		public int shootID;
	}

	public class SHitPause : SMethod
	{
		public float duration;
	}

	public class SMethodBigDamage : SMethod
	{
	}

	public class STable
	{
		public int id;
		public string name;
		public int addWeight;
		public int nameHash;
		/// <summary>
		/// Null when the row has no method.
		/// </summary>
		public List<SMethod> methods;
	}

	private Dictionary<int, STable> table_ = new Dictionary<int, STable>();

	public void AddTable(int nameHash, STable table)
	{
		table_.Add(nameHash, table);
	}

	/// <summary>
	/// The attack of this state (the hash of its name as the table writes it).
	/// </summary>
	public bool FindAttack(int nameHash, out STable table)
	{
		return table_.TryGetValue(nameHash, out table);
	}
}
