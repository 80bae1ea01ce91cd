using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The dungeon scene from the host's start: a new account (Bruno, Lena and Mira in team 1, 3
/// swords, 5,000 gold) enters a stage of the adventure map through its team setup, and the stage
/// plays: stage 1 is won by auto play, stage 10 (level 10 enemies) beats the level 1 team.
/// </summary>
public class DungeonTests : IDisposable
{
	private const string Map = "Panel_DungeonSelect_UI(Clone)";
	private const string Detail = "Panel_DungeonSelect_UI(Clone)/Dungeon_Info_Group(Clone)";
	private const string Ready = "Panel_GameReady_UI(Clone)";
	private const string Play = "Panel_Dungeon_Play_UI";
	private const string Result = "Panel_Adventure_Result_UI";

	/// <summary>The next test class starts, as a new run of the program would, without this one's screens in the data manager.</summary>
	public void Dispose()
	{
		ClientDataManager.Instance = new ClientDataManager();
	}

	private static void OpenMap(Shell shell)
	{
		Tap(shell, "AdventureMode");
		Tap(shell, "EnterBtn");
		Assert.True(Harness.RunUntil(() => Shown(Map + "/Reward/Stars") && Text(Map + "/Reward/Stars") != string.Empty, 5f));
	}

	/// <summary>The map's icon of the group's Nth stage (from 1).</summary>
	private static UIDungeonSelectIcon Stage(int n)
	{
		foreach (UIDungeonSelectIcon icon in GameObject.Find(Map + "/Stages/Items").GetComponentsInChildren<UIDungeonSelectIcon>())
		{
			if (icon.levelItemIndex == n - 1)
				return icon;
		}
		return null;
	}

	private static bool Fighting()
	{
		return GameManager.Instance != null && GameManager.Instance.GetState(GameManager.State.Fight) && Shown(Play + "/PauseBtn") &&
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.StartPlayTime;
	}

	/// <summary>From the lobby through the map, the stage's detail and its team setup into the stage, until the fight begins.</summary>
	private static void EnterStage(Shell shell, int stage)
	{
		OpenMap(shell);
		TapObject(shell, Stage(stage).gameObject);
		Assert.True(Harness.RunUntil(() => Shown(Detail), 5f));
		Tap(shell, "StageStartBtn");
		Assert.True(Harness.RunUntil(() => Shown(Ready + "/Enemy/Adventure_Group"), 5f));
		Tap(shell, "GameStartBtn");
		Assert.True(Harness.RunUntil(Fighting, 40f));
	}

	[Fact]
	public void StageOneOnAutoPlayClearsItsResultPaysExpAndGoldAndTheMapShowsItsStars()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Lobby(h, "Sol", null);
			int gear = Account(h).Gear.Count;
			EnterStage(shell, 1);
			string hud = shell.Execute("show");
			Assert.Contains("AutoEffect(Clone)  sprite:effect_auto", hud);
			Assert.Contains("StageSection  \"Stage 1-1  1/2\"", hud);

			Assert.True(Harness.RunUntil(() => Shown(Result + "/Icons/RewardBtn"), 240f));
			Assert.Equal(2, StageManager.Instance.StageCurStep);
			Engine.Run(3f);
			string result = shell.Execute("show");
			Assert.Contains("Title  \"Stage Clear\"", result);
			Assert.Contains("AreaTitle  \"Stage 1-1 Clear\"", result);
			Assert.Equal("20", Text(Result + "/Right/Exp/Value"));
			Assert.Equal("100", Text(Result + "/Right/Gold/Value"));
			Assert.Equal(3, result.Split(new string[] { "StarEffect  sprite:icon_star" }, StringSplitOptions.None).Length - 1);
			Assert.Single(h.Server.Log.FindAll(l => l == "/dungeon 40002"));

			// The account keeps what the result shows: the gold, the rank exp and each member's exp.
			GameServer.Account account = Account(h);
			Assert.Equal(5100, account.Gold);
			Assert.Equal(20, account.RankExp);
			foreach (GameServer.Monster member in new[] { account.FindMonster(account.Teams[0, 0]), account.FindMonster(account.Teams[0, 1]), account.FindMonster(account.Teams[0, 2]) })
				Assert.Equal(20, member.Exp);
			Assert.True(account.StageClears.ContainsKey(10001));
			Assert.Equal(5100, GoodsManager.Instance.GetGoodsValue(ItemType.Type_Gold));

