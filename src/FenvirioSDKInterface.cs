using UnityEngine;

// SDK -> Unity 호출
public interface FenvirioSDKInterface
{
    /**
     * Unity에서 일시정지 상태일 때 호출된다.
     */
    void onUnityPause(string val);
    
    /**
     * 언어변경이 성공했을 때 호출된다.
     */
    void onChangeLanguageSuccess();
    //=============== ANDROID ==================
    /**
     * 권한 요청 결과가 전달될 때 호출된다.
     */
    void onRequestPermissionsResult(int requestCode, bool permissionGranted);
    /**
     * USame 초기화가 성공했을 때 호출된다.
     */
    void onAuthInitSuccess(bool guest, bool fenvirio);
    /**
    * USame 초기화 실패했을 때 호출된다.
    */
    void onInitAuthFailed();
    /**
     * FenvirioSDK USAME 로그인이 성공했을 때 호출된다.
     */
    void onLoginSuccess(string sessionToken, string extendToken, int userType);
    /**
     * 게임 재시작 시 호출된다. 게스트 로그인이 연결 됐을 경우 User Type의 값이 2가 되며, 이때 Guest Token이 Session Token으로 넘어온다.
     * 게스트 계정으로 정상적으로 로그인 되어있는 상태에서 게임을 최초로 실행했을 경우에는 onLoginSuccess로 호출되고,
     * 게임에 다른 계정으로 정상적으로 로그인 되어있는 상태에서 다시 실행했을 경우에는 onReboot 으로 호출됨.
     * sessionToken 이 null 일 경우 onLogoutSuccess 함수를 호출해 주시면 로그인 동작으로 처리하도록 예외처리.
     */
    void onReboot(string sessionToken, string extendToken, int userType);
    /**
     * USame 로그아웃이 성공했을 때 호출된다.
     */
    void onLogoutSuccess();
    /**
     * 작업 이후 실패했을 때 resultCode와 함께 호출된다.
     */
    void onFailure(string resultCode);
    /**
     * User Banner를 닫을 때 호출된다.
     *
     * @Param bannerType : Banner Type -> 0 = INTERCEPT, 1 = NOTICE_NOT_EVENT, 2 = NOTICE_EVENT
     */
    void closeFullBannerUser(string bannerType);
    /**
     * User Banner 1회성(종료 or 재실행 시 다시 조회)으로 실행됐을 경우 Close 기능이 없는 배너를 사용자가 직접 닫을 수 없기에, 일정시간이 지난 후 호출된다.
     * 특별한 이슈가 아니면 해당 Callback에 대해 처리해주지 않아도 됩니다.
     *
     * @Param bannerType : Banner Type -> 0 = INTERCEPT, 1 = NOTICE_NOT_EVENT, 2 = NOTICE_EVENT
     */
    void closeFullBannerNothing(string bannerType);
    /**
     * 약관재동의창이 닫히면 호출된다.
     */
    void onAgreementClosed();
    /**
     * 약관보기창을 닫으면 호출된다.
     */
    void onWebViewClosed();
    /**
     * 배너 또는 공지사항에서 인게임 이동 버튼 클릭 시 호출된다.
     */
    void onMoveInGame(string promotionLink);
    /**
     * 플로팅 버튼이 정상 출력되었을 경우 호출된다.
     */
    void onFloatingSuccess();
    /**
     * 플로팅 버튼이 정상 출력되지 않았을 경우 호출된다.
     */
    void onFloatingFailure();
    /**
     * 게임종료 팝업 클릭 시 호출된다.
     */
    void exitApplication();
    /**
     * 게임종료 팝업 종료 시 호출된다.
     */
    void onExitPopupDismissed();
    /**
     * 인앱결제가 성공했을 경우 호출된다.
     */
    void onPaySuccess(string payInfo);
    /**
     * 인앱결제에 실패했을 경우 호출된다.
     */
    void onPayFailed(string error);
    /**
     * getProductInfoList에 대한 Callback 함수
     */
    void onProductInfoResult(string productInfos);
    
    // Push관련 Callback
    /**
     * Push토큰 등록완료 시 호출
     */
    void onPushSuccess(string pushToken, bool isGetPush);
    /**
     * Push감지 시 호출
     * String 타입의 JSON으로 넘어감
     */
    void onPushReceived(string data);
}
