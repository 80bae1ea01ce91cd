/*
 * Wraps the SDK's Core, InGameSP, Auth, Pay and Push modules behind one scene singleton. Awake
 * publishes the instance. Start waits until OptionManager exists, then initialises core, pay,
 * language and the exit popup in that order. Most public calls return early in a demo build, and
 * most also return when OptionManager is missing. Logout and Reboot share the isLogout flag
 * through LogoutSwitch, and Reboot tears down chat and reloads the start scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fenvirio.FenvirioSDK;

//=========================================================
// Fenvirio SDK 초기화, 관리에 필요한 Wrapper
//=========================================================
public class FenvirioSDKManager : MonoBehaviour {

	#region Public
	/// <summary>
	/// Numbering starts at 1, so GetUserTypeSpriteName maps 1 to the first member and 2 to guest.
	/// </summary>
	public enum UserType {
		Type_Fenvirio = 1,
		Type_Guest,
		Type_Facebook, 
		Type_Google
	}
	#endregion
	
	#region Private
	// permission 요청 시 사용하는 handle 값.
	private const int permissionCallbackCode = 100;
	
	// 로그아웃 리부트 체크
	private bool isLogout = false;
	
	// 全畫面廣告ID
	private string fullBannerID = "37_F";

	// 결제 시 사용하는 payload
	private string payLoad = string.Empty;
	
	// GCM 토큰값을 구할 수 없을 때 사용하는 임시값
	private string basicDeviceID = "YOUR_FALLBACK_PUSH_TOKEN";
	#endregion

	#region Singleton
	private static FenvirioSDKManager instance_ = null;
	public static FenvirioSDKManager Instance { get { return instance_; } }
	#endregion
	
	#region Override
	
	void Awake() {
		// OnDestroy clears this again, so Instance is null once the component is gone.
		instance_ = this;
	}
	
	IEnumerator Start() {	
	
		// Polls once per frame, because InitCore reads OptionManager.Instance.demoVersion without
		// a null check and would throw on a null instance.
		while(OptionManager.Instance == null)
			yield return null;
	
		InitCore();
		InitPay();
		SetLanguage();
		InitExitPopup();
	}
	
	void OnDestroy() {
		instance_ = null;
	}
	
	#endregion
	
	#region Core
	
	// Core 초기화
	public void InitCore() {
		if(OptionManager.Instance.demoVersion)
			return;
			
		Core.initCore();
	}

	// 광고 프로필에 대한 User Information 전달(첫 로그인 시)
	public void InitUserInfo() {
		if(OptionManager.Instance.demoVersion)
			return;
			
		// Sends empty ids and zeros before any user data is known; SetUserInfo later sends the
		// real number and name.
		Core.setUserInfo(string.Empty, string.Empty, 0, 0, string.Empty);
	}
	
	// 광고 프로필에 대한 User Information 전달
	public void SetUserInfo() {
		if(OptionManager.Instance.demoVersion)
			return;
		
		// The user number goes in both the first and last argument, and both integer fields are
		// fixed at 1.
		Core.setUserInfo(ClientDataManager.Instance.OwnUserNo.ToString(), ClientDataManager.Instance.OwnName,
		1, 1, ClientDataManager.Instance.OwnUserNo.ToString());
	}

	// 언어 설정
	public void SetLanguage() {
		if(OptionManager.Instance.demoVersion)
			return;

		Core.setLanguage(GetLanguageCode);
	}
	string GetLanguageCode {
		get {
			// Any other language, such as Japanese, falls to "en".
			switch(OptionManager.Instance.CurrentSystemLanguage) {
			// 한국어
			case SystemLanguage.Korean: return "ko";
			// 영어
			case SystemLanguage.English: return "en";
			// 중국어
			case SystemLanguage.Chinese: return "zh";
			// 지원되지 않는 언어
			default: return "en";
			}
		}
	}
	#endregion

	#region InGameSP

	// 앱종료창 미리 초기화
	public void InitExitPopup() {
		// The null check comes before the demo flag read, so these members can be called before
		// OptionManager exists.
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		InGameSP.initExitPopup();
	}

	// 노출 플로팅 정보 요청
	public void RequestFloatingMenu() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		InGameSP.requestFloatingMenuInfo();
	}

	// 플로팅 버튼 숨기기
	public void HideFloatingMenu() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		InGameSP.hideFloatingMenu();
	}

	// 약관보기
	public void ShowAgreement() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		InGameSP.showAgreement();
	}
	
	// 노티스 보기
	public void ShowNoticeWebView() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		InGameSP.showNoticeWebView();
	}
	
	// 쿠폰보기
	public void ShowCouponWebView() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		InGameSP.showCouponWebView();
	}
	
	// 오퍼월 보기
	public void ShowOfferWall() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		InGameSP.showOfferWall();
	}

	// 고객센터 보기
	public void ShowCustomerCenterWebView() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
	
		InGameSP.showWebViewWithTitle("http://cs.support.example/cs/mobcustom.aspx?g_code=37", MagiStringUtil.GetString(1009109));	
	}

	// 카페보기
	public void ShowCafeWebView() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
	
		InGameSP.showWebView("http://naver.com");	
	}
	
	// 상시배너 보기
	public void ShowFullBanner() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		// Always shows the single banner id held in fullBannerID.
		InGameSP.showFullBanner(fullBannerID);
	}

	#endregion
	
	#region Auth
	
	// 로그아웃 리부트 여부
	public bool LogoutSwitch {
		get { return isLogout; }
		set { isLogout = value; }
	}

	// 로그인 모듈(Auth) 초기화
	public void InitAuth() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
	
		Auth.initAuth();
	}
	
	// 게스트 로그인 뷰 호출
	public void ShowGuestLoginView() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
	
		Auth.showGuestLoginView();
	}
	
	// 실명 로그인 뷰 호출
	public void ShowLoginView() {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
	
		Auth.showLoginView();
	}

	// 로그아웃
	public void Logout() {
		if(OptionManager.Instance == null)
			return;
	
		if(OptionManager.Instance.demoVersion)
			return;
		
		// Set before Auth.logout; only the LogoutSwitch setter clears it again.
		isLogout = true;
		Auth.logout();
	}
	
	// 게스트, Fenvirio 계정 리부트 처리
	public void Reboot() {
		if(OptionManager.Instance == null)
			return;

		if(OptionManager.Instance.demoVersion)
			return;
		
		// The platform ID is deleted first. Chat is disconnected only in Lobby and Dungeon modes.
		// The start scene then loads as a coroutine on this component, so destroying this object
		// stops the load.
		PatchManager.Instance.DeletePlatformID();
		
		switch(ClientDataManager.Instance.SelectSceneMode) {
		case ClientDataManager.SceneMode.Lobby :
		case ClientDataManager.SceneMode.Dungeon :
			ChatManager.Instance.Disconnect();
			break;
		}

		StartCoroutine(ClientManager.Instance.LoadStartScene());
	}
	
	#endregion

	#region Pay
	
	// for gateway(Google, GooglePlus) + Toss
	public string GetPayLoad { get { return payLoad; } }

	// 결제모듈(Pay) 초기화
	public void InitPay() {
		if(OptionManager.Instance == null)
			return;
	
		if(OptionManager.Instance.demoVersion)
			return;

		Fenvirio.FenvirioSDK.Pay.initPay();
	}

	// ShopInfo 정보를 이용해 결제 실행
	public void Pay(ShopInfo shopInfo) {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;

		// Only the Android item id from ShopInfo is used, and the second argument is empty.
		Fenvirio.FenvirioSDK.Pay.pay(shopInfo.szAndroidItemID, string.Empty, payLoad);
	}
	#endregion
	
	#region Push
	
	public void RequestPermissions() {
		// Asks only for external storage write access, and unlike the wrappers above it has
		// neither a demo check nor a null check.
		string[] permissionList = {"android.permission.WRITE_EXTERNAL_STORAGE"};
		Core.requestPermissions(permissionCallbackCode, permissionList,
		string.Empty, FenvirioSDKAndroidManager.instance.fenvirioLanguage.ToString());
	}

	// Push 모듈(GCM) 초기화
	// 최초 APP 구동시 또는 updateFenvirioPush를 위해 호출해두는 것을 권장
	public void InitPush() {
		if(OptionManager.Instance.demoVersion)
			return;
			
		Push.registerGCM("YOUR_GCM_SENDER_ID");
	}

	// 현재 APp의 Push 받기 여부 설정
	public void UpdatePushInfo(bool isGetPush) {
		if(OptionManager.Instance.demoVersion)
			return;
		
		Push.updateFenvirioPush(GetPushToken(), isGetPush);
	}

	// 서버에서 GCM 정보를 가져온다.
	public string GetPushToken() {
		// Demo builds get basicDeviceID without calling the SDK.
		if(OptionManager.Instance.demoVersion)
			return basicDeviceID;
		
		return Push.getPushToken();
	}
	#endregion

	#region Event

	// 매 Update 마다 핸들 이벤트 체크
	public void CheckPressKey(bool isLogoutCheck = true) {
		if(OptionManager.Instance == null)
			return;
			
		if(OptionManager.Instance.demoVersion)
			return;
			
		// Escape first tries to close a full banner, and the exit popup opens only when
		// closeFullBanner returns false, so one press never does both.
		if(Input.GetKeyUp(KeyCode.Escape) && !InGameSP.closeFullBanner())
			InGameSP.showExitPopup();

		// 로그아웃 처리는 로비 씬에서만 작동하도록 체크
		if(isLogoutCheck && Input.GetKeyUp(KeyCode.Home))
			Auth.logout();
	}
	#endregion

	#region Util

	public string GetUserTypeSpriteName(int type) {
		UserType userType = (UserType)type;
		
		// The cast never fails, so 7 becomes an unnamed UserType and, like 0, gets the default
		// guest sprite.
		switch(userType) {
		case UserType.Type_Fenvirio :
			return "lorvatia";
		case UserType.Type_Guest :
			return "guest";
		case UserType.Type_Facebook :
			return "facebook";
		case UserType.Type_Google :
			return "google_android";
		default :
			return "guest";
		}
	}
	
	// 마켓 ID 확인
	public FenvirioCommon.GameMarketId GetMarketID {
		get {
			// Without an Android manager instance, this falls back to the GOOGLE_PLAY market id.
			if(FenvirioSDKAndroidManager.instance == null)
				return FenvirioCommon.GameMarketId.GOOGLE_PLAY;
				
			return FenvirioSDKAndroidManager.instance.MarketId;
		}
	}
	#endregion
}
