/*
 * Drives the sleep feature end to end through a shell that taps, waits and dumps the screen. It
 * checks both what the screen shows and the fake server's request log and account. Each test
 * builds a fresh Harness, reaches the sleep screen through OpenSleep and usually starts the
 * one-hour first-row nap through StartNap. "wait" moves the game clock forward, while Engine.Run
 * and RunUntil step frames. Requests are counted by their logged text: "/lobby 20024" once per
 * sleep start and "/lobby 20025" once per reward claim.
 */
using UnityEngine;
using Xunit;
using static Harness;

public class SleepTests
{
	/// <summary>From the host's start to the sleep screen of a new account (3 swords of 5, 5,000 gold).</summary>
	private static Shell OpenSleep(Harness h, string nickName)
	{
		Shell shell = Shell.Start(h.Settings);
		Harness.SignIn(shell, nickName);
		// Each tap is followed by a second of frames so the next screen's button exists before it
		// is tapped.
		foreach (string step in new[] { "tap SleepMode", "tap EnterBtn" })
		{
			shell.Execute(step);
			Engine.Run(1f);
		}
		// The test fails here if the start button is not up within 5 seconds, rather than at a
		// later tap that would find nothing.
		Assert.True(Harness.RunUntil(() => Harness.Shown("SleepStartBtn"), 5f));
		return shell;
	}

	/// <summary>Starts the first row's sleep (2 swords, one hour).</summary>
	private static void StartNap(Shell shell)
	{
		shell.Execute("tap SleepMenu1");
		shell.Execute("tap SleepStartBtn");
		// The row's timer appearing is the sign that the start was accepted.
		Assert.True(Harness.RunUntil(() => Harness.Shown("SleepMenu1/Timer"), 5f));
	}

	[Fact]
	public void StartingASleepSpendsItsSwordsAndWhenItEndsTheRewardIsGrantedOnce()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenSleep(h, "Sol");
			StartNap(shell);
			Engine.Run(2f);
			string running = shell.Execute("show");
			// The account starts with 3 swords and the nap costs 2, so the counter reads 3 - 2 = 1
			// of 5.
			Assert.Contains("Value  \"1/5\"", running);
			// Two seconds into the hour the countdown reads 00:59:5x; only that prefix is matched
			// because the exact second can vary.
			Assert.Contains("Timer  \"00:59:5", running);
			Assert.False(Harness.Shown("SleepStartBtn"));

			shell.Execute("wait 3600");
			Assert.True(Harness.RunUntil(() => Harness.Shown("RewardConfirmBtn"), 10f));
			string reward = shell.Execute("show");
			Assert.Contains("Value  \"1,000 Gold\"", reward);
			// 5,000 starting gold plus the 1,000 reward gives the 6,000 shown.
			Assert.Contains("Value  \"6,000\"", reward);
			shell.Execute("tap RewardConfirmBtn");
			// The extra minute gives any repeated claim time to happen, so the single 20025
			// request and 6,000 gold prove the reward is granted only once.
			shell.Execute("wait 60");
			Assert.False(Harness.Shown("Panel_Reward_Token_Info_UI(Clone)/Frame"));
			Assert.True(Harness.Shown("SleepStartBtn"));
			Assert.Equal(1, Count(h, "/lobby 20025"));
			Assert.Equal(6000, Account(h).Gold);
		}
	}

	[Fact]
	public void ASecondSleepsCountdownRuns()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenSleep(h, "Tam");
			StartNap(shell);
			shell.Execute("wait 3600");
			Assert.True(Harness.RunUntil(() => Harness.Shown("RewardConfirmBtn"), 10f));
			shell.Execute("tap RewardConfirmBtn");
			Engine.Run(1f);

			StartNap(shell);
			Engine.Run(2f);
			// The timer is sampled, then compared a minute later, so a countdown frozen on the
			// second nap fails the test.
			string first = Text("SleepMenu1/Timer");
			shell.Execute("wait 60");
			Assert.NotEqual(first, Text("SleepMenu1/Timer"));
			// One start request per nap.
			Assert.Equal(2, Count(h, "/lobby 20024"));
		}
	}

	[Fact]
	public void TooFewSwordsIsRefused()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenSleep(h, "Uma");
			// Row 4 is expected to cost more than the 3 swords the new account holds.
			shell.Execute("tap SleepMenu4");
			shell.Execute("tap SleepStartBtn");
			Engine.Run(1f);
			Assert.Contains("Message  \"Not enough swords. Get more?\"", shell.Execute("show"));
			// The refusal comes from the client alone: no start request reaches the server.
			Assert.Equal(0, Count(h, "/lobby 20024"));
		}
	}

	[Fact]
	public void TheServerRefusesARewardAskedTooEarly()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenSleep(h, "Vic");
			StartNap(shell);
			// The server's clock half an hour behind the phone's: when the phone's hour is up, the server's is not.
			h.Server.Now = () => System.DateTime.Now.AddMinutes(-30);
			shell.Execute("wait 3600");
			// The test waits until exactly one claim is logged and GetWWWSendPost is false, so the
			// server's answer has been handled before the screen is checked.
			Assert.True(Harness.RunUntil(() => Count(h, "/lobby 20025") == 1 && !LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost, 10f));
			Engine.Run(1f);
			string refused = shell.Execute("show");
			Assert.Contains("Message  \"sleep not done\"", refused);
			Assert.False(Harness.Shown("Panel_Reward_Token_Info_UI(Clone)/Frame"));
			// The gold shown, the server's SleepEnter count and its gold all stay as they were
			// before the refused claim.
			Assert.Contains("Value  \"5,000\"", refused);
			Assert.Equal(1, Account(h).SleepEnter);
			Assert.Equal(5000, Account(h).Gold);
		}
	}

	[Fact]
	public void TheLobbyRemindsOfADoneSleepAndItsButtonLeadsToTheReward()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenSleep(h, "Wes");
			StartNap(shell);
			shell.Execute("tap BackBtn");
			shell.Execute("wait 3600");
			// Once the sleep screen has been left, the hour passing alone sends no claim.
			Assert.Equal(0, Count(h, "/lobby 20025"));

			// The lobby checks for reminders when it is entered: switching the language starts it again.
			foreach (string step in new[] { "tap MenuBtn", "tap OptionMenu", "tap SettingTab", "tap LanguageBtn", "tap CountryIcon#1", "tap LanguageOkBtn" })
			{
				shell.Execute(step);
				Engine.Run(1f);
			}
			Assert.True(Harness.RunUntil(() => Application.loadedLevelName == Scenes.Splash, 5f));
			// Sixty seconds are allowed for the whole restart through Splash back to a ready
			// lobby.
			Assert.True(Harness.RunUntil(() => Harness.LobbyReady() && Harness.Shown("DialogueOkBtn"), 60f));
			// The reminder and the reward label appear in the language picked through
			// CountryIcon#1.
			Assert.Contains("Text  \"낮잠 완료! 보상을 받을까요?\"", shell.Execute("show"));

			shell.Execute("tap DialogueOkBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("RewardConfirmBtn"), 10f));
			Assert.Contains("Value  \"1,000 골드\"", shell.Execute("show"));
			Assert.Equal(1, Count(h, "/lobby 20025"));
		}
	}
}
