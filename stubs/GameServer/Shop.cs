// The server stand-in's shop: the catalogue of every category (60001), with the account's free draw
// times, first cash purchase and running pass; goods bought for gold, jewels, swords or friend
// points, or for cash with the store's receipt (60003); character and gear draws (60002), free once
// a period for the single draw, drawn from the character and item tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>True once the first cash purchase (with its first-buy bonus) has been made.</summary>
		public bool FirstPurchase;
		/// <summary>The running pass (0 for none), when it ends, and the last day its daily jewels were mailed.</summary>
		public int PeriodId;
		public DateTime PeriodEnd;
		public DateTime PeriodMailDay;
		/// <summary>The store orders already granted, so that a receipt counts once.</summary>
		public readonly HashSet<string> PaidOrders = new HashSet<string>();
	}

	/// <summary>One product, as the client's ShopInfo holds it.</summary>
	public class ShopProduct
	{
		public int Id;
		public int Category;
		/// <summary>The client's ItemType of what it gives: goods, or a random character or gear of a grade.</summary>
		public int ItemType;
		public int ItemCount;
		public int BonusCount;
		public int FirstBonusCount;
		/// <summary>The client's ItemType of the price, or PriceCash for the store.</summary>
		public int PriceType;
		public float PriceIos;
		public float PriceAndroid;
		public string AndroidItemId = string.Empty;
		public string IconName = string.Empty;
		public int NameString;
		public int DescString;
		public int BonusString;
		public int GradeString;
		public int SubscriptionDay;
		public int SubscriptionCount;
	}

	public partial class Accounts
	{
		// The client's ShopCategory.
		public const int ShopTermCash = 0;
		public const int ShopCash = 1;
		public const int ShopGold = 2;
		public const int ShopSword = 3;
		public const int ShopCharacter = 4;
		public const int ShopItem = 5;

		/// <summary>The price type of a store (in-app) payment.</summary>
		public const int PriceCash = 1000;

		// The client's ItemType of a random character or gear: any grade, or the grade and above.
		public const int RandomCharacter = 26;
		public const int RandomGear = 27;
		public const int RandomCharacterGrade3 = 73;
		public const int RandomGearGrade4 = 84;

		/// <summary>Hours until the single character or gear draw is free again after a free one.</summary>
		public const int FreeDrawHours = 24;

		/// <summary>The catalogue, in the order each category lists it.</summary>
		public static readonly ShopProduct[] ShopProducts =
		{
			new ShopProduct { Id = 1, Category = ShopTermCash, ItemType = RewardJewel, ItemCount = 300, PriceType = PriceCash, PriceIos = 9.99f, PriceAndroid = 9.99f, AndroidItemId = "premium_pass_30", IconName = "shop_icon_pass", NameString = 1102301, BonusString = 1102302, SubscriptionDay = 30, SubscriptionCount = 30 },
			new ShopProduct { Id = 2, Category = ShopCash, ItemType = RewardJewel, ItemCount = 60, BonusCount = 6, FirstBonusCount = 60, PriceType = PriceCash, PriceIos = 0.99f, PriceAndroid = 0.99f, AndroidItemId = "jewel_60", IconName = "shop_icon_jewel_1", NameString = 1102311, BonusString = 1102312 },
			new ShopProduct { Id = 3, Category = ShopCash, ItemType = RewardJewel, ItemCount = 330, BonusCount = 40, FirstBonusCount = 330, PriceType = PriceCash, PriceIos = 4.99f, PriceAndroid = 4.99f, AndroidItemId = "jewel_330", IconName = "shop_icon_jewel_2", NameString = 1102311, BonusString = 1102312 },
			new ShopProduct { Id = 4, Category = ShopCash, ItemType = RewardJewel, ItemCount = 700, BonusCount = 100, FirstBonusCount = 700, PriceType = PriceCash, PriceIos = 9.99f, PriceAndroid = 9.99f, AndroidItemId = "jewel_700", IconName = "shop_icon_jewel_3", NameString = 1102311, BonusString = 1102312 },
			new ShopProduct { Id = 5, Category = ShopGold, ItemType = RewardGold, ItemCount = 1000, PriceType = RewardJewel, PriceIos = 10, PriceAndroid = 10, IconName = "shop_icon_gold_1", NameString = 1102321, BonusString = 1102312 },
			new ShopProduct { Id = 6, Category = ShopGold, ItemType = RewardGold, ItemCount = 10000, BonusCount = 1000, PriceType = RewardJewel, PriceIos = 90, PriceAndroid = 90, IconName = "shop_icon_gold_2", NameString = 1102321, BonusString = 1102312 },
			new ShopProduct { Id = 7, Category = ShopGold, ItemType = RewardGold, ItemCount = 800, PriceType = RewardSword, PriceIos = 1, PriceAndroid = 1, IconName = "shop_icon_gold_3", NameString = 1102321, BonusString = 1102312 },
			new ShopProduct { Id = 8, Category = ShopSword, ItemType = RewardSword, ItemCount = 5, PriceType = RewardJewel, PriceIos = 20, PriceAndroid = 20, IconName = "shop_icon_sword_1", NameString = 1102331, BonusString = 1102312 },
			new ShopProduct { Id = 9, Category = ShopSword, ItemType = RewardSword, ItemCount = 1, PriceType = RewardPoint, PriceIos = 30, PriceAndroid = 30, IconName = "shop_icon_sword_2", NameString = 1102331, BonusString = 1102312 },
			new ShopProduct { Id = 10, Category = ShopCharacter, ItemType = RandomCharacter, ItemCount = 1, PriceType = RewardJewel, PriceIos = 30, PriceAndroid = 30, IconName = "shop_icon_hire_1", NameString = 1102341, DescString = 1102342, BonusString = 1102343, GradeString = 1102344 },
			new ShopProduct { Id = 11, Category = ShopCharacter, ItemType = RandomCharacter, ItemCount = 10, BonusCount = 1, PriceType = RewardJewel, PriceIos = 270, PriceAndroid = 270, IconName = "shop_icon_hire_2", NameString = 1102345, DescString = 1102342, BonusString = 1102343, GradeString = 1102344 },
			new ShopProduct { Id = 12, Category = ShopCharacter, ItemType = RandomCharacterGrade3, ItemCount = 3, PriceType = RewardPoint, PriceIos = 200, PriceAndroid = 200, IconName = "shop_icon_hire_3", NameString = 1102346, DescString = 1102342, BonusString = 1102343, GradeString = 1102347 },
			new ShopProduct { Id = 13, Category = ShopItem, ItemType = RandomGear, ItemCount = 1, PriceType = RewardGold, PriceIos = 5000, PriceAndroid = 5000, IconName = "shop_icon_gear_1", NameString = 1102351, DescString = 1102352, BonusString = 1102343, GradeString = 1102344 },
			new ShopProduct { Id = 14, Category = ShopItem, ItemType = RandomGear, ItemCount = 10, BonusCount = 1, PriceType = RewardGold, PriceIos = 45000, PriceAndroid = 45000, IconName = "shop_icon_gear_2", NameString = 1102353, DescString = 1102352, BonusString = 1102343, GradeString = 1102344 },
			new ShopProduct { Id = 15, Category = ShopItem, ItemType = RandomGearGrade4, ItemCount = 3, PriceType = RewardJewel, PriceIos = 150, PriceAndroid = 150, IconName = "shop_icon_gear_3", NameString = 1102354, DescString = 1102352, BonusString = 1102343, GradeString = 1102355 },
		};

		private readonly Random shopRandom_ = new Random(60);

		public static ShopProduct FindProduct(int id)
		{
			return Array.Find(ShopProducts, p => p.Id == id);
		}

		/// <summary>
		/// 60001: every category's products (the client opens at the Category asked and switches tabs
		/// without asking again), the account's purchase state and its free draw times.
		/// </summary>
		public JsonNode Request60001(Account account, JsonObject request)
		{
			EndPeriod(account);
			JsonArray list = new JsonArray();
			foreach (ShopProduct product in ShopProducts)
				list.Add(ProductJson(product));
			JsonObject reply = new JsonObject
			{
				["shop_list"] = list,
				["first_purchase"] = account.FirstPurchase ? 1 : 0,
				["period_id"] = account.PeriodId,
				["period_end"] = Time(account.PeriodEnd),
			};
			FreeTimes(account, reply);
			return reply;
		}

		/// <summary>
		/// 60003: goods. A store product takes PayInfo, the store's receipt for that product ({"productId",
		/// "orderId"}, each order once); the others spend their price. Cash adds the jewels with the first-buy
		/// bonus the first time and the plain bonus after; a pass mails its jewels (now, then each day of its
		/// term with the day's first user info) and is refused while one runs. Replies with the goods totals.
		/// </summary>
		public JsonNode Request60003(Account account, JsonObject request)
		{
			int id;
			int.TryParse(Field(request, "ProductID"), out id);
			ShopProduct product = FindProduct(id);
			if (product == null || product.Category == ShopCharacter || product.Category == ShopItem)
				return Error("no such product");
			Regenerate(account);
			EndPeriod(account);
			string order = null;
			if (product.PriceType == PriceCash)
			{
				order = PaidOrder(account, product, Field(request, "PayInfo"));
				if (order == null)
					return Error("unpaid");
				if (product.Category == ShopTermCash && account.PeriodId != 0)
					return Error("a pass is running");
			}
			else if (!Spend(account, product.PriceType, (int)product.PriceAndroid))
				return Error("not enough goods");

			switch (product.Category)
			{
				case ShopTermCash:
					account.PeriodId = product.Id;
					account.PeriodEnd = server_.Now().AddDays(product.SubscriptionDay);
					account.PeriodMailDay = server_.Now().Date;
					SendMail(account, MailTypeCrystal, MailCategoryOf(product.ItemType), string.Empty, 0, product.ItemType, product.ItemCount);
					break;
				case ShopCash:
					AddGoods(account, product.ItemType, product.ItemCount + (account.FirstPurchase ? product.BonusCount : product.FirstBonusCount));
					account.FirstPurchase = true;
					break;
				default:
					AddGoods(account, product.ItemType, product.ItemCount + product.BonusCount);
					break;
			}
			if (order != null)
				account.PaidOrders.Add(order);
			Regenerate(account);
			return GoodsJson(account);
		}

		/// <summary>
		/// 60002: a character or gear draw. IsFree=1 draws the single draw without its price once its free
		/// time has come (refused before), and starts the next period; otherwise the price is spent. Refused
		/// when the storage has no room for the draw and its bonus. The drawn come back as MonInfo or
		/// ItemInfo lists, with the goods totals and the free times.
		/// </summary>
		public JsonNode Request60002(Account account, JsonObject request)
		{
			int id;
			int.TryParse(Field(request, "ProductID"), out id);
			ShopProduct product = FindProduct(id);
			if (product == null || (product.Category != ShopCharacter && product.Category != ShopItem))
				return Error("no such product");
			bool isCharacter = product.Category == ShopCharacter;
			int count = product.ItemCount + product.BonusCount;
			if (isCharacter ? account.Monsters.Count + count > CharacterMax : account.UnwornGearCount() + count > GearMax)
				return Error("storage full");
			Regenerate(account);
			DateTime now = server_.Now();
			if (Field(request, "IsFree") == "1")
			{
				DateTime freeTime = isCharacter ? account.FreeCharacterTime : account.FreeGearTime;
				if (product.ItemCount != 1 || now < freeTime)
					return Error("no free draw until " + Time(freeTime));
				if (isCharacter)
					account.FreeCharacterTime = now.AddHours(FreeDrawHours);
				else
					account.FreeGearTime = now.AddHours(FreeDrawHours);
			}
			else if (!Spend(account, product.PriceType, (int)product.PriceAndroid))
				return Error("not enough goods");

			JsonArray drawn = new JsonArray();
			for (int i = 0; i < count; i++)
			{
				if (isCharacter)
					drawn.Add(MonsterJson(account, AddMonster(account, Draw("characters", product.ItemType, 101, 199))));
				else
					drawn.Add(GearJson(AddGear(account, Draw("item", product.ItemType, 0, int.MaxValue))));
			}
			Regenerate(account);
			JsonObject reply = GoodsJson(account);
			reply[isCharacter ? "MonInfo" : "ItemInfo"] = drawn;
			FreeTimes(account, reply);
			return reply;
		}

		/// <summary>The running pass's jewels of each day since the last mailed, through its last day; called with the user info.</summary>
		public void PeriodMail(Account account)
		{
			if (account.PeriodId == 0)
				return;
			ShopProduct product = FindProduct(account.PeriodId);
			DateTime today = server_.Now().Date;
			while (account.PeriodMailDay < today && account.PeriodMailDay.AddDays(1) < account.PeriodEnd)
			{
				account.PeriodMailDay = account.PeriodMailDay.AddDays(1);
				SendMail(account, MailTypeCrystal, MailCategoryOf(product.ItemType), string.Empty, 0, product.ItemType, product.SubscriptionCount);
			}
			EndPeriod(account);
		}

		private void EndPeriod(Account account)
		{
			if (account.PeriodId != 0 && server_.Now() >= account.PeriodEnd)
				account.PeriodId = 0;
		}

		/// <summary>The order id of a receipt for the product not granted before, or null.</summary>
		private static string PaidOrder(Account account, ShopProduct product, string payInfo)
		{
			if (payInfo.Length == 0)
				return null;
			JsonObject receipt;
			try
			{
				receipt = JsonNode.Parse(payInfo) as JsonObject;
			}
			catch (JsonException)
			{
				return null;
			}
			if (receipt == null || Field(receipt, "productId") != product.AndroidItemId)
				return null;
			string order = Field(receipt, "orderId");
			if (order.Length == 0 || account.PaidOrders.Contains(order))
				return null;
			return order;
		}

		/// <summary>Takes the price in goods of a client ItemType; false, with nothing taken, when there is not enough.</summary>
		private static bool Spend(Account account, int priceType, int price)
		{
			switch (priceType)
			{
				case RewardPoint:
					if (account.Point < price) return false;
					account.Point -= price;
					return true;
				case RewardGold:
					if (account.Gold < price) return false;
					account.Gold -= price;
					return true;
				case RewardSword:
					if (account.Swords < price) return false;
					account.Swords -= price;
					return true;
				case RewardJewel:
					if (account.Cash < price) return false;
					account.Cash -= price;
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// A random row id in [low, high] of the table: for an any-grade draw, grade 1 half the time, 2 three
		/// in ten, 3 one in seven, then 4 and 5; for a draw of a grade and above (73–76, 82–86: the last digit),
		/// evenly among those rows.
		/// </summary>
		private int Draw(string table, int itemType, int low, int high)
		{
			int minGrade = itemType == RandomCharacter || itemType == RandomGear ? 0 : itemType % 10;
			int grade = minGrade;
			if (minGrade == 0)
			{
				int roll = shopRandom_.Next(100);
				grade = roll < 50 ? 1 : roll < 80 ? 2 : roll < 94 ? 3 : roll < 99 ? 4 : 5;
			}
			List<int> ids = new List<int>();
			List<int> any = new List<int>();
			foreach (Dictionary<string, string> row in TableRows(table))
			{
				int id = IntCell(row, "nID");
				if (id < low || id > high)
					continue;
				int rowGrade = IntCell(row, "nGrade");
				if (minGrade == 0 ? rowGrade == grade : rowGrade >= minGrade)
					ids.Add(id);
				any.Add(id);
			}
			if (ids.Count == 0)
				ids = any;
			return ids[shopRandom_.Next(ids.Count)];
		}

		private JsonObject GoodsJson(Account account)
		{
			return new JsonObject
			{
				["cash"] = account.Cash,
				["gold"] = account.Gold,
				["ticket"] = account.Swords,
				["ticket_dt"] = Time(account.SwordTime.AddSeconds(server_.SwordRechargeSeconds)),
				["point"] = account.Point,
			};
		}

		private static void FreeTimes(Account account, JsonObject reply)
		{
			reply["free_lottery_char_diff_time"] = Time(account.FreeCharacterTime);
			reply["free_lottery_item_diff_time"] = Time(account.FreeGearTime);
		}

		private static JsonObject ProductJson(ShopProduct product)
		{
			return new JsonObject
			{
				["product_id"] = product.Id,
				["category"] = product.Category,
				["item_type"] = product.ItemType,
				["item_count"] = product.ItemCount,
				["bonus_count"] = product.BonusCount,
				["first_bonus_count"] = product.FirstBonusCount,
				["price_type"] = product.PriceType,
				["price_ios"] = product.PriceIos.ToString(CultureInfo.InvariantCulture),
				["price_android"] = product.PriceAndroid.ToString(CultureInfo.InvariantCulture),
				["android_item_id"] = product.AndroidItemId,
				["icon_name"] = product.IconName,
				["name_string"] = product.NameString,
				["desc_string"] = product.DescString,
				["bonus_string"] = product.BonusString,
				["grade_string"] = product.GradeString,
				["subscription_day"] = product.SubscriptionDay,
				["subscription_count"] = product.SubscriptionCount,
			};
		}
	}
}
