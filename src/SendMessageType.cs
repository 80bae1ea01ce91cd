using UnityEngine;

/// <summary>
/// Kind of a chat line. Type_None is another user's line or notice, the only kind shown in the
/// lobby and dungeon chat previews; Type_UserMessage is the player's own line; the others are
/// system lines.
/// </summary>
public enum SendMessageType
{
	Type_None = 0,
	Type_UserConnect,
	Type_ChangeChannel,
	Type_ErrorMessage,
	Type_UserMessage,
}
