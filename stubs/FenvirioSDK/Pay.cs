// Stand-in for the Fenvirio platform SDK's in-app payment module: a purchase is never paid.
namespace Fenvirio.FenvirioSDK
{
	public static class Pay
	{
		public static void initPay()
		{
		}

		public static void pay(string productId, string extraInfo, string payLoad)
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onPayFailed("UNPAID"); });
		}
	}
}
