// The dungeon scene as the Unity player held it: the script manager with the dungeon server, the
// battle's managers and camera, the HUD, pause, result and common popups, and the stage's map.
// The map is plain: one section per step of the stage table, each an entrance, a trigger box that
// starts its enemies, the enemy points of the step's spawn pattern (the last section's boss among
// them) and an exit; a match (arena, expedition) has one section with the two teams' points, the
// time attack its entrance and a hub with the points of its waves, the boss attack a point past
// the trigger for each boss of the day.
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	// How far apart the sections lie, and where a section's points stand along it.
	private const float SectionSpacing = 100f;
	private const float TriggerZ = 8f;
	private const float EnemyZ = 14f;
	private const float ExitZ = 24f;
	// Seconds a boss of the boss attack takes to come out once its turn comes.
	private const float BossRespawnDelay = 2f;

	private static void BuildDungeon()
	{
		GameObject root = new GameObject("DungeonRoot");
		DungeonSceneScriptManager dungeon = root.AddComponent<DungeonSceneScriptManager>();
		dungeon.m_WWW_Dungeon_Server = root.AddComponent<WWW_Dungeon_Server>();
		dungeon.m_Root = root;
		dungeon.m_UIAc = Child(root, "UIAc");
		dungeon.m_UIPopupAc = Child(root, "UIPopupAc");
		dungeon.m_GameClearEvent = root.AddComponent<GameClearEvent>();
		dungeon.m_GameClearEvent.missionToast = LoadPrefab("ui/ui_dungeon/ui_dungeon_result/UIMissionToast");

		CharacterManager characters = Child(root, "CharacterManager").AddComponent<CharacterManager>();
		characters.mode_ = CharacterManager.EMode.Dungeon;
		characters.uiSkillText = LoadPrefab("ui/ui_dungeon/ui_dungeon_play/UISkillText").GetComponent<CharacterSkillText>();
		characters.elitCharacterEffect_ = LoadPrefab("effect/effect_etc/enemy_elite");
		GameManager game = Child(root, "GameManager").AddComponent<GameManager>();

		GameObject camera = Child(root, "Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraRumble>();
		dungeon.magiCamera = camera.AddComponent<MagiCameraGame>();

		dungeon.m_DungeonPlayEvent = Panel<DungeonPlayEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_play/Panel_Dungeon_Play_UI");
		dungeon.m_AdventureResultEvent = Panel<AdventureResultEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_result/Panel_Adventure_Result_UI");
		dungeon.m_InfinityResultEvent = Panel<InfinityResultEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_result/Panel_Infinity_Result_UI");
		dungeon.m_TimeAttackResultEvent = Panel<TimeAttackResultEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_result/Panel_TimeAttack_Result_UI");
		dungeon.m_BossAttackResultEvent = Panel<BossAttackResultEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_result/Panel_BossAttack_Result_UI");
		dungeon.m_ArenaPlayEvent = Panel<ArenaPlayEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_play/Panel_Arena_Play_UI");
		dungeon.m_ExpeditionPlayEvent = Panel<ExpeditionPlayEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_play/Panel_Expedition_Play_UI");
		dungeon.m_ExpeditionResultEvent = Panel<ExpeditionResultEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_result/Panel_Expedition_Result_UI");
		dungeon.m_ArenaResultEvent = Panel<ArenaResultEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_result/Panel_Arena_Result_UI");
		dungeon.m_GamePauseEvent = Panel<GamePauseEvent>(dungeon.m_UIPopupAc, "ui/ui_dungeon/ui_dungeon_play/Panel_Game_Pause_UI");
		dungeon.m_RewardBoxEffect = Panel<UIRewardBoxEffect>(dungeon.m_UIPopupAc, "ui/ui_common/ui_common_reward_panel/UIRewardBox");
		dungeon.m_RewardTokenInfo = Panel<UIRewardTokenInfo>(dungeon.m_UIPopupAc, "ui/ui_common/ui_common_reward_panel/Panel_Reward_Token_Info_UI");
		dungeon.m_MessageBoxEvent = Panel<MessageBoxEvent>(dungeon.m_UIPopupAc, "ui/ui_common/ui_common_messagebox/Panel_MessageBox_UI");
		dungeon.m_WaitLoadingEvent = Panel<WaitLoadingEvent>(dungeon.m_UIPopupAc, "ui/ui_common/ui_common_etc_panel/Panel_Wait_Loading_UI");
		dungeon.m_ChatEvent = Panel<ChatManagerEvent>(dungeon.m_UIPopupAc, "ui/ui_lobby/ui_lobby_chat/Panel_Chat_UI");
		game.chainBreakFrame = Panel<UIChainBreak>(dungeon.m_UIPopupAc, "ui/ui_dungeon/ui_dungeon_play/Panel_Chain_Break_UI");

		BuildMap(root, game);
	}

	/// <summary>
	/// The selected stage's sections, each off until its step comes. A section's normal points
	/// are two for each attribute of its spawn pattern (GameManager gives them those attributes in
	/// turn), in two groups; the second group has a special enemy, or in the last section an elite,
	/// and the last section's boss comes last.
	/// </summary>
	private static void BuildMap(GameObject root, GameManager game)
	{
		StageTableManager.CTable stage;
		if (StageTableManager.Instance == null || !StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out stage))
			return;

		GameObject map = Child(root, "Map");
		if (stage.category == StageTableManager.Category.PVP33 || stage.category == StageTableManager.Category.PVP_TEST || stage.category == StageTableManager.Category.EXPEDITION)
		{
			BuildMatchMap(map, game);
			return;
		}
		for (int s = 0; s < stage.sectionNum; s++)
		{
			bool last = s == stage.sectionNum - 1;
			GameObject go = Child(map, "Section" + (s + 1));
			go.transform.localPosition = new Vector3(s * SectionSpacing, 0f, 0f);
			go.SetActive(false);
			game.sectionList.Add(go.AddComponent<Section>());

			Point(go, "Entrance", RespawnType.Type_Entrance, 0, 0f, 0f);
			if (stage.category == StageTableManager.Category.TIME_ATTACK)
			{
				TimeAttack(go, PatternKinds(stage, s), root.GetComponent<DungeonSceneScriptManager>());
				continue;
			}
			BoxCollider box = Point(go, "Trigger", RespawnType.Type_Respawn_Trigger, 0, 0f, TriggerZ).gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(20f, 4f, 2f);
			if (stage.category == StageTableManager.Category.BOSS_ATTACK)
			{
				BossAttack(go, root.GetComponent<DungeonSceneScriptManager>());
				continue;
			}

			int kinds = PatternKinds(stage, s);
			for (int i = 0; i < kinds * 2; i++)
				Point(go, "Normal" + (i + 1), RespawnType.Type_Normal, i / kinds, (i % kinds) * 2f - kinds + 1f, EnemyZ + (i / kinds) * 2f);
			if (last)
			{
				Point(go, "Elite", RespawnType.Type_Epic, 1, 2f, EnemyZ + 2f);
				Point(go, "Boss", RespawnType.Type_Boss, 2, 0f, EnemyZ + 4f);
			}
			else
			{
				Point(go, "Special", RespawnType.Type_Special, 1, 2f, EnemyZ + 2f);
			}
			Point(go, "Exit", RespawnType.Type_Exit, 0, 0f, ExitZ);
		}
	}

	/// <summary>
	/// A match (arena, expedition): one section, the player team's entrance and a point for each
	/// opponent across from it.
	/// </summary>
	private static void BuildMatchMap(GameObject map, GameManager game)
	{
		GameObject go = Child(map, "Section1");
		go.SetActive(false);
		game.sectionList.Add(go.AddComponent<Section>());
		Point(go, "Entrance", RespawnType.Type_Entrance, 0, 0f, 0f);
		for (int i = 0; i < 3; i++)
			Point(go, "Enemy" + (i + 1), RespawnType.Type_Enemy, 0, i * 2f - 2f, EnemyZ);
	}

	/// <summary>
	/// The time attack's section past its entrance: the hub, whose points send the waves (two
	/// normal enemies for each attribute of the pattern, then an elite), and the time attack's HUD.
	/// </summary>
	private static void TimeAttack(GameObject section, int kinds, DungeonSceneScriptManager dungeon)
	{
		Point(section, "Hub", RespawnType.Type_TimeAttack_Hub, 0, 0f, TriggerZ);
		for (int i = 0; i < kinds * 2; i++)
			Point(section, "Normal" + (i + 1), RespawnType.Type_TimeAttack_Normal, 0, (i % kinds) * 2f - kinds + 1f, EnemyZ + (i / kinds) * 2f);
		Point(section, "Elite", RespawnType.Type_TimeAttack_Elit, 1, 0f, EnemyZ + 4f);
		dungeon.m_TimeAttackEvent = Panel<TimeAttackPlayEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_play/Panel_TimeAttack_Play_UI");
	}

	/// <summary>
	/// The boss attack's bosses past the trigger: a point for each boss of the day, one after the
	/// other (GameManager gives them the day's bosses), and the HUD's gauges, one a boss.
	/// </summary>
	private static void BossAttack(GameObject section, DungeonSceneScriptManager dungeon)
	{
		BossAttackTableManager.STable day;
		int count = BossAttackTableManager.Instance.FindTable(ClientDataManager.Instance.BossAttackDay, out day) ? Mathf.Max(1, day.bossIDList.Count) : 1;
		for (int i = 0; i < count; i++)
			Point(section, "Boss" + (i + 1), i < count - 1 ? RespawnType.Type_Middle_Boss : RespawnType.Type_Boss, i, 0f, EnemyZ + i * 2f).respawnDelayTime = BossRespawnDelay;

		dungeon.m_BossAttackEvent = Panel<BossAttackPlayEvent>(dungeon.m_UIAc, "ui/ui_dungeon/ui_dungeon_play/Panel_BossAttack_Play_UI");
		UIBossAttackGauge[] gauges = dungeon.m_BossAttackEvent.bossGaugeGroup;
		for (int i = count; i < gauges.Length; i++)
			gauges[i].gaugeSl.gameObject.SetActive(false);
		System.Array.Resize(ref dungeon.m_BossAttackEvent.bossGaugeGroup, Mathf.Min(count, gauges.Length));
	}

	private static int PatternKinds(StageTableManager.CTable stage, int section)
	{
		if (stage.respawnPatternsSet == null || stage.respawnPatternsSet.Count == 0)
			return 1;
		StageTableManager.RespawnPatternSet pattern = stage.respawnPatternsSet[Mathf.Min(section, stage.respawnPatternsSet.Count - 1)];
		int kinds = (pattern.isPowerType ? 1 : 0) + (pattern.isSpeedType ? 1 : 0) + (pattern.isMagicType ? 1 : 0);
		return kinds == 0 ? 1 : kinds;
	}

	private static RespawnPoint Point(GameObject section, string name, RespawnType type, int group, float x, float z)
	{
		GameObject go = Child(section, name);
		go.transform.localPosition = new Vector3(x, 0f, z);
		RespawnPoint point = go.AddComponent<RespawnPoint>();
		point.respawnType = type;
		point.respawnGroupNumber = group;
		return point;
	}

	/// <summary>A prefab of the data folder (the scene's own asset), not in the scene.</summary>
	private static GameObject LoadPrefab(string path)
	{
		return (GameObject)Resources.LoadAssetAtPath(Path.Combine(settings_.Data, path.ToLower() + ".prefab"), typeof(GameObject));
	}

	/// <summary>A copy of the prefab under the parent, named as the prefab; returns its component.</summary>
	private static T Panel<T>(GameObject parent, string path) where T : Component
	{
		GameObject asset = LoadPrefab(path);
		GameObject go = (GameObject)Object.Instantiate(asset);
		go.name = asset.name;
		go.transform.parent = parent.transform;
		return go.GetComponent<T>();
	}
}
