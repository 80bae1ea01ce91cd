/*
 * Runs the lobby scene's UI: it loads panel prefabs from asset bundles, parents them under the two
 * UI roots, and routes every request to open a lobby screen. Awake builds a panel-type-to-path
 * table from the inspector array, and Start preloads the panels flagged for creation and the
 * common popups before it raises LoadComplete. Each Open method follows the same pattern: if its
 * panel component is still null, it starts a prefab load whose callback stores the component and
 * calls the same Open method again. On that second call the field is set, so the method takes its
 * open branch. The static Instance gives other scripts access to the component fields, which are
 * filled at runtime rather than in the inspector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbySceneScriptManager : MonoBehaviour {

	/// <summary>
	/// The HideInInspector fields from here down are set by the load callbacks below, not by the
	/// inspector, and stay null until their prefab has been instantiated.
	/// </summary>
	[HideInInspector] public LobbyEvent						m_LobbyEvent;
	[HideInInspector] public FriendEvent					m_FriendEvent;
	[HideInInspector] public MissionEvent					m_MissionEvent;
	[HideInInspector] public ShopEvent						m_ShopEvent;
	[HideInInspector] public BookEvent						m_BookEvent;
	[HideInInspector] public CharacterManagerEvent			m_CharacterManagerEvent;
	[HideInInspector] public DungeonSelectEvent				m_DungeonSelectEvent;
	[HideInInspector] public GameReadyEvent					m_GameReadyEvent;
	[HideInInspector] public MailEvent						m_MailEvent;
	[HideInInspector] public ArenaEvent						m_ArenaEvent;
	[HideInInspector] public InfinityEvent					m_InfinityEvent;
	[HideInInspector] public AttendanceEvent				attendanceEvent;
	[HideInInspector] public MenuEvent						menuEvent;
	[HideInInspector] public UIStageSelectExpedition 		expeditionEvent;
	[HideInInspector] public SleepEvent						m_SleepEvent;
	[HideInInspector] public EventDungeonSelectEvent		m_EventDungeonSelectEvent;
	[HideInInspector] public ResultEvent					m_ResultEvent;
	[HideInInspector] public UIGameOption					m_GameOption;
	[HideInInspector] public MainBarEvent					m_MainBarEvent;
	[HideInInspector] public MessageBoxEvent				m_MessageBoxEvent;
	[HideInInspector] public WaitLoadingEvent				m_WaitLoadingEvent;
	[HideInInspector] public UIRewardTokenInfo				m_RewardTokenInfo;
	[HideInInspector] public UIRewardBoxEffect				m_RewardBoxEffect;
	[HideInInspector] public UINickNameFrame				m_NickNameFrame;
	[HideInInspector] public ChatManagerEvent				m_ChatEvent;
	[HideInInspector] public SpecialAttendanceEvent			m_SpecialAttendanceEvent;
	[HideInInspector] public ProfileEvent					m_ProfileEvent;
	[HideInInspector] public UILobbyDialogue				m_DialogueEvent;

	/// <summary>
	/// The fields below are assigned in the inspector and are expected to be set before Awake runs.
	/// </summary>
	public WWW_Lobby_Server									m_WWW_Lobby_Server;
	public Camera											m_Effect_Camera;
	public Camera											m_Front_Effect_Camera;
	public GameObject										m_Root;
	/// <summary>
	/// Parent for panels that replace the main view; the Open methods for these call ClosePrevPanel
	/// before showing them.
	/// </summary>
	public GameObject										m_UIAc;
	/// <summary>
	/// Parent for overlay panels and every popup loaded through popupPanelPath.
	/// </summary>
	public GameObject										m_UIPopupAc;
	public CameraFade										m_CameraFade;

	/// <summary>
	/// Per-panel configuration: the panel type, its prefab path, and whether Start preloads it
	/// (isCreate).
	/// </summary>
	public UILobbyPanelKeyPair[]	panelKeyPairArray;

	/// <summary>
	/// Built from panelKeyPairArray in Awake; an Open method that finds no entry for its type
	/// returns without doing anything.
	/// </summary>
	private Dictionary<ClientDataManager.Panel_Type, string> panelKeyPairTable;

	/// <summary>
	/// Each value is used directly as an index into popupPanelPath, so the order of the members and
	/// the order of the array entries must match; Type_End (7) equals the array length.
	/// </summary>
	enum PopupPanelType
	{
		Type_None = -1,
		Type_RewardBox,
		Type_RewardTokenInfo,
		Type_MainBar,
		Type_MessageBox,
		Type_WaitingFrame,
		Type_NickName,
		Type_Dialogue,
		Type_End,
	}

	/// <summary>
	/// Start preloads entries 0 to 4 (reward box through waiting frame); the nickname and dialogue
	/// entries are loaded only on demand.
	/// </summary>
	string[] popupPanelPath =
	{
		"ui/ui_common/ui_common_reward_panel/UIRewardBox",
		"ui/ui_common/ui_common_reward_panel/Panel_Reward_Token_Info_UI",
		"ui/ui_common/ui_common_lobby_panel/Panel_Main_Bar_UI",
		"ui/ui_common/ui_common_messagebox/Panel_MessageBox_UI",
		"ui/ui_common/ui_common_etc_panel/Panel_Wait_Loading_UI",
		"ui/ui_start/ui_start_join/NickNameFrame_UI",
		"ui/ui_lobby/ui_lobby_lobby/Panel_Lobby_Dialogue_UI",
	};

	private DeviceOrientation deviceOrientation;
	private bool isLoadComplete;
	private bool isNextScene;
    /// <summary>
    /// Start clears this flag before each preload and then polls it; within this class it is raised
    /// only through the SetPanelLoadComplete setter.
    /// </summary>
    private bool isPanelLoadComplete;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before the scene starts and after
	/// it is destroyed.
	/// </summary>
	private static LobbySceneScriptManager instance_ = null;

	public bool LoadComplete
	{
		// Becomes true only at the end of Start, after every preload, the special event request
		// and the loading scene teardown.
		get { return isLoadComplete; }
	}
	public bool IsEffectPlayState
	{
		// Write-only: true turns on the main bar effect only, while false turns off both the main
		// bar and lobby effects, so both of those panels must already be loaded.
		set 
		{
			if (value)
			{
				m_MainBarEvent.EffectActive(true);
			}
			else
			{
				StopEffects();
			}
		}
	}

	public bool GoNextScene
	{
		get { return isNextScene; }
		set { isNextScene = value; }
	}

	public static LobbySceneScriptManager Instance
	{
		get { return instance_; }
	}

	void Awake()
	{
		// This runs before any Start, so other scripts can use Instance from their own Start.
		instance_ = this;
        deviceOrientation = Input.deviceOrientation;

		ClientDataManager.Instance.SelectSceneMode = ClientDataManager.SceneMode.Lobby;

		panelKeyPairTable = new Dictionary<ClientDataManager.Panel_Type, string>();

		// If the array lists a type more than once, the first entry is kept and later ones are
		// ignored.
		for (int i=0; i<panelKeyPairArray.Length; ++i)
		{
			if (!panelKeyPairTable.ContainsKey(panelKeyPairArray[i].type))
			{
				panelKeyPairTable.Add(panelKeyPairArray[i].type, panelKeyPairArray[i].path);
			}
		}
    }

    /// <summary>
    /// Setter used to release the wait in Start once a preloaded panel is ready.
    /// </summary>
    public bool SetPanelLoadComplete
    {
        set { isPanelLoadComplete = value; }
        get { return isPanelLoadComplete; }
    }

	// Use this for initialization
	IEnumerator Start () 
	{
		// Panels are preloaded one at a time: each request waits a frame, and the next does not
		// begin until isPanelLoadComplete is set true again.
		for (int i=0; i<panelKeyPairArray.Length; ++i)
		{
			if (!panelKeyPairArray[i].isCreate)
				continue;

			yield return new WaitForSeconds(Time.deltaTime);

			isPanelLoadComplete = false;

			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;

			complate = StartLoadPanelCompleteCB;

			// The type is boxed as an int here; StartLoadPanelCompleteCB casts param[0] back to
			// Panel_Type.
			PrefabManager.Instance.LoadPrefab(string.Empty, panelKeyPairArray[i].path.ToLower(), System.Guid.Empty, complate, new object[]{(int)panelKeyPairArray[i].type});

			while (!isPanelLoadComplete)
				yield return new WaitForSeconds(Time.deltaTime);
		}

		// These five popups are requested one frame apart without waiting for their callbacks, so
		// their fields may fill in any order.
		for (int i=(int)PopupPanelType.Type_RewardBox; i<=(int)PopupPanelType.Type_WaitingFrame; ++i)
		{
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPopupPanelCompleteCB;
			
			// The popup index i is passed as param[0] so that LoadPopupPanelCompleteCB knows which
			// field to fill.
			PrefabManager.Instance.LoadPrefab(string.Empty, popupPanelPath[i].ToLower(), System.Guid.Empty, complate, new object[]{i});

			yield return new WaitForSeconds(Time.deltaTime);
		}

		// The special attendance event's dates decide whether the game menu shows its icon, so they
		// are asked for once the waiting frame the request shows has loaded.
		while (m_WaitLoadingEvent == null)
			yield return null;
		m_WWW_Lobby_Server.SendSpecialEvent(true);

		// The daily attendance panel is shown only outside the tutorial and only when DailyReward
		// is above zero; attendanceEvent must already have been set by the preload loop.
		if (!TutorialManager.Instance.CheckTutorialProgress)
		{
			if (ClientDataManager.Instance.DailyReward > 0)
			{
                attendanceEvent.OpenPanel();
			}
		}

        if(LoadingSceneManager.Instance != null)
        {
			// Starts the teardown of the loading scene, then polls each frame until its Instance
			// becomes null, so LoadComplete never turns true while the loading screen is still up.
			StartCoroutine(LoadingSceneManager.Instance.LoadingRootDestroy());
			
			while(LoadingSceneManager.Instance != null)
				yield return null;
        }

		isLoadComplete = true;
	}

	void LateUpdate()
	{
		// Runs every frame after Update whenever the SDK manager exists.
		if (FenvirioSDKManager.Instance != null)
		{
			FenvirioSDKManager.Instance.CheckPressKey(true);
		}
		
		TouchEffect();
	}

	/// <summary>
	/// Reopens the panel type that ClientDataManager returns as the previous one, passing isPrev
	/// true to the methods that take it; after any case, including Panel_None, it checks for an
	/// alarm dialogue.
	/// </summary>
	public void OpenPrevPanel()
	{		
		ClientDataManager.Panel_Type type = ClientDataManager.Instance.GetPrevPanelPop();

		switch(type)
		{
		case ClientDataManager.Panel_Type.Panel_None		:
			break;
		case ClientDataManager.Panel_Type.Panel_Lobby		:
			OpenLobbyManager();
			break;
		case ClientDataManager.Panel_Type.Panel_Character	:
			OpenCharacterManager();
			break;
		case ClientDataManager.Panel_Type.Panel_Dungeon_Select	:
			OpenDungeonSelectManager(true);
			break;
		case ClientDataManager.Panel_Type.Panel_GameReady	:
			OpenGameReady(true);
			break;
		case ClientDataManager.Panel_Type.Panel_Arena :
			OpenArena(true);
			break;
		case ClientDataManager.Panel_Type.Panel_Shop :
			OpenShop();
			break;
		case ClientDataManager.Panel_Type.Panel_Expedition :
			OpenExpedition(true);
			break;
		case ClientDataManager.Panel_Type.Panel_Infinity :
			OpenInfinity(true);
			break;
		case ClientDataManager.Panel_Type.Panel_Arena_Information :
			OpenArena_Information(true);
			break;
		// Both event dungeon types go to the same method, which chooses the mode from the type
		// passed in.
		case ClientDataManager.Panel_Type.Panel_EventDungeonSelect :
        case ClientDataManager.Panel_Type.Panel_EventDungeon_BossAttack_LevelSelect:
			OpenEventDungeon(type, true);
			break;
		}

		CheckAlarmDialogue();
    }

	/// <summary>
	/// The first call only starts the load; LoadPanelComplateCB stores m_LobbyEvent and calls this
	/// again, and that second call opens the panel.
	/// </summary>
	public void OpenLobbyManager()
	{
		if (m_LobbyEvent == null)
		{
			string path;

			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Lobby, out path))
				return;

			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;

			complate = LoadPanelComplateCB;
            
			// The type is boxed as a Panel_Type here, and LoadPanelComplateCB reads it back from
			// param[0].
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Lobby});
		}
		else
		{
			MagiDebug.Log("OpenLobbyManager");

			ClientDataManager.Instance.ClosePrevPanel(true);

			m_LobbyEvent.OpenLobbyManager();
		}
	}
	
	public void OpenCharacterManager()
	{
		if (m_CharacterManagerEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Character, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Character});
		}
		else
		{
			MagiDebug.Log("OpenCharacterManager");

			// A tutorial in progress has its select-event sequence cleared before the panel
			// changes; the other Open methods do the same.
			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			ClientDataManager.Instance.ClosePrevPanel(true);
			
			m_CharacterManagerEvent.OpenCharacterManager();
		}
	}

	public void OpenDungeonSelectManager(bool isPrev = false)
	{
		if (m_DungeonSelectEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Dungeon_Select, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			// isPrev travels as param[1] so the callback can call this method again with the same
			// value.
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Dungeon_Select, isPrev});
		}
		else
		{
			MagiDebug.Log("OpenDungeonSelectManager");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			// Passes false when reopening from the previous panel history and true for a new
			// navigation; the same rule applies in the other isPrev methods.
			ClientDataManager.Instance.ClosePrevPanel(!isPrev);
			
			m_DungeonSelectEvent.OpenDungeonSelectManager();
		}
	}

	public void OpenGameReady(bool isPrev = false)
	{
		if (m_GameReadyEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_GameReady, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_GameReady, isPrev});
		}
		else
		{
			MagiDebug.Log("OpenGameReady");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			ClientDataManager.Instance.ClosePrevPanel(!isPrev);
			
			m_GameReadyEvent.OpenGameReady();
		}
	}

	public void OpenBook()
	{
		if (m_BookEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Book, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Book});
		}
		else
		{
			MagiDebug.Log("OpenBook");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			ClientDataManager.Instance.ClosePrevPanel(true);
			
			m_BookEvent.OpenBook(BookEvent.UIBookMode.Type_CharacterList);
		}
	}

	/// <summary>
	/// Mission is parented under the popup root and opens without calling ClosePrevPanel, so the
	/// current panel stays in place underneath it.
	/// </summary>
	public void OpenMission(MissionTableManager.MissionCategory mode = MissionTableManager.MissionCategory.Type_Daily)
	{
		if (m_MissionEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Mission, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			// The requested category goes in param[1] so the reopened call shows the same tab.
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Mission, mode});
		}
		else
		{
			MagiDebug.Log("OpenMission");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
			
			m_MissionEvent.OpenMission(mode);
		}
	}

	/// <summary>
	/// Friend opens as an overlay like Mission, without ClosePrevPanel, and always starts on the
	/// my-friend list.
	/// </summary>
	public void OpenFriend()
	{
		if (m_FriendEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Friend, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Friend});
		}
		else
		{
			MagiDebug.Log("OpenFriend");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
			
			m_FriendEvent.OpenFriend(FriendEvent.FriendPanelType.Type_MyFriend);
		}
	}

	/// <summary>
	/// Unlike the other panels, an already loaded shop is switched behind a camera fade: the
	/// previous panel closes and the shop opens only once the screen is black.
	/// </summary>
	public void OpenShop(ShopCategory mode = ShopCategory.Type_Character)
	{
		if (m_ShopEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Shop, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Shop, mode});
		}
		else
		{
			MagiDebug.Log("OpenShop");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

            System.Action action = () =>
            {
                ClientDataManager.Instance.ClosePrevPanel(true);
			
                m_ShopEvent.OpenShop(mode);
            };

            SetCameraFade(action);
        }
    }

	/// <summary>
	/// With isPrev the arena panel opens at once; otherwise the panel is not opened here and a
	/// SendArenaInfo request goes to the lobby server instead.
	/// </summary>
	public void OpenArena(bool isPrev = false)
	{
		if (m_ArenaEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Arena, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Arena, isPrev});
		}
		else
		{
			MagiDebug.Log("OpenArena");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			ClientDataManager.Instance.ClosePrevPanel(!isPrev);
			
			if (isPrev)
			{
				m_ArenaEvent.OpenArena();
			}
			else
			{
				m_WWW_Lobby_Server.SendArenaInfo(false);
			}
		}
	}

	/// <summary>
	/// The open step runs in ExpeditionLoadObject as a coroutine started by name, because the panel
	/// may need to finish loading its own objects first.
	/// </summary>
	public void OpenExpedition(bool isPrev = false)
	{
		if (expeditionEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Expedition, out path))
				return;

			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Expedition, isPrev});
		}
		else
		{
			MagiDebug.Log("OpenExpedition");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			StartCoroutine("ExpeditionLoadObject", isPrev);
		}
	}

	/// <summary>
	/// While the expedition panel loads its objects, the waiting frame is shown and isLoadComplete
	/// is polled about once a frame; ClosePrevPanel runs only after that, so the old panel stays
	/// visible during the load.
	/// </summary>
	IEnumerator ExpeditionLoadObject(bool isPrev)
	{
		if (!expeditionEvent.isLoadComplete)
		{
			m_WaitLoadingEvent.SetFrame(true);
			expeditionEvent.LoadObject();
			while(!expeditionEvent.isLoadComplete)
				yield return new WaitForSeconds(Time.deltaTime);
			m_WaitLoadingEvent.SetFrame(false);
		}

		ClientDataManager.Instance.ClosePrevPanel(!isPrev);
		
		if (isPrev)
		{
			expeditionEvent.OpenStageSelectExpedition();
		}
		else
		{
			// As with the arena, a new navigation sends a request to the server instead of opening
			// the panel directly.
			m_WWW_Lobby_Server.SendExpeditionCheck(false);
		}
	}

	/// <summary>
	/// Shares the arena prefab and m_ArenaEvent, but the load is tagged Panel_Arena_Information so
	/// that the callback calls this method instead of OpenArena.
	/// </summary>
	public void OpenArena_Information(bool isPrev = false)
	{
		if (m_ArenaEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Arena, out path))
				return;

			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Arena_Information, isPrev});
		}
		else
		{
			MagiDebug.Log("OpenArena_Information");

			// Copies the current arena opponent into a ranker record; note that the match's rank
			// value is stored in nAccountLevel.
			ClientDataManager.Match_Info arenaRankInfo = ClientDataManager.Instance.GetArenaEnamyInfo();
			
			ClientDataManager.Arena_Ranker_Info rankerInfo = new ClientDataManager.Arena_Ranker_Info();
			
			rankerInfo.accID			= arenaRankInfo.nId;
			rankerInfo.nArenaPoint		= arenaRankInfo.nPoint;
			rankerInfo.nAccountLevel	= arenaRankInfo.nRank;
			rankerInfo.wszNickName		= arenaRankInfo.szName;

			m_ArenaEvent.RankerUserInfo = rankerInfo;
			// The panel is not opened here; a team info request for the opponent's account ID goes
			// to the server, carrying isPrev.
			Instance.m_WWW_Lobby_Server.SendArenaRankerTeamInfo(rankerInfo.accID, isPrev);
		}
	}

	public void OpenInfinity(bool isPrev = false)
	{
		if (m_InfinityEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Infinity, out path))
				return;

			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Infinity, isPrev});
		}
		else
		{
			MagiDebug.Log("OpenInfinity");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			ClientDataManager.Instance.ClosePrevPanel(!isPrev);

			
			// As with the arena, only a reopen from history shows the panel directly; a new visit
			// sends SendInfinityInfo.
			if (isPrev)
			{
				m_InfinityEvent.OpenInfinity();
			}
			else
			{
				m_WWW_Lobby_Server.SendInfinityInfo(false);
			}
		}
	}

	public void OpenSleep()
	{
		if (m_SleepEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Sleep, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Sleep});
		}
		else
		{
			MagiDebug.Log("OpenSleep");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			ClientDataManager.Instance.ClosePrevPanel(true);

			m_SleepEvent.OpenSleepEvent();
		}
	}

	/// <summary>
	/// Mail opens as an overlay without ClosePrevPanel; the category goes in param[1] when the
	/// panel has to load first.
	/// </summary>
	public void OpenMail(MailCategory mode = MailCategory.Type_Sword)
	{
		if (m_MailEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Mail, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Mail, mode});
		}
		else
		{
			MagiDebug.Log("OpenMail");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
			
			m_MailEvent.OpenMail(mode);
		}
	}

	/// <summary>
	/// Special attendance is parented under the popup root and opens without closing the current
	/// panel.
	/// </summary>
	public void OpenSpecialEvent()
	{
		if (m_SpecialAttendanceEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Special_Attendance, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Special_Attendance});
		}
		else
		{
			MagiDebug.Log("OpenSpecialEvent");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
			
			m_SpecialAttendanceEvent.OpenSpecialEvent();
		}
	}

	/// <summary>
	/// The prefab path is always the event dungeon select entry; the requested panelType travels as
	/// param[2] and isPrev as param[1], which is the order LoadPanelComplateCB reads them back in.
	/// </summary>
	public void OpenEventDungeon(ClientDataManager.Panel_Type panelType, bool isPrev = false)
	{
		if (m_EventDungeonSelectEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_EventDungeonSelect, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_EventDungeonSelect, isPrev, panelType});
		}
		else
		{
			MagiDebug.Log("OpenEventDungeon");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			ClientDataManager.Instance.ClosePrevPanel(!isPrev);
			
			// Only Panel_EventDungeon_BossAttack_LevelSelect selects the boss level select; every
			// other panelType opens in time attack mode.
			m_EventDungeonSelectEvent.OpenEventDungeonSelect(panelType.Equals(ClientDataManager.Panel_Type.Panel_EventDungeon_BossAttack_LevelSelect) ? EventDungeonSelectEvent.EventDungeonMode.Type_BossAttack_LevelSelect : EventDungeonSelectEvent.EventDungeonMode.Type_TimeAttack);
		}
	}
	
	/// <summary>
	/// Profile opens as an overlay under the popup root without ClosePrevPanel.
	/// </summary>
	public void OpenProfile()
	{
		if (m_ProfileEvent == null)
		{
			string path;
			
			if (!panelKeyPairTable.TryGetValue(ClientDataManager.Panel_Type.Panel_Profile, out path))
				return;
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPanelComplateCB;
			
			PrefabManager.Instance.LoadPrefab(string.Empty, path.ToLower(), System.Guid.Empty, complate, new object[]{ClientDataManager.Panel_Type.Panel_Profile});
		}
		else
		{
			MagiDebug.Log("OpenProfile");

			if (TutorialManager.Instance.CheckTutorialProgress)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}

			m_ProfileEvent.OpenProfile();
		}
	}

	/// <summary>
	/// The nickname frame is loaded on first use, and LoadPopupPanelCompleteCB opens it; later
	/// calls reopen the existing instance.
	/// </summary>
	public void OpenNickNameFrame()
	{
		if (m_NickNameFrame == null)
		{
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;

			complate = LoadPopupPanelCompleteCB;

			PrefabManager.Instance.LoadPrefab(string.Empty, popupPanelPath[(int)PopupPanelType.Type_NickName].ToLower(), System.Guid.Empty, complate, new object[]{PopupPanelType.Type_NickName});
		}
		else
		{
			m_NickNameFrame.OpenFrame();
		}
	}

	/// <summary>
	/// Clears the static Instance so that other scripts see null once the lobby scene is gone, and
	/// hides the SDK floating menu.
	/// </summary>
	void OnDestroy()
	{
		if (FenvirioSDKManager.Instance != null)
		{
			FenvirioSDKManager.Instance.HideFloatingMenu();
		}

		instance_ = null;

		panelKeyPairArray = null;
        panelKeyPairTable = null;

		popupPanelPath = null;

		m_LobbyEvent = null;
		m_FriendEvent = null;
		m_MissionEvent = null;
		m_ShopEvent = null;
		m_BookEvent = null;
		m_CharacterManagerEvent = null;
		m_DungeonSelectEvent = null;
		m_GameReadyEvent = null;
		m_MailEvent = null;
		m_ArenaEvent = null;
		m_InfinityEvent = null;
		attendanceEvent = null;
		menuEvent = null;
		expeditionEvent = null;
		m_SleepEvent = null;
		m_ResultEvent = null;
		m_GameOption = null;
		m_MainBarEvent = null;
		m_MessageBoxEvent = null;
		m_WaitLoadingEvent = null;
		m_RewardTokenInfo = null;
		m_RewardBoxEffect = null;
		m_SpecialAttendanceEvent = null;
		m_ChatEvent = null;
		m_WWW_Lobby_Server = null;
		m_Effect_Camera = null;
		m_Front_Effect_Camera = null;
		m_Root = null;
		m_UIAc = null;
		m_UIPopupAc = null;
		m_EventDungeonSelectEvent = null;
		m_ProfileEvent = null;
		m_CameraFade = null;
		m_NickNameFrame = null;
		m_DialogueEvent = null;
	}

	/// <summary>
	/// Preload callback: it instantiates the panel, parents it to the main or popup root according
	/// to its type, and stores its component, but does not open it.
	/// </summary>
	void StartLoadPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject pObject = Instantiate(o) as GameObject;
		
		switch ((ClientDataManager.Panel_Type)param[0])
		{
		case ClientDataManager.Panel_Type.Panel_Lobby			:
			pObject.transform.parent	= m_UIAc.transform;
			m_LobbyEvent				= pObject.GetComponent<LobbyEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Character		:
			pObject.transform.parent	= m_UIAc.transform;
			m_CharacterManagerEvent		= pObject.GetComponent<CharacterManagerEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Dungeon_Select	:
			pObject.transform.parent	= m_UIAc.transform;
			m_DungeonSelectEvent		= pObject.GetComponent<DungeonSelectEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_GameReady		:
			pObject.transform.parent	= m_UIAc.transform;
			m_GameReadyEvent			= pObject.GetComponent<GameReadyEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Book		:
			pObject.transform.parent	= m_UIAc.transform;
			m_BookEvent					= pObject.GetComponent<BookEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Mission		:
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_MissionEvent				= pObject.GetComponent<MissionEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Friend		:
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_FriendEvent				= pObject.GetComponent<FriendEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Shop		:
			pObject.transform.parent	= m_UIAc.transform;
			m_ShopEvent					= pObject.GetComponent<ShopEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Special_Attendance :
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_SpecialAttendanceEvent	= pObject.GetComponent<SpecialAttendanceEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Arena :
			pObject.transform.parent	= m_UIAc.transform;
			m_ArenaEvent				= pObject.GetComponent<ArenaEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Infinity :
			pObject.transform.parent	= m_UIAc.transform;
			m_InfinityEvent				= pObject.GetComponent<InfinityEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Mail :
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_MailEvent					= pObject.GetComponent<MailEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Sleep :
			pObject.transform.parent	= m_UIAc.transform;
			m_SleepEvent				= pObject.GetComponent<SleepEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Expedition :
			pObject.transform.parent	= m_UIAc.transform;
			expeditionEvent 			= pObject.GetComponent<UIStageSelectExpedition>();
			break;
		case ClientDataManager.Panel_Type.Panel_Attendance :
			pObject.transform.parent	= m_UIPopupAc.transform;
			attendanceEvent 			= pObject.GetComponent<AttendanceEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_GameMenu :
			pObject.transform.parent	= m_UIPopupAc.transform;
			menuEvent 					= pObject.GetComponent<MenuEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_EventDungeonSelect :
			pObject.transform.parent	= m_UIAc.transform;
			m_EventDungeonSelectEvent 	= pObject.GetComponent<EventDungeonSelectEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Chat :
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_ChatEvent					= pObject.GetComponent<ChatManagerEvent>();
			break;
		case ClientDataManager.Panel_Type.Panel_Profile :
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_ProfileEvent				= pObject.GetComponent<ProfileEvent>();
			break;
		}
		// Setting transform.parent keeps the world position, so the local position and scale are
		// reset here to place the panel at its parent's origin at unit scale.
		pObject.transform.localPosition = Vector3.zero;
		pObject.transform.localScale = Vector3.one;
    }

	/// <summary>
	/// Popups keep the prefab's own local position and scale instead of being reset to zero and
	/// one; only the nickname and dialogue popups open as soon as they load.
	/// </summary>
	void LoadPopupPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject pObject = Instantiate(o) as GameObject;
		
		pObject.transform.parent = m_UIPopupAc.transform;
		pObject.transform.localScale = o.transform.localScale;
		pObject.transform.localPosition = o.transform.localPosition;

		switch ((PopupPanelType)param[0])
		{
        case PopupPanelType.Type_RewardBox :
			m_RewardBoxEffect						= pObject.GetComponent<UIRewardBoxEffect>();
			break;
		case PopupPanelType.Type_RewardTokenInfo :
			m_RewardTokenInfo						= pObject.GetComponent<UIRewardTokenInfo>();
			break;
		case PopupPanelType.Type_MainBar :
			m_MainBarEvent 							= pObject.GetComponent<MainBarEvent>();
			break;
		case PopupPanelType.Type_MessageBox :
			m_MessageBoxEvent 						= pObject.GetComponent<MessageBoxEvent>();
			break;
		case PopupPanelType.Type_WaitingFrame :
			m_WaitLoadingEvent						= pObject.GetComponent<WaitLoadingEvent>();
			break;
		case PopupPanelType.Type_NickName :
			m_NickNameFrame							= pObject.GetComponent<UINickNameFrame>();
			m_NickNameFrame.OpenFrame();
			break;
		case PopupPanelType.Type_Dialogue :
			m_DialogueEvent 							= pObject.GetComponent<UILobbyDialogue>();

			// param[1] carries the dialogue type from OpenAlarmDialogue.
			m_DialogueEvent.OpenFrame((UILobbyDialogue.TypeIndex)param[1]);
			break;
		}
	}

	/// <summary>
	/// On-demand load callback: it stores the component and then calls the matching Open method
	/// again, which now finds the field set and opens the panel with the same arguments taken from
	/// param.
	/// </summary>
	void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject pObject = Instantiate(o) as GameObject;
		
		switch ((ClientDataManager.Panel_Type)param[0])
		{
		case ClientDataManager.Panel_Type.Panel_Lobby			:
			pObject.transform.parent	= m_UIAc.transform;
			m_LobbyEvent				= pObject.GetComponent<LobbyEvent>();
			OpenLobbyManager();
			break;
		case ClientDataManager.Panel_Type.Panel_Character		:
			pObject.transform.parent	= m_UIAc.transform;
			m_CharacterManagerEvent		= pObject.GetComponent<CharacterManagerEvent>();
			OpenCharacterManager();
			break;
		case ClientDataManager.Panel_Type.Panel_Dungeon_Select	:
			pObject.transform.parent	= m_UIAc.transform;
			m_DungeonSelectEvent		= pObject.GetComponent<DungeonSelectEvent>();
			OpenDungeonSelectManager((bool)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_GameReady		:
			pObject.transform.parent	= m_UIAc.transform;
			m_GameReadyEvent			= pObject.GetComponent<GameReadyEvent>();
			OpenGameReady((bool)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_Book		:
			pObject.transform.parent	= m_UIAc.transform;
			m_BookEvent					= pObject.GetComponent<BookEvent>();
			OpenBook();
			break;
		case ClientDataManager.Panel_Type.Panel_Mission		:
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_MissionEvent				= pObject.GetComponent<MissionEvent>();
			OpenMission((MissionTableManager.MissionCategory)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_Friend		:
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_FriendEvent				= pObject.GetComponent<FriendEvent>();
			OpenFriend();
			break;
		case ClientDataManager.Panel_Type.Panel_Shop		:
			pObject.transform.parent	= m_UIAc.transform;
			m_ShopEvent					= pObject.GetComponent<ShopEvent>();
			OpenShop((ShopCategory)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_Arena :
			pObject.transform.parent	= m_UIAc.transform;
			m_ArenaEvent				= pObject.GetComponent<ArenaEvent>();
			OpenArena((bool)param[1]);
			break;
		// The arena information view reuses the arena prefab, so this replaces m_ArenaEvent with
		// the new instance.
		case ClientDataManager.Panel_Type.Panel_Arena_Information :
			pObject.transform.parent	= m_UIAc.transform;
			m_ArenaEvent				= pObject.GetComponent<ArenaEvent>();
			OpenArena_Information((bool)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_Infinity :
			pObject.transform.parent	= m_UIAc.transform;
			m_InfinityEvent				= pObject.GetComponent<InfinityEvent>();
			OpenInfinity((bool)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_Mail :
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_MailEvent					= pObject.GetComponent<MailEvent>();
			OpenMail((MailCategory)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_Special_Attendance :
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_SpecialAttendanceEvent	= pObject.GetComponent<SpecialAttendanceEvent>();
			OpenSpecialEvent();
			break;
		case ClientDataManager.Panel_Type.Panel_Sleep :
			pObject.transform.parent	= m_UIAc.transform;
			m_SleepEvent				= pObject.GetComponent<SleepEvent>();
			OpenSleep();
			break;
		case ClientDataManager.Panel_Type.Panel_Expedition :
			pObject.transform.parent	= m_UIAc.transform;
			expeditionEvent 			= pObject.GetComponent<UIStageSelectExpedition>();
			OpenExpedition((bool)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_EventDungeonSelect :
			pObject.transform.parent	= m_UIAc.transform;
			m_EventDungeonSelectEvent 	= pObject.GetComponent<EventDungeonSelectEvent>();
			// Reads the arguments in reverse order because OpenEventDungeon packs them as type,
			// isPrev, panelType.
			OpenEventDungeon((ClientDataManager.Panel_Type)param[2], (bool)param[1]);
			break;
		case ClientDataManager.Panel_Type.Panel_Profile :
			pObject.transform.parent	= m_UIPopupAc.transform;
			m_ProfileEvent				= pObject.GetComponent<ProfileEvent>();
			OpenProfile();
			break;
		}
		pObject.transform.localPosition = Vector3.zero;
		pObject.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Reports foreground or background changes to the lobby server, but only once a login exists:
	/// an account ID of 0 or an empty session code skips the report.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		int OnGround = 1;
		int BackGround = 2;
		
		int accountID	= ClientDataManager.Instance.account_ID;
		string certificationKey	= ClientDataManager.Instance.SessionCode;
		
		if (accountID.Equals(0) || certificationKey.Equals(string.Empty))
			return;
		

		// For example, pause true gives 2 and sends SendInBackground, while resuming with false
		// gives 1 and sends SendInForeground.
		int status = pause ? BackGround : OnGround;
		
		if (status == OnGround)
		{
			m_WWW_Lobby_Server.SendInForeground();
		}
		else if (status == BackGround)
		{
			m_WWW_Lobby_Server.SendInBackground();
		}
	}

    /// <summary>
    /// Each call instantiates its own copy of the fade prefab, fades to black over 0.5 seconds,
    /// runs the action while the screen is black, and then fades the same instance back over 1
    /// second.
    /// </summary>
    public void SetCameraFade(System.Action action )
    {
        CameraFade fade = Instantiate(m_CameraFade) as CameraFade;

        System.Action finishBlack = () =>
        {
            action();
			
            SetCameraFadeComplete(fade);
			
            return;
        };

        fade.StartAlphaFade(Color.black, true, 0.5f, finishBlack);
    }
	
	/// <summary>
	/// Same sequence as the Action overload, but for callers that hold a MagiUtil.CameraFadeCB.
	/// </summary>
	public void SetCameraFade(MagiUtil.CameraFadeCB fadeCB)
	{
		CameraFade fade = Instantiate(m_CameraFade) as CameraFade;
		
		System.Action finishBlack = () =>
		{
			fadeCB();
			
			SetCameraFadeComplete(fade);
			
			return;
		};
		
		fade.StartAlphaFade(Color.black, true, 0.5f, finishBlack);
	}

    /// <summary>
    /// Starts the reverse fade with no callback.
    /// </summary>
    public void SetCameraFadeComplete(CameraFade cameraFade)
    {
        cameraFade.StartAlphaFade(Color.black, false, 1f, null);
    }

	void StopEffects()
	{
		// Both panels must be loaded before this runs.
		m_MainBarEvent.EffectActive(false);
		m_LobbyEvent.EffectActive(false);
	}

	void TouchEffect()
	{
	}

	void LoadTouchEffectComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject effect = Instantiate(o, (Vector3)param[0], o.transform.rotation) as GameObject;
	}

	/// <summary>
	/// During the tutorial, no dialogue is shown and the rank-up flag and completed missions are
	/// cleared. Otherwise at most one dialogue opens, in priority order: rank-up, sleep finished,
	/// then mission complete.
	/// </summary>
	void CheckAlarmDialogue()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			Reset();

			return;
		}

		// When CheckRankUp is true, the sleep and mission checks are skipped even if the infinity
		// dialogue does not open, for example when that content is closed or no table matches the
		// own rank level. The flag is not cleared on this path.
		if (ClientDataManager.Instance.CheckRankUp)
		{
			InfinityTableManager.STable table = null;

			if (!ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Infinity) &&
			    InfinityTableManager.Instance.FindTableByLevel(ClientDataManager.Instance.OwnRankLevel, out table))
			{
				OpenAlarmDialogue(UILobbyDialogue.TypeIndex.Type_Infinity);
			}
		}
		else if (ClientDataManager.Instance.OwnSleepEnter > 0 &&
		         ClientDataManager.Instance.OwnSleepTime <= System.DateTime.Now)
		{
			OpenAlarmDialogue(UILobbyDialogue.TypeIndex.Type_Sleep);
		}
		else if (MissionManager.Instance.CheckMissionComplete())
		{
			OpenAlarmDialogue(UILobbyDialogue.TypeIndex.Type_Mission);
		}
	}

	/// <summary>
	/// Used only on the tutorial path, so that rank-up and mission alarms raised during the
	/// tutorial do not appear afterwards.
	/// </summary>
	void Reset()
	{
		ClientDataManager.Instance.CheckRankUp = false;
		MissionManager.Instance.ClearCompleteMission();
	}

	/// <summary>
	/// The dialogue type travels as param[1] on the first load, and LoadPopupPanelCompleteCB opens
	/// the frame with it; after that, the existing frame is reused.
	/// </summary>
	public void OpenAlarmDialogue(UILobbyDialogue.TypeIndex typeIndex)
	{
		if (m_DialogueEvent == null)
		{
			Magi.LoadAssetbundle.LoadPrefabComplateCB complate;
			
			complate = LoadPopupPanelCompleteCB;

			PrefabManager.Instance.LoadPrefab(string.Empty, popupPanelPath[(int)PopupPanelType.Type_Dialogue].ToLower(), System.Guid.Empty, complate, new object[]{PopupPanelType.Type_Dialogue, typeIndex});
		}
		else
		{
			m_DialogueEvent.OpenFrame(typeIndex);
		}
	}
}
