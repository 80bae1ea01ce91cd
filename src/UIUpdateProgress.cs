/*
 * Drives a loading screen's progress slider and status label, and keeps a small per-message string
 * cache. Awake sizes the cache from the enum and fills the ID map, so SetStringText must run after
 * Awake to store anything. SetMessageText(eStringType) then shows whatever text was stored for
 * that slot.
 */
using UnityEngine;

public class UIUpdateProgress : MonoBehaviour
{
	//=========================================================================
	public enum eStringType
	{
		None = -1,
		CheckGameResource,
		CompleteGameResource,
		UpdateGameResource,
		GameVersionCheck,

		TypeEnd
	}



	//=========================================================================
	public UISlider				totalProgressBar;
	public UILabel				messageText;
	private int[]				stringTableID;
	private string[]			stringText;



	//=========================================================================
	void Awake()
	{
		// Both arrays have one slot per enum value before TypeEnd; None (-1) has no slot.
		this.stringTableID = new int[(int)eStringType.TypeEnd];
		this.stringText = new string[(int)eStringType.TypeEnd];

		if(this.stringTableID != null)
		{
			this.stringTableID[(int)eStringType.CheckGameResource] = 7;
			this.stringTableID[(int)eStringType.CompleteGameResource] = 8;
			this.stringTableID[(int)eStringType.UpdateGameResource] = 9;
			this.stringTableID[(int)eStringType.GameVersionCheck] = 16;
		}

		this.SetUIUpdateProgress(0.0f, 0.0f);
		this.messageText.text = string.Empty;
	}



	//=========================================================================
	public void SetStringText(int id, string text)
	{
		// Every slot whose table ID equals id receives the text, and an id not in the map is
		// ignored.
		for(int i=0; i<(int)eStringType.TypeEnd; i++)
		{
			if(id == this.stringTableID[i])
			{
				this.stringText[i] = text;
			}
		}
	}



	//=========================================================================
	public void SetUIUpdateProgress(float totalValue, float singleValue)
	{
		this.totalProgressBar.value = totalValue;

		if(this.totalProgressBar.valueWidget != null)
		{
			// The percentage is truncated, not rounded: 0.456 shows 45%.
			this.totalProgressBar.valueWidget.text = string.Format("{0:D1}%", (int)(totalValue * 100.0f));
		}
	}



	//=========================================================================
	public void SetMessageText(eStringType messageType)
	{
		if(this.messageText != null)
		{
			// A slot never filled by SetStringText holds null.
			this.messageText.text = this.stringText[(int)messageType];
		}
	}



	//=========================================================================
	public void SetMessageText(string text)
	{
		if(this.messageText != null)
		{
			this.messageText.text = text;
		}
	}



	//=========================================================================
	void OnDestroy()
	{
		this.totalProgressBar = null;
		this.messageText = null;
		this.stringTableID = null;
		this.stringText = null;
	}
}