			// The drawn reward opens and goes to the account; then home and the map.
			Tap(shell, "RewardBtn");
			Engine.Run(2f);
			Assert.True(Shown("Panel_Reward_Token_Info_UI/Frame/RewardConfirmBtn"));
			Assert.True(Shown("Panel_Reward_Token_Info_UI/Frame/GearIcon"));
			Assert.Equal(gear + 1, account.Gear.Count);
			Tap(shell, "RewardConfirmBtn");
			Tap(shell, "HomeBtn");
			Assert.True(Harness.RunUntil(LobbyReady, 40f));
			Assert.Contains("Value  \"5,100\"", shell.Execute("show"));
			OpenMap(shell);
			Assert.Equal("map_icon_star3", Stage(1).starSp.spriteName);
		}
	}

	[Fact]
	public void AStageWhoseEnemiesOutclassTheTeamFailsAndPaysNothing()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Lobby(h, "Tor", a =>
			{
				for (int stage = 10001; stage <= 10009; stage++)
					h.Server.Accounts.ClearStage(a, stage, 50);
			});
			EnterStage(shell, 10);
			Assert.Contains("StageSection  \"Stage 1-10  1/2\"", shell.Execute("show"));

			Assert.True(Harness.RunUntil(() => Shown(Result + "/Icons/NextBtn"), 240f));
			Engine.Run(3f);
			string result = shell.Execute("show");
			Assert.Contains("Title  \"Stage Failed\"", result);
			Assert.Contains("Label  \"No reward\"", result);
			Assert.Contains("NextBtn  sprite:btn_result  [tap]\n          Label  \"Retry\"", result);
			Assert.Equal("0", Text(Result + "/Right/Exp/Value"));
			Assert.Equal("0", Text(Result + "/Right/Gold/Value"));
			Assert.False(CharacterManager.Instance.Battle_Player.Exists(c => c.CheckCharacterAlive));

			GameServer.Account account = Account(h);
			Assert.Equal(5000, account.Gold);
			Assert.Equal(0, account.RankExp);
			Assert.False(account.StageClears.ContainsKey(10010));
		}
	}

	[Fact]
	public void PauseStopsTheFightAndGivingUpReturnsToTheLobbyWithTheSwordsSpent()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Lobby(h, "Uma", null);
			Assert.Contains("Value  \"3/5\"", shell.Execute("show"));
			EnterStage(shell, 1);

			Tap(shell, "PauseBtn");
			Assert.Equal(0f, Time.timeScale);
			float playTime = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime;
			Vector3 position = CharacterManager.Instance.ActivePlayer.transform.position;
			Engine.Run(3f);
			Assert.Equal(playTime, DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime);
			Assert.Equal(position, CharacterManager.Instance.ActivePlayer.transform.position);
			string pause = shell.Execute("show");
			Assert.Contains("ContinueBtn  sprite:btn_blue  [tap]\n        Label  \"Resume\"", pause);
			Assert.Contains("OutBtn  sprite:btn_red  [tap]\n        Label  \"Exit\"", pause);

			Tap(shell, "OutBtn");
			Assert.True(Harness.RunUntil(LobbyReady, 40f));
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains("Value  \"1/5\"", shell.Execute("show"));
			Assert.Equal(1, Account(h).Swords);
			Assert.Empty(h.Server.Log.FindAll(l => l == "/dungeon 40002"));
		}
	}

	[Fact]
	public void ASkillTappedByHandIsUsedAndThenCoolsDown()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Lobby(h, "Vic", null);
			EnterStage(shell, 1);
			// Auto play off: the hero waits at the entrance and casts nothing by itself.
			Tap(shell, "AutoBtn");
			Assert.False(ClientDataManager.Instance.Auto_Play);
			Assert.DoesNotContain("AutoEffect(Clone)", shell.Execute("show"));
			Assert.Equal(string.Empty, Text(Play + "/SkillInfo/Skill01/CoolTimeLabel"));

			Assert.Equal(string.Empty, shell.Execute("tap Skill01"));
			Engine.Run(0.5f);
			Assert.True(CharacterManager.Instance.ActivePlayer.GetState(Character.State.Attack));
			Assert.Contains("UISkillText(Clone)\n            Name  \"Power Strike\"", shell.Execute("show"));
			Assert.Equal("7", Text(Play + "/SkillInfo/Skill01/CoolTimeLabel"));

			// Tapped again while it cools down, it is refused with its message.
			Assert.Equal(string.Empty, shell.Execute("tap Skill01"));
			Engine.Run(1f);
			Assert.Contains("Text_Lb  \"The skill cannot be used now.\"", shell.Execute("show"));
			Assert.Equal("6", Text(Play + "/SkillInfo/Skill01/CoolTimeLabel"));

			Engine.Run(7f);
			Assert.Equal(string.Empty, Text(Play + "/SkillInfo/Skill01/CoolTimeLabel"));
			Assert.True(CharacterManager.Instance.ActivePlayer.GetState(Character.State.Stay));

			Assert.Equal(string.Empty, shell.Execute("tap Skill01"));
			Engine.Run(0.5f);
			Assert.True(CharacterManager.Instance.ActivePlayer.GetState(Character.State.Attack));
			Assert.Equal("7", Text(Play + "/SkillInfo/Skill01/CoolTimeLabel"));
		}
	}
}
