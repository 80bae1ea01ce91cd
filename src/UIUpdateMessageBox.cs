/*
 * A modal message box for the update scene. Its texts come from loaded string lines, indexed by
 * eStringType through a table that maps each type to a string id. Awake builds that table and
 * hides the box, so Start runs only on the first open and fills the title and button labels from
 * strings already passed to SetStringText. Opening shows either one confirm button or an OK/cancel
 * pair and records the type and params. OK hands both to delegateMessageBoxOKClick and closes the
 * box, while cancel quits.
 */
using UnityEngine;

public class UIUpdateMessageBox : MonoBehaviour
{
	/// <summary>
	/// Values double as indexes into stringTableID and stringText, and TypeEnd is their length.
	/// None indexes -1 in OpenUIUpdateMessageBox.
	/// </summary>
	public enum eStringType
	{
		None = -1,
		// 와이파이 사용중 에셋번들 다운로드시
		UseWIFI,
		//인터넷 연결 서비스를 사용하실 수 있는지
		NotInternetService,
		//새로운 버전이 출시 되었습니다.
		NewVersion,
		//@StartTime@-@EndTime@ 동안 서버 점검 중입니다.
		ServerCheck,
		//시스템 메세지
		Title,
		//확인
		OkButton,
		//종료	
		GameQuit,		
		//취소
		CancelButton,
		//종료
		GameQuitTitle,

		RetryUpdateDateFile,
		RetryUpdatePatchInfo,
		RetryServerConnect,
		TypeEnd
	}

	public delegate void UpdateMessageBoxDelegate (eStringType messageType, params object[] param);
	public UpdateMessageBoxDelegate delegateMessageBoxOKClick;
	
	public GameObject tweenUIGroup;
	private TweenScale tweenScale;
	
	public UISprite bgSp;
	public UILabel titleText;
	public UILabel messageText;
	
	public GameObject okCancelBtnGroup;
	
	public UILabel okBtnLb;
	public UILabel cancelBtnLb;
	
	public GameObject confirmBtnGroup;
	public UILabel confirmText;
	
	/// <summary>
	/// The type and params from the last open, handed back on OK.
	/// </summary>
	private eStringType currentMessageType = eStringType.None;
	private int[] stringTableID;
	private string[] stringText;
	private object[] paramArray;
	
	void Awake ()
	{
		tweenScale = tweenUIGroup.GetComponent<TweenScale>();
		
		stringTableID = new int[(int)eStringType.TypeEnd];
		stringText = new string[(int)eStringType.TypeEnd];
		
		if(stringTableID != null)
		{
		// Slot n holds the string id for the type whose value is n.
		stringTableID[0] = 3;		//와이파이 사용중 에셋번들 다운로드시
		stringTableID[1] = 4;		//인터넷 연결 서비스를 사용하실 수 있는지
		stringTableID[2] = 5;		//새로운 버전이 출시 되었습니다.
		stringTableID[3] = 6;		//@StartTime@-@EndTime@ 동안 서버 점검 중입니다.
		stringTableID[4] = 1;		//시스템 메세지	
		stringTableID[5] = 2;		//확인	
		stringTableID[6] = 10;		//종료
		stringTableID[7] = 11;		//취소
		stringTableID[8] = 12;		//종료
		
		stringTableID[9] = 13;		//에셋번들 다운로드 재시도 문구
		stringTableID[10] = 14;		//버전 체크 재시도 문구
		stringTableID[11] = 15;		//마켓 서버 체크 재시도 문구
		}
				
		gameObject.SetActive(false);
	}
	
	void Start()
	{
		SetOnceUIUpdateMessageBoxInfo();
	}
	
	void SetOnceUIUpdateMessageBoxInfo ()
	{
		//	제목
		if(titleText != null)
		{
			titleText.text = stringText[(int)eStringType.Title];
		}
		
		//ok 버튼
		if(confirmText != null)
		{
			confirmText.text = stringText[(int)eStringType.OkButton];
		}
		
		//confirm 버튼
		if(okBtnLb != null)
		{
			okBtnLb.text = stringText[(int)eStringType.OkButton];
		}
		//취소 버튼
		if(cancelBtnLb != null)
		{
			cancelBtnLb.text = stringText[(int)eStringType.CancelButton];
		}
	}
	
