/*
 * Tests the event dungeons from sign-in to result, against the harness server. OpenEventSelect
 * makes each test's account rank 10 and signs it in again on the event screen. OpenBossDays and
 * StartFight then lead through the boss day frame and the team setup into the fight. Checks
 * compare the shown screen text with the server's request log and account state. Reward counts are
 * read through Owned under a lock on the server's accounts.
 */
using System;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The event dungeons (time attack, boss attack), from the host's start. The lobby's event icon
/// opens at rank 10 (data/table/contents.txt), so each test's account is set to rank 10 on the
/// server and signs in again.
/// </summary>
public class EventDungeonTests : IDisposable
{
	private const string Select = "Panel_EventDungeonSelect_UI(Clone)";

	public void Dispose()
	{
		// A fresh data manager keeps the next test class from seeing this one's client state.
		ClientDataManager.Instance = new ClientDataManager();
	}

	/// <summary>A new account at rank 10, signed in again, on the event dungeon screen; setup changes its server state first.</summary>
	private static Shell OpenEventSelect(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		Shell shell = Lobby(h, nickName, a =>
		{
			// 950 rank exp gives the account rank 10, the rank the event icon needs. The caller's
			// setup then runs on the same account before sign-in.
			a.RankExp = 950;
			if (setup != null)
				setup(a);
		});
		Tap(shell, "EventDungeonMode");
		Tap(shell, "EnterBtn");
		// The event screen is only taken as open once its enter button shows.
		Assert.True(Harness.RunUntil(() => Harness.Shown(Select + "/EventEnterBtn"), 5f));
		return shell;
	}

	[Fact]
	public void TheEventScreenShowsBothModesAndALockedOneRefuses()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Eva", null);
			string screen = shell.Execute("show");
			Assert.Contains("TimeAttackMode", screen);
			Assert.Contains("Title  \"Time Attack\"", screen);
			Assert.Contains("BossAttackMode", screen);
			Assert.Contains("Title  \"Boss Attack\"", screen);
			Assert.False(Harness.Shown(Select + "/Modes/TimeAttackMode/Lock"));
			// The third mode is locked while Time Attack is not.
			Assert.True(Harness.Shown(Select + "/Modes/NextEventMode/Lock"));

			Tap(shell, "TimeAttackMode/Help");
			Assert.Contains("Text  \"Fight the waves for 90 seconds and keep all the gold they drop. Tickets: up to 3 a day.\"", shell.Execute("show"));
			Tap(shell, "EventHelpOkBtn");
			Assert.False(Harness.Shown("UIHelpEventDungeonFrame(Clone)/Frame"));

