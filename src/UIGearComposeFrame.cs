/*
 * Upgrades a gear item by combining it with one other gear item that is chosen as the material.
 * UIGearComposeInfo fills one gear panel: its icon, its scaled base options and an extra option
 * row. OpenFrame switches the shared gear list panel to compose mode, and CloseFrame switches it
 * back to list mode. Clicks in that list call OnGearGroupClick, which keeps at most one material
 * in addGearID, where 0 means none. OnGearCompose checks several things before sending, and
 * RespGearCompose replaces the local gear data and opens the result frame with the before and
 * after records.
 */
using UnityEngine;


[System.Serializable]
public class UIGearComposeInfo
{
	public GameObject obj;
	public UIGearIcon uiGearIcon;
	public UIGearOptionInfo[] basicOptionGroup;
	public UILabel addOptionTitleLb;
	public UIGearOptionInfo addOptionGroup;

	public void Init()
	{
		if(addOptionTitleLb != null)
		{
			addOptionTitleLb.text = MagiStringUtil.GetString( 1007127 );		// 강화 개방 옵션
		}
	}

	/// <summary>
	/// Shows the panel and multiplies each base option by the upgrade table's multiplier for that
	/// option and trans value. For example, 50 × 1.2 shows 60. baseOptionList needs at least three
	/// entries and at least basicOptionGroup.Length entries.
	/// </summary>
	public void Init( ClientDataManager.Gear_Info gearInfo  )
	{
		SetActive( true );
		
		float value = 0.0f;
		if(uiGearIcon != null)
		{
			uiGearIcon.SetItem( gearInfo );
		}
		
		for( int i = 0; i < basicOptionGroup.Length; ++i )
		{
			value = gearInfo.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue( gearInfo.baseOptionList[i].option, gearInfo.trans );
			basicOptionGroup[i].SetValue( gearInfo.baseOptionList[i].option, value  );
		}

		// The third base option is always the one that fills the extra option row.
		value = gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue( gearInfo.baseOptionList[2].option, gearInfo.trans );
		addOptionGroup.SetValue( gearInfo.baseOptionList[2].option, value  );
	}

	public void SetActive( bool isSwitch )
	{
		if(obj != null)
		{
			obj.SetActive( isSwitch );
		}
	}

	~UIGearComposeInfo()
	{
		obj = null;
		uiGearIcon = null;
		basicOptionGroup = null;
		addOptionTitleLb = null;
		addOptionGroup = null;
	}
}

public class UIGearComposeFrame : MonoBehaviour
{
	public UILabel titleLb;
	public UIGearComposeInfo uiGearBaseInfo;
	public UIGearComposeInfo uiGearSelectInfo;
	public UILabel helpTextLb;
	public UILabel useTitleLb;
	public UILabel useValueLb;
	public UILabel okBtnLb;
	/// <summary>
	/// Indexed by ColorIndex: 0 is the colour when gold is enough, and 1 is the colour when it is
	/// short.
	/// </summary>
	public Color[] textColor;

	private enum ColorIndex
	{
		Type_None = -1,
		Type_Enable = 0,
		Type_Disable,
		Type_End,
	}

	private ClientDataManager.Gear_Info baseGearInfo;
	private ClientDataManager.Gear_Info selectGearInfo;
	/// <summary>
	/// Holds the material's itemID, or 0 when no material is selected.
	/// </summary>
	private int addGearID;
	
	public ClientDataManager.Gear_Info GetBaseGearInfo{ get{ return baseGearInfo; } }

