using System;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The tutorial from the host's start (data/table/tutorial.txt and event.txt): a new account starts
/// at step 1 (intro, dialogue), step 2 guides the team setup and the first stage, step 3 (outro)
/// unlocks sleep; the server keeps the step and the contents.
/// </summary>
public class TutorialTests : IDisposable
{
	private const string Dialogue = "Panel_Tutorial_Dialogue_UI/Dialogue";
	private const string Select = "Panel_Tutorial_Select_UI/Circle";

	public void Dispose()
	{
		ClientDataManager.Instance = new ClientDataManager();
	}

	/// <summary>Taps PATH once the condition holds; the tap must reach it.</summary>
	private static void TapWhen(Shell shell, Func<bool> ready, string path)
	{
		Assert.True(Harness.RunUntil(ready, 240f), path);
		Assert.Equal(string.Empty, shell.Execute("tap " + path));
		Engine.Run(1f);
	}

	private static bool Guiding(string target)
	{
		EventSequenceTableManager.EventSequence row = TutorialManager.Instance.GetCurrentEventSequence;
		return Harness.Shown(Select) && row != null && row.prefabPath.EndsWith("/" + target) && GameObject.Find(target) != null;
	}

	/// <summary>A new account's start, until the lobby has loaded under the tutorial.</summary>
	private static Shell NewAccount(Harness h, string nickName)
	{
		Shell shell = Start(h);
		Assert.True(Harness.RunUntil(() => Harness.Shown("NickNameInput"), 40f));
		shell.Execute("type NickNameInput " + nickName);
		Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
		return shell;
	}

	/// <summary>Step 1's dialogue, whose Next ends the step; step 2 then guides the lobby's start button.</summary>
	private static void ToStepTwo(Harness h, Shell shell)
	{
		Assert.True(Harness.RunUntil(() => Harness.Shown(Dialogue + "/NextBtn"), 20f));
		string dialogue = shell.Execute("show");
		Assert.Contains("Text  \"Welcome, hero. Let us get you ready for your first battle.\"", dialogue);
		Assert.Contains("Roselle_Q  sprite:npc_roselle", dialogue);
		Assert.StartsWith("covered by", shell.Execute("tap MenuBtn"));
		TapWhen(shell, () => true, "NextBtn");
		Assert.True(Harness.RunUntil(() => Guiding("EnterBtn"), 10f));
		Assert.Equal(2, Account(h).TutorialStep);
	}

	[Fact]
	public void ANewAccountGoesFromTheIntroThroughEachGuidedStepToTheLobby()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Start(h);
			Assert.True(Harness.RunUntil(() => Harness.Shown("NickNameInput"), 40f));
			shell.Execute("type NickNameInput Ada");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Tutorial_Intro_UI/Title"), 40f));
			Assert.Contains("Chapter  \"Chapter 1\"\n      Title  \"A long time ago...\"", shell.Execute("show"));
			Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
			ToStepTwo(h, shell);

			// Step 2: the map, the stage, its team setup (Mira out, Ivo in) and the start; only the guided object takes a tap.
			Assert.StartsWith("covered by", shell.Execute("tap ArenaMode"));
			TapWhen(shell, () => true, "EnterBtn");
			TapWhen(shell, () => Guiding("Stage"), "Items/Stage#1");
			TapWhen(shell, () => Guiding("StageStartBtn"), "StageStartBtn");
			TapWhen(shell, () => Guiding("TeamSlot3"), "TeamSlot3");
			Assert.StartsWith("covered by", shell.Execute("tap GameStartBtn"));
			TapWhen(shell, () => Guiding("Slot4"), "Slot4");
			TapWhen(shell, () => Guiding("GameStartBtn"), "GameStartBtn");
			GameServer.Account account = Account(h);
			Assert.Equal(106, account.FindMonster(account.Teams[0, 2]).Code);

