// The server stand-in's accounts and sessions, and the requests that read or change an account's
// state: sign-in (10001), nickname (10002), user info (20001), logout (20016), foreground (20022).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Accounts
	{
		/// <summary>The client's sword cap is this plus the rank level (ClientDataManager.Set_Dungeon_Enter_SwordTicket).</summary>
		public const int SwordBaseMax = 4;
		/// <summary>The client's arena ticket cap and refill time (ClientDataManager.ArenaTicketTimer).</summary>
		public const int PvpTicketMax = 10;
		public const int PvpRechargeSeconds = 3600;
		public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

		// A new account's characters (the first three in team 1) and gear (the first worn by the
		// first character, in slot 1).
		private static readonly int[] StartCharacters = { 101, 102, 103, 106 };
		private static readonly int[] StartGear = { 2001, 2002, 2003, 2007, 2013 };

		private readonly Server server_;
		private readonly Dictionary<int, Account> byId_ = new Dictionary<int, Account>();
		private readonly Dictionary<int, Account> byPlatform_ = new Dictionary<int, Account>();
		private int nextAccountId_ = 1;
		private int nextPlatformId_ = 1000001;
		private int nextMonsterId_ = 1;
		private int nextGearId_ = 1;
		// rank.txt rows: rank level and the total exp that ends it.
		private List<KeyValuePair<int, long>> rankTable_;

		public Accounts(Server server)
		{
			server_ = server;
			MakeFriendBots();
		}

		public Account Find(int accountId)
		{
			Account account;
			byId_.TryGetValue(accountId, out account);
			return account;
		}

		/// <summary>The account whose open session the request's AccID and SessionKey name, or null.</summary>
		public Account Session(JsonObject request)
		{
			int id;
			int.TryParse(Field(request, "AccID"), out id);
			Account account = Find(id);
			if (account == null || account.SessionKey == null || account.SessionKey != Field(request, "SessionKey"))
				return null;
			return account;
		}

		/// <summary>10001: signs into the account of a known PlatformID, or makes a new one; opens a new session.</summary>
		public JsonObject Login(JsonObject request)
		{
			string token = Field(request, "Token");
			if (token.Length == 0)
				return Error("no sign-in token");
			int platformId;
			int.TryParse(Field(request, "PlatformID"), out platformId);
			Account account;
			if (!byPlatform_.TryGetValue(platformId, out account))
				account = Create();
			account.Token = token;
			int.TryParse(Field(request, "UserType"), out account.UserType);
			account.SessionKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
			account.LastLoginTime = server_.Now();
			return new JsonObject
			{
				["account_id"] = account.AccountId,
				["session_key"] = account.SessionKey,
				["platform_id"] = account.PlatformId,
				["nickname"] = account.NickName,
			};
		}

		/// <summary>10002: sets the nickname unless it is empty or another account has it.</summary>
		public JsonObject NickName(Account account, JsonObject request)
		{
			string name = Field(request, "NickName");
			if (string.IsNullOrWhiteSpace(name))
				return Error("empty nickname");
			foreach (Account other in byId_.Values)
			{
				if (other != account && other.NickName == name)
					return Error("nickname taken");
			}
			account.NickName = name;
			return new JsonObject { ["nickname"] = name };
		}

		/// <summary>20016: ends the session.</summary>
		public JsonObject Logout(Account account)
		{
			account.SessionKey = null;
			return new JsonObject();
		}

		/// <summary>20022: the swords and arena tickets as they stand now, each with the time of the next one.</summary>
		public JsonObject Foreground(Account account)
		{
			Regenerate(account);
			return new JsonObject
			{
				["ticket"] = account.Swords,
				["ticket_dt"] = Time(account.SwordTime.AddSeconds(server_.SwordRechargeSeconds)),
				["pvp_ticket"] = account.PvpTickets,
				["pvp_ticket_dt"] = Time(account.PvpTicketTime.AddSeconds(PvpRechargeSeconds)),
			};
		}

		/// <summary>20001: the account as ClientDataManager.SetUserHash reads it (plus daily_count and daily_reward for SetDailyReward).</summary>
		public JsonObject UserInfo(Account account)
		{
			Regenerate(account);
			Attend(account);
			PeriodMail(account);
			JsonArray teams = new JsonArray();
			for (int t = 0; t < 4; t++)
			{
				JsonObject team = new JsonObject { ["team_no"] = t + 1 };
				for (int s = 0; s < 3; s++)
					team["monster_id_0" + (s + 1)] = account.Teams[t, s];
				teams.Add(team);
			}
			JsonArray items = new JsonArray();
			foreach (Gear gear in account.Gear)
				items.Add(GearJson(gear));
			JsonArray monsters = new JsonArray();
			foreach (Monster monster in account.Monsters)
				monsters.Add(MonsterJson(account, monster));
			return new JsonObject
			{
				["user_id"] = account.AccountId,
				["cash"] = account.Cash,
				["point"] = account.Point,
				["gold"] = account.Gold,
				["profile_number"] = account.ProfileNumber,
				["rank"] = RankLevel(account.RankExp),
				["rank_exp"] = account.RankExp,
				["ticket"] = account.Swords,
				["ticket_charge_diff_time"] = Time(account.SwordTime.AddSeconds(server_.SwordRechargeSeconds)),
				["sleep_enter"] = account.SleepEnter,
				["sleep_time"] = Time(account.SleepTime),
				["infinite"] = account.InfinityFloor,
				["expedition"] = account.ExpeditionLevel,
				["expedition_count"] = account.ExpeditionResets,
				["free_lottery_char_diff_time"] = Time(account.FreeCharacterTime),
				["free_lottery_item_diff_time"] = Time(account.FreeGearTime),
				["tutorial_step"] = account.TutorialStep,
				["daily_count"] = account.DailyCount,
				["daily_reward"] = TakeDailyReward(account),
				["MonTeam"] = teams,
				["ItemInfo"] = items,
				["MonInfo"] = monsters,
			};
		}

		/// <summary>Brings the account's swords and arena tickets up to now.</summary>
		public void Regenerate(Account account)
		{
			DateTime now = server_.Now();
			Account.Regenerate(ref account.Swords, ref account.SwordTime, SwordMax(account), server_.SwordRechargeSeconds, now);
			Account.Regenerate(ref account.PvpTickets, ref account.PvpTicketTime, PvpTicketMax, PvpRechargeSeconds, now);
		}

		public int SwordMax(Account account)
		{
			return SwordBaseMax + RankLevel(account.RankExp);
		}

		/// <summary>As the client's RankTableManager: the first rank whose exp is above the total; past the table, the last rank.</summary>
		public int RankLevel(long exp)
		{
			if (rankTable_ == null)
				rankTable_ = ReadRankTable(Path.Combine(server_.DataPath, "table", "rank.txt"));
			int level = 1;
			foreach (KeyValuePair<int, long> row in rankTable_)
			{
				level = row.Key;
				if (row.Value > exp)
					break;
			}
			return level;
		}

		/// <summary>A new account with the starting state.</summary>
		private Account Create()
		{
			DateTime now = server_.Now();
			Account account = new Account();
			account.AccountId = nextAccountId_++;
			account.PlatformId = nextPlatformId_++;
			account.Gold = 5000;
			account.Cash = 100;
			account.Point = 20;
			account.ProfileNumber = StartCharacters[0];
			account.TutorialStep = FirstTutorialStep;
			account.SleepTime = now;
			account.FreeCharacterTime = now;
			account.FreeGearTime = now;
			account.SwordTime = now;
			account.Swords = SwordMax(account) - 2;
			account.PvpTicketTime = now;
			account.PvpTickets = PvpTicketMax;
			for (int i = 0; i < StartCharacters.Length; i++)
			{
				Monster monster = AddMonster(account, StartCharacters[i]);
				if (i < 3)
					account.Teams[0, i] = monster.Id;
			}
			for (int i = 0; i < StartGear.Length; i++)
			{
				Gear gear = AddGear(account, StartGear[i]);
				if (i == 0)
				{
					gear.EquipMonsterId = account.Monsters[0].Id;
					gear.Slot = 1;
				}
			}
			StartMails(account);
			byId_[account.AccountId] = account;
			byPlatform_[account.PlatformId] = account;
			return account;
		}

		/// <summary>A new level-1 monster of the code, given to the account.</summary>
		public Monster AddMonster(Account account, int code)
		{
			Monster monster = new Monster();
			monster.Id = nextMonsterId_++;
			monster.Code = code;
			account.Monsters.Add(monster);
			return monster;
		}

		/// <summary>A new gear of the code, given to the account, worn by no one.</summary>
		public Gear AddGear(Account account, int code)
		{
			Gear gear = new Gear();
			gear.Id = nextGearId_++;
			gear.Code = code;
			account.Gear.Add(gear);
			return gear;
		}

		/// <summary>One gear as ClientDataManager.SetGearInfo reads it.</summary>
		public static JsonObject GearJson(Gear gear)
		{
			return new JsonObject
			{
				["item_id"] = gear.Id,
				["item_code"] = gear.Code,
				["item_lv"] = 1,
				["item_exp"] = gear.Exp,
				["equip_monster_id"] = gear.EquipMonsterId,
			};
		}

		/// <summary>One monster as ClientDataManager.SetMonInfo reads it, with the ids of the gear it wears.</summary>
		public static JsonObject MonsterJson(Account account, Monster monster)
		{
			JsonObject mon = new JsonObject { ["monster_id"] = monster.Id, ["monster_code"] = monster.Code };
			for (int slot = 1; slot <= GearEquipMax; slot++)
				mon["equip_0" + slot] = Worn(account, monster.Id, slot);
			mon["passive_slot"] = monster.PassiveSlot;
			mon["level"] = monster.Level;
			mon["exp"] = monster.Exp;
			mon["enchant_level"] = monster.EnchantLevel;
			mon["enchant_point"] = monster.EnchantPoint;
			mon["transcendence"] = monster.Transcendence;
			mon["transcendence_exp"] = monster.TranscendenceExp;
			mon["hp"] = monster.Hp;
			for (int i = 0; i < 4; i++)
				mon["skill_" + (i + 1) + "_level"] = monster.SkillLevels[i];
			return mon;
		}

		private static int Worn(Account account, int monsterId, int slot)
		{
			foreach (Gear gear in account.Gear)
			{
				if (gear.EquipMonsterId == monsterId && gear.Slot == slot)
					return gear.Id;
			}
			return 0;
		}

		private static List<KeyValuePair<int, long>> ReadRankTable(string file)
		{
			List<KeyValuePair<int, long>> rows = new List<KeyValuePair<int, long>>();
			if (!File.Exists(file))
				return rows;
			string[] lines = File.ReadAllLines(file);
			List<string> header = new List<string>(lines[0].Split('\t'));
			int rankColumn = header.IndexOf("nRank");
			int expColumn = header.IndexOf("i64Exp");
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split('\t');
				int rank;
				long exp;
				if (cells.Length > Math.Max(rankColumn, expColumn) && int.TryParse(cells[rankColumn], out rank) && long.TryParse(cells[expColumn], out exp))
					rows.Add(new KeyValuePair<int, long>(rank, exp));
			}
			return rows;
		}

		/// <summary>A reply the server sends with success false.</summary>
		public static JsonObject Error(string text)
		{
			return new JsonObject { ["error"] = text };
		}

		public static string Time(DateTime time)
		{
			return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>A string field of the request, "" when it is missing.</summary>
		public static string Field(JsonObject request, string name)
		{
			JsonNode node = request[name];
			return node == null ? string.Empty : node.ToString();
		}

		/// <summary>
		/// A request of a screen's own: the method Request&lt;pno&gt;(Account, JsonObject) of this
		/// class (each screen's requests stand in a file of their own); an unknown pno is refused.
		/// A request may return a JsonArray where the client reads the message as a JSON array.
		/// </summary>
		public JsonNode Handle(string pno, Account account, JsonObject request)
		{
			System.Reflection.MethodInfo m = GetType().GetMethod("Request" + pno);
			if (m == null)
				return Error("unknown request " + pno);
			return (JsonNode)m.Invoke(this, new object[] { account, request });
		}
	}
}
