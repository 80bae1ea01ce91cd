using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Chat client kept across scenes: the channel, the connection to the chat server and the message
/// history that the chat windows hand back when they are destroyed. The chat server listens on the
/// game server's host, one port above it, and speaks one JSON object a line (see the server's
/// Chat.cs). A background thread reads the lines; Update hands them to the chat window.
/// </summary>
public class ChatManager : MonoBehaviour
{
	private static ChatManager instance_ = null;

	private List<UIMessage> messageList = new List<UIMessage>();

	private int channel = 1;
	private bool isConnect = false;

	private TcpClient client_;
	private StreamWriter writer_;
	// Lines the read thread got, waiting for the main thread; a null line means the connection
	// closed. Each connection has its own queue, so an old thread cannot reach a new connection.
	private Queue<string> receiveQueue_ = new Queue<string>();

	public static ChatManager Instance
	{
		get { return instance_; }
	}

	/// <summary>
	/// Channel 1 until the player changes it.
	/// </summary>
	public int GetChannel
	{
		get { return channel; }
	}

	public bool CheckConnect
	{
		get { return isConnect; }
	}

	void Awake()
	{
		instance_ = this;
	}

	void Update()
	{
		while (true)
		{
			string line;
			Queue<string> queue = receiveQueue_;
			lock (queue)
			{
				if (queue.Count.Equals(0))
					break;
				line = queue.Dequeue();
			}

			if (line == null)
			{
				if (isConnect)
				{
					Close();
					AddMessage(SendMessageType.Type_ErrorMessage, MagiStringUtil.GetString(10005003));
				}
				continue;
			}
			Receive(line);
		}
	}

	/// <summary>
	/// Opens the chat socket; the chat window calls it with true when it opens disconnected, which
	/// also announces this user on the channel.
	/// </summary>
	public void InitSocket(bool isInit)
	{
		Close();

		try
		{
			System.Uri server = new System.Uri(OptionManager.Instance.GetGameServerPath());
			client_ = new TcpClient(server.Host, server.Port + 1);
			writer_ = new StreamWriter(client_.GetStream(), new UTF8Encoding(false));
			writer_.NewLine = "\n";
			writer_.AutoFlush = true;
		}
		catch (System.Exception e)
		{
			MagiDebug.LogError("chat: " + e.Message);
			Close();
			AddMessage(SendMessageType.Type_ErrorMessage, MagiStringUtil.GetString(10005003));
			return;
		}

		StreamReader reader = new StreamReader(client_.GetStream(), new UTF8Encoding(false));
		Queue<string> queue = receiveQueue_;
		Thread readThread = new Thread(() => ReadLines(reader, queue));
		readThread.IsBackground = true;
		readThread.Start();
		isConnect = true;

		if (isInit)
			UserConnect();
	}

	/// <summary>
	/// Announces this user on the channel. Nothing is sent while disconnected.
	/// </summary>
	public void UserConnect()
	{
		if (!isConnect)
			return;

		Hashtable line = new Hashtable();
		line["type"] = "connect";
		line["account"] = ClientDataManager.Instance.account_ID;
		line["nickname"] = ClientDataManager.Instance.OwnName;
		line["channel"] = channel;
		Send(line);
	}

	public void Disconnect()
	{
		Close();
	}

	/// <summary>
	/// Sends a line to the channel; it is drawn here at once, as the server relays it to the others only.
	/// </summary>
	public void SendChatMessage(string message)
	{
		if (!isConnect)
		{
			AddMessage(SendMessageType.Type_ErrorMessage, MagiStringUtil.GetString(10005003));
			return;
		}

		Hashtable line = new Hashtable();
		line["type"] = "message";
		line["text"] = message;
		Send(line);

		UIMessage uiMessage = new UIMessage();
		uiMessage.type = SendMessageType.Type_UserMessage;
		uiMessage.message = ChatLine(ClientDataManager.Instance.OwnName, message);
		ChatManagerEvent chatEvent = CurrentChatEvent();
		if (chatEvent != null)
			chatEvent.AddUserMessage(uiMessage);
		else
			AddHistory(uiMessage);
	}

	/// <summary>
	/// Moves to another channel (1 to 100). While connected the server confirms it and the window
	/// shows the change then.
	/// </summary>
	public void ChangeChannel(int newChannel)
	{
		channel = newChannel;
		if (isConnect)
		{
			Hashtable line = new Hashtable();
			line["type"] = "channel";
			line["channel"] = channel;
			Send(line);
			return;
		}

		ChatManagerEvent chatEvent = CurrentChatEvent();
		if (chatEvent != null)
			chatEvent.ChangeChannel(channel);
	}

	/// <summary>
	/// Announces a grade 5+ character or gear. Nothing is sent while disconnected.
	/// </summary>
	public void SendGetItem(int itemCode)
	{
		SendGetItem((int)ChatGetItemFrom.Type_None, itemCode);
	}

	/// <summary>
	/// getFrom is a ChatGetItemFrom value. Nothing is sent while disconnected.
	/// </summary>
	public void SendGetItem(int getFrom, int itemCode)
	{
		if (!isConnect)
			return;

		Hashtable line = new Hashtable();
		line["type"] = "item";
		line["from"] = getFrom;
		line["item"] = itemCode;
		Send(line);
	}

