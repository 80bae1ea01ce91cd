using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The character component: identity, team, level, HP, battle state and the lobby pose of one
/// model. In the dungeon it plays its motions through Model (whose hit events come back as
/// OnMecanimEventHitData), walks with its NavMeshAgent, attacks by its attack and combo tables,
/// uses the skills of the skill table and takes damage computed from its stats. AICharacter and
/// PlayerController decide what it does; the state rules of CharacterUtilityPlus.cs decide which
/// state may follow which.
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

	/// <summary>
	/// A stat change of a buff or debuff, until endTime.
	/// </summary>
	private class SStatusEffect
	{
		public ESkillType type;
		public float value;
		public float endTime;
	}

	// Seconds a hit holds the Damage state, and a dead body stays before it is hidden.
	private const float DAMAGE_TIME = 0.4f;
	private const float DEATH_HIDE_TIME = 1.5f;
	// Seconds an enemy waits between two attacks.
	private const float ENEMY_ATTACK_INTERVAL = 1.2f;
	// Reach of a skill hit, and the reach a hit keeps beyond the attack range.
	private const float SKILL_RANGE = 3.0f;
	private const float HIT_REACH = 1.0f;

	[HideInInspector]
	public Transform shadowTransform_ = null;
	[HideInInspector]
	public GameObject m_Elit_Effect = null;
	[HideInInspector]
	public LobbyState lobbyState = LobbyState.Type_Stay;

	private Guid uid_ = Guid.Empty;
	private string name_ = string.Empty;
	private int tableID_;
	private int monID_;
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
	private NavMeshAgent agent_ = null;

	// Stats without buffs. A hero takes them from its team info (gear included), an enemy from
	// the character table at its level.
	private bool statusFromInfo_ = false;
	private int physicalAttack_;
	private int magicAttack_;
	private int physicalDefense_;
	private int magicDefense_;
	private float critical_;
	private float avoid_;
	private List<SStatusEffect> statusEffect_ = new List<SStatusEffect>();
	private List<CBuffDebuff> buffDebuff_ = new List<CBuffDebuff>();

	private CState[] stateRule_ = new CState[] { new CStateRespawn(), new CStateStay(), new CStateMove(), new CStateDamage(), new CStateAttack(), new CStateDeath(), new CStateBackStep() };
	private float stateTime_;

	// The motion now playing, the combo step it belongs to, and the skill it casts (null for a
	// plain attack).
	private int motionHash_;
	private string motionName_ = string.Empty;
	private CharacterComboTable.CTable comboRow_ = null;
	private int comboIndex_;
	private bool comboNextPending_;
	private SkillTableManager.CTable castSkill_ = null;
	private bool castHit_;
	private ulong attackID_;
	private float nextAttackTime_;
	private Dictionary<int, float> enemySkillTime_ = new Dictionary<int, float>();

	// ===========================================================================================
	void Awake()
	{
		model_ = GetComponent<Model>();
		if( model_.animator_ == null )
		{
			model_.animator_ = GetComponent<Animator>();
		}
		agent_ = GetComponent<NavMeshAgent>();

		if( shadowTransform_ == null )
		{
			shadowTransform_ = transform.FindChild( "shadow" );
		}
	}

	// ===========================================================================================
	void OnDestroy()
	{
		for( int i = 0; i < buffDebuff_.Count; i++ )
		{
			if( buffDebuff_[i].CheckOnBuffDebuff && PatchManager.Instance != null )
			{
				buffDebuff_[i].StopBuffTime();
			}
		}
		shadowTransform_ = null;
		m_Elit_Effect = null;
		sTable_ = null;
		skillTable_ = null;
		enemyPresent_ = null;
		model_ = null;
		agent_ = null;
		statusEffect_ = null;
		buffDebuff_ = null;
		comboRow_ = null;
		castSkill_ = null;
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
	/// The account's monster id of a hero (0 for an enemy), as the HUD's icons know it.
	/// </summary>
	public int MonID
	{
		get { return monID_; }
		set { monID_ = value; }
	}

	/// <summary>
	/// A hero of the play team (it has an icon on the HUD), not a summon or a transformation.
	/// </summary>
	public bool IsTeamMember
	{
		get { return teamType_ == CharacterTeam.Type_Player && monID_ != 0; }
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

	/// <summary>
	/// A hero's stats come from its team info, gear included (the info holds plain values).
	/// </summary>
	public void SetStatus( ClientDataManager.Mon_Info info )
	{
		statusFromInfo_ = true;
		maxHP_ = info.nMaxHP;
		physicalAttack_ = info.nPhysicalAttack;
		magicAttack_ = info.nMagicAttack;
		physicalDefense_ = info.nPhysicalDefence;
		magicDefense_ = info.nMagicDefence;
		critical_ = info.fCritical;
		avoid_ = info.fAvoid;
	}

	public int PhysicalAttack
	{
		get { return Buffed( physicalAttack_, ESkillType.Buff_AddPhysicalAttack, ESkillType.Debuff_MinusPhysicalAttack ); }
	}

	public int MagicAttack
	{
		get { return Buffed( magicAttack_, ESkillType.Buff_AddMagicAttack, ESkillType.Debuff_MinusMagicAttack ); }
	}

	public int PhysicalDefense
	{
		get { return Buffed( physicalDefense_, ESkillType.Buff_AddPhysicalDefense, ESkillType.Debuff_MinusPhysicalDefense ); }
	}

	public int MagicDefense
	{
		get { return Buffed( magicDefense_, ESkillType.Buff_AddMagicDefense, ESkillType.Debuff_MinusMagicDefense ); }
	}

	/// <summary>
	/// The stat raised by the sum of its running buffs and lowered by its debuffs (rates), never
	/// below 0.
	/// </summary>
	int Buffed( int value, ESkillType buff, ESkillType debuff )
	{
		float rate = 1.0f + StatusRate( buff ) - StatusRate( debuff );
		return Mathf.Max( 0, Mathf.RoundToInt( value * rate ) );
	}

	float StatusRate( ESkillType type )
	{
		float rate = 0.0f;
		for( int i = 0; i < statusEffect_.Count; i++ )
		{
			if( statusEffect_[i].type == type && statusEffect_[i].endTime > Time.time )
			{
				rate += statusEffect_[i].value;
			}
		}
		return rate;
	}

	bool HasStatus( ESkillType type )
	{
		for( int i = 0; i < statusEffect_.Count; i++ )
		{
			if( statusEffect_[i].type == type && statusEffect_[i].endTime > Time.time )
			{
				return true;
			}
		}
		return false;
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
	/// Asks for a state by the rules of the current one; false when they refuse it.
	/// </summary>
	public bool SetState( State state )
	{
		if( !stateRule_[(int)state_].SetState( state ) )
		{
			return false;
		}
		ChangeState( state );
		return true;
	}

	/// <summary>
	/// Enters a state whatever the rules say: the end of a motion, a death, a respawn.
	/// </summary>
	void ChangeState( State state )
	{
		if( state_ == State.Move && state != State.Move && agent_ != null )
		{
			agent_.Stop();
		}
		state_ = state;
		stateTime_ = Time.time;
	}

	/// <summary>
	/// Readies the character for battle: full HP for its table row and level, standing, no target.
	/// </summary>
	public void InitCharacterState()
	{
		if( sTable_ != null )
		{
			if( !statusFromInfo_ )
			{
				long mask = ClientDataManager.Instance.Encryption;
				maxHP_ = (int)( Content.GetMaxHP( level_, sTable_ ) ^ mask );
				physicalAttack_ = (int)( Content.GetPhysicalAttack( level_, sTable_ ) ^ mask );
				magicAttack_ = (int)( Content.GetMagicAttack( level_, sTable_ ) ^ mask );
				physicalDefense_ = (int)( Content.GetPhysicalDefense( level_, sTable_ ) ^ mask );
				magicDefense_ = (int)( Content.GetMagicDefense( level_, sTable_ ) ^ mask );
				critical_ = sTable_.critical;
				avoid_ = sTable_.avoid;
			}
			model_.scale = sTable_.scale;
			if( agent_ != null )
			{
				agent_.speed = sTable_.moveSpeed;
			}
			if( ComboTableManager.Instance != null )
			{
				CharacterComboTable combo;
				if( ComboTableManager.Instance.FindComboTable( sTable_.comboTableID, out combo ) )
				{
					comboRow_ = combo.FindAttackRow();
				}
			}
		}
		hp_ = maxHP_;
		state_ = State.Stay;
		stateTime_ = Time.time;
		enemyPresent_ = null;
		castSkill_ = null;
		statusEffect_.Clear();
		PlayMotion( "Stay" );
	}

	/// <summary>
	/// A hero coming onto the field by a swap: standing, nothing pending.
	/// </summary>
	public void InitSwapState()
	{
		castSkill_ = null;
		comboNextPending_ = false;
		model_.ResetNextMotion();
		ChangeState( State.Stay );
		PlayMotion( "Stay" );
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
		Warp( point.transform.position );
		transform.rotation = point.transform.rotation;
	}

	public void Warp( Vector3 position )
	{
		if( agent_ != null )
		{
			agent_.Stop();
			agent_.Warp( position );
		}
		transform.position = position;
	}
	#endregion State

	#region Motion
	/// <summary>
	/// Plays a state of the model's animator ("Base Layer." + name); its mdata events follow it.
	/// </summary>
	void PlayMotion( string stateName )
	{
		motionName_ = stateName;
		motionHash_ = Animator.StringToHash( "Base Layer." + stateName );
		model_.Play( motionHash_, stateName );
	}

	/// <summary>
	/// The normalized time of the motion now playing (1 a loop); 0 until the animator has it.
	/// </summary>
	float MotionTime
	{
		get
		{
			AnimatorStateInfo info = model_.animator_.GetCurrentAnimatorStateInfo( 0 );
			return info.nameHash == motionHash_ ? info.normalizedTime : 0.0f;
		}
	}

	float AttackSpeed
	{
		get
		{
			float speed = sTable_ != null && sTable_.attackSpeed > 0.0f ? sTable_.attackSpeed : 1.0f;
			return Mathf.Max( 0.1f, speed * ( 1.0f + StatusRate( ESkillType.Buff_AddAttackSpeed ) - StatusRate( ESkillType.Debuff_MinusAttackSpeed ) ) );
		}
	}

	float MoveSpeed
	{
		get
		{
			float speed = sTable_ != null ? sTable_.moveSpeed : 3.5f;
			return Mathf.Max( 0.5f, speed * ( 1.0f + StatusRate( ESkillType.Buff_AddMoveSpeed ) - StatusRate( ESkillType.Debuff_MinusMoveSpeed ) ) );
		}
	}

	// ===========================================================================================
	void Update()
	{
		// Lobby models only pose.
		if( CharacterManager.Instance == null || CharacterManager.Instance.mode_ == CharacterManager.EMode.Lobby )
		{
			return;
		}

		statusEffect_.RemoveAll( (SStatusEffect s) => { return s.endTime <= Time.time; } );

		// HP emptied in a state whose rules refuse death (a walk) ends in death now; a stagger
		// ends in it when the stagger does.
		if( hp_ <= 0 && maxHP_ > 0 && state_ != State.Death && state_ != State.Damage )
		{
			Death( SubState.Init );
		}

		switch( state_ )
		{
		case State.Respawn:
			if( MotionTime >= 1.0f )
			{
				ChangeState( State.Stay );
				PlayMotion( "Stay" );
			}
			break;
		case State.Move:
			if( agent_ != null && Vector3.Distance( transform.position, agent_.destination ) < 0.05f )
			{
				SetState( State.Stay );
				PlayMotion( "Stay" );
			}
			break;
		case State.Damage:
			if( Time.time - stateTime_ >= DAMAGE_TIME )
			{
				// A blow that empties HP while staggered kills once the stagger ends.
				if( hp_ <= 0 )
				{
					Death( SubState.Init );
				}
				else
				{
					ChangeState( State.Stay );
					PlayMotion( "Stay" );
				}
			}
			break;
		case State.Attack:
			if( MotionTime >= 1.0f )
			{
				EndAttack();
			}
			break;
		case State.Death:
			if( Time.time - stateTime_ >= DEATH_HIDE_TIME )
			{
				SetActive( false );
			}
			break;
		}

		model_.Process();

		// The next combo step is set once the model runs the new motion (a state change clears it).
		if( comboNextPending_ && state_ == State.Attack && model_.animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash == motionHash_ )
		{
			comboNextPending_ = false;
			SetNextCombo();
		}
	}

	void EndAttack()
	{
		// A skill whose motion had no hit event still lands at its end.
		if( castSkill_ != null && !castHit_ )
		{
			SkillHit();
		}
		castSkill_ = null;
		model_.ResetNextMotion();
		ChangeState( State.Stay );
		PlayMotion( "Stay" );
		if( teamType_ != CharacterTeam.Type_Player )
		{
			nextAttackTime_ = Time.time + ENEMY_ATTACK_INTERVAL;
		}
	}
	#endregion Motion

	#region Fight
	/// <summary>
	/// The battle runs and this character may act (alive, not stunned, not respawning).
	/// </summary>
	public bool CanAct
	{
		get
		{
			if( GameManager.Instance == null || !GameManager.Instance.GetState( GameManager.State.Fight ) )
			{
				return false;
			}
			if( !CheckCharacterAlive || state_ == State.Respawn || state_ == State.Death )
			{
				return false;
			}
			return !HasStatus( ESkillType.Debuff_Stun );
		}
	}

	/// <summary>
	/// The reach of a plain attack, from the combo table.
	/// </summary>
	public float AttackRange
	{
		get { return comboRow_ != null && comboRow_.attackRange > 0.0f ? comboRow_.attackRange : 1.5f; }
	}

	/// <summary>
	/// The nearest living, shown character of the other side, or null.
	/// </summary>
	public Character FindTarget()
	{
		List<Character> list = teamType_ == CharacterTeam.Type_Player ? CharacterManager.Instance.Battle_Enemy : CharacterManager.Instance.Battle_Player;
		Character near = null;
		float nearDistance = 0.0f;
		for( int i = 0; i < list.Count; i++ )
		{
			Character c = list[i];
			if( c == null || !c.CheckCharacterAlive || !c.gameObject.activeInHierarchy )
			{
				continue;
			}
			float distance = Vector3.Distance( transform.position, c.transform.position );
			if( near == null || distance < nearDistance )
			{
				near = c;
				nearDistance = distance;
			}
		}
		return near;
	}

	/// <summary>
	/// One decision of a fighter: attack the target in reach, else walk to it. Enemies rest a
	/// moment between their attacks; without a target the character stands.
	/// </summary>
	public void Fight( bool canWalk )
	{
		if( !CanAct )
		{
			return;
		}

		Character target = FindTarget();
		enemyPresent_ = target;
		if( target == null )
		{
			if( state_ == State.Move && canWalk )
			{
				return;
			}
			StandStill();
			return;
		}

		float distance = Vector3.Distance( transform.position, target.transform.position );
		if( distance <= AttackRange )
		{
			if( state_ == State.Move )
			{
				SetState( State.Stay );
				PlayMotion( "Stay" );
			}
			if( state_ == State.Stay && Time.time >= nextAttackTime_ )
			{
				StartAttack( target );
			}
		}
		else if( canWalk )
		{
			MoveTo( target.transform.position, AttackRange * 0.8f );
		}
	}

	/// <summary>
	/// Walks toward the position, stopping short by the given distance.
	/// </summary>
	public void MoveTo( Vector3 position, float stopDistance )
	{
		if( !CanAct || agent_ == null )
		{
			return;
		}
		if( state_ != State.Move && !SetState( State.Move ) )
		{
			return;
		}
		Vector3 offset = position - transform.position;
		Vector3 destination = position;
		if( offset.magnitude > stopDistance && stopDistance > 0.0f )
		{
			destination = position - offset.normalized * stopDistance;
		}
		if( motionName_ != "Run" )
		{
			PlayMotion( "Run" );
		}
		agent_.speed = MoveSpeed;
		agent_.SetDestination( destination );
		LookAt( position );
	}

	void StandStill()
	{
		if( state_ == State.Move )
		{
			SetState( State.Stay );
			PlayMotion( "Stay" );
		}
	}

	void LookAt( Vector3 position )
	{
		Vector3 flat = new Vector3( position.x, transform.position.y, position.z );
		if( Vector3.Distance( flat, transform.position ) > 0.01f )
		{
			transform.LookAt( flat );
		}
	}

	/// <summary>
	/// Starts the first step of the combo table's plain attack against the target.
	/// </summary>
	void StartAttack( Character target )
	{
		if( comboRow_ == null || comboRow_.combos.Length == 0 || !SetState( State.Attack ) )
		{
			return;
		}
		LookAt( target.transform.position );
		comboIndex_ = 0;
		PlayAttack( comboRow_.combos[0] );
	}

	void PlayAttack( CharacterComboTable.SCombo combo )
	{
		castSkill_ = null;
		attackID_ = Magi.DamageParam.GenerateAttackID();
		motionName_ = combo.stateName;
		motionHash_ = Animator.StringToHash( "Base Layer." + combo.stateName );
		model_.Play( motionHash_, combo.stateName, combo.conditions );
		model_.speed = AttackSpeed;
		model_.SetCurrentMotionCB( NextMotionCB );
		// Heroes chain their combo; enemies strike once and rest.
		comboNextPending_ = teamType_ == CharacterTeam.Type_Player;
	}

	/// <summary>
	/// Asks the model for the combo's next step: its transition fires NextMotionCB once the
	/// current step passes the transition's end time.
	/// </summary>
	void SetNextCombo()
	{
		if( comboRow_ == null || castSkill_ != null )
		{
			return;
		}
		int next = ( comboIndex_ + 1 ) % comboRow_.combos.Length;
		CharacterComboTable.SCombo combo = comboRow_.combos[next];
		model_.SetNextMotion( motionHash_, combo.stateNameHash, combo.stateName, combo.conditions );
	}

	void NextMotionCB( int hashState, params ModelTemplate.SCondition[] conditions )
	{
		model_.ResetNextMotion();
		Character target = FindTarget();
		if( state_ != State.Attack || castSkill_ != null || target == null ||
			Vector3.Distance( transform.position, target.transform.position ) > AttackRange + HIT_REACH ||
			!CanAct )
		{
			return;
		}
		LookAt( target.transform.position );
		comboIndex_ = ( comboIndex_ + 1 ) % comboRow_.combos.Length;
		PlayAttack( comboRow_.combos[comboIndex_] );
	}

	/// <summary>
	/// The model's hit event of the motion now playing: a skill lands, or the plain attack hits
	/// its target with the attack table's methods.
	/// </summary>
	void OnMecanimEventHitData( MagiMecanimEvent ev )
	{
		if( !CheckCharacterAlive || state_ != State.Attack )
		{
			return;
		}
		if( castSkill_ != null )
		{
			SkillHit();
			return;
		}

		Character target = FindTarget();
		if( target == null || Vector3.Distance( transform.position, target.transform.position ) > AttackRange + HIT_REACH )
		{
			return;
		}

		Magi.DamageParam param = NewDamageParam( 1.0f, ESkillBaseStatus.Physical );
		CharacterAttackTable attackTable;
		CharacterAttackTable.STable attack;
		if( sTable_ != null && AttackTableManager.Instance != null &&
			AttackTableManager.Instance.FindAttackTable( sTable_.attackTableID, out attackTable ) &&
			attackTable.FindAttack( Animator.StringToHash( motionName_ ), out attack ) )
		{
			param.addWeight = attack.addWeight;
			if( attack.methods != null )
			{
				for( int i = 0; i < attack.methods.Count; i++ )
				{
					ApplyMethod( param, attack.methods[i] );
				}
			}
		}
		target.TakeDamage( param );
	}

	void ApplyMethod( Magi.DamageParam param, CharacterAttackTable.SMethod method )
	{
		if( method is CharacterAttackTable.SMethodEnemyPush )
		{
			param.push = true;
			param.damageDist = ( (CharacterAttackTable.SMethodEnemyPush)method ).damageDist;
		}
		else if( method is CharacterAttackTable.SMethodEnemyRising )
		{
			param.rising = true;
			param.risingDist = ( (CharacterAttackTable.SMethodEnemyRising)method ).risingDist;
			param.risingAngle = ( (CharacterAttackTable.SMethodEnemyRising)method ).risingAngle;
		}
		else if( method is CharacterAttackTable.SHitPause )
		{
			param.pause = true;
			param.pauseDuration = ( (CharacterAttackTable.SHitPause)method ).duration;
		}
		else if( method is CharacterAttackTable.SMethodBigDamage )
		{
			param.bigDamage = true;
		}
	}

	/// <summary>
	/// A hit of this character: rate times its physical or magic attack, critical by its chance.
	/// </summary>
	Magi.DamageParam NewDamageParam( float rate, ESkillBaseStatus baseStatus )
	{
		Magi.DamageParam param = new Magi.DamageParam();
		param.teamType = teamType_;
		param.hitID = Magi.DamageParam.GenerateHitID();
		param.attackID = attackID_;
		param.ownerID = uid_;
		param.attackerPosition = transform.position;
		param.critical = UnityEngine.Random.Range( 0.0f, 1.0f ) < critical_;
		float criticalRate = param.critical ? 1.5f : 1.0f;
		if( baseStatus == ESkillBaseStatus.Magic )
		{
			param.magicDamage = MagicAttack * rate * criticalRate;
		}
		else
		{
			param.damage = PhysicalAttack * rate * criticalRate;
		}
		param.damageWeight = sTable_ != null ? sTable_.attackWeight : 0;
		param.effectY = Scale;
		return param;
	}

	/// <summary>
	/// Takes a hit: defence halves its way into the damage, the attacker's attribute advantage
	/// adds a quarter, avoid may dodge it. The hit staggers a character that is not attacking
	/// (any, for a big hit), never a boss or one under super armor.
	/// </summary>
	void TakeDamage( Magi.DamageParam param )
	{
		if( !CheckCharacterAlive || state_ == State.Respawn || !gameObject.activeInHierarchy )
		{
			return;
		}
		if( UnityEngine.Random.Range( 0.0f, 1.0f ) < avoid_ )
		{
			AddEffectPanel( ESkillType.None, 0, 0, 0 );
			return;
		}

		Character attacker;
		CharacterManager.Instance.FindCharacter( param.ownerID, out attacker );

		float damage = Mathf.Max( 0.0f, param.damage - PhysicalDefense * 0.5f ) + Mathf.Max( 0.0f, param.magicDamage - MagicDefense * 0.5f );
		if( attacker != null && attacker.STable != null && sTable_ != null &&
			CharacterManager.Instance.GetAdvantageCharacterType( attacker.STable.type ) == sTable_.type )
		{
			damage *= 1.25f;
		}
		int value = Mathf.Max( 1, Mathf.RoundToInt( damage ) );
		hp_ = Mathf.Max( 0, hp_ - value );

		if( param.bloodSucking && attacker != null )
		{
			attacker.AddBuffDebuffHP( value * 0.3f, attacker );
		}
		if( param.pause )
		{
			model_.SetPause( param.pauseDuration );
			if( attacker != null )
			{
				attacker.model_.SetPause( param.pauseDuration );
			}
		}
		if( ( param.push || param.rising ) && attacker != null && !( sTable_ != null && sTable_.isBoss ) )
		{
			Vector3 away = transform.position - attacker.transform.position;
			away.y = 0.0f;
			if( away.magnitude > 0.01f )
			{
				float distance = param.push ? param.damageDist : param.risingDist;
				Warp( transform.position + away.normalized * Mathf.Min( distance, 1.0f ) );
			}
		}

		if( attacker != null && DungeonTestManager.Instance != null )
		{
			DungeonTestManager.Instance.AddDamage( attacker, value );
		}
		AddEffectPanel( ESkillType.Attack, 0, value, 0 );
		OnHit( attacker );

		if( hp_ <= 0 )
		{
			if( !SetState( State.Death ) )
			{
				return;
			}
			Die();
			return;
		}

		bool stagger = ( state_ != State.Attack || param.bigDamage ) &&
			!( sTable_ != null && sTable_.isBoss ) && !HasStatus( ESkillType.Buff_SuperArmor );
		if( stagger && SetState( State.Damage ) )
		{
			castSkill_ = null;
			model_.ResetNextMotion();
			PlayMotion( "Damage" );
		}
	}

	/// <summary>
	/// What the HUD shows of a hit: the combo count of the heroes' hits, the hero gauges, the boss
	/// gauge.
	/// </summary>
	void OnHit( Character attacker )
	{
		if( DungeonSceneScriptManager.Instance == null || DungeonSceneScriptManager.Instance.m_DungeonPlayEvent == null )
		{
			return;
		}
		DungeonPlayEvent play = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent;
		if( IsTeamMember )
		{
			play.UpdatePlayerGauge( this );
		}
		else if( attacker != null && attacker.teamType == CharacterTeam.Type_Player )
		{
			play.OnCombo();
		}
		if( CharacterManager.Instance.Boss == this )
		{
			play.UpdateBossGauge();
			play.BossGaugeTween();
		}
	}

	public void Death( SubState subState )
	{
		if( state_ == State.Death )
		{
			return;
		}
		hp_ = 0;
		ChangeState( State.Death );
		Die();
	}

	void Die()
	{
		castSkill_ = null;
		model_.ResetNextMotion();
		if( agent_ != null )
		{
			agent_.Stop();
		}
		for( int i = 0; i < buffDebuff_.Count; i++ )
		{
			if( buffDebuff_[i].CheckOnBuffDebuff )
			{
				buffDebuff_[i].StopBuffTime();
			}
		}
		buffDebuff_.Clear();
		statusEffect_.Clear();
		PlayMotion( "Death" );
		if( GameManager.Instance != null )
		{
			GameManager.Instance.OnCharacterDeath( this );
		}
	}

	/// <summary>
	/// Shows an enemy of the group that has started, playing its respawn motion.
	/// </summary>
	public void SetEnemyRespawn()
	{
		SetActive( true );
		ChangeState( State.Respawn );
		PlayMotion( "Respawn" );
		nextAttackTime_ = Time.time + ENEMY_ATTACK_INTERVAL;

		if( CharacterManager.Instance.Boss == this && DungeonSceneScriptManager.Instance != null )
		{
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetBossHP_Bar();
		}
	}

	/// <summary>
	/// A hero off the field joins the fight beside the active one (true) or leaves it (false).
	/// </summary>
	public void SetPartyActive( bool isActive )
	{
		if( !CheckCharacterAlive )
		{
			return;
		}
		Character active = CharacterManager.Instance.ActivePlayer;
		if( isActive )
		{
			if( active != null )
			{
				Warp( active.transform.position + Vector3.right );
			}
			SetActive( true );
			GetComponent<AICharacter>().enabled = true;
		}
		else
		{
			GetComponent<AICharacter>().enabled = false;
			SetActive( false );
		}
	}
	#endregion Fight

	#region Skill
	/// <summary>
	/// Casts an active skill of this character at once: refused (false) for a passive skill, one
	/// cooling down, or while the character cannot act. The skill's motion comes from its combo
	/// row; it lands on the motion's hit event.
	/// </summary>
	public bool InstantlySkill( int skillID )
	{
		SkillTableManager.CTable skill = null;
		if( skillTable_ != null )
		{
			skill = skillTable_.Find( (SkillTableManager.CTable s) => { return s.id == skillID; } );
		}
		if( skill == null || skill.category != ESkillCategory.Active || !CanAct )
		{
			return false;
		}
		if( CheckSkillCool( skill ) )
		{
			return false;
		}
		if( state_ == State.Move )
		{
			SetState( State.Stay );
		}
		if( !SetState( State.Attack ) )
		{
			return false;
		}

		Character target = FindTarget();
		enemyPresent_ = target;
		if( target != null )
		{
			LookAt( target.transform.position );
		}

		string stateName = "Skill01";
		ModelTemplate.SCondition[] conditions = new ModelTemplate.SCondition[0];
		CharacterComboTable combo;
		CharacterComboTable.CTable skillRow;
		if( sTable_ != null && ComboTableManager.Instance.FindComboTable( sTable_.comboTableID, out combo ) &&
			combo.FindSkillRow( skillID, out skillRow ) && skillRow.combos.Length > 0 )
		{
			stateName = skillRow.combos[0].stateName;
			conditions = skillRow.combos[0].conditions;
		}

		attackID_ = Magi.DamageParam.GenerateAttackID();
		castSkill_ = skill;
		castHit_ = false;
		comboNextPending_ = false;
		model_.ResetNextMotion();
		motionName_ = stateName;
		motionHash_ = Animator.StringToHash( "Base Layer." + stateName );
		model_.Play( motionHash_, stateName, conditions );
		model_.speed = 1.0f;

		StartSkillCool( skill );

		if( teamType_ == CharacterTeam.Type_Player && DungeonSceneScriptManager.Instance != null )
		{
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.OnSkillName( MagiStringUtil.GetString( skill.nNameString ), monID_ );
		}
		return true;
	}

	/// <summary>
	/// True while the skill cools down: a hero's by GameManager (the HUD shows it), an enemy's by
	/// its own clock.
	/// </summary>
	public bool CheckSkillCool( SkillTableManager.CTable skill )
	{
		if( teamType_ == CharacterTeam.Type_Player )
		{
			float coolTime;
			return GameManager.Instance.GetSkillCoolNormalizedTime( out coolTime, skill.id );
		}
		float useTime;
		return enemySkillTime_.TryGetValue( skill.id, out useTime ) && Time.time - useTime < skill.enemyUseCoolTime;
	}

	void StartSkillCool( SkillTableManager.CTable skill )
	{
		if( teamType_ == CharacterTeam.Type_Player )
		{
			GameManager.Instance.SetSkillCoolTime( skill.id );
		}
		else
		{
			enemySkillTime_[skill.id] = Time.time;
		}
	}

	/// <summary>
	/// The first active skill that is ready, or null.
	/// </summary>
	public SkillTableManager.CTable FindReadySkill()
	{
		if( skillTable_ == null )
		{
			return null;
		}
		for( int i = 0; i < skillTable_.Count; i++ )
		{
			if( skillTable_[i].category == ESkillCategory.Active && !CheckSkillCool( skillTable_[i] ) )
			{
				return skillTable_[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The cast skill lands: each property of the skill table takes effect, damage and debuffs on
	/// the enemies in reach, heals and buffs on the caster (its whole team for a team effect).
	/// </summary>
	void SkillHit()
	{
		castHit_ = true;
		SkillTableManager.CTable skill = castSkill_;
		List<Character> targets = new List<Character>();
		List<Character> list = teamType_ == CharacterTeam.Type_Player ? CharacterManager.Instance.Battle_Enemy : CharacterManager.Instance.Battle_Player;
		for( int i = 0; i < list.Count; i++ )
		{
			if( list[i] != null && list[i].CheckCharacterAlive && list[i].gameObject.activeInHierarchy &&
				Vector3.Distance( transform.position, list[i].transform.position ) <= SKILL_RANGE * Scale )
			{
				targets.Add( list[i] );
			}
		}

		List<ESkillProperty> debuffs = new List<ESkillProperty>();
		List<ESkillProperty> buffs = new List<ESkillProperty>();
		for( int i = 0; i < skill.skillPropertyList.Count; i++ )
		{
			ESkillProperty property = skill.skillPropertyList[i];
			switch( property.type )
			{
			case ESkillType.None:
				break;
			case ESkillType.Attack:
			case ESkillType.BloodSucking:
				for( int t = 0; t < targets.Count; t++ )
				{
					Magi.DamageParam param = NewDamageParam( property.GetValue * Mathf.Max( 1, skill.hitCount ), property.baseStatus );
					param.skillTable = skill;
					param.bigDamage = true;
					param.bloodSucking = property.type == ESkillType.BloodSucking;
					targets[t].TakeDamage( param );
				}
				break;
			default:
				if( property.type >= ESkillType.Debuff_Stun && property.type <= ESkillType.Debuff_MinusMagicDefense )
				{
					debuffs.Add( property );
				}
				else
				{
					buffs.Add( property );
				}
				break;
			}
		}

		if( debuffs.Count > 0 )
		{
			for( int t = 0; t < targets.Count; t++ )
			{
				targets[t].AddDebuff( debuffs, this );
			}
		}
		if( buffs.Count > 0 )
		{
			AddBuff( buffs );
		}
	}

	/// <summary>
	/// A team power-up's blow: the attack properties hit this character at once.
	/// </summary>
	public void InstantlyDamage( Character attacker, List<ESkillProperty> skillPropertyList )
	{
		for( int i = 0; i < skillPropertyList.Count; i++ )
		{
			ESkillProperty property = skillPropertyList[i];
			if( property.type != ESkillType.Attack && property.type != ESkillType.BloodSucking )
			{
				continue;
			}
			Magi.DamageParam param = attacker.NewDamageParam( property.GetValue, property.baseStatus );
			param.bigDamage = true;
			param.bloodSucking = property.type == ESkillType.BloodSucking;
			TakeDamage( param );
		}
	}

	/// <summary>
	/// Heals and buffs of a skill on this character, or on its whole living team for a team
	/// effect. A heal with a duration heals each second of it (CBuffDebuff).
	/// </summary>
	public void AddBuff( List<ESkillProperty> skillPropertyList )
	{
		for( int i = 0; i < skillPropertyList.Count; i++ )
		{
			ESkillProperty property = skillPropertyList[i];
			if( property.type == ESkillType.None || property.type == ESkillType.Attack || property.type == ESkillType.BloodSucking ||
				( property.type >= ESkillType.Debuff_Stun && property.type <= ESkillType.Debuff_MinusMagicDefense ) )
			{
				continue;
			}

			List<Character> receivers = new List<Character>();
			if( property.isTeamEffect )
			{
				CharacterManager.Instance.GetAvailableCharacterList( teamType_, ref receivers );
			}
			else
			{
				receivers.Add( this );
			}
			for( int r = 0; r < receivers.Count; r++ )
			{
				receivers[r].ApplyBuff( property, this );
			}
		}
	}

	void ApplyBuff( ESkillProperty property, Character caster )
	{
		switch( property.type )
		{
		case ESkillType.Heal:
		case ESkillType.HealMaxRatio:
			{
				float amount = property.type == ESkillType.HealMaxRatio ? maxHP_ * property.GetValue : caster.StatusValue( property.baseStatus ) * property.GetValue;
				float duration = property.GetDuration( caster );
				if( duration >= 1.0f )
				{
					CBuffDebuff hot = new CBuffDebuff();
					hot.type = property.type;
					hot.time = Mathf.Floor( duration );
					hot.value = amount / hot.time;
					hot.stringID = property.stringID;
					hot.me = this;
					hot.attacker = caster;
					buffDebuff_.Add( hot );
					hot.StartBuffTime();
				}
				else
				{
					AddBuffDebuffHP( amount, caster );
					AddEffectPanel( property.type, property.stringID, 0, (int)amount );
				}
			}
			break;
		case ESkillType.Buff_RewindSkillTime:
			if( teamType_ == CharacterTeam.Type_Player && skillTable_ != null )
			{
				for( int i = 0; i < skillTable_.Count; i++ )
				{
					GameManager.Instance.RewindSkillCoolTime( skillTable_[i].id, property.GetValue );
				}
			}
			break;
		case ESkillType.SummonTeam:
		case ESkillType.SummonMinion:
		case ESkillType.Metamorphosis:
			break;
		default:
			AddStatusEffect( property.type, property.GetValue, property.GetDuration( caster ) );
			AddEffectPanel( property.type, property.stringID, 0, 0 );
			break;
		}
	}

	float StatusValue( ESkillBaseStatus baseStatus )
	{
		switch( baseStatus )
		{
		case ESkillBaseStatus.Magic:
			return MagicAttack;
		case ESkillBaseStatus.Level:
			return level_;
		}
		return PhysicalAttack;
	}

	void AddStatusEffect( ESkillType type, float value, float duration )
	{
		SStatusEffect effect = new SStatusEffect();
		effect.type = type;
		effect.value = value;
		effect.endTime = Time.time + Mathf.Max( duration, 0.1f );
		statusEffect_.Add( effect );
	}

	/// <summary>
	/// The debuffs of an attacker's skill on this character for their duration; a stun holds it
	/// still.
	/// </summary>
	public void AddDebuff( List<ESkillProperty> skillPropertyList, Character attacker )
	{
		if( !CheckCharacterAlive )
		{
			return;
		}
		for( int i = 0; i < skillPropertyList.Count; i++ )
		{
			ESkillProperty property = skillPropertyList[i];
			if( property.type < ESkillType.Debuff_Stun || property.type > ESkillType.Debuff_MinusMagicDefense )
			{
				continue;
			}
			AddStatusEffect( property.type, property.GetValue, property.GetDuration( attacker ) );
			AddEffectPanel( property.type, property.stringID, 0, 0 );
			if( property.type == ESkillType.Debuff_Stun && state_ == State.Move )
			{
				SetState( State.Stay );
				PlayMotion( "Stay" );
			}
		}
	}

	/// <summary>
	/// Adds (or takes, when negative) HP within 0..maxHP; an emptied character dies.
	/// </summary>
	public void AddBuffDebuffHP( float value, Character attacker )
	{
		if( !CheckCharacterAlive )
		{
			return;
		}
		hp_ = Mathf.Clamp( hp_ + Mathf.RoundToInt( value ), 0, maxHP_ );
		if( IsTeamMember && DungeonSceneScriptManager.Instance != null )
		{
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.UpdatePlayerGauge( this );
		}
		if( hp_ <= 0 )
		{
			ChangeState( State.Death );
			Die();
		}
	}

	/// <summary>
	/// A short text over the battle: the damage taken, the heal, or the buff's name (its string).
	/// A dodge shows "Miss".
	/// </summary>
	public void AddEffectPanel( ESkillType type, int stringID, int damage, int value )
	{
		if( DungeonSceneScriptManager.Instance == null || DungeonSceneScriptManager.Instance.m_DungeonPlayEvent == null )
		{
			return;
		}
		GameObject group = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.damageTextGroup;
		if( group == null || !group.activeInHierarchy )
		{
			return;
		}

		string text;
		if( damage > 0 )
		{
			text = damage.ToString();
		}
		else if( type == ESkillType.None )
		{
			text = "Miss";
		}
		else if( stringID != 0 )
		{
			text = MagiStringUtil.GetString( stringID );
		}
		else if( value > 0 )
		{
			text = string.Format( "+{0}", value );
		}
		else
		{
			return;
		}

		GameObject panel = new GameObject( teamType_ == CharacterTeam.Type_Player ? "PlayerDamageText" : "EnemyDamageText" );
		panel.transform.parent = group.transform;
		panel.AddComponent<UILabel>().text = text;
		Destroy( panel, 0.5f );
	}
	#endregion Skill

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
