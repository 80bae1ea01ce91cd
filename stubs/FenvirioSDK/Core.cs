// Stand-in for the Fenvirio platform SDK's core module: start-up, user profile, language, permissions.
namespace Fenvirio.FenvirioSDK
{
	public static class Core
	{
		public static void initCore()
		{
		}

		public static void setUserInfo(string userId, string nickName, int level, int serverId, string characterId)
		{
		}

		public static void setLanguage(string languageCode)
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onChangeLanguageSuccess(); });
		}

		/// <summary>
		/// Every permission is granted.
		/// </summary>
		public static void requestPermissions(int requestCode, string[] permissions, string message, string language)
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onRequestPermissionsResult(requestCode, true); });
		}
	}
}
