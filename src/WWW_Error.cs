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
	/// isShowError logs a rejected reply.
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
			MagiDebug.LogError( string.Format( "server reply rejected: {0}", text ) );

		return success;
	}
}
