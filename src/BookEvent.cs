/*
 * Drives the lobby's collection book, a panel with three tabs (character list, gear list,
 * chain-break list) and a character detail view opened from the character list. OpenBook shows the
 * panel, hooks the main bar's back button and calls InitFrame. InitFrame records the mode,
 * highlights the matching tab button and closes the other sub-frames. It then either reopens a
 * sub-frame that is already loaded or requests its prefab, and the load finishes in
 * LoadPanelComplateCB. The uiBookMode field is shared by these paths and decides what the back
 * button does, and CloseBook undoes OpenBook and closes every loaded sub-frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class BookEvent : MonoBehaviour {
	/// <summary>
	/// Values 0 to 2 double as indexes into buttonGroup through SelectButton; Type_Character_Detail
	/// is set by OnCharacterIconClick rather than through InitFrame.
	/// </summary>
	public enum UIBookMode {
		Type_None = -1, 
		Type_CharacterList = 0, 
		Type_Gear, 
		Type_ChainBreak, 
		Type_Character_Detail, 
		Type_End
	};
	/// <summary>
	/// Current view; OnBookPrevBtn reads it to choose between leaving the detail view and leaving
	/// the book.
	/// </summary>
	UIBookMode uiBookMode;

	/// <summary>
	/// Tab buttons; Awake writes labels to indexes 0 to 2, so at least three entries are required.
	/// </summary>
	public UICharacterInfoButton[] buttonGroup;
	public GameObject mainGroup;

	public UILabel titleLb;
	public UILabel helpTextLb;

	/// <summary>
	/// These sub-frames stay null until their prefab is first loaded in LoadPanelComplateCB; later
	/// openings reuse the same instances.
	/// </summary>
	[HideInInspector] public UIBookCharacterList uiCharacterList;
	[HideInInspector] public UIBookCharacterDetail uiCharacterDetail;
	[HideInInspector] public UIBookGearList uiGearList;
	[HideInInspector] public UIBookChainBreakList uiChainBreakList;

	public string soundPathName = string.Empty;

	//-------------------------------------------------------------------------------
	// Event
	//-------------------------------------------------------------------------------
	void Awake() {
		// Labels for the first three tab buttons, in enum order; the loop below runs i = 0, 1, 2.
		int[] collectionStringID = { 1000135, 1000153, 1006301 };
		for (int i = 0, length = 2; i <= length; i++) {
			if (buttonGroup[i].textLb != null) {
				buttonGroup[i].textLb.text = MagiStringUtil.GetString(collectionStringID[i]);
			}
		}

		if (CollectionListTableManager.Instance != null)
		{
			CollectionListTableManager.Instance.SetCollectionList();	
		}

		// The book starts hidden and is shown only by OpenBook; the lobby manager is then told
		// this panel has finished loading.
		gameObject.SetActive(false);
		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

	//-------------------------------------------------------------------------------
	// Open / Close
	//-------------------------------------------------------------------------------
	public void OpenBook(UIBookMode mode = UIBookMode.Type_CharacterList)
    {
		ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_Book;
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar();
		// Each OpenBook adds this handler once more and each CloseBook removes one, so the two
		// calls must stay paired or one back press runs it several times.
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick += OnBookPrevBtn;
		AudioClipManager.Instance.LoadSound(soundPathName);
		gameObject.SetActive(true);
		// The panel is activated before InitFrame opens a sub-frame inside it; the wait-loading
		// overlay is hidden last.
		InitFrame(mode);
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

	public void CloseBook() {
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick -= OnBookPrevBtn;
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false);
		// Called here with no id; OnCharacterIconClick passes a single character id to the same
		// method.
		ClientDataManager.Instance.Set_Book_Group_New_Delete();

		// Every loaded sub-frame is closed, whichever tab was showing, so the next OpenBook starts
		// with only its own tab open.
		if (uiCharacterList != null) {
			uiCharacterList.CloseFrame();	
		}
		if (uiCharacterDetail != null) {
			uiCharacterDetail.CloseFrame();	
		}
		if (uiGearList != null) {
			uiGearList.CloseFrame();	
		}
		if (uiChainBreakList != null) {
			uiChainBreakList.CloseFrame();	
		}
		gameObject.SetActive(false);
	}

	//-------------------------------------------------------------------------------
	// OnButton Event
	//-------------------------------------------------------------------------------	
	void OnBookPrevBtn(GameObject obj) {

		// A pending tutorial select step is cleared before the back action, as the tab handlers
		// also do.
		if (TutorialManager.Instance.CheckTutorialProgress) {
			if (TutorialManager.Instance.CheckSelectEventSequence()) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

		switch (uiBookMode) {
			// From the detail view, back only returns to the character list: mainGroup, hidden by
			// OnCharacterIconClick, is shown again and the loaded list stays as it was, without a
			// new InitFrame call.
			case UIBookMode.Type_Character_Detail:
				mainGroup.SetActive(true);
				uiBookMode = UIBookMode.Type_CharacterList;
				if (uiCharacterDetail != null) {
					uiCharacterDetail.CloseFrame();	
				}

				break;
			default:
				// In any list mode, back fades the camera and opens the previous panel once the
				// fade calls back.
				MagiUtil.CameraFadeCB fadeCallbackFunction = new MagiUtil.CameraFadeCB(ClientDataManager.Instance.OpenPrevPanel);
				LobbySceneScriptManager.Instance.SetCameraFade(fadeCallbackFunction);
				break;
		}
	}

	//-------------------------------------------------------------------------------
	// Init
	//-------------------------------------------------------------------------------
	public void InitFrame(UIBookMode mode) {
		uiBookMode = mode;
		// SelectButton highlights the tab whose index equals the mode's integer value, e.g.
		// Type_Gear = 1 lights buttonGroup[1].
		SelectButton(uiBookMode);
		switch (mode) {
			case UIBookMode.Type_CharacterList:
				// mainGroup may still be hidden after a detail view, so each tab shows it again
				// before opening its list.
				if (!mainGroup.activeSelf) {
					mainGroup.SetActive(true);	
				}
				if(titleLb != null)
				{
					titleLb.text = MagiStringUtil.GetString(1006302);
				}
				if (helpTextLb != null)
				{
					helpTextLb.text = MagiStringUtil.GetString(1006303);
				}
				// The other three sub-frames are closed so only this tab's list is visible.
				if (uiCharacterDetail != null) {
					uiCharacterDetail.CloseFrame();
				}
				if (uiGearList != null) {
					uiGearList.CloseFrame();	
				}
				if (uiChainBreakList != null) {
					uiChainBreakList.CloseFrame();	
				}
				// The first visit loads the prefab, and mode travels as param[0] so
				// LoadPanelComplateCB knows which field to fill. Later visits reopen the cached
				// frame with the POWER character type.
				if (uiCharacterList == null) {
					Magi.LoadAssetbundle.LoadPrefabComplateCB LoadComplateCallbackFunction = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
					PrefabManager.Instance.LoadPrefab(string.Empty, ("ui/ui_lobby/ui_lobby_book/UIBook_Character_List").ToLower(), System.Guid.Empty, LoadComplateCallbackFunction, mode);		
				} else {
					uiCharacterList.OpenFrame(CharacterType.POWER);
				}
				break;
			case UIBookMode.Type_Gear:
				if (!mainGroup.activeSelf) {
					mainGroup.SetActive(true);	
				}

				if (titleLb != null) {
					titleLb.text = MagiStringUtil.GetString(1006322);
				}
				if (helpTextLb != null) {
					helpTextLb.text = MagiStringUtil.GetString(1006323);
				}
				if (uiCharacterList != null) {
					uiCharacterList.CloseFrame();	
				}
				if (uiCharacterDetail != null) {
					uiCharacterDetail.CloseFrame();	
				}
				if (uiChainBreakList != null) {
					uiChainBreakList.CloseFrame();	
				}
				// Same lazy pattern as the character list: load once, then reopen the stored
				// frame.
				if (uiGearList == null) {
					Magi.LoadAssetbundle.LoadPrefabComplateCB LoadComplateCallbackFunction = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
					PrefabManager.Instance.LoadPrefab(string.Empty, ("ui/ui_lobby/ui_lobby_book/UIBook_Gear_List").ToLower(), System.Guid.Empty, LoadComplateCallbackFunction, mode);		
				} else {
					uiGearList.OpenFrame();
				}
				break;
			case UIBookMode.Type_ChainBreak:
				if (!mainGroup.activeSelf) {
					mainGroup.SetActive(true);	
				}

				if (titleLb != null) {
					titleLb.text = MagiStringUtil.GetString(1006422);
				}
				if (helpTextLb != null) {
					helpTextLb.text = MagiStringUtil.GetString(1006425);
				}
				if (uiCharacterList != null) {
					uiCharacterList.CloseFrame();	
				}
				if (uiCharacterDetail != null) {
					uiCharacterDetail.CloseFrame();	
				}
				if (uiGearList != null) {
					uiGearList.CloseFrame();	
				}
				if (uiChainBreakList == null) {
					Magi.LoadAssetbundle.LoadPrefabComplateCB LoadComplateCallbackFunction = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
					PrefabManager.Instance.LoadPrefab(string.Empty, ("ui/ui_lobby/ui_lobby_book/UIBook_ChainBreak_List").ToLower(), System.Guid.Empty, LoadComplateCallbackFunction, mode);		
				} else {
					uiChainBreakList.OpenFrame();
				}
				break;
		}
	}

	void SelectButton(UIBookMode index) {
		for (int i = 0; i < buttonGroup.Length; i++) {
			// Each button is told whether its position equals the mode's integer value, so in
			// modes 0 to 2 only the matching tab is selected.
			buttonGroup[i].OnSelect(i.Equals((int)index));
		}
	}

	/// <summary>
	/// Tab handlers clear a pending tutorial select step, then switch views through InitFrame.
	/// </summary>
	public void OnCharacterList() {
		if (TutorialManager.Instance.CheckTutorialProgress) {
			bool beginSeq = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out beginSeq)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		InitFrame(UIBookMode.Type_CharacterList);
	}

	public void OnGearList() {
		if (TutorialManager.Instance.CheckTutorialProgress) {
			bool beginSeq = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out beginSeq)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		InitFrame(UIBookMode.Type_Gear);
	}

	public void OnChainBreakList() {
		if (TutorialManager.Instance.CheckTutorialProgress) {
			bool beginSeq = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out beginSeq)) {
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		InitFrame(UIBookMode.Type_ChainBreak);
	}

	public void OnCharacterIconClick(GameObject obj) {
		// The clicked object must carry a UICharacterIcon; its list item is looked up two levels
		// up the hierarchy and may be missing.
		UICharacterIcon iconInfo = obj.GetComponent<UICharacterIcon>();
		BookCharacterListItem itemInfo = obj.transform.parent.parent.GetComponent<BookCharacterListItem>();
		CharacterTableManager.CTable table = iconInfo.CharacterTableInfo;
		CollectionListTableManager.CharacterCollectionTable collectionTable = null;
		List<CharacterTableManager.CTable> evolutionGroup = null;
		// The detail view opens only when the character has a collection entry, the list item
		// exists and it supplies the evolution group for that entry; otherwise the click does
		// nothing.
		if (CollectionListTableManager.Instance.FindCollectionTable(table.id, out collectionTable) && itemInfo != null && itemInfo.GetEvolutionGroup(collectionTable.evolutionGroupID, out evolutionGroup)) {
			mainGroup.SetActive(false);
			// Hides the list and marks detail mode so the back button returns to the list instead
			// of leaving the book.
			uiBookMode = UIBookMode.Type_Character_Detail;
			if (uiCharacterDetail == null) {
				Magi.LoadAssetbundle.LoadPrefabComplateCB LoadComplateCallbackFunction = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
				// The table and evolution group ride along as param[1] and param[2] for the load
				// callback.
				PrefabManager.Instance.LoadPrefab(string.Empty, ("ui/ui_lobby/ui_lobby_book/UIBook_Character_Detail_Frame").ToLower(), System.Guid.Empty, LoadComplateCallbackFunction, uiBookMode, table, evolutionGroup);	
			} else {
				uiCharacterDetail.OpenFrame(table, evolutionGroup);
			}
			// Update NewChara List
			ClientDataManager.Instance.Set_Book_Group_New_Delete(table.id);
		}
	}

	/// <summary>
	/// Finishes a prefab load started by InitFrame or OnCharacterIconClick: param[0] names the
	/// mode, the new instance is stored in the matching field and then opened.
	/// </summary>
	void LoadPanelComplateCB(string tableName, GameObject o, System.Guid guid, string name, params object[] param) {
		GameObject go = null;
		switch ((UIBookMode)(int)param[0]) {
			case UIBookMode.Type_CharacterList:
				go = NGUITools.AddChild(mainGroup, o);
				uiCharacterList = go.GetComponent<UIBookCharacterList>();
				uiCharacterList.OpenFrame(CharacterType.POWER);
				break;
			case UIBookMode.Type_Gear:
				go = NGUITools.AddChild(mainGroup, o);
				uiGearList = go.GetComponent<UIBookGearList>();
				uiGearList.OpenFrame();
				break;
			case UIBookMode.Type_Character_Detail:
				// The detail frame is parented to the popup root, not mainGroup, because mainGroup
				// is hidden while the detail view is shown; position and scale are reset after
				// reparenting.
				go = GameObject.Instantiate(o) as GameObject;
				go.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				uiCharacterDetail = go.GetComponent<UIBookCharacterDetail>();
				uiCharacterDetail.OpenFrame((CharacterTableManager.CTable)param[1], (List<CharacterTableManager.CTable>)param[2]);
				break;
			case UIBookMode.Type_ChainBreak:
				go = NGUITools.AddChild(mainGroup, o);
				uiChainBreakList = go.GetComponent<UIBookChainBreakList>();
				uiChainBreakList.OpenFrame();
				break;
		}
	}

	//-------------------------------------------------------------------------------
	// Destory Object
	//-------------------------------------------------------------------------------
	void OnDestroy() {
		// Drops the references to scene objects when the panel is destroyed.
		buttonGroup = null;
		mainGroup = null;
		titleLb = null;
		helpTextLb = null;
		uiCharacterList = null;
		uiCharacterDetail = null;
		uiGearList = null;
		uiChainBreakList = null;
	}
}
