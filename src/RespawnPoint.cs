/*
 * Marks a spawn or registration point in the level and registers it with its parent Section and,
 * once GameManager exists, with GameManager according to respawnType. Enemy-type points attach
 * themselves to the nearest respawn trigger point, or to the time-attack hub, and so build that
 * point's nearRespawnPointList. When the active player enters a trigger, or StartTimeAttackRespawn
 * is called on the hub, the attached points are grouped by respawnGroupNumber and released one
 * group at a time. A 0.33-second poll moves to the next group once every character in the current
 * group is dead or missing. Each point holds a single character, taken from the pool or loaded by
 * CreateCharacter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RespawnPoint : MonoBehaviour
{
	public RespawnType respawnType;
	//그룹 숫자가 낮은 포인트부터 캐릭터가 스폰함.
	public int respawnGroupNumber;
	/// <summary>
	/// Seconds to wait before the character is released; exactly 0 releases it at once, and any
	/// other value goes through the RespawnDelayTime coroutine.
	/// </summary>
	public float respawnDelayTime;
	/// <summary>
	/// The one character this point releases, set either from the pool in CreateCharacter or after
	/// an asset load in LoadPrefabCompleteCB; while null, RespawnCharacterActive does nothing.
	/// </summary>
	private Character currentRespawnCharacter;
	/// <summary>
	/// Becomes true once registration is done; for enemy and time-attack enemy types this happens
	/// only after their waiting coroutine finishes.
	/// </summary>
	private bool isComplete;
	[HideInInspector]
	public List<RespawnPoint> nearRespawnPointList = new List<RespawnPoint>();
	/// <summary>
	/// Rebuilt by SetRespawnGroupList as one inner list per distinct group number, in ascending
	/// order.
	/// </summary>
	private List<List<RespawnPoint>> respawnGroupList = new List<List<RespawnPoint>>();
	/// <summary>
	/// An index into respawnGroupList, not a respawnGroupNumber value.
	/// </summary>
	private int activeGroupNumber;
	/// <summary>
	/// Blocks a trigger point from starting again after its first activation; CreateCharacter also
	/// sets it once a character is ready or its table lookup fails.
	/// </summary>
	private bool isRespawnActive;
	
	public Character RespawnPointCharacter {
		get { return currentRespawnCharacter; }
	}

	public bool PointSettingComplete {
		get{ return isComplete; }
	}
	
	void Awake ()
	{
		// Hides the marker's mesh so the point has no visible shape in play.
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if(renderer != null)
		{
			renderer.enabled = false;
		}

		// The point is expected to be a direct child of an object that carries a Section.
		Section section = transform.parent.GetComponent<Section>();
		section.respawnPoint.Add(this);
		// Awake can run before the GameManager singleton exists, so registration waits for it.
		StartCoroutine("Wait");
	}
	
	IEnumerator Wait()
	{
		while(GameManager.Instance == null)
		{
			yield return null;
		}

		RespawnInit();
	}
	
	void RespawnInit()
	{
		// Entrance, exit and hub are stored in single GameManager fields, so a later point of the
		// same type replaces an earlier one, while player, enemy and trigger points are added to
		// lists.
		switch(respawnType)
		{
		case RespawnType.Type_Entrance:
			GameManager.Instance.entrancePoint = this;
			isComplete = true;
			break;
		case RespawnType.Type_Exit:
			GameManager.Instance.exitPoint = this;
			isComplete = true;
			break;
		case RespawnType.Type_Player :
			GameManager.Instance.AddPlayerPoint(this);
			isComplete = true;
			break;
		case RespawnType.Type_Enemy :
			GameManager.Instance.AddEnemyPoint(this);
			isComplete = true;
			break;
		case RespawnType.Type_Respawn_Trigger :
			GameManager.Instance.AddRespawnTriggerPoint(this);
			isComplete = true;
			break;
		// These types must find a registered trigger point, so they wait until
		// GameManager.GameSection is set before searching.
		case RespawnType.Type_Normal :
		case RespawnType.Type_Special :
		case RespawnType.Type_Epic :
		case RespawnType.Type_Boss :
		case RespawnType.Type_Middle_Boss :
			StartCoroutine("WaitSectionLoadComplete");
			break;
		case RespawnType.Type_TimeAttack_Hub :
			GameManager.Instance.timeAttackHubPoint = this;
			isComplete = true;
			break;
		// Time-attack enemies attach to the hub, which may register after them.
		case RespawnType.Type_TimeAttack_Normal :
		case RespawnType.Type_TimeAttack_Elit :
			StartCoroutine("WaitHubLoadComplete");
			break;
		}
	}

	IEnumerator WaitSectionLoadComplete()
	{
		while(GameManager.Instance.GameSection == null)
		{
			yield return null;
		}

		// If no trigger is found, the point is never attached to any group and no trigger releases
		// it, yet isComplete still becomes true.
		RespawnPoint trigger = GameManager.Instance.FindNearRespawnTriggerPoint(transform.position);

		if(trigger != null)
		{
			trigger.nearRespawnPointList.Add(this);
		}

		isComplete = true;
	}

	IEnumerator WaitHubLoadComplete()
	{
		while(GameManager.Instance.timeAttackHubPoint == null)
		{
			yield return null;
		}

		GameManager.Instance.timeAttackHubPoint.nearRespawnPointList.Add(this);
		isComplete = true;
	}

	public bool RespawnActive {
		get { return isRespawnActive; }
	}

	void OnTriggerEnter(Collider other)
	{
		// Only trigger points react to contact, and only to the active player's Character, so
		// other colliders and inactive players are ignored.
		switch(respawnType)
		{
		case RespawnType.Type_Respawn_Trigger :
			Character player = other.gameObject.GetComponent<Character>();
			
			if(player == null)
			{
				return;
			}
			
			if(CharacterManager.Instance.ActivePlayer != player)
			{
				return;
			}

			if(isRespawnActive == true)
			{
				return;
			}

			//현재 활성화된 트리거 포인트를 저장해 둔다.
			GameManager.Instance.currentRespawnTriggerPoint = this;
			// Groups are rebuilt from the current list, and group index 0 is released at once,
			// before the first poll.
			SetRespawnGroupList();
			activeGroupNumber = 0;
			RespawnGroupCharacterActive(activeGroupNumber);

			// Starts polling right away; ActiveRespawnGroup cancels the repeat itself after the
			// last group.
			InvokeRepeating("ActiveRespawnGroup", 0f, 0.33f);

			// 현제 Pop up을 최상위로 올린다.
			ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Adventure_Enemy_Respawn;
			
			if(TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.CheckTutorial();
			}

			isRespawnActive = true;
			break;
		}
	}

	/// <summary>
	/// Runs the same start sequence as a trigger entry, but only on the hub and without the player
	/// and isRespawnActive checks.
	/// </summary>
	public void StartTimeAttackRespawn()
	{
		if(respawnType.Equals(RespawnType.Type_TimeAttack_Hub) == false)
		{
			return;
		}

		GameManager.Instance.currentRespawnTriggerPoint = this;
		SetRespawnGroupList();
		activeGroupNumber = 0;
		RespawnGroupCharacterActive(activeGroupNumber);
		
		InvokeRepeating("ActiveRespawnGroup", 0f, 0.33f);
		
		// 현제 Pop up을 최상위로 올린다.
		ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Adventure_Enemy_Respawn;
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.CheckTutorial();
		}
	}

	/// <summary>
	/// Example: group numbers 2,0,2,1 sort to 0,1,2,2 and become groups [0],[1],[2,2]; a new group
	/// opens whenever the number changes, and the last item closes the final group. An empty list
	/// gives no groups.
	/// </summary>
	void SetRespawnGroupList()
	{
		respawnGroupList.Clear();
		
		//번호가 낮은 포인트 부터 정렬 한다.
		nearRespawnPointList.Sort((RespawnPoint a, RespawnPoint b) => { return a.respawnGroupNumber.CompareTo(b.respawnGroupNumber); });
		
		int groupNumber = 0;
		List<RespawnPoint> pointGroup = new List<RespawnPoint>();
		
		for(int i = 0; i < nearRespawnPointList.Count; ++i)
		{
			//그룹 번호가 다르면
			if(groupNumber.Equals(nearRespawnPointList[i].respawnGroupNumber) == false)
			{
				groupNumber = nearRespawnPointList[i].respawnGroupNumber;
				//포인트 그룹을 새로 만든다.
				if(pointGroup.Count.Equals(0) == false)
				{
					respawnGroupList.Add(pointGroup);
					pointGroup = new List<RespawnPoint>();
				}
				
				pointGroup.Add(nearRespawnPointList[i]);
				
				if(i.Equals(nearRespawnPointList.Count - 1))
				{
					respawnGroupList.Add(pointGroup);
				}
			}
			else//같으면
			{
				//포인트 그룹에 넣는다.
				pointGroup.Add(nearRespawnPointList[i]);
				
				if(i.Equals(nearRespawnPointList.Count - 1))
				{
					respawnGroupList.Add(pointGroup);
				}
			}
		}
	}

	/// <summary>
	/// Waits while any character in the current group is non-null and alive. A group whose
	/// characters are all null or dead counts as cleared, and the next group is released.
	/// </summary>
	void ActiveRespawnGroup()
	{
		if(activeGroupNumber.Equals(respawnGroupList.Count))
		{
			CancelInvoke("ActiveRespawnGroup");
			return;
		}
		
		for(int i = 0; i < respawnGroupList[activeGroupNumber].Count; ++i)
		{
			Character character = respawnGroupList[activeGroupNumber][i].currentRespawnCharacter;
			
			//해당 번호 캐릭터가 null이 아니고 살아있으면 리턴.
			if(character != null && character.CheckCharacterAlive)
			{
				return;
			}
		}
		
		// After the last group the index equals the count, so RespawnGroupCharacterActive returns
		// early and the next tick cancels the invoke.
		activeGroupNumber++;
		RespawnGroupCharacterActive(activeGroupNumber);
	}

	void RespawnGroupCharacterActive(int activeGroupNum)
	{
		//그룹 갯수와 번호가 같으면 리턴
		if(respawnGroupList.Count.Equals(activeGroupNum))
		{
			return;
		}

		// Once the stage is in the Success state, no further groups are released.
		if (GameManager.Instance.GetState () == GameManager.State.Success)
				return;
			
		for(int i = 0; i < respawnGroupList[activeGroupNum].Count; ++i)
		{
			respawnGroupList[activeGroupNum][i].RespawnCharacterActive();
		}

		GameManager.Instance.CheckCurrentRespawnPointAttribute();
	}

	public void RespawnCharacterActive()
	{
		if(currentRespawnCharacter == null)
		{
			return;
		}
		
		// An exact float comparison, so only a delay of exactly 0 skips the coroutine.
		if(respawnDelayTime.Equals(0f))
		{
			currentRespawnCharacter.SetEnemyRespawn();
		}
		else
		{
			StartCoroutine("RespawnDelayTime");
		}
	}

	
	public void RespawnCharacterActiveImmediately()
	{
		if(currentRespawnCharacter == null)
		{
			return;
		}
		
		// Cancels a pending RespawnDelayTime, but also every other coroutine on this component,
		// including the registration waits.
		StopAllCoroutines();
		
		if(GameManager.Instance.GetState(GameManager.State.Fight))
		{
			currentRespawnCharacter.SetEnemyRespawn();
		}
	}

	IEnumerator RespawnDelayTime()
	{
		// The Fight state is checked after the delay, so a state change during the wait stops the
		// release.
		yield return new WaitForSeconds(respawnDelayTime);

		if(GameManager.Instance.GetState(GameManager.State.Fight))
		{
			currentRespawnCharacter.SetEnemyRespawn();
		}
	}

	public void CreateCharacter(CharacterType type)
	{
		// Types not handled below keep ID 0, and any character type other than POWER or SPEED uses
		// the magic monster ID.
		int characterId = 0;
		
		switch(respawnType)
		{
		case RespawnType.Type_Normal :
		case RespawnType.Type_TimeAttack_Normal :
			if(type.Equals(CharacterType.POWER))
			{
				characterId = StageManager.Instance.stageTable.normalMonsterID.powerTypeMonsterID;
			}
			else if(type.Equals(CharacterType.SPEED))
			{
				characterId = StageManager.Instance.stageTable.normalMonsterID.speedTypeMonsterID;
			}
			else
			{
				characterId = StageManager.Instance.stageTable.normalMonsterID.magicTypeMonsterID;
			}
			break;
		case RespawnType.Type_Special :
			if(type.Equals(CharacterType.POWER))
			{
				characterId = StageManager.Instance.stageTable.specialMonsteID.powerTypeMonsterID;
			}
			else if(type.Equals(CharacterType.SPEED))
			{
				characterId = StageManager.Instance.stageTable.specialMonsteID.speedTypeMonsterID;
			}
			else
			{
				characterId = StageManager.Instance.stageTable.specialMonsteID.magicTypeMonsterID;
			}
			break;
		case RespawnType.Type_Epic :
		case RespawnType.Type_TimeAttack_Elit :
			if(type.Equals(CharacterType.POWER))
			{
				characterId = StageManager.Instance.stageTable.elitMonsterID.powerTypeMonsterID;
			}
			else if(type.Equals(CharacterType.SPEED))
			{
				characterId = StageManager.Instance.stageTable.elitMonsterID.speedTypeMonsterID;
			}
			else
			{
				characterId = StageManager.Instance.stageTable.elitMonsterID.magicTypeMonsterID;
			}
			break;
		case RespawnType.Type_Middle_Boss :
			characterId = StageManager.Instance.stageTable.GetMidBossID;
			break;
		case RespawnType.Type_Boss :
			characterId = StageManager.Instance.stageTable.bossID;
			break;
		}
		
		// A pool hit is set up here; a miss starts an asset load that LoadPrefabCompleteCB
		// finishes later.
		if(CharacterPoolManager.Instance.GetCharacterFromPool(characterId, out currentRespawnCharacter) == false)
		{
			CharacterTableManager.CTable table;
			
			if(CharacterTableManager.Instance.FindTable(characterId, out table))
			{
				Magi.LoadAssetbundle.LoadPrefabComplateCB delFunc = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPrefabCompleteCB);
				
				CharacterManager.Instance.LoadFromTable(table.id,
				                                        System.Guid.NewGuid(),
				                                        string.Empty,
				                                        delFunc,
				                                        new object[] {CharacterTeam.Type_Enemy});
			}
			else
			{
				// No table exists for this ID, so the point is marked active with no character to
				// release.
				isRespawnActive = true;
			}
		}
		else
		{
			if(StageManager.Instance != null && StageManager.Instance.stageTable != null)
			{
				currentRespawnCharacter.level = StageManager.Instance.stageTable.level;
			}
			
			if(CharacterManager.Instance.Battle_Enemy != null && CharacterManager.Instance.Battle_Enemy.Contains(currentRespawnCharacter) == false)
			{
				CharacterManager.Instance.Battle_Enemy.Add(currentRespawnCharacter);
			}
			
			currentRespawnCharacter.Warp(this);
			isRespawnActive = true;
		}
	}

	//보스전일때 호출.
	public void CreateCharacter()
	{
		// Always loads from an asset bundle without trying the pool; only Middle_Boss and Boss
		// points get a nonzero ID.
		int characterId = 0;
		
		switch(respawnType)
		{
		case RespawnType.Type_Middle_Boss :
			characterId = StageManager.Instance.stageTable.GetMidBossID;
			break;
		case RespawnType.Type_Boss :
			characterId = StageManager.Instance.stageTable.bossID;
			break;
		}

		CharacterTableManager.CTable table;
			
		if(CharacterTableManager.Instance.FindTable(characterId, out table))
		{
			Magi.LoadAssetbundle.LoadPrefabComplateCB delFunc = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPrefabCompleteCB);
			
			CharacterManager.Instance.LoadFromTable(table.id,
			                                        System.Guid.NewGuid(),
			                                        string.Empty,
			                                        delFunc,
			                                        new object[] {CharacterTeam.Type_Enemy});
		}
		else
		{
			isRespawnActive = true;
		}
	}
	
	/// <summary>
	/// Finishes an asset load: the instance is placed under the character root and gets its UID,
	/// name and table ID. tableName must parse as an integer, and param[0] must be a CharacterTeam.
	/// </summary>
	private void LoadPrefabCompleteCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		if(go == null)
			return;
		
		GameObject newChar = Instantiate(go) as GameObject;
		GameObject CharacterRoot = CharacterManager.Instance.GetRootInstance();
		newChar.transform.parent = CharacterRoot.transform;
		
		currentRespawnCharacter = newChar.GetComponent<Character>();
		currentRespawnCharacter.UID = uid;
		currentRespawnCharacter.Name = name;
		currentRespawnCharacter.tableID = System.Convert.ToInt32(tableName);
		currentRespawnCharacter.teamType = (CharacterTeam)param[0];
		
		PlayerController pc = currentRespawnCharacter.GetComponent<PlayerController>();
		AICharacter ai = currentRespawnCharacter.GetComponent<AICharacter>();

		switch(StageManager.Instance.stageTable.category)
		{
		case StageTableManager.Category.TUTORIAL: 
		case StageTableManager.Category.NORMAL: 
		case StageTableManager.Category.INFINITE:
		case StageTableManager.Category.BOSS_ATTACK:
			// Categories not listed here leave ChargeCount at its default.
			currentRespawnCharacter.ChargeCount = AddPowerUpValue(respawnType);
			break;
		case StageTableManager.Category.TIME_ATTACK:
			currentRespawnCharacter.ChargeCount = AddPowerUpValue(respawnType);
			// TimeAttack_Normal drops normalMob_Gold, and every other type here drops
			// elitMob_Gold.
			currentRespawnCharacter.DropGold = respawnType.Equals(RespawnType.Type_TimeAttack_Normal) == true? StageManager.Instance.stageTable.normalMob_Gold : StageManager.Instance.stageTable.elitMob_Gold;
			break;
		}

		// The boss is recognised by its table ID matching the stage's bossID.
		if(StageManager.Instance.stageTable.bossID.Equals(currentRespawnCharacter.tableID))
		{
			CharacterManager.Instance.bossUID = uid;
			CharacterManager.Instance.Boss = currentRespawnCharacter;
		}
		
		// Unlike the pool path, this adds the character without a Contains check.
		CharacterManager.Instance.Battle_Enemy.Add(currentRespawnCharacter);
		
		if(StageManager.Instance != null && StageManager.Instance.stageTable != null)
		{
			currentRespawnCharacter.level = StageManager.Instance.stageTable.level;
		}

		//엘리트 몹의 경우 이펙트를 파티클을 붙여준다.
		if(respawnType.Equals(RespawnType.Type_Epic))
		{
			GameObject effect = NGUITools.AddChild(newChar, CharacterManager.Instance.elitCharacterEffect_);

			Transform shadow = newChar.transform.FindChild("shadow");

			if(shadow != null)
			{
				effect.transform.localScale = shadow.transform.localScale * 9.5f;
			}

			effect.name = "enemy_ground";
			currentRespawnCharacter.m_Elit_Effect = effect;
		}
		
		// Both PlayerController and AICharacter are expected on the prefab; enemies are driven by
		// AI only.
		pc.enabled = false;
		ai.enabled = true;
		
		currentRespawnCharacter.Warp(this);
		currentRespawnCharacter.InitCharacterState();
		// The character stays hidden at this point until RespawnCharacterActive calls
		// SetEnemyRespawn.
		currentRespawnCharacter.SetActive(false);
		
		isRespawnActive = true;
	}

	/// <summary>
	/// Example: Type_Special gives 5, while types not listed, such as Type_Entrance, give 0.
	/// </summary>
	private int AddPowerUpValue(RespawnType type)
	{
		switch(type)
		{
		case RespawnType.Type_Normal :
		case RespawnType.Type_TimeAttack_Normal :
			return 3;
		case RespawnType.Type_Special :
			return 5;
		case RespawnType.Type_Epic :
		case RespawnType.Type_TimeAttack_Elit :
			return 10;
		case RespawnType.Type_Boss :
		case RespawnType.Type_Middle_Boss :
			return 50;
		}
		
		return 0;
	}

	void OnDestroy()
	{
		// Drops references so other points and characters are not kept alive through this
		// destroyed component.
		currentRespawnCharacter = null;
		nearRespawnPointList = null;
		respawnGroupList = null;
	}
}
