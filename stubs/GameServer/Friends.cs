// The server stand-in's friends: friendships and friend requests between its accounts, the daily
// friend point, and a few accounts of the server's own to befriend (made at its start, they take any
// request at once).
// Requests: friend list (20006), recommendations and pending requests (20007), search by nickname
// (20008), friend point (20009), delete (20010), request (20011), accept (20012), refuse (20013).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Friends by account id, each with when this account last sent them a point (MinValue: never).</summary>
		public readonly Dictionary<int, DateTime> Friends = new Dictionary<int, DateTime>();
		/// <summary>Ids of the accounts that asked to be this account's friend, oldest first.</summary>
		public readonly List<int> FriendRequests = new List<int>();
		public DateTime LastLoginTime;
	}

	public partial class Accounts
	{
		/// <summary>The client's friend cap (ClientDataManager.GameFriend_Max).</summary>
		public const int FriendMax = 30;
		/// <summary>A friend point can go to the same friend once in this time (ClientDataManager.AddSendFriendPointTime).</summary>
		public const int FriendPointSeconds = 24 * 60 * 60;
		/// <summary>What one friend point adds to the friend's points, and their cap (ClientDataManager.OwnMaxFriendPoint).</summary>
		public const int FriendPointGift = 10;
		public const int FriendPointMax = 9999;
		public const int RecommendCount = 10;

		/// <summary>The server's own accounts: nickname, profile character, rank exp, hours since their last login.</summary>
		private static readonly object[][] FriendBots =
		{
			new object[] { "Ashwin", 104, 300L, 2 },
			new object[] { "Brisa", 108, 900L, 30 },
			new object[] { "Corvin", 112, 0L, 200 },
		};
		private const int FriendBotFirstId = 900001;

		/// <summary>20006: the friends as ClientDataManager.SetFriendHash reads them.</summary>
		public JsonNode Request20006(Account account, JsonObject request)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<int, DateTime> pair in account.Friends)
			{
				Account friend = Find(pair.Key);
				list.Add(new JsonObject
				{
					["friend_id"] = friend.AccountId,
					["friend_name"] = friend.NickName,
					["profile_number"] = friend.ProfileNumber,
					["friend_rank"] = RankLevel(friend.RankExp),
					["infinite"] = friend.InfinityFloor,
					// The client adds the wait to it; null when no point was ever sent.
					["send_point_time"] = pair.Value == DateTime.MinValue ? null : Time(pair.Value),
					["last_login_time"] = Time(friend.LastLoginTime),
				});
			}
			return list;
		}

		/// <summary>
		/// 20007: as ClientDataManager.SetRecommendFriendHash reads them, the pending requests
		/// (state 1) and then up to ten others with a nickname who are neither friends nor asked (state 0).
		/// </summary>
		public JsonNode Request20007(Account account, JsonObject request)
		{
			JsonArray list = new JsonArray();
			foreach (int id in account.FriendRequests)
				list.Add(Recommendation(Find(id), 1));
			int count = 0;
			foreach (Account other in byId_.Values)
			{
				if (count >= RecommendCount)
					break;
				if (Unrelated(account, other))
				{
					list.Add(Recommendation(other, 0));
					count++;
				}
			}
			return list;
		}

		/// <summary>20008: the account with exactly that nickname, if it is neither this one, a friend nor asked; else an empty list.</summary>
		public JsonNode Request20008(Account account, JsonObject request)
		{
			JsonArray list = new JsonArray();
			Account other = FindByNickName(Field(request, "NickName"));
			if (other != null && Unrelated(account, other))
				list.Add(Recommendation(other, 0));
			return list;
		}

		/// <summary>20009: adds a friend point to the friend, once a day per friend.</summary>
		public JsonNode Request20009(Account account, JsonObject request)
		{
			Account friend = Friend(account, request);
			if (friend == null)
				return Error("not a friend");
			DateTime now = server_.Now();
			if (now < account.Friends[friend.AccountId].AddSeconds(FriendPointSeconds))
				return Error("friend point already sent today");
			account.Friends[friend.AccountId] = now;
			friend.Point = Math.Min(FriendPointMax, friend.Point + FriendPointGift);
			return new JsonObject { ["send_point_time"] = Time(now) };
		}

		/// <summary>20010: ends the friendship on both sides.</summary>
		public JsonNode Request20010(Account account, JsonObject request)
		{
			Account friend = Friend(account, request);
			if (friend == null)
				return Error("not a friend");
			account.Friends.Remove(friend.AccountId);
			friend.Friends.Remove(account.AccountId);
			return new JsonObject();
		}

		/// <summary>20011: asks another account to be friends; the server's own accounts take it at once.</summary>
		public JsonNode Request20011(Account account, JsonObject request)
		{
			Account other = Other(request);
			if (other == null || other == account || other.NickName.Length == 0)
				return Error("no such player");
			if (!Unrelated(account, other))
				return Error("already friends or asked");
			if (account.Friends.Count >= FriendMax)
				return Error("friend list full");
			other.FriendRequests.Add(account.AccountId);
			if (other.PlatformId == 0 && other.Friends.Count < FriendMax)
				MakeFriends(other, account);
			return new JsonObject();
		}

		/// <summary>20012: takes a pending request; both become friends.</summary>
		public JsonNode Request20012(Account account, JsonObject request)
		{
			Account other = Other(request);
			if (other == null || !account.FriendRequests.Contains(other.AccountId))
				return Error("no such request");
			if (account.Friends.Count >= FriendMax || other.Friends.Count >= FriendMax)
				return Error("friend list full");
			MakeFriends(account, other);
			return new JsonObject();
		}

		/// <summary>20013: refuses a pending request.</summary>
		public JsonNode Request20013(Account account, JsonObject request)
		{
			Account other = Other(request);
			if (other == null || !account.FriendRequests.Remove(other.AccountId))
				return Error("no such request");
			return new JsonObject();
		}

		/// <summary>The account with this nickname, or null (accounts without one are never found).</summary>
		public Account FindByNickName(string nickName)
		{
			if (string.IsNullOrEmpty(nickName))
				return null;
			foreach (Account other in byId_.Values)
			{
				if (other.NickName == nickName)
					return other;
			}
			return null;
		}

		/// <summary>The account took the other's request: the request goes and both are friends.</summary>
		private static void MakeFriends(Account account, Account other)
		{
			account.FriendRequests.Remove(other.AccountId);
			other.FriendRequests.Remove(account.AccountId);
			account.Friends[other.AccountId] = DateTime.MinValue;
			other.Friends[account.AccountId] = DateTime.MinValue;
		}

		/// <summary>Another account with a nickname that is no friend and has no request pending either way.</summary>
		private static bool Unrelated(Account account, Account other)
		{
			return other != account && other.NickName.Length > 0 && !account.Friends.ContainsKey(other.AccountId)
				&& !account.FriendRequests.Contains(other.AccountId) && !other.FriendRequests.Contains(account.AccountId);
		}

		private JsonObject Recommendation(Account other, int state)
		{
			return new JsonObject
			{
				["user_id"] = other.AccountId,
				["user_nickname"] = other.NickName,
				["profile_number"] = other.ProfileNumber,
				["rank"] = RankLevel(other.RankExp),
				["state"] = state,
				["last_login_time"] = Time(other.LastLoginTime),
			};
		}

		/// <summary>The request's FriendID account, or null.</summary>
		private Account Other(JsonObject request)
		{
			int id;
			int.TryParse(Field(request, "FriendID"), out id);
			return Find(id);
		}

		/// <summary>The request's FriendID account when it is a friend, or null.</summary>
		private Account Friend(Account account, JsonObject request)
		{
			Account friend = Other(request);
			return friend != null && account.Friends.ContainsKey(friend.AccountId) ? friend : null;
		}

		/// <summary>The server's own accounts, made when it starts; no one signs into them.</summary>
		private void MakeFriendBots()
		{
			DateTime now = server_.Now();
			for (int i = 0; i < FriendBots.Length; i++)
			{
				Account bot = new Account();
				bot.AccountId = FriendBotFirstId + i;
				bot.NickName = (string)FriendBots[i][0];
				bot.ProfileNumber = (int)FriendBots[i][1];
				bot.RankExp = (long)FriendBots[i][2];
				bot.LastLoginTime = now.AddHours(-(int)FriendBots[i][3]);
				byId_[bot.AccountId] = bot;
			}
		}
	}
}
