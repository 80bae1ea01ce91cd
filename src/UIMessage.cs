using UnityEngine;

/// <summary>
/// One chat line as the chat window and the chat previews draw it.
/// </summary>
public class UIMessage
{
	public SendMessageType type;
	public string message = string.Empty;
}
