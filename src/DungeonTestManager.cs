using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug helper that may sit in a test dungeon scene; Instance stays null in normal play. While it
/// is there, each character's blows add up here, and the end of a stage prints the sums.
/// </summary>
public class DungeonTestManager : MonoBehaviour
{
	private static DungeonTestManager instance_ = null;

	public static DungeonTestManager Instance
	{
		get { return instance_; }
	}

	// Attacker name and table id → the damage it dealt, in the order they first hit.
	private List<string> attackers_ = new List<string>();
	private Dictionary<string, long> damage_ = new Dictionary<string, long>();

	void Awake()
	{
		instance_ = this;
	}

	/// <summary>
	/// Adds a blow of the attacker.
	/// </summary>
	public void AddDamage( Character attacker, int damage )
	{
		string key = string.Format( "{0}({1})", attacker.Name, attacker.tableID );
		if( !damage_.ContainsKey( key ) )
		{
			attackers_.Add( key );
			damage_.Add( key, 0 );
		}
		damage_[key] += damage;
	}

	/// <summary>
	/// Prints the damage each character dealt during the fight.
	/// </summary>
	public void PrintCumulativeDamage()
	{
		for( int i = 0; i < attackers_.Count; i++ )
		{
			MagiDebug.Log( string.Format( "damage {0}: {1}", attackers_[i], damage_[attackers_[i]] ) );
		}
	}

	void OnDestroy()
	{
		attackers_ = null;
		damage_ = null;
		instance_ = null;
	}
}
