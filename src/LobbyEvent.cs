/*
 * Drives the lobby screen. From Awake it requests the per-mode background effects, the menu panel
 * prefab and the sleep-side effect through PrefabManager, and completion callbacks store each
 * result in a field. Opening the lobby resets client panel state and initialises the
 * LobbyMenuFrame. Once any loading screen has gone, it then either checks the tutorial or shows
 * the floating menu and loads the lobby sound. Switching menus is a handshake with LobbyMenuFrame:
 * StartButtonAction fades the background and locks input, TweenAlphaComplete swaps the sprite and
 * fades back, and the frame's SetMenu calls OnLobbyEffect for the new icon. The frame's enter
 * click reaches OnMenuEnter, which starts a camera fade whose callback opens the chosen screen.
 */
using UnityEngine;
using System.Collections;
using Magi;

public class LobbyEvent : MonoBehaviour
{
	/// <summary>
	/// Passed as the load parameter for panel prefabs and unboxed again in LoadPanelComplateCB to
	/// decide which component to keep from the new instance.
	/// </summary>
	enum PanelType
	{
		Type_None = -1,

		Type_BattleField,
		Type_LobbyMenu,

		Type_End,
	}

    public UISprite bgSp;
    /// <summary>
    /// Taken from bgSp in Awake, so bgSp must be assigned and carry a TweenAlpha before the object
    /// wakes.
    /// </summary>
    TweenAlpha tweenBgSp;
    LobbyMenuFrame menuFrame;
    GameObject enterButtonEffectObject;
    GameObject sideSleepEffectObject;

	/// <summary>
	/// Loaded through AudioClipManager only when no tutorial is in progress, after any loading
	/// screen has closed.
	/// </summary>
	public string soundPathName = string.Empty;
	
	/// <summary>
	/// Slot i holds the instance loaded from effectPath[i]. Slots stay null until their load
	/// callback runs, which is why every access checks for null.
	/// </summary>
	GameObject[] lobbyEffectList;
	/// <summary>
	/// Index of the effect currently shown, set by OnLobbyEffect from the menu frame's icon
	/// position.
	/// </summary>
	int lobbyEffectIndex;
	
	Vector3 touchDragPoint;
	Vector3 releaseDragPoint;
	/// <summary>
	/// Input lock for menu switching: cleared in StartButtonAction and set again only when the
	/// background fade has returned to its start alpha.
	/// </summary>
	bool isTweenComplete = true;
	bool isTouchDown;
	float minTouchYPos = 50f;

	/// <summary>
	/// The position of each path is the index OnLobbyEffect receives, so effect i is shown for the
	/// i-th icon of the menu frame's list. Empty entries are skipped and their slot stays null.
	/// </summary>
	string[] effectPath = new string[] {
		"effect/effect_ui_lobby_adventure/adventure",
		"effect/effect_ui_lobby_expedition/Expedition",
		"effect/effect_ui_lobby_arena/Arena",
		"effect/effect_ui_lobby_infinity/Infinity",
		"effect/effect_ui_lobby_raid/raid",
		"effect/effect_ui_lobby_event/special_stage",
	};
	
	public LobbyMenuFrame GetLobbyMenuFrame
	{
		get{ return menuFrame; }
	}

	public GameObject SideSleepEffectObject
	{
		get{ return sideSleepEffectObject; }
	}

    void Awake()
    {
	    tweenBgSp = bgSp.GetComponent<TweenAlpha>();

		// Started by name, so the method name must stay LoadObject.
		StartCoroutine("LoadObject");
    }