	/// <summary>
	/// Blank or whitespace-only text is not sent.
	/// </summary>
	public bool CheckIgnoreText(string text)
	{
		return text.Trim().Length.Equals(0);
	}

	/// <summary>
	/// Copies the kept history into list. Returns false when there is none.
	/// </summary>
	public bool GetMessageList(ref List<UIMessage> list)
	{
		list = new List<UIMessage>(messageList);

		return !list.Count.Equals(0);
	}

	/// <summary>
	/// Keeps a chat window's history, replacing the one kept before.
	/// </summary>
	public void AddMessageList(List<UIMessage> list)
	{
		messageList = new List<UIMessage>(list);
	}

	/// <summary>
	/// One line from the server: the confirmed connect or channel, another user's chat line or found item, or an error.
	/// </summary>
	private void Receive(string text)
	{
		Hashtable line = MiniJsonExtensions.hashtableFromJson(text);
		if (line == null || !line.ContainsKey("type"))
			return;

		int lineChannel = channel;
		if (line.ContainsKey("channel") && line["channel"] != null)
			int.TryParse(line["channel"].ToString(), out lineChannel);
		string nickName = line.ContainsKey("nickname") && line["nickname"] != null ? line["nickname"].ToString() : string.Empty;

		switch (line["type"].ToString())
		{
		case "connect":
			channel = lineChannel;
			AddMessage(SendMessageType.Type_UserConnect, MagiStringUtil.GetReplaceString(10005002, "#@Channel@#", channel.ToString()));
			break;
		case "channel":
		{
			channel = lineChannel;
			ChatManagerEvent chatEvent = CurrentChatEvent();
			if (chatEvent != null)
				chatEvent.ChangeChannel(channel);
		}
			break;
		case "message":
			AddMessage(SendMessageType.Type_None, ChatLine(nickName, line.ContainsKey("text") && line["text"] != null ? line["text"].ToString() : string.Empty));
			break;
		case "item":
		{
			int itemCode = 0;
			if (line.ContainsKey("item") && line["item"] != null)
				int.TryParse(line["item"].ToString(), out itemCode);
			AddMessage(SendMessageType.Type_None, MagiStringUtil.GetReplaceString(10005004, "#@Name@#", nickName, "#@Item@#", ItemName(itemCode)));
		}
			break;
		case "error":
			AddMessage(SendMessageType.Type_ErrorMessage, line.ContainsKey("text") && line["text"] != null ? line["text"].ToString() : string.Empty);
			break;
		}
	}

	/// <summary>
	/// A character's or gear's name by its code, as the result screens look codes up: character first.
	/// </summary>
	private static string ItemName(int itemCode)
	{
		CharacterTableManager.CTable characterTable;
		ItemTableManager.STable itemTable;
		if (CharacterTableManager.Instance != null && CharacterTableManager.Instance.FindTable(itemCode, out characterTable))
			return MagiStringUtil.GetString(characterTable.destString);
		if (ItemTableManager.Instance != null && ItemTableManager.Instance.FindTable(itemCode, out itemTable))
			return MagiStringUtil.GetString(itemTable.descString);
		return itemCode.ToString();
	}

	private static string ChatLine(string nickName, string text)
	{
		return string.Format("{0} : {1}", nickName, text);
	}

	/// <summary>
	/// The open scene's chat window, or null between scenes.
	/// </summary>
	private static ChatManagerEvent CurrentChatEvent()
	{
		if (ClientDataManager.Instance == null)
			return null;
		if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby) && LobbySceneScriptManager.Instance != null)
			return LobbySceneScriptManager.Instance.m_ChatEvent;
		if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon) && DungeonSceneScriptManager.Instance != null)
			return DungeonSceneScriptManager.Instance.m_ChatEvent;
		return null;
	}

	/// <summary>
	/// To the chat window, or to the kept history when no window is open; the next window draws it.
	/// </summary>
	private void AddMessage(SendMessageType type, string message)
	{
		UIMessage uiMessage = new UIMessage();
		uiMessage.type = type;
		uiMessage.message = message;

		ChatManagerEvent chatEvent = CurrentChatEvent();
		if (chatEvent != null)
			chatEvent.AddMessage(uiMessage);
		else
			AddHistory(uiMessage);
	}

	private void AddHistory(UIMessage uiMessage)
	{
		messageList.Add(uiMessage);
	}

	private void Send(Hashtable line)
	{
		try
		{
			writer_.WriteLine(MiniJsonExtensions.toJson(line));
		}
		catch (System.Exception e)
		{
			MagiDebug.LogError("chat: " + e.Message);
			Close();
			AddMessage(SendMessageType.Type_ErrorMessage, MagiStringUtil.GetString(10005003));
		}
	}

	/// <summary>
	/// Runs on the read thread: queues each line for Update, then null when the connection ends.
	/// </summary>
	private static void ReadLines(StreamReader reader, Queue<string> queue)
	{
		try
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lock (queue)
					queue.Enqueue(line);
			}
		}
		catch (System.Exception)
		{
		}
		lock (queue)
			queue.Enqueue(null);
	}

	private void Close()
	{
		isConnect = false;
		if (client_ != null)
			client_.Close();
		client_ = null;
		writer_ = null;
		receiveQueue_ = new Queue<string>();
	}

	void OnDestroy()
	{
		Close();
		instance_ = null;
		messageList = null;
	}
}
