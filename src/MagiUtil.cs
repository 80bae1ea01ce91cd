using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Small helpers shared by the scenes: request encoding, remaining-time parts, memory clean-up.
/// </summary>
public static class MagiUtil
{
	/// <summary>
	/// Called when a screen fade reaches full black.
	/// </summary>
	public delegate void CameraFadeCB();

	/// <summary>
	/// Base64 of the gzip of the text's UTF-8 bytes.
	/// </summary>
	public static string GzipCompression( string text )
	{
		byte[] data = Encoding.UTF8.GetBytes( text );
		using( MemoryStream output = new MemoryStream() )
		{
			using( GZipStream gzip = new GZipStream( output, CompressionMode.Compress ) )
			{
				gzip.Write( data, 0, data.Length );
			}
			return Convert.ToBase64String( output.ToArray() );
		}
	}

	/// <summary>
	/// Base64 of the text's UTF-8 bytes encrypted with AES-256-CBC (PKCS7), using the key and iv
	/// from ClientManager.SetAESKeyPair.
	/// </summary>
	public static string AESEncrypt256( string text )
	{
		byte[] data = Encoding.UTF8.GetBytes( text );
		using( Aes aes = Aes.Create() )
		{
			aes.KeySize = 256;
			aes.BlockSize = 128;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Encoding.UTF8.GetBytes( ClientManager.Instance.AESKey );
			aes.IV = Encoding.UTF8.GetBytes( ClientManager.Instance.AESIV );
			using( ICryptoTransform encryptor = aes.CreateEncryptor() )
			{
				byte[] encrypted = encryptor.TransformFinalBlock( data, 0, data.Length );
				return Convert.ToBase64String( encrypted );
			}
		}
	}

	public static void GarbageCollect()
	{
		GC.Collect();
	}

	// Whole days in the remaining seconds.
	public static int GetRemainTime_Day( int remainSecond )
	{
		return remainSecond / 86400;
	}

	/// <summary>
	/// Hours left over after whole days. isClamp keeps the result at 0 or more; with false a
	/// negative remainder gives a negative part, which the callers' "> 0" checks then hide.
	/// </summary>
	public static int GetRemainTime_Hour( int remainSecond, bool isClamp = true )
	{
		return Clamp( ( remainSecond % 86400 ) / 3600, isClamp );
	}

	// Minutes left over after whole hours; isClamp as in GetRemainTime_Hour.
	public static int GetRemainTime_Minute( int remainSecond, bool isClamp = true )
	{
		return Clamp( ( remainSecond % 3600 ) / 60, isClamp );
	}

	// Seconds left over after whole minutes; isClamp as in GetRemainTime_Hour.
	public static int GetRemainTime_Second( int remainSecond, bool isClamp )
	{
		return Clamp( remainSecond % 60, isClamp );
	}

	private static int Clamp( int value, bool isClamp )
	{
		if( isClamp && value < 0 )
			return 0;
		return value;
	}
}