			Tap(shell, "NextEventMode");
			Tap(shell, "EventEnterBtn");
			Assert.Contains("Message  \"This mode is locked.\"", shell.Execute("show"));
			Tap(shell, "MessageConfirmBtn");
			// Neither request was logged, so the locked mode is refused by the client without
			// asking the server.
			Assert.Equal(0, Count(h, "/dungeon 40005") + Count(h, "/dungeon 40008"));
		}
	}

	[Fact]
	public void TimeAttackOpensItsTeamSetupWithTheTicketsLeft()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Finn", null);
			Tap(shell, "TimeAttackMode");
			Tap(shell, "EventEnterBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)"), 5f));
			string ready = shell.Execute("show");
			Assert.Contains("\"Time Attack\"", ready);
			Assert.Contains("\"Tickets left: 3\"", ready);
			// Opening the team setup sends exactly one request.
			Assert.Equal(1, Count(h, "/dungeon 40005"));
		}
	}

	[Fact]
	public void WithNoTicketsTheTimeAttackIsRefused()
	{
		using (Harness h = new Harness())
		{
			// The account starts with zero Time Attack tickets, and its ticket day is set to the
			// server's current date.
			Shell shell = OpenEventSelect(h, "Gus", a => { a.TimeAttackTickets = 0; a.EventTicketDay = h.Server.Now().Date; });
			Tap(shell, "TimeAttackMode");
			Tap(shell, "EventEnterBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)"), 5f));
			Assert.Contains("\"Tickets left: 0\"", shell.Execute("show"));
			Tap(shell, "LimitStartBtn");
			// The refusal comes up at the start button, after the team setup has already opened.
			Assert.Contains("Message  \"No tickets left.\"", shell.Execute("show"));
			// No start request reaches the server when there are no tickets.
			Assert.Equal(0, Count(h, "/dungeon 40006"));
		}
	}

	/// <summary>From the event screen to the boss day frame, turned to today's boss.</summary>
	private static void OpenBossDays(Shell shell)
	{
		Tap(shell, "BossAttackMode");
		Tap(shell, "EventEnterBtn");
		Assert.True(Harness.RunUntil(() => Harness.Shown("UIBossAttackDayFrame(Clone)/Buttons/BossEnterBtn"), 10f));
	}

	[Fact]
	public void BossAttackShowsTodaysBossAndItsSixLevelsLeadToTheTeamSetup()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Hal", null);
			OpenBossDays(shell);
			int today;
			// The day is read under the same lock that the other reads of the server's accounts
			// here take.
			lock (h.Server.Accounts)
				today = h.Server.Accounts.BossAttackDay();
			Assert.Equal(today, ClientDataManager.Instance.BossAttackDay);
			// Only today's day entry is uncovered.
			Assert.False(Harness.Shown("UIBossAttackDayFrame(Clone)/Days/Day" + today + "/Cover"));
			// Today's boss name, looked up from the string table, appears among the shown labels.
			Assert.Contains("\"" + MagiStringUtil.GetString(2420100 + today) + "\"", shell.Execute("show"));

			Tap(shell, "BossEnterBtn");
			// The level frame only counts as loaded once its sixth level shows.
			Assert.True(Harness.RunUntil(() => Harness.Shown("UIBossAttackLevelFrame(Clone)/Frame/Levels/Level6"), 5f));
			Assert.Contains("Level  \"Level 6\"", shell.Execute("show"));
			Tap(shell, "Levels/Level1");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)"), 5f));
			Assert.Equal(501, ClientDataManager.Instance.SelectedStage);
			Assert.Contains("\"Tickets left: 3\"", shell.Execute("show"));
		}
	}

	[Fact]
	public void AnotherDaysBossCantBeEntered()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Ida", null);
			OpenBossDays(shell);
			// Turning to another day hides the enter button, and turning back shows it again.
			Tap(shell, "LeftBtn");
			Assert.False(Harness.Shown("UIBossAttackDayFrame(Clone)/Buttons/BossEnterBtn"));
			Tap(shell, "RightBtn");
			Assert.True(Harness.Shown("UIBossAttackDayFrame(Clone)/Buttons/BossEnterBtn"));
		}
	}

	[Fact]
	public void WithNoTicketsTheBossAttackIsRefused()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Jon", a => { a.BossAttackTickets = 0; a.EventTicketDay = h.Server.Now().Date; });
			OpenBossDays(shell);
			// With no tickets, the day frame shows the "No Tickets" label, and tapping enter still
			// gives the refusal message without opening the level frame.
			Assert.Contains("Label  \"No Tickets\"", shell.Execute("show"));
			Tap(shell, "BossEnterBtn");
			Assert.Contains("Message  \"No tickets left.\"", shell.Execute("show"));
			Assert.False(Harness.Shown("UIBossAttackLevelFrame(Clone)/Frame"));
		}
	}
	/// <summary>From the team setup into the fight.</summary>
	private static void StartFight(Shell shell)
	{
		Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)"), 5f));
		Tap(shell, "LimitStartBtn");
		// Loading a fight can take long, so this wait allows up to 60 seconds.
		Assert.True(Harness.RunUntil(() => GameManager.Instance != null && GameManager.Instance.GetState(GameManager.State.Fight), 60f));
	}

	[Fact]
	public void ATimeAttackOnAutoPlayEndsAtNinetySecondsAndTheAccountKeepsTheGoldShown()
	{
		using (Harness h = new Harness())
		{
			// Level 15 monsters give the team the strength to collect enough gold.
			Shell shell = OpenEventSelect(h, "Kai", a => a.Monsters.ForEach(m => m.Level = 15));
			Tap(shell, "TimeAttackMode");
			Tap(shell, "EventEnterBtn");
			StartFight(shell);
			int gold;
			lock (h.Server.Accounts)
				gold = Account(h).Gold;
			Assert.Contains("Time  \"01 : 30 : 00\"", shell.Execute("show"));

			// The waves' gold counts up; its first milestone (timeattackscore.txt) shows its title.
			Assert.True(Harness.RunUntil(() => Harness.Shown("UIAc/UITimeAttackEffect/Title"), 80f));
			Assert.Contains("Title  \"1,000 Gold!\"", shell.Execute("show"));

			// At 88 seconds of play the result must not be up yet, so the mode does not end early.
			Assert.True(Harness.RunUntil(() => DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime >= 88f, 90f));
			Assert.False(Harness.Shown("Panel_TimeAttack_Result_UI"));
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_TimeAttack_Result_UI/Icons/HomeBtn"), 10f));
			// Over at 90 seconds (and the two the last blow plays).
			Assert.InRange(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime, 90f, 92.5f);
			string result = shell.Execute("show");
			// The gold counted during the fight must match both the result text and the account's
			// gain.
			int won = DungeonSceneScriptManager.Instance.m_TimeAttackEvent.CurrentDropGold;
			Assert.True(won >= 1000);
			Assert.Contains("Value  \"" + won + " Gold\"", result);
			// One ticket of the three was spent.
			Assert.Contains("Tickets  \"Tickets left: 2\"", result);
			lock (h.Server.Accounts)
				Assert.Equal(gold + won, Account(h).Gold);
			Tap(shell, "HomeBtn");
			Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
		}
	}

	[Fact]
	public void ABossAttackOnTodaysBossAtLevelOneEndsInAResult()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Lea", a => a.Monsters.ForEach(m => m.Level = 15));
			OpenBossDays(shell);
			Tap(shell, "BossEnterBtn");
			Tap(shell, "Levels/Level1");
			StartFight(shell);

			// One gauge for each of today's bosses, covered until its boss comes out.
			BossAttackTableManager.STable day;
			// Today's row lists its bosses, the level rewards and the title.
			Assert.True(BossAttackTableManager.Instance.FindTable(ClientDataManager.Instance.BossAttackDay, out day));
			string fight = shell.Execute("show");
			for (int i = 0; i < 3; i++)
				Assert.Equal(i < day.bossIDList.Count, Harness.Shown("Panel_BossAttack_Play_UI/Gauges/Boss" + (i + 1) + "/Cover"));
			foreach (int boss in day.bossIDList)
			{
				CharacterTableManager.CTable row;
				Assert.True(CharacterTableManager.Instance.FindTable(boss, out row));
				Assert.Contains("Name  \"" + MagiStringUtil.GetString(row.destString) + "\"", fight);
			}

			// A win pays the first level's reward of today's row.
			BossAttackTableManager.BossAttackStagePair level = day.bossAttackStageGroup[0];
			// Counts are taken before the fight so that the reward can be measured as a
			// difference.
			int[] before = Owned(h, level.rewardTypeGroup);
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_BossAttack_Result_UI/Icons/HomeBtn"), 200f));
			string result = shell.Execute("show");
			Assert.Contains("Title  \"Stage Clear\"", result);
			Assert.Contains("Level  \"Level 1\"", result);
			Assert.Contains("AreaTitle  \"" + MagiStringUtil.GetString(day.titleStringID) + "\"", result);
			int[] after = Owned(h, level.rewardTypeGroup);
			for (int i = 0; i < before.Length; i++)
				Assert.Equal(before[i] + level.rewardCount, after[i]);
		}
	}

	[Fact]
	public void ABossAttackNotWonInTimeIsLostAndPaysNothing()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Max", null);
			OpenBossDays(shell);
			Tap(shell, "BossEnterBtn");
			Tap(shell, "Levels/Level1");
			StartFight(shell);
			// Once the fight has started, the limit is cut to 5 seconds, so the fight runs out of
			// time long before the team could win.
			GameManager.Instance.bossAttackTimeLimit = 5f;
			BossAttackTableManager.STable day;
			Assert.True(BossAttackTableManager.Instance.FindTable(ClientDataManager.Instance.BossAttackDay, out day));
			int[] before = Owned(h, day.bossAttackStageGroup[0].rewardTypeGroup);
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_BossAttack_Result_UI/Icons/HomeBtn"), 20f));
			Assert.Contains("Title  \"Stage Failed\"", shell.Execute("show"));
			// The fight ends by the shortened limit; the range allows for the time the ending
			// takes.
			Assert.InRange(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime, 5f, 8f);
			// The result is reported to the server once.
			Assert.Equal(1, Count(h, "/dungeon 40010"));
			// xUnit compares the arrays element by element, so no reward type changed.
			Assert.Equal(before, Owned(h, day.bossAttackStageGroup[0].rewardTypeGroup));
		}
	}

	/// <summary>The account's count of each reward type (RewardGold: its gold).</summary>
	private static int[] Owned(Harness h, int[] types)
	{
		lock (h.Server.Accounts)
			return Array.ConvertAll(types, t => t == GameServer.Accounts.RewardGold ? Account(h).Gold : Account(h).GoodsCount(t));
	}
}