	public void SetStringText (int id, string text)
	{
		for (int i = 0; i < (int)eStringType.TypeEnd; ++i)
		{
			// There is no break, so types sharing an id all receive the text; ids that are in no
			// slot are ignored.
			if (id == stringTableID[i])
			{
				stringText[i] = text;
			}
		}
	}
	
	public string GetStringText (eStringType messageType)
	{
		// Clamped, so None reads slot 0 and values past the end read the last slot.
		return stringText[Mathf.Clamp((int)messageType, 0, stringText.Length-1)];
	}
	
	public string GetTimeText (System.DateTime dateTime)
	{
		// Month and day are not padded, while hour and minute get two digits, so hour 9 and minute
		// 7 print as 09:07.
		return string.Format("{0}/{1}/{2} {3:D2}:{4:D2}", dateTime.Year.ToString(), dateTime.Month.ToString(), dateTime.Day.ToString(), dateTime.Hour, dateTime.Minute);
	}
	
	public void OpenUIUpdateMessageBox (eStringType messageType, bool isConfirmBtnType, params object[] param)
	{
		currentMessageType = messageType;
		paramArray = param;
		
		//-----------------------------------------------------------------------	메세지
		if(messageText != null)
		{
			messageText.text = stringText[(int)messageType];
			// The background widens with the message to its width plus 50, kept between 461 and
			// 1280, so a 300-wide message gives 461.
			bgSp.width = Mathf.Clamp(messageText.width+50, 461, 1280);
		}
		
		//-----------------------------------------------------------------------ok 버튼 컨펌 버튼
		okCancelBtnGroup.SetActive(!isConfirmBtnType);
		confirmBtnGroup.SetActive(isConfirmBtnType);
		
		gameObject.SetActive(true);
		tweenScale.gameObject.SetActive(true);
		tweenScale.PlayForward();
	}
	
	/// <summary>
	/// Same as the overload above, but with ready-made text, such as the maintenance message with
	/// its times filled in.
	/// </summary>
	public void OpenUIUpdateMessageBox (eStringType messageType, string message, bool isConfirmBtnType, params object[] param)
	{
		currentMessageType = messageType;
		paramArray = param;
		
		//-----------------------------------------------------------------------	메세지
		if(messageText != null)
		{
			messageText.text = message;
			bgSp.width = Mathf.Clamp(messageText.width+50, 461, 1280);
		}
		
		//-----------------------------------------------------------------------ok 버튼 컨펌 버튼
		okCancelBtnGroup.SetActive(!isConfirmBtnType);
		confirmBtnGroup.SetActive(isConfirmBtnType);
		
		gameObject.SetActive(true);
		tweenScale.gameObject.SetActive(true);
		tweenScale.PlayForward();
	}
	
	public void CloseUIUpdateMessageBox ()
	{
		paramArray = null;
		
		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);
	}
	
	public void OnOKButtonClick ()
	{
		// The handler runs before the close, while paramArray still holds the values from the
		// open.
		delegateMessageBoxOKClick(currentMessageType, paramArray);
		
		CloseUIUpdateMessageBox();
	}

	public void OnCancelButtonClick ()
	{
		MagiUtil.GarbageCollect();
		Application.Quit();
	}
	
	void OnDestroy ()
	{
		delegateMessageBoxOKClick = null;
		
		tweenUIGroup = null;
		tweenScale = null;
		bgSp = null;
		titleText = null;
		messageText = null;
		
		okCancelBtnGroup = null;
		okBtnLb = null;
		cancelBtnLb = null;
		
		confirmBtnGroup = null;
		confirmText = null;
		
		stringTableID = null;
		stringText = null;
		
		paramArray = null;
	}
}
