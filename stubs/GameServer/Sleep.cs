// The server stand-in's sleep (explore table): starting a sleep spends the row's swords (20024), and
// its reward (gold) is granted once the row's hours have passed since the start (20025).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>When the running sleep (SleepEnter, 0 for none) began.</summary>
		public DateTime SleepStart;
	}

	public partial class Accounts
	{
		/// <summary>The sleep reward's goods type: gold (the client's ItemType.Type_Gold).</summary>
		public const int SleepRewardType = 2;

		private class SleepRow
		{
			public int Id;
			public int PlayCount;
			public int LeadHours;
			public int Reward;
		}

		// explore.txt rows by nID.
		private Dictionary<int, SleepRow> sleepTable_;

		/// <summary>20024: starts sleep SleepID, spending its swords; refused while one runs or with too few swords. Answers the swords left and when the next comes.</summary>
		public JsonObject Request20024(Account account, JsonObject request)
		{
			SleepRow row = FindSleep(Field(request, "SleepID"));
			if (row == null)
				return Error("no such sleep");
			if (account.SleepEnter != 0)
				return Error("a sleep is running");
			Regenerate(account);
			if (account.Swords < row.PlayCount)
				return Error("not enough swords");
			DateTime now = server_.Now();
			account.Swords -= row.PlayCount;
			account.SleepEnter = row.Id;
			account.SleepStart = now;
			account.SleepTime = now.AddHours(row.LeadHours);
			return new JsonObject
			{
				["ticket"] = account.Swords,
				["ticket_dt"] = Time(account.SwordTime.AddSeconds(server_.SwordRechargeSeconds)),
			};
		}

		/// <summary>20025: the running sleep's reward, once its hours have passed since the start; it then ends. Answers the goods granted.</summary>
		public JsonObject Request20025(Account account, JsonObject request)
		{
			SleepRow row = FindSleep(Field(request, "SleepID"));
			if (row == null || row.Id != account.SleepEnter)
				return Error("no such sleep running");
			DateTime now = server_.Now();
			if (now < account.SleepStart.AddHours(row.LeadHours))
				return Error("sleep not done");
			account.Gold += row.Reward;
			account.SleepEnter = 0;
			account.SleepTime = now;
			JsonArray reward = new JsonArray();
			reward.Add(new JsonObject { ["rewardType"] = SleepRewardType, ["rewardValue"] = row.Reward });
			return new JsonObject { ["reward"] = reward };
		}

		private SleepRow FindSleep(string id)
		{
			if (sleepTable_ == null)
				sleepTable_ = ReadSleepTable(Path.Combine(server_.DataPath, "table", "explore.txt"));
			int key;
			SleepRow row;
			if (!int.TryParse(id, out key) || !sleepTable_.TryGetValue(key, out row))
				return null;
			return row;
		}

		private static Dictionary<int, SleepRow> ReadSleepTable(string file)
		{
			Dictionary<int, SleepRow> rows = new Dictionary<int, SleepRow>();
			if (!File.Exists(file))
				return rows;
			string[] lines = File.ReadAllLines(file);
			List<string> header = new List<string>(lines[0].Split('\t'));
			int id = header.IndexOf("nID");
			int playCount = header.IndexOf("nPlayCount");
			int leadTime = header.IndexOf("nLeadTime");
			int reward = header.IndexOf("nRewardTime");
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split('\t');
				int key;
				if (cells.Length < header.Count || !int.TryParse(cells[id], out key))
					continue;
				SleepRow row = new SleepRow();
				row.Id = key;
				int.TryParse(cells[playCount], out row.PlayCount);
				int.TryParse(cells[leadTime], out row.LeadHours);
				int.TryParse(cells[reward], out row.Reward);
				rows[key] = row;
			}
			return rows;
		}
	}
}
