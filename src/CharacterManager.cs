using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Loads character models by table id and keeps the characters of a battle: the two teams, the
/// active player, the active enemy and the boss.
/// </summary>
public class CharacterManager : MonoBehaviour
{
	public enum EMode
	{
		Lobby,
		Dungeon,
	}

	private static CharacterManager instance_ = null;
	public static CharacterManager Instance
	{
		get { return instance_; }
	}

	/// <summary>
	/// In Lobby mode models load without their animation data (see Model.Init).
	/// </summary>
	public EMode mode_ = EMode.Lobby;

	/// <summary>
	/// Prefab of the skill name popup shown over a hero icon.
	/// </summary>
	public CharacterSkillText uiSkillText = null;

	/// <summary>
	/// Ground effect put under elite enemies.
	/// </summary>
	public GameObject elitCharacterEffect_ = null;

	private List<Character> battlePlayer_ = new List<Character>();
	private List<Character> battleEnemy_ = new List<Character>();

	private Character activePlayer_ = null;
	private Character activeEnemy_ = null;
	private Character boss_ = null;
	private Guid bossUID_ = Guid.Empty;

	private GameObject root_ = null;

	private Action<int> auto_UseSkillActivePlayerCB_ = null;
	private Action<Guid> auto_ChangeActivePlayerCB_ = null;

	// ===========================================================================================
	void Awake()
	{
		instance_ = this;
	}

	// ===========================================================================================
	void OnDestroy()
	{
		instance_ = null;

		battlePlayer_ = null;
		battleEnemy_ = null;
		activePlayer_ = null;
		activeEnemy_ = null;
		boss_ = null;
		root_ = null;
		uiSkillText = null;
		elitCharacterEffect_ = null;
		auto_UseSkillActivePlayerCB_ = null;
		auto_ChangeActivePlayerCB_ = null;
	}

	#region Battle characters
	public List<Character> Battle_Player
	{
		get { return battlePlayer_; }
	}

	public List<Character> Battle_Enemy
	{
		get { return battleEnemy_; }
	}

	public Character ActivePlayer
	{
		get { return activePlayer_; }
	}

	public Guid ActivePlayerUID
	{
		get { return activePlayer_ != null ? activePlayer_.UID : Guid.Empty; }
	}

	/// <summary>
	/// The opponent on the field in a match (GameManager sets it).
	/// </summary>
	public Character ActiveEnemy
	{
		get { return activeEnemy_; }
		set { activeEnemy_ = value; }
	}

	public Guid ActiveEnemyUID
	{
		get { return activeEnemy_ != null ? activeEnemy_.UID : Guid.Empty; }
	}

	public Character Boss
	{
		get { return boss_; }
		set { boss_ = value; }
	}

	public Guid bossUID
	{
		get { return bossUID_; }
		set { bossUID_ = value; }
	}

	public bool FindHashPlayer( Guid uid, out Character character )
	{
		character = battlePlayer_.Find( (Character c) => { return c != null && c.UID.Equals( uid ); } );
		return character != null;
	}

	public bool FindHashEnemy( Guid uid, out Character character )
	{
		character = battleEnemy_.Find( (Character c) => { return c != null && c.UID.Equals( uid ); } );
		return character != null;
	}

	/// <summary>
	/// Looks in the player team first, then in the enemy team.
	/// </summary>
	public bool FindCharacter( Guid uid, out Character character )
	{
		if( FindHashPlayer( uid, out character ) )
		{
			return true;
		}
		return FindHashEnemy( uid, out character );
	}

	/// <summary>
	/// Fills list with the living characters of the team (Type_Player: the player team, any other
	/// team: the enemy team). False when there is none.
	/// </summary>
	public bool GetAvailableCharacterList( CharacterTeam team, ref List<Character> list )
	{
		list.Clear();

		List<Character> source = team.Equals( CharacterTeam.Type_Player ) ? battlePlayer_ : battleEnemy_;
		for( int i = 0; i < source.Count; i++ )
		{
			if( source[i] != null && source[i].CheckCharacterAlive )
			{
				list.Add( source[i] );
			}
		}

		return list.Count > 0;
	}