	IEnumerator LoadObject()
	{
		// Sized to effectPath so the index passed with each load request is a valid slot in the
		// callback.
		lobbyEffectList = new GameObject[effectPath.Length];
		for(int i = 0; i < effectPath.Length; i++)
		{
			if(effectPath[i].Equals(string.Empty))
			{
				continue;
			}
			// Waits roughly one frame before each request, which spreads the load requests over
			// several frames.
			yield return new WaitForSeconds(Time.deltaTime);
			
			LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new LoadAssetbundle.LoadPrefabComplateCB(LoadEffectCompleteCB);
			// The loop index travels as the callback parameter; LoadEffectCompleteCB casts it back
			// to int to pick the slot.
			PrefabManager.Instance.LoadPrefab(string.Empty, effectPath[i].ToLower(),
			                                  System.Guid.Empty, loadComplateCB, i);
		}

		// The menu panel is requested only while no LobbyMenuFrame has been stored, so a second
		// run does not create another menu.
		if(menuFrame == null)
		{
			yield return new WaitForSeconds(Time.deltaTime);
			
			LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
			PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_lobby/Lobby_Menu_Group".ToLower(),
			                                  System.Guid.Empty, loadComplateCB, PanelType.Type_LobbyMenu);
		}

		// Its callback parents the effect under menuFrame.sideMenuFrame.sleepGroup, so menuFrame
		// must already be set when that callback runs.
		if(sideSleepEffectObject == null)
		{
			yield return new WaitForSeconds(Time.deltaTime);

			LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new LoadAssetbundle.LoadPrefabComplateCB(LoadSideSleepEffectCompleteCB);
			PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_stage/UI_stage_light",
			                                  System.Guid.Empty, loadComplateCB, null);
		}
		
		// Set once every request has been issued in order: effects first, then the menu, then the
		// sleep effect.
		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

    /// <summary>
    /// Resets the client's previous-panel and game-mode state, makes the lobby the top panel, then
    /// shows this object and re-initialises the menu frame if it has loaded.
    /// </summary>
    public void OpenLobbyManager()
    {
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_Lobby;
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);
        ClientDataManager.Instance.AllReset_PrevPanel_Value();
        ClientDataManager.Instance.Reset_GameMode();
        gameObject.SetActive(true);
		if(menuFrame != null)
		{
	        menuFrame.Init();
		}
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		StartCoroutine("WaitLoadingEvent");
    }

	IEnumerator WaitLoadingEvent()
	{
		// Read once at the start, so a tutorial that ends during the wait still takes the tutorial
		// branch below.
		bool isTutorialProgress = TutorialManager.Instance.CheckTutorialProgress;
		
		if(LoadingSceneManager.Instance != null)
		{
			// Real time is used so time scaling does not stretch the wait. For example, with
			// loadingWaitTime 2 the tutorial check happens about 1.3 seconds in, before the
			// loading screen closes.
			float timer = Time.realtimeSinceStartup + LoadingSceneManager.Instance.loadingWaitTime * 0.65f;
			while(timer > Time.realtimeSinceStartup)
			{
				yield return null;
			}

			if(isTutorialProgress)
			{
				TutorialManager.Instance.CheckTutorial();
			}

			// Polls each frame until the loading screen instance is gone before showing the
			// floating menu or loading sound.
			while(LoadingSceneManager.Instance != null)
			{
				yield return null;
			}
			
			if(isTutorialProgress == false)
			{
				FenvirioSDKManager.Instance.RequestFloatingMenu();
				AudioClipManager.Instance.LoadSound(soundPathName);
			}
		}
		else
		{
			if(isTutorialProgress)
			{
				TutorialManager.Instance.CheckTutorial();
			}
			else
			{
				FenvirioSDKManager.Instance.RequestFloatingMenu();
				AudioClipManager.Instance.LoadSound(soundPathName);
			}
		}
	}

    /// <summary>
    /// Ignores taps on the already selected icon and taps made while the previous switch is still
    /// fading.
    /// </summary>
    public void StartButtonAction(UIMenuIcon uiIcon)
    {
		if(menuFrame.CurrentMenu.menuIcon.icon.Equals(uiIcon.menuIcon.icon) == true)
		{
			return;
		}

		if(isTweenComplete == false)
		{
			return;
		}
		// The lock stays set through both halves of the background fade; TweenAlphaComplete
		// releases it.
		isTweenComplete = false;

		tweenBgSp.PlayForward();
		// The old mode's effect is hidden now. The new one appears when the menu frame's SetMenu
		// calls OnLobbyEffect after its move tween.
		if(lobbyEffectList[lobbyEffectIndex] != null)
		{
			lobbyEffectList[lobbyEffectIndex].SetActive(false);
		}
	    // The frame sets the new icon as current before TweenAlphaComplete runs, so the sprite
	    // switch below picks the new mode's background.
	    menuFrame.StartButtonAction(uiIcon);
    }

    /// <summary>
    /// Runs at the end of each background fade, in both directions. It picks the sprite from the
    /// frame's current icon; icons without a case keep the old sprite.
    /// </summary>
    public void TweenAlphaComplete(UISprite sprite)
    {
		switch(menuFrame.CurrentMenu.menuIcon.icon)
        {
            case EIcon.Type_Adventure:
                sprite.spriteName = "Main_Adventure_Bg";
                break;
            case EIcon.Type_Expedition:
				sprite.spriteName = "Main_Expedition_Bg";
				break;
		    case EIcon.Type_Arena:
				sprite.spriteName = "Main_Arena_Bg";
				break;
			case EIcon.Type_Infinity:
				sprite.spriteName = "Main_Infinity_Bg";
				break;
            case EIcon.Type_Sleep:
                sprite.spriteName = "Main_SleepMode_Bg";
                break;
            case EIcon.Type_EventDungeonSelect:
                sprite.spriteName = "Main_Mission_Bg";
                break;
        }
		
	    // Compares the alpha as whole percent to tell which half finished. For example, if from is
	    // 1 and to is 0, the forward end gives 0 against 100, so it reverses; the reverse end
	    // gives 100 against 100, so input unlocks.
	    if(Mathf.RoundToInt(sprite.alpha * 100.0f) == (int)(tweenBgSp.from * 100.0f))
	    {
		    isTweenComplete = true;
	    }
	    else
	    {
		    tweenBgSp.PlayReverse();
	    }
    }
	
	/// <summary>
	/// index is the icon's position in the menu frame's list and also selects the matching
	/// effectPath slot.
	/// </summary>
	public void OnLobbyEffect(int index)
	{
		lobbyEffectIndex = index;
		if(lobbyEffectList[lobbyEffectIndex] != null)
		{
			lobbyEffectList[lobbyEffectIndex].SetActive(true);
		}
	}

    /// <summary>
    /// Expedition and Arena first check whether their content is closed; if so they show a warning
    /// and return without fading. The other listed icons fade straight to their screen.
    /// </summary>
    public void OnMenuEnter(EIcon eIcon)
    {
		MagiUtil.CameraFadeCB cameraFadeCB = null;
		
        switch (eIcon)
        {
		    case EIcon.Type_Adventure:
				cameraFadeCB = new MagiUtil.CameraFadeCB(OnDungeonEnter);
				break;
            case EIcon.Type_Expedition:
                if (ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Expedition))
                {
                    LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1010103));
                    return;
                }
                cameraFadeCB = new MagiUtil.CameraFadeCB(OnExpeditionEnter);
                break;
            case EIcon.Type_Arena:
				if(ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Arena) == true)
				{
					LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1120064));
					return;
				}
				cameraFadeCB = new MagiUtil.CameraFadeCB(OnArenaEnter);
				break;
			case EIcon.Type_Infinity:
				cameraFadeCB = new MagiUtil.CameraFadeCB(OnInfinityEnter);
				break;
            case EIcon.Type_Sleep:
                cameraFadeCB = new MagiUtil.CameraFadeCB(OnSleepEnter);
                break;
            case EIcon.Type_EventDungeonSelect:
                cameraFadeCB = new MagiUtil.CameraFadeCB(OnEventDungeonEnter);
                break;
        }
		// Stays null for icons with no case, so those do nothing.
		if (cameraFadeCB != null)
		{
			LobbySceneScriptManager.Instance.SetCameraFade(cameraFadeCB);
		}
    }
    
    void OnDungeonEnter()
    {
		LobbySceneScriptManager.Instance.OpenDungeonSelectManager(false);
    }

	void OnExpeditionEnter()
	{
		LobbySceneScriptManager.Instance.OpenExpedition(false);
	}
	
	void OnArenaEnter()
	{
		LobbySceneScriptManager.Instance.OpenArena(false);
	}

	void OnInfinityEnter()
	{
		LobbySceneScriptManager.Instance.OpenInfinity(false);
	}
	
	void OnSleepEnter()
	{
		LobbySceneScriptManager.Instance.OpenSleep();
	}
	
	void OnEventDungeonEnter()
	{
		LobbySceneScriptManager.Instance.OpenEventDungeon(ClientDataManager.Panel_Type.Panel_EventDungeonSelect, false);
	}

	public void RefreshLobbyManager()
	{
		menuFrame.RefreshMenu();
	}

    /// <summary>
    /// EffectActive must run before this object is deactivated, because it returns early once the
    /// object is inactive.
    /// </summary>
    public void CloseLobbyManager()
    {
		if(menuFrame != null)
		{
			menuFrame.CloseMenu();
		}

		if(lobbyEffectList[lobbyEffectIndex] != null)
		{
			lobbyEffectList[lobbyEffectIndex].SetActive(false);
		}
		EffectActive(false);

		FenvirioSDKManager.Instance.HideFloatingMenu();
        gameObject.SetActive(false);
    }
	
	public void SetActiveFloatingMenu(bool isSwitch)
	{
		if(isSwitch)
		{
			FenvirioSDKManager.Instance.RequestFloatingMenu();
		}
		else
		{
			FenvirioSDKManager.Instance.HideFloatingMenu();
		}
	}

	/// <summary>
	/// Toggles the menu, the current mode effect, the floating menu and this object together,
	/// without re-initialising anything.
	/// </summary>
	public void SetActive(bool isSwitch)
	{
		if(menuFrame != null)
		{
			menuFrame.gameObject.SetActive(isSwitch);
		}
    	
		if(lobbyEffectList[lobbyEffectIndex] != null)
		{
			lobbyEffectList[lobbyEffectIndex].SetActive(isSwitch);
		}

		if(isSwitch)
		{
			FenvirioSDKManager.Instance.RequestFloatingMenu();
		}
		else
		{
			FenvirioSDKManager.Instance.HideFloatingMenu();
		}
		gameObject.SetActive(isSwitch);
	}

	/// <summary>
	/// Instantiates the panel under the popup anchor with zero position and unit scale, then keeps
	/// only the component for the panel type it was requested as.
	/// </summary>
	void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject panelObj = (GameObject)Instantiate (o) as GameObject;
		panelObj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
		panelObj.transform.localPosition = Vector3.zero;
		panelObj.transform.localScale = Vector3.one;
		
		// The parameter must be a boxed PanelType; LoadObject passes Type_LobbyMenu.
		PanelType type = (PanelType)param[0];
		switch(type)
		{
			case PanelType.Type_BattleField:
				break;
			case PanelType.Type_LobbyMenu:
				menuFrame = panelObj.GetComponent<LobbyMenuFrame>();
				break;
		}
	}
	
	/// <summary>
	/// Adds the effect under the lobby root at the prefab's own local position. It is left inactive
	/// until OnLobbyEffect selects its slot.
	/// </summary>
	void LoadEffectCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject effectObject = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, o, true);
		effectObject.transform.localPosition = o.transform.localPosition;
		effectObject.SetActive(false);
		lobbyEffectList[(int)param[0]] = effectObject;
	}

    /// <summary>
    /// Drops references and hides the floating menu, checking the instance because it may already
    /// be gone during teardown.
    /// </summary>
    void OnDestroy()
    {
        bgSp = null;
        tweenBgSp = null;
        menuFrame = null;
        effectPath = null;

		enterButtonEffectObject = null;
		sideSleepEffectObject = null;
		lobbyEffectList = null;

		if(FenvirioSDKManager.Instance != null)
		{
			FenvirioSDKManager.Instance.HideFloatingMenu();
		}
    }

	/// <summary>
	/// Each call requests a fresh instance; the callback replaces enterButtonEffectObject with the
	/// newest one.
	/// </summary>
	public void LoadEnterButtonEffect()
	{
		LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new LoadAssetbundle.LoadPrefabComplateCB(LoadEnterButtonEffectCompleteCB);
		PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_stage/UI_stage_button",
		                                  System.Guid.Empty, loadComplateCB, null);
	}

	void LoadEnterButtonEffectCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject effectObj = (GameObject)Instantiate (o) as GameObject;
		effectObj.transform.parent = LobbySceneScriptManager.Instance.m_Root.transform;
		effectObj.transform.localPosition = o.transform.localPosition;
		effectObj.transform.localScale = o.transform.localScale;
		enterButtonEffectObject = effectObj;
	}

	/// <summary>
	/// Placed at a fixed offset inside the sleep group of the side menu; UISideSleep.SetMenu later
	/// switches it on or off.
	/// </summary>
	void LoadSideSleepEffectCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject effectObj = (GameObject)Instantiate( o ) as GameObject;
		effectObj.transform.parent = menuFrame.sideMenuFrame.sleepGroup.obj.transform;
		effectObj.transform.localPosition = new Vector3(36.0f, -40.0f, 0.0f);
		sideSleepEffectObject = effectObj;
	}

	/// <summary>
	/// Does nothing while this object is inactive. A true flag also requests the enter-button
	/// effect, but only while the lobby is the top panel. The object already held is then shown or
	/// hidden.
	/// </summary>
	public void EffectActive(bool flag)
	{
		if(gameObject.activeSelf == false)
		{
			return;
		}

		if(flag == true && ClientDataManager.Instance.CurrentTopPanel.Equals(ClientDataManager.Panel_Type.Panel_Lobby))
		{
			LoadEnterButtonEffect();
		}

		if(enterButtonEffectObject != null)
		{
			enterButtonEffectObject.SetActive(flag);
		}
	}

	void TouchDrag()
	{
		if(isTweenComplete == false)
		{
			return;
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			if(isTouchDown)
			{
				return;
			}
			
			Ray ray = LobbySceneScriptManager.Instance.m_Effect_Camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(ray);
			if(hits.Length.Equals(1) == false)
			{
				return;
			}
			for (int i = 0; i < hits.Length; i++)
			{
				if(hits[i].collider != null && hits[i].collider.gameObject != null)
				{
					isTouchDown = hits[i].collider.gameObject.CompareTag("LobbyBackGroundPanel");
					if(isTouchDown)
					{
						touchDragPoint = Input.mousePosition;
					}
				}
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			if(isTouchDown == false)
			{
				return;
			}
			
			isTouchDown = false;
			releaseDragPoint = Input.mousePosition;
			
			float dragPos = touchDragPoint.y - releaseDragPoint.y;
			if(Mathf.Abs(dragPos) > minTouchYPos)
			{
				TouchNextButtonAction(dragPos < 0 ? true : false);
			}
		}
	}
	
	void TouchNextButtonAction(bool isDirection)
	{
		UIMenuIcon uiIcon;
		bool isCheck = menuFrame.GetNextMenu(isDirection, out uiIcon);
		if(isCheck)
		{
			StartButtonAction(uiIcon);
		}
	}
}
