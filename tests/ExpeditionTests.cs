using System;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The expedition from the host's start: a new account at rank 5 (the expedition opens at rank 5;
/// its best arena score 0 opens the first class, stages 1 and 2 and the medal box 3) sees its map,
/// the current stage's opponent, fights it with team 2 on auto play, opens a medal box once, buys
/// in the medal shop and refreshes its line-up.
/// </summary>
public class ExpeditionTests : IDisposable
{
	private const string Map = "Panel_Expedition_UI(Clone)/Map/View/Grid/";
	private const string Shop = "Panel_Expedition_Shop_UI(Clone)/Frame/";

	public void Dispose()
	{
		ClientDataManager.Instance = new ClientDataManager();
	}

	private static string Message()
	{
		return LobbySceneScriptManager.Instance.m_MessageBoxEvent.messageLb.text;
	}

	/// <summary>A new account at rank 5 with setup's changes, signed in again, on the expedition map.</summary>
	private static Shell OpenMap(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		Shell shell = Lobby(h, nickName, a =>
		{
			a.RankExp = 450;
			if (setup != null)
				setup(a);
		});
		Tap(shell, "ExpeditionMode");
		Tap(shell, "EnterBtn");
		Assert.True(Harness.RunUntil(() => Harness.Shown(Map + "StageItem1"), 10f));
		return shell;
	}

	[Fact]
	public void TheMapShowsClearedCurrentAndLockedStages()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Ada", a => a.ExpeditionLevel = 2);
			string screen = shell.Execute("show");
			Assert.Single(h.Server.Log.FindAll(l => l == "/expedition 70005"));

			// Stage 1 cleared, stage 2 current (the marker on it), box 3 closed, stage 4 on locked.
			Assert.Equal("Cleared", Text(Map + "StageItem1/Info/Clear/Label"));
			Assert.Contains("StageItem1  sprite:map_icon_bg  [disabled]", screen);
			Assert.False(Harness.Shown(Map + "StageItem2/Info/Lock"));
			Assert.Equal(GameObject.Find(Map + "StageItem2").transform.localPosition, GameObject.Find(Map + "Marker").transform.localPosition);
			Assert.Contains("Box  sprite:medalbox_closed", screen);
			Assert.True(Harness.Shown(Map + "StageItem4/Info/Lock"));
			Assert.Equal("Silver Class", Text(Map + "StageItem4/Info/Class"));