	private void Awake()
	{       
		if(titleLb != null)
		{
			titleLb.text = MagiStringUtil.GetString( 1007184 );		// 장비 강화
		}
		if (helpTextLb != null) 
		{
			helpTextLb.text = MagiStringUtil.GetString( 1007185 );		// 강화 개방
		}
		if (useTitleLb != null) 
		{
			useTitleLb.text = MagiStringUtil.GetString( 1007186 );		// 필요 골드
		}
		if (okBtnLb != null) 
		{
			okBtnLb.text = MagiStringUtil.GetString( 1007104);					// 강화
		}
		
		if(uiGearBaseInfo != null)
		{
			uiGearBaseInfo.Init();
		}
		if(uiGearSelectInfo != null)
		{
			uiGearSelectInfo.Init();
		}

		// The labels are set once and the frame starts hidden until OpenFrame.
		gameObject.SetActive( false );
	}

	public void OpenFrame( ClientDataManager.Gear_Info info )
	{
		gameObject.SetActive( true );

		baseGearInfo = info;
		
		if(uiGearBaseInfo != null)
		{
			uiGearBaseInfo.Init( baseGearInfo );
		}

		if(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo != null)
		{
			LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.SelectModeType = UIGearManageFrame.ManageMode.Type_Compose;
		}
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.UpdateGearList( UIGearManageFrame.ManageMode.Type_Compose );
		UpdateInfo();

		if(TutorialManager.Instance.CheckTutorialProgress == true)
		{
			TutorialManager.Instance.ClearEventSequence();
		}
	}

	/// <summary>
	/// Rebuilds the base panel and the gear list. It does nothing while the frame is hidden.
	/// </summary>
	public void Refresh()
	{
		if(!gameObject.activeSelf)
		{
			return;
		}

		if(uiGearBaseInfo != null)
		{
			uiGearBaseInfo.Init( baseGearInfo );
		}

		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.UpdateGearList( UIGearManageFrame.ManageMode.Type_Compose );
		UpdateInfo();
	}

	public void OnCloseButton()
	{
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			if(TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

		CloseFrame();
	}

	public void CloseFrame()
	{
		if(gameObject.activeSelf == false)
		{
			return;
		}

		if(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo != null)
		{
			LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.SelectModeType = UIGearManageFrame.ManageMode.Type_List;
		}
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.Refresh( LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo );
		// The selection is cleared so the next open starts with no material.
		addGearID = 0;
		gameObject.SetActive( false);
	}

	public void OnRemoveGear( UIGearIcon icon )
	{
		// Finds the list icon with the same itemID as the removed gear and clears its selection
		// mark.
		UIGearIcon searchIcon = LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.GetGearIconList.Find((UIGearIcon a)=>a.GetGearInfo.itemID.Equals( icon.GetGearInfo.itemID ));
		searchIcon.SetSelectGroup( false );
		addGearID = 0;
		UpdateInfo();
	}

	private void UpdateInfo()
	{
		// With no material, the material panel is hidden and the cost shows 0 in the enable
		// colour.
		if(addGearID.Equals( 0 ))
		{
			uiGearSelectInfo.SetActive( false );
			if(useValueLb != null)
			{
				useValueLb.text = string.Format( "{0:n0}", 0 );
				useValueLb.color = textColor[(int)ColorIndex.Type_Enable];
			}
		}
		else
		{
			uiGearSelectInfo.Init( selectGearInfo );
			ItemAdvanceTableManager.STable stable;
			// The cost comes from the advance table row for the base gear's grade, and the colour
			// shows whether the player has enough gold. If there is no row, the label keeps its
			// previous value.
			if(ItemAdvanceTableManager.Instance.FindTable( baseGearInfo.grade, out stable) == true)
			{
				if(useValueLb != null)
				{
					useValueLb.text = string.Format( "{0:n0}", stable.fusionGold );
					useValueLb.color = textColor[GoodsManager.Instance.CheckGoodsValue( ItemType.Type_Gold, stable.fusionGold ) ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
				}
			}
		}
	}

	public void OnGearGroupClick( GameObject obj )
	{
		UIGearIcon icon = obj.GetComponent<UIGearIcon>();
		// Clicking the selected icon deselects it. Clicking another icon while one is selected
		// returns before the tutorial step and the refresh, so only one material can be selected.
		if(icon.selectedCheck.activeSelf)
		{
			addGearID = 0;
			icon.selectedCheck.SetActive( false );
		}
		else
		{
			if(addGearID.Equals( 0 ) == false)
			{
				return;
			}
	
			selectGearInfo = icon.GearItemInfo;
			addGearID = selectGearInfo.itemID;
			icon.selectedCheck.SetActive( true );
		}
	
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			if(TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

		UpdateInfo();
	}
	
	public void OnGearCompose()
	{
		// Checks run in this order: pending request, table row, gold (offering a purchase prompt
		// when short), material, and tutorial. Only when all pass is the request sent.
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost == true)
		{
			return;
		}

		ItemAdvanceTableManager.STable stable;
		if(ItemAdvanceTableManager.Instance.FindTable( baseGearInfo.grade, out stable ) == false)
		{
			return;
		}

		if(GoodsManager.Instance.CheckGoodsValue( ItemType.Type_Gold, stable.fusionGold ) == false)
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Gold_Lack, MagiStringUtil.GetString( 1102205 ), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel ); 	// 골드가 부족합니다.\r\n골드 상자를 구매하시겠습니까?\r\n(아이템 구매 화면으로 이동합니다.)
			return;
		}
		
		if( addGearID.Equals( 0 ) == true)
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage( MagiStringUtil.GetString( 1002115 ) );
			return;
		}

