/*
 * Walks a new account's gear and goods tabs through the host shell. When a test needs other gold,
 * goods or gear, a setup step changes the server account before a restart. Bruno signs in and
 * opens the named character's tab. Listed and TapGear read and tap the gear icons in grid order,
 * and Gear looks up the server record by code. Each test checks the screen text, the server
 * account, and how many times each item-manage or monster-manage request was logged, so a refusal
 * made on the client shows as an unchanged count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The gear and goods tabs of a character, from the host's start. A new account owns Bruno (101,
/// level 1, one gear slot) wearing Light Ring I (2001), and in its storage 2002 (fire, grade 1),
/// 2003 (wind, grade 1), 2007 (light, grade 2) and 2013 (light, grade 3); 5,000 gold and 100 jewels.
/// </summary>
public class GearTests : IDisposable
{
	private const string GearTab = "Character_Info_UI(Clone)/Info_Gear_Manage_Frame";
	private const string List = GearTab + "/List/View/Grid";
	private const string Detail = "Gear_Detail_Info_Frame(Clone)";

	/// <summary>The next test class starts, as a new run of the program would, without this one's screens in the data manager.</summary>
	public void Dispose()
	{
		// Without this, the data manager would carry this class's screens into the next class's
		// first start.
		ClientDataManager.Instance = new ClientDataManager();
	}

	private static GameServer.Gear Gear(Harness h, int code)
	{
		// Returns the first gear of that code on the server account, or null once none is left.
		return Account(h).Gear.Find(g => g.Code == code);
	}

	/// <summary>
	/// A new account; setup changes its state on the server and the next start signs into it again.
	/// Then Bruno's tab (the gear tab unless told otherwise) in the character manager.
	/// </summary>
	private static Shell Bruno(Harness h, string nickName, Action<GameServer.Account> setup, string tab = "GearTab")
	{
		Shell shell = Lobby(h, nickName, setup);
		Tap(shell, "MenuBtn");
		Tap(shell, "CharacterMenu");
		Assert.True(Harness.RunUntil(() => Harness.Shown("Character_List_UI(Clone)"), 5f));
		// Taps the first character icon named Bruno. If there is none, nothing is tapped and the
		// wait for the info screen fails the test.
		foreach (UICharacterIcon icon in GameObject.Find("Character_List_UI(Clone)/View").GetComponentsInChildren<UICharacterIcon>())
		{
			if (icon.m_Name_Lb.text == "Bruno")
			{
				TapObject(shell, icon.gameObject);
				break;
			}
		}
		Assert.True(Harness.RunUntil(() => Harness.Shown("Character_Info_UI(Clone)"), 5f));
		Tap(shell, tab);
		return shell;
	}

	/// <summary>The codes of the gear in the list, in order.</summary>
	private static List<int> Listed()
	{
		// Order is the grid's child order, so it follows the client's current sort.
		List<int> codes = new List<int>();
		foreach (UIGearIcon icon in GameObject.Find(List).GetComponentsInChildren<UIGearIcon>())
			codes.Add(icon.GearItemInfo.itemCode);
		return codes;
	}

	/// <summary>Taps the listed gear of the code.</summary>
	private static void TapGear(Shell shell, int code)
	{
		// Taps the first icon of the code; a code not listed fails the test.
		foreach (UIGearIcon icon in GameObject.Find(List).GetComponentsInChildren<UIGearIcon>())
		{
			if (icon.GearItemInfo.itemCode == code)
			{
				TapObject(shell, icon.gameObject);
				return;
			}
		}
		Assert.Fail("no gear " + code);
	}

	private static void MaxAwake(GameServer.Gear gear)
	{
		// Called from setup, before the restart, so the client reads the raised Exp at its next
		// sign-in; the compose and promote tests rely on this.
		gear.Exp = 4500;
	}

	[Fact]
	public void TheGearListSortsByGradeAndByAttribute()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Bruno(h, "Ada", a => h.Server.Accounts.AddGear(a, 2018));
			Assert.True(Harness.RunUntil(() => Harness.Shown(GearTab), 5f));
			Assert.Equal("Gear 5/60", Text(GearTab + "/Count"));
			// Five gear are listed: the four stored plus the added 2018, while the worn 2001 sits
			// in the light slot. Under grade sort, 2018 falls between 2013 and 2007. Under
			// attribute sort it goes last, and sorting by grade again restores the first order.
			Assert.Equal(new[] { 2013, 2018, 2007, 2002, 2003 }, Listed());
			Assert.Equal(2001, GameObject.Find(GearTab + "/GearInfo/Slots/LightSlot/GearIcon").GetComponent<UIGearIcon>().GearItemInfo.itemCode);
			Assert.Equal("1/1", Text(GearTab + "/GearInfo/EquipLimit/Value"));

			Tap(shell, "AttributeSortBtn");
			Assert.Equal(new[] { 2013, 2007, 2002, 2003, 2018 }, Listed());
			Tap(shell, "GradeSortBtn");
			Assert.Equal(new[] { 2013, 2018, 2007, 2002, 2003 }, Listed());
			// Only the list the tutorial's skip asked for at the sign-in.
			Assert.Equal(new[] { "/itemmanage 31001" }, h.Server.Log.FindAll(l => l.StartsWith("/itemmanage")));
		}
	}

	[Fact]
	public void ADetailComparesTheGearWithTheOneWornOfItsType()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Bruno(h, "Bea", null);
			TapGear(shell, 2007);
			Assert.True(Harness.RunUntil(() => Harness.Shown(Detail), 5f));
			string detail = shell.Execute("show");
			Assert.Contains("BattlePowerTitle  \"Battle Power if equipped\"", detail);
			// 2007 shows 240 against the worn 2001's 120, hence +120; the worn detail below shows
			// 120 alone.
			Assert.Contains("Value  \"240 (+120)\"", detail);
			Assert.Contains("Value  \"30 (+15)\"", detail);
			Assert.Contains("Label  \"Equip\"", detail);
			Assert.True(Harness.Shown(Detail + "/Frame/Buttons/GearSellBtn"));
			Assert.False(Harness.Shown(Detail + "/Frame/Buttons/GearPromoteBtn"));
			Tap(shell, "GearDetailCloseBtn");

			// Tapping the slot opens the worn gear's detail, which offers Unequip and no sell
			// button.
			Tap(shell, "LightSlot");
			string worn = shell.Execute("show");
			Assert.Contains("State  \"Equipped\"", worn);
			Assert.Contains("Value  \"120\"", worn);
			Assert.Contains("Label  \"Unequip\"", worn);
			Assert.False(Harness.Shown(Detail + "/Frame/Buttons/GearSellBtn"));
		}
	}

	[Fact]
	public void EquipAndUnequipChangeTheBattlePowerAndTheSlotLimitHolds()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Bruno(h, "Cid", null);
			string power = Text(GearTab + "/GearInfo/BattlePower");
			int characterPower = ClientDataManager.Instance.FindMonsterInfo(Account(h).Monsters[0].Id).GetBattlePower();

			// 2002 is fire, while the single slot of level 1 already holds 2001. The client
			// refuses, and no 31003 request is logged.
			TapGear(shell, 2002);
			Tap(shell, "GearEquipBtn");
			Assert.Contains("\"Every gear slot of this level is in use.\"", shell.Execute("show"));
			Tap(shell, "MessageConfirmBtn");
			Assert.Equal(0, Count(h, "/itemmanage 31003"));
			Tap(shell, "GearDetailCloseBtn");

			// 2007 is light like 2001, so equipping replaces it. 2001's monster id drops to 0 and
			// it returns to the list, and battle power rises above the value with 2001 worn.
			TapGear(shell, 2007);
			Tap(shell, "GearEquipBtn");
			Assert.Equal(1, Count(h, "/itemmanage 31003"));
			Assert.Equal(Account(h).Monsters[0].Id, Gear(h, 2007).EquipMonsterId);
			Assert.Equal(0, Gear(h, 2001).EquipMonsterId);
			Assert.Equal(2007, GameObject.Find(GearTab + "/GearInfo/Slots/LightSlot/GearIcon").GetComponent<UIGearIcon>().GearItemInfo.itemCode);
			Assert.Contains(2001, Listed());
			Assert.NotEqual(power, Text(GearTab + "/GearInfo/BattlePower"));
			Assert.True(ClientDataManager.Instance.FindMonsterInfo(Account(h).Monsters[0].Id).GetBattlePower() > characterPower);

			// Unequipping leaves the slot empty at 0/1, and power falls below even the starting
			// value, because 2001 is no longer worn either.
			Tap(shell, "LightSlot");
			Tap(shell, "GearEquipBtn");
			Assert.Equal(1, Count(h, "/itemmanage 31004"));
			Assert.Equal(0, Gear(h, 2007).EquipMonsterId);
			Assert.False(Harness.Shown(GearTab + "/GearInfo/Slots/LightSlot/GearIcon"));
			Assert.Equal("0/1", Text(GearTab + "/GearInfo/EquipLimit/Value"));
			Assert.True(ClientDataManager.Instance.FindMonsterInfo(Account(h).Monsters[0].Id).GetBattlePower() < characterPower);
		}
	}

	[Fact]
	public void SellingAGearGivesGoldByItsGrade()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Bruno(h, "Dex", null);
			TapGear(shell, 2007);
			// A grade 2 gear sells for 600, so 5,000 gold becomes 5,600 on the server and in the
			// main bar; the detail closes after the sale.
			Tap(shell, "GearSellBtn");
			Assert.Equal("600", Text("Gear_Sell_Frame(Clone)/Frame/Price"));
			Tap(shell, "GearSellOkBtn");
			Assert.Equal(1, Count(h, "/itemmanage 31009"));
			Assert.Equal(5600, Account(h).Gold);
			Assert.Null(Gear(h, 2007));
			Assert.DoesNotContain(2007, Listed());
			Assert.Equal("5,600", Text("Panel_Main_Bar_UI(Clone)/Goods/Gold/Value"));
			Assert.False(Harness.Shown(Detail));
		}
	}

	[Fact]
	public void APowerUpUsesUpItsMaterialsForAwakeningExpAndGold()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Bruno(h, "Eli", null);
			TapGear(shell, 2007);
			Tap(shell, "GearPowerUpBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Gear_PowerUp_Frame(Clone)/Frame"), 5f));
			// The material list leaves out 2007, the gear being powered up.
			Assert.Equal(new[] { 2013, 2002, 2003 }, Listed());
			TapGear(shell, 2002);
			TapGear(shell, 2003);
			Assert.Equal("Materials 2/9", Text("Gear_PowerUp_Frame(Clone)/Frame/Count"));
			Assert.Equal("100", Text("Gear_PowerUp_Frame(Clone)/Frame/Gold"));
			Assert.Equal("Power-up 1/9", Text("Gear_PowerUp_Frame(Clone)/Frame/PowerUp"));

			// Two materials cost 100 gold, so 5,000 drops to 4,900. Both materials are consumed,
			// 2007 gains 100 Exp, and its trans becomes 1 on the client too.
			Tap(shell, "GearPowerUpOkBtn");
			Assert.Equal(1, Count(h, "/itemmanage 31005"));
			Assert.Equal(100, Gear(h, 2007).Exp);
			Assert.Null(Gear(h, 2002));
			Assert.Null(Gear(h, 2003));
			Assert.Equal(4900, Account(h).Gold);
			Assert.Equal(new[] { 2013 }, Listed());
			Assert.Equal("+1", GameObject.Find("Gear_PowerUp_Frame(Clone)/Frame/Icon").GetComponent<UIGearIcon>().transLb.text);
			Assert.Equal(1, ClientDataManager.Instance.FindGearInfo(Gear(h, 2007).Id).trans);
		}
	}

	[Fact]
	public void AComposeMakesTheNextGradeAndIsRefusedShortOfGold()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Bruno(h, "Fay", a =>
			{
				a.Gold = 2000;
				MaxAwake(a.Gear.Find(g => g.Code == 2007));
				MaxAwake(h.Server.Accounts.AddGear(a, 2008));
				MaxAwake(a.Gear.Find(g => g.Code == 2013));
				MaxAwake(h.Server.Accounts.AddGear(a, 2014));
			});
			TapGear(shell, 2007);
			Assert.True(Harness.Shown(Detail + "/Frame/Buttons/GearComposeBtn"));
			Tap(shell, "GearComposeBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Gear_Compose_Frame(Clone)/Frame"), 5f));
			// The list shows 2013, 2014 and 2008; it leaves out 2007 itself and the stored 2002
			// and 2003.
			Assert.Equal(new[] { 2013, 2014, 2008 }, Listed());
			TapGear(shell, 2008);
			Assert.Equal("1,000", Text("Gear_Compose_Frame(Clone)/Frame/Gold"));
			// Composing 2007 with 2008 costs 1,000, so gold goes from 2,000 to 1,000. 2008 is used
			// up, and the result is a second 2013.
			Tap(shell, "GearComposeOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Gear_Result_UI(Clone)/Result"), 10f));
			Assert.Equal("Compose complete", Text("Gear_Result_UI(Clone)/Title"));
			Assert.Equal(2013, GameObject.Find("Gear_Result_UI(Clone)/Icon").GetComponent<UIGearIcon>().GearItemInfo.itemCode);
			Assert.Equal(1000, Account(h).Gold);
			Assert.Null(Gear(h, 2008));
			Assert.Equal(2, Account(h).Gear.FindAll(g => g.Code == 2013).Count);

			Tap(shell, "GearResultOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(GearTab), 5f));
			TapGear(shell, 2014);
			Tap(shell, "GearComposeBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Gear_Compose_Frame(Clone)/Frame"), 5f));
			// With 1,000 gold left, composing 2014 is refused with the shop prompt. The 31006
			// count stays at 1, so no request went out.
			Tap(shell, "GearComposeOkBtn");
			Assert.Contains("\"Not enough gold. Buy gold in the shop?\"", shell.Execute("show"));
			Tap(shell, "MessageCancelBtn");
			Assert.Equal(1, Count(h, "/itemmanage 31006"));
		}
	}

	[Fact]
	public void APromoteSpendsRunesAndGoldAndIsRefusedShortOfGold()
	{
		using (Harness h = new Harness())
		{
			// The setup gives 3,000 gold and runes 31 and 32 at 5 and 33 at 4, which the promote
			// frame shows as 5/4 and 4/4. The test starts on the goods tab and switches to gear.
			Shell shell = Bruno(h, "Gus", a =>
			{
				a.Gold = 3000;
				a.Goods[31] = 5;
				a.Goods[32] = 5;
				a.Goods[33] = 4;
				MaxAwake(a.Gear.Find(g => g.Code == 2007));
				MaxAwake(a.Gear.Find(g => g.Code == 2013));
			}, "GoodsTab");
			Tap(shell, "GearTab");
			TapGear(shell, 2007);
			Tap(shell, "GearPromoteBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Gear_Promote_Frame(Clone)/Frame"), 5f));
			string promote = shell.Execute("show");
			Assert.Contains("Name  \"Low Power Rune\"", promote);
			Assert.Contains("Value  \"5/4\"", promote);
			Assert.Contains("Value  \"4/4\"", promote);
			Assert.Contains("Gold  \"2,000\"", promote);

			// Promoting spends 2,000 of the 3,000 gold, and rune 31 drops from 5 to 1 and 33 from
			// 4 to 0. The client's goods manager shows the same count for the low power rune.
			Tap(shell, "GearPromoteOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Gear_Result_UI(Clone)/Result"), 10f));
			Assert.Equal("Promotion complete", Text("Gear_Result_UI(Clone)/Title"));
			Assert.Equal(2, Account(h).Gear.FindAll(g => g.Code == 2013).Count);
			Assert.Equal(1000, Account(h).Gold);
			Assert.Equal(1, Account(h).GoodsCount(31));
			Assert.Equal(0, Account(h).GoodsCount(33));
			Assert.Equal(1, GoodsManager.Instance.GetGoodsValue(ItemType.Type_LOW_Power_Rune));

			Tap(shell, "GearResultOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(GearTab), 5f));
			// Two 2013 gear are listed now; the loop picks the one whose trans is 9, keeping the
			// last match if several qualify.
			GameObject original = null;
			foreach (UIGearIcon icon in GameObject.Find(List).GetComponentsInChildren<UIGearIcon>())
			{
				if (icon.GearItemInfo.itemCode == 2013 && icon.GearItemInfo.trans == 9)
					original = icon.gameObject;
			}
			TapObject(shell, original);
			Tap(shell, "GearPromoteBtn");
			// The second promote is refused at 1,000 gold before any request is sent, so 31007 is
			// still logged once.
			Tap(shell, "GearPromoteOkBtn");
			Assert.Contains("\"Not enough gold. Buy gold in the shop?\"", shell.Execute("show"));
			Tap(shell, "MessageCancelBtn");
			Assert.Equal(1, Count(h, "/itemmanage 31007"));
		}
	}

	[Fact]
	public void AnOptionChangeSpendsJewelsAndShowsTheOptionBeforeAndAfter()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Bruno(h, "Hal", null);
			int id = Gear(h, 2007).Id;
			TapGear(shell, 2007);
			Tap(shell, "GearOptionBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Gear_Option_Change_Frame(Clone)/Frame"), 5f));
			Assert.Equal("40", Text("Gear_Option_Change_Frame(Clone)/Frame/Jewel"));
			Assert.Equal("HP %", Text("Gear_Option_Change_Frame(Clone)/Frame/Before/Title"));
			Assert.False(Harness.Shown("Gear_Option_Change_Frame(Clone)/Frame/After"));

			// The change costs 40 of the 100 jewels, leaving 60, and turns the gear of that id
			// into code 2037. The frame then shows the old option beside the new one.
			Tap(shell, "GearOptionChangeOkBtn");
			Assert.Equal(1, Count(h, "/itemmanage 31008"));
			Assert.Equal(60, Account(h).Cash);
			Assert.Equal(2037, Account(h).FindGear(id).Code);
			string change = shell.Execute("show");
			Assert.Contains("BeforeTitle  \"Previous Option\"", change);
			Assert.Contains("AfterTitle  \"New Option\"", change);
			Assert.Equal("HP %", Text("Gear_Option_Change_Frame(Clone)/Frame/Before/Title"));
			Assert.Equal("Magic Defence %", Text("Gear_Option_Change_Frame(Clone)/Frame/After/Title"));
			Assert.Equal("4.0%", Text("Gear_Option_Change_Frame(Clone)/Frame/After/Value"));
			Assert.Equal("60", Text("Panel_Main_Bar_UI(Clone)/Goods/Jewel/Value"));
		}
	}

	[Fact]
	public void TheRuneAndEssenceTabsShowTheAccountsCounts()
	{
		using (Harness h = new Harness())
		{
			// Goods 31, 131, 231, 32, 132 and 33 feed the rune tab, and 37 feeds the essence tab.
			Shell shell = Bruno(h, "Ivy", a =>
			{
				a.Goods[31] = 5;
				a.Goods[131] = 2;
				a.Goods[231] = 1;
				a.Goods[32] = 3;
				a.Goods[132] = 6;
				a.Goods[33] = 4;
				a.Goods[37] = 7;
			}, "GoodsTab");
			const string goods = "Character_Info_UI(Clone)/Info_Goods_Manage_Frame";
			Assert.True(Harness.RunUntil(() => Harness.Shown(goods + "/View/Grid/Row"), 5f));
			Assert.Equal(1, Count(h, "/monmanage 30011"));
			// In grid order the counts 1, 2, 5, 6, 3, 4 come from goods 231, 131, 31, 132, 32, 33,
			// spread over two grid rows.
			Assert.Equal(new[] { "1", "2", "5", "6", "3", "4" }, Counts(goods));
			Assert.Equal(2, GameObject.Find(goods + "/View/Grid").transform.childCount);
			Assert.Contains("Icon  sprite:icon_rune_power_03", shell.Execute("show"));

			Tap(shell, "EssenceTab");
			// Switching tabs sends its own 30012 request and shows only 37's count, in one row.
			Assert.Equal(1, Count(h, "/monmanage 30012"));
			Assert.Equal(new[] { "7" }, Counts(goods));
			Assert.Equal(1, GameObject.Find(goods + "/View/Grid").transform.childCount);
			Assert.Contains("Icon  sprite:icon_speed_essence_01", shell.Execute("show"));
		}
	}

	private static List<string> Counts(string goods)
	{
		List<string> counts = new List<string>();
		foreach (UIGoodsIcon icon in GameObject.Find(goods + "/View/Grid").GetComponentsInChildren<UIGoodsIcon>())
			counts.Add(icon.valueLb.text);
		return counts;
	}
}
