// Team slots: a character put in a slot of one of the four teams (30010) or taken out (30009).
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Accounts
	{
		/// <summary>The client's Team.Type_Expedition (team_no 2): its fallen members leave it, down to none.</summary>
		private const int ExpeditionTeam = 1;

		/// <summary>
		/// 30010: MonID goes into SlotNo (1..3) of TeamNo (1..4), leaving any other slot of that team;
		/// a character already in the slot leaves the team.
		/// </summary>
		public JsonObject Request30010(Account account, JsonObject request)
		{
			Monster monster = account.FindMonster(NumberField(request, "MonID"));
			int team = NumberField(request, "TeamNo") - 1;
			int slot = NumberField(request, "SlotNo") - 1;
			if (monster == null)
				return Error("no such character");
			if (team < 0 || team >= account.Teams.GetLength(0) || slot < 0 || slot >= account.Teams.GetLength(1))
				return Error("no such slot");
			for (int s = 0; s < account.Teams.GetLength(1); s++)
			{
				if (account.Teams[team, s] == monster.Id)
					account.Teams[team, s] = 0;
			}
			account.Teams[team, slot] = monster.Id;
			return new JsonObject();
		}

		/// <summary>
		/// 30009: MonID (or the one in SlotNo) leaves TeamNo, whichever slot it holds (the client may name a stale one). A
		/// team keeps its last member, but for the expedition's.
		/// </summary>
		public JsonObject Request30009(Account account, JsonObject request)
		{
			int id = NumberField(request, "MonID");
			int team = NumberField(request, "TeamNo") - 1;
			if (team < 0 || team >= account.Teams.GetLength(0))
				return Error("no such team");
			// The dungeon takes a fallen expedition member out by its slot (1..3), naming no MonID.
			int slotNo = NumberField(request, "SlotNo");
			if (Field(request, "MonID").Length == 0 && slotNo >= 1 && slotNo <= account.Teams.GetLength(1))
				id = account.Teams[team, slotNo - 1];
			int slot = -1;
			int members = 0;
			for (int s = 0; s < account.Teams.GetLength(1); s++)
			{
				if (account.Teams[team, s] == 0)
					continue;
				members++;
				if (account.Teams[team, s] == id)
					slot = s;
			}
			if (slot < 0)
				return Error("not in the team");
			if (members == 1 && team != ExpeditionTeam)
				return Error("last team member");
			account.Teams[team, slot] = 0;
			return new JsonObject();
		}
	}
}
