// The server stand-in's tutorial: a new account starts at its first step; the game reports the step
// it moved on to (90002) and the content a step unlocks (90001), and the account keeps both.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The contents the tutorial unlocked (the client's ContentActiveTableManager.ActiveContents).</summary>
		public readonly List<int> Contents = new List<int>();
	}

	public partial class Accounts
	{
		/// <summary>A new account's tutorial step: the first row of data/table/tutorial.txt.</summary>
		public const int FirstTutorialStep = 1;

		/// <summary>90002: keeps the step the game moved on to.</summary>
		public JsonObject Request90002(Account account, JsonObject request)
		{
			account.TutorialStep = NumberField(request, "Step");
			return new JsonObject { ["tutorial_step"] = account.TutorialStep };
		}

		/// <summary>90001: keeps the content the step unlocked and moves the step on by one; answers the contents now open and the step.</summary>
		public JsonObject Request90001(Account account, JsonObject request)
		{
			int content = NumberField(request, "Content");
			if (!account.Contents.Contains(content))
				account.Contents.Add(content);
			account.TutorialStep++;
			return new JsonObject { ["contents"] = new JsonArray(content), ["tutorial_step"] = account.TutorialStep };
		}
	}
}
