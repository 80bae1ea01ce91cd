using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The character component: identity, team, level, HP, battle state and the lobby pose of one
/// model. The fight itself (skills, hits, buffs, death, respawn) belongs to the dungeon play.
/// </summary>
[ AddComponentMenu( "Magi/Character/Character" ) ]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(CharacterCustomization))]
[RequireComponent(typeof(Model))]
[RequireComponent(typeof(NavMeshAgent))]
public class Character : MonoBehaviour
{
	/// <summary>
	/// Battle states, in the order of the CState classes in CharacterUtilityPlus.cs.
	/// </summary>
	public enum State
	{
		Respawn,
		Stay,
		Move,
		Damage,
		Attack,
		Death,
		BackStep,
	}

	public enum SubState
	{
		Init,
	}

	/// <summary>
	/// Poses of a model shown in the lobby screens.
	/// </summary>
	public enum LobbyState
	{
		Type_Stay,
		Type_SelectedStay,
		Type_Summon,
	}

	[HideInInspector]
	public Transform shadowTransform_ = null;
	[HideInInspector]
	public GameObject m_Elit_Effect = null;
	[HideInInspector]
	public LobbyState lobbyState = LobbyState.Type_Stay;

	private Guid uid_ = Guid.Empty;
	private string name_ = string.Empty;
	private int tableID_;
	private CharacterTableManager.CTable sTable_ = null;
	private List<SkillTableManager.CTable> skillTable_ = null;
	private CharacterTeam teamType_ = CharacterTeam.Type_None;
	private int dropGold_;
	private int chargeCount_;
	private int level_ = 1;
	private int hp_;
	private int maxHP_;
	private State state_ = State.Stay;
	private Character enemyPresent_ = null;
	private Model model_ = null;

	// ===========================================================================================
	void Awake()
	{
		model_ = GetComponent<Model>();
		if( model_.animator_ == null )
		{
			model_.animator_ = GetComponent<Animator>();
		}

		if( shadowTransform_ == null )
		{
			shadowTransform_ = transform.FindChild( "shadow" );
		}
	}

	// ===========================================================================================
	void OnDestroy()
	{
		shadowTransform_ = null;
		m_Elit_Effect = null;
		sTable_ = null;
		skillTable_ = null;
		enemyPresent_ = null;
		model_ = null;
	}

	#region Identity
	public Guid UID
	{
		get { return uid_; }
		set { uid_ = value; }
	}

	public string Name
	{
		get { return name_; }
		set { name_ = value; }
	}

	/// <summary>
	/// Setting the id looks up the character row and its skills. STable is null when the id is
	/// not in the character table; skillTable stays null until both tables are loaded.
	/// </summary>
	public int tableID
	{
		get { return tableID_; }
		set
		{
			tableID_ = value;
			sTable_ = null;
			skillTable_ = null;

			if( CharacterTableManager.Instance == null ||
				!CharacterTableManager.Instance.FindTable( tableID_, out sTable_ ) )
			{
				return;
			}

			if( SkillTableManager.Instance == null || !SkillTableManager.Instance.IsLoadComplate )
			{
				return;
			}

			List<SkillTableManager.CTable> skills = new List<SkillTableManager.CTable>();
			for( int i = 0; i < sTable_.skillID.Length; i++ )
			{
				SkillTableManager.CTable skill;
				if( SkillTableManager.Instance.FindSkillTable( sTable_.skillID[i], out skill ) )
				{
					skills.Add( skill );
				}
			}
			skillTable_ = skills;
		}
	}

	public CharacterTableManager.CTable STable
	{
		get { return sTable_; }
	}

	public List<SkillTableManager.CTable> skillTable
	{
		get { return skillTable_; }
	}

	public CharacterTeam teamType
	{
		get { return teamType_; }
		set { teamType_ = value; }
	}
	#endregion Identity

	#region Status
	public int level
	{
		get { return level_; }
		set { level_ = value; }
	}

	public int HP
	{
		get { return hp_; }
		set { hp_ = value; }
	}

