/*
 * Drives the lobby panel for one owned character. OpenFrame stores the selected Mon_Info, looks up
 * its table row and calls InitFrame, which picks one of four tabbed sub-frames (detail, skill,
 * gear, goods), closes the other three and loads the chosen one's prefab the first time through
 * LoadFrameComplateCB. A 3D model of the character is loaded through CharacterManager, pinned at
 * characterPos in each LateUpdate and turned by horizontal mouse drags. The button handlers clear
 * any pending tutorial selection step before acting, and the skill and rebirth handlers can hand
 * the switch to a server request instead. characterInfo, the sub-frame fields and the model are
 * state shared by InitFrame, Refresh and the load callbacks.
 */
using UnityEngine;
using Magi;
using System;

public class UICharacterInfoFrame : MonoBehaviour 
{
	/// <summary>
	/// Local position the model gets on load and is forced back to in every LateUpdate.
	/// </summary>
	public Vector3 characterPos;
	public UICharacterIcon uiCharacterShortInfo;
	/// <summary>
	/// SelectButton highlights entries by the integer value of UICharacterInfoButtonIndex, and
	/// InitFrame toggles slots 5, 6, 8 and 9 directly, so the array needs at least ten entries in
	/// enum order.
	/// </summary>
	public UICharacterInfoButton[] buttonGroup;
	public GameObject botGroup;
	public GameObject battlePowerGroup;
	public UILabel battlePowerLb;
	/// <summary>
	/// The character on show: set by OpenFrame, reloaded by Refresh, and changed in place by
	/// RespSkillUp before it is written back to ClientDataManager.
	/// </summary>
	ClientDataManager.Mon_Info characterInfo;
	public ClientDataManager.Mon_Info GetCurrentCharacterInfo{
		get{
			return characterInfo;
			}
	}
	/// <summary>
	/// Tab last passed to InitFrame; Refresh uses it to choose which sub-frame to update.
	/// </summary>
	UICharacterInfoButtonIndex currentMode = UICharacterInfoButtonIndex.Type_None;

	/// <summary>
	/// Each sub-frame stays null until its prefab finishes loading in LoadFrameComplateCB. After
	/// that it is reused, being opened and closed rather than loaded again.
	/// </summary>
	[HideInInspector]
	public UICharacterDetailInfo uiCharacterDetailInfo;
	[HideInInspector]
	public UICharacterSkillInfo uiCharacterSkillInfo;
	[HideInInspector]
	public UIGearManageFrame uiGearManageInfo;
	[HideInInspector]
	public UIGoodsManageFrame uiGoodsManageInfo;

	/// <summary>
	/// Filled by FindTable in OpenFrame; CreateCharacter compares its id with the loaded model's
	/// tableID to decide whether to reload.
	/// </summary>
	CharacterTableManager.CTable characterTable;
	/// <summary>
	/// Set only in LoadCharacterCompleteCB.
	/// </summary>
	Character character;
	/// <summary>
	/// Object being turned during a drag; null when no drag is active.
	/// </summary>
	GameObject dragObj;
	/// <summary>
	/// Mouse position from the previous held frame, used as the base for the horizontal delta.
	/// </summary>
	Vector3 lastDragPlayerPosition = Vector3.zero;
	/// <summary>
	/// True only while a drag that began on a collider tagged Character is in progress.
	/// </summary>
	bool isMouseDown = false;
	/// <summary>
	/// Yaw in degrees given to a freshly loaded model whose guid matches characterInfo.
	/// </summary>
	float eulerAngles = 180f;
	/// <summary>
	/// Multiplied by Time.deltaTime and by the pixel delta to give degrees per frame.
	/// </summary>
	float rotSpeed = 60f;


	
	void Awake()
	{
		// Localized string ids for the labels of the first eight buttons, in buttonGroup order.
		int[] stringNum = new int[]{
			1000135,
			1000152,
			1000153,
			1000154,
			1000119,
			1000144,
			1005201,
			1000201
		};

		// Only indices 0 to 7 are labelled here; later slots keep whatever their prefab shows, and
		// a button without textLb is skipped.
		for(int i = 0; i <= 7; ++ i)
		{
			if (buttonGroup[i].textLb != null)
			{
				buttonGroup[i].textLb.text = MagiStringUtil.GetString(stringNum[i]);
			}
		}
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so resetting localPosition here undoes any movement the
	/// model's own components made this frame; drag rotation is then applied.
	/// </summary>
	void LateUpdate()
	{
		if (character != null)
		{
			character.gameObject.transform.localPosition = characterPos;
		}

		DragCharacter();
	}

	/// <summary>
	/// Activates this object, stores info, resolves the table row, records the selection in
	/// ClientDataManager, fills the short-info icon and builds the requested tab. OnLeft and
	/// OnRight also come through here.
	/// </summary>
	public void OpenFrame(ClientDataManager.Mon_Info info, UICharacterInfoButtonIndex index = UICharacterInfoButtonIndex.Type_Character_Info)
	{
		if (!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}


		characterInfo = info;

		// A missing table entry is logged and opening goes on.
		if (!CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable))
		{
			MagiDebug.LogError(string.Format("CharacterTable not found. {0}", info.nTableID));
		}
		

		ClientDataManager.Instance.Cur_Select_Player_ID = characterInfo.nMonID;
		ClientDataManager.Instance.Set_Old_MonID(characterInfo.nMonID);
		uiCharacterShortInfo.SetItem(characterInfo, false);
		InitFrame(index);
	}