	/// <summary>
	/// The first living player that is not the active player.
	/// </summary>
	public bool GetChangeAvailablePlayer( out Guid uid )
	{
		uid = Guid.Empty;

		for( int i = 0; i < battlePlayer_.Count; i++ )
		{
			Character c = battlePlayer_[i];
			if( c == null || c == activePlayer_ || !c.CheckCharacterAlive )
			{
				continue;
			}
			uid = c.UID;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Gives control to the player with this uid: its PlayerController is turned on and its AI off;
	/// the previous active player loses its PlayerController. One off the field comes on in the
	/// previous one's place.
	/// </summary>
	public bool ChangeActivePlayer( Guid uid )
	{
		Character next;
		if( !FindHashPlayer( uid, out next ) )
		{
			return false;
		}

		if( activePlayer_ != null && activePlayer_ != next )
		{
			PlayerController prevController = activePlayer_.GetComponent<PlayerController>();
			if( prevController != null )
			{
				prevController.enabled = false;
			}

			// A hero waiting off the field comes onto it where the last active one stood.
			if( !next.gameObject.activeSelf )
			{
				next.Warp( activePlayer_.transform.position );
				next.SetActive( true );
				next.InitSwapState();
			}
		}

		activePlayer_ = next;

		PlayerController controller = next.GetComponent<PlayerController>();
		if( controller != null )
		{
			controller.enabled = true;
		}
		AICharacter ai = next.GetComponent<AICharacter>();
		if( ai != null )
		{
			ai.enabled = false;
		}

		return true;
	}

	/// <summary>
	/// True once enemies have been placed and none of them is alive.
	/// </summary>
	public bool CheckStageClear()
	{
		if( battleEnemy_.Count == 0 )
		{
			return false;
		}

		for( int i = 0; i < battleEnemy_.Count; i++ )
		{
			if( battleEnemy_[i] != null && battleEnemy_[i].CheckCharacterAlive )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A power-up's summon: the character of table row useValue comes beside the owner, on its
	/// side, and fights by itself for the property's duration. A minion is not of the team: it
	/// has no icon and the other side does not aim at it.
	/// </summary>
	public void AddMinion( Character owner, ESkillProperty property )
	{
		Magi.LoadAssetbundle.LoadPrefabComplateCB cb = delegate( string tableName, GameObject o, Guid uid, string name, object[] param )
		{
			if( o == null || owner == null )
			{
				return;
			}
			Character minion = SpawnForm( o, uid, property.useValue, owner );
			minion.Warp( owner.transform.position + Vector3.right );
			minion.GetComponent<AICharacter>().enabled = true;
			Destroy( minion.gameObject, Mathf.Max( property.durationTime, 1.0f ) );
		};
		LoadFromTable( property.useValue, Guid.NewGuid(), string.Empty, cb );
	}

	/// <summary>
	/// A power-up's transformation: the owner leaves the field and the character of table row
	/// useValue takes its place as the active player, until PowerUpFrame's release gives control
	/// back and removes it.
	/// </summary>
	public void InitMetamorphosis( Character owner, ESkillProperty property )
	{
		Magi.LoadAssetbundle.LoadPrefabComplateCB cb = delegate( string tableName, GameObject o, Guid uid, string name, object[] param )
		{
			if( o == null || owner == null || !owner.CheckCharacterAlive )
			{
				return;
			}
			Character form = SpawnForm( o, uid, property.useValue, owner );
			form.Warp( owner.transform.position );
			battlePlayer_.Add( form );
			owner.SetActive( false );
			ChangeActivePlayer( form.UID );
			if( DungeonSceneScriptManager.Instance != null )
			{
				DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.RefreshCharacterInfo();
			}
		};
		LoadFromTable( property.useValue, Guid.NewGuid(), string.Empty, cb );
	}

	/// <summary>
	/// A character of the owner's side and level made from a loaded model, not of the team.
	/// </summary>
	Character SpawnForm( GameObject prefab, Guid uid, int tableID, Character owner )
	{
		GameObject go = Instantiate( prefab ) as GameObject;
		go.transform.parent = GetRootInstance().transform;
		Character form = go.GetComponent<Character>();
		form.UID = uid;
		form.tableID = tableID;
		form.teamType = owner.teamType;
		form.level = owner.level;
		form.InitCharacterState();
		go.GetComponent<PlayerController>().enabled = false;
		go.GetComponent<AICharacter>().enabled = false;
		return form;
	}
	#endregion Battle characters

	#region Auto play
	/// <summary>
	/// Called by auto play when it reserves a skill of the active player (skill table id).
	/// </summary>
	public void SetAuto_UseSkillActivePlayerCB( Action<int> cb )
	{
		auto_UseSkillActivePlayerCB_ = cb;
	}

	/// <summary>
	/// Called by auto play when it switches the active player (new player's uid).
	/// </summary>
	public void SetAuto_ChangeActivePlayerCB( Action<Guid> cb )
	{
		auto_ChangeActivePlayerCB_ = cb;
	}

	/// <summary>
	/// Auto play reserves this skill of the active player.
	/// </summary>
	public void Auto_UseSkillActivePlayer( int skillID )
	{
		if( auto_UseSkillActivePlayerCB_ != null )
		{
			auto_UseSkillActivePlayerCB_( skillID );
		}
	}

	/// <summary>
	/// Auto play has made the hero with this uid the active player.
	/// </summary>
	public void Auto_ChangeActivePlayer( Guid uid )
	{
		if( auto_ChangeActivePlayerCB_ != null )
		{
			auto_ChangeActivePlayerCB_( uid );
		}
	}
	#endregion Auto play

	#region Attribute
	public string GetCharacterAttributeSpriteName( CharacterType type )
	{
		switch( type )
		{
		case CharacterType.POWER:
			return "Type_Power_icon";
		case CharacterType.SPEED:
			return "Type_Speed_icon";
		case CharacterType.MAGIC:
			return "Type_Magic_icon";
		}
		return string.Empty;
	}

	/// <summary>
	/// The type that the given type is strong against: power beats speed, speed beats magic, magic
	/// beats power.
	/// </summary>
	public CharacterType GetAdvantageCharacterType( CharacterType type )
	{
		switch( type )
		{
		case CharacterType.POWER:
			return CharacterType.SPEED;
		case CharacterType.SPEED:
			return CharacterType.MAGIC;
		case CharacterType.MAGIC:
			return CharacterType.POWER;
		}
		return CharacterType.NONE;
	}
	#endregion Attribute

	#region Loading
	/// <summary>
	/// The object that loaded characters are parented to. It is made on first use.
	/// </summary>
	public GameObject GetRootInstance()
	{
		if( root_ == null )
		{
			root_ = new GameObject( "_CharacterRoot" );
		}
		return root_;
	}

	/// <summary>
	/// Loads the prefab of character table row id. The callback gets the id as tableName, the
	/// loaded prefab (not an instance), uid, name and param as given here.
	/// </summary>
	public void LoadFromTable( int id, Guid uid, string name, Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB, params object[] param )
	{
		CharacterTableManager.CTable table;
		if( !CharacterTableManager.Instance.FindTable( id, out table ) )
		{
			MagiDebug.LogError( string.Format( "character table not found. {0}", id ) );
			return;
		}

		// PrefabManager hands back its own object name, so the caller's name is put back here.
		Magi.LoadAssetbundle.LoadPrefabComplateCB cb = delegate( string tableName, GameObject o, Guid loadUID, string loadName, object[] loadParam )
		{
			if( loadComplateCB != null )
			{
				loadComplateCB( tableName, o, loadUID, name, loadParam );
			}
		};

		PrefabManager.Instance.LoadPrefab( id.ToString(), table.prefab, uid, cb, param );
	}
	#endregion Loading
}
