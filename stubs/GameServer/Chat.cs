// Stand-in for the chat server: TCP on 127.0.0.1, one port above the game server's HTTP port.
// Protocol: one JSON object a line, UTF-8, each way.
//   client -> server
//     {"type":"connect","account":1,"nickname":"Ann","channel":1}   joins a channel (1..100) as this user
//     {"type":"channel","channel":7}                                moves to another channel
//     {"type":"message","text":"hello"}                             a chat line for the channel
//     {"type":"item","from":0,"item":105}                           a found item (ChatGetItemFrom, code)
//   server -> client
//     {"type":"connect","channel":1}  and  {"type":"channel","channel":7}    confirm the channel
//     {"type":"message","nickname":"Ann","text":"hello"}                    another user's line
//     {"type":"item","nickname":"Ann","from":0,"item":105}                  another user's item
//     {"type":"error","text":"..."}                                         a refused line
// A message or item goes to every other user in the sender's channel, not back to the sender.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public class ChatServer : IDisposable
	{
		public const int ChannelMin = 1;
		public const int ChannelMax = 100;

		private class User
		{
			public StreamWriter Writer;
			public int AccountId;
			public string NickName;
			/// <summary>0 until the user connects.</summary>
			public int Channel;
		}

		private TcpListener listener_;
		private readonly List<User> users_ = new List<User>();

		public void Start(int port)
		{
			listener_ = new TcpListener(IPAddress.Loopback, port);
			listener_.Start();
			Task.Run(Accept);
		}

		public void Dispose()
		{
			if (listener_ != null)
				listener_.Stop();
			listener_ = null;
			lock (users_)
			{
				foreach (User user in users_)
					user.Writer.BaseStream.Close();
				users_.Clear();
			}
		}

		private async Task Accept()
		{
			TcpListener listener = listener_;
			while (listener != null)
			{
				TcpClient client;
				try
				{
					client = await listener.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(client));
			}
		}

		private void Serve(TcpClient client)
		{
			User user = new User();
			using (client)
			{
				NetworkStream stream = client.GetStream();
				user.Writer = new StreamWriter(stream, new UTF8Encoding(false));
				user.Writer.NewLine = "\n";
				user.Writer.AutoFlush = true;
				lock (users_)
					users_.Add(user);
				try
				{
					StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
					string line;
					while ((line = reader.ReadLine()) != null)
						Receive(user, line);
				}
				catch (Exception)
				{
				}
				lock (users_)
					users_.Remove(user);
			}
		}

		private void Receive(User user, string text)
		{
			JsonObject line;
			try
			{
				line = JsonNode.Parse(text).AsObject();
			}
			catch (Exception)
			{
				Send(user, new JsonObject { ["type"] = "error", ["text"] = "not a JSON object" });
				return;
			}
			string type = Accounts.Field(line, "type");
			lock (users_)
			{
				switch (type)
				{
					case "connect":
						int.TryParse(Accounts.Field(line, "account"), out user.AccountId);
						user.NickName = Accounts.Field(line, "nickname");
						user.Channel = Channel(line);
						Send(user, new JsonObject { ["type"] = "connect", ["channel"] = user.Channel });
						break;
					case "channel":
						if (user.Channel == 0)
						{
							Send(user, new JsonObject { ["type"] = "error", ["text"] = "not connected" });
							break;
						}
						user.Channel = Channel(line);
						Send(user, new JsonObject { ["type"] = "channel", ["channel"] = user.Channel });
						break;
					case "message":
						Relay(user, new JsonObject { ["type"] = "message", ["nickname"] = user.NickName, ["text"] = Accounts.Field(line, "text") });
						break;
					case "item":
						int from, item;
						int.TryParse(Accounts.Field(line, "from"), out from);
						int.TryParse(Accounts.Field(line, "item"), out item);
						Relay(user, new JsonObject { ["type"] = "item", ["nickname"] = user.NickName, ["from"] = from, ["item"] = item });
						break;
					default:
						Send(user, new JsonObject { ["type"] = "error", ["text"] = "unknown line " + type });
						break;
				}
			}
		}

		/// <summary>The line's channel, held to 1..100.</summary>
		private static int Channel(JsonObject line)
		{
			int channel;
			int.TryParse(Accounts.Field(line, "channel"), out channel);
			return Math.Max(ChannelMin, Math.Min(ChannelMax, channel));
		}

		/// <summary>To every other connected user in the sender's channel.</summary>
		private void Relay(User sender, JsonObject line)
		{
			if (sender.Channel == 0)
			{
				Send(sender, new JsonObject { ["type"] = "error", ["text"] = "not connected" });
				return;
			}
			foreach (User user in users_)
			{
				if (user != sender && user.Channel == sender.Channel)
					Send(user, line);
			}
		}

		private static void Send(User user, JsonObject line)
		{
			try
			{
				user.Writer.WriteLine(line.ToJsonString());
			}
			catch (Exception)
			{
			}
		}
	}
}