		if( TutorialManager.Instance.CheckTutorialProgress )
		{
			bool isDuplicate = true;
			if( TutorialManager.Instance.CheckSelectEventSequence( out isDuplicate ) )
			{
				// On a new tutorial step the step is used up and no request is sent.
				if( !isDuplicate )
				{
					TutorialManager.Instance.ClearSelectEventSequence();
					return ;
				}
				else
				{
					TutorialManager.Instance.ClearSelectEventSequence();
				}
			}
		} 
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearCompose(baseGearInfo.itemID, addGearID);
	}

	public void RespGearCompose( int newCode )
	{
		// Copies the base record before it is replaced, so the result frame can show the gear as
		// it was before.
		ClientDataManager.Gear_Info resultGear_Base = new ClientDataManager.Gear_Info(baseGearInfo);
		ClientDataManager.Gear_Info resultGear_New = null;

		// 임시 기어 리스트 삭제
		ClientDataManager.Instance.DeleteGearList_Item( selectGearInfo.itemID );
		//기어 리스트 삭제 후 신규 기어 리스트 생성
		ClientDataManager.Instance.Add_Gear_Info(baseGearInfo.itemID, newCode, 0, 0, baseGearInfo.equipMonID);
		// 재 장착시의 몬스터 정보 삭제
		int beforeMonID = baseGearInfo.equipMonID;
		// equipMonID 0 means the gear is not equipped. Otherwise, the wearer's monster info is
		// refreshed.
		if(beforeMonID.Equals( 0 ) == false )
		{	
			ClientDataManager.Instance.Refresh_Monster_Info( beforeMonID );
		}

		// 변화된 결과 장비의 정보 세팅
		if(!ClientDataManager.Instance.FindGearInfo( baseGearInfo.itemID, out resultGear_New ))
		{
			// The new record is looked up with the base itemID, which Add_Gear_Info used again
			// above.
			MagiDebug.LogError(string.Format("Promote GearInfo Found Fail. {0}", baseGearInfo.itemID));
		}
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenGearResultFrame( resultGear_Base,  resultGear_New, GearManagerResultType.Type_Compose);
	}

	private void OnDestroy()
	{
		titleLb = null;
		uiGearBaseInfo = null;
		uiGearSelectInfo = null;
		helpTextLb = null;
		useTitleLb = null;
		useValueLb = null;
		okBtnLb = null;
		textColor = null;
		baseGearInfo = null;
		selectGearInfo = null;
	}
}
