// The server stand-in's mailbox: a new account's first mails, the list (20004) and claiming one
// mail (20005), which grants its reward to the account and removes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The mails waiting to be claimed, oldest first.</summary>
		public readonly List<Mail> Mails = new List<Mail>();
		public int NextMailId = 1;
	}

	public class Mail
	{
		public int Id;
		/// <summary>What it was sent for: the client's ClientDataManager.MAIL_TYPE.</summary>
		public int Type;
		/// <summary>The client's MailCategory: 1 swords, 2 points, 3 items, 4 gifts.</summary>
		public int Category;
		public string SenderName = string.Empty;
		/// <summary>The sender's profile icon (a character code), 0 for none.</summary>
		public int SenderProfile;
		/// <summary>The client's ItemType of the reward.</summary>
		public int RewardType;
		/// <summary>The amount of goods, or the character or gear code.</summary>
		public int RewardCount;
	}

	public partial class Accounts
	{
		/// <summary>The client's mailbox cap (ClientDataManager.OwnMailMax); the character and gear caps are CharacterMax and GearMax.</summary>
		public const int MailMax = 100;

		// The client's MailCategory.
		public const int MailSword = 1;
		public const int MailPoint = 2;
		public const int MailItem = 3;
		public const int MailGift = 4;

		// The client's ItemType values a mail can carry.
		public const int RewardPoint = 1;
		public const int RewardGold = 2;
		public const int RewardSword = 3;
		public const int RewardJewel = 4;
		public const int RewardCharacter = 21;
		public const int RewardGear = 22;

		// The client's ItemType of the character and gear boxes: low grade, mid grade, high grade, evolution material (and the special gear box).
		public const int BoxCharacterLow = 61;
		public const int BoxCharacterMid = 62;
		public const int BoxCharacterHigh = 63;
		public const int BoxCharacterNonEvo = 64;
		public const int BoxGearLow = 65;
		public const int BoxGearMid = 66;
		public const int BoxGearHigh = 67;
		public const int BoxGearNonEvo = 68;
		public const int BoxGearSpecial = 69;

		private readonly Random mailRandom_ = new Random(61);

		// The client's ClientDataManager.MAIL_TYPE values the server sends.
		public const int MailTypeDaily = 111;
		public const int MailTypeWeekly = 112;
		public const int MailTypeSwordFriend = 124;
		public const int MailTypeSwordRegister = 125;
		public const int MailTypeSeal = 127;
		public const int MailTypeEvolve = 128;
		public const int MailTypePoint = 131;
		public const int MailTypePointAds = 132;
		public const int MailTypeCrystal = 201;
		public const int MailTypeCrystalEvent = 202;

		/// <summary>Puts a mail in the account's box; a full box takes no more.</summary>
		public void SendMail(Account account, int type, int category, string sender, int senderProfile, int rewardType, int rewardCount)
		{
			if (account.Mails.Count >= MailMax)
				return;
			Mail mail = new Mail();
			mail.Id = account.NextMailId++;
			mail.Type = type;
			mail.Category = category;
			mail.SenderName = sender;
			mail.SenderProfile = senderProfile;
			mail.RewardType = rewardType;
			mail.RewardCount = rewardCount;
			account.Mails.Add(mail);
		}

		/// <summary>A new account's mails: a few of each category.</summary>
		private void StartMails(Account account)
		{
			SendMail(account, MailTypeSwordRegister, MailSword, string.Empty, 0, RewardSword, 2);
			SendMail(account, MailTypeSwordFriend, MailSword, "Mina", 102, RewardSword, 1);
			SendMail(account, MailTypePoint, MailPoint, "Mina", 102, RewardPoint, 10);
			SendMail(account, MailTypePointAds, MailPoint, string.Empty, 0, RewardPoint, 5);
			SendMail(account, MailTypeEvolve, MailItem, string.Empty, 0, RewardCharacter, 104);
			SendMail(account, MailTypeSeal, MailItem, string.Empty, 0, RewardGear, 2008);
			SendMail(account, MailTypeCrystal, MailGift, string.Empty, 0, RewardJewel, 50);
			SendMail(account, MailTypeWeekly, MailGift, string.Empty, 0, RewardGold, 1000);
			SendMail(account, MailTypeCrystalEvent, MailGift, string.Empty, 0, RewardCharacter, 105);
		}

		/// <summary>20004: every mail, as the JSON array ClientDataManager.SetMailHash reads.</summary>
		public JsonNode Request20004(Account account, JsonObject request)
		{
			JsonArray list = new JsonArray();
			foreach (Mail mail in account.Mails)
			{
				list.Add(new JsonObject
				{
					["mail_id"] = mail.Id,
					["mail_type"] = mail.Type,
					["category"] = mail.Category,
					["send_nick"] = mail.SenderName,
					["send_profile"] = mail.SenderProfile,
					["reward_id"] = mail.RewardType,
					["reward_count"] = mail.RewardCount,
				});
			}
			return list;
		}

		/// <summary>
		/// 20005: claims the mail MailID. A character or gear, or one drawn from a box, comes back as
		/// MonInfo or ItemInfo (refused when that storage is full); goods are added. The reply always
		/// carries the goods totals (cash, gold, ticket, point) as ClientDataManager.SetGoods reads them.
		/// </summary>
		public JsonNode Request20005(Account account, JsonObject request)
		{
			int id;
			int.TryParse(Field(request, "MailID"), out id);
			Mail mail = account.Mails.Find(m => m.Id == id);
			if (mail == null)
				return Error("no such mail");
			Regenerate(account);
			JsonObject reply = new JsonObject();
			switch (mail.RewardType)
			{
				case RewardCharacter:
					if (account.Monsters.Count >= CharacterMax)
						return Error("character storage full");
					reply["MonInfo"] = MonsterJson(account, AddMonster(account, mail.RewardCount));
					break;
				case RewardGear:
					if (account.UnwornGearCount() >= GearMax)
						return Error("gear storage full");
					reply["ItemInfo"] = GearJson(AddGear(account, mail.RewardCount));
					break;
				case BoxCharacterLow:
				case BoxCharacterMid:
				case BoxCharacterHigh:
				case BoxCharacterNonEvo:
					if (account.Monsters.Count >= CharacterMax)
						return Error("character storage full");
					reply["MonInfo"] = MonsterJson(account, AddMonster(account, DrawFromBox("characters", mail.RewardType, 101, 199)));
					break;
				case BoxGearLow:
				case BoxGearMid:
				case BoxGearHigh:
				case BoxGearNonEvo:
				case BoxGearSpecial:
					if (account.UnwornGearCount() >= GearMax)
						return Error("gear storage full");
					reply["ItemInfo"] = GearJson(AddGear(account, DrawFromBox("item", mail.RewardType, 0, int.MaxValue)));
					break;
				default:
					if (!AddGoods(account, mail.RewardType, mail.RewardCount))
						return Error("unknown reward " + mail.RewardType);
					break;
			}
			account.Mails.Remove(mail);
			reply["cash"] = account.Cash;
			reply["gold"] = account.Gold;
			reply["ticket"] = account.Swords;
			reply["point"] = account.Point;
			return reply;
		}

		/// <summary>The mail category a reward goes to: swords, points, characters and gear (items), other goods (gifts).</summary>
		public static int MailCategoryOf(int rewardType)
		{
			switch (rewardType)
			{
				case RewardSword: return MailSword;
				case RewardPoint: return MailPoint;
				case RewardCharacter:
				case RewardGear: return MailItem;
				default: return MailGift;
			}
		}

		/// <summary>The rows of data/table/&lt;name&gt;.txt, each a column name → cell map (empty when there is no file).</summary>
		public List<Dictionary<string, string>> TableRows(string name)
		{
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			string file = Path.Combine(server_.DataPath, "table", name + ".txt");
			if (!File.Exists(file))
				return rows;
			string[] lines = File.ReadAllLines(file);
			string[] header = lines[0].Split('\t');
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0)
					continue;
				string[] cells = lines[i].Split('\t');
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int c = 0; c < header.Length && c < cells.Length; c++)
					row[header[c]] = cells[c];
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>An int cell of a table row, 0 when missing.</summary>
		public static int IntCell(Dictionary<string, string> row, string column)
		{
			string cell;
			int value;
			if (row.TryGetValue(column, out cell) && int.TryParse(cell, out value))
				return value;
			return 0;
		}

		/// <summary>
		/// A random row id in [low, high] of the table whose nGrade the box gives: grade 1–2 (low), 3
		/// (mid), 4–5 (high), 1 (evolution material), 5 (special); the first id in range when none has it.
		/// </summary>
		private int DrawFromBox(string table, int box, int low, int high)
		{
			int min;
			int max;
			switch (box)
			{
				case BoxCharacterLow: case BoxGearLow: min = 1; max = 2; break;
				case BoxCharacterMid: case BoxGearMid: min = 3; max = 3; break;
				case BoxCharacterHigh: case BoxGearHigh: min = 4; max = 5; break;
				case BoxGearSpecial: min = 5; max = 5; break;
				default: min = 1; max = 1; break;
			}
			List<int> ids = new List<int>();
			int first = 0;
			foreach (Dictionary<string, string> row in TableRows(table))
			{
				int id = IntCell(row, "nID");
				if (id < low || id > high)
					continue;
				if (first == 0)
					first = id;
				int grade = IntCell(row, "nGrade");
				if (grade >= min && grade <= max)
					ids.Add(id);
			}
			return ids.Count > 0 ? ids[mailRandom_.Next(ids.Count)] : first;
		}

		/// <summary>Adds goods of a client ItemType; false for a type the account does not keep.</summary>
		public bool AddGoods(Account account, int itemType, int count)
		{
			switch (itemType)
			{
				case RewardPoint: account.Point += count; return true;
				case RewardGold: account.Gold += count; return true;
				case RewardSword: account.Swords += count; return true;
				case RewardJewel: account.Cash += count; return true;
				default: return false;
			}
		}

		/// <summary>Adds goods of any client ItemType: those AddGoods keeps in their own fields, the others (runes, essences, …) in Goods.</summary>
		public void AddAnyGoods(Account account, int itemType, int count)
		{
			if (!AddGoods(account, itemType, count))
				account.Goods[itemType] = account.GoodsCount(itemType) + count;
		}
	}
}
