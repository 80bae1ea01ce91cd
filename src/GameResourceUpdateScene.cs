/*
 * Runs the resource update scene as a small state machine. Callbacks and message-box answers write
 * a pending step into nextLoadFileState, and Update applies it once per frame through
 * UpdateDownLoadAssetbundle. The steps run from LoadFileWait (patch info) to LoadFileStart
 * (download or skip), LoadFileUpdating, LoadFileCheck (table load) and LoadFileComplete, which
 * loads nextSceneName. UI strings come from a per-language TextAsset whose lines feed both the
 * message box and the progress view. OK presses on the box return through OnMessageBoxOKClick,
 * which retries, advances or quits depending on the message type.
 */
using UnityEngine;
using System.Collections;

public class GameResourceUpdateScene : MonoBehaviour
{
	/// <summary>
	/// Steps of the download flow. None means nothing is pending, and Update ignores both None and
	/// TypeEnd when they are pending.
	/// </summary>
	public enum eLoadFileState
	{
		//------------------------------------------------------------------------기타
		None = -1,
		//------------------------------------------------------------------------에셋번들 다운로드
		LoadFileWait = 0,		//에셋번들 다운로드 대기
		LoadFileStart,			//에셋번들 다운로드 시작
		LoadFileUpdating,		//에셋번들 다운로드 중
		LoadFileCheck,			//에셋번들 로드 체크
		LoadFileComplete,		//에셋번들 다운로드 완료
		TypeEnd
	}

	public WWW_Update_Server updateServer;
	
	public GameObject gameObjectUiUpdateMessageBox;
	public GameObject gameObjectUiUpdateProgress;
	/// <summary>
	/// Holds the language texts. SelectTextAsset picks one by matching its asset name, and index 0
	/// is the fallback.
	/// </summary>
	public TextAsset[] loadingText;

	private UIUpdateMessageBox uiUpdateMessageBox;
	private UIUpdateProgress uiUpdateProgress;
	
	private int currentTextAssetIndex;
	
	/// <summary>
	/// loadFileState is the step being handled. nextLoadFileState is a one-shot request that Update
	/// consumes and resets, so if it is set twice before Update runs, only the last value takes
	/// effect.
	/// </summary>
	private eLoadFileState loadFileState = eLoadFileState.None;
	private eLoadFileState nextLoadFileState = eLoadFileState.None;
	public string nextSceneName = string.Empty;
	
	/// <summary>
	/// Assigned at the end of Awake, so Instance is null until this component has woken, and a
	/// later instance replaces it.
	/// </summary>
	private static GameResourceUpdateScene instance = null;
	public static GameResourceUpdateScene Instance { get { return instance; } }

	void Awake ()
	{ 
		ClientDataManager.Instance.SelectSceneMode = ClientDataManager.SceneMode.Update;
		
		if(gameObjectUiUpdateMessageBox != null)
		{
			uiUpdateMessageBox = gameObjectUiUpdateMessageBox.GetComponent<UIUpdateMessageBox>();
			// Every OK press on the box is routed to OnMessageBoxOKClick from here on.
			uiUpdateMessageBox.delegateMessageBoxOKClick += OnMessageBoxOKClick;
		}
		
		if(gameObjectUiUpdateProgress != null)
		{
			uiUpdateProgress = gameObjectUiUpdateProgress.GetComponent<UIUpdateProgress>();
		}
		
		instance = this;
	}
	
	IEnumerator Start ()
	{
		// Waits one frame at a time until the patch manager reports its start-up load complete;
		// SelectTextAsset then reads its options.
		while (!PatchManager.Instance.CheckLoadStartComplete)
		{
			yield return null;
		}
		
		SelectTextAsset();
		ParsingUIString();
		
		// Polls each frame until the SDK manager exists, then asks it for permissions once.
		while(FenvirioSDKManager.Instance == null)
		{
			yield return null; 
		}
		
		FenvirioSDKManager.Instance.RequestPermissions();
	}
	
