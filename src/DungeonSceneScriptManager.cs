using UnityEngine;

/// <summary>
/// Scene-wide controller for the dungeon, reached through the static Instance. It holds the
/// scene's event components (HUD, mode panels, results, popups), its roots, the battle camera and
/// the dungeon server client. The arena and expedition panels may stay null for a while; their
/// users wait for them.
/// </summary>
public class DungeonSceneScriptManager : MonoBehaviour {

	public DungeonPlayEvent					m_DungeonPlayEvent;
	public ArenaPlayEvent					m_ArenaPlayEvent;
	public ExpeditionPlayEvent				m_ExpeditionPlayEvent;
	public TimeAttackPlayEvent				m_TimeAttackEvent;
	public BossAttackPlayEvent				m_BossAttackEvent;
	public GamePauseEvent					m_GamePauseEvent;
	public ChatManagerEvent					m_ChatEvent;
	public GameClearEvent					m_GameClearEvent;
	public AdventureResultEvent				m_AdventureResultEvent;
	public ArenaResultEvent					m_ArenaResultEvent;
	public ExpeditionResultEvent			m_ExpeditionResultEvent;
	public InfinityResultEvent				m_InfinityResultEvent;
	public TimeAttackResultEvent			m_TimeAttackResultEvent;
	public BossAttackResultEvent			m_BossAttackResultEvent;
	public UIAutoLoopFrame					m_AutoLoopFrame;
	public MessageBoxEvent					m_MessageBoxEvent;
	public WaitLoadingEvent					m_WaitLoadingEvent;
	public UIRewardBoxEffect				m_RewardBoxEffect;
	public UIRewardTokenInfo				m_RewardTokenInfo;
	/// <summary>
	/// Null until the rank-up popup is first loaded; AdventureResultEvent loads and stores it.
	/// </summary>
	[HideInInspector] public RankUpEvent	m_RankUpFrame;

	public WWW_Dungeon_Server				m_WWW_Dungeon_Server;
	public MagiCameraGame					magiCamera;
	public GameObject						m_Root;
	public GameObject						m_UIAc;
	public GameObject						m_UIPopupAc;

	private bool isNextScene;

	private static DungeonSceneScriptManager instance_ = null;

	public bool GoNextScene
	{
		get { return isNextScene; }
		set { isNextScene = value; }
	}

	public static DungeonSceneScriptManager Instance
	{
		get { return instance_; }
	}

	/// <summary>
	/// Instance is set here rather than in Start so other objects can reach it from their own
	/// Start.
	/// </summary>
	void Awake()
	{
		instance_ = this;

		ClientDataManager.Instance.SelectSceneMode = ClientDataManager.SceneMode.Dungeon;
	}

	void OnDestroy()
	{
		instance_ = null;
	}
}
