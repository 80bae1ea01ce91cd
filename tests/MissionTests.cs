/*
 * Checks the mission list opened from the game menu: its tabs, the progress and buttons of its
 * rows, claims, shortcuts, and the lobby's reminder of finished missions. OpenMissions brings the
 * list up and waits for its frame, Row finds a shown row by its title, and TapRow taps that row's
 * button by its place among the shown buttons. Several tests change mission progress or the
 * character count on the server before a start, through Lobby's setup or under a lock on the
 * server's accounts. Request counts in the server log show which actions reach the server.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

public class MissionTests
{
	/// <summary>The game menu's mission icon: the list opens on the daily missions.</summary>
	private static void OpenMissions(Shell shell)
	{
		shell.Execute("tap MenuBtn");
		Engine.Run(1f);
		// The tap must reply with an empty string before the list is awaited. One more second of
		// game time then runs after the frame shows, before the caller reads it.
		Assert.Equal(string.Empty, shell.Execute("tap MissionMenu"));
		Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Mission_UI(Clone)/Frame"), 5f));
		Engine.Run(1f);
	}

	/// <summary>The shown mission row whose title is the given one.</summary>
	private static MissionListItem Row(string title)
	{
		// Scans every object; the activeInHierarchy check skips rows that belong to a tab that
		// isn't shown.
		foreach (GameObject go in Engine.AllObjects())
		{
			MissionListItem item = go.GetComponent<MissionListItem>();
			if (item != null && go.activeInHierarchy && item.titleLb.text == title)
				return item;
		}
		// Assert.Fail throws, so the return below is never reached, but C# still needs a value on
		// that path.
		Assert.Fail("no mission row: " + title);
		return null;
	}

	/// <summary>Taps the button of the shown mission row whose title is the given one.</summary>
	private static void TapRow(Shell shell, string title)
	{
		// index is the 1-based place of the button among active row buttons, in Engine.AllObjects
		// order. For example, the third active button found is tapped as "#3", so it hits the
		// right row only if the shell numbers buttons in the same order.
		int index = 0;
		foreach (GameObject go in Engine.AllObjects())
		{
			if (!go.activeInHierarchy || !Engine.PathOf(go).EndsWith("/MissionItem/RewardBtn"))
				continue;
			index++;
			// The title lives on the row, which is the button's parent, not on the button itself.
			if (go.transform.parent.GetComponent<MissionListItem>().titleLb.text == title)
			{
				Assert.Equal(string.Empty, shell.Execute("tap MissionItem/RewardBtn#" + index));
				return;
			}
		}
		Assert.Fail("no mission row with a button: " + title);
	}

	[Fact]
	public void TheGameMenuOpensTheDailyMissionsWithTheirProgressRewardsAndTheStickyMissionsTimeLeft()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Mia");
			OpenMissions(shell);
			string list = shell.Execute("show");
			Assert.Contains("Title  \"Missions\"", list);
			Assert.Contains("DailyTab  sprite:common_tab  (on)", list);
			// Signing in finished today's log-in mission; the others wait for their jobs.
			Assert.Contains("Title  \"Log in 1 time today\"", list);
			Assert.Contains("Value  \"1/1\"", list);
			Assert.Contains("Label  \"Claim\"", list);
			Assert.Contains("Title  \"Play adventure 3 times\"", list);
			Assert.Contains("Value  \"0/3\"", list);
			Assert.Contains("Label  \"Go\"", list);
			Assert.Contains("HelpText  \"Not available\"", list);
			Assert.Contains("StickyMissionItem", list);
			Assert.Contains("Title  \"Time left\"", list);
			// Opening the list fetches only the daily category, so one list request has been sent
			// so far.
			Assert.Equal(1, Count(h, "/lobby 20014"));

			shell.Execute("tap CloseBtn");
			Engine.Run(1f);
			Assert.False(Harness.Shown("Panel_Mission_UI(Clone)"));
		}
	}

	[Fact]
	public void TabsShowEachCategoryAndACategoryAlreadyFetchedIsNotAskedAgain()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Nell");
			OpenMissions(shell);

			shell.Execute("tap AchievementTab");
			Engine.Run(1f);
			string achievements = shell.Execute("show");
			Assert.Contains("AchievementTab  sprite:common_tab  (on)", achievements);
			Assert.Contains("Title  \"Clear 10 stages\"", achievements);
			Assert.Contains("Title  \"Log in on 3 days\"", achievements);
			Assert.Contains("Value  \"1/3\"", achievements);
			Assert.DoesNotContain("Log in 1 time today", achievements);
			Assert.True(Harness.Shown("Panel_Mission_UI(Clone)/Frame/NormalList"));
			Assert.False(Harness.Shown("Panel_Mission_UI(Clone)/Frame/StickyList"));

			shell.Execute("tap StoryTab");
			Engine.Run(1f);
			string story = shell.Execute("show");
			Assert.Contains("Title  \"Clear stage 1\"", story);
			Assert.Contains("Value  \"Random character\"", story);
			// Three list requests have now been sent: the daily one at opening, then one each for
			// achievements and story.
			Assert.Equal(3, Count(h, "/lobby 20014"));

			shell.Execute("tap DailyTab");
			Engine.Run(1f);
			string daily = shell.Execute("show");
			Assert.Contains("Title  \"Log in 1 time today\"", daily);
			Assert.DoesNotContain("Clear stage 1\"", daily);
			// Going back to the daily tab reuses what was already fetched and sends nothing.
			Assert.Equal(3, Count(h, "/lobby 20014"));
		}
	}

	[Fact]
	public void ClaimingAFinishedMissionShowsItsRewardOnTheMainBarAndTheServerGrantsItOnce()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Olga");
			Assert.Contains("Value  \"5,000\"", shell.Execute("show"));
			OpenMissions(shell);
			TapRow(shell, "Log in 1 time today");
			Engine.Run(2f);
			string claimed = shell.Execute("show");
			Assert.Contains("Value  \"1,000 Gold\"", claimed);
			// The log-in reward of 1,000 gold takes the bar from 5,000 to 6,000 at once, and the
			// server's gold matches it.
			Assert.Contains("Value  \"6,000\"", claimed);
			Assert.Contains("HelpText  \"Done\"", claimed);
			Assert.Equal(1, Count(h, "/lobby 20015"));

			Assert.Equal(6000, Account(h).Gold);

			shell.Execute("tap RewardConfirmBtn");
			shell.Execute("tap CloseBtn");
			Engine.Run(1f);
			Assert.False(Harness.Shown("Panel_Mission_UI(Clone)"));
			OpenMissions(shell);
			// The row is still done after reopening, and the gold has not been added twice.
			Assert.Contains("HelpText  \"Done\"", shell.Execute("show"));
			Assert.Contains("Value  \"6,000\"", shell.Execute("show"));
		}
	}

	[Fact]
	public void ClosingTheListAfterClaimingACharacterFetchesTheNewCharacter()
	{
		using (Harness h = new Harness())
		{
			// The setup clears stage 1 on the server, so the story mission is ready to claim.
			Shell shell = Lobby(h, "Pia", a => h.Server.Accounts.MissionProgress(a, GameServer.Accounts.CodeClearStage, 1, false));
			int before = ClientDataManager.Instance.GetAllMonster_List_Count();
			OpenMissions(shell);
			shell.Execute("tap StoryTab");
			Engine.Run(1f);
			TapRow(shell, "Clear stage 1");
			Engine.Run(2f);
			Assert.True(Harness.Shown("Panel_Reward_Token_Info_UI(Clone)/Frame"));
			Assert.Equal("Done", Row("Clear stage 1").rewardHelpTextLb.text);
			// The claim alone does not fetch the new character; that request waits until the list
			// closes.
			Assert.Equal(0, Count(h, "/monmanage 30002"));

			shell.Execute("tap RewardConfirmBtn");
			shell.Execute("tap CloseBtn");
			Engine.Run(2f);
			Assert.False(Harness.Shown("Panel_Mission_UI(Clone)"));
			Assert.Equal(1, Count(h, "/monmanage 30002"));
			Assert.Equal(before + 1, ClientDataManager.Instance.GetAllMonster_List_Count());
			// Once the list has closed and the client count has grown by one, the newest character
			// on the server must be code 103.
			lock (h.Server.Accounts)
				Assert.Equal(103, Account(h).Monsters[Account(h).Monsters.Count - 1].Code);
		}
	}

	[Fact]
	public void AFullCharacterInventoryRefusesTheClaimOfACharacterReward()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Lobby(h, "Pim", account =>
			{
				// Clearing stage 1 finishes the story mission whose reward is a character.
				h.Server.Accounts.MissionProgress(account, GameServer.Accounts.CodeClearStage, 1, false);
				while (account.Monsters.Count < GameServer.Accounts.CharacterMax)
					h.Server.Accounts.AddMonster(account, 101);
			});
			OpenMissions(shell);
			shell.Execute("tap StoryTab");
			Engine.Run(1f);
			TapRow(shell, "Clear stage 1");
			Engine.Run(1f);
			// The room check refuses the claim on the client: no claim request reaches the server,
			// and the character count stays at the cap.
			Assert.Contains("\"Not enough room for 1 more characters. Manage your characters?\"", shell.Execute("show"));
			Assert.Equal(0, Count(h, "/lobby 20015"));
			Assert.Equal(GameServer.Accounts.CharacterMax, Account(h).Monsters.Count);
		}
	}

	[Fact]
	public void TheShortcutOfAnUnfinishedMissionOpensItsScreen()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Quil");
			OpenMissions(shell);
			TapRow(shell, "Explore 1 time");
			// An unfinished row's Go button closes the list and opens the sleep screen.
			Assert.True(Harness.RunUntil(() => Harness.Shown("SleepStartBtn"), 5f));
			Assert.False(Harness.Shown("Panel_Mission_UI(Clone)"));

			// Starting a sleep is what the explore mission counts.
			shell.Execute("tap SleepMenu1");
			shell.Execute("tap SleepStartBtn");
			Engine.Run(2f);
			OpenMissions(shell);
			MissionListItem explore = Row("Explore 1 time");
			// Reading the row directly shows progress of 1/1 and a button that now offers the
			// claim.
			Assert.Equal("1/1", explore.progressSl.valueWidget.text);
			Assert.Equal("Claim", explore.rewardBtnLb.text);
		}
	}

	[Fact]
	public void AMissionFinishedAwayFromTheLobbyIsRemindedOnceBackInTheLobbyAndTheReminderOpensTheList()
	{
		using (Harness h = new Harness())
		{
			EnterLobby(h.Settings, "Rosa");
			Assert.False(Harness.Shown("Panel_Lobby_Dialogue_UI(Clone)"));
			// The progress is made on the server, under its account lock, while the client is in
			// the lobby.
			lock (h.Server.Accounts)
				// As three adventure runs would.
				h.Server.Accounts.MissionProgress(Account(h), GameServer.Accounts.CodeAdventure, 3, true);

			Shell shell = EnterLobby(h.Settings, null);
			// The next start shows a reminder for the finished mission, and its Go button opens
			// the list on the daily tab at 3/3.
			Assert.True(Harness.RunUntil(() => Harness.Shown("DialogueOkBtn"), 5f));
			string reminder = shell.Execute("show");
			Assert.Contains("Text  \"Mission complete: Play adventure 3 times\"", reminder);
			Assert.Contains("Roselle_Q  sprite:npc_roselle", reminder);
			Assert.Contains("DialogueOkBtn  sprite:common_bt_noline_blue  [tap]\n          Label  \"Go\"", reminder);

			shell.Execute("tap DialogueOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Mission_UI(Clone)/Frame"), 5f));
			Engine.Run(1f);
			Assert.False(Harness.Shown("DialogueOkBtn"));
			string list = shell.Execute("show");
			Assert.Contains("DailyTab  sprite:common_tab  (on)", list);
			Assert.Contains("Value  \"3/3\"", list);

			// A third start shows no reminder, so each finished mission is reminded only once.
			EnterLobby(h.Settings, null);
			Engine.Run(2f);
			Assert.False(Harness.Shown("DialogueOkBtn"));
		}
	}

	[Fact]
	public void OnlyOneReminderShowsAndAFinishedSleepComesBeforeAFinishedMission()
	{
		using (Harness h = new Harness())
		{
			// Both a finished mission and a sleep are set up. The sleep began two hours ago and
			// ended an hour ago by the server's clock, so it is over at sign-in.
			Shell shell = Lobby(h, "Sage", account =>
			{
				h.Server.Accounts.MissionProgress(account, GameServer.Accounts.CodeAdventure, 3, true);
				account.SleepEnter = 1;
				account.SleepStart = h.Server.Now().AddHours(-2);
				account.SleepTime = h.Server.Now().AddHours(-1);
			});
			// Only the sleep reminder shows, and its OK opens the sleep panel rather than the
			// missions.
			Assert.True(Harness.RunUntil(() => Harness.Shown("DialogueOkBtn"), 5f));
			string reminder = shell.Execute("show");
			Assert.Contains("Natasha_Q  sprite:npc_natasha", reminder);
			Assert.Contains("is done. Collect the reward?\"", reminder);
			Assert.DoesNotContain("Mission complete", reminder);
			Assert.DoesNotContain("Roselle_Q", reminder);

			shell.Execute("tap DialogueOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Sleep_UI(Clone)"), 5f));
			Assert.False(Harness.Shown("DialogueOkBtn"));
		}
	}
}
