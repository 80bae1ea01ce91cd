/*
 * Shows the pre-battle panel for one expedition stage. It displays the opponent from the client's
 * expedition match info, the stage number, and a gold reward that scales with the player's rank.
 * CurrentStageItemID must be set before OpenUIStageInfoExpedition, because both the fill and
 * OnBattleReadyButton look up the expedition table by that ID. Battle ready stores the stage as
 * selected, copies the current ID into StartStageItemID, and fades into the game ready screen.
 * Cancel only closes the panel, and both buttons clear a pending tutorial select step.
 */
using UnityEngine;

public class UIStageInfoExpedition : MonoBehaviour
{
	//----------------------
	// 컴포넌트
	//----------------------
	public UILabel titleText;						//타이틀
	public UILabel battleTargetText;				//전투대상 라벨
	public UILabel cancelButtonText;				//취소버튼 라벨
	public UILabel battleReadyButtonText;			//전투준비버튼 라벨
	
	public UILabel userName;						//유저이름
	public UILabel userLevelText;					//유저레벨텍스트	 
	public UILabel rewardText;						//보상텍스트
	public UILabel moneyText;						//캐쉬텍스트
	public UILabel boxText;							//획득박스텍스트
	public UISprite userRankIcon;					//라인크아이콘

	//---------------
	// tween
	//---------------
	public GameObject tweenUIGroup;				//tween처리할 ui그룹들

	private Transform thisTransform;
	private TweenScale tweenScale;

	/// <summary>
	/// currentStageItemID is the stage being shown; startStageItemID is set only when battle ready
	/// is pressed for it.
	/// </summary>
	private int currentStageItemID;
	private int startStageItemID;
		
	public int CurrentStageItemID
	{
		get
		{
			return currentStageItemID;
		}
		set
		{
			currentStageItemID = value;
		}
	}

	public int StartStageItemID
	{
		get
		{
			return startStageItemID;
		}
		set
		{
			startStageItemID = value;
		}
	}

	void Awake()
	{
		// Hiding here delays Start, and with it the fixed label text, until the first open.
		thisTransform = this.gameObject.transform;
		if (tweenUIGroup != null) {
			tweenScale = tweenUIGroup.GetComponent<TweenScale>();
		}

		//우선 숨김.
		gameObject.SetActive(false);
	}

	void Start()
	{
		SetOnceUIStageInfoExpeditionInfo();
	}	

	void SetOnceUIStageInfoExpeditionInfo()
	{
		if (battleTargetText != null) {
			battleTargetText.text = MagiStringUtil.GetString(1010013);
		}

		if (cancelButtonText != null) {
			cancelButtonText.text = MagiStringUtil.GetString(1000129);
		}
		
		if (battleReadyButtonText != null) {
			battleReadyButtonText.text = MagiStringUtil.GetString(1010005);
		}

		if (rewardText != null) {
			rewardText.text = MagiStringUtil.GetString(1010014);
		}
	}

	public void OpenUIStageInfoExpedition()
	{
		SetUIStageInfoExpeditionInfo ();

		tweenScale.gameObject.SetActive(true);
		tweenScale.Play(true);
		gameObject.SetActive(true);
	}

	void SetUIStageInfoExpeditionInfo()
	{
		ClientDataManager.Match_Info opponentInfo = ClientDataManager.Instance.Get_Expedition_Match_Info;

		ExpeditionTableManager.CTable ctable;
		// An unknown ID returns before any label is set, so the previous stage's values stay on
		// screen.
		if (!ExpeditionTableManager.Instance.FindTableByID (currentStageItemID, out ctable)) {
			MagiDebug.LogError (string.Format ("Expedition Table not found. {0}", currentStageItemID));
			return;
		}

		if (userName != null) {
			userName.text = opponentInfo.szName;
		}

		if (userLevelText != null) {
			userLevelText.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", opponentInfo.nRank.ToString());
		}	

		PvpTierTableManager.STable stable;
		// The icon follows the opponent's points; it is left unchanged if no tier matches.
		if (userRankIcon != null && PvpTierTableManager.Instance.FindPvpTierTable_Point(opponentInfo.nPoint, out stable)) {
			userRankIcon.spriteName = stable.szIconName;
		}

		if (titleText != null) {
			// Stage number 3 gives a title like "<name>-3".
			titleText.text = string.Format("{0}-{1}", MagiStringUtil.GetString(1010001), ctable.nStageNo.ToString());
		}
		
		if (moneyText != null) {
			// Gold is nGold + (int)(nGold × (rank − 1) × fGoldBonus), with the fraction truncated.
			// With nGold 100, rank 3 and bonus 0.15, that is 100 + (int)30.0 = 130; rank 1 gives
			// the base 100.
			moneyText.text = string.Format("{0:n0}", ctable.nGold + (int)(ctable.nGold * (ClientDataManager.Instance.OwnRankLevel - 1) * ctable.fGoldBonus));
		}

		if (boxText != null) {
			boxText.text = MagiStringUtil.GetString(1010113);
		}
	}

	public void CloseUIStageInfoExpedition()
	{
		if (gameObject == null)
		{
			return;
		}
		
		// A panel that is already hidden returns before the tween is rewound.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		
		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);
	}

	public void OnCancelButton()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}		

		CloseUIStageInfoExpedition();
	}

	public void OnBattleReadyButton()
	{
		ExpeditionTableManager.CTable ctable;
		// An unknown stage ID logs the error and returns before anything is stored or faded.
		if (!ExpeditionTableManager.Instance.FindTableByID (currentStageItemID, out ctable)) {
			MagiDebug.LogError (string.Format ("Expedition table not found. {0}", currentStageItemID));
			return;
		}

		//---------------
		// 선택한 스테이지 넘버 및 타입을 저장한다.
		//---------------
		ClientDataManager.Instance.SelectedStage = ctable.nStageID;
		// StartStageItemID keeps the stage that was launched even if the panel later shows another
		// one.
		startStageItemID = currentStageItemID;

		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}


		// The game ready screen opens only after the camera fade finishes.
		System.Action act = () =>
			{
				LobbySceneScriptManager.Instance.OpenGameReady(false);
			};

		LobbySceneScriptManager.Instance.SetCameraFade(act);
	}

	//----------------------------------------------
	// 튜토리얼 전용 처리
	//----------------------------------------------
	public void TweenComplete()
	{
		// Clears the tutorial event waiting on this panel's open tween.
		if (TutorialManager.Instance.CheckTutorialProgress) {
			TutorialManager.Instance.ClearEventSequence ();
		}
	}

	void OnDestroy()
	{
		titleText = null;
		battleTargetText = null;
		cancelButtonText = null;
		battleReadyButtonText = null;

		userName = null;
		userLevelText = null;
		rewardText = null;
		moneyText = null;
		boxText = null;
		userRankIcon = null;
		
		tweenUIGroup = null;
		
		thisTransform = null;
		tweenScale = null;		
	}
}