	public int maxHP
	{
		get { return maxHP_; }
	}

	/// <summary>
	/// Gold this enemy drops when it dies (time attack).
	/// </summary>
	public int DropGold
	{
		get { return dropGold_; }
		set { dropGold_ = value; }
	}

	/// <summary>
	/// Power-up points this enemy gives when it dies.
	/// </summary>
	public int ChargeCount
	{
		get { return chargeCount_; }
		set { chargeCount_ = value; }
	}

	/// <summary>
	/// The model's uniform scale.
	/// </summary>
	public float Scale
	{
		get { return model_.scale; }
	}

	public Character EnemyPresent
	{
		get { return enemyPresent_; }
		set { enemyPresent_ = value; }
	}

	public bool CheckCharacterAlive
	{
		get { return state_ != State.Death && hp_ > 0; }
	}

	/// <summary>
	/// True while the character walks toward a move target.
	/// </summary>
	public bool MovementTargetEnable
	{
		get { return state_ == State.Move; }
	}

	/// <summary>
	/// False while an attack or skill motion is playing.
	/// </summary>
	public bool CheckAttackMotionComplate
	{
		get { return state_ != State.Attack; }
	}
	#endregion Status

	#region State
	public State GetState()
	{
		return state_;
	}

	public bool GetState( State state )
	{
		return state_ == state;
	}

	/// <summary>
	/// Readies the character for battle: full HP for its table row and level, standing, no target.
	/// </summary>
	public void InitCharacterState()
	{
		if( sTable_ != null )
		{
			maxHP_ = (int)Content.GetMaxHP( level_, sTable_ );
		}
		hp_ = maxHP_;
		state_ = State.Stay;
		enemyPresent_ = null;
	}

	public void SetActive( bool isActive )
	{
		gameObject.SetActive( isActive );
	}

	/// <summary>
	/// Puts the character on the respawn point, facing the way the point faces.
	/// </summary>
	public void Warp( RespawnPoint point )
	{
		NavMeshAgent agent = GetComponent<NavMeshAgent>();
		if( agent != null && agent.enabled )
		{
			agent.Warp( point.transform.position );
		}
		transform.position = point.transform.position;
		transform.rotation = point.transform.rotation;
	}
	#endregion State

	#region Battle
	public void Death( SubState subState )
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public void SetEnemyRespawn()
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public void SetPartyActive( bool isActive )
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public bool InstantlySkill( int skillID )
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public void InstantlyDamage( Character attacker, List<ESkillProperty> skillPropertyList )
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public void AddBuff( List<ESkillProperty> skillPropertyList )
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public void AddDebuff( List<ESkillProperty> skillPropertyList, Character attacker )
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public void AddBuffDebuffHP( float value, Character attacker )
	{
		throw new NotImplementedException( "dungeon play" );
	}

	public void AddEffectPanel( ESkillType type, int stringID, int damage, int value )
	{
		throw new NotImplementedException( "dungeon play" );
	}
	#endregion Battle

	#region Lobby
	/// <summary>
	/// Plays the growth motion after a power-up, rebirth or evolution.
	/// </summary>
	public void SetStateGrowth()
	{
		PlayLobbyMotion( "Base Layer.Growth" );
	}

	/// <summary>
	/// Plays the summon motion on the summon result screen.
	/// </summary>
	public void SetStateSummon()
	{
		PlayLobbyMotion( "Base Layer.Summon" );
	}

	void PlayLobbyMotion( string motion )
	{
		model_.Play( Animator.StringToHash( motion ), motion );
	}

	/// <summary>
	/// Waits a frame, so parts loaded with the model are attached, then moves the whole model to
	/// the given layer (e.g. the lobby's front effect camera).
	/// </summary>
	public IEnumerator WaitChangeLayer( int layer )
	{
		yield return null;

		SetLayer( transform, layer );
	}

	void SetLayer( Transform t, int layer )
	{
		t.gameObject.layer = layer;
		foreach( Transform child in t )
		{
			SetLayer( child, layer );
		}
	}
	#endregion Lobby
}
