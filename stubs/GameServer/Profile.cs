// The server stand-in's profile icons: the characters the account has raised to their level cap
// (20002) and changing the icon (20003) to a default icon or one of those characters.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Accounts
	{
		/// <summary>20002: the codes of the account's characters at their level cap, as the JSON array the profile list reads.</summary>
		public JsonNode Request20002(Account account, JsonObject request)
		{
			JsonArray list = new JsonArray();
			foreach (int code in MaxLevelCodes(account))
				list.Add(new JsonObject { ["monster_code"] = code });
			return list;
		}

		/// <summary>20003: sets the profile icon ProfileNumber, a default icon or a character at its level cap.</summary>
		public JsonNode Request20003(Account account, JsonObject request)
		{
			int icon;
			if (!int.TryParse(Field(request, "ProfileNumber"), out icon))
				return Error("bad icon");
			bool allowed = MaxLevelCodes(account).Contains(icon);
			foreach (Dictionary<string, string> row in TableRows("default_icon"))
			{
				if (IntCell(row, "nCharacterID") == icon)
					allowed = true;
			}
			if (!allowed)
				return Error("icon not owned");
			account.ProfileNumber = icon;
			return new JsonObject { ["profile_number"] = icon };
		}

		/// <summary>
		/// Codes of the account's characters whose level reached the client's cap: grade × 10 plus
		/// enchant level × 2 (ClientDataManager.Add_Monster_Info).
		/// </summary>
		private List<int> MaxLevelCodes(Account account)
		{
			Dictionary<int, int> grades = new Dictionary<int, int>();
			foreach (Dictionary<string, string> row in TableRows("characters"))
				grades[IntCell(row, "nID")] = IntCell(row, "nGrade");
			List<int> codes = new List<int>();
			foreach (Monster monster in account.Monsters)
			{
				int grade;
				if (!grades.TryGetValue(monster.Code, out grade) || codes.Contains(monster.Code))
					continue;
				if (monster.Level >= grade * CharacterLevelPerGrade + monster.EnchantLevel * CharacterLevelPerEnchant)
					codes.Add(monster.Code);
			}
			return codes;
		}
	}
}