	void LateUpdate ()
	{
		// Checked every frame because the SDK manager may not exist yet.
		if(FenvirioSDKManager.Instance != null)
		{
			FenvirioSDKManager.Instance.CheckPressKey(false);
		}
	}
	
	/// <summary>
	/// Picks the first asset whose name contains the language name. The language comes from the
	/// patch manager's options when they are available, and otherwise is mapped from the device
	/// language. If no name matches, index 0 is kept; if the array is null, the index is left
	/// untouched.
	/// </summary>
	void SelectTextAsset ()
	{
		if(loadingText == null)
			return;
		
		currentTextAssetIndex = 0;
		
		PatchManager.OptionInfo optionInfo;
		
		if(PatchManager.Instance.GetOption(out optionInfo))
		{
			for(int i = 0; i < loadingText.Length; i++)
			{
				if(0 <= loadingText[i].name.IndexOf(optionInfo.systemLanguage.ToString()))
				{
					currentTextAssetIndex = i;
					break;
				}
			}
		}
		else
		{
			for(int i = 0; i < loadingText.Length; i++)
			{
				if(0 <= loadingText[i].name.IndexOf(OptionManager.Instance.GetSystemLanguage(Application.systemLanguage).ToString()))
				{
					currentTextAssetIndex = i;
					break;
				}
			}
		}
	}
	
	void ParsingUIString ()
	{
		if(loadingText[currentTextAssetIndex] != null)
		{
			// Splitting on both \r and \n with empty entries removed handles CRLF endings and
			// blank lines.
			char[] delimiterChar = { '\r', '\n' };
			string[] stringLine = loadingText[currentTextAssetIndex].text.Split(delimiterChar, System.StringSplitOptions.RemoveEmptyEntries);
	
			for(int i = 0; i < stringLine.Length; i++)
			{
				string[] field = stringLine[i].Split('#');
				
				field[1] = field[1].Replace("<br>","\n");
				
				uiUpdateMessageBox.SetStringText(System.Convert.ToInt32(field[0]), field[1]);
				uiUpdateProgress.SetStringText(System.Convert.ToInt32(field[0]), field[1]);
			}
		}
	}
	
	void Update ()
	{
		if(nextLoadFileState != eLoadFileState.None && nextLoadFileState != eLoadFileState.TypeEnd)
		{
			loadFileState = nextLoadFileState;
			// Cleared before the handler runs, so a step that the handler queues (such as
			// LoadFileUpdating) survives until the next frame instead of being wiped.
			nextLoadFileState = eLoadFileState.None;
			
			UpdateDownLoadAssetbundle();
		}
	}
	
	//에셋번들 다운로드
	void UpdateDownLoadAssetbundle ()
	{
		// Fetches patch info when online; otherwise it shows the no-internet box, whose OK queues
		// this state again. The bar resets to zero either way.
		if(loadFileState == eLoadFileState.LoadFileWait)
		{
			MagiDebug.Log(eLoadFileState.LoadFileWait);
			CheckDownloadAssetBundle();
			
			uiUpdateProgress.SetMessageText(UIUpdateProgress.eStringType.CheckGameResource);
			uiUpdateProgress.SetUIUpdateProgress(0f, 0f);
		}
		else if(loadFileState == eLoadFileState.LoadFileStart)
		{
			MagiDebug.Log(eLoadFileState.LoadFileStart);
			StartDownloadAssetBundle();
		}
		else if(loadFileState == eLoadFileState.LoadFileUpdating)
		{
			MagiDebug.Log(eLoadFileState.LoadFileUpdating);
			uiUpdateProgress.SetMessageText(UIUpdateProgress.eStringType.UpdateGameResource);
		}
		else if(loadFileState == eLoadFileState.LoadFileCheck)
		{
			// Starts the table load and a coroutine that queues LoadFileComplete once the load
			// reports done.
			MagiDebug.Log(eLoadFileState.LoadFileCheck);
			
			LoadTableManager.Instance.StartLoadTable();
			StartCoroutine("CheckLoadTableComplete");
			
			uiUpdateProgress.SetMessageText(UIUpdateProgress.eStringType.CheckGameResource);
		}
		else if(loadFileState == eLoadFileState.LoadFileComplete)
		{
			MagiDebug.Log(eLoadFileState.LoadFileComplete);
			uiUpdateProgress.SetMessageText(UIUpdateProgress.eStringType.CompleteGameResource);
			uiUpdateProgress.SetUIUpdateProgress(1f, 1f);
			
			// An empty nextSceneName leaves the scene in place.
			if(nextSceneName != string.Empty)
				Application.LoadLevelAsync(nextSceneName);
		}
	}
	
