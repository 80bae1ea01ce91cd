/*
 * Shows the result screen after a character power-up, enchant, rebirth or evolution. OpenFrame
 * looks up the selected character's record and table row, then starts one of three coroutines.
 * Each coroutine loads the model through CharacterManager, spawns effects and waits, switches the
 * model to its growth state, then fills the title, the battle power, the detail panel and the
 * buttons. The coroutines poll the shared character field, which LoadCharacterCompleteCB sets, so
 * they do not continue past that point until the loader's callback has run. LateUpdate keeps the
 * model on its slot, and CloseFrame removes everything spawned through DestroyAll before hiding
 * the frame and reopening the main bar.
 */
using UnityEngine;
using System.Collections;

public class UICharacterResultFrame : MonoBehaviour
{
	public GameObject tweenGroup;
	public UILabel titleLb;
	public UICharacterIcon uiCharacterShortInfo;
	public UILabel battlePowerLb;
	public UICharacterDetailInfo uiCharacterDetailInfo;
	public GameObject moreBtn;
	public UILabel moreBtnLb;
	public GameObject okBtn;
	public UILabel okBtnLb;
	public float effectTime;
	public float rebirthEffectTime;
	public GameObject[] bombEffectGroup;
	public GameObject[] backEffectGroup;
	public GameObject enchantEffect;
	public GameObject awakefffect;
	public GameObject powerValueChangeEffect;
	/// <summary>
	/// Slots indexed by PositionIndex: 0 is the model's spot, 1 is the OK button's spot when More
	/// is shown, and 2 is its spot when More is hidden. The array needs at least three entries.
	/// </summary>
	public Vector3[] position;

	private UIToastText uiToastText;	
	private enum PositionIndex
	{
		Type_None = -1,
		Type_Character = 0,
		Type_OnMore = 1,
		Type_OffMore = 2,
		Type_End = 3,
	};
	/// <summary>
	/// Set in OpenFrame and read again in RebirthResultProcess, where it tells rebirth apart from
	/// evolution.
	/// </summary>
	private CharacterManagerResultType resultType = CharacterManagerResultType.Type_None;
	private ClientDataManager.Mon_Info characterInfo;
	private CharacterTableManager.CTable characterTable;
	/// <summary>
	/// Null until LoadCharacterCompleteCB runs for the current load. The result coroutines wait on
	/// this field.
	/// </summary>
	private Character character;
	private GameObject boomEffect;
	private GameObject backEffect;

	private void Awake()
	{
		moreBtnLb.text = MagiStringUtil.GetString( 1001034 );		// 더 자세히 보기
		okBtnLb.text = MagiStringUtil.GetString( 1000128 );			// 확인
		// The result content stays hidden until a coroutine turns it on after its effect.
		tweenGroup.SetActive( false );
	}

	private void LateUpdate()
	{
		if(character != null)
		{
			// LateUpdate runs after every Update, so this moves the model back to the character
			// slot each frame, even if other code moved it earlier in that frame.
			character.gameObject.transform.localPosition = position[(int)UICharacterResultFrame.PositionIndex.Type_Character];
		}
	}

