// The server stand-in's event dungeons: time attack (40005 info, 40006 enter, 40007 clear) and boss
// attack (40008 info, 40009 enter, 40010 clear). Each account has tickets of each mode, filled up
// again each day by the server's clock; the boss of the day follows the clock's day of the week.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		public int TimeAttackTickets = Accounts.EventTicketMax;
		public int BossAttackTickets = Accounts.EventTicketMax;
		/// <summary>The day the tickets were last filled up.</summary>
		public DateTime EventTicketDay;
		/// <summary>The event dungeon entered last (0 none, 4 time attack, 5 boss attack: the client's GameMode).</summary>
		public int EventEntered;
		/// <summary>The level (1 … 6) of the boss attack entered last.</summary>
		public int BossAttackLevel;
	}

	public partial class Accounts
	{
		/// <summary>Tickets a day of each mode (the client's TimeAttackTicketMax).</summary>
		public const int EventTicketMax = 3;
		/// <summary>The most gold a time attack pays (its last milestone, timeattackscore.txt).</summary>
		private const int TimeAttackGoldMax = 10000;
		/// <summary>The levels of each day's boss attack (bossattack.txt).</summary>
		private const int BossAttackLevels = 6;

		/// <summary>The boss of the day as bossattack.txt's rows number it: 1 Monday … 7 Sunday.</summary>
		public int BossAttackDay()
		{
			DayOfWeek day = server_.Now().DayOfWeek;
			return day == DayOfWeek.Sunday ? 7 : (int)day;
		}

		private void FillEventTickets(Account account)
		{
			DateTime today = server_.Now().Date;
			if (account.EventTicketDay == today)
				return;
			account.EventTicketDay = today;
			account.TimeAttackTickets = Math.Max(account.TimeAttackTickets, EventTicketMax);
			account.BossAttackTickets = Math.Max(account.BossAttackTickets, EventTicketMax);
		}

		/// <summary>40005: the time attack tickets.</summary>
		public JsonObject Request40005(Account account, JsonObject request)
		{
			FillEventTickets(account);
			return new JsonObject { ["ticket"] = account.TimeAttackTickets };
		}

		/// <summary>40006: enters the time attack for a ticket; refused without one or with an empty first slot. Answers as the adventure entry.</summary>
		public JsonObject Request40006(Account account, JsonObject request)
		{
			FillEventTickets(account);
			if (account.TimeAttackTickets <= 0)
				return Error("no time attack tickets");
			JsonObject reply = EventEnter(account, request);
			if (reply["error"] != null)
				return reply;
			account.TimeAttackTickets--;
			account.EventEntered = 4;
			return reply;
		}

		/// <summary>40007: the time attack's end; the gold won (AcquireGold, up to the last milestone) goes to the account.</summary>
		public JsonObject Request40007(Account account, JsonObject request)
		{
			if (account.EventEntered != 4)
				return Error("no time attack entered");
			account.EventEntered = 0;
			int gold = Math.Max(0, Math.Min(TimeAttackGoldMax, NumberField(request, "AcquireGold")));
			account.Gold += gold;
			return new JsonObject { ["gold"] = gold };
		}

		/// <summary>40008: the boss attack tickets and the boss's day of the week.</summary>
		public JsonObject Request40008(Account account, JsonObject request)
		{
			FillEventTickets(account);
			return new JsonObject { ["ticket"] = account.BossAttackTickets, ["dayofweek"] = BossAttackDay() };
		}

		/// <summary>40009: enters today's boss attack at a level (Level, 1 … 6) for a ticket; refused without one, at another level or with an empty first slot.</summary>
		public JsonObject Request40009(Account account, JsonObject request)
		{
			FillEventTickets(account);
			if (account.BossAttackTickets <= 0)
				return Error("no boss attack tickets");
			int level = NumberField(request, "Level");
			if (level < 1 || level > BossAttackLevels)
				return Error("no such boss attack level");
			JsonObject reply = EventEnter(account, request);
			if (reply["error"] != null)
				return reply;
			account.BossAttackTickets--;
			account.EventEntered = 5;
			account.BossAttackLevel = level;
			return reply;
		}

		/// <summary>
		/// 40010: the boss attack's end. A win (IsWin "1" or "true") pays the reward of today's row at
		/// the level entered to the account: reward [{rewardType, rewardValue}].
		/// </summary>
		public JsonObject Request40010(Account account, JsonObject request)
		{
			if (account.EventEntered != 5)
				return Error("no boss attack entered");
			account.EventEntered = 0;
			JsonArray rewards = new JsonArray();
			string win = Field(request, "IsWin");
			if (win == "1" || win.Equals("true", StringComparison.OrdinalIgnoreCase))
			{
				Dictionary<string, string> row = TableRows("bossattack").Find(r => IntCell(r, "nID") == BossAttackDay());
				if (row != null)
				{
					string level = account.BossAttackLevel.ToString("00");
					int count = IntCell(row, "nRewardCount" + level);
					string types;
					row.TryGetValue("szRewardType" + level, out types);
					foreach (string cell in (types ?? string.Empty).Split('#'))
					{
						int type;
						if (!int.TryParse(cell, out type) || type <= 0)
							continue;
						AddAnyGoods(account, type, count);
						rewards.Add(new JsonObject { ["rewardType"] = type, ["rewardValue"] = count });
					}
				}
			}
			return new JsonObject { ["reward"] = rewards };
		}

		/// <summary>The entry shared by both modes: the battle items paid as the adventure's, and an issue key.</summary>
		private JsonObject EventEnter(Account account, JsonObject request)
		{
			if (account.Teams[0, 0] == 0)
				return Error("no character in the first slot");
			return PayBattleItems(account, request);
		}
	}
}
