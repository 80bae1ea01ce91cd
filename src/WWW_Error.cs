using UnityEngine;
using System.Collections;

/// <summary>
/// Reads the game server's reply envelope {"success":true|false,"message":"<JSON text>"}.
/// </summary>
public class WWW_Error
{
	private static WWW_Error instance_ = null;
	public static WWW_Error Instance
	{
		get
		{
			if( instance_ == null )
				instance_ = new WWW_Error();
			return instance_;
		}
	}

	/// <summary>
	/// result gets the envelope's keys (an empty table when the text is not a JSON object); the
	/// message stays a string for the caller to parse. Returns true only for "success": true.
	/// isShowError logs a rejected reply and shows its message to the player (ShowError).
	/// </summary>
	public bool CheckWWWtext( string text, out Hashtable result, bool isShowError )
	{
		result = null;
		if( !string.IsNullOrEmpty( text ) )
			result = text.hashtableFromJson();
		if( result == null )
			result = new Hashtable();

		bool success = false;
		if( result.ContainsKey( "success" ) && result[ "success" ] != null )
			bool.TryParse( result[ "success" ].ToString(), out success );

		if( !success && isShowError )
		{
			MagiDebug.LogError( string.Format( "server reply rejected: {0}", text ) );
			ShowError( result );
		}

		return success;
	}

	/// <summary>
	/// The rejected reply's message (its "error" where the message is a JSON object) in the scene's
	/// own message box: the lobby's or the dungeon's warning, the login scene's nickname frame.
	/// </summary>
	private void ShowError( Hashtable result )
	{
		if( !result.ContainsKey( "message" ) || result[ "message" ] == null )
			return;
		string message = result[ "message" ].ToString();
		Hashtable json = message.hashtableFromJson();
		if( json != null && json.ContainsKey( "error" ) && json[ "error" ] != null )
			message = json[ "error" ].ToString();

		switch( ClientDataManager.Instance.SelectSceneMode )
		{
		case ClientDataManager.SceneMode.Lobby:
			if( LobbySceneScriptManager.Instance != null )
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage( message );
			break;
		case ClientDataManager.SceneMode.Dungeon:
			if( DungeonSceneScriptManager.Instance != null )
				DungeonSceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage( message );
			break;
		case ClientDataManager.SceneMode.Login:
			if( GameLoginScene.Instance != null )
				GameLoginScene.Instance.ShowError( message );
			break;
		}
	}
}
