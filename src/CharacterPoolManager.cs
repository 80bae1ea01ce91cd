using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Enemies loaded ahead of time (time attack), kept hidden by table id until a respawn point takes
/// one.
/// </summary>
public class CharacterPoolManager
{
	private static CharacterPoolManager instance_ = null;
	public static CharacterPoolManager Instance
	{
		get
		{
			if( instance_ == null )
			{
				instance_ = new CharacterPoolManager();
			}
			return instance_;
		}
	}

	private Dictionary<int, List<Character>> pool_ = new Dictionary<int, List<Character>>();

	public void AddCharacterPool( Character character )
	{
		List<Character> list;
		if( !pool_.TryGetValue( character.tableID, out list ) )
		{
			list = new List<Character>();
			pool_.Add( character.tableID, list );
		}

		if( !list.Contains( character ) )
		{
			list.Add( character );
		}
	}

	/// <summary>
	/// Takes a pooled character of this table id out of the pool. Characters destroyed since they
	/// were pooled (a scene change) are dropped.
	/// </summary>
	public bool GetCharacterFromPool( int tableID, out Character character )
	{
		character = null;

		List<Character> list;
		if( !pool_.TryGetValue( tableID, out list ) )
		{
			return false;
		}

		list.RemoveAll( (Character c) => { return c == null; } );
		if( list.Count == 0 )
		{
			return false;
		}

		character = list[0];
		list.RemoveAt( 0 );
		return true;
	}
}