	public void OpenFrame( CharacterManagerResultType type )
	{
		gameObject.SetActive( true );
		resultType = type;
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_MainBarEvent.CloseMainBar();
		
		switch( resultType )
		{
		case CharacterManagerResultType.Type_PowerUp:
		{
			// A failed lookup here only logs an error. The case still goes on and starts its
			// coroutine.
			if( !ClientDataManager.Instance.FindMonsterInfo( ClientDataManager.Instance.Cur_Select_Player_ID, out characterInfo ) )
			{
				MagiDebug.LogError( string.Format( "Develop Result MonInfo not found. {0}", ClientDataManager.Instance.Cur_Select_Player_ID ) );
			}
			if(!CharacterTableManager.Instance.FindTable( characterInfo.nTableID, out characterTable ) )
			{
				MagiDebug.LogError( string.Format( "CharacterTable not found. {0}", characterInfo.nTableID ) );
			}
			StartCoroutine( "PowerUpResultProcess" );
		}
			break;
		case CharacterManagerResultType.Type_Enchant:
		{
			if( !ClientDataManager.Instance.FindMonsterInfo( ClientDataManager.Instance.Cur_Select_Player_ID, out characterInfo ) )
			{
				MagiDebug.LogError( string.Format( "Develop Result MonInfo not found. {0}", ClientDataManager.Instance.Cur_Select_Player_ID ) );
			}
			if(!CharacterTableManager.Instance.FindTable( characterInfo.nTableID, out characterTable ) )
			{
				MagiDebug.LogError( string.Format( "CharacterTable not found. {0}", characterInfo.nTableID ) );
			}
			StartCoroutine( "EnchantResultProcess" );
		}
			break;
		case CharacterManagerResultType.Type_Rebirth:
		case CharacterManagerResultType.Type_Evolution:
		{
			if( !ClientDataManager.Instance.FindMonsterInfo( ClientDataManager.Instance.Cur_Select_Player_ID, out characterInfo ) )
			{
				MagiDebug.LogError( string.Format( "Develop Result MonInfo not found. {0}", ClientDataManager.Instance.Cur_Select_Player_ID ) );
			}
			if(!CharacterTableManager.Instance.FindTable( characterInfo.nTableID, out characterTable ) )
			{
				MagiDebug.LogError( string.Format( "CharacterTable not found. {0}", characterInfo.nTableID ) );
			}
			// Characters of grade 5 and higher are announced through the chat manager. The source
			// is rebirth or evolution, and the table id is passed with it.
			if(characterTable.grade >= 5)
			{
				ChatManager.Instance.SendGetItem( resultType.Equals( CharacterManagerResultType.Type_Rebirth )? (int)ChatGetItemFrom.Type_Rebirth : (int)ChatGetItemFrom.Type_Evolution, characterTable.id );
			}
			// Rebirth and evolution share one coroutine, which reads resultType to choose the
			// title and the detail view.
			StartCoroutine( "RebirthResultProcess" );
		}
			break;
		}
	}

	public void CloseFrame()
	{
		// This guard lets CloseFrame be called while the frame is already hidden, and it then does
		// nothing.
		if( gameObject.activeSelf == false)
		{
			return;
		}
		// The model and the effects are children of the lobby root, not of this frame. Hiding this
		// object would leave them visible, so they are destroyed first.
		DestroyAll();
		uiCharacterDetailInfo.CloseFrame();
		tweenGroup.SetActive( false );

		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar( true );
		gameObject.SetActive( false );
	}