	/// <summary>
	/// Closes the detail, skill and gear sub-frames, hides this object and destroys the model. The
	/// goods sub-frame, a child of this object, goes inactive along with it.
	/// </summary>
	public void CloseFrame()
	{
		if (uiCharacterDetailInfo != null)
		{
			uiCharacterDetailInfo.CloseFrame();
		}

		if (uiCharacterSkillInfo != null)
		{
			uiCharacterSkillInfo.CloseFrame();
		}

		if (uiGearManageInfo != null)
		{
			uiGearManageInfo.CloseFrame();
		}

		this.gameObject.SetActive(false);
	
		DestroyCharacter();
	}

	/// <summary>
	/// Reloads characterInfo from ClientDataManager by the same mon id so that changes made
	/// elsewhere show, then refreshes only the current tab's sub-frame. The detail, skill and gear
	/// frames are given the info from the lobby's character manager event, not the local field.
	/// </summary>
	public void Refresh()
	{
		int currentMonID = characterInfo.nMonID;
		characterInfo = ClientDataManager.Instance.FindMonsterInfo(currentMonID);

		// Type_None and any other value match no case, so only characterInfo is updated.
		switch(currentMode)
		{
		case UICharacterInfoButtonIndex.Type_Character_Info:
			if (uiCharacterDetailInfo != null)
			{
				uiCharacterDetailInfo.Refresh(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo);
			}
			break;
		case UICharacterInfoButtonIndex.Type_Skill_Info:
			if (uiCharacterSkillInfo != null)
			{
				uiCharacterSkillInfo.Refresh(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo);
			}
			break;
		case UICharacterInfoButtonIndex.Type_Gear_Info:
			if (uiGearManageInfo != null)
			{
				uiGearManageInfo.Refresh(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo);
			}
			break;
		case UICharacterInfoButtonIndex.Type_Goods_Info:
			if (uiGoodsManageInfo != null)
			{
				uiGoodsManageInfo.Refresh();
			}
			break;
		}
	}

	/// <summary>
	/// LoadCharacterCompleteCB parents the model to the scene root, not to this object, so it is
	/// shown or hidden separately here.
	/// </summary>
	public void SetActive(bool isSwitch)
	{
		if (character != null)
		{
			character.gameObject.SetActive(isSwitch);	
		}
		
		this.gameObject.SetActive(isSwitch);
	}
	
