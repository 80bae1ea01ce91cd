using UnityEngine;
using System.Collections;

/// <summary>
/// Client-wide session state that outlives scenes: the AES key pair the version check hands out
/// for encrypting game server requests, and the way back to the start of the game.
/// </summary>
public class ClientManager
{
	private static ClientManager instance_ = null;
	public static ClientManager Instance
	{
		get
		{
			if( instance_ == null )
				instance_ = new ClientManager();
			return instance_;
		}
	}

	private string aesKey_ = string.Empty;
	private string aesIV_ = string.Empty;

	/// <summary>
	/// Text key (32 characters for AES-256) and iv (16 characters); MagiUtil.AESEncrypt256 uses
	/// their UTF-8 bytes.
	/// </summary>
	public void SetAESKeyPair( string key, string iv )
	{
		aesKey_ = key;
		aesIV_ = iv;
	}

	public string AESKey
	{
		get { return aesKey_; }
	}

	public string AESIV
	{
		get { return aesIV_; }
	}

	/// <summary>
	/// Run by the caller as a coroutine after a logout, an SDK reboot or a language change: the kept
	/// managers and the account's data go, and the game starts again from its first scene.
	/// </summary>
	public IEnumerator LoadStartScene()
	{
		if( PatchManager.Instance != null )
			Object.Destroy( PatchManager.Instance.gameObject );

		ClientDataManager.Instance = new ClientDataManager();

		yield return Application.LoadLevelAsync( 0 );
	}
}
