using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The arena from the host's start: a new account at rank 5 (the arena opens there) sees its tier,
/// points and record, pages through the top rankers and opens one's team and a character, fights
/// the opponent nearest its points on auto play with team 3, is refused without tickets and
/// claims its weekly reward once.
/// </summary>
public class ArenaTests : IDisposable
{
	private const string Arena = "Panel_Arena_UI(Clone)/Frame";

	public void Dispose()
	{
		ClientDataManager.Instance = new ClientDataManager();
	}

	/// <summary>A new account at rank 5 with team 3 as team 1, with setup's changes, signed in again.</summary>
	private static Shell ArenaLobby(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		return Lobby(h, nickName, a =>
		{
			a.RankExp = 450;
			for (int s = 0; s < 3; s++)
				a.Teams[GameServer.Accounts.ArenaTeam, s] = a.Teams[0, s];
			if (setup != null)
				setup(a);
		});
	}

	private static void OpenArena(Shell shell)
	{
		Tap(shell, "ArenaMode");
		Tap(shell, "EnterBtn");
		Assert.True(Harness.RunUntil(() => Harness.Shown(Arena + "/UserInfo/Point"), 10f));
	}

	[Fact]
	public void TheArenaOpensWithTheTierPointsAndRecord()
	{
		using (Harness h = new Harness())
		{
			Shell shell = ArenaLobby(h, "Ada", a =>
			{
				a.ArenaPoint = 1210;
				a.ArenaWins = 3;
				a.ArenaLosses = 1;
			});
			OpenArena(shell);
			Assert.Equal("Tier 3", Text(Arena + "/UserInfo/TierName"));
			Assert.Equal("1,210 points", Text(Arena + "/UserInfo/Point"));
			Assert.Equal("3 W / 1 L", Text(Arena + "/UserInfo/Record"));
			// Ashwin (1250) leads, then Ada, of the four ranked.
			Assert.Equal("Top 50.0%", Text(Arena + "/UserInfo/Ratio"));

			// The weekly rewards by rank and the tiers by points, from their tables.
			Tap(shell, "RewardInfoTab");
			Assert.Equal("Rank 1", Text(Arena + "/List/View/Grid/RewardInfoItem/Rank"));
			Assert.Equal("x10", Text(Arena + "/List/View/Grid/RewardInfoItem/Count"));
			Tap(shell, "RankInfoTab");
			Assert.Equal(8, GameObject.Find(Arena + "/List/View/Grid").transform.childCount);
			Assert.Equal("Tier 1", Text(Arena + "/List/View/Grid/RankInfoItem/TierName"));
		}
	}

	[Fact]
	public void TopRankersPageByTwentyFiveAndOneOpensItsTeamAndACharactersDetail()
	{
		using (Harness h = new Harness())
		{
			Shell shell = ArenaLobby(h, "Bo", a =>
			{
				// 26 more ranked accounts above the server's own: 30 in all.
				for (int i = 0; i < 26; i++)
				{
					JsonObject login = h.Server.Accounts.Login(new JsonObject { ["Token"] = "t" + i });
					GameServer.Account other = h.Server.Accounts.Find((int)login["account_id"]);
					other.NickName = "Rival" + i;
					other.ArenaPoint = 2000 + i;
				}
			});
			OpenArena(shell);
			Tap(shell, "TopRankTab");
			string grid = Arena + "/List/View/Grid";
			Assert.Equal(25, GameObject.Find(grid).transform.childCount);
			Assert.Equal("1 - 25", Text(Arena + "/TopRank/Page"));
			Assert.Equal("Rival25", Text(grid + "/TopRankItem/Name"));
			Tap(shell, "RightBtn");
			Assert.Equal(5, GameObject.Find(grid).transform.childCount);
			Assert.Equal("26 - 50", Text(Arena + "/TopRank/Page"));
			Assert.Contains("RightBtn  sprite:btn_arrow_right  [disabled]", shell.Execute("show"));
			Tap(shell, "LeftBtn");
			Assert.Equal(25, GameObject.Find(grid).transform.childCount);

			// Ashwin's team, second on page 2 (after Rival0).
			Tap(shell, "RightBtn");
			Tap(shell, "TopRankItem/Info#2");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Arena_RankerTeamInfo_UI(Clone)/Name"), 10f));
			Engine.Run(2f);
			Assert.Equal("Ashwin", Text("Panel_Arena_RankerTeamInfo_UI(Clone)/Name"));
			Assert.Equal("1,250 points", Text("Panel_Arena_RankerTeamInfo_UI(Clone)/Point"));
			Tap(shell, "Slot1");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Arena_RankerTeamInfo_Detail_UI(Clone)/Power"), 10f));
			Assert.Equal("Ashwin's team", Text("Panel_Arena_RankerTeamInfo_Detail_UI(Clone)/Name"));
			Assert.Equal("Lv.1", Text("Panel_Arena_RankerTeamInfo_Detail_UI(Clone)/Icon/Level"));
			Assert.StartsWith("Battle Power ", Text("Panel_Arena_RankerTeamInfo_Detail_UI(Clone)/Power"));
			Assert.Single(h.Server.Log.FindAll(l => l == "/pvp 50007"));
		}
	}

