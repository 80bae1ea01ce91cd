using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chat client kept across scenes: the channel, the connection state and the message history that
/// the chat windows hand back when they are destroyed. The socket itself is not built yet.
/// </summary>
public class ChatManager : MonoBehaviour
{
	private static ChatManager instance_ = null;

	private List<UIMessage> messageList = new List<UIMessage>();

	private int channel = 1;
	private bool isConnect = false;

	public static ChatManager Instance
	{
		get { return instance_; }
	}

	/// <summary>
	/// Channel 1 until the server assigns another.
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

	/// <summary>
	/// Opens the chat socket; the chat window calls it with true when it opens disconnected.
	/// </summary>
	public void InitSocket(bool isInit)
	{
		throw new System.NotImplementedException("chat");
	}

	/// <summary>
	/// Announces this user on the channel. Nothing is sent while disconnected.
	/// </summary>
	public void UserConnect()
	{
		if (!isConnect)
			return;

		throw new System.NotImplementedException("chat");
	}

	public void Disconnect()
	{
		isConnect = false;
	}

	public void SendChatMessage(string message)
	{
		throw new System.NotImplementedException("chat");
	}

	public void ChangeChannel(int newChannel)
	{
		throw new System.NotImplementedException("chat");
	}

	/// <summary>
	/// Announces a grade 5+ character or gear. Nothing is sent while disconnected.
	/// </summary>
	public void SendGetItem(int itemCode)
	{
		if (!isConnect)
			return;

		throw new System.NotImplementedException("chat");
	}

	/// <summary>
	/// getFrom is a ChatGetItemFrom value. Nothing is sent while disconnected.
	/// </summary>
	public void SendGetItem(int getFrom, int itemCode)
	{
		if (!isConnect)
			return;

		throw new System.NotImplementedException("chat");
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

	void OnDestroy()
	{
		instance_ = null;
		messageList = null;
	}
}
