/*
 * Runs the shop from the lobby's game menu and checks each purchase path against the client's
 * screens and the server's copy of the account. Shop opens the shop after an optional server-side
 * setup, Rows reads each listed product as a "title / item / price" string, and Buy taps a row's
 * buy button and then the popup's OK. Tests compare request counts in the server log before and
 * after a buy to show whether anything was sent. They read Account(h) to see what the server
 * granted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The shop, from the host's start. A new account has 5,000 gold, 100 jewels, 3 swords, 20 friend
/// points and four characters; its free character and gear draws are due at once.
/// </summary>
public class ShopTests
{
	/// <summary>
	/// Root paths of the shop panel and of the draw result frame, used to build the object paths
	/// the tests look up.
	/// </summary>
	private const string ShopPanel = "Panel_Shop_UI(Clone)";
	private const string Result = "Panel_Result_UI(Clone)/ResultFrame(Clone)";

	/// <summary>
	/// A new account in the shop at its hire tab; setup changes the account on the server first, and
	/// a new start signs into it again.
	/// </summary>
	private static Shell Shop(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		Shell shell = Lobby(h, nickName, setup);
		Tap(shell, "MenuBtn");
		Tap(shell, "ShopMenu");
		// Waits for a character row, because the shop opens on its hire tab.
		Assert.True(Harness.RunUntil(() => Harness.Shown(ShopPanel + "/List/Grid/CharacterItem"), 10f));
		return shell;
	}

	/// <summary>The title of each row the shop lists now.</summary>
	private static List<string> Rows()
	{
		List<string> titles = new List<string>();
		// Rows come in the grid's child order, so the list comparisons check order as well as
		// content.
		foreach (ShopListItem item in GameObject.Find(ShopPanel + "/List/Grid").GetComponentsInChildren<ShopListItem>())
			titles.Add(item.titleLb.text + " / " + item.itemValueLb.text + " / " + item.buyValueLb.text);
		return titles;
	}

	/// <summary>Taps the row's buy button, then the popup's OK.</summary>
	private static void Buy(Shell shell, int row)
	{
		// The popup must be open before its OK is tapped; refusals such as too few jewels only
		// come after that OK.
		Tap(shell, "BuyBtn#" + row);
		Assert.True(Harness.Shown("Panel_Shop_Popup_UI(Clone)/Frame"));
		Tap(shell, "BuyOkBtn");
	}

	private static string CharacterName(int code)
	{
		// Looks up the character's table row by code, failing the test if there is none, and turns
		// its text key into the shown name with MagiStringUtil.
		CharacterTableManager.CTable table;
		Assert.True(CharacterTableManager.Instance.FindTable(code, out table));
		return MagiStringUtil.GetString(table.destString);
	}

	[Fact]
	public void EachCategoryListsItsProductsFromOneListRequest()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shop(h, "Sia", null);
			Assert.Contains("CharacterTab  sprite:common_tab  (on)", shell.Execute("show"));
			Assert.Equal(new[] { "Hire one / 1 × random character / Free", "Hire ten / 10 × random character / 270", "Friend hire / 3 × random character / 200" }, Rows());

			Tap(shell, "GearTab");
			Assert.Equal(new[] { "Forge one / 1 × random gear / Free", "Forge ten / 10 × random gear / 45,000", "Master forge / 3 × random gear / 150" }, Rows());
			Tap(shell, "SwordTab");
			Assert.Equal(new[] { "Swords / 5 Swords / 20", "Swords / 1 Swords / 30" }, Rows());
			Tap(shell, "GoldTab");
			Assert.Equal(new[] { "Gold / 1,000 Gold / 10", "Gold / 10,000 Gold / 90", "Gold / 800 Gold / 1" }, Rows());
			Assert.Contains("Bonus  \"+1,000 bonus\"", shell.Execute("show"));
			Tap(shell, "CashTab");
			Assert.Equal(new[] { "Jewels / 60 Jewels / $0.99", "Jewels / 330 Jewels / $4.99", "Jewels / 700 Jewels / $9.99" }, Rows());
			Assert.Contains("Text  \"First purchase: +60 bonus jewels\"", shell.Execute("show"));
			Tap(shell, "TermTab");
			Assert.Equal(new[] { "Premium / 30-day Premium Pass / $9.99" }, Rows());
			Assert.Contains("Help  \"30 jewels a day for 30 days\"", shell.Execute("show"));

			// Six tabs were shown, yet only one list request was logged.
			Assert.Equal(1, Count(h, "/shop 60001"));
		}
	}

	[Fact]
	public void GoldBoughtWithJewelsChangesBothCounts()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shop(h, "Tom", null);
			Tap(shell, "GoldTab");
			Buy(shell, 2);
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Reward_Token_Info_UI(Clone)/Frame"), 5f));
			// The second gold row costs 90 jewels for 10,000 gold plus the 1,000 bonus. Gold goes
			// 5,000 + 11,000 = 16,000 and jewels go 100 − 90 = 10, on both the bar and the server.
			Assert.Contains("Value  \"11,000 Gold\"", shell.Execute("show"));
			Assert.Equal("16,000", Text("Goods/Gold/Value"));
			Assert.Equal("10", Text("Goods/Jewel/Value"));
			Assert.Equal(16000, Account(h).Gold);
			Assert.Equal(10, Account(h).Cash);
			Tap(shell, "RewardConfirmBtn");
			Assert.False(Harness.Shown("Panel_Reward_Token_Info_UI(Clone)/Frame"));
		}
	}

	[Fact]
	public void AFreeCharacterDrawShowsTheCharacterWhichThenStandsInTheCharacterList()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shop(h, "Uma", null);
			GameServer.Account account = Account(h);
			int owned = account.Monsters.Count;
			Buy(shell, 1);
			Assert.True(Harness.RunUntil(() => Harness.Shown(Result + "/TweenGroup/Title"), 5f));
			// The free draw adds one character and costs no jewels, so the cash stays at 100.
			Assert.Equal(owned + 1, account.Monsters.Count);
			Assert.Equal(100, account.Cash);
			int code = account.Monsters[account.Monsters.Count - 1].Code;
			string name = CharacterName(code);
			Assert.Equal(name, Text(Result + "/CharacterInfo/CharacterIcon/Name"));
			Assert.Equal("New arrival!", Text(Result + "/TweenGroup/Title"));
			// While the result shows, the drawn character stands under LobbyRoot and the main bar
			// is hidden; closing the result removes the character again.
			Assert.NotNull(GameObject.Find("LobbyRoot/hero_" + code).GetComponent<Character>());
			Assert.False(Harness.Shown("Panel_Main_Bar_UI(Clone)"));

			Tap(shell, "ResultOkBtn");
			Assert.False(Harness.Shown("Panel_Result_UI(Clone)"));
			Assert.Null(GameObject.Find("LobbyRoot/hero_" + code));
			Assert.True(Harness.RunUntil(() => Harness.Shown(ShopPanel + "/List/Grid/CharacterItem"), 5f));

			Tap(shell, "MenuBtn");
			Tap(shell, "CharacterMenu");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Character_List_UI(Clone)"), 5f));
			List<string> names = new List<string>();
			foreach (UICharacterIcon icon in GameObject.Find("Character_List_UI(Clone)/View").GetComponentsInChildren<UICharacterIcon>())
				names.Add(icon.m_Name_Lb.text);
			// The character list must include the drawn one, with one name more than before.
			Assert.Equal(owned + 1, names.Count);
			Assert.Contains(name, names);
		}
	}

	[Fact]
	public void ASecondDrawIsNotFreeUntilTheTimeShownAndCostsItsPrice()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shop(h, "Vic", null);
			GameServer.Account account = Account(h);
			Buy(shell, 1);
			Assert.True(Harness.RunUntil(() => Harness.Shown(Result + "/TweenGroup/Title"), 5f));
			// A free draw pushes the next free time more than 23 hours ahead.
			DateTime freeTime = account.FreeCharacterTime;
			Assert.True(freeTime > DateTime.Now.AddHours(23));
			Tap(shell, "ResultOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(ShopPanel + "/List/Grid/CharacterItem"), 5f));

			// The row counts down to the server's free time (its label is redrawn once a second).
			string shown = Text(ShopPanel + "/List/Grid/CharacterItem/Bonus");
			Assert.StartsWith("Free in ", shown);
			TimeSpan left = TimeSpan.Parse(shown.Substring("Free in ".Length), System.Globalization.CultureInfo.InvariantCulture);
			// The shown countdown must match the server's free time within two seconds either way.
			// For example, 23:59:58 shown with 23:59:58.6 left gives 0.6 s, and the slack allows
			// for the label being redrawn once a second.
			Assert.InRange((freeTime - DateTime.Now - left).TotalSeconds, -2.0, 2.0);
			// The row's price changes from Free to 30 jewels. The New badge leaves the hire tab,
			// while the forge tab, whose free draw is still due, keeps its badge.
			Assert.Equal("30", Text(ShopPanel + "/List/Grid/CharacterItem/BuyBtn/Price/Value"));
			Assert.False(Harness.Shown(ShopPanel + "/List/Grid/CharacterItem/FreeEdge"));
			Assert.False(Harness.Shown(ShopPanel + "/Tabs/CharacterTab/New"));
			Assert.True(Harness.Shown(ShopPanel + "/Tabs/GearTab/New"));

			Tap(shell, "BuyBtn#1");
			Assert.Equal("30", Text("Panel_Shop_Popup_UI(Clone)/Frame/CharacterItem/Price/Value"));
			int draws = Count(h, "/shop 60002");
			Tap(shell, "BuyOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Result + "/TweenGroup/Title"), 5f));
			Assert.Equal(draws + 1, Count(h, "/shop 60002"));
			// The paid draw costs 30 jewels (100 − 30 = 70) and leaves the free time where the
			// free draw set it.
			Assert.Equal(70, account.Cash);
			Assert.Equal(freeTime, account.FreeCharacterTime);
		}
	}

	[Fact]
	public void ACashItemIsRefusedUnpaidAndGrantsOnlyWhenTheStoreIsPaid()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shop(h, "Wen", null);
			Tap(shell, "CashTab");
			Buy(shell, 1);
			// Without payment, the popup closes with a message and no grant request is sent, so
			// the jewels stay at 100.
			Assert.False(Harness.Shown("Panel_Shop_Popup_UI(Clone)/Frame"));
			Assert.Contains("Message  \"The payment was not completed. Nothing was bought.\"", shell.Execute("show"));
			Assert.Equal(0, Count(h, "/shop 60003"));
			Assert.Equal(100, Account(h).Cash);
			Assert.Equal("100", Text("Goods/Jewel/Value"));
			Tap(shell, "MessageConfirmBtn");

			// Marks the billing as paid, so the same purchase now completes.
			Fenvirio.FenvirioSDK.Billing.Instance.SetPaid(true);
			Buy(shell, 1);
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Reward_Token_Info_UI(Clone)/Frame"), 5f));
			Assert.Equal(1, Count(h, "/shop 60003"));
			Assert.Contains("Value  \"Jewels x120\"", shell.Execute("show"));
			// 60 jewels plus the 60 first-purchase bonus make 120, so the total goes 100 + 120 =
			// 220.
			Assert.Equal(220, Account(h).Cash);
			Assert.Equal("220", Text("Goods/Jewel/Value"));
			Tap(shell, "RewardConfirmBtn");
			Assert.Equal("+6 bonus", Text(ShopPanel + "/List/Grid/CashItem/Bonus"));
			// The first-purchase badge is gone after the first cash buy.
			Assert.False(Harness.Shown(ShopPanel + "/List/Grid/CashItem/FirstBuy"));
		}
	}

	[Fact]
	public void TooFewJewelsShowTheShortageAndSendNothing()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shop(h, "Xia", null);
			int draws = Count(h, "/shop 60002");
			// The second hire row costs 270 jewels against the 100 owned, so the buy is refused
			// before any request is sent.
			Buy(shell, 2);
			Assert.False(Harness.Shown("Panel_Shop_Popup_UI(Clone)/Frame"));
			Assert.Contains("Message  \"Not enough jewels. Buy jewels in the shop?\"", shell.Execute("show"));
			Assert.Equal(draws, Count(h, "/shop 60002"));
			Assert.Equal(100, Account(h).Cash);

			// Its OK goes to the jewels.
			Tap(shell, "MessageOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(ShopPanel + "/List/Grid/CashItem"), 5f));
			Assert.Contains("CashTab  sprite:common_tab  (on)", shell.Execute("show"));
		}
	}

	[Fact]
	public void AFullCharacterStorageShowsItsMessageAndSendsNothing()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shop(h, "Yul", a =>
			{
				while (a.Monsters.Count < GameServer.Accounts.CharacterMax)
					h.Server.Accounts.AddMonster(a, 101);
			});
			int draws = Count(h, "/shop 60002");
			Buy(shell, 1);
			Assert.Contains("Message  \"Not enough room for 1 more characters. Manage your characters?\"", shell.Execute("show"));
			Assert.Equal(draws, Count(h, "/shop 60002"));
			Assert.Equal(GameServer.Accounts.CharacterMax, Account(h).Monsters.Count);
			// The refused draw leaves the free draw unspent, so the free time is still now or
			// earlier.
			Assert.True(Account(h).FreeCharacterTime <= DateTime.Now);
		}
	}

	[Fact]
	public void ATenGearDrawSpendsGoldAndOpensItsCards()
	{
		using (Harness h = new Harness())
		{
			// Room for the eleven gear in the storage, which counts no worn gear.
			Shell shell = Shop(h, "Zed", a =>
			{
				a.Gold = 50000;
				// Fills the unworn gear up to GearMax − 11, so the eleven gear from the ten draw
				// bring it exactly to GearMax.
				while (a.UnwornGearCount() < GameServer.Accounts.GearMax - 11)
					h.Server.Accounts.AddGear(a, 2002);
			});
			GameServer.Account account = Account(h);
			int gear = account.Gear.Count;
			Tap(shell, "GearTab");
			Buy(shell, 2);
			Assert.True(Harness.RunUntil(() => Harness.Shown("OpenAllBtn"), 10f));
			Assert.Equal(gear + 11, account.Gear.Count);
			Assert.Equal(GameServer.Accounts.GearMax, account.UnwornGearCount());
			// Gold goes 50,000 − 45,000 = 5,000.
			Assert.Equal(5000, account.Gold);
			Assert.Equal(11, GameObject.Find(Result + "/Bundle").GetComponentsInChildren<UIGearIcon>().Length);
			// The buttons stay hidden while the cards are face down; OpenAllBtn turns them all
			// over at once.
			Assert.False(Harness.Shown(Result + "/Buttons"));
			Assert.Equal("Tap a card to turn it over.", Text(Result + "/Bundle/Help"));

			Tap(shell, "OpenAllBtn");
			foreach (UIGearIcon icon in GameObject.Find(Result + "/Bundle").GetComponentsInChildren<UIGearIcon>())
				Assert.True(icon.CheckLoadComplete);
			Assert.True(Harness.Shown(Result + "/Buttons/ResultOkBtn"));
			Tap(shell, "ResultOkBtn");
			Assert.False(Harness.Shown("Panel_Result_UI(Clone)"));
			Assert.True(Harness.RunUntil(() => Harness.Shown(ShopPanel + "/List/Grid/GearItem"), 5f));
			Assert.Equal("5,000", Text("Goods/Gold/Value"));
		}
	}

	[Fact]
	public void ACharacterBoxFromTheMailOpensTheResultPanel()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shell.Start(h.Settings);
			Harness.SignIn(shell, "Abe");
			lock (h.Server.Accounts)
			{
				// Clears the other item mails and sends one character box, both on the server
				// after sign-in, so a new start is needed before the client loads the mail.
				Account(h).Mails.RemoveAll(m => m.Category == GameServer.Accounts.MailItem);
				h.Server.Accounts.SendMail(Account(h), GameServer.Accounts.MailTypeEvolve, GameServer.Accounts.MailItem, string.Empty, 0, GameServer.Accounts.BoxCharacterLow, 1);
			}
			shell = Shell.Start(h.Settings);
			Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
			GameServer.Account account = Account(h);
			int owned = account.Monsters.Count;

			Tap(shell, "MenuBtn");
			Tap(shell, "MailMenu");
			Tap(shell, "Item_Btn");
			shell.Execute("tap MailAcceptBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Result + "/TweenGroup/Title"), 5f));
			Assert.Equal(owned + 1, account.Monsters.Count);
			Assert.Equal(CharacterName(account.Monsters[owned].Code), Text(Result + "/CharacterInfo/CharacterIcon/Name"));
			// The result shows no more-button, and OK returns to the mail screen rather than the
			// shop.
			Assert.False(Harness.Shown(Result + "/Buttons/ResultMoreBtn"));

			Tap(shell, "ResultOkBtn");
			Assert.True(Harness.Shown("Panel_Mail_UI(Clone)/Frame"));
		}
	}
}