			// A locked stage names the arena score it needs.
			Tap(shell, "StageItem4");
			Assert.Equal("Silver Class needs a best arena score of 1200. Go to the arena?", Message());
			Assert.Empty(h.Server.Log.FindAll(l => l == "/expedition 70001"));
		}
	}

	[Fact]
	public void TheCurrentStageShowsItsOpponentAndGold()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Bo", null);
			Tap(shell, "StageItem1");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Stage_Info_Expedition_UI/Frame/Opponent/Name"), 10f));
			GameServer.Account opponent = h.Server.Accounts.Find(Account(h).ExpeditionOpponent);
			Assert.Equal(opponent.NickName, Text("Panel_Stage_Info_Expedition_UI/Frame/Opponent/Name"));
			Assert.Equal("Expedition-1", Text("Panel_Stage_Info_Expedition_UI/Frame/Title"));
			// 500 gold, and 10 % of it for each rank above 1.
			Assert.Equal("700", Text("Panel_Stage_Info_Expedition_UI/Frame/Gold"));
			Assert.Equal(3, ClientDataManager.Instance.EnemyList.Count);

			// The same opponent again without asking the server.
			Tap(shell, "StageCancelBtn");
			Tap(shell, "StageItem1");
			Assert.True(Harness.Shown("Panel_Stage_Info_Expedition_UI/Frame/Opponent/Name"));
			Assert.Single(h.Server.Log.FindAll(l => l == "/expedition 70001"));
		}
	}

	/// <summary>Team 2 (team 1's members) from the map through its team setup into the fight.</summary>
	private static void Fight(Harness h, Shell shell, string stage)
	{
		Tap(shell, stage);
		Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Stage_Info_Expedition_UI/Frame/BattleReadyBtn"), 10f));
		Tap(shell, "BattleReadyBtn");
		Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)/Start/Free/FreeStartBtn"), 10f));
		Tap(shell, "FreeStartBtn");
		Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Expedition_Play_UI/Time"), 60f));
		Assert.Equal(1, ClientDataManager.Instance.Cur_Select_Team);
	}

	[Fact]
	public void AWinOnAutoPlayMovesTheMarkerOnAndTheHpLeftStays()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Fay", a =>
			{
				for (int s = 0; s < 3; s++)
					a.Teams[1, s] = a.Teams[0, s];
			});
			int gold = Account(h).Gold;
			Fight(h, shell, "StageItem1");
			Engine.Run(3f);
			GameServer.Account opponent = h.Server.Accounts.Find(Account(h).ExpeditionOpponent);
			Assert.Equal("Lv." + h.Server.Accounts.RankLevel(opponent.RankExp) + " " + opponent.NickName, Text("Panel_Expedition_Play_UI/EnemyInfo"));
			// The opponent fights with its attack lowered by the stage's debuff.
			foreach (Character enemy in CharacterManager.Instance.Battle_Enemy)
				Assert.True(enemy.PhysicalAttack < ClientDataManager.Instance.EnemyList.Find(m => m.guid == enemy.UID).nPhysicalAttack);
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Expedition_Result_UI/Icons/RewardBtn"), 300f));
			Engine.Run(2f);

			// Won: the marker moves on, the stage's gold and a gear are paid and each member keeps the HP left.
			Assert.Equal("Victory", Text("Panel_Expedition_Result_UI/Title"));
			Assert.Equal(2, Account(h).ExpeditionLevel);
			Assert.Equal(gold + 700, Account(h).Gold);
			foreach (Character member in CharacterManager.Instance.Battle_Player)
				Assert.Equal(Mathf.RoundToInt(100f * member.HP / member.maxHP), Account(h).FindMonster(member.MonID).Hp);

			// The reward box opens once, on the gear paid.
			Tap(shell, "RewardBtn");
			Engine.Run(2f);
			Assert.False(Harness.Shown("Panel_Expedition_Result_UI/Right/RewardBox/Box"));
			Assert.False(Harness.Shown("Panel_Expedition_Result_UI/Icons/RewardBtn"));

			// Back on the map, stage 2 is current; its fight starts with the HP the team kept.
			Tap(shell, "NextBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Map + "StageItem2"), 60f));
			Assert.Equal("Cleared", Text(Map + "StageItem1/Info/Clear/Label"));
			Fight(h, shell, "StageItem2");
			Assert.Equal(3, CharacterManager.Instance.Battle_Player.Count);
			foreach (Character member in CharacterManager.Instance.Battle_Player)
				Assert.Equal(Mathf.CeilToInt(member.maxHP * Account(h).FindMonster(member.MonID).Hp / 100f), member.HP);
		}
	}

	[Fact]
	public void AMemberFallenAtNoHpLeavesTeam2()
	{
		using (Harness h = new Harness())
		{
			// Team 2 is one member with 1 % HP, against Brisa's level 20 pair.
			Shell shell = OpenMap(h, "Gus", a =>
			{
				a.Teams[1, 0] = a.Teams[0, 0];
				a.FindMonster(a.Teams[1, 0]).Hp = 1;
				GameServer.Account brisa = h.Server.Accounts.FindByNickName("Brisa");
				a.ExpeditionOpponent = brisa.AccountId;
				for (int s = 0; s < 2; s++)
				{
					GameServer.Monster monster = h.Server.Accounts.AddMonster(brisa, 110 + s);
					monster.Level = 20;
					brisa.Teams[0, s] = monster.Id;
				}
			});
			int member = Account(h).Teams[1, 0];
			Fight(h, shell, "StageItem1");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Expedition_Result_UI/Icons/NextBtn"), 300f));
			Engine.Run(2f);
			Assert.Equal("Defeat", Text("Panel_Expedition_Result_UI/Title"));
			Assert.Equal("Retry", Text("Panel_Expedition_Result_UI/Icons/NextBtn/Label"));
			Assert.Equal(1, Account(h).ExpeditionLevel);
			Assert.Equal(0, Account(h).FindMonster(member).Hp);
			Assert.Equal(0, Account(h).Teams[1, 0]);
		}
	}

	[Fact]
	public void AResetStartsTheExpeditionOverWithFullHp()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Hal", a =>
			{
				a.ExpeditionLevel = 3;
				a.Teams[1, 0] = a.Teams[0, 0];
				a.FindMonster(a.Teams[1, 0]).Hp = 40;
			});
			Tap(shell, "ResetBtn");
			Assert.Equal("Reset the expedition? You start again at stage 1 with full HP.", Message());
			Tap(shell, "MessageOkBtn");
			Engine.Run(2f);
			Assert.Equal(1, Account(h).ExpeditionLevel);
			Assert.Equal(0, Account(h).ExpeditionResets);
			Assert.Equal(100, Account(h).Monsters[0].Hp);
			Assert.False(Harness.Shown(Map + "StageItem1/Info/Clear"));
			Assert.Equal(GameObject.Find(Map + "StageItem1").transform.localPosition, GameObject.Find(Map + "Marker").transform.localPosition);

			// The day's one reset is spent.
			Tap(shell, "ResetBtn");
			Assert.Equal("No resets left today.", Message());
		}
	}

	[Fact]
	public void AMedalBoxOpensOnce()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Cy", a => a.ExpeditionLevel = 3);
			Tap(shell, "StageItem3");
			Engine.Run(2f);
			Assert.Equal(100, Account(h).GoodsCount(GameServer.Accounts.MedalType));
			Assert.Equal(4, Account(h).ExpeditionLevel);
			Assert.Equal(100, GoodsManager.Instance.GetGoodsValue(ItemType.Type_Expedition_Medal));
			Assert.Contains("Box  sprite:medalbox_opened", shell.Execute("show"));

			// Opened, the box takes no more taps.
			Assert.Contains("StageItem3  sprite:map_icon_bg  [disabled]", shell.Execute("show"));
			Tap(shell, "StageItem3");
			Assert.Single(h.Server.Log.FindAll(l => l == "/expedition 70002"));
			Assert.Equal(100, Account(h).GoodsCount(GameServer.Accounts.MedalType));
		}
	}

	[Fact]
	public void TheMedalShopSellsForMedalsAndMarksTheSlotSoldOut()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Dee", a => a.Goods[GameServer.Accounts.MedalType] = 100);
			int gold = Account(h).Gold;
			Tap(shell, "ShopBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Shop + "View/Grid/Row/Item1"), 10f));
			Assert.Equal("100", Text(Shop + "Medals/Value"));

			// Slot 1 of line-up 1: 1,000 gold for 10 medals.
			Tap(shell, "Item1#1");
			Assert.Equal("10", Text("Panel_Expedition_Shop_Popup_UI(Clone)/Frame/Price"));
			Tap(shell, "BuyBtn");
			Engine.Run(2f);
			Assert.Equal(90, Account(h).GoodsCount(GameServer.Accounts.MedalType));
			Assert.Equal(gold + 1000, Account(h).Gold);
			Assert.Equal("90", Text(Shop + "Medals/Value"));
			Assert.True(Harness.Shown(Shop + "View/Grid/Row/Item1/SoldOut"));
			Assert.Equal("Sold Out", Text(Shop + "View/Grid/Row/Item1/SoldOut/Label"));

			// A sold slot sells no more.
			shell.Execute("tap Item1#1");
			Engine.Run(2f);
			Assert.Single(h.Server.Log.FindAll(l => l == "/expedition 70007"));
		}
	}

	[Fact]
	public void ARefreshOfTheLineUpCostsTheJewelsItShows()
	{
		using (Harness h = new Harness())
		{
			Shell shell = OpenMap(h, "Eli", null);
			int cash = Account(h).Cash;
			Tap(shell, "ShopBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Shop + "View/Grid/Row/Item1"), 10f));
			Tap(shell, "RefreshBtn");
			Assert.Equal("Refresh the line-up for 30 jewels? (refreshed 0 times today)", Message());
			Tap(shell, "MessageOkBtn");
			Engine.Run(2f);
			Assert.Equal(cash - 30, Account(h).Cash);
			Assert.Equal(2, Account(h).MedalShopRow);
			Tap(shell, "RefreshBtn");
			Assert.Equal("Refresh the line-up for 60 jewels? (refreshed 1 times today)", Message());
		}
	}
}
