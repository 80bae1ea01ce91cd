/*
 * Claims mail through the lobby's mail screen and checks the claimed goods both on the main bar
 * and in the server's copy of the account. PlainMails picks the gift mails that claim all takes.
 * The tests count the logged claim requests before and after a claim all, to show it sends one
 * request per plain mail and leaves a character mail to be claimed alone.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

public class MailTests
{
	/// <summary>The plain (goods) mails of a category: what claiming all of that tab takes.</summary>
	private static List<GameServer.Mail> PlainMails(GameServer.Account account, int category)
	{
		// A mail counts as plain unless its reward is a character or gear, so every other reward
		// type is included.
		return account.Mails.FindAll(m => m.Category == category && m.RewardType != GameServer.Accounts.RewardCharacter && m.RewardType != GameServer.Accounts.RewardGear);
	}

	[Fact]
	public void MailOfTwoCategoriesIsReadOneIsClaimedThenAllAndTheMainBarGoodsGrow()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Mia");
			GameServer.Account account = Account(h);
			Assert.Equal("3/5", Text("Goods/Sword/Value"));
			Steps(shell, "tap MenuBtn", "tap MailMenu");
			string swords = shell.Execute("show");
			Assert.Contains("Title  \"Welcome swords\"", swords);
			Assert.Contains("Reward  \"Swords x2\"", swords);
			Assert.Contains("Title  \"Swords from a friend\"", swords);
			Assert.DoesNotContain("Title  \"Jewels\"", swords);

			int mails = account.Mails.Count;
			// Claiming the first sword mail (Swords x2) raises the bar from 3/5 to 5/5 and removes
			// just that one mail on the server.
			Steps(shell, "tap MailAcceptBtn#1");
			Assert.Contains("Value  \"Swords x2\"", shell.Execute("show"));
			Assert.Equal("5/5", Text("Goods/Sword/Value"));
			Assert.Equal(mails - 1, account.Mails.Count);
			Steps(shell, "tap RewardConfirmBtn");
			string left = shell.Execute("show");
			Assert.DoesNotContain("Welcome swords", left);
			Assert.Contains("Swords from a friend", left);

			Steps(shell, "tap Gift_Btn");
			string gifts = shell.Execute("show");
			Assert.Contains("Title  \"Jewels\"", gifts);
			Assert.Contains("Reward  \"Jewels x50\"", gifts);
			Assert.Contains("Reward  \"1,000 Gold\"", gifts);
			Assert.Contains("Reward  \"Sora 5★\"", gifts);

			List<GameServer.Mail> plain = PlainMails(account, GameServer.Accounts.MailGift);
			int gold = account.Gold;
			int jewels = account.Cash;
			int goldAdded = 0;
			int jewelsAdded = 0;
			// The expected gains are summed before claiming, because claiming removes these mails
			// from account.Mails.
			foreach (GameServer.Mail mail in plain)
			{
				if (mail.RewardType == GameServer.Accounts.RewardGold)
					goldAdded += mail.RewardCount;
				if (mail.RewardType == GameServer.Accounts.RewardJewel)
					jewelsAdded += mail.RewardCount;
			}
			Assert.Equal(5000, gold);
			Assert.Equal(100, jewels);
			int claims = Count(h, "/lobby 20005");
			shell.Execute("tap MailAllAcceptBtn");
			Engine.Run(3f);
			Assert.Equal(claims + plain.Count, Count(h, "/lobby 20005"));
			// ToString("n0") gives the grouped form the bar shows; for example, 5000 plus a single
			// 1,000 gold mail gives "6,000".
			Assert.Equal((5000 + goldAdded).ToString("n0"), Text("Goods/Gold/Value"));
			Assert.Equal((100 + jewelsAdded).ToString("n0"), Text("Goods/Jewel/Value"));
			Assert.Equal(5000 + goldAdded, account.Gold);
			Assert.Empty(PlainMails(account, GameServer.Accounts.MailGift));

			// One popup shows each claimed reward in turn; the character mail stays to be claimed alone.
			for (int i = 0; i < plain.Count; i++)
				Steps(shell, "tap RewardConfirmBtn");
			string after = shell.Execute("show");
			Assert.DoesNotContain("Panel_Reward_Token_Info_UI", after);
			Assert.DoesNotContain("Jewels x50", after);
			Assert.Contains("Reward  \"Sora 5★\"", after);
		}
	}

	[Fact]
	public void WithAFullCharacterStorageClaimAllTakesThePlainMailsOnceAndACharacterMailIsRefusedWithItsMessage()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Lobby(h, "Nel", a =>
			{
				while (a.Monsters.Count < GameServer.Accounts.CharacterMax)
					h.Server.Accounts.AddMonster(a, 101);
			});
			GameServer.Account account = Account(h);
			// The client's own list must already be full before the mail screen opens.
			Assert.Equal(GameServer.Accounts.CharacterMax, ClientDataManager.Instance.GetAllMonster_List_Count());

			Steps(shell, "tap MenuBtn", "tap MailMenu", "tap Gift_Btn");
			int plain = PlainMails(account, GameServer.Accounts.MailGift).Count;
			int claims = Count(h, "/lobby 20005");
			// A full storage does not stop claim all from taking the plain gift mails, with one
			// request for each.
			shell.Execute("tap MailAllAcceptBtn");
			Engine.Run(3f);
			Assert.Equal(claims + plain, Count(h, "/lobby 20005"));
			Assert.Empty(PlainMails(account, GameServer.Accounts.MailGift));
			for (int i = 0; i < plain; i++)
				Steps(shell, "tap RewardConfirmBtn");

			string gifts = shell.Execute("show");
			Assert.Contains("Reward  \"Sora 5★\"", gifts);
			// With the plain mails gone, the accept tap aims at the character mail that is still
			// listed.
			Steps(shell, "tap MailAcceptBtn");
			Assert.Contains("Message  \"Not enough room for 1 more characters. Manage your characters?\"", shell.Execute("show"));
			// The refused character claim sends no request and leaves both the mail and the
			// character count as they were.
			Assert.Equal(claims + plain, Count(h, "/lobby 20005"));
			Assert.Equal(GameServer.Accounts.CharacterMax, account.Monsters.Count);
			Assert.True(account.Mails.Exists(m => m.RewardType == GameServer.Accounts.RewardCharacter && m.RewardCount == 105));
		}
	}
}
