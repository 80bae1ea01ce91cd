using System;
using UnityEngine;
using Xunit;
using static Harness;

public class AttendanceTests
{
	/// <summary>Whether calendar cell day (1-based, as numbered on it) is stamped.</summary>
	private static bool Stamped(int day)
	{
		foreach (AttendanceItem item in GameObject.Find("Frame/Items").GetComponentsInChildren<AttendanceItem>(true))
		{
			if (item.countLb.text == day.ToString())
				return item.completeCoverGroup.activeInHierarchy;
		}
		throw new InvalidOperationException("no cell " + day);
	}

	private static readonly string[] Tabs = { null, "Sword_Btn", "Point_Btn", "Item_Btn", "Gift_Btn" };

	[Fact]
	public void TheFirstSignInOfADayOpensTheCalendarWithTodayStampedAndMailsItsReward()
	{
		using (Harness h = new Harness())
		{
			DateTime day = new DateTime(2026, 12, 7, 9, 0, 0);
			h.Server.Now = () => day;
			Shell shell = EnterLobby(h.Settings, "Ola");
			Engine.Run(2f);
			// A new account's first lobby is the tutorial's, which holds the calendar back; the day counts all the same.
			Assert.False(Harness.Shown("Panel_Attendance_UI(Clone)"));
			Assert.Equal(1, ClientDataManager.Instance.DailyCount);

			GameServer.Account account = Account(h);
			GameServer.Mail reward = account.Mails.Find(m => m.SenderName == "Attendance");
			Assert.NotNull(reward);
			Steps(shell, "tap MenuBtn", "tap MailMenu", "tap " + Tabs[reward.Category]);
			Assert.Contains("Title  \"Attendance reward\"", shell.Execute("show"));

			// The same day again: no calendar, no second reward.
			EnterLobby(h.Settings, null);
			Engine.Run(2f);
			Assert.False(Harness.Shown("Panel_Attendance_UI(Clone)"));
			Assert.Single(account.Mails.FindAll(m => m.SenderName == "Attendance"));

			// The next day: the second cell is today's.
			day = day.AddDays(1);
			EnterLobby(h.Settings, null);
			Engine.Run(2f);
			Assert.True(Harness.Shown("Panel_Attendance_UI(Clone)"));
			Assert.Equal(2, ClientDataManager.Instance.DailyCount);
			Assert.True(Stamped(1));
			Assert.True(Stamped(2));
			Assert.False(Stamped(3));
			Assert.Equal(2, account.Mails.FindAll(m => m.SenderName == "Attendance").Count);

			// The game menu reopens the calendar as it stands.
			Steps(shell, "tap AttendanceCloseBtn", "tap MenuBtn", "tap AttendanceMenu");
			Assert.True(Harness.Shown("Panel_Attendance_UI(Clone)"));
			Assert.Equal(GameServer.Accounts.AttendanceDays, GameObject.Find("Frame/Items").GetComponentsInChildren<AttendanceItem>(true).Length);
			Assert.True(Stamped(2));
		}
	}

	[Fact]
	public void TheSpecialEventsDayIsClaimedOnceADayAndTheRewardGoesToTheMail()
	{
		using (Harness h = new Harness())
		{
			// The server's clock stays in the device's month, so the event it runs is the one the game
			// menu shows.
			DateTime now = DateTime.Now;
			int otherDay = now.Day < DateTime.DaysInMonth(now.Year, now.Month) ? 1 : -1;
			int shift = 0;
			h.Server.Now = () => DateTime.Now.AddDays(shift);
			Shell shell = EnterLobby(h.Settings, "Pim");
			Steps(shell, "tap MenuBtn", "tap SpecialAttendanceMenu");
			Engine.Run(2f);
			string panel = shell.Execute("show");
			Assert.Contains("Title  \"Special Attendance\"", panel);
			Assert.Contains(string.Format("Date  \"{0:yyyy/MM}/01 ~ ", now), panel);
			Assert.Contains("Label  \"Day 7\"", panel);
			Assert.Contains("Text  \"0 days attended. 7 rewards left.\"", panel);
			Assert.True(Harness.Shown("SpecialRewardBtn"));

			GameServer.Account account = Account(h);
			int gold = account.Gold;
			Steps(shell, "tap SpecialRewardBtn");
			Engine.Run(1f);
			string claimed = shell.Execute("show");
			Assert.Contains("Message  \"The reward was sent to your mail.\"", claimed);
			Assert.Contains("Text  \"1 days attended. 6 rewards left.\"", claimed);
			Assert.True(Harness.Shown("Days/Day1/Cover"));
			Assert.False(Harness.Shown("Days/Day2/Cover"));
			Assert.False(Harness.Shown("SpecialRewardBtn"));
			GameServer.Mail reward = account.Mails.Find(m => m.SenderName == "Special Attendance");
			Assert.NotNull(reward);
			Assert.Equal(GameServer.Accounts.RewardGold, reward.RewardType);
			Assert.Equal(gold, account.Gold);

			Assert.Equal(1, account.SpecialEventStep);

			// Another day: the second day is claimed.
			shift = otherDay;
			shell = EnterLobby(h.Settings, null);
			Steps(shell, "tap MenuBtn", "tap SpecialAttendanceMenu");
			Engine.Run(2f);
			Assert.True(Harness.Shown("Days/Day1/Cover"));
			Steps(shell, "tap SpecialRewardBtn");
			Assert.True(Harness.Shown("Days/Day2/Cover"));
			Assert.Equal(2, account.Mails.FindAll(m => m.SenderName == "Special Attendance").Count);
		}
	}
}
