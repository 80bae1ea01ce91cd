/*
 * Drives the lobby's character screens through the harness shell and checks both what is shown and
 * the server's account. Each test signs in a fresh account, with a setup action that edits the
 * server-side account before sign-in. It then taps through the menus and reads the screen from
 * "show" dumps and labels, the account's fields and the server's request log. Characters opens the
 * list, and Info builds on it by tapping an icon through TapIcon, so every detail test starts from
 * the sorted list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The character manager and the collection book, from the host's start. A new account owns
/// Bruno (101, power, grade 1), Lena (102, speed, grade 2) and Mira (103, magic, grade 3) in its
/// team, and Ivo (106, magic, grade 1) outside it, with 5,000 gold.
/// </summary>
public class CharacterTests : IDisposable
{
	/// <summary>The next test class starts, as a new run of the program would, without this one's screens in the data manager.</summary>
	public void Dispose()
	{
		// xUnit builds a new instance of the class for each test and disposes it afterwards, so
		// this reset runs after every test, not once per class.
		ClientDataManager.Instance = new ClientDataManager();
	}

	private static GameServer.Monster Monster(Harness h, int code)
	{
		// List.Find gives null when no monster has the code, which the selling test relies on to
		// show the character is gone.
		return Account(h).Monsters.Find(m => m.Code == code);
	}

	private static Shell Characters(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		// The setup action goes to Lobby, so the account is changed before the client first loads
		// it.
		Shell shell = Lobby(h, nickName, setup);
		Tap(shell, "MenuBtn");
		Tap(shell, "CharacterMenu");
		// The test fails here if the list is not shown within the 5f limit.
		Assert.True(Harness.RunUntil(() => Harness.Shown("Character_List_UI(Clone)"), 5f));
		return shell;
	}

	/// <summary>The names on the active character icons under the object, in order.</summary>
	private static List<string> Names(string under)
	{
		List<string> names = new List<string>();
		// Without the includeInactive argument, Unity skips inactive icons, and the hierarchy
		// order is the list's sorted order, so the sort tests compare this list directly.
		foreach (UICharacterIcon icon in GameObject.Find(under).GetComponentsInChildren<UICharacterIcon>())
			names.Add(icon.m_Name_Lb.text);
		return names;
	}

	/// <summary>Taps the active icon under the object that shows the name.</summary>
	private static void TapIcon(Shell shell, string under, string name)
	{
		foreach (UICharacterIcon icon in GameObject.Find(under).GetComponentsInChildren<UICharacterIcon>())
		{
			if (icon.m_Name_Lb.text == name)
			{
				TapObject(shell, icon.gameObject);
				return;
			}
		}
		// Assert.Fail throws, so a missing name ends the test instead of going on with nothing
		// tapped.
		Assert.Fail("no icon " + name);
	}

	private static Shell Info(Harness h, string nickName, Action<GameServer.Account> setup, string name)
	{
		Shell shell = Characters(h, nickName, setup);
		// Only the list view is searched, so the name must be among the active icons there.
		TapIcon(shell, "Character_List_UI(Clone)/View", name);
		Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Info_UI(Clone)/Info_Character_Detail_Frame"), 5f));
		return shell;
	}

	private static void SetLevel(GameServer.Monster monster, int level)
	{
		// Sets Exp to 50 for each level above 1, so level 5 gives 200 and level 10 gives 450.
		monster.Exp = (level - 1) * 50;
	}

	[Fact]
	public void TheListSortsByGradeLevelAndType()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Characters(h, "Ada", a => SetLevel(a.Monsters.Find(m => m.Code == 106), 5));
			// The count shows the four characters the new account owns.
			Assert.Contains("Value  \"4/60\"", shell.Execute("show"));
			// By grade, Mira (3) and Lena (2) lead. Ivo and Bruno are both grade 1, and Ivo comes
			// first because the setup put him at level 5 against Bruno's 1.
			Assert.Equal(new[] { "Mira", "Lena", "Ivo", "Bruno" }, Names("Character_List_UI(Clone)/View"));
			Tap(shell, "LevelSortBtn");
			// Ivo is the only one above level 1, and the three at level 1 keep their grade order.
			Assert.Equal(new[] { "Ivo", "Mira", "Lena", "Bruno" }, Names("Character_List_UI(Clone)/View"));
			Tap(shell, "TypeSortBtn");
			// By type, power (Bruno) comes before speed (Lena) and then magic, where the grade 3
			// Mira comes ahead of Ivo.
			Assert.Equal(new[] { "Bruno", "Lena", "Mira", "Ivo" }, Names("Character_List_UI(Clone)/View"));
			// Only the list the tutorial's skip asked for at the sign-in.
			Assert.Equal(new[] { "/monmanage 30001" }, h.Server.Log.FindAll(l => l.StartsWith("/monmanage")));
		}
	}

	[Fact]
	public void ADetailShowsStatsSkillsAndTheModelAndStepsThroughTheList()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Info(h, "Bea", null, "Mira");
			string detail = shell.Execute("show");
			Assert.Contains("Level  \"Lv.1/30\"", detail);
			Assert.Contains("PowerUp  \"Power-up 0/2\"", detail);
			Assert.Contains("Value  \"Battle Power 86\"", detail);
			Assert.Contains("Title  \"Physical Attack\"", detail);
			Assert.Contains("Icon  sprite:icon_skill_3005", detail);
			Assert.Contains("Icon  sprite:icon_skill_3006", detail);
			// The avoid option stays hidden until MoreBtn opens the extra options.
			Assert.False(Harness.Shown("Options/Avoid"));
			Tap(shell, "MoreBtn");
			Assert.True(Harness.Shown("Options/Avoid"));
			// The detail loads the character's model under LobbyRoot, named by its code.
			Assert.NotNull(GameObject.Find("LobbyRoot/hero_103").GetComponent<Character>());
			// Mira is first in the grade-sorted list, so there is no left arrow.
			Assert.False(Harness.Shown("Character_Info_UI(Clone)/LeftBtn"));

			// RightBtn steps to the next character in list order, which is Lena, and loads her
			// model.
			Tap(shell, "RightBtn");
			Assert.Equal("Lena", GameObject.Find("Character_Info_UI(Clone)/ShortInfo/Name").GetComponent<UILabel>().text);
			Assert.NotNull(GameObject.Find("LobbyRoot/hero_102"));
			Tap(shell, "LeftBtn");
			Assert.Equal("Mira", GameObject.Find("Character_Info_UI(Clone)/ShortInfo/Name").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void ASkillLevelUpSpendsItsGold()
	{
		using (Harness h = new Harness())
		{
			// Ivo is set to level 5, so his first skill is open to a level-up.
			Shell shell = Info(h, "Cid", a => SetLevel(a.Monsters.Find(m => m.Code == 106), 5), "Ivo");
			Tap(shell, "SkillTab");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Info_Character_Skill_Frame/Skills/Skill1/Enable/UpBtn"), 5f));
			string skills = shell.Execute("show");
			Assert.Contains("Current  \"Skill Lv.1 (character Lv.5)\"", skills);
			Assert.Contains("Text  \"100 gold\"", skills);

			Tap(shell, "Skill1/Enable/UpBtn");
			Assert.Contains("Current  \"Skill Lv.2 (character Lv.5)\"", shell.Execute("show"));
			// The level-up costs 100 gold, taking the account from 5,000 to 4,900 on screen and on
			// the server.
			Assert.Contains("Value  \"4,900\"", shell.Execute("show"));
			Assert.Equal(2, Monster(h, 106).SkillLevels[0]);
			Assert.Equal(4900, Account(h).Gold);
		}
	}

	[Fact]
	public void APowerUpConsumesTwoMaterialsAndShowsTheirExp()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Info(h, "Dex", a =>
			{
				SetLevel(a.Monsters.Find(m => m.Code == 106), 10);
				// A second level 10 character (111, shown as Orin) is added, so Lena has two
				// materials.
				SetLevel(h.Server.Accounts.AddMonster(a, 111), 10);
			}, "Lena");
			Tap(shell, "PowerUpBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_PowerUp_Frame(Clone)"), 5f));
			TapIcon(shell, "Character_PowerUp_Frame(Clone)/View", "Ivo");
			TapIcon(shell, "Character_PowerUp_Frame(Clone)/View", "Orin");
			string chosen = shell.Execute("show");
			Assert.Contains("Count  \"Materials 2/9\"", chosen);
			// Two materials cost 200 gold, so the account falls from 5,000 to 4,800.
			Assert.Contains("Gold  \"200\"", chosen);

			Tap(shell, "PowerUpOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Result_UI(Clone)/Result"), 10f));
			string result = shell.Execute("show");
			Assert.Contains("Title  \"Power-up complete\"", result);
			Assert.Contains("PowerUp  \"Power-up 1/1\"", result);
			Assert.Equal(1, Monster(h, 102).Transcendence);
			Assert.Equal(200, Monster(h, 102).TranscendenceExp);
			Assert.Equal(4800, Account(h).Gold);
			// Five monsters less the two materials leaves three.
			Assert.Equal(3, Account(h).Monsters.Count);

			Tap(shell, "ResultOkBtn");
			Tap(shell, "BackBtn");
			// The list no longer shows Ivo, who was used as a material.
			Assert.Equal(new[] { "Mira", "Lena", "Bruno" }, Names("Character_List_UI(Clone)/View"));
		}
	}

	[Fact]
	public void AnEnchantConsumesTheSameCharacterAndRaisesTheLevelCap()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Info(h, "Eli", a =>
			{
				// The gold is raised so that it covers the enchant, which costs 20,000 and leaves
				// 10,000.
				a.Gold = 30000;
				SetLevel(a.Monsters.Find(m => m.Code == 101), 10);
				// A second Bruno is added as the material, since an enchant consumes the same
				// character.
				h.Server.Accounts.AddMonster(a, 101);
			}, "Bruno");
			Assert.Contains("Level  \"Lv.10/10\"", shell.Execute("show"));
			Tap(shell, "EnchantBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Enchant_Frame(Clone)"), 5f));
			TapIcon(shell, "Character_Enchant_Frame(Clone)/View", "Bruno");
			Tap(shell, "EnchantOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Result_UI(Clone)/Result"), 10f));
			string result = shell.Execute("show");
			Assert.Contains("Title  \"Enchant complete\"", result);
			// The enchant raises Bruno's cap from 10 to 12.
			Assert.Contains("Level  \"Lv.10/12 (enchanted)\"", result);
			Assert.Equal(1, Monster(h, 101).EnchantLevel);
			Assert.Equal(10000, Account(h).Gold);
			// Only one Bruno remains, so the duplicate was used up.
			Assert.Single(Account(h).Monsters.FindAll(m => m.Code == 101));
		}
	}

	[Fact]
	public void AnEvolutionIsRefusedBelowItsLevelAndThenSpendsGoldAndRunes()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Info(h, "Fay", a =>
			{
				// Five of goods 31 match the "5/5" rune count shown for Bruno.
				a.Goods[31] = 5;
				SetLevel(a.Monsters.Find(m => m.Code == 101), 10);
			}, "Ivo");
			Tap(shell, "Bottom/RebirthBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Evolution_UI(Clone)/Evolution"), 5f));
			Tap(shell, "EvolveBtn");
			Assert.Contains("\"Needs full power-up and level grade x 10.\"", shell.Execute("show"));
			// No evolve request reached the server, so Ivo at level 1 was refused on the client.
			Assert.Equal(0, Count(h, "/monmanage 30006"));
			Tap(shell, "MessageConfirmBtn");
			Tap(shell, "GrowthCloseBtn");
			Assert.False(Harness.Shown("Character_Evolution_UI(Clone)"));

			Tap(shell, "BackBtn");
			TapIcon(shell, "Character_List_UI(Clone)/View", "Bruno");
			Tap(shell, "Bottom/RebirthBtn");
			Assert.Contains("RuneValue  \"5/5\"", shell.Execute("show"));
			Tap(shell, "EvolveBtn");
			Tap(shell, "GrowthOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Result_UI(Clone)/Result"), 10f));
			// The account's first monster now has code 107, and the client's own copy, looked up
			// by the same Id, agrees.
			Assert.Equal(107, Account(h).Monsters[0].Code);
			// The evolution took 3,000 of the 5,000 gold and all five runes.
			Assert.Equal(2000, Account(h).Gold);
			Assert.Equal(0, Account(h).GoodsCount(31));
			Assert.Equal(107, ClientDataManager.Instance.FindMonsterInfo(Account(h).Monsters[0].Id).nTableID);
		}
	}

	[Fact]
	public void ARebirthMakesACharacterOfTheNextGradeAtLevelOne()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Info(h, "Gus", a =>
			{
				a.Gold = 10000;
				GameServer.Monster mira = a.Monsters.Find(m => m.Code == 103);
				// Mira is set to level 30 with two power-ups, which the rebirth needs here.
				SetLevel(mira, 30);
				mira.Transcendence = 2;
				mira.TranscendenceExp = 900;
			}, "Mira");
			Tap(shell, "Bottom/RebirthBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Rebirth_UI(Clone)/Rebirth"), 5f));
			Tap(shell, "RebornBtn");
			Tap(shell, "GrowthOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Result_UI(Clone)/Result"), 10f));
			Assert.Contains("Level  \"Lv.1/40\"", shell.Execute("show"));
			GameServer.Monster reborn = Account(h).Monsters[2];
			Assert.Equal(109, reborn.Code);
			Assert.Equal(0, reborn.Exp);
			// The rebirth took 6,000 of the 10,000 gold.
			Assert.Equal(4000, Account(h).Gold);
		}
	}

	[Fact]
	public void SellingGivesTheGradesGoldAndATeamMemberIsRefused()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Info(h, "Hal", null, "Mira");
			Tap(shell, "SellBtn");
			// Mira is in the team, so the sale is refused and the confirm dialog is dismissed
			// before the next step.
			Assert.Contains("\"A team member cannot be sold.\"", shell.Execute("show"));
			Tap(shell, "MessageConfirmBtn");

			Tap(shell, "BackBtn");
			TapIcon(shell, "Character_List_UI(Clone)/View", "Ivo");
			Tap(shell, "SellBtn");
			string sell = shell.Execute("show");
			Assert.Contains("Text  \"Sell Ivo?\"", sell);
			Assert.Contains("Price  \"1,000\"", sell);
			Tap(shell, "SellOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_List_UI(Clone)"), 5f));
			Assert.Contains("Value  \"3/60\"", shell.Execute("show"));
			// Selling Ivo adds his 1,000 gold to the 5,000 and lowers the count from four to
			// three.
			Assert.Contains("Value  \"6,000\"", shell.Execute("show"));
			// Exactly one sell request was sent.
			Assert.Equal(1, Count(h, "/monmanage 30007"));
			Assert.Equal(6000, Account(h).Gold);
			Assert.Null(Monster(h, 106));
		}
	}

	[Fact]
	public void TheBookMarksOwnedCharactersAndListsGearAndChainBreaks()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Lobby(h, "Ivy", null);
			Tap(shell, "MenuBtn");
			Tap(shell, "BookMenu");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Book_UI(Clone)/Main/UIBook_Character_List"), 5f));
			GameObject bruno = null, greta = null;
			foreach (UICharacterIcon icon in GameObject.Find("Panel_Book_UI(Clone)/Main/UIBook_Character_List").GetComponentsInChildren<UICharacterIcon>())
			{
				if (icon.m_Name_Lb.text == "Bruno")
					bruno = icon.gameObject;
				// Code 107 is matched by its table id, as the account does not own that character.
				if (icon.CharacterTableInfo.id == 107)
					greta = icon.gameObject;
			}
			// Bruno is owned, so the unowned cover is off and the new mark is on.
			Assert.False(bruno.transform.Find("Unowned").gameObject.activeSelf);
			Assert.True(bruno.transform.Find("New").gameObject.activeSelf);
			Assert.True(greta.transform.Find("Unowned").gameObject.activeSelf);

			TapObject(shell, bruno);
			Assert.True(Harness.RunUntil(() => Harness.Shown("UIBook_Character_Detail_Frame(Clone)"), 5f));
			Assert.Contains("Level  \"Lv.10/10\"", shell.Execute("show"));
			Assert.NotNull(GameObject.Find("LobbyRoot/hero_101"));
			// The evolution arrow steps from Bruno to 107, the code his evolution gives in the
			// test above.
			Tap(shell, "EvolutionRightBtn");
			Assert.Equal(107, GameObject.Find("UIBook_Character_Detail_Frame(Clone)/ShortInfo").GetComponent<UICharacterIcon>().CharacterTableInfo.id);
			Tap(shell, "BackBtn");

			Tap(shell, "GearBookTab");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Main/UIBook_Gear_List"), 5f));
			Assert.Contains("Name  \"Light Ring I\"", shell.Execute("show"));
			// The "#1" suffix picks one of the objects that share this path.
			Tap(shell, "Shape/Gear1#1");
			Assert.True(Harness.RunUntil(() => Harness.Shown("UIBook_Gear_Detail_Frame(Clone)/Frame"), 5f));
			Assert.Contains("Title  \"HP\"", shell.Execute("show"));
			Tap(shell, "GearCloseBtn");
			Tap(shell, "ChainBreakBookTab");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Main/UIBook_ChainBreak_List"), 5f));
			string chains = shell.Execute("show");
			Assert.Contains("Title  \"Chain Strike\"", chains);
			Assert.Contains("Need  \"Bruno, Lena, Mira\"", chains);
			// Only the list the tutorial's skip asked for at the sign-in.
			Assert.Equal(new[] { "/monmanage 30001" }, h.Server.Log.FindAll(l => l.StartsWith("/monmanage")));
		}
	}
}
