/*
 * Runs the chain-break power-up: filling the charge gauge, firing the skill, applying its effects
 * and timing them out. InitPowerUp, a coroutine, picks the skill from the team's combined group
 * IDs and loads the gauge and effect prefab. AddCount fills the charge until the GameManager
 * trigger count is reached, and SetTrigger then shows the button, or fires at once under auto
 * play. OnPowerUpClick hands the skill to GameManager, whose call back into PowerUpEffect applies
 * the properties and starts the release timer. Update undoes summon and metamorphosis effects when
 * that timer runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerUpFrame : MonoBehaviour {
	/// <summary>
	/// Charge amounts for each kind of hit, meant to be passed to AddCount.
	/// </summary>
	public const int TYPE_NORMAL_ADD_VALUE	= 3;
	public const int TYPE_SPECIAL_ADD_VALUE	= 5;
	public const int TYPE_EPIC_ADD_VALUE	= 10;
	public const int TYPE_BOSS_ADD_VALUE	= 50;

	/// <summary>
	/// A team with exactly this many members gets no set effect at all.
	/// </summary>
	private const int MIN_ACTIVE_TEAM_COUNT	= 1;
	private const float MIN_RELEASE_TIME	= 3.0f;
	/// <summary>
	/// Skill used when no set-effect row matches the team.
	/// </summary>
	private const int defaultSkillID		= 2000000;

	public GameObject powerUpBtn;
	public UILabel powerUpBtnLb;

	public GameObject powerUpGaugeObj;
	private CharacterPowerUpGauge powerUpGauge;

	public GameObject powerUpEffect;
	private GameObject powerEffect;

	[HideInInspector]
	public GameObject chainBreakEffect;

	private int chargeCount;
	private Vector3 chainBreakPos	= Vector3.zero;
	private bool isExistSetEffect;
	private ChainBreakTableManager.STable setEffectTable;
	private ChainBreakSkillTableManager.STable skillTable;

	/// <summary>
	/// Real-time deadline, compared with Time.realtimeSinceStartup in Update, after which active
	/// effects are cleared.
	/// </summary>
	private float releaseUpdateTime;
	private bool isOnPowerUpTrigger;
	private bool isActivePowerUp;


	public int GetChargeCount {
		get {
			return chargeCount;
		}
	}

	public bool CheckExistSetEffect {
		get {
			return isExistSetEffect;
		}
	}

	/// <summary>
	/// True only while the power-up is active and the skill contains SummonTeam or Metamorphosis.
	/// </summary>
	public bool CheckActivePowerUp {
		get {
			return CheckActiveProperty(skillTable);
		}
	}

	private void Awake() {
		powerUpBtnLb.text = MagiStringUtil.GetString((int)MagiStringUtil.eStringIndexDefine.GameString_OnePunch);
		powerUpBtn.SetActive(false);
	}

	public void SetActive(bool isSwitch) {
		gameObject.SetActive(isSwitch);

		// When the frame is enabled, the effect and button come back only if a trigger is pending;
		// when it is disabled, they are always hidden.
		SetPowerUpEffect(isSwitch ? isOnPowerUpTrigger : isSwitch);
	}

	private void Update() {
		if(isActivePowerUp) {
			if(releaseUpdateTime <= Time.realtimeSinceStartup) {
				isActivePowerUp = false;
				ClearProperty(skillTable);
			}
		}
	}

	public IEnumerator InitPowerUp() {
		int teamGroupID = 0;
		int[] groupIDArray = new int[ClientDataManager.Instance.TeamSlotMax];

		List<ClientDataManager.Mon_Info> currentTeamList = new List<ClientDataManager.Mon_Info>();
		// If the team list cannot be read, it stays empty and the feature is still marked as
		// present.
		if(ClientDataManager.Instance.GetMyTeamList(ref currentTeamList)) {
			if(currentTeamList.Count.Equals(MIN_ACTIVE_TEAM_COUNT)) {
				isExistSetEffect = false;
				yield break;
			}
		}

		isExistSetEffect = true;
		for(int i = 0; i < currentTeamList.Count; i++) {
			// The sum of the group IDs and the per-slot array together form the key for the
			// set-effect table lookup.
			teamGroupID += currentTeamList[i].nGroupID;
			groupIDArray[i] = currentTeamList[i].nGroupID;
		}

		bool isExist = ChainBreakTableManager.Instance.FindTable(teamGroupID, groupIDArray, out setEffectTable);
		
		int powerUpSkillID = isExist ? setEffectTable.skillID : defaultSkillID;		
		
		// The gauge and effect are created only when the skill row exists; the effect prefab
		// arrives later through LoadChainBreakEffectComplateCB.
		if(ChainBreakSkillTableManager.Instance.FindTable(powerUpSkillID, out skillTable)) {
			GameObject createGauge = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.damageTextGroup, powerUpGaugeObj);
			powerUpGauge = createGauge.GetComponent<CharacterPowerUpGauge>();

			Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB 
				= new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadChainBreakEffectComplateCB);
			PrefabManager.Instance.LoadPrefab (string.Empty, skillTable.effectPath.ToLower(), System.Guid.Empty, loadComplateCB);
		}
	}

	public void AddCount(int addCount) {
		// No charging while the feature is off, while a trigger waits to be used, or while a
		// power-up is running.
		if(!isExistSetEffect) return;
		if(isOnPowerUpTrigger) return;
		if(isActivePowerUp) return;

		chargeCount += addCount;
		if(powerUpGauge != null)
			powerUpGauge.SetComboValue(chargeCount, GameManager.Instance.chainBreakTriggerCount);
		// For example, with a trigger count of 20, a charge of 18 plus TYPE_NORMAL_ADD_VALUE gives
		// 21, so the gauge shows 21 and SetTrigger then resets the charge to 0.
		if(chargeCount >= GameManager.Instance.chainBreakTriggerCount) {
			SetTrigger(true);
		}
	}

	public void CancelTrigger() {
		isOnPowerUpTrigger = false;
		isActivePowerUp = false;
		chargeCount = 0;
		if(powerUpGauge != null)
			powerUpGauge.SetComboValue(chargeCount, GameManager.Instance.chainBreakTriggerCount);
	}

	public void OnPowerUpClick() {
		if(!isExistSetEffect) return;
		if(!GameManager.Instance.GetState(GameManager.State.Fight)) return;

		// A tutorial step that waits on this button is marked done.
		if(TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
			TutorialManager.Instance.ClearSelectEventSequence();
	
		MagiPlugin.SetVibration(500);
		GameManager.Instance.InitChainBreakEffect(skillTable);
	}

	private void OnAutoPowerUp() {
		if(!isExistSetEffect) return;
		if(!GameManager.Instance.GetState(GameManager.State.Fight)) return;

		switch(ClientDataManager.Instance.SelectGameMode)
		{
		// In these modes auto-firing stops once a boss exists and is dead.
		case ClientDataManager.GameMode.NormalMode:
		case ClientDataManager.GameMode.InfinityMode:
			if(CharacterManager.Instance.Boss != null && !CharacterManager.Instance.Boss.CheckCharacterAlive)
				return;
			break;
		case ClientDataManager.GameMode.TimeAttackMode:
		case ClientDataManager.GameMode.BossAttackMode:
			if(CharacterManager.Instance.CheckStageClear())
				return;
			break;
		// PvP-style modes never auto-fire; any other mode falls through and fires.
		case ClientDataManager.GameMode.ArenaMode:
		case ClientDataManager.GameMode.ExpeditionMode:
			return;
		}

		GameManager.Instance.InitChainBreakEffect(skillTable);
	}

	// isSwitch PowerUp Effect 보이기 숨기기
	private void SetTrigger(bool isSwitch) {
		// The charge always restarts from zero, whether the trigger turns on or off.
		chargeCount = 0;

		isOnPowerUpTrigger = isSwitch;
		SetPowerUpEffect(isSwitch);

		// With auto play and the Auto Command item active, a new trigger fires at once, without a
		// tap.
		if(isSwitch && ClientDataManager.Instance.Auto_Play && 
			BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Command, ClientDataManager.Instance.SelectGameMode))
			OnAutoPowerUp();
	}

	public void PowerUpEffect() {
		SetSkillProperty(CharacterManager.Instance.ActivePlayer);

		// The release delay is the longest property duration, but never less than
		// MIN_RELEASE_TIME: durations of 2 and 5 give 5 seconds, and a single 1 gives 3.
		float propertyMaxTime = 0.0f;
		for(int i = 0; i < skillTable.skillPropertyList.Count; i ++) {
			propertyMaxTime = Mathf.Max(propertyMaxTime, skillTable.skillPropertyList[i].durationTime);
		}
		releaseUpdateTime = Time.realtimeSinceStartup + Mathf.Max(propertyMaxTime, MIN_RELEASE_TIME);
		isActivePowerUp = true;
		if(powerUpGauge != null)
			powerUpGauge.SetComboValue(propertyMaxTime);

		// Hides the button and effect and zeroes the charge, so AddCount stays blocked until
		// isActivePowerUp clears.
		SetTrigger(false);
	}

	private void SetPowerUpEffect(bool isSwitch) {
		// The effect is created lazily on first use under the scene root, with the prefab's local
		// scale and position.
		if(powerEffect == null) {
			if(powerUpEffect != null) {
				powerEffect = Instantiate(powerUpEffect) as GameObject;
				powerEffect.transform.parent = DungeonSceneScriptManager.Instance.m_Root.transform;
				powerEffect.transform.localScale = powerUpEffect.transform.localScale;
				powerEffect.transform.localPosition = powerUpEffect.transform.localPosition;
				powerEffect.SetActive(isSwitch);
			}
		}
		else {
			powerEffect.SetActive(isSwitch);
		}

		powerUpBtn.SetActive(isSwitch);
	}

	private void LoadChainBreakEffectComplateCB (string tableName, GameObject obj, System.Guid uid, string name, params object[] param) {
		if(obj == null) return;
		chainBreakEffect = obj;
		chainBreakPos = obj.transform.position;
	}

	public void InitChainBreakEffect(GameObject target, out GameObject effectObj) {
		effectObj = null;
		// Gives back null until the effect prefab has loaded.
		if(chainBreakEffect == null) {
			return;
		}

		// A set-effect skill uses either a UI child with the prefab's rotation or a world object
		// placed at the target by MagiCameraAction; the default skill always uses a UI child.
		if(setEffectTable != null) {
				if(skillTable.isUIEffect) {
					effectObj = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, chainBreakEffect, true, true);
					effectObj.transform.rotation = chainBreakEffect.transform.rotation;
				}
				else {
					effectObj = Instantiate(chainBreakEffect) as GameObject;
					MagiCameraAction getAction = effectObj.GetComponent<MagiCameraAction>();
					if(getAction != null) {
						getAction.SetObject(target.transform.position, chainBreakEffect.transform.localScale, 
												target.transform.rotation);
					}
				}
		}
		else {
			effectObj = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, chainBreakEffect, true, true);
		}
		effectObj.SetActive (true);
	}

	// target에 PowerUpSkillInfo 파일의 skillProperty 속성들 적용
	private void SetSkillProperty(Character activeCharacter) {
		bool isBuff;
		bool isDebuff;
		List<Character> availableList = new List<Character>();
		// CheckProperty also starts any summon or metamorphosis properties as a side effect. If
		// there is an Attack property, every available character of the opposing team is damaged
		// using the whole property list.
		if(CheckProperty(skillTable, out isBuff, out isDebuff)) {
			if(CharacterManager.Instance.GetAvailableCharacterList(
				activeCharacter.teamType.Equals(CharacterTeam.Type_Player) ? CharacterTeam.Type_Enemy : CharacterTeam.Type_Player,	// activeCharacter Team 반대방향으로 데미지 입히는중
				ref availableList)) {
				for(int i = 0; i < availableList.Count; i ++) {
					availableList[i].InstantlyDamage(activeCharacter, skillTable.skillPropertyList);
				}
			}

			if(isBuff) {
				activeCharacter.AddBuff(skillTable.skillPropertyList);	// activeCharacter에 버프 입히기
			}
		}
		else {
			// With no Attack property, buffs go to the acting character and debuffs go to each
			// opposing character.
			if(isBuff) {
				activeCharacter.AddBuff(skillTable.skillPropertyList);
			}

			if(isDebuff) {
				if(CharacterManager.Instance.GetAvailableCharacterList(
					activeCharacter.teamType.Equals(CharacterTeam.Type_Player) ? CharacterTeam.Type_Enemy : CharacterTeam.Type_Player,
					ref availableList)) {
					for(int i = 0; i < availableList.Count; i ++) {
						availableList[i].AddDebuff(skillTable.skillPropertyList, activeCharacter);
					}
				}
			}
		}
	}

	private bool CheckProperty(ChainBreakSkillTableManager.STable table, out bool isBuff, out bool isDebuff) {
		bool isDamageAttach = false;	// 공격류 속성 포함시 true
		isBuff = false;
		isDebuff = false;

		// The scan sets flags for buff and debuff types and returns true only if some property is
		// Attack.
		for(int i = 0; i < table.skillPropertyList.Count; i ++) {
			switch(table.skillPropertyList[i].type) {
			case ESkillType.Attack:
				isDamageAttach = true;
				break;
			case ESkillType.Heal:
			case ESkillType.HealMaxRatio:
			case ESkillType.Buff_AddAttackSpeed:
			case ESkillType.Buff_AddMoveSpeed:
			case ESkillType.Buff_AddPhysicalAttack:
			case ESkillType.Buff_AddPhysicalDefense:
			case ESkillType.Buff_AddMagicAttack:
			case ESkillType.Buff_AddMagicDefense:
			case ESkillType.Buff_AddCritical:
			case ESkillType.Buff_AddAvoidChance:
			case ESkillType.Buff_SuperArmor:
			case ESkillType.Buff_RewindSkillTime:
				isBuff = true;
				break;
			case ESkillType.Debuff_Stun:
			case ESkillType.Debuff_MinusAttackSpeed:
			case ESkillType.Debuff_MinusMoveSpeed:
			case ESkillType.Debuff_MinusPhysicalAttack:
			case ESkillType.Debuff_MinusPhysicalDefense:
			case ESkillType.Debuff_MinusMagicAttack:
			case ESkillType.Debuff_MinusMagicDefense:
				isDebuff = true;
				break;
			case ESkillType.SummonTeam:
				SetSummonTeam();
				break;
			case ESkillType.SummonMinion:
				SetSummonMinion(table.skillPropertyList[i]);
				break;
			case ESkillType.Metamorphosis:
				SetMetamorphosis(table.skillPropertyList[i]);
				break;
			}
		}
		return isDamageAttach;
	}

	private void SetSummonTeam() {
		// PvP
		switch(StageManager.Instance.stageTable.category) {
		// Team summons are skipped in PvP stage categories.
		case StageTableManager.Category.PVP33:
		case StageTableManager.Category.PVP_TEST:
			return;
		}

		// Every party member except the active player is brought onto the field.
		for(int i = 0; i < CharacterManager.Instance.Battle_Player.Count; i ++) {
			if(!CharacterManager.Instance.ActivePlayer.Equals(CharacterManager.Instance.Battle_Player[i]))
				CharacterManager.Instance.Battle_Player[i].SetPartyActive(true);
		}
	}

	private void SetSummonMinion(ESkillProperty property) {
		CharacterManager.Instance.AddMinion(CharacterManager.Instance.ActivePlayer, property);
	}

	private void SetMetamorphosis(ESkillProperty property) {
		CharacterManager.Instance.InitMetamorphosis(CharacterManager.Instance.ActivePlayer, property);
	}

	/// <summary>
	/// Runs when the release time passes, undoing the effects that CheckActivePowerUp counts as
	/// lasting.
	/// </summary>
	private void ClearProperty(ChainBreakSkillTableManager.STable table) {
		System.Guid next = new System.Guid();
		Character minion = null;
		for(int i = 0; i < table.skillPropertyList.Count; i ++) {
			switch(table.skillPropertyList[i].type) {
			case ESkillType.SummonTeam:
				for(int j = 0; j < CharacterManager.Instance.Battle_Player.Count; j ++) {
					if(!CharacterManager.Instance.ActivePlayer.Equals(CharacterManager.Instance.Battle_Player[j]))
						CharacterManager.Instance.Battle_Player[j].SetPartyActive(false);
				}
				break;
			// Minions are left in place.
			case ESkillType.SummonMinion:
				break;
			case ESkillType.Metamorphosis:
				// Only undone if the active player is still the transformed form, whose table ID
				// equals useValue.
				if(!table.skillPropertyList[i].useValue.Equals(CharacterManager.Instance.ActivePlayer.tableID))
					break;

				minion = CharacterManager.Instance.ActivePlayer;
				// Control passes to another available player if there is one, and the transformed
				// character is then removed from the battle list and killed.
				if(CharacterManager.Instance.GetChangeAvailablePlayer(out next)) {
					CharacterManager.Instance.ChangeActivePlayer(next);
					DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.RefreshCharacterInfo();
				}

				if(CharacterManager.Instance.Battle_Player != null && 
					CharacterManager.Instance.Battle_Player.Contains(minion)) {
					CharacterManager.Instance.Battle_Player.Remove(minion);
					minion.Death(Character.SubState.Init);
				}
				break;
			}
		}
	}

	private bool CheckActiveProperty(ChainBreakSkillTableManager.STable table) {
		if(table == null) return false;
		// Returns false when no power-up is running.
		if(!isActivePowerUp) return isActivePowerUp;

		for(int i = 0; i < table.skillPropertyList.Count; i ++) {
			switch(table.skillPropertyList[i].type) {
			case ESkillType.SummonTeam:
			case ESkillType.Metamorphosis:
				return isActivePowerUp;
			}
		}

		return false;
	}

	/// <summary>
	/// Releases references to scene objects and tables when the frame is destroyed.
	/// </summary>
	private void OnDestroy() {
		powerUpBtn = null;
		powerUpBtnLb = null;
		powerUpGaugeObj = null;
		powerUpGauge = null;
		powerUpEffect = null;
		powerEffect = null;
		skillTable = null;
		chainBreakEffect = null;
		setEffectTable = null;
	}
}
