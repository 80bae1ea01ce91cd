// The character manager's requests: list and info (30001, 30002), power-up (30003), enchant
// (30004), rebirth (30005), evolution (30006), sell (30007), skill-up (30008) and the rune and
// essence counts (30011, 30012). Costs and exp come from the same data tables the client reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Runes, essences and other counted goods, by the client's ItemType number.</summary>
		public readonly Dictionary<int, int> Goods = new Dictionary<int, int>();

		public int GoodsCount(int type)
		{
			int count;
			Goods.TryGetValue(type, out count);
			return count;
		}

		public Monster FindMonster(int id)
		{
			return Monsters.Find(m => m.Id == id);
		}

		public bool InTeam(int monsterId)
		{
			foreach (int id in Teams)
			{
				if (id == monsterId)
					return true;
			}
			return false;
		}

		/// <summary>Takes the monster out of the account: out of every team, its gear taken off.</summary>
		public void RemoveMonster(Monster monster)
		{
			Monsters.Remove(monster);
			for (int t = 0; t < Teams.GetLength(0); t++)
			{
				for (int s = 0; s < Teams.GetLength(1); s++)
				{
					if (Teams[t, s] == monster.Id)
						Teams[t, s] = 0;
				}
			}
			TakeOffGear(monster.Id);
		}

		public void TakeOffGear(int monsterId)
		{
			foreach (Gear gear in Gear)
			{
				if (gear.EquipMonsterId == monsterId)
				{
					gear.EquipMonsterId = 0;
					gear.Slot = 0;
				}
			}
		}
	}

	public partial class Accounts
	{
		// As the client's ClientDataManager: level cap per grade and per enchant, the enchant cap,
		// the top grade, the enchant price per grade and the sale price per grade.
		private const int CharacterLevelPerGrade = 10;
		private const int CharacterLevelPerEnchant = 2;
		private const int CharacterEnchantMax = 5;
		private const int CharacterGradeMax = 6;
		private const int CharacterEnchantGold = 20000;
		private const int CharacterSellGold = 1000;
		private static readonly int[] GoodsRuneTypes = { 31, 32, 33, 131, 132, 133, 231, 232, 233 };
		private static readonly int[] GoodsEssenceTypes = { 36, 37, 38, 136, 137, 138, 236, 237, 238 };

		private CharacterTables characterTables_;

		private CharacterTables CharacterRules
		{
			get
			{
				if (characterTables_ == null)
					characterTables_ = new CharacterTables(Path.Combine(server_.DataPath, "table"));
				return characterTables_;
			}
		}

		/// <summary>30001: every monster, as in the user info.</summary>
		public JsonObject Request30001(Account account, JsonObject request)
		{
			JsonArray list = new JsonArray();
			foreach (Monster monster in account.Monsters)
				list.Add(MonsterJson(account, monster));
			return new JsonObject { ["MonInfo"] = list };
		}

		/// <summary>30002: one monster.</summary>
		public JsonObject Request30002(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			if (monster == null)
				return Error("no such character");
			return new JsonObject { ["MonInfo"] = MonsterJson(account, monster) };
		}

		/// <summary>
		/// 30003: the materials (MaterialList, a JSON array of ids) leave the account and their exp
		/// goes to the target's power-up exp; the gold is the exp times the target's power-up factor.
		/// </summary>
		public JsonObject Request30003(Account account, JsonObject request)
		{
			Monster target = account.FindMonster(NumberField(request, "MonID"));
			if (target == null)
				return Error("no such character");
			List<Monster> materials = new List<Monster>();
			JsonArray ids = JsonNode.Parse(Field(request, "MaterialList")) as JsonArray;
			if (ids != null)
			{
				foreach (JsonNode node in ids)
				{
					int id;
					int.TryParse(node.ToString(), out id);
					Monster material = account.FindMonster(id);
					if (material == null || material == target || materials.Contains(material))
						return Error("bad material");
					materials.Add(material);
				}
			}
			if (materials.Count == 0)
				return Error("no material");
			int grade = CharacterRules.Grade(target.Code);
			if (target.Transcendence >= grade - 1)
				return Error("power-up at its cap");

			int exp = 0;
			JsonArray used = new JsonArray();
			foreach (Monster material in materials)
			{
				int src = CharacterRules.SourceExp(MonsterLevel(material), CharacterRules.Grade(material.Code));
				int add = 0;
				if (material.Code == target.Code)
					add += (int)(src * 1f);
				if (material.Transcendence > 0)
					add += (int)(src * (0.2f * material.Transcendence));
				exp += src + add;
				used.Add(material.Id);
			}
			int gold = (int)(exp * CharacterRules.PowerUpGoldFactor(target.Transcendence));
			if (account.Gold < gold)
				return Error("not enough gold");

			account.Gold -= gold;
			foreach (Monster material in materials)
				account.RemoveMonster(material);
			target.TranscendenceExp += exp;
			target.Transcendence = CharacterRules.PowerUpLevel(target.TranscendenceExp, grade);
			return new JsonObject
			{
				["gold"] = account.Gold,
				["exp"] = exp,
				["MaterialList"] = used,
				["MonInfo"] = MonsterJson(account, target),
			};
		}

		/// <summary>30004: one material of the same character, not in a team, raises the enchant level.</summary>
		public JsonObject Request30004(Account account, JsonObject request)
		{
			Monster target = account.FindMonster(NumberField(request, "MonID"));
			Monster material = account.FindMonster(NumberField(request, "MaterialMonID"));
			if (target == null || material == null || material == target)
				return Error("no such character");
			if (material.Code != target.Code || account.InTeam(material.Id))
				return Error("bad material");
			if (target.EnchantLevel >= CharacterEnchantMax)
				return Error("enchant at its cap");
			int gold = CharacterRules.Grade(target.Code) * CharacterEnchantGold * (target.EnchantLevel + 1);
			if (account.Gold < gold)
				return Error("not enough gold");

			account.Gold -= gold;
			account.RemoveMonster(material);
			target.EnchantLevel++;
			return new JsonObject
			{
				["gold"] = account.Gold,
				["MaterialMonID"] = material.Id,
				["MonInfo"] = MonsterJson(account, target),
			};
		}

		/// <summary>
		/// 30005: a character at its power-up cap and at grade × 10 levels becomes a character of
		/// the next grade and the same type from the collection book, back at level 1; its gear
		/// comes off.
		/// </summary>
		public JsonObject Request30005(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			if (monster == null)
				return Error("no such character");
			int grade = CharacterRules.Grade(monster.Code);
			string refusal = GrowthRefusal(monster, grade);
			if (refusal != null)
				return Error(refusal);
			int code = CharacterRules.RebirthCode(monster.Code);
			if (code == 0)
				return Error("no character of the next grade");
			int gold = CharacterRules.RebirthGold(grade);
			if (account.Gold < gold)
				return Error("not enough gold");

			account.Gold -= gold;
			account.TakeOffGear(monster.Id);
			monster.Code = code;
			monster.Level = 1;
			monster.Exp = 0;
			monster.Transcendence = 0;
			monster.TranscendenceExp = 0;
			monster.EnchantLevel = 0;
			return new JsonObject { ["gold"] = account.Gold, ["MonInfo"] = MonsterJson(account, monster) };
		}

		/// <summary>
		/// 30006: a character with an evolution, at its power-up cap and at grade × 10 levels,
		/// becomes its evolved form for gold and the runes of the evolved form's type.
		/// </summary>
		public JsonObject Request30006(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			if (monster == null)
				return Error("no such character");
			int evolved = CharacterRules.EvolutionCode(monster.Code);
			if (evolved == 0)
				return Error("no evolution");
			int grade = CharacterRules.Grade(monster.Code);
			string refusal = GrowthRefusal(monster, grade);
			if (refusal != null)
				return Error(refusal);
			int gold = CharacterRules.EvolutionGold(grade);
			int rune = CharacterRules.EvolutionRune(grade, CharacterRules.Type(evolved));
			int runes = CharacterRules.EvolutionRuneCount(grade);
			if (account.Gold < gold || account.GoodsCount(rune) < runes)
				return Error("not enough goods");

			account.Gold -= gold;
			account.Goods[rune] = account.GoodsCount(rune) - runes;
			monster.Code = evolved;
			return new JsonObject
			{
				["gold"] = account.Gold,
				["rune_type"] = rune,
				["rune_count"] = account.GoodsCount(rune),
				["MonInfo"] = MonsterJson(account, monster),
			};
		}

		/// <summary>30007: gold by grade; the last character and team members stay.</summary>
		public JsonObject Request30007(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			if (monster == null)
				return Error("no such character");
			if (account.Monsters.Count <= 1)
				return Error("the last character");
			if (account.InTeam(monster.Id))
				return Error("in a team");

			account.Gold += CharacterRules.Grade(monster.Code) * CharacterSellGold;
			account.RemoveMonster(monster);
			return new JsonObject { ["gold"] = account.Gold, ["MonID"] = monster.Id };
		}

		/// <summary>
		/// 30008: SkillNo (from 1) goes up a level, up to the character's level, for the gold or
		/// the essences of its skill_powerup row.
		/// </summary>
		public JsonObject Request30008(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			int slot = NumberField(request, "SkillNo") - 1;
			if (monster == null || slot < 0 || slot >= monster.SkillLevels.Length)
				return Error("no such skill");
			int skillLevel = monster.SkillLevels[slot];
			if (skillLevel >= MonsterLevel(monster))
				return Error("skill at the character's level");
			int materialType, cost;
			if (!CharacterRules.SkillCost(skillLevel, out materialType, out cost))
				return Error("skill at its cap");

			JsonObject reply = new JsonObject();
			if (materialType == 0)
			{
				if (account.Gold < cost)
					return Error("not enough gold");
				account.Gold -= cost;
			}
			else
			{
				int essence = SkillEssenceType(CharacterRules.Type(monster.Code), materialType);
				if (account.GoodsCount(essence) < cost)
					return Error("not enough essences");
				account.Goods[essence] = account.GoodsCount(essence) - cost;
				reply["essence_type"] = essence;
				reply["essence_count"] = account.GoodsCount(essence);
			}
			monster.SkillLevels[slot] = skillLevel + 1;
			reply["gold"] = account.Gold;
			reply["skill_no"] = slot + 1;
			reply["skill_level"] = skillLevel + 1;
			return reply;
		}

		/// <summary>30011: the count of every rune type, none left out.</summary>
		public JsonObject Request30011(Account account, JsonObject request)
		{
			return new JsonObject { ["rune_list"] = GoodsCountList(account, GoodsRuneTypes, "rune_type", "rune_count") };
		}

		/// <summary>30012: the count of every essence type, none left out.</summary>
		public JsonObject Request30012(Account account, JsonObject request)
		{
			return new JsonObject { ["essence_list"] = GoodsCountList(account, GoodsEssenceTypes, "essence_type", "essence_count") };
		}

		/// <summary>Why the character cannot evolve or be reborn yet, or null.</summary>
		private string GrowthRefusal(Monster monster, int grade)
		{
			if (grade >= CharacterGradeMax)
				return "at the top grade";
			if (monster.Transcendence < grade - 1)
				return "power-up below its cap";
			if (MonsterLevel(monster) < grade * CharacterLevelPerGrade)
				return "level too low";
			return null;
		}

		/// <summary>As the client: the level of the accrued exp (the stored level while there is none), up to the cap.</summary>
		private int MonsterLevel(Monster monster)
		{
			int level = monster.Exp == 0 ? monster.Level : CharacterRules.LevelOfExp(monster.Exp);
			int max = CharacterRules.Grade(monster.Code) * CharacterLevelPerGrade + monster.EnchantLevel * CharacterLevelPerEnchant;
			return Math.Min(level, max);
		}

		/// <summary>The essence of a character type (0 power, 1 speed, 2 magic) and a material grade (1 low, 2 mid, 3 high).</summary>
		private static int SkillEssenceType(int characterType, int materialType)
		{
			return 36 + characterType + (materialType - 1) * 100;
		}

		private static JsonArray GoodsCountList(Account account, int[] types, string typeKey, string countKey)
		{
			JsonArray list = new JsonArray();
			foreach (int type in types)
				list.Add(new JsonObject { [typeKey] = type, [countKey] = account.GoodsCount(type) });
			return list;
		}

		private static int NumberField(JsonObject request, string name)
		{
			int value;
			int.TryParse(Field(request, name), out value);
			return value;
		}
	}

	/// <summary>The rows of the data tables the character requests reckon with, read once.</summary>
	public class CharacterTables
	{
		private readonly Dictionary<int, Dictionary<string, string>> characters_;
		private readonly Dictionary<int, Dictionary<string, string>> levels_;
		private readonly Dictionary<int, Dictionary<string, string>> powerUp_;
		private readonly Dictionary<int, Dictionary<string, string>> rebirth_;
		private readonly Dictionary<int, Dictionary<string, string>> evolution_;
		private readonly Dictionary<int, Dictionary<string, string>> skill_;
		private readonly Dictionary<int, Dictionary<string, string>> collection_;

		public CharacterTables(string folder)
		{
			characters_ = Read(Path.Combine(folder, "characters.txt"));
			levels_ = Read(Path.Combine(folder, "server_value.txt"));
			powerUp_ = Read(Path.Combine(folder, "character_powerup.txt"));
			rebirth_ = Read(Path.Combine(folder, "character_rebirth.txt"));
			evolution_ = Read(Path.Combine(folder, "character_evolution.txt"));
			skill_ = Read(Path.Combine(folder, "skill_powerup.txt"));
			collection_ = Read(Path.Combine(folder, "collection_list.txt"));
		}

		public int Grade(int code)
		{
			return Int(characters_, code, "nGrade");
		}

		/// <summary>0 power, 1 speed, 2 magic, as the client's CharacterType.</summary>
		public int Type(int code)
		{
			string type = Cell(characters_, code, "szType");
			return type == "POWER" ? 0 : type == "SPEED" ? 1 : type == "MAGIC" ? 2 : -1;
		}

		/// <summary>As ServerValueTableManager.Get_Level_Exp: the first level whose total exp is above exp; past the table, the last.</summary>
		public int LevelOfExp(long exp)
		{
			int level = 1;
			foreach (int key in levels_.Keys)
			{
				level = key;
				if (Long(levels_, key, "i64Exp") > exp)
					break;
			}
			return level;
		}

		/// <summary>As ServerValueTableManager.Get_Src_Exp: the exp a material of this level and grade gives.</summary>
		public int SourceExp(int level, int grade)
		{
			return Int(levels_, level, string.Format("nSrcExp{0:D2}", grade));
		}

		public float PowerUpGoldFactor(int powerUp)
		{
			float factor;
			float.TryParse(Cell(powerUp_, powerUp, "fGoldFactor"), NumberStyles.Float, CultureInfo.InvariantCulture, out factor);
			return factor;
		}

		/// <summary>As CharacterPowerUpTableManager.GetPowerUpExp: the highest power-up level (up to grade - 1) the exp reaches.</summary>
		public int PowerUpLevel(long exp, int grade)
		{
			int powerUp = 0;
			for (int level = 1; level <= grade - 1; level++)
			{
				if (exp < Long(powerUp_, level, string.Format("i64Exp{0:D2}", grade)))
					break;
				powerUp = level;
			}
			return powerUp;
		}

		public int RebirthGold(int grade)
		{
			return Int(rebirth_, grade, "nRebGold");
		}

		public int EvolutionGold(int grade)
		{
			return Int(rebirth_, grade, "nEvoGold");
		}

		/// <summary>The rune an evolution from this grade takes, by the evolved form's type.</summary>
		public int EvolutionRune(int grade, int type)
		{
			string[] runes = Cell(rebirth_, grade, "szEvoGoods").Split('#');
			int rune = 0;
			if (type >= 0 && type < runes.Length)
				int.TryParse(runes[type], out rune);
			return rune;
		}

		public int EvolutionRuneCount(int grade)
		{
			return Int(rebirth_, grade, "nEvoGoodsValue");
		}

		/// <summary>The evolved form's code, or 0.</summary>
		public int EvolutionCode(int code)
		{
			return Int(evolution_, code, "nEvolution01");
		}

		/// <summary>The first character of the collection book with the same type and the next grade, or 0.</summary>
		public int RebirthCode(int code)
		{
			foreach (Dictionary<string, string> row in collection_.Values)
			{
				int other;
				int.TryParse(row["nCharacterID"], out other);
				if (Type(other) == Type(code) && Grade(other) == Grade(code) + 1)
					return other;
			}
			return 0;
		}

		/// <summary>The skill_powerup row of this skill level: material 0 is gold, 1..3 an essence grade.</summary>
		public bool SkillCost(int skillLevel, out int materialType, out int cost)
		{
			materialType = Int(skill_, skillLevel, "nMaterialType");
			cost = Int(skill_, skillLevel, "nMaterialValue");
			return skill_.ContainsKey(skillLevel);
		}

		// Cell, Int and Long serve the gear tables too.
		internal static string Cell(Dictionary<int, Dictionary<string, string>> table, int key, string column)
		{
			Dictionary<string, string> row;
			string value;
			if (table.TryGetValue(key, out row) && row.TryGetValue(column, out value))
				return value;
			return string.Empty;
		}

		internal static int Int(Dictionary<int, Dictionary<string, string>> table, int key, string column)
		{
			int value;
			int.TryParse(Cell(table, key, column), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		internal static long Long(Dictionary<int, Dictionary<string, string>> table, int key, string column)
		{
			long value;
			long.TryParse(Cell(table, key, column), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		/// <summary>A data table: rows by the key in the first column, cells by column name.</summary>
		private static Dictionary<int, Dictionary<string, string>> Read(string file)
		{
			Dictionary<int, Dictionary<string, string>> rows = new Dictionary<int, Dictionary<string, string>>();
			if (!File.Exists(file))
				return rows;
			string[] lines = File.ReadAllLines(file);
			string[] header = lines[0].Split('\t');
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split('\t');
				int key;
				if (!int.TryParse(cells[0], out key))
					continue;
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int c = 0; c < header.Length && c < cells.Length; c++)
					row[header[c]] = cells[c];
				rows[key] = row;
			}
			return rows;
		}
	}
}
