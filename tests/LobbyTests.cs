/*
 * Drives the game from its start scene into the lobby by sending text commands to a Shell, then
 * checks what the screen shows and which requests the harness server logged. Each test builds a
 * fresh Harness and disposes of it at the end of its using block. A second EnterLobby with a null
 * nickname starts the game again and signs into the account the first start made. Engine.Run
 * advances the game after each tap, so the next show or lookup sees the screen that tap led to.
 */
using UnityEngine;
using Xunit;
using static Harness;

public class LobbyTests
{
	[Fact]
	public void ANewPlayerPicksANicknameAndTheNextStartSignsIntoTheSameAccount()
	{
		using (Harness h = new Harness())
		{
			// A nickname another account has is refused in the frame, which stays open to try again.
			Shell start = Shell.Start(h.Settings);
			// The fresh start has to reach the nickname input before anything is typed.
			Assert.True(RunUntil(() => Shown("NickNameInput"), 40f));
			Steps(start, "type NickNameInput Ashwin");
			Assert.Equal("nickname taken", Text("NickNameFrame_UI/Frame/Help"));
			SignIn(start, "Nia");
			string lobby = start.Execute("show");
			Assert.Contains("Name  \"Nia\"", lobby);
			Assert.Contains("Level  \"Lv.1\"", lobby);
			Assert.Contains("Value  \"5,000\"", lobby);
			Assert.Contains("Value  \"3/5\"", lobby);

			// A second start with no nickname must land in the same account, still named Nia. The
			// server log then holds each of the two login requests twice, once for each start.
			Assert.Contains("Name  \"Nia\"", EnterLobby(h.Settings, null).Execute("show"));
			Assert.Equal(2, h.Server.Log.FindAll(l => l == "/login 10001").Count);
			Assert.Equal(2, Count(h, "/login 10002"));
		}
	}

	[Fact]
	public void ModeIconsSwitchTheSideMenuALockedModeCannotBeEnteredAndTheGameMenuOpensAndCloses()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Oli");
			// Each mode icon changes the side menu's title once a second of game time has run.
			shell.Execute("tap SleepMode");
			Engine.Run(1f);
			Assert.Contains("Title  \"Sleep\"", shell.Execute("show"));
			shell.Execute("tap AdventureMode");
			Engine.Run(1f);
			Assert.Contains("Title  \"Adventure\"", shell.Execute("show"));

			shell.Execute("tap ArenaMode");
			Engine.Run(1f);
			string arena = shell.Execute("show");
			// The locked mode shows a lock and a disabled enter button, and the side menu is not
			// shown for it.
			Assert.Contains("Lock  sprite:icon_lock", arena);
			Assert.Contains("EnterBtn  sprite:main_bt_enter  [disabled]", arena);
			Assert.False(Harness.Shown("SideMenu"));

			shell.Execute("tap MenuBtn");
			Engine.Run(1f);
			Assert.True(Harness.Shown("OptionMenu"));
			shell.Execute("tap MenuCloseBtn");
			Engine.Run(1f);
			Assert.False(Harness.Shown("OptionMenu"));
		}
	}

	[Fact]
	public void OptionsStayAfterARestartAndSwitchingToKoreanAndBackReloadsTheTexts()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Pia");
			foreach (string step in new[] { "tap MenuBtn", "tap OptionMenu", "tap SettingTab", "tap BgmBtn" })
			{
				shell.Execute(step);
				Engine.Run(1f);
			}
			// Restarting before reading the settings shows that the BGM choice and the account
			// number come back with a new start and are not left over from the open menu.
			shell = EnterLobby(h.Settings, null);
			Steps(shell, "tap MenuBtn", "tap OptionMenu");
			Assert.Equal(Account(h).AccountId.ToString(), Text("Panel_Game_Option_UI(Clone)/Frame/Info/Number"));
			Steps(shell, "tap SettingTab");
			Assert.Equal("OFF", GameObject.Find("BgmBtn/Label").GetComponent<UILabel>().text);

			// Each pass picks a language, which reloads the splash scene and then the lobby. The
			// first icon changes the adventure label away from "Adventure", and the second brings
			// it back.
			foreach (string language in new[] { "CountryIcon#1", "CountryIcon#2" })
			{
				foreach (string step in new[] { "tap LanguageBtn", "tap " + language, "tap LanguageOkBtn" })
				{
					shell.Execute(step);
					Engine.Run(1f);
				}
				Assert.True(Harness.RunUntil(() => Application.loadedLevelName == Scenes.Splash, 5f));
				Assert.True(Harness.RunUntil(Harness.LobbyReady, 60f));
				string label = GameObject.Find("AdventureMode/Label").GetComponent<UILabel>().text;
				Assert.Equal(language == "CountryIcon#1" ? "모험" : "Adventure", label);
				// Reopens the settings tab after the reload so the next pass can reach the
				// language button.
				foreach (string step in new[] { "tap MenuBtn", "tap OptionMenu", "tap SettingTab" })
				{
					shell.Execute(step);
					Engine.Run(1f);
				}
			}
		}
	}

	[Fact]
	public void SwordsComeBackWithTimeAndPauseAndResumeAskTheServerForTheTickets()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Quin");
			Assert.Contains("Value  \"3/5\"", shell.Execute("show"));
			// After the shell's wait of 600, one sword has come back, so the bar goes from 3/5 to
			// 4/5.
			shell.Execute("wait 600");
			Assert.Contains("Value  \"4/5\"", shell.Execute("show"));

			shell.Execute("pause");
			shell.Execute("resume");
			Engine.Run(2f);
			// The last two logged requests must be exactly the pair sent on pause and resume, in
			// that order, and the refreshed count still reads 4/5.
			Assert.Equal(new[] { "/lobby 20021", "/lobby 20022" }, h.Server.Log.GetRange(h.Server.Log.Count - 2, 2));
			Assert.Contains("Value  \"4/5\"", shell.Execute("show"));
		}
	}

	[Fact]
	public void LogoutAsksFirstThenGoesBackToTheStartScene()
	{
		using (Harness h = new Harness())
		{
			Shell shell = EnterLobby(h.Settings, "Rex");
			foreach (string step in new[] { "tap MenuBtn", "tap OptionMenu", "tap LogoutBtn" })
			{
				shell.Execute(step);
				Engine.Run(1f);
			}
			Assert.Contains("\"Log out now?\"", shell.Execute("show"));
			// Nothing reaches the server until the confirmation is accepted.
			Assert.DoesNotContain("/lobby 20016", h.Server.Log);

			shell.Execute("tap MessageOkBtn");
			Assert.True(Harness.RunUntil(() => Application.loadedLevelName == Scenes.Splash, 5f));
			Assert.Contains("/lobby 20016", h.Server.Log);
			// After logout, the next splash ends at the nickname input again rather than in the
			// lobby.
			Assert.True(Harness.RunUntil(() => Harness.Shown("NickNameInput"), 40f));
		}
	}
}
