// Stand-in for the Fenvirio platform SDK's sign-in module: every sign-in is a guest sign-in with a new token.
namespace Fenvirio.FenvirioSDK
{
	public static class Auth
	{
		private const int userTypeGuest = 2;

		// The signed-in session, kept while the program runs; empty when signed out.
		private static string sessionToken_ = string.Empty;
		private static string extendToken_ = string.Empty;

		/// <summary>
		/// Answers onAuthInitSuccess(guest signed in, account signed in); a guest still signed in
		/// is then signed in again through onLoginSuccess.
		/// </summary>
		public static void initAuth()
		{
			bool guest = sessionToken_.Length > 0;
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onAuthInitSuccess(guest, false); });
			if (guest)
				SendLoginSuccess();
		}

		public static void showGuestLoginView()
		{
			SignIn();
		}

		// No sign-in view is shown: it signs in as a guest.
		public static void showLoginView()
		{
			SignIn();
		}

		public static void logout()
		{
			sessionToken_ = string.Empty;
			extendToken_ = string.Empty;
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onLogoutSuccess(); });
		}

		private static void SignIn()
		{
			sessionToken_ = "guest-" + System.Guid.NewGuid().ToString("N");
			extendToken_ = System.Guid.NewGuid().ToString("N");
			SendLoginSuccess();
		}

		private static void SendLoginSuccess()
		{
			string sessionToken = sessionToken_;
			string extendToken = extendToken_;
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onLoginSuccess(sessionToken, extendToken, userTypeGuest); });
		}
	}
}
