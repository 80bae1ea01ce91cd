// The server stand-in's adventure result (40002): a stage won pays the exp and gold of its row of
// data/table/stage_reward.txt to the account (rank exp and gold; each rank gained gives 5 swords)
// and to the team that played (each member's exp), and a reward drawn from the same row: a gear of
// a grade drawn by the row's grade chances, else the row's goods; its clear time is kept
// (Adventure.cs, the stage map's stars). A stage lost pays nothing.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Accounts
	{
		// As the client's ClientDataManager.ItemMaxGrade: the grades of the fProbItem columns.
		private const int GearGradeMax = 6;
		// As the client's ClientDataManager.SowrdTicketLevelUpValue: the swords each rank gained gives.
		private const int RankUpSwords = 5;

		private readonly Random dungeonRandom_ = new Random(40002);

		/// <summary>
		/// 40002: DungeonID, ClearSection (one past the stage's sections when it was won), ClearTime,
		/// MonIDList (a JSON array of the team's monster ids). The reply is {"reward": {Exp, Gold,
		/// RewardType ("Item", "Goods" or "" when lost), RewardCode, RewardCount, reward_id},
		/// "user_info": the goods and rank as the user info has them}.
		/// </summary>
		public JsonObject Request40002(Account account, JsonObject request)
		{
			int stageId = NumberField(request, "DungeonID");
			Dictionary<string, string> stage = TableRows("stage").Find(r => IntCell(r, "nID") == stageId);
			if (stage == null)
				return Error("no such stage");
			Dictionary<string, string> reward = TableRows("stage_reward").Find(r => IntCell(r, "nStageID") == stageId);

			bool won = NumberField(request, "ClearSection") > IntCell(stage, "nSectionNum");
			JsonObject rewardJson = new JsonObject
			{
				["Exp"] = 0,
				["Gold"] = 0,
				["RewardType"] = string.Empty,
				["RewardCode"] = 0,
				["RewardCount"] = 0,
				["reward_id"] = 0,
			};

			if (won && reward != null)
			{
				int exp = IntCell(reward, "nExp");
				int gold = IntCell(reward, "nGold");
				account.Gold += gold;
				Regenerate(account);
				int rank = RankLevel(account.RankExp);
				account.RankExp += exp;
				account.Swords += RankUpSwords * (RankLevel(account.RankExp) - rank);
				foreach (Monster monster in TeamMonsters(account, Field(request, "MonIDList")))
				{
					monster.Exp += exp;
					monster.Level = MonsterLevel(monster);
				}
				rewardJson["Exp"] = exp;
				rewardJson["Gold"] = gold;
				DrawStageReward(account, reward, rewardJson);

				ClearStage(account, stageId, NumberField(request, "ClearTime"));
				MissionProgress(account, CodeClearStage, 1, true);
			}

			Regenerate(account);
			return new JsonObject
			{
				["reward"] = rewardJson,
				["user_info"] = new JsonObject
				{
					["cash"] = account.Cash,
					["point"] = account.Point,
					["gold"] = account.Gold,
					["rank"] = RankLevel(account.RankExp),
					["rank_exp"] = account.RankExp,
					["ticket"] = account.Swords,
					["ticket_charge_diff_time"] = Time(account.SwordTime.AddSeconds(server_.SwordRechargeSeconds)),
				},
			};
		}

		/// <summary>The account's monsters among the ids of the list (a JSON array of ids).</summary>
		private List<Monster> TeamMonsters(Account account, string idList)
		{
			List<Monster> team = new List<Monster>();
			JsonArray ids = null;
			try
			{
				ids = JsonNode.Parse(idList) as JsonArray;
			}
			catch (System.Text.Json.JsonException)
			{
			}
			if (ids == null)
				return team;
			foreach (JsonNode node in ids)
			{
				int id;
				int.TryParse(node.ToString(), out id);
				Monster monster = account.FindMonster(id);
				if (monster != null && !team.Contains(monster))
					team.Add(monster);
			}
			return team;
		}

		/// <summary>
		/// The stage's drawn reward: a grade by the row's chances (fProbItem00 for grade 1 …), then a
		/// gear of that grade from item.txt; when the roll falls past the chances, the row's goods.
		/// </summary>
		private void DrawStageReward(Account account, Dictionary<string, string> reward, JsonObject rewardJson)
		{
			double roll = dungeonRandom_.NextDouble();
			double sum = 0.0;
			int grade = 0;
			for (int i = 0; i < GearGradeMax; i++)
			{
				string cell;
				double chance;
				if (!reward.TryGetValue(string.Format("fProbItem{0:D2}", i), out cell) ||
					!double.TryParse(cell, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out chance))
					continue;
				sum += chance;
				if (roll < sum)
				{
					grade = i + 1;
					break;
				}
			}

			List<int> codes = new List<int>();
			if (grade > 0)
			{
				foreach (Dictionary<string, string> row in TableRows("item"))
				{
					if (IntCell(row, "nGrade") == grade)
						codes.Add(IntCell(row, "nID"));
				}
			}

			if (codes.Count > 0)
			{
				Gear gear = AddGear(account, codes[dungeonRandom_.Next(codes.Count)]);
				rewardJson["RewardType"] = "Item";
				rewardJson["RewardCode"] = gear.Code;
				rewardJson["RewardCount"] = 1;
				rewardJson["reward_id"] = gear.Id;
				return;
			}

			int type = IntCell(reward, "nGoodsType_00");
			int count = IntCell(reward, "nGoodsCount_00");
			if (count <= 0)
				return;
			AddAnyGoods(account, type, count);
			rewardJson["RewardType"] = "Goods";
			rewardJson["RewardCode"] = type;
			rewardJson["RewardCount"] = count;
		}
	}
}
