using System;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The infinity tower from the host's start: a new account at rank 10 (the tower opens at rank
/// 10, floor 1 at level 10, floor 2 at 12) opens the tower at its floor, is refused a locked
/// floor and clears floor 2 on auto play with team 4 and a battle item.
/// </summary>
public class InfinityTests : IDisposable
{
	private const string Tower = "Panel_Infinity_UI(Clone)";
	private const string Floor = Tower + "/FloorInfo";

	public void Dispose()
	{
		ClientDataManager.Instance = new ClientDataManager();
	}

	/// <summary>A new account at rank 10, with setup's changes, signed in again.</summary>
	private static Shell TowerLobby(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		return Lobby(h, nickName, a =>
		{
			a.RankExp = 950;
			if (setup != null)
				setup(a);
		});
	}

	private static void OpenTower(Shell shell)
	{
		Tap(shell, "InfinityMode");
		Tap(shell, "EnterBtn");
		Assert.True(Harness.RunUntil(() => Harness.Shown(Floor + "/Title"), 10f));
	}

	[Fact]
	public void TheTowerOpensAtTheAccountsFloorWithItsBossRewardAndFriends()
	{
		using (Harness h = new Harness())
		{
			Shell shell = TowerLobby(h, "Ivo", a =>
			{
				a.InfinityFloor = 2;
				GameServer.Account ashwin = h.Server.Accounts.FindByNickName("Ashwin");
				ashwin.InfinityFloor = 2;
				a.Friends[ashwin.AccountId] = DateTime.MinValue;
			});
			OpenTower(shell);
			string screen = shell.Execute("show");
			Assert.Single(h.Server.Log.FindAll(l => l == "/infinite 51003"));

			// Floor 1 cleared, floor 2 current (selected, scrolled to: 0.75 of five floors), floor 3 on locked.
			Assert.Contains("Title  \"Floor 1\"\n                Cleared  \"Cleared\"", screen);
			Assert.Equal(3, screen.Split(new string[] { "Lock  sprite:infinity_lock" }, StringSplitOptions.None).Length - 1);
			Assert.Equal(0.75f, GameObject.Find(Tower + "/Tower/ScrollBar").GetComponent<UIScrollBar>().value, 3);

			// The current floor's boss, reward and the friend on it; its open level (12) is above rank 10.
			Assert.Equal("Floor 2", Text(Floor + "/Title"));
			Assert.Equal("Stone Golem", Text(Floor + "/Boss/Name"));
			Assert.Equal("Jewels x10", Text(Floor + "/Reward/Goods/Value"));
			Assert.Equal("Ashwin", Text(Floor + "/Friend/View/List/Grid/FriendItem/Name"));
			Assert.True(Harness.Shown(Floor + "/EnterBtn"));
			Assert.Equal("Opens at Lv 12", Text(Floor + "/EnterBtn/Label"));
			Assert.Contains("EnterBtn  sprite:btn_enter  [disabled]", screen);
		}
	}

	[Fact]
	public void ALockedFloorRefusesToEnter()
	{
		using (Harness h = new Harness())
		{
			Shell shell = TowerLobby(h, "Lux", null);
			OpenTower(shell);
			Tap(shell, "Tower/List/Grid/Floor#3");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Floor + "/Title") && Text(Floor + "/Title") == "Floor 3", 10f));
			string screen = shell.Execute("show");
			Assert.Contains("Lv.9", screen);
			Assert.False(Harness.Shown(Floor + "/EnterBtn"));
			Assert.Equal("no active object: FloorInfo/EnterBtn\n", shell.Execute("tap FloorInfo/EnterBtn"));
			Engine.Run(2f);
			Assert.Empty(h.Server.Log.FindAll(l => l == "/infinite 51001"));
			Assert.Equal(1, Account(h).InfinityFloor);
		}
	}

	[Fact]
	public void ClearingTheCurrentFloorOnAutoPlayMovesTheTowerToTheNextFloorAndPaysItsReward()
	{
		using (Harness h = new Harness())
		{
			// Floor 2 (open at level 12) pays 10 jewels.
			Shell shell = TowerLobby(h, "Rey", a =>
			{
				a.RankExp = 1150;
				a.InfinityFloor = 2;
				a.Gold = 1500;
				a.Monsters.ForEach(m => m.Level = 15);
				for (int s = 0; s < 3; s++)
					a.Teams[GameServer.Accounts.InfinityTeam, s] = a.Teams[0, s];
			});
			int jewels = Account(h).Cash;
			OpenTower(shell);
			Assert.Equal("Floor 2", Text(Floor + "/Title"));
			Tap(shell, "FloorInfo/EnterBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)"), 10f));
			Tap(shell, "Items/Damage");
			Tap(shell, "FreeStartBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_Infinity_Result_UI/Icons/BackBtn"), 240f));
			Engine.Run(3f);
			Assert.Equal(3, Account(h).InfinityFloor);
			// The attack item took 1,000 gold; the clear paid the jewels.
			Assert.Equal(500, Account(h).Gold);
			Assert.Equal(jewels + 10, Account(h).Cash);
			Tap(shell, "BackBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown(Floor + "/Title"), 40f));
			Assert.Equal("Floor 3", Text(Floor + "/Title"));

			// The floor stays after a restart.
			shell = Restart(h);
			OpenTower(shell);
			Assert.Equal("Floor 3", Text(Floor + "/Title"));
			Assert.Equal(3, ClientDataManager.Instance.InfinityFloor);
		}
	}

	[Fact]
	public void TheLobbySideMenuEntersTheOpenFloorsTeamSetup()
	{
		using (Harness h = new Harness())
		{
			Shell shell = TowerLobby(h, "Sia", null);
			Tap(shell, "InfinityMode");
			Tap(shell, "SideEnterBtn");
			Assert.True(Harness.RunUntil(() => Harness.Shown("Panel_GameReady_UI(Clone)/Start/Free/FreeStartBtn"), 10f));
			Assert.Single(h.Server.Log.FindAll(l => l == "/infinite 51003"));
			Assert.Equal(201, ClientDataManager.Instance.SelectedStage);
		}
	}
}
