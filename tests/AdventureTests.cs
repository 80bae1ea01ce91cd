using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The adventure's stage map and team setup, from the host's start. A new account has stage
/// group 1001 (stages 10001–10010) open at its first, Bruno, Lena and Mira in team 1 (the Chain Strike
/// set), Ivo outside it, 3 swords and 5,000 gold. Stage clears are set through the server's own
/// ClearStage, as the adventure result will.
/// </summary>
public class AdventureTests : IDisposable
{
	/// <summary>
	/// Scene paths as Harness.Shown and Text take them; a panel made by Instantiate is named with
	/// "(Clone)" added, so the suffix belongs in the path.
	/// </summary>
	private const string Map = "Panel_DungeonSelect_UI(Clone)";
	private const string Detail = "Panel_DungeonSelect_UI(Clone)/Dungeon_Info_Group(Clone)";
	private const string Ready = "Panel_GameReady_UI(Clone)";

	/// <summary>The next test class starts, as a new run of the program would, without this one's screens in the data manager.</summary>
	public void Dispose()
	{
		ClientDataManager.Instance = new ClientDataManager();
	}

	/// <summary>
	/// Signs in through Lobby with setup applied to the new account first, then taps through to the
	/// map. The test fails if the map is not ready within 5 seconds as RunUntil counts them.
	/// </summary>
	private static Shell OpenMap(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		Shell shell = Lobby(h, nickName, setup);
		Tap(shell, "AdventureMode");
		Tap(shell, "EnterBtn");
		Assert.True(Harness.RunUntil(MapReady, 5f));
		return shell;
	}

	/// <summary>The map is shown and its group filled in (the star count written).</summary>
	private static bool MapReady()
	{
		// Being shown is not enough, since the star label stays empty until the group has been
		// filled in.
		return Harness.Shown(Map + "/Reward/Stars") && Text(Map + "/Reward/Stars") != string.Empty;
	}

	/// <summary>The map's icon of the group's Nth stage (from 1).</summary>
	private static UIDungeonSelectIcon Stage(int n)
	{
		// Matched by levelItemIndex, which counts from 0, rather than by child order. It gives
		// null when no icon has that index, so callers then fail on the null.
		foreach (UIDungeonSelectIcon icon in GameObject.Find(Map + "/Stages/Items").GetComponentsInChildren<UIDungeonSelectIcon>())
		{
			if (icon.levelItemIndex == n - 1)
				return icon;
		}
		return null;
	}

	private static bool OnFire(int n)
	{
		// A fire marker that exists but is inactive counts as not on fire, the same as no marker.
		Transform fire = Stage(n).transform.Find("UI_stage_fire(Clone)");
		return fire != null && fire.gameObject.activeInHierarchy;
	}

	private static Shell OpenGameReady(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		Shell shell = OpenMap(h, nickName, setup);
		// Stage 1 is open on every account these tests set up. The start button sits on the
		// detail, so the detail must be shown before it is tapped.
		TapObject(shell, Stage(1).gameObject);
		Assert.True(Harness.RunUntil(() => Harness.Shown(Detail), 5f));
		Tap(shell, "StageStartBtn");
		Assert.True(Harness.RunUntil(() => Harness.Shown(Ready + "/Enemy/Adventure_Group"), 5f));
		return shell;
	}

	/// <summary>The names in team 1's slots on the team setup, "" for an empty slot.</summary>
	private static string[] TeamSlots()
	{
		string[] names = new string[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = GameObject.Find(Ready + "/TeamSetup/TeamSlot" + (i + 1));
			// A slot object that is missing or inactive reads as empty.
			names[i] = slot != null && slot.activeInHierarchy ? slot.GetComponent<UICharacterIcon>().m_Name_Lb.text : string.Empty;
		}
		return names;
	}

	/// <summary>The owned characters' icons in list order.</summary>
	private static List<UICharacterIcon> Owned()
	{
		List<UICharacterIcon> icons = new List<UICharacterIcon>();
		foreach (UICharacterIcon icon in GameObject.Find(Ready + "/Owned/View").GetComponentsInChildren<UICharacterIcon>())
			icons.Add(icon);
		return icons;
	}

	private static void TapOwned(Shell shell, string name)
	{
		// The test fails here if no owned icon carries that name.
		UICharacterIcon icon = Owned().Find(i => i.m_Name_Lb.text == name);
		Assert.NotNull(icon);
		TapObject(shell, icon.gameObject);
	}

