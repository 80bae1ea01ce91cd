using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the fight of the dungeon scene: its state, the stage's respawn points, skill cooldowns and
/// the active hero swap. Instance is null until the dungeon scene's GameManager wakes, so early
/// callers wait for it.
/// </summary>
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// In the order a fight goes through them. LoadingWait holds until the mode's own preload
	/// calls LoadingWaitNextState.
	/// </summary>
	public enum State
	{
		None,
		LoadingWait,
		StartPlayerSpawn,
		StartEnemySpawn,
		Fight,
		Success,
		Fail,
	}

	private static GameManager instance_ = null;

	public static GameManager Instance
	{
		get { return instance_; }
	}

	/// <summary>
	/// The power-up charge at which PowerUpFrame shows its button.
	/// </summary>
	public int chainBreakTriggerCount = 100;

	[HideInInspector] public RespawnPoint entrancePoint;
	[HideInInspector] public RespawnPoint exitPoint;
	[HideInInspector] public RespawnPoint timeAttackHubPoint;
	/// <summary>
	/// The trigger (or time-attack hub) whose groups are spawning now.
	/// </summary>
	[HideInInspector] public RespawnPoint currentRespawnTriggerPoint;

	private State state_ = State.None;
	private bool gamePause_ = false;
	private float gameSpeed_ = 1.0f;
	private Section gameSection_ = null;
	private CharacterType enemyAttributeType_ = CharacterType.NONE;
	private float changeActivePlayerTime_ = 0.0f;

	private List<RespawnPoint> playerPointList = new List<RespawnPoint>();
	private List<RespawnPoint> enemyPointList = new List<RespawnPoint>();
	private List<RespawnPoint> respawnTriggerPointList = new List<RespawnPoint>();

	/// <summary>
	/// Skill table ID to the Time.time its cooldown started.
	/// </summary>
	private Dictionary<int, float> skillCoolStartTime_ = new Dictionary<int, float>();

	public bool GamePause
	{
		get { return gamePause_; }
		set { gamePause_ = value; }
	}

	/// <summary>
	/// 1 is normal speed.
	/// </summary>
	public float GetGameSpeed
	{
		get { return gameSpeed_; }
	}

	/// <summary>
	/// The section being played; null until it is loaded.
	/// </summary>
	public Section GameSection
	{
		get { return gameSection_; }
	}

	/// <summary>
	/// The attribute of the enemies now up, as CheckCurrentRespawnPointAttribute last found it.
	/// </summary>
	public CharacterType GetEnemyAttributeType
	{
		get { return enemyAttributeType_; }
	}

	/// <summary>
	/// Seconds since the active hero was last swapped.
	/// </summary>
	public float GetChangeActivePlayerStartTime
	{
		get { return Time.time - changeActivePlayerTime_; }
	}

	void Awake()
	{
		instance_ = this;
	}

	public State GetState()
	{
		return state_;
	}

	public bool GetState(State state)
	{
		return state_.Equals(state);
	}

	/// <summary>
	/// Called by a mode's preload (time attack pooling) when it is done.
	/// </summary>
	public void LoadingWaitNextState()
	{
		if(state_.Equals(State.LoadingWait))
		{
			state_ = State.StartPlayerSpawn;
		}
	}

	public void AddPlayerPoint(RespawnPoint point)
	{
		playerPointList.Add(point);
	}

	public void AddEnemyPoint(RespawnPoint point)
	{
		enemyPointList.Add(point);
	}

	public void AddRespawnTriggerPoint(RespawnPoint point)
	{
		respawnTriggerPointList.Add(point);
	}

	/// <summary>
	/// The registered trigger closest to position, or null when there is none.
	/// </summary>
	public RespawnPoint FindNearRespawnTriggerPoint(Vector3 position)
	{
		RespawnPoint nearPoint = null;
		float nearDistance = 0f;

		for(int i = 0; i < respawnTriggerPointList.Count; ++i)
		{
			float distance = Vector3.Distance(position, respawnTriggerPointList[i].transform.position);

			if(nearPoint == null || distance < nearDistance)
			{
				nearPoint = respawnTriggerPointList[i];
				nearDistance = distance;
			}
		}

		return nearPoint;
	}

	/// <summary>
	/// The trigger's points are sorted by group, and the groups before the one now spawning are
	/// dead, so the first living character belongs to the current group. With none alive the
	/// attribute stays as it was.
	/// </summary>
	public void CheckCurrentRespawnPointAttribute()
	{
		if(currentRespawnTriggerPoint == null)
			return;

		List<RespawnPoint> pointList = currentRespawnTriggerPoint.nearRespawnPointList;

		for(int i = 0; i < pointList.Count; ++i)
		{
			Character character = pointList[i].RespawnPointCharacter;

			if(character != null && character.CheckCharacterAlive)
			{
				enemyAttributeType_ = character.STable.type;
				return;
			}
		}
	}

	/// <summary>
	/// True while the skill cools down; coolTime is the part of the cooldown gone by, 0 to 1.
	/// </summary>
	public bool GetSkillCoolNormalizedTime(out float coolTime, int skillID)
	{
		coolTime = 0f;

		float remain;
		float total;

		if(!GetSkillCoolTime(skillID, out remain, out total))
			return false;

		coolTime = 1.0f - remain / total;
		return true;
	}

	/// <summary>
	/// True while the skill cools down; coolTime is the whole seconds left (0 in the last second).
	/// </summary>
	public bool GetSkillCoolRemainTime(out int coolTime, int skillID)
	{
		coolTime = 0;

		float remain;
		float total;

		if(!GetSkillCoolTime(skillID, out remain, out total))
			return false;

		coolTime = (int)remain;
		return true;
	}

	private bool GetSkillCoolTime(int skillID, out float remain, out float total)
	{
		remain = 0f;
		total = 0f;

		float startTime;

		if(!skillCoolStartTime_.TryGetValue(skillID, out startTime))
			return false;

		SkillTableManager.CTable skill;

		if(!SkillTableManager.Instance.FindSkillTable(skillID, out skill) || skill.coolTime <= 0f)
			return false;

		total = skill.coolTime;
		remain = total - (Time.time - startTime);

		return remain > 0f;
	}

	/// <summary>
	/// Loads and turns on the current section of the stage.
	/// </summary>
	public void SectionActive()
	{
		throw new System.NotImplementedException("dungeon play");
	}

	/// <summary>
	/// Makes the hero with this UID the active player. False when the swap is refused.
	/// </summary>
	public bool ChangeActivePlayer(System.Guid uid, bool isAuto)
	{
		throw new System.NotImplementedException("dungeon play");
	}

	/// <summary>
	/// Arena: hands control to the hero with this UID. False when refused.
	/// </summary>
	public bool ChangeControlPlayer(System.Guid uid)
	{
		throw new System.NotImplementedException("dungeon play");
	}

	/// <summary>
	/// Fires the team power-up (chain break) of this skill.
	/// </summary>
	public void InitChainBreakEffect(ChainBreakSkillTableManager.STable skillTable)
	{
		throw new System.NotImplementedException("dungeon play");
	}

	void OnDestroy()
	{
		entrancePoint = null;
		exitPoint = null;
		timeAttackHubPoint = null;
		currentRespawnTriggerPoint = null;
		gameSection_ = null;
		playerPointList = null;
		enemyPointList = null;
		respawnTriggerPointList = null;
		skillCoolStartTime_ = null;
		instance_ = null;
	}
}