	/// <summary>
	/// Counts nCount as 100 each plus fPer for the current bundle, divides by 100 per bundle and
	/// clamps the result to 0..1. For example, nCount 2, nTotalCount 4 and fPer 0.5 give 200.5 /
	/// 400 = 0.50125.
	/// </summary>
	public void DownloadAssetBundleCB (int nCount, int nTotalCount, float fPer)
	{
		int nTotalCurrCount = nCount + 1;
		float nTotalPer = Mathf.Clamp((((nCount * 100f) + fPer) / (nTotalCount * 100f)), 0f, 1f);
		
		uiUpdateProgress.SetUIUpdateProgress(nTotalPer, fPer);
		
		// Forces the bar full on the last bundle: nCount 3, nTotalCount 4 and fPer 1 give
		// nTotalCurrCount 4, but the formula yields only 301 / 400 = 0.7525.
		if(nTotalCurrCount >= nTotalCount && fPer >= 1f)
		{
			uiUpdateProgress.SetUIUpdateProgress(1f, 1f);
		}
	}
	
	void StartDownloadAssetBundle ()
	{
		// Downloads only for the Live path type with both managers present; any other case goes
		// straight to the table check.
		if(OptionManager.Instance != null && OptionManager.Instance.pathType == OptionManager.EPathType.Live && PatchManager.Instance != null)
		{
			// Registered before StartDownload so that progress reports during the download reach
			// DownloadAssetBundleCB.
			PatchManager.Instance.SetDownloadAssetBundleCB(DownloadAssetBundleCB);
			PatchManager.Instance.StartDownload();
			
			nextLoadFileState = eLoadFileState.LoadFileUpdating;
		}
		else
		{
			LoadFromDownloadComplete();
		}
	}
	
	public void UpdateMessageBox (UIUpdateMessageBox.eStringType messageType, bool isConfirmBtnType, params object[] param)
	{
		uiUpdateMessageBox.OpenUIUpdateMessageBox(messageType, isConfirmBtnType, param);
	}
	
	/// <summary>
	/// Outside code can queue a step here; it takes effect on the next Update.
	/// </summary>
	public void SetNextLoadFileState (eLoadFileState state)
	{
		nextLoadFileState = state;
	}
	
	/// <summary>
	/// On carrier data with a new asset version, the user is asked first, and the UseWIFI OK then
	/// queues LoadFileStart. Every other reachability value, including no connection, starts
	/// directly.
	/// </summary>
	public void CheckWifiConnect (bool isNewAssetVersion)
	{
		if(Application.internetReachability.Equals(NetworkReachability.ReachableViaCarrierDataNetwork))
		{
			if(isNewAssetVersion)
				uiUpdateMessageBox.OpenUIUpdateMessageBox(UIUpdateMessageBox.eStringType.UseWIFI, true);
			else
				nextLoadFileState = eLoadFileState.LoadFileStart;
		}		
		else
		{
			nextLoadFileState = eLoadFileState.LoadFileStart;
		}
	}
	