	private IEnumerator PowerUpResultProcess()
	{
		Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB =  new Magi.LoadAssetbundle.LoadPrefabComplateCB( LoadCharacterCompleteCB );
		CharacterManager.Instance.LoadFromTable( characterTable.id, characterInfo.guid, "", loadComplateCB );	
		// The loop checks once per frame until LoadCharacterCompleteCB assigns the model. If the
		// loader passes a null prefab, the callback returns early and this loop keeps waiting.
		while( character == null )
		{
			yield return null;
		}
		// 이펙트
		boomEffect = NGUITools.AddChild( LobbySceneScriptManager.Instance.m_Root, awakefffect );
		// The effect keeps its prefab's local position and is moved sideways by the slot's x
		// value. For example, a prefab at (0, 50, 0) and a slot x of 120 give (120, 50, 0).
		boomEffect.transform.localPosition = awakefffect.transform.localPosition + Vector3.right * position[(int)UICharacterResultFrame.PositionIndex.Type_Character].x;
		yield return new WaitForSeconds( effectTime );

		// 그로우 상태로 전환
		character.SetStateGrowth();

		// Power-up always uses the last entry of backEffectGroup. The rebirth path instead chooses
		// the entry by character type.
		backEffect = NGUITools.AddChild( LobbySceneScriptManager.Instance.m_Root, backEffectGroup[backEffectGroup.Length - 1] );
		backEffect.transform.localPosition = backEffectGroup[backEffectGroup.Length - 1].transform.localPosition + Vector3.right * position[(int)UICharacterResultFrame.PositionIndex.Type_Character].x;
		tweenGroup.SetActive( true );

		titleLb.text = MagiStringUtil.GetString( 1000123 );		// 능력치 강화 완료

		// 수치 표시
		SetTextEffect( characterInfo.GetBattlePower() - LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetLastCharacterInfo.GetBattlePower(), true );

		// Both the new and the previous info are passed, so the detail panel receives the values
		// from before and after the upgrade.
		uiCharacterDetailInfo.OpenFrame( characterInfo, LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetLastCharacterInfo );

		InitCharacterInfo();
		// The More button stays visible only while the character has not reached maximum power-up.
		SetButton( !characterInfo.bIsMaxPowerUp );

		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.ClearEventSequence();
		}
	}

	private IEnumerator EnchantResultProcess()
	{
		Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB =  new Magi.LoadAssetbundle.LoadPrefabComplateCB( LoadCharacterCompleteCB );
		CharacterManager.Instance.LoadFromTable( characterTable.id, characterInfo.guid, "", loadComplateCB );	
		while( character == null )
		{
			yield return null;
		}
		// 이펙트
		boomEffect = NGUITools.AddChild( LobbySceneScriptManager.Instance.m_Root, enchantEffect );
		boomEffect.transform.localPosition = enchantEffect.transform.localPosition + Vector3.right * position[(int)UICharacterResultFrame.PositionIndex.Type_Character].x;
		yield return new WaitForSeconds( effectTime );

		// 그로우 상태로 전환
		character.SetStateGrowth();

		tweenGroup.SetActive( true );

		titleLb.text = MagiStringUtil.GetString( 1005203 );		// 슬롯 추가 완료

		uiCharacterDetailInfo.OpenFrame( characterInfo );

		InitCharacterInfo();
		// Enchant results never show the More button, so the OK button moves to slot 2.
		SetButton( false );

		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.ClearEventSequence();
		}
	}

	private IEnumerator RebirthResultProcess()
	{
		// This is true only for Type_Rebirth. Evolution takes the false branches below.
		bool isRebirth = resultType.Equals( CharacterManagerResultType.Type_Rebirth );
		
		// 이펙트
		boomEffect = NGUITools.AddChild( LobbySceneScriptManager.Instance.m_Root, bombEffectGroup[(int)characterInfo.type] );
		boomEffect.transform.localPosition = bombEffectGroup[(int)characterInfo.type].transform.localPosition + Vector3.right * position[(int)UICharacterResultFrame.PositionIndex.Type_Character].x ;
		// The load request comes after this wait, so the loading time is added on top of
		// rebirthEffectTime.
		yield return new WaitForSeconds( rebirthEffectTime );
		backEffect = NGUITools.AddChild( LobbySceneScriptManager.Instance.m_Root, backEffectGroup[(int)characterInfo.type] );
		backEffect.transform.localPosition = backEffectGroup[(int)characterInfo.type].transform.localPosition + Vector3.right * position[(int)UICharacterResultFrame.PositionIndex.Type_Character].x ;		
		Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB =  new Magi.LoadAssetbundle.LoadPrefabComplateCB( LoadCharacterCompleteCB );
		CharacterManager.Instance.LoadFromTable( characterTable.id, characterInfo.guid, "", loadComplateCB );	
		while( character == null )
		{
			yield return null;
		}

		// 그로우 상태로 전환
		character.SetStateGrowth();

		tweenGroup.SetActive( true );

		titleLb.text = MagiStringUtil.GetString( isRebirth ? 1001002 : 1001001 );

		// Rebirth shows only the new info. Evolution also passes the previous info to the detail
		// panel.
		if(isRebirth)
		{
			uiCharacterDetailInfo.OpenFrame( characterInfo );
		}
		else
		{
			uiCharacterDetailInfo.OpenFrame( characterInfo,  LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetLastCharacterInfo );
		}

		InitCharacterInfo();
		SetButton( false );

		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.ClearEventSequence();
		}
	}

	public void OnMore()
	{
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isDuplicate = true;
			// During the tutorial, a pending select step is cleared before the frame moves on. The
			// isDuplicate result is not read here.
			if(TutorialManager.Instance.CheckSelectEventSequence( out isDuplicate ))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.UpdateCharacterListFrame();
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterInfoFrame( characterInfo, UICharacterInfoButtonIndex.Type_Character_Info ) ;
		// More opens the same info frame as OK, then opens the power-up frame for the same
		// character.
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterPowerUpFrame( characterInfo );
	}

	public void OnOk()
	{
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isDuplicate = true;
			if(TutorialManager.Instance.CheckSelectEventSequence( out isDuplicate ))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.UpdateCharacterListFrame();
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterInfoFrame( characterInfo, UICharacterInfoButtonIndex.Type_Character_Info ) ;
	}

	private void SetButton( bool isSwitch )
	{
		moreBtn.SetActive( isSwitch );
		// When More is visible, the OK button sits at slot 1. When More is hidden, it moves to
		// slot 2 so the layout stays centred.
		okBtn.transform.localPosition = position[isSwitch ? (int)UICharacterResultFrame.PositionIndex.Type_OnMore : (int)UICharacterResultFrame.PositionIndex.Type_OffMore ];
	}

	private void SetTextEffect( int value, bool isPlay )
	{
		// A change of zero shows nothing and leaves any existing toast in place.
		if (value.Equals( 0 )) 
		{
			return;
		}
			
		// Only one toast exists at a time, so the previous one is destroyed before a new one is
		// made.
		if(uiToastText != null)
		{
			Destroy( uiToastText.gameObject );
		}
		
		GameObject uiToastEffect = NGUITools.AddChild( LobbySceneScriptManager.Instance.m_UIPopupAc, powerValueChangeEffect );
		uiToastText = uiToastEffect.GetComponent<UIToastText>();
		// The "n0" format adds group separators and no decimals. For example, 12345 becomes
		// "+12,345" under an English culture.
		uiToastText.Init(string.Format("+{0:n0}", value), isPlay);		
	}

	private void InitCharacterInfo()
	{
		uiCharacterShortInfo.SetItem( characterInfo, false );
		// The placeholder "#@Value@#" in string 1000117 is replaced with the battle power,
		// formatted with group separators.
		battlePowerLb.text = MagiStringUtil.GetReplaceString( 1000117, "#@Value@#", string.Format( "{0:n0}", characterInfo.GetBattlePower() ) );	// 전투력 {배틀파워}
	}

	private void DestroyAll()
	{
		if(character != null)
		{
			Destroy( character.gameObject );
		}

		if(boomEffect != null)
		{
			Destroy( boomEffect );
		}

		if(backEffect != null)
		{
			Destroy( backEffect );
		}

		if(uiToastText != null)
		{
			uiToastText.DestroyMe();
		}
	}

	/// <summary>
	/// This is the load callback for LoadFromTable. It builds the UI model from the loaded prefab
	/// and publishes it through the character field, which releases the waiting coroutine.
	/// </summary>
	private void LoadCharacterCompleteCB( string tableName, GameObject go, System.Guid uid, string name, params object[] param )
	{
		if(go == null)
		{
			return;
		}

		GameObject character_Obj = NGUITools.AddChild( LobbySceneScriptManager.Instance.m_Root, go );
		// Multiplying by 360 enlarges the prefab to UI scale. With a prefab scale x of 1 the
		// result is 360, so the model scale becomes table scale × 360 × 0.38, which is 136.8 for a
		// table scale of 1.
		character_Obj.transform.localScale *= 360.0f;

		character = character_Obj.GetComponent<Character>();
		Model characterModel = character_Obj.GetComponent<Model>();
		PlayerController controller = character_Obj.GetComponent<PlayerController>();
		AICharacter aiControll = character_Obj.GetComponent<AICharacter>();
		NavMeshAgent agent = character_Obj.GetComponent<NavMeshAgent>();
		float scale = character_Obj.transform.localScale.x;
		characterModel.scale = characterTable.scale * scale * 0.38f;
		character_Obj.transform.localPosition = position[(int)UICharacterResultFrame.PositionIndex.Type_Character];

		// The controller, the AI and the navigation agent are turned off so the model stays still
		// in the UI.
		if(controller != null)
		{
			controller.enabled = false;
		}
		if(aiControll != null)
		{
			aiControll.enabled = false;
		}
		if(agent != null)
		{
			agent.enabled = false;
		}

		// Identity, lobby state and facing are set only when the loaded uid matches the selected
		// character. Convert.ToInt32 throws if tableName is not numeric.
		if(uid == characterInfo.guid)
		{
			character.UID = uid;
			character.Name = name;
			character.tableID = System.Convert.ToInt32( tableName );
			character.lobbyState = Character.LobbyState.Type_SelectedStay;
			Quaternion rotation = Quaternion.identity;
			// The model is turned 180 degrees about the Y axis.
			rotation.eulerAngles = new Vector3( 0.0f, 180.0f, 0.0f );
			character.transform.rotation = rotation;
			LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		}
	}

	private void OnDestroy()
	{
		tweenGroup = null;
		titleLb = null;
		uiCharacterShortInfo = null;
		battlePowerLb = null;
		uiCharacterDetailInfo = null;
		moreBtn = null;
		moreBtnLb = null;
		okBtn = null;
		okBtnLb = null;
		bombEffectGroup = null;
		backEffectGroup = null;
		enchantEffect = null;
		awakefffect = null;
		position = null;
		characterTable = null;
		character = null;
		boomEffect = null;
		backEffect = null;
		powerValueChangeEffect = null;
		uiToastText = null;
	}
}
