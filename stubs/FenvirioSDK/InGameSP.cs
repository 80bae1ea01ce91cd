// Stand-in for the Fenvirio platform SDK's in-game screens (web views, banners, floating menu, exit popup): nothing is shown, each closes at once.
namespace Fenvirio.FenvirioSDK
{
	public static class InGameSP
	{
		public static void initExitPopup()
		{
		}

		// No floating button is shown.
		public static void requestFloatingMenuInfo()
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onFloatingFailure(); });
		}

		public static void hideFloatingMenu()
		{
		}

		public static void showAgreement()
		{
			SendWebViewClosed();
		}

		public static void showNoticeWebView()
		{
			SendWebViewClosed();
		}

		public static void showCouponWebView()
		{
			SendWebViewClosed();
		}

		public static void showOfferWall()
		{
			SendWebViewClosed();
		}

		public static void showWebViewWithTitle(string url, string title)
		{
			SendWebViewClosed();
		}

		public static void showWebView(string url)
		{
			SendWebViewClosed();
		}

		// The banner closes as if the player closed it; type 1 is a notice without an event.
		public static void showFullBanner(string bannerId)
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.closeFullBannerUser("1"); });
		}

		/// <summary>
		/// False: no banner is ever open to close.
		/// </summary>
		public static bool closeFullBanner()
		{
			return false;
		}

		public static void showExitPopup()
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onExitPopupDismissed(); });
		}

		private static void SendWebViewClosed()
		{
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onWebViewClosed(); });
		}
	}
}
