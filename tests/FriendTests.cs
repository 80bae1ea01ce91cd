/*
 * Drives the friend screens through the host shell while a second account acts on the same server,
 * then checks both the shown text and the server's state. Do runs shell commands and waits on
 * Idle, so each step ends only after the lobby's request is answered. A second player comes from
 * SecondPhone, a separate home folder the client signs into as its own account, or from
 * NewAccount, which creates one server-side. Account wraps such a server account so a test can
 * send friend requests as it.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class FriendTests
{
	/// <summary>No lobby request queued or awaiting its reply.</summary>
	private static bool Idle()
	{
		// Both must hold: no request queued to post and none awaiting its reply.
		WWW_Lobby_Server server = LobbySceneScriptManager.Instance.m_WWW_Lobby_Server;
		return !server.GetWWWSendPost && server.GetWWWType == WWW_Lobby_Server.WWW_Lobby_Type.Type_None;
	}

	/// <summary>Runs each command, then frames until the requests it sent are answered and the tweens are done; returns what `show` prints then.</summary>
	private static string Do(Shell shell, params string[] commands)
	{
		// Each command must return an empty string. The first half second lets a request the
		// command starts get queued before Idle is checked, and the wait allows up to 20 seconds
		// of game time. The last half second lets the screen settle before the next command or the
		// final show.
		foreach (string command in commands)
		{
			Assert.Equal(string.Empty, shell.Execute(command));
			Engine.Run(0.5f);
			Assert.True(Harness.RunUntil(Idle, 20f));
			Engine.Run(0.5f);
		}
		return shell.Execute("show");
	}

	private static string OpenFriends(Shell shell)
	{
		return Do(shell, "tap MenuBtn", "tap FriendMenu");
	}

	/// <summary>The settings of a second phone: the same server, its own home folder, so its own account.</summary>
	private static Settings SecondPhone(Harness h)
	{
		// Server and data come from the first harness, so both clients use one server; only the
		// home folder differs.
		Settings settings = new Settings();
		settings.Server = h.Settings.Server;
		settings.Data = h.Settings.Data;
		settings.Home = h.Settings.Home + "-second";
		return settings;
	}

	/// <summary>A second account signed in and named through the server's own request methods, as its client would.</summary>
	private static Account NewAccount(Harness h, string nickName)
	{
		// The token built from the nickname creates the account. The reply's account_id finds the
		// server object, and NickName names it as a client request would, all under one lock on
		// the accounts object.
		lock (h.Server.Accounts)
		{
			JsonObject login = h.Server.Accounts.Login(new JsonObject { ["Token"] = "token-" + nickName });
			GameServer.Account account = h.Server.Accounts.Find((int)login["account_id"]);
			h.Server.Accounts.NickName(account, new JsonObject { ["NickName"] = nickName });
			return new Account(h, account);
		}
	}

	/// <summary>An account acting through the server's request methods.</summary>
	private class Account
	{
		private readonly Harness h_;
		public readonly GameServer.Account Own;

		public Account(Harness h, GameServer.Account own)
		{
			h_ = h;
			Own = own;
		}

		public static Account Named(Harness h, string nickName)
		{
			lock (h.Server.Accounts)
				return new Account(h, h.Server.Accounts.FindByNickName(nickName));
		}

		/// <summary>The request's reply; pno 200xx with FriendID set to the other account.</summary>
		public JsonNode Request(string pno, Account other)
		{
			// With no other account the request goes out empty; otherwise FriendID carries the
			// other's account id as a string.
			JsonObject request = new JsonObject();
			if (other != null)
				request["FriendID"] = other.Own.AccountId.ToString();
			lock (h_.Server.Accounts)
				return h_.Server.Accounts.Handle(pno, Own, request);
		}
	}

	private static void BeFriends(Account a, Account b)
	{
		// a sends 20011 to b and b answers with 20012 to a; neither reply may carry an error key.
		Assert.False(Refused(a.Request("20011", b)));
		Assert.False(Refused(b.Request("20012", a)));
	}

	private static bool Refused(JsonNode reply)
	{
		// Only an object reply with an error key counts as refused; an array reply never does.
		return reply is JsonObject && ((JsonObject)reply).ContainsKey("error");
	}

	[Fact]
	public void OneFindsTheOtherByNicknameAndAsksTheOtherAcceptsAndBothListEachOther()
	{
		using (Harness h = new Harness())
		{
			Settings second = SecondPhone(h);
			try
			{
				// Bea's account is made first, so it exists on the server when Ann searches.
				Harness.EnterLobby(second, "Bea");

				Shell ann = Harness.EnterLobby(h.Settings, "Ann");
				OpenFriends(ann);
				Do(ann, "tap RecommendTab");
				string found = Do(ann, "type FriendSearchInput Bea");
				Assert.Single(GameObject.Find("Frame/List/Grid").GetComponentsInChildren<MyFriendListItem>());
				Assert.Contains("Name  \"Bea\"", found);
				Assert.Contains("\"Send a friend request to Bea?\"", Do(ann, "tap RecommendItem/ActionBtn"));
				Assert.DoesNotContain("Name  \"Bea\"", Do(ann, "tap MessageOkBtn"));
				Assert.Contains("/lobby 20011", h.Server.Log);

				// A null nickname reuses the account kept in the second home folder, so this is
				// Bea again, now with Ann's request pending.
				Shell bea = Harness.EnterLobby(second, null);
				OpenFriends(bea);
				Assert.True(Harness.Shown("AcceptTab/New"));
				string asked = Do(bea, "tap AcceptTab");
				Assert.Contains("Name  \"Ann\"", asked);
				Assert.Contains("\"Accept Ann's friend request?\"", Do(bea, "tap AcceptItem/ActionBtn"));
				Assert.DoesNotContain("Name  \"Ann\"", Do(bea, "tap MessageOkBtn"));
				string beaFriends = Do(bea, "tap MyFriendTab");
				Assert.Contains("FriendItem", beaFriends);
				Assert.Contains("Name  \"Ann\"", beaFriends);
				Assert.Contains("Count  \"1/30\"", beaFriends);

				ann = Harness.EnterLobby(h.Settings, null);
				string annFriends = OpenFriends(ann);
				Assert.Contains("FriendItem", annFriends);
				Assert.Contains("Name  \"Bea\"", annFriends);
				Assert.Contains("LastConnect", annFriends);
			}
			finally
			{
				// The harness's Dispose deletes only its own home folder, so the second one is
				// removed here.
				Engine.Reset();
				if (Directory.Exists(second.Home))
					Directory.Delete(second.Home, true);
			}
		}
	}

	[Fact]
	public void ARequestCanBeRefused()
	{
		using (Harness h = new Harness())
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			Account bea = NewAccount(h, "Bea");
			// Bea asks Ann on the server before Ann opens the friend screen, so the request is in
			// the list Ann loads.
			Assert.False(Refused(bea.Request("20011", Account.Named(h, "Ann"))));

			OpenFriends(ann);
			Assert.Contains("Name  \"Bea\"", Do(ann, "tap AcceptTab"));
			Assert.Contains("\"Refuse Bea's friend request?\"", Do(ann, "tap AcceptItem/RejectBtn"));
			Assert.DoesNotContain("Name  \"Bea\"", Do(ann, "tap MessageOkBtn"));

			Account annOnServer = Account.Named(h, "Ann");
			Assert.Empty(annOnServer.Own.FriendRequests);
			Assert.Empty(annOnServer.Own.Friends);
		}
	}

	[Fact]
	public void APointGoesOnceADayAndTheSecondSendTheSameDayIsRefused()
	{
		using (Harness h = new Harness())
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			Account bea = NewAccount(h, "Bea");
			Account annOnServer = Account.Named(h, "Ann");
			BeFriends(annOnServer, bea);
			int points = bea.Own.Point;

			string list = OpenFriends(ann);
			Assert.Contains("Name  \"Bea\"", list);
			Assert.True(Harness.Shown("FriendItem/ActionBtn"));
			string sent = Do(ann, "tap FriendItem/ActionBtn");
			Assert.Contains("\"You sent Bea a friend point.\"", sent);
			Assert.False(Harness.Shown("FriendItem/ActionBtn"));
			// Right after the send, the button hides and the time label counts down from 23 hours.
			Assert.StartsWith("23h", GameObject.Find("FriendItem/Time").GetComponent<UILabel>().text);
			Assert.Equal(points + GameServer.Accounts.FriendPointGift, bea.Own.Point);

			// A new start still shows the wait.
			ann = Harness.EnterLobby(h.Settings, null);
			OpenFriends(ann);
			Assert.True(Harness.Shown("FriendItem"));
			Assert.False(Harness.Shown("FriendItem/ActionBtn"));
			Assert.NotEqual(string.Empty, GameObject.Find("FriendItem/Time").GetComponent<UILabel>().text);
			// Bea's points are unchanged after the restart, so no second gift went out.
			Assert.Equal(points + GameServer.Accounts.FriendPointGift, bea.Own.Point);
		}
	}

	[Fact]
	public void ADeleteRemovesTheFriendshipOnBothSides()
	{
		using (Harness h = new Harness())
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			Account bea = NewAccount(h, "Bea");
			Account annOnServer = Account.Named(h, "Ann");
			BeFriends(annOnServer, bea);

			Assert.Contains("Name  \"Bea\"", OpenFriends(ann));
			Assert.Contains("\"Remove Bea from your friends?\"", Do(ann, "tap FriendItem/RejectBtn"));
			string after = Do(ann, "tap MessageOkBtn");
			Assert.DoesNotContain("FriendItem", after);
			Assert.Contains("Count  \"0/30\"", after);

			// The 20006 reply is cast to a JSON array and must be empty for Ann and for Bea, so
			// the delete reached both sides.
			Assert.Empty((JsonArray)annOnServer.Request("20006", null));
			Assert.Empty((JsonArray)bea.Request("20006", null));
		}
	}

	[Fact]
	public void TheSearchRefusesOnesOwnNameAndFindsNoOneForAnEmptyName()
	{
		using (Harness h = new Harness())
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			OpenFriends(ann);
			Do(ann, "tap RecommendTab");
			Assert.Contains("\"You cannot add yourself.\"", Do(ann, "type FriendSearchInput Ann"));
			// The client stops a search for one's own name before sending it, so no 20008 entry
			// reaches the log.
			Assert.DoesNotContain("/lobby 20008", h.Server.Log);
			Do(ann, "tap MessageConfirmBtn");

			// With no text after the input name, the search runs on an empty name and lists no
			// recommended player.
			string none = Do(ann, "type FriendSearchInput");
			Assert.Contains("\"No player has that nickname.\"", none);
			Assert.DoesNotContain("RecommendItem", none);
		}
	}

	[Fact]
	public void ARecommendedPlayerIsAskedWhateverNameTheSearchBoxStillHolds()
	{
		using (Harness h = new Harness())
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			BeFriends(Account.Named(h, "Ann"), NewAccount(h, "Bea"));
			OpenFriends(ann);
			Do(ann, "tap RecommendTab");
			Assert.Contains("\"That player is already your friend.\"", Do(ann, "type FriendSearchInput Bea"));
			Do(ann, "tap MessageConfirmBtn");

			// #1 picks the first of several active objects on that path, as TapObject numbers
			// them. The send prompt still appears even though the box holds the name of a friend.
			Assert.Contains("\"Send a friend request to ", Do(ann, "tap RecommendItem/ActionBtn#1"));
		}
	}
}
