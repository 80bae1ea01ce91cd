// The gear requests: the list and one gear (31001, 31002), equip and release (31003, 31004),
// power-up (31005), compose (31006), promote (31007), option change (31008) and sale (31009).
// Costs, exp and codes come from the same data tables the client reads.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using static GameServer.CharacterTables;

namespace GameServer
{
	public partial class Account
	{
		public Gear FindGear(int id)
		{
			return Gear.Find(g => g.Id == id);
		}

		/// <summary>The gear no one wears: what the client's gear storage counts.</summary>
		public int UnwornGearCount()
		{
			return Gear.FindAll(g => g.EquipMonsterId == 0).Count;
		}
	}

	public partial class Accounts
	{
		// As the client: the top awakening level and the equip slots (ClientDataManager), the most
		// materials of a power-up (PowerUpAddMax), the sale price per grade (UIGearSellFrame) and the
		// jewels per grade of an option change (UIGearOptionChangeFrame).
		private const int GearAwakeMax = 9;
		private const int GearEquipMax = 6;
		private const int GearPowerUpMaterialMax = 9;
		private const int GearSellGold = 300;
		private const int GearOptionChangeJewels = 20;

		private readonly Random gearRandom_ = new Random(12);
		private GearTables gearTables_;

		private GearTables GearRules
		{
			get
			{
				if (gearTables_ == null)
					gearTables_ = new GearTables(TableRows("item"), TableRows("item_upgrade"), TableRows("item_advance"));
				return gearTables_;
			}
		}

		/// <summary>31001: every gear, as in the user info.</summary>
		public JsonObject Request31001(Account account, JsonObject request)
		{
			JsonArray list = new JsonArray();
			foreach (Gear gear in account.Gear)
				list.Add(GearJson(gear));
			return new JsonObject { ["ItemInfo"] = list };
		}

		/// <summary>31002: one gear.</summary>
		public JsonObject Request31002(Account account, JsonObject request)
		{
			Gear gear = account.FindGear(NumberField(request, "ItemID"));
			if (gear == null)
				return Error("no such gear");
			return new JsonObject { ["ItemInfo"] = GearJson(gear) };
		}

		/// <summary>
		/// 31003: the character (MonID) puts on the gear in the slot of its type (SlotNo, the client's
		/// item type + 1). Gear of the same type comes off, when the storage has room for it; else a
		/// free slot is needed, one per ten character levels.
		/// </summary>
		public JsonObject Request31003(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			Gear gear = account.FindGear(NumberField(request, "ItemID"));
			if (monster == null || gear == null)
				return Error("no such character or gear");
			int type = GearRules.Type(gear.Code);
			if (NumberField(request, "SlotNo") != type + 1)
				return Error("wrong slot");
			if (gear.EquipMonsterId != 0)
				return Error("the gear is worn");

			Gear same = account.Gear.Find(g => g.EquipMonsterId == monster.Id && GearRules.Type(g.Code) == type);
			if (same != null)
			{
				if (account.UnwornGearCount() >= GearMax)
					return Error("gear storage full");
				same.EquipMonsterId = 0;
				same.Slot = 0;
			}
			else if (account.Gear.FindAll(g => g.EquipMonsterId == monster.Id).Count >= GearEquipLimit(monster))
			{
				return Error("every gear slot of the level is in use");
			}

			gear.EquipMonsterId = monster.Id;
			gear.Slot = type;
			return new JsonObject
			{
				["MonID"] = monster.Id,
				["SlotNo"] = type + 1,
				["ItemID"] = gear.Id,
				["ReleaseItemID"] = same == null ? 0 : same.Id,
			};
		}

		/// <summary>31004: the character takes the gear off, when the storage has room for it.</summary>
		public JsonObject Request31004(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			Gear gear = account.FindGear(NumberField(request, "ItemID"));
			if (monster == null || gear == null || gear.EquipMonsterId != monster.Id)
				return Error("the character does not wear the gear");
			if (account.UnwornGearCount() >= GearMax)
				return Error("gear storage full");

			gear.EquipMonsterId = 0;
			gear.Slot = 0;
			return new JsonObject { ["MonID"] = monster.Id, ["SlotNo"] = GearRules.Type(gear.Code) + 1, ["ItemID"] = gear.Id };
		}