	private static int[] ServerTeam(Harness h)
	{
		GameServer.Account account = Account(h);
		int[] codes = new int[3];
		for (int s = 0; s < 3; s++)
		{
			// Team 1 is row 0 of Teams, and each slot holds a monster id. That id is turned into
			// its Code, or into 0 where FindMonster gives null, as it does for an empty slot.
			GameServer.Monster monster = account.FindMonster(account.Teams[0, s]);
			codes[s] = monster == null ? 0 : monster.Code;
		}
		return codes;
	}

	[Fact]
	public void TheMapShowsTheStarsOfTheClearTimesAndOnlyTheNextStageOpens()
	{
		using (Harness h = new Harness())
		{
			// Clear times of 50, 90 and 150 give 3, 2 and 1 stars, as asserted below. That makes 6
			// of the 30 (10 stages × 3) in "★ 06/30".
			Shell shell = OpenMap(h, "Ada", a =>
			{
				h.Server.Accounts.ClearStage(a, 10001, 50);
				h.Server.Accounts.ClearStage(a, 10002, 90);
				h.Server.Accounts.ClearStage(a, 10003, 150);
			});
			// The clears came with the sign-in, once per start.
			Assert.Equal(2, Count(h, "/dungeon 40004"));
			Assert.Equal("map_icon_star3", Stage(1).starSp.spriteName);
			Assert.Equal("map_icon_flag_gold_A", Stage(1).flagSp.spriteName);
			Assert.Equal("map_icon_star2", Stage(2).starSp.spriteName);
			Assert.Equal("map_icon_star1", Stage(3).starSp.spriteName);
			// Stage 4 is not cleared, so it shows no star sprite. It is the next stage, so only it
			// is on fire.
			Assert.False(Stage(4).starSp.gameObject.activeSelf);
			Assert.True(OnFire(4));
			Assert.False(OnFire(5));
			Assert.Equal("1-4", Stage(4).numberLb.text);
			Assert.True(Stage(10).bossArt.activeSelf);
			Assert.Contains("Stars  \"★ 06/30\"", shell.Execute("show"));

			// Stage 5 is still locked, so tapping it opens no detail.
			TapObject(shell, Stage(5).gameObject);
			Assert.False(Harness.Shown(Detail));
			TapObject(shell, Stage(4).gameObject);
			Assert.True(Harness.RunUntil(() => Harness.Shown(Detail), 5f));
			Assert.Equal("Stage 1-4", Text(Detail + "/Frame/Title"));
		}
	}

	[Fact]
	public void TheArrowsSwitchTheGroupAndTheTierButtonsTheTier()
	{
		using (Harness h = new Harness())
		{
			// With the normal stages cleared, the map opens at the next stage: the hero tier's first.
			Shell shell = OpenMap(h, "Bea", a =>
			{
				// This clears stages 10001–10020, groups 1001 and 1002, at a time of 100 each. At
				// 2 stars a stage, each group then holds 10 × 2 = 20 of its 30 stars.
				for (int stage = 10001; stage <= 10020; stage++)
					h.Server.Accounts.ClearStage(a, stage, 100);
			});
			Assert.Equal(Const.Stage.TYPE_HERO, ClientDataManager.Instance.SelectedStageGroup_Type);
			Assert.Equal("Hero_Adventure_Map", GameObject.Find(Map + "/Map/World").GetComponent<UISprite>().spriteName);
			Assert.True(OnFire(1));
			string hero = shell.Execute("show");
			Assert.Contains("Stars  \"★ 00/30\"", hero);
			// Nothing of the hero tier is cleared, so the legend tier stays disabled.
			Assert.Contains("LegendTierBtn  sprite:Dropdown_Legend_btn  [disabled]", hero);
			TapObject(shell, Stage(1).gameObject);
			Assert.True(Harness.RunUntil(() => Harness.Shown(Detail), 5f));
			Assert.Equal("Hero 1-1", Text(Detail + "/Frame/Title"));
			Tap(shell, "StageCloseBtn");

			// The normal tier opens at the group of its last cleared stage.
			Tap(shell, "NormalTierBtn");
			Assert.Equal(Const.Stage.TYPE_NORMAL, ClientDataManager.Instance.SelectedStageGroup_Type);
			Assert.Equal("Normal_Adventure_Map", GameObject.Find(Map + "/Map/World").GetComponent<UISprite>().spriteName);
			Assert.Equal("2-1", Stage(1).numberLb.text);
			Assert.Contains("Stars  \"★ 20/30\"", shell.Execute("show"));

			Tap(shell, "MapLeftBtn");
			Assert.Equal("1-1", Stage(1).numberLb.text);
			// Switching the group puts the map back at its origin.
			Assert.Equal(new Vector3(0, 0, 0), GameObject.Find(Map + "/Map").transform.localPosition);
			Tap(shell, "MapRightBtn");
			Assert.Equal("2-1", Stage(1).numberLb.text);
			Tap(shell, "MapRightBtn");
			Assert.Equal("1-10", Stage(10).numberLb.text);
		}
	}

