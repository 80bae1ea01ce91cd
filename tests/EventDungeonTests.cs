using System;
using UnityEngine;
using Xunit;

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
		ClientDataManager.Instance = new ClientDataManager();
	}

	private static GameServer.Account Account(Harness h)
	{
		return h.Server.Accounts.Find(ClientDataManager.Instance.account_ID);
	}

	private static int Count(Harness h, string entry)
	{
		return h.Server.Log.FindAll(l => l == entry).Count;
	}

	private static Shell Start(Harness h)
	{
		ClientDataManager.Instance = new ClientDataManager();
		return Shell.Start(h.Settings);
	}

	private static void Tap(Shell shell, string path)
	{
		Assert.Equal(string.Empty, shell.Execute("tap " + path));
		Engine.Run(1f);
	}

	/// <summary>A new account at rank 10, signed in again, on the event dungeon screen; setup changes its server state first.</summary>
	private static Shell OpenEventSelect(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		Shell shell = Start(h);
		Assert.True(Harness.RunUntil(() => Harness.Shown("NickNameInput"), 40f));
		shell.Execute("type NickNameInput " + nickName);
		Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
		lock (h.Server.Accounts)
		{
			Account(h).RankExp = 950;
			if (setup != null)
				setup(Account(h));
		}
		shell = Start(h);
		Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
		Tap(shell, "EventDungeonMode");
		Tap(shell, "EnterBtn");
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
			Assert.True(Harness.Shown(Select + "/Modes/NextEventMode/Lock"));

			Tap(shell, "TimeAttackMode/Help");
			Assert.Contains("Text  \"Fight the waves for 90 seconds and keep all the gold they drop. Tickets: up to 3 a day.\"", shell.Execute("show"));
			Tap(shell, "EventHelpOkBtn");
			Assert.False(Harness.Shown("UIHelpEventDungeonFrame(Clone)/Frame"));

			Tap(shell, "NextEventMode");
			Tap(shell, "EventEnterBtn");
			Assert.Contains("Message  \"This mode is locked.\"", shell.Execute("show"));
			Tap(shell, "MessageConfirmBtn");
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
			Assert.Equal(1, Count(h, "/dungeon 40005"));
		}
	}

	[Fact]
	public void WithNoTicketsTheTimeAttackIsRefused()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenEventSelect(h, "Gus", a => { a.TimeAttackTickets = 0; a.EventTicketDay = h.Server.Now().Date; });
			Tap(shell, "TimeAttackMode");
			Tap(shell, "EventEnterBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)"), 5f));
			Assert.Contains("\"Tickets left: 0\"", shell.Execute("show"));
			Tap(shell, "LimitStartBtn");
			Assert.Contains("Message  \"No tickets left.\"", shell.Execute("show"));
			Assert.Equal(0, Count(h, "/dungeon 40006"));
			lock (h.Server.Accounts)
				Assert.NotNull(h.Server.Accounts.Request40006(Account(h), new System.Text.Json.Nodes.JsonObject())["error"]);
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
			lock (h.Server.Accounts)
				today = h.Server.Accounts.BossAttackDay();
			Assert.Equal(today, ClientDataManager.Instance.BossAttackDay);
			Assert.False(Harness.Shown("UIBossAttackDayFrame(Clone)/Days/Day" + today + "/Cover"));
			Assert.Contains("\"" + MagiStringUtil.GetString(2420100 + today) + "\"", shell.Execute("show"));

			Tap(shell, "BossEnterBtn");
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
			Assert.Contains("Label  \"No Tickets\"", shell.Execute("show"));
			Tap(shell, "BossEnterBtn");
			Assert.Contains("Message  \"No tickets left.\"", shell.Execute("show"));
			Assert.False(Harness.Shown("UIBossAttackLevelFrame(Clone)/Frame"));
			lock (h.Server.Accounts)
				Assert.NotNull(h.Server.Accounts.Request40009(Account(h), new System.Text.Json.Nodes.JsonObject())["error"]);
		}
	}
}
