// The server stand-in's special attendance event: it runs through the server clock's current month,
// one reward a day for its days in order; the event's info (20017) and claiming today's (20018),
// which mails the reward and is refused a second time the same day.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The event the progress below belongs to (a new event starts it again).</summary>
		public int SpecialEventId;
		/// <summary>Days claimed so far.</summary>
		public int SpecialEventStep;
		/// <summary>The day (date only) of the last claim.</summary>
		public DateTime SpecialEventDay = DateTime.MinValue;
	}

	public partial class Accounts
	{
		/// <summary>The event's days in order: reward ItemType and amount (or gear code).</summary>
		private static readonly int[,] SpecialEventRewards =
		{
			{ RewardGold, 1000 }, { RewardSword, 2 }, { RewardJewel, 10 }, { RewardPoint, 20 },
			{ RewardGold, 3000 }, { RewardGear, 2010 }, { RewardJewel, 50 },
		};

		/// <summary>20017: the running event, its days and the account's progress, as SpecialEventManager reads them.</summary>
		public JsonNode Request20017(Account account, JsonObject request)
		{
			DateTime start;
			DateTime end;
			int eventId = SpecialEvent(account, out start, out end);
			JsonArray items = new JsonArray();
			for (int i = 0; i < SpecialEventRewards.GetLength(0); i++)
			{
				items.Add(new JsonObject
				{
					["day"] = i + 1,
					["reward_type"] = SpecialEventRewards[i, 0],
					["reward_value"] = SpecialEventRewards[i, 1],
				});
			}
			return new JsonObject
			{
				["event_id"] = eventId,
				["start_time"] = Time(start),
				["end_time"] = Time(end),
				["reward_step"] = account.SpecialEventStep,
				["is_rewarded"] = SpecialEventDone(account) ? 1 : 0,
				["EventItem"] = items,
			};
		}

		/// <summary>20018: claims today's day of the event EventID; refused once claimed today or when every day is claimed.</summary>
		public JsonNode Request20018(Account account, JsonObject request)
		{
			DateTime start;
			DateTime end;
			int eventId = SpecialEvent(account, out start, out end);
			if (Field(request, "EventID") != eventId.ToString())
				return Error("no such event");
			if (SpecialEventDone(account))
				return Error("already claimed today");
			int day = account.SpecialEventStep;
			account.SpecialEventStep++;
			account.SpecialEventDay = server_.Now().Date;
			int type = SpecialEventRewards[day, 0];
			SendMail(account, MailTypeDaily, MailCategoryOf(type), "Special Attendance", 0, type, SpecialEventRewards[day, 1]);
			return new JsonObject
			{
				["reward_step"] = account.SpecialEventStep,
				["is_rewarded"] = 1,
			};
		}

		/// <summary>The event of the server clock's month (id yyyyMM, from its first day to its last second); the account's progress of an older event is dropped.</summary>
		private int SpecialEvent(Account account, out DateTime start, out DateTime end)
		{
			DateTime now = server_.Now();
			start = new DateTime(now.Year, now.Month, 1);
			end = start.AddMonths(1).AddSeconds(-1);
			int eventId = now.Year * 100 + now.Month;
			if (account.SpecialEventId != eventId)
			{
				account.SpecialEventId = eventId;
				account.SpecialEventStep = 0;
				account.SpecialEventDay = DateTime.MinValue;
			}
			return eventId;
		}

		/// <summary>Today's day is claimed, or every day is.</summary>
		private bool SpecialEventDone(Account account)
		{
			return account.SpecialEventDay == server_.Now().Date || account.SpecialEventStep >= SpecialEventRewards.GetLength(0);
		}
	}
}
