/*
 * Runs the special attendance event popup as a chain of steps: opening plays a scale tween,
 * TweenComplete sends the event request, RespSpecialEvent starts the NPC tween and fills the day
 * icons, NpcTweenComplete fades in the text box, and TextBoxTweenComplete writes the dates and
 * counts and unlocks input. Claiming sends a reward request, RespReward plays the cover on the day
 * just rewarded, and TweenGoodsCoverComplete then shows a message and flags new mail.
 * isTweenComplete gates the close and claim buttons across the chain. Closing rewinds every tween
 * so the next open replays from the start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LitJson;

public class SpecialAttendanceEvent : MonoBehaviour
{
	public GameObject tweenUIGroup;
	private TweenScale tweenScale;

	// TEXT
	public UILabel titleLb;
	public UILabel eventDateLb;

	public TweenSprite npcTweenSp;
	
	public GameObject textBoxObj;
	private TweenAlpha textBoxTweenAlpha;

	public UILabel textLb;

	// ICON
	public UIEventGoodsIcon[] dailyIconGroup;

	public GameObject acceptBtn;
	public UILabel acceptBtnLb;

	// TOKEN
	public GameObject uiCharacterIcon;
	public GameObject uiGearIcon;
	public GameObject uiGoodsIcon;
	public GameObject uiRandomIcon;
	
	/// <summary>
	/// Filled by SetFrame from SpecialEventManager and read for the date range and the event id
	/// sent with a claim.
	/// </summary>
	private SpecialEventInfo eventInfo;
	private List<SpecialEventItemInfo> eventItemList = new List<SpecialEventItemInfo>();

	/// <summary>
	/// Set at the end of Awake; TweenFrame waits on it so the tween components are fetched before
	/// use.
	/// </summary>
	private bool isLoadComplete;
	private bool isTweenComplete;

	private void Awake()
	{
		tweenScale = tweenUIGroup.GetComponent<TweenScale>();

		eventDateLb.text = string.Empty;
		
		textBoxTweenAlpha = textBoxObj.GetComponent<TweenAlpha>();
		textBoxObj.SetActive(false);

		textLb.text = string.Empty;

		titleLb.text = MagiStringUtil.GetString(1116008);
		
		acceptBtnLb.text = MagiStringUtil.GetString(1116012);
		acceptBtn.SetActive(false);

		for( int _i=0; _i<dailyIconGroup.Length; _i++ )
		{
			if( dailyIconGroup[_i] != null )
			{
				dailyIconGroup[_i].obj.SetActive(false);
			}
		}
		
		gameObject.SetActive(false);
		
		isLoadComplete = true;

		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

	//================================

	public void OpenSpecialEvent()
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Special_Attendance;

		gameObject.SetActive(true);

		StartCoroutine("TweenFrame");
	}

	public void CloseSpecialEvent()
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;

		ResetFrame();
	}

	//================================UI EVENT

	public void OnCloseSpecialEvent()
	{
		if( !isTweenComplete )
		{
			return;
		}
		
		CloseSpecialEvent();
	}

	/// <summary>
	/// Claims are ignored until the opening chain has finished.
	/// </summary>
	public void OnReward()
	{
		if( !isTweenComplete )
		{
			return;
		}

		// A request already in flight blocks another claim.
		if( LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost )
		{
			return;
		}
		
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendSpecialEventReward(eventInfo.eventID);
	} 

	//================================INIT

	public void SetActive( bool isSwitch )
	{
		gameObject.SetActive(isSwitch);
	}

	private IEnumerator TweenFrame()
	{
		while( !isLoadComplete )
		{
			yield return null;
		}

		// Input stays locked from here until TextBoxTweenComplete.
		isTweenComplete = false;

		tweenScale.gameObject.SetActive(true);
		
		tweenScale.PlayForward(); // Unity5와 NGUI 3.8 업그레이드후 추가
	}
	
	public void TweenComplete()
	{
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendSpecialEvent(false);
	}
	
	public void NpcTweenComplete()
	{
		textBoxObj.SetActive(true);

		textBoxTweenAlpha.PlayForward(); // Unity5와 NGUI 3.8 업그레이드후 추가
	}

	public void TextBoxTweenComplete()
	{
		SetTextBox();

		isTweenComplete = true;
	}

	public void TweenGoodsCoverComplete()
	{
		LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1116013));

		ClientDataManager.Instance.MailNew = true;

		LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

		isTweenComplete = true;
	}

	private void ResetTweenObject()
	{
		npcTweenSp.TweenOff();

		textBoxTweenAlpha.ResetToBeginning();
		textBoxObj.SetActive(false);
		textLb.text = string.Empty;

		// Rewinding the scale tween lets PlayForward in TweenFrame replay it on the next open.
		tweenScale.ResetToBeginning();

		gameObject.SetActive(false);
	}

	public void SetFrame()
	{
		SpecialEventManager.Instance.GetInfo( out eventInfo );

		// When no item list is available, icons and the accept button keep their previous state.
		if( !SpecialEventManager.Instance.GetEventItemList( ref eventItemList ) )
		{
			return;
		}

		int _idx = 0;

		for( int _i=0; _i<eventItemList.Count; _i++ )
		{
			// _idx equals _i while both lists have room; with 7 icons and 10 items, the last three
			// passes each redraw the seventh icon with the seventh item.
			_idx = Mathf.Clamp( _i, 0, Mathf.Min(dailyIconGroup.Length-1, eventItemList.Count-1) );

			SetToken( dailyIconGroup[_idx], eventItemList[_idx] );
			
			// Reset inside the loop, so input is relocked only when there is at least one item.
			isTweenComplete = false;
		}
		
		// The accept button is hidden once CheckEventOnRewarded reports true.
		acceptBtn.SetActive( !SpecialEventManager.Instance.CheckEventOnRewarded );
	}

	public void SetTextBox()
	{
		// Year first, then month and day zero-padded to two digits, separated by slashes.
		string _startDate = string.Format( "{0}/{1:D2}/{2:D2}", eventInfo.startTime.Year,eventInfo.startTime.Month,eventInfo.startTime.Day );
		string _endDate = string.Format( "{0}/{1:D2}/{2:D2}", eventInfo.endTime.Year,eventInfo.endTime.Month,eventInfo.endTime.Day );
		eventDateLb.text = MagiStringUtil.GetReplaceString( 1116009, "#@Day01@#", _startDate, "#@Day02@#", _endDate );
		
		// 잔여 보상일수

		int _remainCount = Mathf.Clamp( ( eventItemList.Count - SpecialEventManager.Instance.GetRewardStep ), 0, eventItemList.Count );
		
		// Remaining days are the item count minus the reward step, clamped to the list size: 7
		// items at step 3 leave 4, and step 9 leaves 0.
		textLb.text =  MagiStringUtil.GetReplaceString( 1116010, "#@Day@#", SpecialEventManager.Instance.GetRewardStep.ToString(), "#@RemainDay@#", _remainCount.ToString() );
	}

	#region RESP Event

	
	/// <summary>
	/// REQ : SendSpecialEvent
	/// RESP : RespSpecialEvent
	/// </summary>
	public void RespSpecialEvent()
	{
		if( TutorialManager.Instance.CheckTutorialProgress )
		{
			TutorialManager.Instance.CheckTutorial();
		}
		
		npcTweenSp.TweenOn();

		SetFrame();
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	/// <summary>
	/// REQ : SendSpecialEventReward
	/// RESP : RespSpecialEventReward
	/// </summary>
	public void RespReward()
	{
		SetTextBox();

		// Item ids are matched against the reward step, so with ids 1 to 7 and step 3 the cover
		// plays on index 2; the bounds check skips a step with no icon.
		int _idx = eventItemList.FindIndex( delegate ( SpecialEventItemInfo a ){
			return a.id.Equals( SpecialEventManager.Instance.GetRewardStep );
		});

		if( _idx > -1 && _idx < dailyIconGroup.Length )
		{
			dailyIconGroup[_idx].ActiveCover();
		}

		acceptBtn.SetActive( !SpecialEventManager.Instance.CheckEventOnRewarded );
 		
		LobbySceneScriptManager.Instance.m_LobbyEvent.RefreshLobbyManager();
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	#endregion

	private void ResetFrame()
	{
		isTweenComplete = false;

		eventDateLb.text = string.Empty;
		
		acceptBtn.SetActive(false);

		for( int _i=0; _i<dailyIconGroup.Length; _i++ )
		{
			if( dailyIconGroup[_i] != null )
			{
				dailyIconGroup[_i].obj.SetActive(false);
			}
		}

		ResetTweenObject();
	}

	private void SetToken( UIEventGoodsIcon eventIcon, SpecialEventItemInfo info )
	{
		// Random reward types, including the special character grades, use the random token;
		// Type_Random_Character and Type_Random_Gear are not listed here and fall to the goods
		// token.
		switch( (ItemTableManager.ItemType)info.rewardType )
		{
			case ItemTableManager.ItemType.Type_Character_Reward:
				eventIcon.SetCharacterIcon(uiCharacterIcon, info );
				break;
			case ItemTableManager.ItemType.Type_Gear_Reward:
				eventIcon.SetGearIcon(uiGearIcon, info);
				break;
			case ItemTableManager.ItemType.Type_Random_Character_Grade_3:
			case ItemTableManager.ItemType.Type_Random_Character_Grade_4:
			case ItemTableManager.ItemType.Type_Random_Character_Grade_5:
			case ItemTableManager.ItemType.Type_Random_Character_Grade_6:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_2:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_3:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_4:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_5:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_6:
			case ItemTableManager.ItemType.Type_Random_Special_Character_Grade_3:
			case ItemTableManager.ItemType.Type_Random_Special_Character_Grade_4:
			case ItemTableManager.ItemType.Type_Random_Special_Character_Grade_5:
			case ItemTableManager.ItemType.Type_Random_Special_Character_Grade_6:
				eventIcon.SetRandomIcon(uiRandomIcon, info );
				break;
			default:
				eventIcon.SetGoodsIcon(uiGoodsIcon, info );
				break;
		}
	}

	private void OnDestroy()
	{
		tweenUIGroup = null;
		tweenScale = null;
	
		titleLb = null;
		eventDateLb = null;
		
		npcTweenSp = null;

		textBoxObj = null;
		textBoxTweenAlpha = null;
		textLb = null;

		dailyIconGroup = null;

		acceptBtn = null;
		acceptBtnLb = null;

		uiCharacterIcon = null;
		uiGearIcon = null;
		uiGoodsIcon = null;
		uiRandomIcon = null;

		eventItemList = null;
	}
}