	void CheckDownloadAssetBundle ()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			PatchManager.Instance.LoadPatchInfo();
		}
		else
		{
			uiUpdateMessageBox.OpenUIUpdateMessageBox(UIUpdateMessageBox.eStringType.NotInternetService, false);
		}
	}
	
	/// <summary>
	/// Skips or ends the download by queuing the table check.
	/// </summary>
	public void LoadFromDownloadComplete ()
	{
		nextLoadFileState = eLoadFileState.LoadFileCheck;
	}
	
	public void SetAssetBundleMessageText (bool isCaching)
	{
		// True shows the check text and false shows the update text.
		uiUpdateProgress.SetMessageText(isCaching ? UIUpdateProgress.eStringType.CheckGameResource : UIUpdateProgress.eStringType.UpdateGameResource);
	}
	
	void OnMessageBoxOKClick (UIUpdateMessageBox.eStringType messageType, params object[] param)
	{
		switch(messageType)
		{
		case UIUpdateMessageBox.eStringType.NotInternetService:
			nextLoadFileState = eLoadFileState.LoadFileWait;
			break;
		
		case UIUpdateMessageBox.eStringType.GameQuit:
			MagiUtil.GarbageCollect();
			Application.Quit();
			break;
			
		case UIUpdateMessageBox.eStringType.RetryUpdateDateFile:
			// param[0] must be the int passed when the retry box was opened.
			StartCoroutine(PatchManager.Instance.downloadAssetBundle((int)param[0]));
			break;
			
		case UIUpdateMessageBox.eStringType.RetryUpdatePatchInfo:
			StartCoroutine(PatchManager.Instance.LoadPatchRevisionInfo());
			break;
			
		case UIUpdateMessageBox.eStringType.NewVersion:
			// Opens the store page and then quits.
			Application.OpenURL("market://details?id=com.example.gameclient");
			Application.Quit();
			break;
			
		case UIUpdateMessageBox.eStringType.RetryServerConnect:
		// Without params the previous request is sent again; otherwise param[0] must be the post
		// to queue again.
		if(param.Length.Equals(0))
			updateServer.SendPrev();
		else
			updateServer.AddPostQueue((WWW_Update_Server.WWWPOST)param[0]);
		break;
		
		case UIUpdateMessageBox.eStringType.ServerCheck:
			Application.Quit();
		break;
		
		case UIUpdateMessageBox.eStringType.UseWIFI:
			nextLoadFileState = eLoadFileState.LoadFileStart;
		break;
		
		default:
			// Any other type, such as Title or the button types, reloads patch info.
			PatchManager.Instance.LoadPatchInfo();
			break;
		}
	}
	
	/// <summary>
	/// Polls once per frame, and the queued state is applied by Update on a later frame.
	/// </summary>
	IEnumerator CheckLoadTableComplete ()
	{
		while (!LoadTableManager.Instance.LoadComplete)
		{
			yield return null;
		}
		
		nextLoadFileState = eLoadFileState.LoadFileComplete;
	}
		
	public void SendVersionCheck ()
	{
		uiUpdateProgress.SetMessageText(UIUpdateProgress.eStringType.GameVersionCheck);
		updateServer.SendVersionCheck();
	}
	
	public void SendDownLoadLog (int step)
	{
		updateServer.SendDownLoadLog(step);
	}
	
	public void RespVersionCheck (bool isSuccess, ClientDataManager.Server_ShutDown_Info shutDownInfo)
	{
		if(isSuccess)
		{
			if(!shutDownInfo.isShutDown)
			{
				nextLoadFileState = eLoadFileState.LoadFileWait;
			}
			else
			{
				uiUpdateMessageBox.OpenUIUpdateMessageBox(UIUpdateMessageBox.eStringType.ServerCheck, 
														  MagiStringUtil.GetReplaceString(uiUpdateMessageBox.GetStringText(UIUpdateMessageBox.eStringType.ServerCheck),
														  								  "@StartTime@", uiUpdateMessageBox.GetTimeText(shutDownInfo.startTime), 
																						  "@EndTime@", uiUpdateMessageBox.GetTimeText(shutDownInfo.endTime)),true);
			}
		}
		else
		{
			uiUpdateMessageBox.OpenUIUpdateMessageBox(UIUpdateMessageBox.eStringType.NewVersion, true);
		}
	}
	
	void OnDestroy ()
	{
		updateServer = null;
		
		gameObjectUiUpdateMessageBox = null;
		gameObjectUiUpdateProgress = null;
		loadingText = null;
		
		uiUpdateMessageBox = null;
		uiUpdateProgress = null;
	}
}
