/*
 * Confirms the sale of one character. OpenFrame stores the record and starts Init, which fills the
 * icon, the price and the message, then plays the scale tween. OK sends the sale request, or
 * applies the sale locally during the tutorial, and then closes. Cancel only closes. Resetting the
 * tween on close makes the next open play it from the start.
 */
using UnityEngine;
using System.Collections;

public class UICharacterSellFrame : MonoBehaviour 
{
	public GameObject tweenGroup;
	private TweenScale tweenScale;
	public UILabel titleLb;
	public UICharacterIcon characterInfo;
	public UILabel sellTitleLb;
	public UILabel sellValueLb;
	public UILabel sellTextLb;
	public UILabel warningLb;
	public UILabel okBtnLb;
	public UILabel cancelBtnLb;

	private ClientDataManager.Mon_Info currentMonInfo = new ClientDataManager.Mon_Info();
	/// <summary>
	/// The sale price is the grade multiplied by this value, so grade 3 sells for 3,000 gold.
	/// </summary>
	private int sellAddValue = 1000;
	private bool isLoadComplete;

	private void Awake()
	{        
        titleLb.text = MagiStringUtil.GetString( 1005111 );
        sellTitleLb.text = MagiStringUtil.GetString( 1000156 );
        warningLb.text = MagiStringUtil.GetString( 1000159 );
        okBtnLb.text = MagiStringUtil.GetString( 1000128 );
        cancelBtnLb.text = MagiStringUtil.GetString( 1000129 );        
		tweenScale = tweenGroup.GetComponent<TweenScale>();
     	// Set only in Awake. Until then, Init waits and both buttons do nothing.
     	isLoadComplete = true;
	}

	public void OpenFrame( ClientDataManager.Mon_Info monInfo  )
	{
		currentMonInfo = monInfo;
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive( true );
		}
		StartCoroutine( "Init" );
	}
	
	private IEnumerator Init()
	{
		while(!isLoadComplete)
		{
			yield return null;
		}    
		characterInfo.SetItem( currentMonInfo );
		sellValueLb.text = string.Format( "{0:n0}", ( currentMonInfo.nGrade * sellAddValue ) );
		sellTextLb.text = MagiStringUtil.GetReplaceString( 1000158, "#@Name@#", currentMonInfo.wszName );
		tweenScale.PlayForward();
   	}
	
	public void OnOk()
	{
		if(isLoadComplete == false)
		{
			return;
		}
		
		Send_CharacterSell();
		// The frame closes even when Send_CharacterSell returns early because a request is still
		// pending.
		CloseFrame();
	}

	private void Send_CharacterSell()
	{
		// No sale is sent while another lobby request is still in progress.
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost == true)
		{
			return;
		}

		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isDuplicate = true;
			if(TutorialManager.Instance.CheckSelectEventSequence( out isDuplicate ))
			{
				// On a new tutorial step the sale is applied only on the client: gold is added,
				// the character is removed, and no server request is made. A duplicate step falls
				// through to the real request.
				if(!isDuplicate)
				{
					GoodsManager.Instance.AddGoodsValue( ItemType.Type_Gold, (currentMonInfo.nGrade * sellAddValue) );
					ClientDataManager.Instance.DeleteMonsterList_Item( currentMonInfo.nMonID );
					TutorialManager.Instance.ClearSelectEventSequence();
					return;
				}
				else
				{
					TutorialManager.Instance.ClearSelectEventSequence();
				}
			}
		}
        		
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterSell( currentMonInfo.nMonID.ToString() );
	}

	public void OnCancel()
	{
		if(isLoadComplete == false)
		{
			return;
		}
		
		CloseFrame();
	}

	public void CloseFrame()
	{
		tweenScale.ResetToBeginning();
		gameObject.SetActive( false );
	}

	private void OnDestroy()
	{
		tweenGroup = null;
		tweenScale = null;
		titleLb = null;
		characterInfo = null;
		sellTitleLb = null;
		sellValueLb = null;
		sellTextLb = null;
		warningLb = null;
		okBtnLb = null;
		cancelBtnLb = null;
	}
}
