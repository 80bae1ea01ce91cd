/*
 * Tests chat end to end between two sides: the game client, driven through a Shell, and a second
 * account that OtherUser plays over a raw TCP connection to the chat server at the game server's
 * port plus one, one JSON object per line. Each test enters the lobby, opens the chat window and
 * waits for the connect notice before sending anything. Chat text is read back from the labels
 * under the chat window's grid. Because socket traffic does not advance with engine frames, waits
 * poll in real time through RunUntilReal.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

public class ChatTests
{
	/// <summary>
	/// Runs frames until the condition holds, for up to five seconds of real time: chat lines come
	/// over a real socket, not with the frames.
	/// </summary>
	private static bool RunUntilReal(Func<bool> condition)
	{
		// The deadline is wall-clock time, so a slow socket gets the same five seconds however
		// many frames run.
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < 5000)
		{
			// Checking before stepping returns at once, without a frame, when the condition
			// already holds.
			if (condition())
				return true;
			Engine.Step();
			// The short sleep gives socket traffic time to arrive between frames.
			Thread.Sleep(2);
		}
		// One last check after the deadline, so a condition met by the final step still counts as
		// success.
		return condition();
	}

	/// <summary>The chat window's lines, in order, one a line.</summary>
	private static string ChatLines()
	{
		StringBuilder sb = new StringBuilder();
		// GetComponentsInChildren walks the grid depth-first and skips inactive items, so the text
		// lists the visible lines in hierarchy order. If the chat window is not open, Find returns
		// null and the call throws.
		foreach (UITextItem item in GameObject.Find("Panel_Chat_UI(Clone)/Frame/List/Grid").GetComponentsInChildren<UITextItem>())
			sb.Append(item.textLb.text).Append('\n');
		return sb.ToString();
	}

	/// <summary>From the lobby, opens the chat window and waits until the chat server has taken the connection.</summary>
	private static void OpenChat(Shell shell)
	{
		Assert.Equal(string.Empty, shell.Execute("tap LobbyChat"));
		// This notice is the sign that the client's connection was accepted; sending before it
		// could lose lines.
		Assert.True(RunUntilReal(() => ChatLines().Contains("Connected to channel 1.")));
	}

	/// <summary>Another account's chat client of the test's own: one JSON object a line over TCP.</summary>
	private sealed class OtherUser : IDisposable
	{
		private readonly TcpClient client_;
		private readonly StreamReader reader_;
		private readonly StreamWriter writer_;

		public OtherUser(Harness h, int account, string nickName, int channel)
		{
			client_ = new TcpClient("127.0.0.1", h.Server.Port + 1);
			// With this timeout, a ReadLine that gets no data fails after five seconds instead of
			// blocking the test forever.
			client_.ReceiveTimeout = 5000;
			// The encoding writes no byte-order mark, so the first line the server reads is plain
			// JSON.
			reader_ = new StreamReader(client_.GetStream(), new UTF8Encoding(false));
			writer_ = new StreamWriter(client_.GetStream(), new UTF8Encoding(false));
			// Each object ends with a single LF, whatever the platform's default line ending.
			writer_.NewLine = "\n";
			writer_.AutoFlush = true;
			Send(new JsonObject { ["type"] = "connect", ["account"] = account, ["nickname"] = nickName, ["channel"] = channel });
			// The constructor blocks until the server's reply names the requested channel, so the
			// account is registered before the test goes on.
			Assert.Equal(channel, (int)Read()["channel"]);
		}

		public void Say(string text)
		{
			Send(new JsonObject { ["type"] = "message", ["text"] = text });
		}

		public void Send(JsonObject line)
		{
			writer_.WriteLine(line.ToJsonString());
		}

		/// <summary>The next line the server sent; fails after five seconds.</summary>
		public JsonObject Read()
		{
			// If the server closed the connection, ReadLine returns null and Parse throws.
			return JsonNode.Parse(reader_.ReadLine()).AsObject();
		}

		/// <summary>Whether anything came, after a short wait.</summary>
		public bool Received()
		{
			Thread.Sleep(300);
			// Available counts bytes received but not yet read, and this call consumes nothing. A
			// false result only shows that nothing came within the 300 ms.
			return client_.Available > 0;
		}

		public void Dispose()
		{
			client_.Close();
		}
	}

	[Fact]
	public void ATypedLineReachesTheOtherAccountInTheSameChannelAndTheirsShowsInTheChatAndTheLobbyLine()
	{
		using (Harness h = new Harness())
		using (OtherUser ben = new OtherUser(h, 900, "Ben", 1))
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			OpenChat(ann);

			Assert.Equal(string.Empty, ann.Execute("type ChatInput hello Ben"));
			JsonObject line = ben.Read();
			Assert.Equal("message", (string)line["type"]);
			Assert.Equal("Ann", (string)line["nickname"]);
			Assert.Equal("hello Ben", (string)line["text"]);
			// The sender's own line also shows in its chat, in the form "nickname : text".
			Assert.True(RunUntilReal(() => ChatLines().Contains("Ann : hello Ben")));

			ben.Say("hi Ann");
			Assert.True(RunUntilReal(() => ChatLines().Contains("Ben : hi Ann")));
			// The lobby's chat line shows the latest incoming line.
			Assert.Equal("Ben : hi Ann", GameObject.Find("LobbyChat/Text").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void ALineDoesNotReachAnotherChannel()
	{
		using (Harness h = new Harness())
		using (OtherUser ben = new OtherUser(h, 900, "Ben", 1))
		using (OtherUser cai = new OtherUser(h, 901, "Cai", 7))
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			OpenChat(ann);
			Assert.Equal(string.Empty, ann.Execute("tap ChannelBtn"));
			Engine.Run(1f);
			Assert.Equal(string.Empty, ann.Execute("type ChannelInput 7"));
			Assert.True(RunUntilReal(() => ChatLines().Contains("Moved to channel 7.")));
			Assert.Equal("Channel 7", GameObject.Find("Panel_Chat_UI(Clone)/Frame/Title").GetComponent<UILabel>().text);

			Assert.Equal(string.Empty, ann.Execute("type ChatInput seven only"));
			Assert.Equal("seven only", (string)cai.Read()["text"]);
			// Ben stayed in channel 1, so he gets nothing from channel 7.
			Assert.False(ben.Received());

			ben.Say("anyone on one?");
			// The pause gives Ben's line time to arrive, if it were routed wrongly, before Cai's
			// line is awaited.
			Thread.Sleep(300);
			cai.Say("seven here");
			Assert.True(RunUntilReal(() => ChatLines().Contains("Cai : seven here")));
			Assert.DoesNotContain("anyone on one?", ChatLines());
			// Cai gets neither channel 1's line nor an echo of its own line.
			Assert.False(cai.Received());
		}
	}

	[Fact]
	public void ASwearWordFromTheTableArrivesReplaced()
	{
		using (Harness h = new Harness())
		using (OtherUser ben = new OtherUser(h, 900, "Ben", 1))
		{
			Shell ann = Harness.EnterLobby(h.Settings, "Ann");
			OpenChat(ann);

			Assert.Equal(string.Empty, ann.Execute("type ChatInput you Idiot, stupid"));
			// Each listed word becomes one asterisk per letter, whatever its case, and the
			// punctuation stays: "Idiot" becomes 5 asterisks and "stupid" becomes 6.
			Assert.Equal("you *****, ******", (string)ben.Read()["text"]);
			Assert.True(RunUntilReal(() => ChatLines().Contains("Ann : you *****, ******")));
		}
	}
}
