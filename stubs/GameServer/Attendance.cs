// The server stand-in's daily attendance: the first user info of a day (by the server's clock)
// counts a day on the month's calendar and mails that day's reward.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The last day (date only) attendance was counted; MinValue before the first.</summary>
		public DateTime AttendanceDay = DateTime.MinValue;
	}

	public partial class Accounts
	{
		/// <summary>The calendar's cells (the client's AttendanceEvent lays out 7 × 4); the count starts again after the last.</summary>
		public const int AttendanceDays = 28;

		/// <summary>
		/// Counts today once: DailyCount is today's cell (1 on the first attendance of a month),
		/// DailyReward 1 until the user info has told the client, and today's reward is mailed.
		/// </summary>
		public void Attend(Account account)
		{
			DateTime today = server_.Now().Date;
			if (account.AttendanceDay == today)
				return;
			bool sameMonth = account.AttendanceDay.Year == today.Year && account.AttendanceDay.Month == today.Month;
			account.DailyCount = sameMonth && account.DailyCount < AttendanceDays ? account.DailyCount + 1 : 1;
			account.AttendanceDay = today;
			account.DailyReward = 1;
			int type;
			int value;
			if (AttendanceReward(account.DailyCount, today.Month, out type, out value))
				SendMail(account, MailTypeDaily, MailCategoryOf(type), "Attendance", 0, type, value);
		}

		/// <summary>daily_reward for the user info: 1 the first time after a day's attendance, then 0.</summary>
		public int TakeDailyReward(Account account)
		{
			int reward = account.DailyReward;
			account.DailyReward = 0;
			return reward;
		}

		/// <summary>
		/// A calendar day's reward, as the client's calendar shows it: daily_reward row of the day,
		/// its reward id for the month (nRewardID_M01..M12), that reward row's nItemType and
		/// nItemTypeValue (the amount, or the character or gear code).
		/// </summary>
		private bool AttendanceReward(int day, int month, out int type, out int value)
		{
			type = 0;
			value = 0;
			int rewardId = 0;
			foreach (Dictionary<string, string> row in TableRows("daily_reward"))
			{
				if (IntCell(row, "nDailyRewardID") == day)
					rewardId = IntCell(row, string.Format("nRewardID_M{0:D2}", month));
			}
			foreach (Dictionary<string, string> row in TableRows("reward"))
			{
				if (rewardId != 0 && IntCell(row, "nRewardID") == rewardId)
				{
					type = IntCell(row, "nItemType");
					value = IntCell(row, "nItemTypeValue");
					return type != 0;
				}
			}
			return false;
		}
	}
}