			// The dungeon: the dialogue holds the fight; auto play clears the stage, then the result's buttons are guided.
			TapWhen(shell, () => Harness.Shown("DungeonRoot/UIPopupAc/" + Dialogue + "/NextBtn"), "NextBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Tutorial_Title_UI/Title"), 240f));
			Assert.Contains("Text  \"Victory!\"", shell.Execute("show"));
			Assert.True(Harness.RunUntil(() => Guiding("RewardBtn"), 20f));
			Assert.StartsWith("covered by", shell.Execute("tap RewardBox/Box"));
			TapWhen(shell, () => true, "RewardBtn");
			TapWhen(shell, () => Harness.Shown("Panel_Reward_Token_Info_UI/Frame/RewardConfirmBtn"), "RewardConfirmBtn");
			TapWhen(shell, () => Guiding("HomeBtn"), "HomeBtn");

			// The lobby: step 2 is kept, the outro (step 3) unlocks sleep, and the tutorial is over.
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Tutorial_Outro_UI/Title"), 60f));
			Assert.Contains("Chapter  \"Chapter 3 complete\"", shell.Execute("show"));
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Tutorial_OpenContents_UI/Frame"), 20f));
			Assert.Contains("Contents  \"Sleep\"", shell.Execute("show"));
			Assert.True(Harness.RunUntil(() => !TutorialManager.Instance.CheckTutorialProgress, 10f));
			Assert.Equal(4, account.TutorialStep);
			Assert.Equal(new[] { 1 }, account.Contents.ToArray());
			Assert.Single(h.Server.Log.FindAll(l => l == "/tutorial 90001"));
			Assert.Equal(2, h.Server.Log.FindAll(l => l == "/tutorial 90002").Count);
			TapWhen(shell, () => true, "Panel_Tutorial_OpenContents_UI/Frame/OkBtn");
			TapWhen(shell, () => true, "MenuBtn");
			Assert.True(Harness.Shown("Panel_Game_Menu_UI(Clone)"));
		}
	}

	[Fact]
	public void TheStepSurvivesARestartInTheMiddle()
	{
		using (Harness h = new Harness())
		{
			Shell shell = NewAccount(h, "Bea");
			ToStepTwo(h, shell);
			TapWhen(shell, () => true, "EnterBtn");
			Assert.True(Harness.RunUntil(() => Guiding("Stage"), 10f));

			// The next start comes back at step 2's first row, not at the intro.
			shell = Start(h);
			Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
			Assert.True(Harness.RunUntil(() => Guiding("EnterBtn"), 10f));
			Assert.False(Harness.Shown("Panel_Tutorial_Intro_UI"));
			Assert.Equal(2, TutorialManager.Instance.GetCurrentTutorialStep);
			Assert.StartsWith("covered by", shell.Execute("tap MenuBtn"));
		}
	}

	[Fact]
	public void SkippingWhereTheTableAllowsEndsTheTutorial()
	{
		using (Harness h = new Harness())
		{
			Shell shell = NewAccount(h, "Cai");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Dialogue + "/NextBtn"), 20f));
			TapWhen(shell, () => true, "SkipBtn");
			string confirm = shell.Execute("show");
			Assert.Contains("Title  \"Skip the tutorial?\"", confirm);
			Assert.Contains("Text  \"You can skip all of Chapter 1: The Beginning.\"", confirm);

			// Called off, the dialogue comes back; confirmed, the step past the last is kept.
			TapWhen(shell, () => true, "CancelBtn");
			Assert.True(Harness.Shown(Dialogue + "/Text"));
			TapWhen(shell, () => Harness.Shown(Dialogue + "/SkipBtn"), "SkipBtn");
			TapWhen(shell, () => true, "OkBtn");
			Assert.True(Harness.RunUntil(() => !TutorialManager.Instance.CheckTutorialProgress, 10f));
			Assert.Equal(4, Account(h).TutorialStep);
			Assert.Contains("/tutorial 90002", h.Server.Log);
			TapWhen(shell, () => true, "MenuBtn");
			Assert.True(Harness.Shown("Panel_Game_Menu_UI(Clone)"));
		}
	}

	[Fact]
	public void AnAccountPastTheTutorialNeverSeesIt()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Start(h);
			Harness.SignIn(shell, "Dov");
			shell = Start(h);
			Assert.True(Harness.RunUntil(Harness.LobbyReady, 40f));
			Engine.Run(5f);
			Assert.False(TutorialManager.Instance.CheckTutorialProgress);
			Assert.DoesNotContain("Panel_Tutorial", shell.Execute("show"));
			TapWhen(shell, () => true, "EnterBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_DungeonSelect_UI(Clone)/Stages/Items"), 5f));
			Assert.DoesNotContain("Panel_Tutorial", shell.Execute("show"));
		}
	}
}