	/// <summary>
	/// Records the tab, highlights its button, closes the other three sub-frames, opens the chosen
	/// one or loads it, sets the battle-power label and bottom group, and loads or drops the model.
	/// It then updates the buttons that depend on the character's state.
	/// </summary>
	public void InitFrame(UICharacterInfoButtonIndex index)
	{
		currentMode = index;	
		SelectButton(currentMode);
		
		switch(index)
		{
		case UICharacterInfoButtonIndex.Type_Character_Info:
			if (uiCharacterSkillInfo != null)
			{
				uiCharacterSkillInfo.CloseFrame();
			}
			
			if (uiGearManageInfo != null)
			{
				uiGearManageInfo.CloseFrame();
			}

			if (uiGoodsManageInfo != null)
			{
				uiGoodsManageInfo.CloseFrame();
			}

			// On the first visit the prefab loads asynchronously. The tab index travels in the
			// params array so that LoadFrameComplateCB knows which field to fill, and that
			// callback opens the frame itself.
			if (uiCharacterDetailInfo == null)
			{
				LoadAssetbundle.LoadPrefabComplateCB tmp = LoadFrameComplateCB;
				PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_info/Info_Character_Detail_Frame".ToLower(), Guid.Empty, tmp, new object[]{index});
			}
			else
			{
				uiCharacterDetailInfo.OpenFrame(characterInfo);
			}
			
			SetBattlePower(true);

			// Only the detail tab shows botGroup; the other three tabs hide it.
			if (!botGroup.activeSelf)
			{
				botGroup.SetActive(true);
			}
			
			CreateCharacter();
			break;
		case UICharacterInfoButtonIndex.Type_Skill_Info:
			if (uiCharacterDetailInfo != null)
			{
				uiCharacterDetailInfo.CloseFrame();
			}

			
			if (uiGearManageInfo != null)
			{
				uiGearManageInfo.CloseFrame();
			}

			if (uiGoodsManageInfo != null)
			{
				uiGoodsManageInfo.CloseFrame();
			}

			if (uiCharacterSkillInfo == null)
			{
				LoadAssetbundle.LoadPrefabComplateCB tmp = LoadFrameComplateCB;
				PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_info/Info_Character_Skill_Frame".ToLower(), Guid.Empty, tmp, new object[]{index});
			}
			else
			{
				uiCharacterSkillInfo.OpenFrame(characterInfo);
			}
			
			SetBattlePower(true);
			
			if (botGroup.activeSelf)
			{
				botGroup.SetActive(false);
			}
			
			CreateCharacter();
			break;
			
		case UICharacterInfoButtonIndex.Type_Gear_Info:
			if (uiCharacterDetailInfo != null)
			{
				uiCharacterDetailInfo.CloseFrame();
			}
			
			if (uiCharacterSkillInfo != null)
			{
				uiCharacterSkillInfo.CloseFrame();
			}

			if (uiGoodsManageInfo != null)
			{
				uiGoodsManageInfo.CloseFrame();
			}

			if (uiGearManageInfo == null)
			{
				LoadAssetbundle.LoadPrefabComplateCB tmp = LoadFrameComplateCB;
				PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_info/Info_Gear_Manage_Frame".ToLower(), Guid.Empty, tmp, new object[]{index});
			}
			else
			{
				uiGearManageInfo.OpenFrame(characterInfo);
			}

			// The gear tab hides battle power and removes the model instead of loading one.
			SetBattlePower(false);

			if (botGroup.activeSelf)
			{
				botGroup.SetActive(false);
			}

			if (character != null)
			{
				DestroyCharacter();
			}
			break;
		case UICharacterInfoButtonIndex.Type_Goods_Info:
			if (uiCharacterDetailInfo != null)
			{
				uiCharacterDetailInfo.CloseFrame();
			}
			
			if (uiCharacterSkillInfo != null)
			{
				uiCharacterSkillInfo.CloseFrame();
			}
			
			if (uiGearManageInfo != null)
			{
				uiGearManageInfo.CloseFrame();
			}

			if (uiGoodsManageInfo == null)
			{
				LoadAssetbundle.LoadPrefabComplateCB tmp = LoadFrameComplateCB;
				// The goods tab always opens on the rune list; the list type goes as a second
				// param for LoadFrameComplateCB.
				PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_info/Info_Goods_Manage_Frame".ToLower(), Guid.Empty, tmp, new object[]{index, UIGoodsManageFrame.ListType.Type_Rune});
			}
			else
			{
				uiGoodsManageInfo.OpenFrame(UIGoodsManageFrame.ListType.Type_Rune);
			}
			
			SetBattlePower(true);
			
			if (botGroup.activeSelf)
			{
				botGroup.SetActive(false);
			}
			
			CreateCharacter();
			break;
		}

		// Slots 5 and 6 swap. Slot 6 shows only when power-up is maxed and either the enchant
		// level is non-zero or the level is maxed. For example, bIsMaxPowerUp true, nEnchantLevel
		// 0 and bIsMaxLevel false show slot 5.
		if (characterInfo.bIsMaxPowerUp && (!characterInfo.nEnchantLevel.Equals(0) || characterInfo.bIsMaxLevel))
		{
			buttonGroup[5].SetActive(false);
			buttonGroup[6].SetActive(true);
		}
		else
		{
			buttonGroup[5].SetActive(true);
			buttonGroup[6].SetActive(false);
		}
		
		// Slots 8 and 9 show only when a neighbour exists for direction flag false or true, the
		// same flags that OnLeft and OnRight pass.
		buttonGroup[8].SetActive(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.CheckNearByCharacterItemListExist(characterInfo, false));
		buttonGroup[9].SetActive(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.CheckNearByCharacterItemListExist(characterInfo, true));
	}

