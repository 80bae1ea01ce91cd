// Missions: each account's progress on the rows of data/table/mission.txt, moved by what the account
// does (Track, after every answered request), the list of one category (20014) and the reward claim
// (20015). Daily missions start again each day.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The account's progress, by mission id.</summary>
		public readonly Dictionary<int, MissionState> Missions = new Dictionary<int, MissionState>();
		/// <summary>Missions finished away from the lobby that the client has not been told of yet.</summary>
		public readonly List<int> MissionNotices = new List<int>();
		/// <summary>The day the daily missions count for, and the last day a sign-in counted.</summary>
		public DateTime MissionDay;
		public DateTime LoginDay;
	}

	public class MissionState
	{
		public int Value;
		/// <summary>Achievements: the claims made so far.</summary>
		public int Rank;
		public bool Complete;
		public bool Rewarded;
	}

	/// <summary>One row of mission.txt.</summary>
	public class MissionRow
	{
		public int Id;
		public int Category;
		public int Code;
		public int ConditionValue;
		public float AddValue;
		public float AddFactor;
		public int RewardType;
		public int RewardValue;
		public int LimitRank;
	}

	public partial class Accounts
	{
		// The client's MissionTableManager.MissionCategory and MissionCode values.
		public const int MissionDaily = 0;
		public const int MissionAchievement = 1;
		public const int MissionStory = 2;

		public const int CodeAdventure = 1;
		public const int CodeClearStage = 2;
		public const int CodeExpedition = 3;
		public const int CodeClearConquest = 4;
		public const int CodeArena = 5;
		public const int CodeExplore = 6;
		public const int CodeSendHeart = 7;
		public const int CodeLogin = 8;
		public const int CodeChangeProfile = 9;

		/// <summary>The client's character and gear caps (ClientDataManager.OwnPlayerMax, OwnGearMax).</summary>
		public const int CharacterMax = 60;
		public const int GearMax = 60;

		private List<MissionRow> missionTable_;
		private readonly Random missionRandom_ = new Random(8);

		/// <summary>20014: the account's missions of the asked category (all of them when none is asked).</summary>
		public JsonObject Request20014(Account account, JsonObject request)
		{
			string category = Field(request, "Category");
			int wanted = -1;
			if (category.Length > 0 && !int.TryParse(category, out wanted))
				return Error("bad category");
			JsonArray list = new JsonArray();
			foreach (MissionRow row in MissionTable())
			{
				if (wanted >= 0 && row.Category != wanted)
					continue;
				MissionState state = Mission(account, row.Id);
				list.Add(new JsonObject
				{
					["mission_id"] = row.Id,
					["mission_rank"] = state.Rank,
					["mission_value"] = state.Value,
					["complete"] = state.Complete ? 1 : 0,
					["reward"] = state.Rewarded ? 1 : 0,
				});
			}
			return new JsonObject { ["mission_list"] = list };
		}

		/// <summary>
		/// 20015: grants a finished mission's reward once (an achievement once per rank) and answers
		/// what was granted: reward_id (the new character or gear), reward_type and reward_value (the
		/// amount, or the character or gear code).
		/// </summary>
		public JsonObject Request20015(Account account, JsonObject request)
		{
			int id;
			int.TryParse(Field(request, "MissionID"), out id);
			MissionRow row = FindMission(id);
			if (row == null)
				return Error("no such mission");
			MissionState state = Mission(account, id);
			if (state.Rewarded)
				return Error("reward already taken");
			if (!state.Complete)
				return Error("mission not finished");

			int value = row.RewardValue;
			if (row.Category == MissionAchievement)
				value = row.RewardValue + (int)(row.RewardValue * (state.Rank + row.AddFactor * state.Rank));

			int rewardId = 0;
			int type = row.RewardType;
			if (IsCharacterReward(type))
			{
				if (account.Monsters.Count >= CharacterMax)
					return Error("character inventory full");
				if (type != RewardCharacter)
					value = Draw(Path.Combine(server_.DataPath, "table", "characters.txt"), "nGrade", DrawGrade(type), 101, 199);
				rewardId = AddMonster(account, value).Id;
			}
			else if (IsGearReward(type))
			{
				if (account.UnwornGearCount() >= GearMax)
					return Error("gear inventory full");
				if (type != RewardGear)
					value = Draw(Path.Combine(server_.DataPath, "table", "item.txt"), "nGrade", DrawGrade(type), 0, int.MaxValue);
				rewardId = AddGear(account, value).Id;
			}
			else
			{
				if (type == RewardSword)
					Regenerate(account);
				if (!AddGoods(account, type, value))
					return Error("unknown reward type " + type);
			}

			// An achievement goes on to its next rank with a higher target; the last rank, and every
			// other mission, is done.
			if (row.Category == MissionAchievement)
			{
				state.Rank++;
				state.Rewarded = state.Rank >= row.LimitRank;
				state.Complete = state.Rewarded;
				if (!state.Rewarded)
				{
					state.Value = 0;
					CheckMission(account, row, state, false);
				}
			}
			else
			{
				state.Rewarded = true;
			}
			account.MissionNotices.Remove(id);

			return new JsonObject
			{
				["mission_id"] = id,
				["reward_id"] = rewardId,
				["reward_type"] = type,
				["reward_value"] = value,
			};
		}

		/// <summary>
		/// Counts count more of what code measures on every mission of that code. notice: the
		/// missions this finishes are told to the client later (they were finished away from the lobby).
		/// </summary>
		public void MissionProgress(Account account, int code, int count, bool notice)
		{
			foreach (MissionRow row in MissionTable())
			{
				if (row.Code != code)
					continue;
				MissionState state = Mission(account, row.Id);
				if (state.Complete || state.Rewarded)
					continue;
				state.Value += count;
				CheckMission(account, row, state, notice);
			}
		}

		/// <summary>
		/// Called for every request answered without error: moves the missions that the request's
		/// job counts, and hands the missions finished away from the lobby to the replies that tell
		/// them (the user info at sign-in; the dungeon, arena and expedition results).
		/// </summary>
		public void Track(string pno, Account account, JsonObject request, JsonNode reply)
		{
			switch (pno)
			{
				case "20001":
					DateTime today = server_.Now().Date;
					if (account.LoginDay != today)
					{
						account.LoginDay = today;
						MissionProgress(account, CodeLogin, 1, false);
					}
					break;
				case "20003": MissionProgress(account, CodeChangeProfile, 1, false); break;
				case "20009": MissionProgress(account, CodeSendHeart, 1, false); break;
				case "20024": MissionProgress(account, CodeExplore, 1, false); break;
				// A stage won (40002) is counted by the adventure result itself, which knows the win:
				// MissionProgress(account, CodeClearStage, 1, true).
				case "40001": MissionProgress(account, CodeAdventure, 1, true); break;
				case "50003": MissionProgress(account, CodeArena, 1, true); break;
				case "70003": MissionProgress(account, CodeExpedition, 1, true); break;
				case "70004":
					if (Field(request, "Clear") == "1")
						MissionProgress(account, CodeClearConquest, 1, true);
					break;
			}

			switch (pno)
			{
				case "20001":
				case "40001":
				case "40002":
				case "40007":
				case "50003":
				case "70004":
					JsonObject message = reply as JsonObject;
					if (message == null)
						break;
					// Added to the ones the reply already tells, if any.
					JsonArray finished = message["mission"] as JsonArray;
					if (finished == null)
					{
						finished = new JsonArray();
						message["mission"] = finished;
					}
					foreach (int id in account.MissionNotices.ToArray())
					{
						if (!Mission(account, id).Rewarded)
							finished.Add(id);
					}
					account.MissionNotices.Clear();
					break;
			}
		}

		/// <summary>The account's state of one mission; the daily ones start again on a new day.</summary>
		public MissionState Mission(Account account, int id)
		{
			DateTime today = server_.Now().Date;
			if (account.MissionDay != today)
			{
				account.MissionDay = today;
				foreach (MissionRow row in MissionTable())
				{
					if (row.Category == MissionDaily)
					{
						account.Missions.Remove(row.Id);
						account.MissionNotices.Remove(row.Id);
					}
				}
			}
			MissionState state;
			if (!account.Missions.TryGetValue(id, out state))
			{
				state = new MissionState();
				account.Missions[id] = state;
			}
			return state;
		}

		/// <summary>The target at the state's rank: achievements ask more at each rank (as MissionListItem shows it).</summary>
		private static int MissionTarget(MissionRow row, MissionState state)
		{
			if (row.Category != MissionAchievement)
				return row.ConditionValue;
			return row.ConditionValue + (int)Math.Round(row.AddValue * (state.Rank * state.Rank * row.AddFactor), MidpointRounding.ToEven);
		}

		private static void CheckMission(Account account, MissionRow row, MissionState state, bool notice)
		{
			int target = MissionTarget(row, state);
			if (state.Value < target)
				return;
			state.Value = target;
			state.Complete = true;
			if (notice && !account.MissionNotices.Contains(row.Id))
				account.MissionNotices.Add(row.Id);
		}

		private MissionRow FindMission(int id)
		{
			foreach (MissionRow row in MissionTable())
			{
				if (row.Id == id)
					return row;
			}
			return null;
		}

		private List<MissionRow> MissionTable()
		{
			if (missionTable_ != null)
				return missionTable_;
			missionTable_ = new List<MissionRow>();
			string file = Path.Combine(server_.DataPath, "table", "mission.txt");
			if (!File.Exists(file))
				return missionTable_;
			string[] lines = File.ReadAllLines(file);
			List<string> header = new List<string>(lines[0].Split('\t'));
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split('\t');
				MissionRow row = new MissionRow();
				if (!int.TryParse(Cell(cells, header, "nID"), out row.Id))
					continue;
				int.TryParse(Cell(cells, header, "nCategory"), out row.Category);
				int.TryParse(Cell(cells, header, "nCode"), out row.Code);
				int.TryParse(Cell(cells, header, "nConditionValue"), out row.ConditionValue);
				float.TryParse(Cell(cells, header, "fAddValue"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out row.AddValue);
				float.TryParse(Cell(cells, header, "fAddFactor"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out row.AddFactor);
				int.TryParse(Cell(cells, header, "nRewardType"), out row.RewardType);
				int.TryParse(Cell(cells, header, "nRewardValue"), out row.RewardValue);
				int.TryParse(Cell(cells, header, "nLimitRank"), out row.LimitRank);
				missionTable_.Add(row);
			}
			return missionTable_;
		}

		private static string Cell(string[] cells, List<string> header, string column)
		{
			int i = header.IndexOf(column);
			return i >= 0 && i < cells.Length ? cells[i] : string.Empty;
		}

		// Reward types as the client groups them (MissionEvent.OnMissionAcceptBtn): a fixed character
		// (21) or gear (22), or a draw of one.
		private static bool IsCharacterReward(int type)
		{
			return type == RewardCharacter || type == RandomCharacter || (type >= 73 && type <= 76);
		}

		private static bool IsGearReward(int type)
		{
			return type == RewardGear || type == RandomGear || (type >= 82 && type <= 86);
		}

		/// <summary>The grade a draw gives: 73..76 are grades 3..6, 82..86 grades 2..6; 26 and 27 any grade up to 3.</summary>
		private static int DrawGrade(int type)
		{
			if (type >= 73 && type <= 76)
				return type - 70;
			if (type >= 82 && type <= 86)
				return type - 80;
			return 0;
		}

		/// <summary>A random row id in [low, high] of the table whose grade is the given one (0: any grade up to 3).</summary>
		private int Draw(string file, string gradeColumn, int grade, int low, int high)
		{
			List<int> ids = new List<int>();
			if (File.Exists(file))
			{
				string[] lines = File.ReadAllLines(file);
				List<string> header = new List<string>(lines[0].Split('\t'));
				for (int i = 1; i < lines.Length; i++)
				{
					string[] cells = lines[i].Split('\t');
					int id;
					int rowGrade;
					if (!int.TryParse(Cell(cells, header, "nID"), out id) || id < low || id > high)
						continue;
					int.TryParse(Cell(cells, header, gradeColumn), out rowGrade);
					if (grade == 0 ? rowGrade <= 3 : rowGrade == grade)
						ids.Add(id);
				}
			}
			if (ids.Count == 0)
				return low;
			return ids[missionRandom_.Next(ids.Count)];
		}
	}
}