		/// <summary>
		/// 31005: the materials (MaterialList, a JSON array of ids of gear no one wears) leave the
		/// account and their awakening exp goes to the gear; the gold is the same number as the exp.
		/// </summary>
		public JsonObject Request31005(Account account, JsonObject request)
		{
			Gear target = account.FindGear(NumberField(request, "ItemID"));
			if (target == null)
				return Error("no such gear");
			if (GearRules.AwakeLevel(target.Exp) >= GearAwakeMax)
				return Error("power-up at its cap");
			List<Gear> materials = new List<Gear>();
			JsonArray ids = JsonNode.Parse(Field(request, "MaterialList")) as JsonArray;
			if (ids != null)
			{
				foreach (JsonNode node in ids)
				{
					int id;
					int.TryParse(node.ToString(), out id);
					Gear material = account.FindGear(id);
					if (material == null || material == target || material.EquipMonsterId != 0 || materials.Contains(material))
						return Error("bad material");
					materials.Add(material);
				}
			}
			if (materials.Count == 0 || materials.Count > GearPowerUpMaterialMax)
				return Error("no material");

			int exp = 0;
			JsonArray used = new JsonArray();
			foreach (Gear material in materials)
			{
				exp += GearRules.ExpPoint(material.Code, material.Exp);
				used.Add(material.Id);
			}
			if (account.Gold < exp)
				return Error("not enough gold");

			account.Gold -= exp;
			foreach (Gear material in materials)
				account.Gear.Remove(material);
			target.Exp += exp;
			return new JsonObject
			{
				["gold"] = account.Gold,
				["exp"] = exp,
				["MaterialList"] = used,
				["ItemInfo"] = GearJson(target),
			};
		}

		/// <summary>
		/// 31006: two fully awakened gears (the material, MaterialItemID, worn by no one) make the
		/// gear (ItemID) one of the next grade and its type, back at awakening 0, for the fusion gold
		/// of its grade.
		/// </summary>
		public JsonObject Request31006(Account account, JsonObject request)
		{
			Gear gear = account.FindGear(NumberField(request, "ItemID"));
			Gear material = account.FindGear(NumberField(request, "MaterialItemID"));
			if (gear == null || material == null || material == gear)
				return Error("no such gear");
			if (material.EquipMonsterId != 0)
				return Error("the material is worn");
			if (GearRules.AwakeLevel(gear.Exp) < GearAwakeMax || GearRules.AwakeLevel(material.Exp) < GearAwakeMax)
				return Error("not fully awakened");
			int code = GearRules.NextGradeCode(gear.Code);
			if (code == 0)
				return Error("no gear of the next grade");
			int gold = GearRules.FusionGold(GearRules.Grade(gear.Code));
			if (account.Gold < gold)
				return Error("not enough gold");

			account.Gold -= gold;
			account.Gear.Remove(material);
			gear.Code = code;
			gear.Exp = 0;
			return new JsonObject
			{
				["gold"] = account.Gold,
				["item_code"] = code,
				["MaterialItemID"] = material.Id,
				["ItemInfo"] = GearJson(gear),
			};
		}

		/// <summary>
		/// 31007: a fully awakened gear becomes one of the next grade and its type, back at awakening
		/// 0, for the gold and the runes of its grade's item_advance row.
		/// </summary>
		public JsonObject Request31007(Account account, JsonObject request)
		{
			Gear gear = account.FindGear(NumberField(request, "ItemID"));
			if (gear == null)
				return Error("no such gear");
			if (GearRules.AwakeLevel(gear.Exp) < GearAwakeMax)
				return Error("not fully awakened");
			int code = GearRules.NextGradeCode(gear.Code);
			if (code == 0)
				return Error("no gear of the next grade");
			int grade = GearRules.Grade(gear.Code);
			int gold = GearRules.UpgradeGold(grade);
			int count = GearRules.MaterialValue(grade);
			int[] runes = GearRules.MaterialTypes(grade);
			if (account.Gold < gold)
				return Error("not enough gold");
			foreach (int rune in runes)
			{
				if (account.GoodsCount(rune) < count)
					return Error("not enough runes");
			}

			account.Gold -= gold;
			JsonArray runeList = new JsonArray();
			foreach (int rune in runes)
			{
				account.Goods[rune] = account.GoodsCount(rune) - count;
				runeList.Add(new JsonObject { ["rune_type"] = rune, ["rune_count"] = account.GoodsCount(rune) });
			}
			gear.Code = code;
			gear.Exp = 0;
			return new JsonObject
			{
				["gold"] = account.Gold,
				["item_code"] = code,
				["rune_list"] = runeList,
				["ItemInfo"] = GearJson(gear),
			};
		}

		/// <summary>
		/// 31008: the gear's third option is drawn again: it becomes another code of the same grade,
		/// type, shape and first two options, for jewels by grade. Its awakening stays.
		/// </summary>
		public JsonObject Request31008(Account account, JsonObject request)
		{
			Gear gear = account.FindGear(NumberField(request, "ItemID"));
			if (gear == null)
				return Error("no such gear");
			int jewels = GearRules.Grade(gear.Code) * GearOptionChangeJewels;
			if (account.Cash < jewels)
				return Error("not enough jewels");
			List<int> codes = GearRules.OptionVariants(gear.Code);
			if (codes.Count == 0)
				return Error("no other option");

			account.Cash -= jewels;
			gear.Code = codes[gearRandom_.Next(codes.Count)];
			return new JsonObject
			{
				["cash"] = account.Cash,
				["item_code"] = gear.Code,
				["ItemInfo"] = GearJson(gear),
			};
		}