	/// <summary>
	/// Highlights the single button whose array index equals the enum's integer value and clears
	/// the rest.
	/// </summary>
	void SelectButton(UICharacterInfoButtonIndex index)
	{
		for(int i = 0; i < buttonGroup.Length; ++ i)
		{
			buttonGroup[i].OnSelect(i.Equals((int)index));
		}
	}

	/// <summary>
	/// The out value from the tutorial check is not used here; any pending step is cleared before
	/// switching.
	/// </summary>
	public void OnDetailInfo()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;

			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

		InitFrame(UICharacterInfoButtonIndex.Type_Character_Info);
	}

	/// <summary>
	/// Ignored while a lobby server request is pending. If the tutorial step reports
	/// isTutorialEvent false, the tab opens at once; otherwise the switch is left to the request
	/// sent below, which carries the tab index.
	/// </summary>
	public void OnSkillInfo()
	{
		if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
		{
			return;
		}

		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;

			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				if (!isTutorialEvent)
				{
					TutorialManager.Instance.ClearSelectEventSequence();
					LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.InitFrame(UICharacterInfoButtonIndex.Type_Skill_Info);
					return;
				}

				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

		//제능의 안개 보유량 체크
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGoodsEssenceInfo(UICharacterInfoButtonIndex.Type_Skill_Info);
	}

	public void OnGearInfo()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;

			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		InitFrame(UICharacterInfoButtonIndex.Type_Gear_Info);
	}

	public void OnGoodsInfo()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;

			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		InitFrame(UICharacterInfoButtonIndex.Type_Goods_Info);
	}

	/// <summary>
	/// Refuses to sell when only one character is owned or when CheckTeamInfo reports the
	/// character's team slot, and shows a message instead; otherwise it opens the sell frame.
	/// </summary>
	public void OnSell()
	{
		if (ClientDataManager.Instance.GetAllMonster_List_Count().Equals(1))
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1000160));
			return;
		}

		if (ClientDataManager.Instance.CheckTeamInfo(characterInfo.teamSlot))
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Normal, MagiStringUtil.GetString(1000137), MessageBoxEvent.MessageBoxType.Type_Confirm);
			return;
		}


		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;
			
			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterSellFrame(characterInfo);

	}

	/// <summary>
	/// A character with nMaxPowerUp 0 cannot be powered up at all, and one already at bIsMaxPowerUp
	/// gets a different warning.
	/// </summary>
	public void OnPowerUp()
	{
		if (characterInfo.nMaxPowerUp.Equals(0))
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1002111));
			return;
		}

		if (characterInfo.bIsMaxPowerUp)
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1002110));
			return;
		}

		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;
			
			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterPowerUpFrame(characterInfo);
	}

	public void OnEnchant()
	{
		//강화 최대
		if (characterInfo.bIsEnchantMax)
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1005207));
			return;
		}

		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;
			
			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterEnchantFrame(characterInfo);
	}

	/// <summary>
	/// Follows the same pattern as OnSkillInfo. It is skipped while a request is pending and
	/// refused at or above PlayerMaxGrade (grade 5 with a maximum of 5 is refused). It opens
	/// directly when the tutorial step is not a tutorial event and is otherwise deferred to the
	/// rune-info request tagged Type_Rebirth.
	/// </summary>
	public void OnRebirth()
	{
		if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
		{
			return;
		}

		//환생 최대 레벨 체크
		if (characterInfo.nGrade >= ClientDataManager.Instance.PlayerMaxGrade)
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1005103));
			return;
		}

		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;

			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				if (!isTutorialEvent)
				{
					TutorialManager.Instance.ClearSelectEventSequence();
					LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterRebirthFrame(characterInfo);
					return;
				}
				else
				{
					TutorialManager.Instance.ClearSelectEventSequence();
				}
		
			}
		}

		//로고스의 조각 체크 전송
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGoodsRuneInfo(UICharacterInfoButtonIndex.Type_Rebirth);
	}

	/// <summary>
	/// Reopens on the detail tab with the neighbour for direction flag false; does nothing when
	/// there is none.
	/// </summary>
	public void OnLeft()
	{

		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;
			
			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

		ClientDataManager.Mon_Info info;
		
		if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetNearByCharacterItemListIndex(characterInfo, false, out info))
		{
			OpenFrame(info, UICharacterInfoButtonIndex.Type_Character_Info);
		}
	}

	/// <summary>
	/// Same as OnLeft, with direction flag true.
	/// </summary>
	public void OnRight()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isTutorialEvent = true;
			
			if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvent))
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

		ClientDataManager.Mon_Info info;
		
		if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetNearByCharacterItemListIndex(characterInfo, true, out info))
		{
			OpenFrame(info, UICharacterInfoButtonIndex.Type_Character_Info);
		}
	}

	/// <summary>
	/// Writes level into skill slot index, stores the whole info back in ClientDataManager,
	/// refreshes the skill frame, battle power and main bar, and turns the wait-loading frame off.
	/// </summary>
	public void RespSkillUp(int level, int index)
	{
		characterInfo.skillLevelGroup[index] = level;

		//새로운 정보로 교체 
		ClientDataManager.Instance.Set_Monster_Info(characterInfo.nMonID, characterInfo);

		if (uiCharacterSkillInfo != null)
		{
			uiCharacterSkillInfo.RefreshSkillLevelUp(characterInfo, index);
		}

		SetBattlePower(true);
		LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	/// <summary>
	/// Polled each frame from LateUpdate. A press raycasts from the effect camera and starts a drag
	/// only on a Character-tagged collider, holding the button turns the object by the horizontal
	/// pixel delta, and release ends the drag.
	/// </summary>
	void DragCharacter()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// With no model loaded, a press is ignored and no drag can start.
			if (character == null)
			{
				return;
			}
			
			RaycastHit hit;
			Ray ray = LobbySceneScriptManager.Instance.m_Effect_Camera.ScreenPointToRay(Input.mousePosition);


			// The bool result is unused. On a miss, hit stays default with a null collider, so the
			// check below fails.
			Physics.Raycast(ray, out hit);
			
			if( hit.collider != null && hit.collider.gameObject != null )
			{
				dragObj = hit.collider.gameObject;
				if( dragObj != null && dragObj.CompareTag("Character") )
				{
					isMouseDown = true;		
					lastDragPlayerPosition = Input.mousePosition;
					
					// The team slot collider is redirected to the model so that the model itself
					// turns.
					if(dragObj.name.Equals("Team_Player_Slot"))
					{
						dragObj = character.gameObject;
					}
				}
				else
				{
					isMouseDown = false;	
					dragObj = null;
				}
			}
		}

		if (Input.GetMouseButton(0))
		{
			if (isMouseDown)
			{
				if (dragObj != null)
				{
					// Example: rotSpeed 60 at 0.016 s per frame gives 0.96, so a 10-pixel move
					// left turns the object about 9.6 degrees around up.
					float angle = rotSpeed * Time.deltaTime;
					
					//왼쪽 드래그
					if (Input.mousePosition.x < lastDragPlayerPosition.x)
					{
						dragObj.transform.Rotate(Vector3.up * (lastDragPlayerPosition.x - Input.mousePosition.x) * angle);
					}
					//오른쪽 드래그
					else if (Input.mousePosition.x > lastDragPlayerPosition.x)
					{
						dragObj.transform.Rotate(Vector3.down * (Input.mousePosition.x - lastDragPlayerPosition.x) * angle);
					}
				}
			}

			// Updated on every held frame, even without a drag, so each delta is measured from the
			// previous frame and not from the press point.
			lastDragPlayerPosition = Input.mousePosition;
		}

		if (Input.GetMouseButtonUp(0))
		{
			isMouseDown = false;
			dragObj = null;
		}
	}

	/// <summary>
	/// 캐릭터 생성
	/// 테이블에 등록된 캐릭터 중 보유하지 않은 캐릭터가 들어있다. 그래서 이를 이용할 때는 에셋번들을 통해 처리해야함
	/// </summary>
	void CreateCharacter()
	{
		// Keeps the current model when its tableID already matches, so moving between tabs does
		// not reload it. Otherwise it drops the old model and requests a new load by table id and
		// guid.
		if (character != null)
		{
			if (character.tableID.Equals(characterTable.id))
			{
				return;
			}
		}
		
		DestroyCharacter();
		
		LoadAssetbundle.LoadPrefabComplateCB tmp = LoadCharacterCompleteCB;
		CharacterManager.Instance.LoadFromTable(characterTable.id, characterInfo.guid, string.Empty, tmp);
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame. The field is left assigned, and
	/// Unity's null check treats it as null once the object is gone.
	/// </summary>
	void DestroyCharacter()
	{
		if (character != null)
		{
			Destroy(character.gameObject);
		}
	}

	void LoadCharacterCompleteCB(string tableName, GameObject go, Guid uid, string name, params object[] param)
	{
		//캐릭터가 에셋번들로 처리가 불가능 할 경우 예외 처리
		if (go == null)
		{
			return;
		}

		GameObject instantiateCharacter = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, go, true);
		// Example: a prefab scale of 1 becomes 360, and a table scale of 1.5 then gives
		// model.scale 1.5 × 360 × 0.38 = 205.2.
		instantiateCharacter.transform.localScale *= 360f;

		character = instantiateCharacter.GetComponent<Character>();
		Model model = instantiateCharacter.GetComponent<Model>();
		PlayerController controller = instantiateCharacter.GetComponent<PlayerController>();
		AICharacter aiController = instantiateCharacter.GetComponent<AICharacter>();
		NavMeshAgent navMesh = instantiateCharacter.GetComponent<NavMeshAgent>();
		
		float currentScale = instantiateCharacter.transform.localScale.x;
		model.scale = characterTable.scale * currentScale * 0.38f;
		instantiateCharacter.transform.localPosition = characterPos;


		//컨트롤러는 조작 불가능하게 처음에 비활성화
		if(controller != null)
		{
			controller.enabled = false;
		}
		
		if(aiController != null)
		{
			aiController.enabled = false;
		}
		
		if(navMesh != null)
		{
			navMesh.enabled = false;
		}

		//캐릭터의 uid
		if (uid.Equals(characterInfo.guid))
		{
			character.UID = uid;
			character.Name = name;
			// tableName must be numeric, or Convert.ToInt32 throws.
			character.tableID = Convert.ToInt32(tableName);
			character.lobbyState = Character.LobbyState.Type_SelectedStay;

			Quaternion rotationValue = Quaternion.identity;
			rotationValue.eulerAngles = new Vector3(0.0f, eulerAngles, 0.0f);
			character.transform.rotation = rotationValue;
		}

		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	/// <summary>
	/// Toggles the group only when its state differs from isSwitch. When shown, the label gets the
	/// battle power with group separators, for example 12345 as 12,345 under an English culture.
	/// </summary>
	void SetBattlePower(bool isSwitch)
	{
		if (battlePowerGroup.activeSelf.Equals(!isSwitch))
		{
			battlePowerGroup.SetActive(isSwitch);
		}

		if (isSwitch)
		{
			battlePowerLb.text = MagiStringUtil.GetReplaceString(1000117,"#@Value@#", string.Format("{0:n0}", characterInfo.GetBattlePower()));
		}
	}

	/// <summary>
	/// Instantiates the sub-frame under this object; param[0] picks which field receives the
	/// component and is opened, and param[1] carries the goods list type. The prefab must hold the
	/// matching component.
	/// </summary>
	void LoadFrameComplateCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
	{
		GameObject instantiateFrame = NGUITools.AddChild(this.gameObject, o, true, true);
		
		switch((UICharacterInfoButtonIndex)param[0])
		{
		case UICharacterInfoButtonIndex.Type_Character_Info:
			uiCharacterDetailInfo = instantiateFrame.GetComponent<UICharacterDetailInfo>();
			uiCharacterDetailInfo.OpenFrame(characterInfo);
			break;
		case UICharacterInfoButtonIndex.Type_Skill_Info:
			uiCharacterSkillInfo = instantiateFrame.GetComponent<UICharacterSkillInfo>();
			uiCharacterSkillInfo.OpenFrame(characterInfo);
			break;
		case UICharacterInfoButtonIndex.Type_Gear_Info:
			uiGearManageInfo = instantiateFrame.GetComponent<UIGearManageFrame>();
			uiGearManageInfo.OpenFrame(characterInfo);
			break;
		case UICharacterInfoButtonIndex.Type_Goods_Info:
			uiGoodsManageInfo = instantiateFrame.GetComponent<UIGoodsManageFrame>();
			uiGoodsManageInfo.OpenFrame((UIGoodsManageFrame.ListType)param[1]);
			break;
		}
	}

	/// <summary>
	/// Clears the references this component holds when it is destroyed.
	/// </summary>
	void OnDestroy()
	{
		uiCharacterShortInfo = null;
		buttonGroup = null;
		botGroup = null;
		characterTable = null;
		character = null;
		dragObj = null;
	}
}
