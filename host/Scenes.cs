// The scenes as the Unity player held them: each builder makes a scene's root objects, with the
// fields the scene had set, before the engine wakes them.
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The names the builders are registered under; each builder names the next scene through these
	/// (Splash leads to Update, Update to Login), so a renamed scene must change here only.
	/// </summary>
	public const string Splash = "scene_splash";
	public const string Update = "scene_update";
	public const string Login = "scene_login";
	public const string Loading = "scene_loading";
	public const string Lobby = "scene_lobby";
	public const string Dungeon = "scene_Dungeon";

	/// <summary>
	/// Set by Register and read later by every builder and by LoadText and LoadPrefab, so Register
	/// must run before any scene is loaded.
	/// </summary>
	private static Settings settings_;

	public static void Register(Settings settings)
	{
		settings_ = settings;
		// The game reads these as the device's file folder and language; the Home folder is
		// created here so the first write under it has a place to go, and CreateDirectory leaves
		// an existing folder as it is.
		Application.persistentDataPath = settings.Home;
		Application.systemLanguage = settings.Language;
		Directory.CreateDirectory(settings.Home);

		// Registering only ties each name to its builder; nothing is built until Engine.LoadScene
		// asks for that name, as Shell.Start does for Splash right after this returns.
		Engine.RegisterScene(Splash, BuildSplash);
		Engine.RegisterScene(Update, BuildUpdate);
		Engine.RegisterScene(Login, BuildLogin);
		Engine.RegisterScene(Loading, BuildLoading);
		Engine.RegisterScene(Lobby, BuildLobby);
		Engine.RegisterScene(Dungeon, BuildDungeon);
	}

	/// <summary>The splash: the logo sprite fades in and out once per sprite name; a tap anywhere skips it.</summary>
	private static void BuildSplash()
	{
		GameObject root = new GameObject("SplashLoadScene");
		SplashLoadScene splash = root.AddComponent<SplashLoadScene>();

		GameObject touch = Child(root, "Touch");
		// A full-screen Touch object whose click calls OnSplashClick, the tap that skips the
		// splash.
		touch.AddComponent<UIButton>().onClick.Add(new EventDelegate(splash.OnSplashClick));

		GameObject logo = Child(root, "Logo");
		UISprite sprite = logo.AddComponent<UISprite>();
		TweenAlpha tween = logo.AddComponent<TweenAlpha>();
		tween.from = 0f;
		tween.to = 1f;
		tween.duration = 1f;
		// The fade from alpha 0 to 1 over one second starts disabled, so it plays only once
		// something enables it, not as soon as the scene wakes.
		tween.enabled = false;
		// The delegate is bound by method name, and its first parameter is set to the sprite, so
		// TweenAlphaComplete receives the logo sprite each time a fade ends.
		EventDelegate complete = new EventDelegate(splash, "TweenAlphaComplete");
		complete.parameters[0].obj = sprite;
		tween.onFinished.Add(complete);

		splash.splashSp = sprite;
		// Two names, so the logo fades twice before the scene moves on to Update.
		splash.splashSpriteNames = new string[] { "splash_company", "splash_game" };
		splash.nextSceneName = Update;
	}

	/// <summary>
	/// The resource-update scene: the managers that the rest of the game keeps (kept across scene
	/// loads), the update flow with its server, progress bar and message box.
	/// </summary>
	private static void BuildUpdate()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<GoodsManager>();
		// DontDestroyOnLoad keeps the whole Managers object, with every component added before or
		// after this call and its TableManagers child, across later scene loads.
		Object.DontDestroyOnLoad(managers);
		OptionManager option = managers.AddComponent<OptionManager>();
		option.pathType = settings_.PathType;
		option.gameServerPath = settings_.Server;
		// DownloadPath parses Server as a URI, so Server must already hold an address here;
		// Program fills it in before Shell.Start runs.
		option.downloadPath = settings_.DownloadPath;
		option.dataPath = settings_.Data;
		managers.AddComponent<PatchManager>();
		managers.AddComponent<PrefabManager>();
		managers.AddComponent<AudioClipManager>();
		managers.AddComponent<SoundTableManager>();
		managers.AddComponent<WeaponTrailTableManager>();
		managers.AddComponent<TutorialManager>();
		// The stage being played; the lobby sets it when a stage is picked.
		managers.AddComponent<StageManager>();
		managers.AddComponent<ChatManager>();
		managers.AddComponent<FenvirioSDKManager>();
		managers.AddComponent<FenvirioSDKAndroidManager>();

		GameObject tables = Child(managers, "TableManagers");
		tables.AddComponent<TableManager>();
		tables.AddComponent<StringTableManager>();
		tables.AddComponent<PartsTableManager>();
		System.Collections.Generic.List<MonoBehaviour> loaders = new System.Collections.Generic.List<MonoBehaviour>();
		// Each table manager is added disabled, so its Start and Update do not run on their own;
		// LoadTableManager receives them in the order of TableManagerTypes.
		foreach (System.Type type in TableManagerTypes)
		{
			MonoBehaviour manager = (MonoBehaviour)tables.AddComponent(type);
			manager.enabled = false;
			loaders.Add(manager);
		}
		tables.AddComponent<LoadTableManager>().tableManagers = loaders.ToArray();

		GameObject root = new GameObject("GameResourceUpdateScene");
		GameResourceUpdateScene scene = root.AddComponent<GameResourceUpdateScene>();
		scene.updateServer = root.AddComponent<WWW_Update_Server>();
		scene.nextSceneName = Login;
		// The update scene gets the English text first and the Korean second; the array's order is
		// all that tells them apart.
		scene.loadingText = new TextAsset[]
		{
			LoadText("loading/loadingtext_English.txt"),
			LoadText("loading/loadingtext_Korean.txt"),
		};

		GameObject progress = Child(root, "UIUpdateProgress");
		UIUpdateProgress updateProgress = progress.AddComponent<UIUpdateProgress>();
		updateProgress.messageText = Child(progress, "Message").AddComponent<UILabel>();
		updateProgress.totalProgressBar = Child(progress, "TotalProgressBar").AddComponent<UISlider>();
		// The progress bar's value widget is a label on a Value child, so the slider writes its
		// value through that label.
		updateProgress.totalProgressBar.valueWidget = Child(updateProgress.totalProgressBar.gameObject, "Value").AddComponent<UILabel>();
		scene.gameObjectUiUpdateProgress = progress;

		GameObject box = Child(root, "UIUpdateMessageBox");
		UIUpdateMessageBox messageBox = box.AddComponent<UIUpdateMessageBox>();
		messageBox.tweenUIGroup = Child(box, "TweenGroup");
		// The message box's group scales up from half size in 0.2 seconds; the tween is disabled
		// so it plays only when the box is opened.
		TweenScale boxTween = messageBox.tweenUIGroup.AddComponent<TweenScale>();
		boxTween.from = new Vector3(0.5f, 0.5f, 1f);
		boxTween.duration = 0.2f;
		boxTween.enabled = false;
		GameObject group = messageBox.tweenUIGroup;
		messageBox.bgSp = Child(group, "Background").AddComponent<UISprite>();
		messageBox.titleText = Child(group, "Title").AddComponent<UILabel>();
		messageBox.messageText = Child(group, "Message").AddComponent<UILabel>();
		messageBox.okCancelBtnGroup = Child(group, "OkCancel");
		// OK and Cancel share one group and the lone Confirm button another; both OK buttons call
		// OnOKButtonClick, and the fields keep the labels that Button returns, not the buttons.
		messageBox.okBtnLb = Button(messageBox.okCancelBtnGroup, "OK", messageBox, "OnOKButtonClick");
		messageBox.cancelBtnLb = Button(messageBox.okCancelBtnGroup, "Cancel", messageBox, "OnCancelButtonClick");
		messageBox.confirmBtnGroup = Child(group, "Confirm");
		messageBox.confirmText = Button(messageBox.confirmBtnGroup, "OK", messageBox, "OnOKButtonClick");
		scene.gameObjectUiUpdateMessageBox = box;
	}

	/// <summary>The login scene: the sign-in runs by itself; a new account's nickname frame opens under the UI root.</summary>
	private static void BuildLogin()
	{
		GameObject root = new GameObject("GameLoginScene");
		// The login scene's script gets only the UI root; the nickname frame is made under it at
		// run time.
		root.AddComponent<GameLoginScene>().uiRoot = Child(root, "UIRoot");
	}

	/// <summary>The loading scene: a tip and a progress bar over a background; the NPC comes from its prefab.</summary>
	private static void BuildLoading()
	{
		GameObject root = new GameObject("LoadingRoot");
		LoadingSceneManager loading = root.AddComponent<LoadingSceneManager>();
		// The loading manager keeps its own root object, and the tip's title and text sit under
		// the Tip group so the group can be shown or hidden as one.
		loading.rootObj = root;
		loading.backGroupSp = Child(root, "Background").AddComponent<UISprite>();
		loading.tipGroup = Child(root, "Tip");
		loading.tipTitleLb = Child(loading.tipGroup, "Title").AddComponent<UILabel>();
		loading.tipTextLb = Child(loading.tipGroup, "Text").AddComponent<UILabel>();
		loading.loadingProgress = Child(root, "Progress").AddComponent<UISlider>();
	}

	/// <summary>
	/// The lobby scene: its script manager with the lobby server, the UI roots the panels go under,
	/// the fade it copies, and the panels it knows by type (those marked isCreate load at start).
	/// </summary>
	private static void BuildLobby()
	{
		GameObject root = new GameObject("LobbyRoot");
		LobbySceneScriptManager lobby = root.AddComponent<LobbySceneScriptManager>();
		lobby.m_WWW_Lobby_Server = root.AddComponent<WWW_Lobby_Server>();
		lobby.m_Root = root;
		// UIAc and UIPopupAc are the two parents the lobby's panels go under, the popups apart
		// from the normal panels.
		lobby.m_UIAc = Child(root, "UIAc");
		lobby.m_UIPopupAc = Child(root, "UIPopupAc");
		lobby.m_Effect_Camera = Child(root, "EffectCamera").AddComponent<Camera>();
		lobby.m_Front_Effect_Camera = Child(root, "FrontEffectCamera").AddComponent<Camera>();
		lobby.m_CameraFade = Child(root, "CameraFade").AddComponent<CameraFade>();
		// The lobby's models (character screens, book) load through the scene's character manager.
		Child(root, "CharacterManager").AddComponent<CharacterManager>();
		// Five of the nineteen pairs have isCreate set (Lobby, GameMenu, Chat, Attendance and
		// Sleep); the rest hold only a type and a path until the lobby asks for them.
		lobby.panelKeyPairArray = new UILobbyPanelKeyPair[]
		{
			Panel(ClientDataManager.Panel_Type.Panel_Lobby, "ui/ui_lobby/ui_lobby_lobby/Panel_Lobby_UI", true),
			Panel(ClientDataManager.Panel_Type.Panel_GameMenu, "ui/ui_lobby/ui_lobby_menu/Panel_Game_Menu_UI", true),
			Panel(ClientDataManager.Panel_Type.Panel_Chat, "ui/ui_lobby/ui_lobby_chat/Panel_Chat_UI", true),
			Panel(ClientDataManager.Panel_Type.Panel_Character, "ui/ui_lobby/ui_lobby_character_info/Panel_Character_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Book, "ui/ui_lobby/ui_lobby_book/Panel_Book_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Friend, "ui/ui_lobby/ui_lobby_friend/Panel_Friend_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Mission, "ui/ui_lobby/ui_lobby_mission/Panel_Mission_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Attendance, "ui/ui_lobby/ui_lobby_attendance/Panel_Attendance_UI", true),
			Panel(ClientDataManager.Panel_Type.Panel_Special_Attendance, "ui/ui_lobby/ui_lobby_attendance/Panel_Special_Attendance_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Mail, "ui/ui_lobby/ui_lobby_mail/Panel_Mail_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Profile, "ui/ui_lobby/ui_lobby_profile/Panel_Profile_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Sleep, "ui/ui_lobby/ui_lobby_sleep/Panel_Sleep_UI", true),
			Panel(ClientDataManager.Panel_Type.Panel_Shop, "ui/ui_lobby/ui_lobby_shop/Panel_Shop_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Dungeon_Select, "ui/ui_lobby/ui_lobby_adventureselect/Panel_DungeonSelect_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_GameReady, "ui/ui_lobby/ui_lobby_gameready/Panel_GameReady_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Infinity, "ui/ui_lobby/ui_lobby_infinity/Panel_Infinity_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Arena, "ui/ui_lobby/ui_lobby_arena/Panel_Arena_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_Expedition, "ui/ui_lobby/ui_lobby_expedition/Panel_Expedition_UI", false),
			Panel(ClientDataManager.Panel_Type.Panel_EventDungeonSelect, "ui/ui_lobby/ui_lobby_eventselect/Panel_EventDungeonSelect_UI", false),
		};
	}

	/// <summary>
	/// This overload only fills a key pair and loads nothing; the generic Panel&lt;T&gt; of the
	/// dungeon builder is the one that copies a prefab into the scene.
	/// </summary>
	private static UILobbyPanelKeyPair Panel(ClientDataManager.Panel_Type type, string path, bool isCreate)
	{
		UILobbyPanelKeyPair pair = new UILobbyPanelKeyPair();
		pair.type = type;
		pair.path = path;
		pair.isCreate = isCreate;
		return pair;
	}

	/// <summary>The table managers that load at the update scene's table check, each reporting to LoadTableManager.</summary>
	private static readonly System.Type[] TableManagerTypes =
	{
		typeof(AttackTableManager), typeof(BossAttackTableManager), typeof(ChainBreakSkillTableManager),
		typeof(ChainBreakTableManager), typeof(CharacterPowerUpTableManager), typeof(CharacterRebirthTableManager),
		typeof(CharacterShootTableManager), typeof(CharacterTableManager), typeof(CollectionListTableManager),
		typeof(ComboTableManager), typeof(ContentActiveTableManager), typeof(DailyRewardTableManager),
		typeof(DefaultIconTableManager), typeof(EventSequenceTableManager), typeof(EvolutionTableManager),
		typeof(ExpeditionTableManager), typeof(InfinityTableManager), typeof(ItemAdvanceTableManager),
		typeof(ItemSetEffectTableManager), typeof(ItemTableManager), typeof(ItemUpgradeTableManager),
		typeof(LoadingTableManager), typeof(MissionTableManager), typeof(PointShopTableManager),
		typeof(PvpRewardTableManager), typeof(PvpTierTableManager), typeof(RankTableManager),
		typeof(RewardTableManager), typeof(ServerValueTableManager), typeof(SkillPowerUpTableManager),
		typeof(SkillTableManager), typeof(SleepTableManager), typeof(StageGroupRewardTableManager),
		typeof(StageRewardTableManager), typeof(StageSelectTableManager), typeof(StageTableManager),
		typeof(SwearWordTableManager), typeof(TimeAttackScoreTableManager), typeof(TutorialTableManager),
	};

	/// <summary>A scene-held text asset, read from the data folder.</summary>
	private static TextAsset LoadText(string path)
	{
		// The path is combined with the data folder as given, extension included, unlike
		// LoadPrefab, which lowercases it and adds ".prefab".
		return (TextAsset)Resources.LoadAssetAtPath(Path.Combine(settings_.Data, path), typeof(TextAsset));
	}

	/// <summary>A button object whose click calls the method on the target; returns its label.</summary>
	private static UILabel Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		// The button object is made under the parent, and its label goes on a Label child under
		// it; the click calls the method by name on the target.
		GameObject go = Child(parent, name);
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		return Child(go, "Label").AddComponent<UILabel>();
	}

	/// <summary>
	/// Every object a builder makes comes from here; it is made and then parented, and callers that
	/// need a place set localPosition afterwards, as Point does.
	/// </summary>
	private static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
