// Adventure: each account's stage clears (best clear time per stage, from which the stage map
// reckons its stars), the list of them (40004), a stage group's star reward (40003, sent by mail)
// and the adventure entry (40001: two swords, the battle items paid in gold, the key its clear
// sends back). The stage groups come from data/table/stageselect.txt, the star times from
// stage_reward.txt and the group rewards from stage_groupreward.txt, as the client reads them.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The best clear time (seconds) of each stage cleared, by stage id.</summary>
		public readonly Dictionary<int, int> StageClears = new Dictionary<int, int>();
		/// <summary>The stage groups whose star reward was taken.</summary>
		public readonly HashSet<int> StageGroupRewards = new HashSet<int>();
		/// <summary>The key of the last adventure entry, which its clear sends back as IssueKey.</summary>
		public string IssueKey;
	}

	public partial class Accounts
	{
		/// <summary>Swords an adventure entry costs (the client's StageTableManager.BATTLE_SWORD_COUNT).</summary>
		public const int AdventureSwords = 2;
		/// <summary>The stars a group's reward asks for (DungeonSelectPanel_RewardFrame).</summary>
		public const int StageGroupStars = 30;
		/// <summary>Gold of each battle item, by the client's BattleItemType (BattleItemManager).</summary>
		private static readonly int[] BattleItemGold = { 1000, 1000, 500, 500 };

		private readonly Random adventureRandom_ = new Random(13);

		/// <summary>Records a clear of the stage; the faster of two clears is kept.</summary>
		public void ClearStage(Account account, int stageId, int clearTime)
		{
			int best;
			if (!account.StageClears.TryGetValue(stageId, out best) || clearTime < best)
				account.StageClears[stageId] = clearTime;
		}

		/// <summary>The stars of a clear, as the stage map shows them: 3 within nStarTime00, 2 within nStarTime01, else 1.</summary>
		public int StageStars(int stageId, int clearTime)
		{
			foreach (Dictionary<string, string> row in TableRows("stage_reward"))
			{
				if (IntCell(row, "nStageID") != stageId)
					continue;
				return clearTime <= IntCell(row, "nStarTime00") ? 3 : clearTime <= IntCell(row, "nStarTime01") ? 2 : 1;
			}
			return 0;
		}

		/// <summary>
		/// 40004: every stage the account cleared, as ClientDataManager.SetStageClearHash reads it:
		/// stage_id, clear_time and reward_flag (1 when the star reward of the stage's group was taken).
		/// </summary>
		public JsonNode Request40004(Account account, JsonObject request)
		{
			List<int> stages = new List<int>(account.StageClears.Keys);
			stages.Sort();
			JsonArray list = new JsonArray();
			foreach (int stage in stages)
			{
				list.Add(new JsonObject
				{
					["stage_id"] = stage,
					["clear_time"] = account.StageClears[stage],
					["reward_flag"] = account.StageGroupRewards.Contains(StageGroupOf(stage)) ? 1 : 0,
				});
			}
			return list;
		}

		/// <summary>
		/// 40003: the star reward of StageGroupID, once, when its stages hold 30 stars: a character (or
		/// gear) of the grade its nReward names, sent by mail.
		/// </summary>
		public JsonObject Request40003(Account account, JsonObject request)
		{
			int group = NumberField(request, "StageGroupID");
			List<int> stages = StagesOfGroup(group);
			if (stages == null)
				return Error("no such stage group");
			if (account.StageGroupRewards.Contains(group))
				return Error("reward already taken");
			int stars = 0;
			foreach (int stage in stages)
			{
				int time;
				if (account.StageClears.TryGetValue(stage, out time))
					stars += StageStars(stage, time);
			}
			if (stars < StageGroupStars)
				return Error("not enough stars");
			if (account.Mails.Count >= MailMax)
				return Error("mailbox full");

			int reward = 0;
			foreach (Dictionary<string, string> row in TableRows("stage_groupreward"))
			{
				if (IntCell(row, "nID") == group)
					reward = IntCell(row, "nReward");
			}
			int rewardType;
			int code;
			// The client's ItemType: 73–76 a character of grade 3–6, 82–86 gear of grade 2–6.
			if (reward >= 73 && reward <= 76)
			{
				rewardType = RewardCharacter;
				code = DrawOfGrade("characters", reward - 70, 101, 199);
			}
			else if (reward >= 82 && reward <= 86)
			{
				rewardType = RewardGear;
				code = DrawOfGrade("item", reward - 80, 0, int.MaxValue);
			}
			else
				return Error("unknown reward " + reward);
			if (code == 0)
				return Error("nothing of that grade");

			account.StageGroupRewards.Add(group);
			SendMail(account, MailTypeEvolve, MailItem, string.Empty, 0, rewardType, code);
			return new JsonObject();
		}

		/// <summary>
		/// 40001: enters an adventure with team 1: two swords; each battle item of option_info (the
		/// client's BattleItemType numbers) is paid in gold while the gold lasts, the others are left
		/// out. The reply names the items paid (used_option), their gold (used_gold) and the key the
		/// clear sends back (issue_key); finished missions come with it.
		/// </summary>
		public JsonObject Request40001(Account account, JsonObject request)
		{
			Regenerate(account);
			if (account.Teams[0, 0] == 0)
				return Error("no character in the first slot");
			if (account.Swords < AdventureSwords)
				return Error("not enough swords");
			if (account.Monsters.Count >= CharacterMax)
				return Error("character storage full");
			if (account.UnwornGearCount() >= GearMax)
				return Error("gear storage full");

			account.Swords -= AdventureSwords;
			return PayBattleItems(account, request);
		}

		/// <summary>Pays the battle items of option_info in gold while the gold lasts, leaving the others out, and keys the entry.</summary>
		private JsonObject PayBattleItems(Account account, JsonObject request)
		{
			JsonArray used = new JsonArray();
			int gold = 0;
			JsonArray options = request["option_info"] as JsonArray;
			if (options != null)
			{
				foreach (JsonNode option in options)
				{
					int type;
					if (option == null || !int.TryParse(option.ToString(), out type) || type < 0 || type >= BattleItemGold.Length)
						continue;
					if (account.Gold - gold < BattleItemGold[type])
						continue;
					gold += BattleItemGold[type];
					used.Add(type.ToString());
				}
			}
			account.Gold -= gold;
			account.IssueKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
			return new JsonObject
			{
				["used_option"] = used,
				["used_gold"] = gold,
				["issue_key"] = account.IssueKey,
			};
		}

		/// <summary>The stage ids of a stageselect row's group, or null when there is no such group.</summary>
		private List<int> StagesOfGroup(int group)
		{
			foreach (Dictionary<string, string> row in TableRows("stageselect"))
			{
				if (IntCell(row, "nStageGroupID") != group)
					continue;
				List<int> stages = new List<int>();
				for (int i = 0; i < 10; i++)
				{
					int stage = IntCell(row, string.Format("nStageID{0:D2}", i));
					if (stage > 0)
						stages.Add(stage);
				}
				return stages;
			}
			return null;
		}

		/// <summary>The group of the stageselect row that holds the stage, 0 for none.</summary>
		private int StageGroupOf(int stage)
		{
			foreach (Dictionary<string, string> row in TableRows("stageselect"))
			{
				for (int i = 0; i < 10; i++)
				{
					if (IntCell(row, string.Format("nStageID{0:D2}", i)) == stage)
						return IntCell(row, "nStageGroupID");
				}
			}
			return 0;
		}

		/// <summary>A random row id in [low, high] of the table with that nGrade; 0 when there is none.</summary>
		private int DrawOfGrade(string table, int grade, int low, int high)
		{
			List<int> ids = new List<int>();
			foreach (Dictionary<string, string> row in TableRows(table))
			{
				int id = IntCell(row, "nID");
				if (id >= low && id <= high && IntCell(row, "nGrade") == grade)
					ids.Add(id);
			}
			return ids.Count > 0 ? ids[adventureRandom_.Next(ids.Count)] : 0;
		}
	}
}