		/// <summary>31009: gold by grade for a gear no one wears.</summary>
		public JsonObject Request31009(Account account, JsonObject request)
		{
			Gear gear = account.FindGear(NumberField(request, "ItemID"));
			if (gear == null)
				return Error("no such gear");
			if (gear.EquipMonsterId != 0)
				return Error("the gear is worn");

			account.Gold += GearRules.Grade(gear.Code) * GearSellGold;
			account.Gear.Remove(gear);
			return new JsonObject { ["gold"] = account.Gold, ["ItemID"] = gear.Id };
		}

		/// <summary>As the client's gear screens: one slot, and one more per ten levels, up to the slot count.</summary>
		private int GearEquipLimit(Monster monster)
		{
			return Math.Max(1, Math.Min(1 + MonsterLevel(monster) / 10, GearEquipMax));
		}
	}

	/// <summary>The rows of the gear tables (item, item_upgrade, item_advance) the gear requests reckon with.</summary>
	public class GearTables
	{
		private readonly Dictionary<int, Dictionary<string, string>> items_ = new Dictionary<int, Dictionary<string, string>>();
		private readonly Dictionary<int, Dictionary<string, string>> upgrade_ = new Dictionary<int, Dictionary<string, string>>();
		private readonly Dictionary<int, Dictionary<string, string>> advance_ = new Dictionary<int, Dictionary<string, string>>();
		private readonly List<int> itemIds_ = new List<int>();
		private int maxAwake_;

		public GearTables(List<Dictionary<string, string>> items, List<Dictionary<string, string>> upgrade, List<Dictionary<string, string>> advance)
		{
			foreach (Dictionary<string, string> row in items)
			{
				items_[Accounts.IntCell(row, "nID")] = row;
				itemIds_.Add(Accounts.IntCell(row, "nID"));
			}
			itemIds_.Sort();
			foreach (Dictionary<string, string> row in upgrade)
			{
				upgrade_[Accounts.IntCell(row, "nID")] = row;
				maxAwake_ = Math.Max(maxAwake_, Accounts.IntCell(row, "nID"));
			}
			foreach (Dictionary<string, string> row in advance)
				advance_[Accounts.IntCell(row, "nID")] = row;
		}

		public int Grade(int code)
		{
			return Int(items_, code, "nGrade");
		}

		/// <summary>The client's ItemTableManager.ItemType: the attribute, 1 light … 6 water, one equip slot each.</summary>
		public int Type(int code)
		{
			return Int(items_, code, "nType");
		}

		/// <summary>As ItemUpgradeTableManager.GetAwakeExp: the highest level whose total exp the gear's exp reaches.</summary>
		public int AwakeLevel(long exp)
		{
			int level = 0;
			for (int l = 1; l <= maxAwake_; l++)
			{
				if (exp < Long(upgrade_, l, "i64Exp"))
					break;
				level = l;
			}
			return level;
		}

		/// <summary>As ItemUpgradeTableManager.GetAwakeExpPoint: the exp a gear gives as material, by its awakening and grade.</summary>
		public int ExpPoint(int code, long exp)
		{
			int grade = Grade(code);
			if (grade < 1)
				return 0;
			return Int(upgrade_, AwakeLevel(exp), string.Format("nExpPoint{0:D2}", grade));
		}

		/// <summary>The first code of the next grade and the same type, or 0.</summary>
		public int NextGradeCode(int code)
		{
			foreach (int id in itemIds_)
			{
				if (Grade(id) == Grade(code) + 1 && Type(id) == Type(code))
					return id;
			}
			return 0;
		}

		/// <summary>The codes of the same grade, type, shape and first two options whose third option differs.</summary>
		public List<int> OptionVariants(int code)
		{
			List<int> codes = new List<int>();
			foreach (int id in itemIds_)
			{
				if (id == code)
					continue;
				bool same = true;
				foreach (string column in new string[] { "nGrade", "nType", "nShape", "nOption01", "fValue01", "nOption02", "fValue02" })
					same = same && Cell(items_, id, column) == Cell(items_, code, column);
				if (same && (Cell(items_, id, "nOption03") != Cell(items_, code, "nOption03") || Cell(items_, id, "fValue03") != Cell(items_, code, "fValue03")))
					codes.Add(id);
			}
			return codes;
		}

		public int FusionGold(int grade)
		{
			return Int(advance_, grade, "nFusionGold");
		}

		public int UpgradeGold(int grade)
		{
			return Int(advance_, grade, "nUpgradeGold");
		}

		/// <summary>The runes a promotion from this grade takes, MaterialValue of each.</summary>
		public int[] MaterialTypes(int grade)
		{
			List<int> types = new List<int>();
			foreach (string cell in Cell(advance_, grade, "szMaterialType").Split('#'))
			{
				int type;
				if (int.TryParse(cell, out type))
					types.Add(type);
			}
			return types.ToArray();
		}

		public int MaterialValue(int grade)
		{
			return Int(advance_, grade, "nMaterialValue");
		}
	}
}
