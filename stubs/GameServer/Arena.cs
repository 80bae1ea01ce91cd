// The server stand-in's arena (pvpreward table): each account's points, record and weekly reward,
// its arena tickets (Account.PvpTickets) and the ranking of the accounts with a nickname, the
// server's own three (Ashwin, Brisa, Corvin) among them, each given an arena team on first use.
// Requests: info (50001), entry (50002), result (50003), weekly reward (50004), a page of the
// ranking (50005), a ranker's team (50006) and one of its characters with its gear (50007).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		public int ArenaPoint = Accounts.ArenaStartPoint;
		public int ArenaMaxPoint = Accounts.ArenaStartPoint;
		public int ArenaWins;
		public int ArenaLosses;
		/// <summary>The Monday that began the week the account last fought in (MinValue: not this week's past).</summary>
		public DateTime ArenaWeek = DateTime.MinValue;
		/// <summary>The pvpreward.txt row the account's last finished week earned, not yet claimed (0: none).</summary>
		public int ArenaReward;
		/// <summary>The opponent of the match entered and not yet reported (0: none).</summary>
		public int ArenaOpponent;
	}

	public partial class Accounts
	{
		public const int ArenaStartPoint = 1000;
		/// <summary>The client's Team.Type_Arena (team 3).</summary>
		public const int ArenaTeam = 2;
		/// <summary>The server's own accounts' arena points and team (character codes), in FriendBots' order.</summary>
		private static readonly int[][] ArenaBots =
		{
			new int[] { 1250, 104, 101, 102 },
			new int[] { 1100, 108, 105, 103 },
			new int[] { 950, 112, 109, 107 },
		};

		/// <summary>The Monday 00:00 that began the week of the time.</summary>
		private static DateTime WeekStart(DateTime time)
		{
			return time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7));
		}

		/// <summary>Accounts with a nickname by points (then by id); the server's own get their team first.</summary>
		private List<Account> ArenaRanking()
		{
			for (int i = 0; i < ArenaBots.Length; i++)
			{
				Account bot = Find(FriendBotFirstId + i);
				if (bot == null || bot.Monsters.Count > 0)
					continue;
				bot.ArenaPoint = bot.ArenaMaxPoint = ArenaBots[i][0];
				for (int s = 1; s < ArenaBots[i].Length; s++)
					bot.Teams[ArenaTeam, s - 1] = AddMonster(bot, ArenaBots[i][s]).Id;
			}
			List<Account> ranking = new List<Account>();
			foreach (Account account in byId_.Values)
			{
				if (!string.IsNullOrEmpty(account.NickName))
					ranking.Add(account);
			}
			ranking.Sort(delegate(Account a, Account b) { return a.ArenaPoint != b.ArenaPoint ? b.ArenaPoint.CompareTo(a.ArenaPoint) : a.AccountId.CompareTo(b.AccountId); });
			return ranking;
		}

		/// <summary>
		/// A new week by the server's clock ends the week the account fought in: the reward row of
		/// its rank now waits for it (the one of that week, if it had not claimed it yet, is gone).
		/// </summary>
		private void ArenaWeekRoll(Account account)
		{
			if (account.ArenaWeek == DateTime.MinValue || account.ArenaWeek >= WeekStart(server_.Now()))
				return;
			account.ArenaWeek = DateTime.MinValue;
			int rank = ArenaRanking().IndexOf(account) + 1;
			account.ArenaReward = 0;
			foreach (Dictionary<string, string> row in TableRows("pvpreward"))
			{
				if (IntCell(row, "nMin") <= rank && rank <= IntCell(row, "nMax"))
					account.ArenaReward = IntCell(row, "nID");
			}
		}

		/// <summary>The account's arena as ClientDataManager.SetArenaOwnInfo reads it.</summary>
		private JsonObject ArenaInfo(Account account)
		{
			Regenerate(account);
			ArenaWeekRoll(account);
			List<Account> ranking = ArenaRanking();
			int rank = ranking.IndexOf(account) + 1;
			return new JsonObject
			{
				["reward_available"] = account.ArenaReward != 0,
				["total_win"] = account.ArenaWins,
				["total_lose"] = account.ArenaLosses,
				["point_current"] = account.ArenaPoint,
				["point_max"] = account.ArenaMaxPoint,
				["current_rank"] = rank,
				["rank_per"] = Math.Round(rank * 100.0 / ranking.Count, 1),
				["pvp_ticket"] = account.PvpTickets,
				["pvp_ticket_charge_diff_time"] = Time(account.PvpTicketTime.AddSeconds(PvpRechargeSeconds)),
			};
		}

		/// <summary>A ranker as the client's Arena_Ranker_Info and Match_Info take it.</summary>
		private JsonObject RankerJson(Account account)
		{
			return new JsonObject
			{
				["user_id"] = account.AccountId,
				["nickname"] = account.NickName,
				["point"] = account.ArenaPoint,
				["rank"] = RankLevel(account.RankExp),
				["profile_number"] = account.ProfileNumber,
			};
		}

		/// <summary>The monsters of the account's arena team, in slot order.</summary>
		private List<Monster> ArenaTeamOf(Account account)
		{
			List<Monster> team = new List<Monster>();
			for (int s = 0; s < account.Teams.GetLength(1); s++)
			{
				Monster monster = account.Monsters.Find(m => m.Id == account.Teams[ArenaTeam, s]);
				if (monster != null)
					team.Add(monster);
			}
			return team;
		}

		/// <summary>The monsters (and, under item_list, the gear they wear) as SetMonInfoList / SetGearInfoList read them.</summary>
		private static void AddTeamJson(JsonObject reply, Account owner, List<Monster> team)
		{
			JsonArray monsters = new JsonArray();
			JsonArray items = new JsonArray();
			foreach (Monster monster in team)
			{
				monsters.Add(MonsterJson(owner, monster));
				foreach (Gear gear in owner.Gear)
				{
					if (gear.EquipMonsterId == monster.Id)
						items.Add(GearJson(gear));
				}
			}
			reply["monster_list"] = monsters;
			reply["item_list"] = items;
		}

		/// <summary>The ranker the request's TargetAccID names, or null.</summary>
		private Account Target(JsonObject request)
		{
			return Find(NumberField(request, "TargetAccID"));
		}

		/// <summary>50001: the account's arena.</summary>
		public JsonObject Request50001(Account account, JsonObject request)
		{
			return ArenaInfo(account);
		}

		/// <summary>
		/// 50002: enters a match with team 3 for a ticket, refused with an empty first slot or no
		/// ticket. The opponent is the ranker with an arena team nearest the account's points; the
		/// reply names it (enemy), its team and their gear, the tickets left, the battle items paid as the
		/// adventure's and an issue key.
		/// </summary>
		public JsonObject Request50002(Account account, JsonObject request)
		{
			Regenerate(account);
			if (account.Teams[ArenaTeam, 0] == 0)
				return Error("no character in the first slot");
			if (account.PvpTickets <= 0)
				return Error("no arena ticket");
			Account opponent = null;
			foreach (Account other in ArenaRanking())
			{
				if (other == account || ArenaTeamOf(other).Count == 0)
					continue;
				if (opponent == null || Math.Abs(other.ArenaPoint - account.ArenaPoint) < Math.Abs(opponent.ArenaPoint - account.ArenaPoint))
					opponent = other;
			}
			if (opponent == null)
				return Error("no opponent");
			account.PvpTickets--;
			account.ArenaOpponent = opponent.AccountId;
			JsonObject reply = PayBattleItems(account, request);
			reply["pvp_ticket"] = account.PvpTickets;
			reply["pvp_ticket_dt"] = Time(account.PvpTicketTime.AddSeconds(PvpRechargeSeconds));
			reply["enemy"] = RankerJson(opponent);
			AddTeamJson(reply, opponent, ArenaTeamOf(opponent));
			return reply;
		}

		/// <summary>
		/// 50003: the entered match's result (Result "1" won, with its issue key): the points move
		/// by 20, more against a stronger opponent, less against a weaker (5 to 40; never below 0),
		/// and the record grows. Answers the arena as 50001 does.
		/// </summary>
		public JsonObject Request50003(Account account, JsonObject request)
		{
			Account opponent = Find(account.ArenaOpponent);
			if (account.IssueKey == null || Field(request, "IssueKey") != account.IssueKey || opponent == null)
				return Error("no such match");
			account.IssueKey = null;
			account.ArenaOpponent = 0;
			bool win = Field(request, "Result") == "1";
			int lead = (opponent.ArenaPoint - account.ArenaPoint) / 25;
			if (win)
			{
				account.ArenaPoint += Math.Clamp(20 + lead, 5, 40);
				account.ArenaWins++;
			}
			else
			{
				account.ArenaPoint = Math.Max(0, account.ArenaPoint - Math.Clamp(20 - lead, 5, 40));
				account.ArenaLosses++;
			}
			account.ArenaMaxPoint = Math.Max(account.ArenaMaxPoint, account.ArenaPoint);
			account.ArenaWeek = WeekStart(server_.Now());
			return ArenaInfo(account);
		}

		/// <summary>50004: mails the waiting weekly reward (its reward.txt row's goods) once; refused without one or with a full mailbox.</summary>
		public JsonObject Request50004(Account account, JsonObject request)
		{
			ArenaWeekRoll(account);
			int rewardId = 0;
			foreach (Dictionary<string, string> row in TableRows("pvpreward"))
			{
				if (IntCell(row, "nID") == account.ArenaReward)
					rewardId = IntCell(row, "nRewardID");
			}
			if (account.ArenaReward == 0 || rewardId == 0)
				return Error("no arena reward");
			if (account.Mails.Count >= MailMax)
				return Error("mailbox full");
			foreach (Dictionary<string, string> row in TableRows("reward"))
			{
				if (IntCell(row, "nRewardID") != rewardId)
					continue;
				int type = IntCell(row, "nItemType");
				int category = type == RewardSword ? MailSword : (type == RewardPoint ? MailPoint : MailGift);
				SendMail(account, MailTypeWeekly, category, string.Empty, 0, type, IntCell(row, "nItemTypeValue"));
			}
			account.ArenaReward = 0;
			return new JsonObject { ["reward_id"] = rewardId };
		}

		/// <summary>50005: the rankers from StartRank (0-based) up to EndRank; is_complete when none comes after.</summary>
		public JsonObject Request50005(Account account, JsonObject request)
		{
			List<Account> ranking = ArenaRanking();
			int start = Math.Max(0, NumberField(request, "StartRank"));
			int end = Math.Min(ranking.Count, NumberField(request, "EndRank"));
			JsonArray list = new JsonArray();
			for (int i = start; i < end; i++)
				list.Add(RankerJson(ranking[i]));
			return new JsonObject { ["ranker_list"] = list, ["is_complete"] = end >= ranking.Count };
		}

		/// <summary>50006: a ranker's arena team (monster_list, item_list).</summary>
		public JsonObject Request50006(Account account, JsonObject request)
		{
			Account target = Target(request);
			if (target == null)
				return Error("no such ranker");
			ArenaRanking();
			JsonObject reply = new JsonObject();
			AddTeamJson(reply, target, ArenaTeamOf(target));
			return reply;
		}

		/// <summary>50007: one character of a ranker's arena team (MonID), with the gear it wears.</summary>
		public JsonObject Request50007(Account account, JsonObject request)
		{
			Account target = Target(request);
			Monster monster = target == null ? null : ArenaTeamOf(target).Find(m => m.Id == NumberField(request, "MonID"));
			if (monster == null)
				return Error("no such character");
			JsonObject reply = new JsonObject();
			AddTeamJson(reply, target, new List<Monster> { monster });
			return reply;
		}
	}
}
