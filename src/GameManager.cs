using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the fight of the dungeon scene: its state, the stage's respawn points, skill cooldowns and
/// the active hero swap. Instance is null until the dungeon scene's GameManager wakes, so early
/// callers wait for it.
///
/// A stage plays in order: the tables and the stage row load (LoadingWait), the team's models load
/// (StartPlayerSpawn) and the HUD opens; the loading screen goes and the HUD's start calls
/// SectionActive, which turns on the section of the current step, puts the team at its entrance
/// and readies its enemies hidden at their points (StartEnemySpawn); then the team fights (Fight).
/// The section's trigger starts its enemy groups; once they are all dead the team walks to the
/// exit and the next step's section follows. The last section cleared is a Success, the whole team
/// dead a Fail; either goes to the HUD's SetGameResult.
///
/// A match stage (arena, expedition: IsMatchStage) has one section, with player and enemy points
/// and no trigger: the opponent's team (ClientDataManager.GetEnemyTeamList) loads with the
/// player's, stands at the enemy points and fights as AI enemies, one on the field at a time as
/// the player's heroes do (CharacterManager.ActiveEnemy; a fallen one hands over to the next).
/// The whole enemy team dead is a Success; the player's team dead or the mode's time over a Fail.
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

	// Seconds a death or the last blow plays before the result is sent.
	private const float RESULT_DELAY = 2.0f;
	// Seconds before a fallen active hero hands over to the next.
	private const float CHANGE_DEAD_PLAYER_DELAY = 1.0f;
	// How near the exit the active hero must come to leave the section.
	private const float EXIT_DISTANCE = 1.0f;

	private static GameManager instance_ = null;

	public static GameManager Instance
	{
		get { return instance_; }
	}

	/// <summary>
	/// The power-up charge at which PowerUpFrame shows its button.
	/// </summary>
	public int chainBreakTriggerCount = 100;

	/// <summary>
	/// The chain-break overlay the scene holds; a fired set power-up shows it.
	/// </summary>
	[HideInInspector] public UIChainBreak chainBreakFrame;

	/// <summary>
	/// The stage's sections in step order, inactive until their step comes (the scene's map).
	/// </summary>
	[HideInInspector] public List<Section> sectionList = new List<Section>();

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
	private float changeActivePlayerTime_ = -100.0f;
	private bool sectionReady_ = false;

	private List<RespawnPoint> playerPointList = new List<RespawnPoint>();
	private List<RespawnPoint> enemyPointList = new List<RespawnPoint>();
	private List<RespawnPoint> respawnTriggerPointList = new List<RespawnPoint>();
	// Boss attack: the points of the day's bosses, in the order they come out.
	private List<RespawnPoint> bossPointList = new List<RespawnPoint>();

	/// <summary>
	/// Seconds a boss attack lasts; the bosses not all down by then lose it.
	/// </summary>
	public float bossAttackTimeLimit = 180.0f;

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

		// The stage row is read afresh, from step 1 (a retry plays the same stage again).
		if(StageManager.Instance != null)
			StageManager.Instance.ClearStage();
	}

	void Start()
	{
		Time.timeScale = 1.0f;
		StartCoroutine("StartStage");
	}

	/// <summary>
	/// The stage is a fight against another player's team (arena, expedition).
	/// </summary>
	public bool IsMatchStage
	{
		get
		{
			if(StageManager.Instance == null || StageManager.Instance.stageTable == null)
				return false;
			StageTableManager.Category category = StageManager.Instance.stageTable.category;
			return category.Equals(StageTableManager.Category.PVP33) || category.Equals(StageTableManager.Category.PVP_TEST) || category.Equals(StageTableManager.Category.EXPEDITION);
		}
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
	/// A hero's skill was used now: its cooldown starts.
	/// </summary>
	public void SetSkillCoolTime(int skillID)
	{
		skillCoolStartTime_[skillID] = Time.time;
	}

	/// <summary>
	/// Takes seconds off a running cooldown.
	/// </summary>
	public void RewindSkillCoolTime(int skillID, float seconds)
	{
		float startTime;
		if(skillCoolStartTime_.TryGetValue(skillID, out startTime))
			skillCoolStartTime_[skillID] = startTime - seconds;
	}

	#region Stage
	/// <summary>
	/// Waits for the stage row and the tables, loads the team and opens the HUD, then lets the
	/// loading screen go; the HUD's start then calls SectionActive.
	/// </summary>
	private IEnumerator StartStage()
	{
		state_ = State.LoadingWait;

		while(StageManager.Instance == null || StageManager.Instance.stageTable == null || !ClientDataManager.Instance.Check_Load_Table_Dungeon_UI())
			yield return null;

		if(StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.BOSS_ATTACK))
			SetBossAttackBosses(StageManager.Instance.stageTable);

		// Time attack preloads its enemies first; its pooling calls LoadingWaitNextState.
		if(StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.TIME_ATTACK))
			StartCoroutine(DungeonSceneScriptManager.Instance.m_TimeAttackEvent.LoadCharacterPooling());
		else
			LoadingWaitNextState();

		while(state_.Equals(State.LoadingWait))
			yield return null;

		List<ClientDataManager.Mon_Info> team = new List<ClientDataManager.Mon_Info>();
		ClientDataManager.Instance.GetMyTeamList(ref team);

		// A match loads the opponent's team too, as enemies.
		List<ClientDataManager.Mon_Info> enemyTeam = new List<ClientDataManager.Mon_Info>();
		if(IsMatchStage)
			ClientDataManager.Instance.GetEnemyTeamList(ref enemyTeam);

		int loaded = 0;
		for(int i = 0; i < team.Count + enemyTeam.Count; i++)
		{
			bool isEnemy = i >= team.Count;
			ClientDataManager.Mon_Info info = isEnemy ? enemyTeam[i - team.Count] : team[i];
			Magi.LoadAssetbundle.LoadPrefabComplateCB cb = delegate(string tableName, GameObject o, System.Guid uid, string name, object[] param)
			{
				SpawnPlayer(o, info, isEnemy ? CharacterTeam.Type_MatchEnemy : CharacterTeam.Type_Player);
				loaded++;
			};
			CharacterManager.Instance.LoadFromTable(info.nTableID, info.guid, info.wszName, cb);
		}

		while(loaded < team.Count + enemyTeam.Count)
			yield return null;

		List<Character> enemies = CharacterManager.Instance.Battle_Enemy;
		enemies.Sort(delegate(Character a, Character b) { return enemyTeam.FindIndex(m => m.guid.Equals(a.UID)).CompareTo(enemyTeam.FindIndex(m => m.guid.Equals(b.UID))); });
		// The HUD's icons (the expedition's) read the opponent to come on the field as soon as it
		// opens, before the section brings it on.
		CharacterManager.Instance.ActiveEnemy = enemies.Find(c => c.CheckCharacterAlive);

		// The team keeps its slot order; the first is the active hero, the others wait off the
		// field.
		List<Character> players = CharacterManager.Instance.Battle_Player;
		players.Sort(delegate(Character a, Character b) { return team.FindIndex(m => m.guid.Equals(a.UID)).CompareTo(team.FindIndex(m => m.guid.Equals(b.UID))); });
		for(int i = 0; i < players.Count; i++)
			players[i].SetActive(i == 0);
		if(players.Count > 0)
			CharacterManager.Instance.ChangeActivePlayer(players[0].UID);

		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.OpenDungeonPlay();

		if(LoadingSceneManager.Instance != null)
		{
			StartCoroutine(LoadingSceneManager.Instance.LoadingRootDestroy());
			while(LoadingSceneManager.Instance != null)
				yield return null;
		}

		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.OnLoadComplate(true);
	}

	/// <summary>
	/// A team member as a character of the given side (an opponent's off the field until its turn).
	/// </summary>
	private void SpawnPlayer(GameObject prefab, ClientDataManager.Mon_Info info, CharacterTeam teamType)
	{
		if(prefab == null)
			return;

		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = CharacterManager.Instance.GetRootInstance().transform;

		Character character = go.GetComponent<Character>();
		character.UID = info.guid;
		character.Name = info.wszName;
		character.MonID = info.nMonID;
		character.tableID = info.nTableID;
		character.teamType = teamType;
		character.level = info.nLevel;
		character.SetStatus(info);
		character.InitCharacterState();
		// The expedition carries each member's HP left (percent) from fight to fight.
		if(StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.EXPEDITION))
			character.HP = Mathf.CeilToInt(character.maxHP * info.nBattleHP / 100f);
		go.GetComponent<AICharacter>().enabled = false;
		go.GetComponent<PlayerController>().enabled = false;

		if(teamType.Equals(CharacterTeam.Type_Player))
		{
			CharacterManager.Instance.Battle_Player.Add(character);
			return;
		}
		character.SetActive(false);
		CharacterManager.Instance.Battle_Enemy.Add(character);
	}

	/// <summary>
	/// Loads and turns on the current section of the stage.
	/// </summary>
	public void SectionActive()
	{
		StopCoroutine("ActiveSection");
		StartCoroutine("ActiveSection");
	}

	/// <summary>
	/// Turns off the last section and on the one of the current step. Its points register
	/// themselves: the entrance, the exit and the trigger at once, the enemy points a frame later
	/// with the trigger nearest them. The team goes to the entrance and the section's enemies are
	/// made hidden at their points: each normal point takes the next type of the step's spawn
	/// pattern.
	/// </summary>
	private IEnumerator ActiveSection()
	{
		sectionReady_ = false;
		if(!state_.Equals(State.Fight))
			state_ = State.StartEnemySpawn;

		int index = Mathf.Clamp(StageManager.Instance.StageCurStep - 1, 0, sectionList.Count - 1);
		Section section = sectionList[index];

		if(gameSection_ != null && gameSection_ != section)
			gameSection_.gameObject.SetActive(false);

		gameSection_ = null;
		entrancePoint = null;
		exitPoint = null;
		currentRespawnTriggerPoint = null;
		playerPointList.Clear();
		enemyPointList.Clear();
		respawnTriggerPointList.Clear();

		section.gameObject.SetActive(true);
		yield return null;
		gameSection_ = section;

		while(!section.respawnPoint.TrueForAll(p => p.PointSettingComplete))
			yield return null;

		List<Character> players = CharacterManager.Instance.Battle_Player;
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i] != null && entrancePoint != null)
				players[i].Warp(entrancePoint);
		}

		List<CharacterType> types = SpawnTypes(index);
		List<RespawnPoint> enemyPoints = new List<RespawnPoint>();
		int normal = 0;
		foreach(RespawnPoint point in section.respawnPoint)
		{
			switch(point.respawnType)
			{
			case RespawnType.Type_Normal:
			case RespawnType.Type_Special:
			case RespawnType.Type_Epic:
			case RespawnType.Type_TimeAttack_Normal:
			case RespawnType.Type_TimeAttack_Elit:
				point.CreateCharacter(types[normal % types.Count]);
				normal++;
				enemyPoints.Add(point);
				break;
			case RespawnType.Type_Boss:
			case RespawnType.Type_Middle_Boss:
				point.CreateCharacter(CharacterType.NONE);
				enemyPoints.Add(point);
				break;
			}
		}

		while(!enemyPoints.TrueForAll(p => p.RespawnActive))
			yield return null;

		StartEventDungeon(enemyPoints);

		// A match's opponents stand at the enemy points, the first living one on the field.
		if(IsMatchStage)
		{
			List<Character> enemies = CharacterManager.Instance.Battle_Enemy;
			for(int i = 0; i < enemies.Count && enemyPointList.Count > 0; i++)
				enemies[i].Warp(enemyPointList[i % enemyPointList.Count]);
			Character first = enemies.Find(c => c != null && c.CheckCharacterAlive);
			if(first != null)
				ChangeActiveEnemy(first);
		}

		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.UpdateStageStep();
		sectionReady_ = true;
		if(state_.Equals(State.StartEnemySpawn))
			state_ = State.Fight;
	}

	/// <summary>
	/// The attributes of the step's spawn pattern (the last pattern serves the steps past it).
	/// </summary>
	private List<CharacterType> SpawnTypes(int index)
	{
		List<CharacterType> types = new List<CharacterType>();
		List<StageTableManager.RespawnPatternSet> patterns = StageManager.Instance.stageTable.respawnPatternsSet;
		if(patterns != null && patterns.Count > 0)
		{
			StageTableManager.RespawnPatternSet pattern = patterns[Mathf.Clamp(index, 0, patterns.Count - 1)];
			if(pattern.isPowerType)
				types.Add(CharacterType.POWER);
			if(pattern.isSpeedType)
				types.Add(CharacterType.SPEED);
			if(pattern.isMagicType)
				types.Add(CharacterType.MAGIC);
		}
		if(types.Count == 0)
			types.Add(CharacterType.POWER);
		return types;
	}

	/// <summary>
	/// Every enemy of the section has spawned (its trigger was crossed) and is dead.
	/// </summary>
	public bool CheckSectionClear()
	{
		if(sectionReady_ && gameSection_ != null && IsMatchStage)
			return CharacterManager.Instance.CheckStageClear();
		if(!sectionReady_ || gameSection_ == null || currentRespawnTriggerPoint == null)
			return false;

		foreach(RespawnPoint point in gameSection_.respawnPoint)
		{
			Character character = point.RespawnPointCharacter;
			if(character != null && character.CheckCharacterAlive)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Where an auto-playing hero with no enemy in sight walks: the section's trigger until it
	/// is crossed, the exit once the section is clear. False when it should stay.
	/// </summary>
	public bool GetAutoMovePoint(out Vector3 point)
	{
		point = Vector3.zero;
		if(!sectionReady_)
			return false;

		if(currentRespawnTriggerPoint == null)
		{
			if(respawnTriggerPointList.Count == 0)
				return false;
			point = respawnTriggerPointList[0].transform.position;
			return true;
		}

		if(CheckSectionClear() && exitPoint != null && StageManager.Instance.StageCurStep < StageManager.Instance.StageMaxStep)
		{
			point = exitPoint.transform.position;
			return true;
		}
		return false;
	}

	void Update()
	{
		if(!state_.Equals(State.Fight) || !sectionReady_)
			return;

		if(!CharacterManager.Instance.Battle_Player.Exists(c => c != null && c.CheckCharacterAlive))
		{
			state_ = State.Fail;
			StartCoroutine(SendResult(false));
			return;
		}

		if(IsMatchStage && IsMatchTimeOver())
		{
			state_ = State.Fail;
			StartCoroutine(SendResult(false));
			return;
		}

		if(UpdateEventDungeon())
			return;

		if(!CheckSectionClear())
			return;

		if(StageManager.Instance.StageCurStep >= StageManager.Instance.StageMaxStep)
		{
			state_ = State.Success;
			StartCoroutine(SendResult(true));
			return;
		}

		Character player = CharacterManager.Instance.ActivePlayer;
		if(exitPoint != null && player != null && Vector3.Distance(player.transform.position, exitPoint.transform.position) <= EXIT_DISTANCE)
		{
			sectionReady_ = false;
			StageManager.Instance.NextStep();
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.OnLoadComplate(true);
		}
	}

	/// <summary>
	/// The arena's or expedition's countdown has run out.
	/// </summary>
	private bool IsMatchTimeOver()
	{
		DungeonSceneScriptManager dungeon = DungeonSceneScriptManager.Instance;
		return (dungeon.m_ArenaPlayEvent != null && dungeon.m_ArenaPlayEvent.IsTimeOver) || (dungeon.m_ExpeditionPlayEvent != null && dungeon.m_ExpeditionPlayEvent.IsTimeOver);
	}

	/// <summary>
	/// Boss attack: the bosses of the day (bossattack.txt) take the stage's boss places, the last
	/// as its boss and the ones before it as its middle bosses (the map has a point for each).
	/// </summary>
	private void SetBossAttackBosses(StageTableManager.CTable stage)
	{
		BossAttackTableManager.STable day;
		if(BossAttackTableManager.Instance == null || !BossAttackTableManager.Instance.FindTable(ClientDataManager.Instance.BossAttackDay, out day) || day.bossIDList.Count == 0)
			return;

		List<int> bosses = day.bossIDList;
		stage.bossID = bosses[bosses.Count - 1];
		int[] middle = new int[stage.middleBossIDGroup.Length];
		for(int i = 0; i < middle.Length; i++)
			middle[i] = bosses[Mathf.Min(i, Mathf.Max(0, bosses.Count - 2))];
		stage.middleBossIDGroup = middle;
	}

	/// <summary>
	/// Time attack: the hub sends out its first wave. Boss attack: a gauge for each boss; none is
	/// the HUD's boss until it comes out.
	/// </summary>
	private void StartEventDungeon(List<RespawnPoint> enemyPoints)
	{
		switch(StageManager.Instance.stageTable.category)
		{
		case StageTableManager.Category.TIME_ATTACK:
			if(timeAttackHubPoint != null)
				StartTimeAttackWave(false);
			break;
		case StageTableManager.Category.BOSS_ATTACK:
			bossPointList = enemyPoints.FindAll(p => p.RespawnPointCharacter != null);
			CharacterManager.Instance.Boss = null;
			if(DungeonSceneScriptManager.Instance.m_BossAttackEvent != null)
			{
				DungeonSceneScriptManager.Instance.m_BossAttackEvent.InitFrame(bossPointList);
				DungeonSceneScriptManager.Instance.m_BossAttackEvent.SetActive(true);
			}
			break;
		}
	}

	/// <summary>
	/// Time attack: the hub's points take their enemies (refill: the fallen ones again, through
	/// the pool) at full strength for the stage's level, and the hub sends them out group by group.
	/// </summary>
	private void StartTimeAttackWave(bool refill)
	{
		List<CharacterType> types = SpawnTypes(0);
		List<RespawnPoint> points = timeAttackHubPoint.nearRespawnPointList;
		for(int i = 0; i < points.Count; i++)
		{
			if(refill)
			{
				CharacterPoolManager.Instance.AddCharacterPool(points[i].RespawnPointCharacter);
				points[i].CreateCharacter(types[i % types.Count]);
			}
			if(points[i].RespawnPointCharacter != null)
				points[i].RespawnPointCharacter.InitCharacterState();
		}
		timeAttackHubPoint.StartTimeAttackRespawn();
	}

	/// <summary>
	/// Every enemy of the time attack's wave is down and gone from the field.
	/// </summary>
	private bool CheckTimeAttackWaveDown()
	{
		foreach(RespawnPoint point in timeAttackHubPoint.nearRespawnPointList)
		{
			Character character = point.RespawnPointCharacter;
			if(character == null || character.CheckCharacterAlive || character.gameObject.activeSelf)
				return false;
		}
		return true;
	}

	/// <summary>
	/// The event dungeons' own course; true when the sections' course below does not apply. The
	/// time attack has none: it ends at its time, a success with whatever gold it won, and sends a
	/// new wave whenever the last is down. The boss attack is lost when its time runs out; the
	/// boss out on the field is the HUD's boss (its gauge uncovers), none while the next one
	/// waits to come out.
	/// </summary>
	private bool UpdateEventDungeon()
	{
		switch(StageManager.Instance.stageTable.category)
		{
		case StageTableManager.Category.TIME_ATTACK:
			if(DungeonSceneScriptManager.Instance.m_TimeAttackEvent.IsTimeOver)
			{
				state_ = State.Success;
				StartCoroutine(SendResult(true));
				return true;
			}
			if(timeAttackHubPoint != null && CheckTimeAttackWaveDown())
				StartTimeAttackWave(true);
			return true;

		case StageTableManager.Category.BOSS_ATTACK:
			if(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime > bossAttackTimeLimit)
			{
				state_ = State.Fail;
				StartCoroutine(SendResult(false));
				return true;
			}
			Character boss = CharacterManager.Instance.Boss;
			if(boss == null || !boss.CheckCharacterAlive || !boss.gameObject.activeInHierarchy)
			{
				RespawnPoint point = bossPointList.Find(p => p.RespawnPointCharacter.CheckCharacterAlive && p.RespawnPointCharacter.gameObject.activeInHierarchy);
				CharacterManager.Instance.Boss = point != null ? point.RespawnPointCharacter : null;
			}
			break;
		}
		return false;
	}

	private IEnumerator SendResult(bool isSuccess)
	{
		yield return new WaitForSeconds(RESULT_DELAY);
		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetGameResult(isSuccess);
	}
	#endregion Stage

	#region Characters
	/// <summary>
	/// A character has died. An enemy charges the power-up gauge by its rank (and drops its
	/// gold); a fallen active hero hands over to the next living one.
	/// </summary>
	public void OnCharacterDeath(Character character)
	{
		DungeonPlayEvent play = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent;

		if(!character.teamType.Equals(CharacterTeam.Type_Player))
		{
			if(character.ChargeCount > 0 && play.powerUpFrame != null)
				play.AddPowerUpCount(character.ChargeCount);
			if(character.DropGold > 0 && DungeonSceneScriptManager.Instance.m_TimeAttackEvent != null && state_.Equals(State.Fight))
				DungeonSceneScriptManager.Instance.m_TimeAttackEvent.CurrentDropGold += character.DropGold;
			CheckCurrentRespawnPointAttribute();
			if(IsMatchStage && character == CharacterManager.Instance.ActiveEnemy)
				StartCoroutine("ChangeDeadActiveEnemy");
			return;
		}

		if(character.IsTeamMember)
			play.UpdatePlayerGauge(character);
		if(character == CharacterManager.Instance.ActivePlayer)
		{
			play.OnBlood(true);
			StartCoroutine("ChangeDeadActivePlayer");
		}
	}

	private IEnumerator ChangeDeadActivePlayer()
	{
		yield return new WaitForSeconds(CHANGE_DEAD_PLAYER_DELAY);
		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.OnBlood(false);

		System.Guid next;
		if(state_.Equals(State.Fight) && CharacterManager.Instance.GetChangeAvailablePlayer(out next))
			ChangeActivePlayer(next, true);
	}

	/// <summary>
	/// A match: the next living opponent comes on where the fallen one stood.
	/// </summary>
	private IEnumerator ChangeDeadActiveEnemy()
	{
		yield return new WaitForSeconds(CHANGE_DEAD_PLAYER_DELAY);

		Character next = CharacterManager.Instance.Battle_Enemy.Find(c => c != null && c.CheckCharacterAlive);
		if(state_.Equals(State.Fight) && next != null)
			ChangeActiveEnemy(next);
	}

	/// <summary>
	/// A match: this opponent takes the field (in the last active one's place) and fights by itself.
	/// </summary>
	private void ChangeActiveEnemy(Character next)
	{
		Character current = CharacterManager.Instance.ActiveEnemy;
		if(current != null && current != next)
			next.Warp(current.transform.position);
		next.SetActive(true);
		next.InitSwapState();
		next.GetComponent<AICharacter>().enabled = true;
		CharacterManager.Instance.ActiveEnemy = next;
	}

	/// <summary>
	/// Makes the hero with this UID the active player: it takes the place of the one on the
	/// field, which leaves it. Refused (false) outside the fight, for a dead or unknown hero, or
	/// the one already active. A swap by auto play tells the HUD through the auto callback.
	/// </summary>
	public bool ChangeActivePlayer(System.Guid uid, bool isAuto)
	{
		if(!state_.Equals(State.Fight))
			return false;

		Character next;
		if(!CharacterManager.Instance.FindHashPlayer(uid, out next) || !next.CheckCharacterAlive)
			return false;

		Character current = CharacterManager.Instance.ActivePlayer;
		if(current == next)
			return false;

		if(current != null)
		{
			next.Warp(current.transform.position);
			next.transform.rotation = current.transform.rotation;
			current.GetComponent<AICharacter>().enabled = false;
			current.SetActive(false);
		}
		next.SetActive(true);
		next.InitSwapState();
		CharacterManager.Instance.ChangeActivePlayer(uid);
		changeActivePlayerTime_ = Time.time;

		if(isAuto)
			CharacterManager.Instance.Auto_ChangeActivePlayer(uid);

		return true;
	}

	/// <summary>
	/// Arena: hands control to the hero with this UID. False when refused.
	/// </summary>
	public bool ChangeControlPlayer(System.Guid uid)
	{
		return ChangeActivePlayer(uid, false);
	}

	/// <summary>
	/// Fires the team power-up (chain break) of this skill: its effect on the active hero, then
	/// the skill's properties through the power-up frame. A team that makes a set shows the
	/// chain-break overlay first (time stands still meanwhile); its close fires the properties.
	/// </summary>
	public void InitChainBreakEffect(ChainBreakSkillTableManager.STable skillTable)
	{
		Character player = CharacterManager.Instance.ActivePlayer;
		PowerUpFrame frame = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.powerUpFrame;
		if(player == null || frame == null)
			return;

		GameObject effect;
		frame.InitChainBreakEffect(player.gameObject, out effect);

		ChainBreakTableManager.STable setTable;
		if(chainBreakFrame != null && FindTeamSetEffect(out setTable) && setTable.setEffectGroup.Count > 0)
		{
			chainBreakFrame.Init(setTable);
			return;
		}
		frame.PowerUpEffect();
	}

	/// <summary>
	/// The chain-break set the play team makes (by the sum and the list of its group ids).
	/// </summary>
	private bool FindTeamSetEffect(out ChainBreakTableManager.STable setTable)
	{
		setTable = null;
		List<ClientDataManager.Mon_Info> team = new List<ClientDataManager.Mon_Info>();
		if(ChainBreakTableManager.Instance == null || !ClientDataManager.Instance.GetMyTeamList(ref team))
			return false;

		int teamGroupID = 0;
		int[] groupIDArray = new int[ClientDataManager.Instance.TeamSlotMax];
		for(int i = 0; i < team.Count && i < groupIDArray.Length; i++)
		{
			teamGroupID += team[i].nGroupID;
			groupIDArray[i] = team[i].nGroupID;
		}
		return ChainBreakTableManager.Instance.FindTable(teamGroupID, groupIDArray, out setTable);
	}
	#endregion Characters

	void OnDestroy()
	{
		entrancePoint = null;
		exitPoint = null;
		timeAttackHubPoint = null;
		currentRespawnTriggerPoint = null;
		gameSection_ = null;
		sectionList = null;
		chainBreakFrame = null;
		playerPointList = null;
		enemyPointList = null;
		respawnTriggerPointList = null;
		skillCoolStartTime_ = null;
		instance_ = null;
	}
}
