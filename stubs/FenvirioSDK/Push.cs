// Stand-in for the Fenvirio platform SDK's push module: registration makes a local token; no push ever arrives.
namespace Fenvirio.FenvirioSDK
{
	public static class Push
	{
		private static string pushToken_ = string.Empty;

		public static void registerGCM(string senderId)
		{
			if (pushToken_.Length == 0)
				pushToken_ = "push-" + System.Guid.NewGuid().ToString("N");
		}

		public static void updateFenvirioPush(string pushToken, bool isGetPush)
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onPushSuccess(pushToken, isGetPush); });
		}

		// Empty until registerGCM.
		public static string getPushToken()
		{
			return pushToken_;
		}
	}
}
