using UnityEngine;
using Fenvirio.FenvirioSDK;

/// <summary>
/// The game's receiver of the platform SDK's callbacks on Android. Callbacks the game has no use
/// for are left empty.
/// </summary>
public class FenvirioSDKAndroidManager : MonoBehaviour, FenvirioSDKInterface {
	public static FenvirioSDKAndroidManager instance = null;

	// Language the SDK's own dialogs use, as its language code.
	public string fenvirioLanguage = "en";

	public FenvirioCommon.GameMarketId MarketId = FenvirioCommon.GameMarketId.GOOGLE_PLAY;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		instance = null;
	}

	public void onUnityPause(string val) {
	}

	public void onChangeLanguageSuccess() {
	}

	/// <summary>
	/// The update scene asks for permissions first; once they are granted it checks the version.
	/// A refusal leaves it waiting.
	/// </summary>
	public void onRequestPermissionsResult(int requestCode, bool permissionGranted) {
		if(!permissionGranted)
			return;

		if(GameResourceUpdateScene.Instance != null)
			GameResourceUpdateScene.Instance.SendVersionCheck();
	}

	/// <summary>The login scene signs in as a guest unless an account is still signed in.</summary>
	public void onAuthInitSuccess(bool guest, bool fenvirio) {
		if(GameLoginScene.Instance != null)
			GameLoginScene.Instance.OnAuthInit(guest || fenvirio);
	}

	public void onInitAuthFailed() {
		MagiDebug.LogError("SDK auth init failed");
	}

	public void onLoginSuccess(string sessionToken, string extendToken, int userType) {
		if(GameLoginScene.Instance != null)
			GameLoginScene.Instance.SendLogin(sessionToken, userType);
	}

	public void onReboot(string sessionToken, string extendToken, int userType) {
		FenvirioSDKManager.Instance.Reboot();
	}

	public void onLogoutSuccess() {
		FenvirioSDKManager.Instance.LogoutSwitch = false;
	}

	public void onFailure(string resultCode) {
		MagiDebug.LogError("SDK failure " + resultCode);
	}

	/// <summary>
	/// The loading screen shows the full banner on the first entry and goes on loading once it
	/// is closed.
	/// </summary>
	public void closeFullBannerUser(string bannerType) {
		if(LoadingSceneManager.Instance != null)
			LoadingSceneManager.Instance.LoadingStart();
	}

	// A banner the player cannot close is closed by the SDK after a while; loading goes on too.
	public void closeFullBannerNothing(string bannerType) {
		if(LoadingSceneManager.Instance != null)
			LoadingSceneManager.Instance.LoadingStart();
	}

	public void onAgreementClosed() {
	}

	public void onWebViewClosed() {
	}

	public void onMoveInGame(string promotionLink) {
	}

	public void onFloatingSuccess() {
	}

	public void onFloatingFailure() {
	}

	public void exitApplication() {
		Application.Quit();
	}

	public void onExitPopupDismissed() {
	}

	/// <summary>
	/// The store took the payment for the shop's current product; the server checks the receipt
	/// and grants the goods.
	/// </summary>
	public void onPaySuccess(string payInfo) {
		if(LobbySceneScriptManager.Instance == null || LobbySceneScriptManager.Instance.m_ShopEvent == null)
			return;

		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopBuyItem(LobbySceneScriptManager.Instance.m_ShopEvent.GetCurrentShopInfo.nID, payInfo);
	}

	// Nothing was paid, so nothing is asked of the server.
	public void onPayFailed(string error) {
		MagiDebug.Log("pay failed " + error);

		if(LobbySceneScriptManager.Instance != null)
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1102235));
	}

	// The game never asks for the store's product list.
	public void onProductInfoResult(string productInfos) {
	}

	public void onPushSuccess(string pushToken, bool isGetPush) {
	}

	public void onPushReceived(string data) {
	}
}
