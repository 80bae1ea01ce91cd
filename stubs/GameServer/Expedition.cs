// The server stand-in's expedition (expedition table) and its medal shop (pointshop table): each
// account's marker on the map, its resets, its medals (goods 35), its characters' HP between fights
// and the opponent of its current stage, picked from the other accounts. Requests: info of the
// current stage's opponent (70001), a medal box (70002), the entry (70003), the result (70004), the
// expedition's state (70005), the medal shop's line-up (70006), a purchase (70007), a refresh of the
// line-up (70008) and a reset of the expedition (70009).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The marker the account stands at (expedition.txt nID, from 1).</summary>
		public int ExpeditionLevel = 1;
		/// <summary>Resets of the expedition left today, and the day the resets and the medal shop were last renewed.</summary>
		public int ExpeditionResets = Accounts.ExpeditionResetMax;
		public DateTime ExpeditionDay;
		/// <summary>The current stage's opponent (0: none picked yet) and its members' HP in percent, by monster id.</summary>
		public int ExpeditionOpponent;
		public readonly Dictionary<int, int> ExpeditionEnemyHp = new Dictionary<int, int>();
		/// <summary>The medal shop's line-up (pointshop.txt nID), its slots sold (from 1) and its refreshes today.</summary>
		public int MedalShopRow = 1;
		public readonly HashSet<int> MedalShopSold = new HashSet<int>();
		public int MedalShopResets;
	}

	public partial class Accounts
	{
		/// <summary>The medals' goods type (the client's ItemType.Type_Expedition_Medal).</summary>
		public const int MedalType = 35;
		/// <summary>Expedition resets a day; medal shop refreshes a day (UIExpeditionShop.MAX_RESET_COUNT), each costing this many jewels more.</summary>
		public const int ExpeditionResetMax = 1;
		public const int MedalShopResetMax = 3;
		public const int MedalShopResetJewels = 30;

		private readonly Random expeditionRandom_ = new Random(70);

		private Dictionary<string, string> ExpeditionRow(int id)
		{
			return TableRows("expedition").Find(r => IntCell(r, "nID") == id);
		}

		/// <summary>A new day by the clock gives the resets back and a fresh medal shop line-up.</summary>
		private void RenewExpedition(Account account)
		{
			DateTime today = server_.Now().Date;
			if (account.ExpeditionDay == today)
				return;
			if (account.ExpeditionDay != DateTime.MinValue)
				NextMedalShopRow(account);
			account.ExpeditionDay = today;
			account.ExpeditionResets = ExpeditionResetMax;
			account.MedalShopResets = 0;
		}

		/// <summary>The pointshop.txt row on sale.</summary>
		private Dictionary<string, string> MedalShopLineUp(Account account)
		{
			return TableRows("pointshop").Find(r => IntCell(r, "nID") == account.MedalShopRow);
		}

		private void NextMedalShopRow(Account account)
		{
			List<Dictionary<string, string>> rows = TableRows("pointshop");
			int index = rows.FindIndex(r => IntCell(r, "nID") == account.MedalShopRow);
			account.MedalShopRow = IntCell(rows[(index + 1) % rows.Count], "nID");
			account.MedalShopSold.Clear();
		}

		/// <summary>70005: the marker, the resets left, the best arena score and the medals, as ClientDataManager.Set_Expedition_Info reads them.</summary>
		public JsonObject Request70005(Account account, JsonObject request)
		{
			RenewExpedition(account);
			return new JsonObject
			{
				["expedition"] = account.ExpeditionLevel,
				["expedition_count"] = account.ExpeditionResets,
				["point_max"] = account.ArenaMaxPoint,
				["expedition_medal"] = account.GoodsCount(MedalType),
			};
		}

		/// <summary>
		/// 70001: the opponent of the current stage (ExpeditionID), picked once per stage from the
		/// other accounts: name, profile, rank, point (best arena score), its team's MonInfo (with the
		/// HP it has left) and the ItemInfo of the gear they wear.
		/// </summary>
		public JsonObject Request70001(Account account, JsonObject request)
		{
			Dictionary<string, string> row = ExpeditionRow(account.ExpeditionLevel);
			if (row == null || NumberField(request, "ExpeditionID") != account.ExpeditionLevel || IntCell(row, "nCategory") != 1)
				return Error("not the current stage");
			Account opponent = Find(account.ExpeditionOpponent);
			if (opponent == null)
			{
				// The arena's ranking, whose server accounts get their team first.
				List<Account> others = ArenaRanking();
				others.Remove(account);
				if (others.Count == 0)
					return Error("no opponent");
				opponent = others[expeditionRandom_.Next(others.Count)];
				account.ExpeditionOpponent = opponent.AccountId;
				account.ExpeditionEnemyHp.Clear();
			}
			JsonArray monsters = new JsonArray();
			JsonArray items = new JsonArray();
			foreach (Monster monster in ExpeditionEnemies(opponent))
			{
				int hp;
				JsonObject mon = MonsterJson(opponent, monster);
				mon["hp"] = account.ExpeditionEnemyHp.TryGetValue(monster.Id, out hp) ? hp : 100;
				monsters.Add(mon);
				foreach (Gear gear in opponent.Gear)
				{
					if (gear.EquipMonsterId == monster.Id)
						items.Add(GearJson(gear));
				}
			}
			return new JsonObject
			{
				["user_name"] = opponent.NickName,
				["profile"] = opponent.ProfileNumber,
				["rank"] = RankLevel(opponent.RankExp),
				["point"] = opponent.ArenaMaxPoint,
				["MonInfo"] = monsters,
				["ItemInfo"] = items,
			};
		}

		/// <summary>The opponent's arena team (team 3), or its team 1 when that is empty.</summary>
		private static List<Monster> ExpeditionEnemies(Account opponent)
		{
			List<Monster> team = new List<Monster>();
			foreach (int t in new int[] { ArenaTeam, 0 })
			{
				if (team.Count > 0)
					break;
				for (int s = 0; s < 3; s++)
				{
					Monster monster = opponent.FindMonster(opponent.Teams[t, s]);
					if (monster != null)
						team.Add(monster);
				}
			}
			return team;
		}

		/// <summary>70003: enters the current stage with team 2, refused without a member standing or with full storage; the battle items as the adventure's.</summary>
		public JsonObject Request70003(Account account, JsonObject request)
		{
			Dictionary<string, string> row = ExpeditionRow(account.ExpeditionLevel);
			if (row == null || IntCell(row, "nCategory") != 1 || account.ExpeditionOpponent == 0)
				return Error("not at a stage");
			bool standing = false;
			for (int s = 0; s < 3; s++)
			{
				Monster monster = account.FindMonster(account.Teams[ExpeditionTeam, s]);
				standing |= monster != null && monster.Hp > 0;
			}
			if (!standing)
				return Error("no character in team 2");
			if (account.Monsters.Count >= CharacterMax)
				return Error("character storage full");
			if (account.UnwornGearCount() >= GearMax)
				return Error("gear storage full");
			return PayBattleItems(account, request);
		}

		/// <summary>
		/// 70004: the result of the entered stage (IssueKey): each member's HP left (UserHpInfo) and
		/// the opponent's (EnemyHpInfo) stay for the next fight. A win (Clear "1") pays the stage's
		/// gold (nGold, and fGoldBonus of it for each rank above 1) and a gear, the reward box, and
		/// moves the marker on: get_gold, item_code, reward_id (the gear's id).
		/// </summary>
		public JsonObject Request70004(Account account, JsonObject request)
		{
			Dictionary<string, string> row = ExpeditionRow(account.ExpeditionLevel);
			if (row == null || IntCell(row, "nCategory") != 1 || account.IssueKey == null || Field(request, "IssueKey") != account.IssueKey)
				return Error("no such entry");
			account.IssueKey = null;
			foreach (KeyValuePair<int, int> hp in HpInfo(request, "UserHpInfo"))
			{
				Monster monster = account.FindMonster(hp.Key);
				if (monster != null)
					monster.Hp = hp.Value;
			}
			foreach (KeyValuePair<int, int> hp in HpInfo(request, "EnemyHpInfo"))
				account.ExpeditionEnemyHp[hp.Key] = hp.Value;
			if (Field(request, "Clear") != "1")
				return new JsonObject { ["get_gold"] = 0 };

			int stageGold = IntCell(row, "nGold");
			float bonus;
			float.TryParse(row["fGoldBonus"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out bonus);
			int gold = stageGold + (int)(stageGold * (RankLevel(account.RankExp) - 1) * bonus);
			account.Gold += gold;
			Gear gear = AddGear(account, DrawOfGrade("item", 1, 2001, 2030));
			account.ExpeditionLevel++;
			account.ExpeditionOpponent = 0;
			account.ExpeditionEnemyHp.Clear();
			return new JsonObject { ["get_gold"] = gold, ["item_code"] = gear.Code, ["reward_id"] = gear.Id };
		}

		private static Dictionary<int, int> HpInfo(JsonObject request, string name)
		{
			Dictionary<int, int> hp = new Dictionary<int, int>();
			string text = Field(request, name);
			if (text.Length == 0)
				return hp;
			foreach (KeyValuePair<string, JsonNode> pair in JsonNode.Parse(text).AsObject())
			{
				int id;
				int value;
				if (int.TryParse(pair.Key, out id) && int.TryParse(pair.Value.ToString(), out value))
					hp[id] = Math.Max(0, Math.Min(100, value));
			}
			return hp;
		}

		/// <summary>70002: opens the medal box the marker stands at (ExpeditionID): its medals (nGold) go to the account and the marker moves on. Answers as 70005, with the medals gained.</summary>
		public JsonObject Request70002(Account account, JsonObject request)
		{
			Dictionary<string, string> row = ExpeditionRow(account.ExpeditionLevel);
			if (row == null || NumberField(request, "ExpeditionID") != account.ExpeditionLevel || IntCell(row, "nCategory") != 2)
				return Error("not the current medal box");
			int medals = IntCell(row, "nGold");
			account.Goods[MedalType] = account.GoodsCount(MedalType) + medals;
			account.ExpeditionLevel++;
			JsonObject reply = Request70005(account, request);
			reply["medal"] = medals;
			return reply;
		}

		/// <summary>70009: spends a reset: the marker back to 1, every character's HP full and team 2 empty. Answers as 70005.</summary>
		public JsonObject Request70009(Account account, JsonObject request)
		{
			RenewExpedition(account);
			if (account.ExpeditionResets <= 0)
				return Error("no resets left");
			account.ExpeditionResets--;
			account.ExpeditionLevel = 1;
			account.ExpeditionOpponent = 0;
			account.ExpeditionEnemyHp.Clear();
			foreach (Monster monster in account.Monsters)
				monster.Hp = 100;
			for (int s = 0; s < 3; s++)
				account.Teams[ExpeditionTeam, s] = 0;
			return Request70005(account, request);
		}

		/// <summary>
		/// 70006: the medal shop: product_id (its pointshop.txt row), reset_count (refreshes today),
		/// reset_time (seconds to the next day's line-up), sold_out (one bool a slot) and the medals.
		/// </summary>
		public JsonObject Request70006(Account account, JsonObject request)
		{
			RenewExpedition(account);
			JsonArray sold = new JsonArray();
			int slots = MedalShopLineUp(account)["szType"].Split('#').Length;
			for (int i = 1; i <= slots; i++)
				sold.Add(account.MedalShopSold.Contains(i));
			return new JsonObject
			{
				["product_id"] = account.MedalShopRow,
				["reset_count"] = account.MedalShopResets,
				["reset_time"] = (int)(server_.Now().Date.AddDays(1) - server_.Now()).TotalSeconds,
				["sold_out"] = sold,
				["expedition_medal"] = account.GoodsCount(MedalType),
				["cash"] = account.Cash,
			};
		}

		/// <summary>
		/// 70007: buys slot SlotNo (from 1) of the line-up ProductID for its medals, refused when sold,
		/// short of medals or with full storage; the slot is then sold. Answers the medals, reward_id
		/// (the new character's or gear's id) and the goods totals (item_type, item_count for others).
		/// </summary>
		public JsonObject Request70007(Account account, JsonObject request)
		{
			RenewExpedition(account);
			int slot = NumberField(request, "SlotNo");
			Dictionary<string, string> row = MedalShopLineUp(account);
			string[] types = row["szType"].Split('#');
			if (NumberField(request, "ProductID") != account.MedalShopRow || slot < 1 || slot > types.Length)
				return Error("no such slot");
			if (account.MedalShopSold.Contains(slot))
				return Error("sold out");
			int type = int.Parse(types[slot - 1]);
			int code = int.Parse(row["szCode"].Split('#')[slot - 1]);
			int value = int.Parse(row["szValue"].Split('#')[slot - 1]);
			int price = int.Parse(row["szPrice"].Split('#')[slot - 1]);
			if (account.GoodsCount(MedalType) < price)
				return Error("not enough medals");
			if (type == 1 && account.Monsters.Count >= CharacterMax)
				return Error("character storage full");
			if (type == 2 && account.UnwornGearCount() >= GearMax)
				return Error("gear storage full");
			account.Goods[MedalType] -= price;
			account.MedalShopSold.Add(slot);
			JsonObject reply = new JsonObject { ["reward_id"] = 0 };
			if (type == 1)
				reply["reward_id"] = AddMonster(account, code).Id;
			else if (type == 2)
				reply["reward_id"] = AddGear(account, code + 1).Id;
			else if (!AddGoods(account, code, value))
			{
				account.Goods[code] = account.GoodsCount(code) + value;
				reply["item_type"] = code;
				reply["item_count"] = account.Goods[code];
			}
			reply["expedition_medal"] = account.GoodsCount(MedalType);
			reply["cash"] = account.Cash;
			reply["gold"] = account.Gold;
			reply["ticket"] = account.Swords;
			reply["point"] = account.Point;
			return reply;
		}

		/// <summary>70008: refreshes the line-up for 30 jewels times the refreshes so far plus one, up to three a day; answers as 70006.</summary>
		public JsonObject Request70008(Account account, JsonObject request)
		{
			RenewExpedition(account);
			int cost = MedalShopResetJewels * (account.MedalShopResets + 1);
			if (account.MedalShopResets >= MedalShopResetMax)
				return Error("no refreshes left");
			if (account.Cash < cost)
				return Error("not enough jewels");
			account.Cash -= cost;
			account.MedalShopResets++;
			NextMedalShopRow(account);
			return Request70006(account, request);
		}
	}
}
