// Stand-in for the game server and the patch server: HTTP on 127.0.0.1. Patch files come from the
// data folder; game requests are answered from the request and the server's own state. The chat
// server (Chat.cs) listens on the next port.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public class Server : IDisposable
	{
		public int Port;
		public string DataPath;

		/// <summary>The client version this server takes; any other is told to update.</summary>
		public string ClientVersion = "1.0.0";
		/// <summary>The patch revision it hands out (line 0 of patchRevisionInfo.txt, and each bundle's version).</summary>
		public int PatchVersion = 1;
		/// <summary>A maintenance window: while the clock is inside it, the version check answers that the server is shut down.</summary>
		public DateTime? MaintenanceStart;
		public DateTime? MaintenanceEnd;
		/// <summary>Seconds for one sword to come back.</summary>
		public int SwordRechargeSeconds = 600;
		/// <summary>The server's clock; a test may replace it.</summary>
		public Func<DateTime> Now = () => DateTime.Now;
		public readonly Accounts Accounts;

		/// <summary>Every request the game sent, as "GET path" or "path pno" (e.g. "/login 10006"), in order.</summary>
		public readonly List<string> Log = new List<string>();

		private HttpListener listener_;
		private ChatServer chat_;
		private string cryptKey_;
		private string iv_;

		public Server(int port, string dataPath)
		{
			Port = port;
			DataPath = dataPath;
			Accounts = new Accounts(this);
		}

		/// <summary>The nearest "data" folder at or above the given one.</summary>
		public static string FindDataPath(string from)
		{
			for (DirectoryInfo dir = new DirectoryInfo(from); dir != null; dir = dir.Parent)
			{
				if (Directory.Exists(Path.Combine(dir.FullName, "data", "table")))
					return Path.Combine(dir.FullName, "data");
			}
			return Path.Combine(from, "data");
		}

		/// <summary>A loopback port no one listens on now, whose next port (the chat server's) is free too.</summary>
		public static int FreePort()
		{
			while (true)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				if (port < IPEndPoint.MaxPort && PortFree(port + 1))
					return port;
			}
		}

		private static bool PortFree(int port)
		{
			try
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, port);
				probe.Start();
				probe.Stop();
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		/// <summary>Starts the HTTP server on Port and the chat server (Chat.cs) on the next port.</summary>
		public void Start()
		{
			listener_ = new HttpListener();
			listener_.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener_.Start();
			Task.Run(Accept);
			chat_ = new ChatServer();
			chat_.Start(Port + 1);
		}

		public void Dispose()
		{
			if (listener_ != null)
				listener_.Close();
			listener_ = null;
			if (chat_ != null)
				chat_.Dispose();
			chat_ = null;
		}

		private async Task Accept()
		{
			HttpListener listener = listener_;
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("server: " + e);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private void Serve(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			byte[] body;
			if (context.Request.HttpMethod == "GET")
			{
				lock (Log)
					Log.Add("GET " + path);
				body = Patch.Get(this, path);
				if (body == null)
				{
					context.Response.StatusCode = 404;
					return;
				}
			}
			else
			{
				string form = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				body = Encoding.UTF8.GetBytes(Answer(path, form));
			}
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>Reads the form's Msg (base64 of gzip, of AES for the game servers), answers it, and wraps the answer.</summary>
		private string Answer(string path, string form)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in form.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					fields[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			string msg;
			fields.TryGetValue("Msg", out msg);
			string text = Gunzip(msg ?? string.Empty);
			if (path != "/login")
				text = Decrypt(text);
			JsonObject request = JsonNode.Parse(text).AsObject();
			string pno = (string)request["pno"];
			lock (Log)
				Log.Add(path + " " + pno);

			// A reply is an object, or an array for the lists the client reads as a JSON array message.
			JsonNode reply;
			lock (Accounts)
			{
				// Every request but the version check, its log and the sign-in carries AccID and SessionKey.
				bool open = pno == "10005" || pno == "10006" || pno == "10001";
				Account account = open ? null : Accounts.Session(request);
				if (!open && account == null)
					reply = Accounts.Error("no session");
				else
				{
					switch (pno)
					{
						case "10005": reply = VersionCheck(request); break;
						case "10006": reply = new JsonObject(); break;
						case "10001": reply = Accounts.Login(request); break;
						case "10002": reply = Accounts.NickName(account, request); break;
						case "20001": reply = Accounts.UserInfo(account); break;
						case "20016": reply = Accounts.Logout(account); break;
						case "20019": reply = new JsonObject(); break;
						case "20021": reply = new JsonObject(); break;
						case "20022": reply = Accounts.Foreground(account); break;
						default: reply = Accounts.Handle(pno, account, request); break;
					}
					// Missions move with what the request did (stubs/GameServer/Mission.cs).
					if (!(reply is JsonObject && ((JsonObject)reply).ContainsKey("error")))
						Accounts.Track(pno, account, request, reply);
				}
			}
			// A refused request answers {"error": ...} with success false.
			bool success = !(reply is JsonObject && ((JsonObject)reply).ContainsKey("error"));
			JsonObject envelope = new JsonObject { ["success"] = success, ["message"] = reply.ToJsonString() };
			return envelope.ToJsonString();
		}

		/// <summary>10005: whether the client must update, the maintenance window, and the key and iv for the game servers.</summary>
		private JsonObject VersionCheck(JsonObject request)
		{
			if (cryptKey_ == null)
			{
				cryptKey_ = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
				iv_ = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
			}
			DateTime now = Now();
			bool shutdown = MaintenanceStart.HasValue && MaintenanceEnd.HasValue && now >= MaintenanceStart.Value && now < MaintenanceEnd.Value;
			JsonObject shutdownInfo = new JsonObject { ["is_shutdown"] = shutdown ? 1 : 0 };
			if (shutdown)
			{
				shutdownInfo["start_dt"] = MaintenanceStart.Value.ToString(Accounts.TimeFormat);
				shutdownInfo["end_dt"] = MaintenanceEnd.Value.ToString(Accounts.TimeFormat);
			}
			return new JsonObject
			{
				["update"] = (string)request["version_name"] == ClientVersion ? "N" : "Y",
				["shutdown_info"] = shutdownInfo,
				["crypto_info"] = new JsonObject { ["cryptkey"] = cryptKey_, ["iv"] = iv_ },
			};
		}

		private static string Gunzip(string base64)
		{
			using (GZipStream gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
			using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		private string Decrypt(string base64)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(cryptKey_);
				aes.IV = Encoding.UTF8.GetBytes(iv_);
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(base64), aes.IV));
			}
		}
	}
}
