/*
 * Shows a popup that explains an expedition entry requirement and offers to go where the player
 * can meet it. On first activation, Start fills the per-step arena point table once.
 * OpenUIHelpExpedition stores the request, sets the title and help text for its type, and plays
 * the tween. Confirm closes the popup and, after a camera fade, opens either the arena or the
 * expedition screen. Cancel only closes it. Both buttons clear a pending tutorial select step.
 */
using UnityEngine;

public struct sHelpExpeditionInfo
{
	public eHelpExpeditionType 	type;
	public int					selectItemID;

	/// <summary>
	/// Resets to type None and ID -1; with type None, both SetUIHelpExpeditionInfo and
	/// OnConfirmButton do nothing.
	/// </summary>
	public void Clear()
	{
		type 			= eHelpExpeditionType.None;
		selectItemID 	= -1;
	}
}

public class UIHelpExpedition : MonoBehaviour 
{
	public UILabel titleText;
	public UILabel limitArenaPointText;
	public UILabel limitArenaPointHelpText;
	public UILabel[] limitArenaPointClassGroupText;
	public UILabel[] limitArenaPointNumberGroupText;
	public UILabel cancelBtnText;
	public UILabel okBtnText;

	public GameObject tweenUIGroup;
	
	private Transform thisTransform;
	private TweenScale tweenScale;

	sHelpExpeditionInfo   helpExpeditionInfo;


	void Awake()
	{
		// Hiding in Awake delays Start, and with it the table fill, until OpenUIHelpExpedition
		// first activates the object.
		thisTransform = this.gameObject.transform;
		if (tweenUIGroup != null) {
			tweenScale = tweenUIGroup.GetComponent<TweenScale>();
		}
		helpExpeditionInfo.Clear();
		gameObject.SetActive(false);
	}

	void Start()
	{
		SetOnceUIHelpExpeditionInfo();
	}

	void SetOnceUIHelpExpeditionInfo()
	{
		if (limitArenaPointText != null) {
			limitArenaPointText.text = MagiStringUtil.GetString(1010107);
		}

		// The loop count comes from the class label array, so limitArenaPointNumberGroupText must
		// have at least as many entries. Label i shows step i+1, so label 0 shows step 1.
		int count = limitArenaPointClassGroupText.Length;
		ExpeditionTableManager.CTable ctable;
		for(int i = 0; i < count; ++i)
		{
			if(ExpeditionTableManager.Instance.FindExpeditionTebleByStep((i + 1), out ctable))
			{
				if (limitArenaPointClassGroupText[i] != null) {
					limitArenaPointClassGroupText[i].text = MagiStringUtil.GetString(ctable.nStepString);
				}
				
				if (limitArenaPointNumberGroupText[i] != null) {
					limitArenaPointNumberGroupText[i].text = MagiStringUtil.GetReplaceString(1010018, "#@Value@#", ctable.nPvpPoint.ToString());
				}
			}
			else
			{
				// A missing step is logged and leaves that row's labels as they were.
				MagiDebug.LogError(string.Format("Expedition Table not found. {0}", (i + 1)));
			}
		}
	}

	void SetUIHelpExpeditionInfo()
	{
		string val;
		// Only these two types change the text; any other type keeps whatever was shown before.
		switch (helpExpeditionInfo.type) 
		{
			case eHelpExpeditionType.HelpNeedArenaPoint:
			if (titleText)
			{
				val = MagiStringUtil.GetString(1010022);
				titleText.text = val;
			}
			
			if (cancelBtnText != null) {
				cancelBtnText.text = MagiStringUtil.GetString(1000129);
			}
			
			if (okBtnText != null) {
				okBtnText.text = MagiStringUtil.GetString(1000128);
			}
			
			if (limitArenaPointHelpText != null) {
				limitArenaPointHelpText.text = MagiStringUtil.GetString(1010104);
			}
			break;

			case eHelpExpeditionType.HelpNeedArenaClass:
			if (titleText)
			{
				val = MagiStringUtil.GetString(1120037);
				titleText.text = val;
			}
			
			if (cancelBtnText != null) {
				cancelBtnText.text = MagiStringUtil.GetString(1000129);
			}
			
			if (okBtnText != null) {
				okBtnText.text = MagiStringUtil.GetString(1000128);
			}
			
			if (limitArenaPointHelpText != null) {
				limitArenaPointHelpText.text = MagiStringUtil.GetString(1120035);
			}
			break;
		}
	}

	public void OpenUIHelpExpedition(sHelpExpeditionInfo info)
	{
		helpExpeditionInfo.Clear ();
		// The struct is copied by value, so later changes to the caller's copy do not affect this
		// popup.
		helpExpeditionInfo = info;

		SetUIHelpExpeditionInfo ();

		// Needs tweenScale, which Awake sets only when tweenUIGroup is assigned.
		tweenScale.gameObject.SetActive(true);
		tweenScale.Play(true);
		gameObject.SetActive(true);
	}

	public void CloseUIHelpExpedition()
	{
		if (gameObject == null)
		{
			return;
		}

		// Closing a popup that is already hidden returns before the tween is rewound.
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

		CloseUIHelpExpedition();
	}

	public void OnConfirmButton()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}		

		// Closing first deactivates the object, but helpExpeditionInfo is still read below; the
		// navigation itself runs later in the fade callback.
		CloseUIHelpExpedition ();

		switch (helpExpeditionInfo.type) 
		{
			case eHelpExpeditionType.HelpNeedArenaPoint:
			{
				System.Action act = () =>
					{
						LobbySceneScriptManager.Instance.OpenArena(false);
						ClientDataManager.Instance.AllReset_PrevPanel_Value();
					};

				LobbySceneScriptManager.Instance.SetCameraFade(act);
			}
			break;

			case eHelpExpeditionType.HelpNeedArenaClass:
			{
				// If the expedition content is closed, the popup stays closed and only a warning
				// appears.
				if(ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Expedition))
				{
					LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1010103));
					return;
				}

				System.Action act = () =>
					{
						LobbySceneScriptManager.Instance.OpenExpedition(false);
						ClientDataManager.Instance.AllReset_PrevPanel_Value();
					};
				
				LobbySceneScriptManager.Instance.SetCameraFade(act);
			}	
			break;
		}

	}

	//----------------------------------------------
	// 튜토리얼 전용 처리
	//----------------------------------------------
	public void TweenComplete()
	{
		// Clears the tutorial event waiting on this popup's open tween.
		if (TutorialManager.Instance.CheckTutorialProgress) {
			TutorialManager.Instance.ClearEventSequence ();
		}
	}

	void OnDestroy()
	{
		titleText = null;
		limitArenaPointText = null;
		limitArenaPointHelpText = null;
		limitArenaPointClassGroupText = null;
		limitArenaPointNumberGroupText = null;
		cancelBtnText = null;
		okBtnText = null;

		tweenUIGroup = null;
		thisTransform = null;
		tweenScale = null;
	}
}
