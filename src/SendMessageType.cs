using UnityEngine;

/// <summary>
/// Kind of a chat line. Type_None is a plain notice and the only kind shown in the lobby and
/// dungeon chat previews; the others are system lines.
/// </summary>
public enum SendMessageType
{
	Type_None = 0,
	Type_UserConnect,
	Type_ChangeChannel,
	Type_ErrorMessage,
}
