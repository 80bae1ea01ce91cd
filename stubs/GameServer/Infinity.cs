// The server stand-in's infinity tower (infinity table): each account's current floor, the entry
// of its floor (51001), the floor moving on after a clear (51002) and the tower info (51003).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Accounts
	{
		/// <summary>The tower's team (team 4).</summary>
		public const int InfinityTeam = 3;

		/// <summary>The infinity.txt row of a floor, or null past the table.</summary>
		private Dictionary<string, string> InfinityRow(int floor)
		{
			foreach (Dictionary<string, string> row in TableRows("infinity"))
			{
				if (IntCell(row, "nID") == floor)
					return row;
			}
			return null;
		}

		/// <summary>51003: the account's floor and its friends (as 20006 lists them, each with its floor).</summary>
		public JsonObject Request51003(Account account, JsonObject request)
		{
			return new JsonObject
			{
				["infinite"] = account.InfinityFloor,
				["friend_list"] = Request20006(account, request),
			};
		}

		/// <summary>51001: enters the account's floor, refused below its open level, past the last floor or with an empty first slot of team 4; pays its battle items as the adventure's and answers an issue key.</summary>
		public JsonObject Request51001(Account account, JsonObject request)
		{
			Dictionary<string, string> row = InfinityRow(account.InfinityFloor);
			if (row == null)
				return Error("no such floor");
			if (RankLevel(account.RankExp) < IntCell(row, "nOpenLevel"))
				return Error("floor not open at this rank");
			if (account.Teams[InfinityTeam, 0] == 0)
				return Error("no character in the first slot");
			return PayBattleItems(account, request);
		}

		/// <summary>51002: the result of the account's floor (its stage, with the entry's issue key); a clear moves the floor on and pays its reward. Answers the floor.</summary>
		public JsonObject Request51002(Account account, JsonObject request)
		{
			Dictionary<string, string> row = InfinityRow(account.InfinityFloor);
			if (row == null || Field(request, "DungeonID") != IntCell(row, "nStageID").ToString())
				return Error("not the current floor");
			if (account.IssueKey == null || Field(request, "IssueKey") != account.IssueKey)
				return Error("no such entry");
			account.IssueKey = null;
			// A clear reports one step past the stage's last section, a loss the step it reached.
			int sections = 0;
			foreach (Dictionary<string, string> stage in TableRows("stage"))
			{
				if (IntCell(stage, "nID") == IntCell(row, "nStageID"))
					sections = IntCell(stage, "nSectionNum");
			}
			int reached;
			if (!int.TryParse(Field(request, "SectionNum"), out reached) || reached <= sections)
				return new JsonObject { ["infinite"] = account.InfinityFloor };
			AddAnyGoods(account, IntCell(row, "nItemType"), IntCell(row, "nItemValue"));
			account.InfinityFloor++;
			return new JsonObject { ["infinite"] = account.InfinityFloor };
		}
	}
}