	[Fact]
	public void AStageDetailShowsItsBossAndRewards()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Cid", a =>
			{
				// Stages 1–4 are cleared, which makes stage 5 the next one open.
				for (int stage = 10001; stage <= 10004; stage++)
					h.Server.Accounts.ClearStage(a, stage, 100);
			});
			TapObject(shell, Stage(5).gameObject);
			Assert.True(Harness.RunUntil(() => Harness.Shown(Detail), 5f));
			string detail = shell.Execute("show");
			Assert.Contains("Title  \"Stage 1-5\"", detail);
			Assert.Contains("Name  \"Stone Golem\"", detail);
			Assert.Contains("Attribute  sprite:Type_Magic_icon", detail);
			Assert.Contains("Exp  \"100\"", detail);
			Assert.Contains("Gold  \"500\"", detail);
			Assert.Contains("Value  \"x250\"", detail);
			Assert.Contains("Name  \"Kael\"", detail);
			Assert.Contains("Icon  sprite:gear_shape_01", detail);
			Assert.True(Harness.Shown(Detail + "/Frame/Boss/Grade/Star3"));
			Assert.False(Harness.Shown(Detail + "/Frame/Boss/Grade/Star4"));
			// While the detail is open, the boss model stands under LobbyRoot; closing the detail
			// removes it.
			Assert.NotNull(GameObject.Find("LobbyRoot/monster_206").GetComponent<Character>());

			Tap(shell, "StageCloseBtn");
			Assert.False(Harness.Shown(Detail));
			Assert.Null(GameObject.Find("LobbyRoot/monster_206"));
		}
	}

	[Fact]
	public void ThirtyStarsTakeTheGroupRewardOnceByMail()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Dot", a =>
			{
				// A time of 40 gives 3 stars on each of the 10 stages, which is the full 30/30.
				for (int stage = 10001; stage <= 10010; stage++)
					h.Server.Accounts.ClearStage(a, stage, 40);
			});
			int mails = Account(h).Mails.Count;
			// The map opens at the next stage, in the next group.
			Tap(shell, "MapLeftBtn");
			Assert.Contains("Stars  \"★ 30/30\"", shell.Execute("show"));
			Tap(shell, "StarRewardBtn");
			Assert.Contains("Message  \"The star reward was sent to your mailbox.\"", shell.Execute("show"));
			Assert.Contains("StarRewardBtn  sprite:map_bt_present_off  [disabled]", shell.Execute("show"));
			// Taking the reward sends exactly one request and adds exactly one mail.
			Assert.Equal(1, Count(h, "/dungeon 40003"));
			Assert.Equal(mails + 1, Account(h).Mails.Count);
			GameServer.Mail mail = Account(h).Mails[Account(h).Mails.Count - 1];
			Assert.Equal(GameServer.Accounts.RewardCharacter, mail.RewardType);
			// Either character code is accepted, because the test does not fix which one the
			// reward gives.
			Assert.Contains(mail.RewardCount, new[] { 104, 109 });

			// Taken once: the next start still shows it taken.
			shell = Restart(h);
			Tap(shell, "AdventureMode");
			Tap(shell, "EnterBtn");
			Assert.True(Harness.RunUntil(MapReady, 5f));
			Tap(shell, "MapLeftBtn");
			Assert.Contains("Stars  \"★ 30/30\"", shell.Execute("show"));
			Assert.Contains("StarRewardBtn  sprite:map_bt_present_off  [disabled]", shell.Execute("show"));
		}
	}

	[Fact]
	public void TeamOneChangesAreKeptAfterARestart()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenGameReady(h, "Eli", null);
			Assert.Equal(new[] { "Bruno", "Lena", "Mira" }, TeamSlots());
			Assert.Equal("Chain Strike", Text(Ready + "/TeamSetup/ChainBreak/Enable/Name"));
			// In the default order Ivo comes last. The type sort then puts Bruno, Lena and Mira
			// first.
			Assert.Equal(new[] { "Mira", "Lena", "Bruno", "Ivo" }, Owned().ConvertAll(i => i.m_Name_Lb.text));
			Tap(shell, "TeamTypeSortBtn");
			Assert.Equal(new[] { "Bruno", "Lena", "Mira", "Ivo" }, Owned().ConvertAll(i => i.m_Name_Lb.text));

			// Tapping the owned icon of a team member takes that member out of the team. Tapping
			// one outside the team puts it into the first empty slot.
			TapOwned(shell, "Bruno");
			Assert.Equal(new[] { "", "Lena", "Mira" }, TeamSlots());
			TapOwned(shell, "Ivo");
			Assert.Equal(new[] { "Ivo", "Lena", "Mira" }, TeamSlots());
			Assert.True(Owned().Find(i => i.m_Name_Lb.text == "Ivo").selectGroup.activeSelf);
			// Chain Strike needs Bruno, Lena and Mira together, so it goes off once Bruno is out.
			Assert.False(Harness.Shown(Ready + "/TeamSetup/ChainBreak/Enable"));
			// Ivo is 106, Lena 102 and Mira 103, with Bruno 101 as in the last-member test.
			Assert.Equal(new[] { 106, 102, 103 }, ServerTeam(h));
			// Each change is one request: one for taking out and one for putting in.
			Assert.Equal(1, Count(h, "/monmanage 30009"));
			Assert.Equal(1, Count(h, "/monmanage 30010"));

			shell = Restart(h);
			Tap(shell, "AdventureMode");
			Tap(shell, "EnterBtn");
			Assert.True(Harness.RunUntil(MapReady, 5f));
			TapObject(shell, Stage(1).gameObject);
			Tap(shell, "StageStartBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Ready + "/TeamSetup"), 5f));
			Assert.Equal(new[] { "Ivo", "Lena", "Mira" }, TeamSlots());
		}
	}

	[Fact]
	public void TheChainBreakListPutsTheTeamsSetFirstAndItsButtonMakesTheTeamOfAnother()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenGameReady(h, "Fin", a =>
			{
				// 104 and 105 are the codes of Kael and Sora, the other characters this chain
				// needs.
				h.Server.Accounts.AddMonster(a, 104);
				h.Server.Accounts.AddMonster(a, 105);
			});
			Tap(shell, "ChainListBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("UIGameReadyChainBreakFrame(Clone)/Frame/View/Grid/ChainBreak"), 5f));
			ChainBreakListItem[] rows = GameObject.Find("UIGameReadyChainBreakFrame(Clone)/Frame/View/Grid").GetComponentsInChildren<ChainBreakListItem>();
			Assert.Equal("Chain Strike", rows[0].titleLb.text);
			// The set the team already forms has no team-set button.
			Assert.False(rows[0].teamSetBtn.activeSelf);
			ChainBreakListItem fury = Array.Find(rows, r => r.titleLb.text == "Chain Fury");
			Assert.True(fury.teamSetBtn.GetComponent<UIButton>().isEnabled);

			TapObject(shell, fury.teamSetBtn);
			Assert.True(Harness.RunUntil(() => !Harness.Shown("UIGameReadyChainBreakFrame(Clone)/Frame"), 10f));
			Assert.Equal(new[] { "Kael", "Sora", "Ivo" }, TeamSlots());
			Assert.Equal("Chain Fury", Text(Ready + "/TeamSetup/ChainBreak/Enable/Name"));
			Assert.Equal(new[] { 104, 105, 106 }, ServerTeam(h));
			// Making the team of another set goes through without a message box.
			Assert.False(Harness.Shown("Panel_MessageBox_UI(Clone)"));
		}
	}

	[Fact]
	public void TheLastMemberCannotBeTakenOut()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenGameReady(h, "Fay", a =>
			{
				// Slots 2 and 3 of team 1 are emptied, which leaves Bruno alone.
				a.Teams[0, 1] = 0;
				a.Teams[0, 2] = 0;
			});
			Assert.Equal(new[] { "Bruno", "", "" }, TeamSlots());
			Tap(shell, "TeamSlot1");
			// The request is still sent once. The refusal leaves both the team and its selection
			// mark as they were.
			Assert.Equal(1, Count(h, "/monmanage 30009"));
			Assert.Contains("Message  \"last team member\"", shell.Execute("show"));
			Assert.Equal(new[] { "Bruno", "", "" }, TeamSlots());
			Assert.True(Owned().Find(i => i.m_Name_Lb.text == "Bruno").selectGroup.activeSelf);
			Assert.Equal(new[] { 101, 0, 0 }, ServerTeam(h));
		}
	}

	[Fact]
	public void ABattleItemIsToggledAndPaidOnlyWhileTheGoldLasts()
	{
		using (Harness h = new Harness())
		{
			// At 1,200 gold, the attack item (1,000) can be paid, but the auto skill cannot also
			// be paid from the 200 left.
			Shell shell = OpenGameReady(h, "Gus", a => a.Gold = 1200);
			Tap(shell, "Items/Damage");
			Assert.True(Harness.Shown(Ready + "/Items/Damage/Select"));
			Assert.Equal("Attack +10% in this battle (1,000 gold).", Text(Ready + "/Items/Help"));
			Tap(shell, "Items/Damage");
			Assert.False(Harness.Shown(Ready + "/Items/Damage/Select"));
			Assert.Equal("Switch on items to take into the battle.", Text(Ready + "/Items/Help"));

			Tap(shell, "Items/Damage");
			Tap(shell, "Items/AutoSkill");
			Assert.True(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Command, ClientDataManager.GameMode.NormalMode));
			// Item states are kept per game mode, so arena mode stays off.
			Assert.False(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Damage, ClientDataManager.GameMode.ArenaMode));
			// With both items on, the total is more than the gold, yet starting is still allowed.
			Assert.False(BattleItemManager.Instance.CheckGoldEnable(ClientDataManager.GameMode.NormalMode));

			Tap(shell, "GameStartBtn");
			Assert.True(Harness.RunUntil(() => GameObject.Find("DungeonRoot") != null, 20f));
			// The server took the attack item (1,000) and left out the auto skill, which the rest could not pay.
			Assert.Equal(200, Account(h).Gold);
			Assert.Equal(200, GoodsManager.Instance.GetGoodsValue(ItemType.Type_Gold));
			Assert.True(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Damage, ClientDataManager.GameMode.NormalMode));
			Assert.False(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Command, ClientDataManager.GameMode.NormalMode));
		}
	}

	[Fact]
	public void StartingWithAnEmptyFirstSlotIsRefusedWithItsMessage()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenGameReady(h, "Hal", null);
			// Bruno is taken out here, which leaves the first slot empty.
			Tap(shell, "TeamSlot1");
			Assert.Equal(new[] { "", "Lena", "Mira" }, TeamSlots());
			Tap(shell, "GameStartBtn");
			Assert.Contains("Message  \"Put a character in the first slot.\"", shell.Execute("show"));
			// No start request goes out, and the swords stay at 3.
			Assert.Equal(0, Count(h, "/dungeon 40001"));
			Assert.Equal(3, Account(h).Swords);
		}
	}

	[Fact]
	public void StartingSpendsTwoSwordsAndLoadsTheDungeonScene()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenGameReady(h, "Ivy", null);
			// One start costs 2 swords, so the 3 swords a new account has become 1.
			Assert.Equal("2", Text(Ready + "/Start/Ticket/Count"));
			Tap(shell, "GameStartBtn");
			Assert.True(Harness.RunUntil(() => GameObject.Find("DungeonRoot") != null, 20f));
			Assert.NotNull(DungeonSceneScriptManager.Instance);
			Assert.Equal(1, Count(h, "/dungeon 40001"));
			Assert.Equal(1, Account(h).Swords);
			Assert.Equal(1, GoodsManager.Instance.GetGoodsValue(ItemType.Type_Sword));
			Assert.Equal(Account(h).IssueKey, ClientDataManager.Instance.IssueCode);
			// No items were switched on, so the gold stays at 5,000.
			Assert.Equal(5000, Account(h).Gold);
		}
	}
}