	[Fact]
	public void AFightOnAutoPlayAgainstTheNearestRankerPaysTheServersPointsAndGrowsTheRecord()
	{
		using (Harness h = new Harness())
		{
			// 1190 points, near the top of tier 2 (to 1199).
			Shell shell = ArenaLobby(h, "Cy", a =>
			{
				a.ArenaPoint = 1190;
				a.Gold = 1500;
			});
			OpenArena(shell);
			Tap(shell, "ReadyBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)/Start/Limit/LimitStartBtn"), 10f));
			Tap(shell, "Items/Damage");
			Tap(shell, "LimitStartBtn");
			// Ashwin (1250) is nearest.
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_ArenaMatch_UI(Clone)/Info/Name"), 10f));
			Engine.Run(3f);
			Assert.Equal("Ashwin", Text("Panel_ArenaMatch_UI(Clone)/Info/Name"));
			Assert.Equal(9, Account(h).PvpTickets);
			// The attack item took 1,000 gold.
			Assert.Equal(500, Account(h).Gold);
			Assert.True(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Damage, ClientDataManager.GameMode.ArenaMode));
			Tap(shell, "MatchStartBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Arena_Play_UI/Time"), 60f));
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Arena_Result_UI/Icons/NextBtn"), 320f));
			Engine.Run(2f);
			GameServer.Account a = Account(h);
			Assert.Equal(1, a.ArenaWins + a.ArenaLosses);
			bool won = a.ArenaWins == 1;
			Assert.Equal(won ? "Victory" : "Defeat", Text("Panel_Arena_Result_UI/Title"));
			Assert.Equal(string.Format("{0:n0} points", a.ArenaPoint), Text("Panel_Arena_Result_UI/Right/Point"));
			Assert.Equal((won ? "+" : "-") + Math.Abs(a.ArenaPoint - 1190), Text("Panel_Arena_Result_UI/Right/Change"));
			// A win passes into tier 3 (1200), a loss stays in tier 2.
			Assert.Equal(won, Harness.Shown("Panel_Arena_Result_UI/TierChange/Title"));
			if (won)
				Assert.Equal("Tier up!", Text("Panel_Arena_Result_UI/TierChange/Title"));

			Tap(shell, "BackBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Arena + "/UserInfo/Record"), 40f));
			Assert.Equal(won ? "1 W / 0 L" : "0 W / 1 L", Text(Arena + "/UserInfo/Record"));
		}
	}

	[Fact]
	public void WithNoTicketTheFightIsRefused()
	{
		using (Harness h = new Harness())
		{
			Shell shell = ArenaLobby(h, "Dee", a =>
			{
				a.PvpTickets = 0;
				a.PvpTicketTime = h.Server.Now();
			});
			OpenArena(shell);
			Tap(shell, "ReadyBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)/Start/Limit/LimitStartBtn"), 10f));
			Tap(shell, "LimitStartBtn");
			string screen = shell.Execute("show");
			Assert.Contains("\"No arena tickets left.\"", screen);
			Assert.Empty(h.Server.Log.FindAll(l => l == "/pvp 50002"));
		}
	}

	[Fact]
	public void TheWeeklyRewardIsClaimedOnce()
	{
		using (Harness h = new Harness())
		{
			int mails = 0;
			Shell shell = ArenaLobby(h, "Eli", a =>
			{
				// Fought last week, ranked 3rd of four: the reward of ranks 3 to 10 (90 jewels).
				a.ArenaWeek = h.Server.Now().Date.AddDays(-7 - ((int)h.Server.Now().DayOfWeek + 6) % 7);
				mails = a.Mails.Count;
			});
			OpenArena(shell);
			Assert.True(Harness.RunUntil(() => Harness.Shown("DialogueOkBtn"), 10f));
			Tap(shell, "DialogueOkBtn");
			Engine.Run(2f);
			Assert.Contains("\"The reward was sent to your mail.\"", shell.Execute("show"));
			GameServer.Account account = Account(h);
			Assert.Equal(mails + 1, account.Mails.Count);
			Assert.Equal(90, account.Mails[account.Mails.Count - 1].RewardCount);

			shell = Restart(h);
			OpenArena(shell);
			Engine.Run(2f);
			Assert.False(Harness.Shown("DialogueOkBtn"));
		}
	}
}
