/*
 * Keeps the client's copy of the player's game state in one shared instance. This covers account
 * and rank values, currencies held through GoodsManager, regenerating tickets, owned and enemy
 * monsters and gear, mail, friends, stage clears, collection-book entries, arena and expedition
 * data, and a stack of previously shown lobby panels. Server replies come in as Hashtables, or as
 * JSON arrays inside a "message" entry. They are parsed key by key with TryParse and turned into
 * records by Add_* methods that replace an existing entry with the same id or append a new one.
 * Add_Monster_Info derives monster stats from the character tables plus equipped gear, so team
 * slots and gear must be loaded before monsters. Ticket regeneration runs from handlers attached
 * to PatchManager's onTimer event. List getters copy filtered, sorted views into caller lists, and
 * the panel methods route open and close calls to LobbySceneScriptManager.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LitJson;

/// <summary>
/// Plain class, not a MonoBehaviour. All state lives in fields of the one object reached through
/// Instance, and static comparison delegates call back into that object.
/// </summary>
public class ClientDataManager
{
  /// <summary>
  /// Created eagerly by the static initializer. The public setter can replace it, and DestroyMe
  /// sets it to null, after which Instance returns null until something assigns a new object.
  /// </summary>
  private static ClientDataManager instance_ = new ClientDataManager();
  public static ClientDataManager Instance
  {
    get { return instance_; }
    set { instance_ = value; }
  }

  /// <summary>
  /// Written only by SetNextScene just before the loading scene is opened, so the loading scene can
  /// read SceneName to learn which scene to continue to.
  /// </summary>
  private string sceneName_ = string.Empty;
  public string SceneName
  {
    get { return sceneName_; }
  }

  private int account_ID_ = 0;

  /// <summary>
  /// Stage group type and id default to 1. Set_Find_DungeonGroup_Next_Stage overwrites both
  /// directly, together with stageID_.
  /// </summary>
  private int stageGroup_Type = 1;

  private int stageGroup_ID = 1;

  /// <summary>
  /// Read and written through SelectedStage, whose setter also clears StageManager's stage.
  /// Set_Find_DungeonGroup_Next_Stage writes this field directly and does not go through that
  /// setter.
  /// </summary>
  private int stageID_ = 0;

  //========================================
  //보상 관련 변수 선언
  //========================================
  private int m_nDailyReward = 0;
  public int DailyReward
  {
    get { return m_nDailyReward; }
    set { m_nDailyReward = value; }
  }
  /// <summary>
  /// Rank totals are filled together by Set_User_Rank_Info. The total is the cumulative rank
  /// experience from the server; the current and max values are the progress within the level that
  /// RankTableManager derives from that total.
  /// </summary>
  private long m_OwnRankTotalExp = 0;
  private long m_OwnRankExp = 0;
  private long m_OwnRankMaxExp = 0;
  private int m_OwnRankLevel = 0;
  private bool m_bIsOwnRankMax = false;
  public string OwnName
  {
    get { return m_OwnName; }
    set { m_OwnName = value; }
  }
  public int OwnProfileIconNumber
  {
    get { return m_OwnIconNum; }
    set { m_OwnIconNum = value; }
  }
  public string OwnIcon
  {
    get { return m_OwnIcon; }
    set { m_OwnIcon = value; }
  }

  public long OwnRankTotalExp
  {
    get { return m_OwnRankTotalExp; }
    set { m_OwnRankTotalExp = value; }
  }
  public long OwnRankExp
  {
    get { return m_OwnRankExp; }
    set { m_OwnRankExp = value; }
  }
  public long OwnRankMaxExp
  {
    get { return m_OwnRankMaxExp; }
    set { m_OwnRankMaxExp = value; }
  }
  public int OwnRankLevel
  {
    get { return m_OwnRankLevel; }
    set { m_OwnRankLevel = value; }
  }
  public bool OwnRankMax
  {
    get { return m_bIsOwnRankMax; }
    set { m_bIsOwnRankMax = value; }
  }

  /// <summary>
  /// Set_User_Info sets the icon number to the profile number when the character table has it, and
  /// otherwise to the default icon id. m_OwnIcon changes only when the lookup of that number
  /// succeeds, so until then it stays null.
  /// </summary>
  private string m_OwnName;
  private int m_OwnIconNum = 0;
  private string m_OwnIcon;

  //========================================
  // 저장 관련 변수
  //========================================
  private int m_nSelectExpedition_Lv = 0;
  public int SelectedExpeditionStageLv
  {
    get { return m_nSelectExpedition_Lv; }
    set { m_nSelectExpedition_Lv = value; }
  }
  /// <summary>
  /// Filled from "expedition_count" by SetUserHash and Set_Expedition_Info. It has no public
  /// setter.
  /// </summary>
  private int m_ExpeditionResetCount = 0;
  public int OwnExpeditionResetCount
  {
    get { return m_ExpeditionResetCount; }
  }
  /// <summary>
  /// Boss attack tickets, day and level are only stored and exposed here; no method in this class
  /// changes them.
  /// </summary>
  private int m_nBossAttackTicket = 0;
  private int m_nBossAttackDay = 1;
  private int m_nBossAttackLevel = 1;
  public int BossAttackTicket
  {
    get { return m_nBossAttackTicket; }
    set { m_nBossAttackTicket = value; }
  }
  public int BossAttackDay
  {
    get { return m_nBossAttackDay; }
    set { m_nBossAttackDay = value; }
  }
  public int BossAttackLevel
  {
    get { return m_nBossAttackLevel; }
    set { m_nBossAttackLevel = value; }
  }
  private int m_OwnAccID = 0;
  public int OwnAccID
  {
    get { return m_OwnAccID; }
    set { m_OwnAccID = value; }
  }
  private int m_Own_UserType = 0;
  public int OwnUserType
  {
    get { return m_Own_UserType; }
    set { m_Own_UserType = value; }
  }
  private int m_Own_UserNo = 0;
  public int OwnUserNo
  {
    get { return m_Own_UserNo; }
    set { m_Own_UserNo = value; }
  }

  /// <summary>
  /// Time at which DungeonTicketTimer may grant the next sword ticket. Each grant moves it forward
  /// by m_nSwordTicketRefreshTime seconds rather than resetting it to now.
  /// </summary>
  private System.DateTime m_OwnSwordTicketMaxTime = System.DateTime.Now;
  private int m_SwordTicketLevelUpPlus = 5;
  public int SowrdTicketLevelUpValue
  {
    get { return m_SwordTicketLevelUpPlus; }
  }

  /// <summary>
  /// Sleep entry id and end time are set together by either Set_Sleep_Info overload.
  /// </summary>
  private int m_OwnSleepEnter = 0;
  public int OwnSleepEnter
  {
    get { return m_OwnSleepEnter; }
    set { m_OwnSleepEnter = value; }
  }
  /// <summary>
  /// Initialised to the moment the instance was created, then replaced by the server value in
  /// SetUserHash or by now plus the table lead time in Set_Sleep_Info(table).
  /// </summary>
  private System.DateTime m_OwnSleepTime = System.DateTime.Now;
  public System.DateTime OwnSleepTime
  {
    get { return m_OwnSleepTime; }
    set { m_OwnSleepTime = value; }
  }

  private int m_OwnArenaTicket = 0;
  public int OwnArenaTicket
  {
    get { return m_OwnArenaTicket; }
    set { m_OwnArenaTicket = value; }
  }
  private int m_OwnTimeAttackTicket = 0;
  public int OwnTimeAttackTicket
  {
    get { return m_OwnTimeAttackTicket; }
    set { m_OwnTimeAttackTicket = value; }
  }
  /// <summary>
  /// Seconds between arena tickets granted by ArenaTicketTimer, here 60 * 60 = 3600.
  /// </summary>
  private int m_ArenaTicketRefreshTime = 60 * 60;	// 초단위로
  /// <summary>
  /// Cap for arena tickets. ArenaTicketTimer grants none while m_OwnArenaTicket is at or above this
  /// value.
  /// </summary>
  private int m_OwnArenaTicketMax = 10;
  /// <summary>
  /// Due time for the next arena ticket. It is set by SetArenaOwnInfo and Set_Arena_Enter_Ticket
  /// and advanced by ArenaTicketTimer.
  /// </summary>
  private System.DateTime m_OwnArenaTicketTime = System.DateTime.Now;
  public int ArenaTicketMax
  {
    get { return m_OwnArenaTicketMax; }
  }
  public System.DateTime OwnArenaTicketChargeTime
  {
    get { return m_OwnArenaTicketTime; }
  }

  private int m_nOwnDropGoldMax = 100000;
  public int OwnDropGoldMax
  {
    get { return m_nOwnDropGoldMax; }
  }

  private bool isFirstJoin = false;
  public bool CheckFirstJoin
  {
    get { return isFirstJoin; }
    set { isFirstJoin = value; }
  }
  private bool m_bFirst_LoginEnter = false;
  public bool First_LoginEnter
  {
    get { return m_bFirst_LoginEnter; }
    set { m_bFirst_LoginEnter = value; }
  }
  /// <summary>
  /// Index of the team currently being edited or shown. It indexes teamSlot arrays in the team
  /// sorts, in CheckRemainTeamInfo and in enemy setup, so it must stay between 0 and Team.Type_End
  /// - 1.
  /// </summary>
  private int m_nCur_Select_Team = (int)Team.Type_Expedition;
  public int Cur_Select_Team
  {
    get { return m_nCur_Select_Team; }
    set { m_nCur_Select_Team = value; }
  }
  /// <summary>
  /// Monster id excluded from the enchant and power-up material lists, so a monster is not offered
  /// as its own material.
  /// </summary>
  private int m_nCur_Select_Player_ID = 0;
  public int Cur_Select_Player_ID
  {
    get { return m_nCur_Select_Player_ID; }
    set { m_nCur_Select_Player_ID = value; }
  }

  /// <summary>
  /// Team width. It sets the second dimension of teamMemberInfo, the number of monster_id_NN keys
  /// SetTeam reads (01 to 03), and the cap on how many monsters GetMonsterList_Team and
  /// SetPlay_Team_List collect.
  /// </summary>
  private int m_nTeamSlotMax = 3;
  private int m_nPlayerMaxGrade = 6;
  private int m_nItemOptionMax = 3;
  private int m_nItemMaxGrade = 6;
  /// <summary>
  /// Awake level a gear item must have exactly to appear in GetComposeGearList.
  /// </summary>
  private int m_nItemAwakeMax = 9;
  /// <summary>
  /// Highest enchant level. Add_Monster_Info and SetEnchantLevel clamp to it and set bIsEnchantMax
  /// when it is reached.
  /// </summary>
  private int m_nCharacterEnchantMax = 5;
  /// <summary>
  /// Number of equip_NN keys SetMonInfo looks for on each monster (equip_01 to equip_06).
  /// </summary>
  private int m_nItemEquipMax = 6;
  /// <summary>
  /// Level cap per monster is grade * m_nCharacterLevelFactor + enchant *
  /// m_nCharacterAddLevelFactor. For example, grade 4 and enchant 3 give 4*10 + 3*2 = 46.
  /// </summary>
  private int m_nCharacterLevelFactor = 10;
  public int CharacterLevelFactor
  {
    get { return m_nCharacterLevelFactor; }
  }
  private int m_nCharacterAddLevelFactor = 2;
  public int CharacterLevelAddFactor
  {
    get { return m_nCharacterAddLevelFactor; }
  }
  private int m_nPowerUpAddMax = 9;
  public int PowerUpAddMax
  {
    get { return m_nPowerUpAddMax; }
  }

  /// <summary>
  /// Base sword ticket cap. Set_Dungeon_Enter_SwordTicket sets m_nOwnSwordTicketMax to this plus
  /// the current rank level, so rank 12 gives 16.
  /// </summary>
  private int m_nOwnSwordTicketBaseMax = 4;
  private int m_nOwnSwordTicketMax = 4;
  /// <summary>
  /// Seconds added to m_OwnSwordTicketMaxTime each time DungeonTicketTimer grants a sword ticket.
  /// </summary>
  private int m_nSwordTicketRefreshTime = 600;
  private int m_nTimeAttackTicketMax = 3;
  private int m_nOwnPlayerMax = 60;
  private int m_nOwnGearMax = 60;
  private int m_nOwnMailMax = 100;
  private int m_nOwnMaxFriendPoint = 9999;
  private int m_nPowerUp = 5;
  private int m_nGameFriend_Max = 30;
  private int m_nPassive_MaxSlot = 10;
  private int m_nArenaRankerListMax = 100;


  /// <summary>
  /// Sort used by the parameterless Set_MonsterList_Sort and therefore by the material and team
  /// list getters.
  /// </summary>
  private ClientDataManager.SortType m_CharacterSortType = ClientDataManager.SortType.Type_Grade;
  public ClientDataManager.SortType Monster_Sort_Type
  {
    get { return m_CharacterSortType; }
    set { m_CharacterSortType = value; }
  }

  private bool m_bIsAuto_Play = true;

  private bool isUserInfoComplete = false;
  public bool UserInfo_Complete
  {
    get { return isUserInfoComplete; }
    set { isUserInfoComplete = value; }
  }

  private bool isServerRecvComplete = false;
  public bool Server_Send_Resp_Complate
  {
    get { return isServerRecvComplete; }
    set { isServerRecvComplete = value; }
  }

  /// <summary>
  /// Starts true and is set back to true by Clear_Enemy_Team_Info. Set_Expedition_Match_Info sets
  /// it to false once opponent data has been stored.
  /// </summary>
  private bool isGetExpeditionInfo = true;
  public bool ExpeditionInfoCheck
  {
    get { return isGetExpeditionInfo; }
    set { isGetExpeditionInfo = value; }
  }

  private bool isMailNew = false;
  public bool MailNew
  {
    get { return isMailNew; }
    set { isMailNew = value; }
  }
  /// <summary>
  /// True when the flag is set or, failing that, when at least one mail is held in the list.
  /// </summary>
  public bool CheckMailNew
  {
    get { return isMailNew ? isMailNew : GetMail_List_Count() > 0; }
  }

  private bool isRankUp = false;
  public bool CheckRankUp
  {
    get { return isRankUp; }
    set { isRankUp = value; }
  }

  public int TeamSlotMax
  {
    get { return m_nTeamSlotMax; }
  }

  public int PlayerMaxGrade
  {
    get { return m_nPlayerMaxGrade; }
  }

  public int ItemOptionMax
  {
    get { return m_nItemOptionMax; }
  }

  public int ItemMaxGrade
  {
    get { return m_nItemMaxGrade; }
  }

  public int ItemAwakeMax
  {
    get { return m_nItemAwakeMax; }
  }

  public int ItemEquipMax
  {
    get { return m_nItemEquipMax; }
  }

  public int EnchantMax
  {
    get { return m_nCharacterEnchantMax; }
  }

  public bool Auto_Play
  {
    get { return m_bIsAuto_Play; }
    set { m_bIsAuto_Play = value; }
  }

  //========================================

  public DateTime OwnSwordTicketTime
  {
    get { return m_OwnSwordTicketMaxTime; }
  }
  public int OwnSwordTicketMax
  {
    get { return m_nOwnSwordTicketMax; }
  }
  public int SwordTicketRefreshTime
  {
    get { return m_nSwordTicketRefreshTime; }
  }

  public int TimeAttackTicketMax
  {
    get { return m_nTimeAttackTicketMax; }
  }

  public int ArenaTopRankerListMaxCount
  {
    get { return m_nArenaRankerListMax; }
  }

  public int OwnPlayerMax
  {
    get { return m_nOwnPlayerMax; }
  }
  public int OwnGearMax
  {
    get { return m_nOwnGearMax; }
  }

  public int OwnMailMax
  {
    get { return m_nOwnMailMax; }
  }
  public int OwnMaxPoint
  {
    get { return m_nOwnMaxFriendPoint; }
  }

  public int MaxPowerUp
  {
    get { return m_nPowerUp; }
  }
  private int m_nSelect_PVP_StageID = 200001;
  public int Select_PVP_StageID
  {
    get { return m_nSelect_PVP_StageID; }
    set { m_nSelect_PVP_StageID = value; }
  }
  public int GameFriend_Max
  {
    get { return m_nGameFriend_Max; }
  }

  public int Passive_MaxSlot
  {
    get { return m_nPassive_MaxSlot; }
  }

  private float teamManagerScrollValue_;
  public float TeamManagerScrollValue
  {
    get { return teamManagerScrollValue_; }
    set { teamManagerScrollValue_ = value; }
  }

  /// <summary>
  /// Current infinity floor. SetUserHash overwrites it only when "infinite" parses, so a bad value
  /// keeps the previous floor.
  /// </summary>
  private int m_nInfinity_Cur_Floor = 1;
  public int InfinityFloor
  {
    get { return m_nInfinity_Cur_Floor; }
    set { m_nInfinity_Cur_Floor = value; }
  }

  #region Friend define
  /// <summary>
  /// One day in seconds (1 * 24 * 60 * 60 = 86400). SetFriendHash shifts send-point times by this
  /// amount.
  /// </summary>
  private int m_nAddSendFriendPointTime = 1 * 24 * 60 * 60;
  public int AddSendFriendPointTime
  {
    get { return m_nAddSendFriendPointTime; }
  }         // 친구가 포인트 날린 시간                                                                      
  #endregion

  /// <summary>
  /// Value combined by XOR with each stat that Add_Monster_Info gets from Content before storing it
  /// in Mon_Info.
  /// </summary>
  private long m_lEncryp = 14303977766;
  public long Encryption
  {
    get { return m_lEncryp; }
  }

  private float m_fServerTimeOut = 14f;
  public float ServerTimeOut
  {
    get { return m_fServerTimeOut; }
  }

  /// <summary>
  /// Session and issue codes are plain string holders that start empty and are set by callers.
  /// </summary>
  private string m_szSessionCode = string.Empty;
  public string SessionCode
  {
    get { return m_szSessionCode; }
    set { m_szSessionCode = value; }
  }

  private string m_szIssueCode = string.Empty;
  public string IssueCode
  {
    get { return m_szIssueCode; }
    set { m_szIssueCode = value; }
  }

  private string m_szCountryCode = "NN";
  public string CountryCode
  {
    get { return m_szCountryCode; }
    set { m_szCountryCode = value; }
  }

  /// <summary>
  /// Values 0 to 3 index the teamSlot arrays and the first dimension of teamMemberInfo. Type_End,
  /// equal to 4, is the length of both.
  /// </summary>
  public enum Team
  {
    Type_None = -1,
    Type_Normal,
    Type_Expedition,
    Type_Arena,
    Type_Infinity,
    Type_End,

  }

  /// <summary>
  /// Chooses which comparison Set_MonsterList_Sort applies. Type_None and Type_End match no case
  /// and leave the list order as it is.
  /// </summary>
  public enum SortType
  {
    Type_None = -1,
    Type_Type = 1,
    Type_Level = 2,
    Type_Grade = 3,
    Type_New_Level = 4,
    Type_End = 5,
  }

  /// <summary>
  /// Values stored in CurrentTopPanel and CurrentPopupPanel and pushed on panelStack. The close,
  /// reopen and activate methods switch on them.
  /// </summary>
  public enum Panel_Type
  {
    Panel_None = -1,
    Panel_Lobby,    // 로비
    Panel_GameReady,    // 로비 게임레디 창
    Panel_Character,        // 캐릭터 창
    Panel_Dungeon_Select,    // 던전셀렉트 씬
    Panel_Book,  // 메뉴 도감씬
    Panel_Mission,   // 메뉴 미션씬
    Panel_Friend,    // 메뉴 친구씬
    Panel_Shop,      // 메뉴 상점씬
    Panel_Mail,     // 메일
    Panel_Arena,    // 아레나
    Panel_Infinity, // 무한의 탑
    Panel_Expedition,   // 원정
    Panel_Sleep,    // 수면학습
    Panel_Attendance,     // 출석체크 팝업
    Panel_Special_Attendance,     // 출석체크 팝업
    Panel_GameMenu,    // 게임 왼쪽 아래 메뉴 팝업
    Panel_EventDungeonSelect,  // 이벤트던전
    Panel_Option,  //게임 옵션 설정
    Panel_Chat,    //채팅
    Panel_Profile,    //프로필 정보
    Adventure_Start,     // 던전 메인 스타트
    Adventure_Boss_Appear,    // 보스 등장 연출
    Adventure_End,        // 던전 메인 끝
    Adventure_Map_Start,  // 던전 맵 안
    Adventure_Enemy_Respawn,    // 몬스터 리스폰(일반몹)
    Adventure_Enemy_Respawn_Clear,   // 몬스터 모두 잡았나 확인(일반몹)
    Adventure_Map_End,    // 맵 끝
    Adventure_Result,     // 던전 결과
    Battle_Start,    // 전투 시작
    Battle_End,    // 전투 끝
    Battle_Result,    // 전투 결과
    Tutorial_Adventure_Intro,  // 튜토리얼 중간 알림
    Tutorial_Adventure_Outro,    // 튜토리얼 알림 끝
    Panel_Arena_Information,    // 아레나 정보창
    Panel_Arena_Match,    // 아레나 정보창에서 대전상대정보 셋 준비
    Panel_Input_NickName,     // 닉네임 입력
    Panel_EventDungeon_BossAttack_LevelSelect,   // 레벨 선택
    Panel_End,

  }

  /// <summary>
  /// SetNextScene uses this to pick which scene manager's GoNextScene flag guards against starting
  /// a second load.
  /// </summary>
  public enum SceneMode
  {
    None = -1,
    Update,
    Login,
    Lobby,
    Dungeon,
    End,

  }
  public enum GameMode
  {
    None = -1,
    NormalMode = 0,
    ArenaMode = 1,
    InfinityMode = 2,
    ExpeditionMode = 3,
    TimeAttackMode = 4,
    BossAttackMode = 5,
    End
  }

  /// <summary>
  /// Starts as None; Reset_GameMode puts it back to None.
  /// </summary>
  private GameMode m_SelectGameMode = GameMode.None;
  public GameMode SelectGameMode
  {
    get { return m_SelectGameMode; }
    set { m_SelectGameMode = value; }
  }

  private SceneMode selectScene = SceneMode.None;
  public SceneMode SelectSceneMode
  {
    get { return selectScene; }
    set { selectScene = value; }
  }



  /// <summary>
  /// Every assignment, even of the same id, calls StageManager.ClearStage, so the cached stage data
  /// is dropped whenever the selected stage is set.
  /// </summary>
  public int SelectedStage
  {
    get { return stageID_; }
    set
    {
      stageID_ = value;
      StageManager.Instance.ClearStage();
    }
  }
  public int SelectedStageGroup_Type
  {
    get { return stageGroup_Type; }
    set { stageGroup_Type = value; }
  }
  public int SelectedStageGroup_ID
  {
    get { return stageGroup_ID; }
    set { stageGroup_ID = value; }
  }


  public int account_ID
  {
    get { return account_ID_; }
    set { account_ID_ = value; }
  }
  private int m_nDailyCount = 1;
  public int DailyCount
  {
    get { return m_nDailyCount; }
    set { m_nDailyCount = value; }
  }

  /// <summary>
  /// Reports whether every table needed by the dungeon UI is ready. It checks each manager
  /// singleton in turn and returns false at the first one that is missing or not loaded.
  /// StageManager counts as ready when its stageTable is non-null rather than through a load flag.
  /// A new required table needs its own pair of checks here before the final return.
  /// </summary>
  public bool Check_Load_Table_Dungeon_UI()
  {
    // Patch check complete
    if (PatchManager.Instance == null)
      return false;
    if (PatchManager.Instance.IsLoadComplate == false)
      return false;

    // Character Table check complete
    if (CharacterTableManager.Instance == null)
      return false;
    if (CharacterTableManager.Instance.IsLoadComplate == false)
      return false;

    // String Table check complete
    if (StringTableManager.Instance == null)
      return false;
    if (StringTableManager.Instance.IsLoadComplate == false)
      return false;

    // Stage Table check complete
    if (StageTableManager.Instance == null)
      return false;
    if (StageTableManager.Instance.IsLoadComplate == false)
      return false;

    // Item Table check complete
    if (ItemTableManager.Instance == null)
      return false;
    if (ItemTableManager.Instance.IsLoadComplate == false)
      return false;

    // Skill Table check complete
    if (SkillTableManager.Instance == null)
      return false;
    if (SkillTableManager.Instance.IsLoadComplate == false)
      return false;

    if (StageManager.Instance == null)
      return false;
    if (StageManager.Instance.stageTable == null)
      return false;

    // Rank Table check complete
    if (RankTableManager.Instance == null)
      return false;
    if (RankTableManager.Instance.IsLoadComplate == false)
      return false;

    // Server Value check complete
    if (ServerValueTableManager.Instance == null)
      return false;
    if (ServerValueTableManager.Instance.IsLoadComplate == false)
      return false;

    // Mission Table
    if (MissionTableManager.Instance == null)
      return false;
    if (MissionTableManager.Instance.IsLoadComplate == false)
      return false;

    // Pvp Reward
    if (PvpRewardTableManager.Instance == null)
      return false;
    if (PvpRewardTableManager.Instance.IsLoadComplate == false)
      return false;

    // Pvp Tier
    if (PvpTierTableManager.Instance == null)
      return false;
    if (PvpTierTableManager.Instance.IsLoadComplate == false)
      return false;

    return true;
  }

  /// <summary>
  /// Applies the full user record from login. Each local starts from the current value so a missing
  /// key keeps it. A key that is present but fails to parse leaves the TryParse default (0, or
  /// DateTime.MinValue for times) instead. Values are committed in groups through the Set_* methods
  /// as soon as each group is parsed.
  /// </summary>
  public void SetUserHash(Hashtable hashTable)
  {
    int nAccID = OwnAccID;
    int nCash = GoodsManager.Instance.GetGoodsValue(ItemType.Type_Jewel);
    int nPoint = GoodsManager.Instance.GetGoodsValue(ItemType.Type_Friend_Point);
    // Ticket and gold are parsed as double so values written with a fraction still parse. They are
    // cast back to int when passed on.
    double nTicket = (double)GoodsManager.Instance.GetGoodsValue(ItemType.Type_Sword);
    double nGold = (double)GoodsManager.Instance.GetGoodsValue(ItemType.Type_Gold);

    DateTime nTicketChargeTime = OwnSwordTicketTime;
    DateTime nItemLotteryTime = ShopManager.Instance.GetFreeCharacterTime;
    DateTime nGearLotteryTime = ShopManager.Instance.GetFreeGearTime;

    int nProfileNum = OwnProfileIconNumber;
    int nRank = OwnRankLevel;
    long nRankExp = OwnRankTotalExp;
    int nSleepEnter = OwnSleepEnter;
    DateTime nSleepTime = OwnSleepTime;
    int nInfinity = InfinityFloor;
    int nExpeditionLv = SelectedExpeditionStageLv;
    int resetCount = OwnExpeditionResetCount;

    if (hashTable.ContainsKey("user_id"))
    {
      int.TryParse(hashTable["user_id"].ToString(), out nAccID);
    }

    if (hashTable.ContainsKey("cash"))
    {
      int.TryParse(hashTable["cash"].ToString(), out nCash);
    }

    if (hashTable.ContainsKey("point"))
    {
      int.TryParse(hashTable["point"].ToString(), out nPoint);
    }

    if (hashTable.ContainsKey("gold"))
    {
      double.TryParse(hashTable["gold"].ToString(), out nGold);
    }

    if (hashTable.ContainsKey("profile_number"))
    {
      int.TryParse(hashTable["profile_number"].ToString(), out nProfileNum);
    }

    // Account, icon and the three currencies are committed here. Gold is truncated to int.
    Set_User_Info(nAccID, nProfileNum, nCash, nPoint, (int)nGold);

    if (hashTable.ContainsKey("rank"))
    {
      int.TryParse(hashTable["rank"].ToString(), out nRank);
    }

    if (hashTable.ContainsKey("rank_exp"))
    {
      long.TryParse(hashTable["rank_exp"].ToString(), out nRankExp);
    }

    // Rank is committed before the sword ticket because Set_Dungeon_Enter_SwordTicket reads
    // m_OwnRankLevel to compute the ticket cap.
    Set_User_Rank_Info(nRank, (int)nRankExp);

    if (hashTable.ContainsKey("ticket"))
    {
      double.TryParse(hashTable["ticket"].ToString(), out nTicket);
    }

    if (hashTable.ContainsKey("ticket_charge_diff_time"))
    {
      // A present but unparseable time becomes DateTime.MinValue. DungeonTicketTimer then treats
      // it as already due and grants a ticket on its next tick.
      DateTime.TryParse(hashTable["ticket_charge_diff_time"].ToString(), out nTicketChargeTime);
    }

    // Also re-registers DungeonTicketTimer on PatchManager, so ticket regeneration starts only
    // after this call.
    Set_Dungeon_Enter_SwordTicket((int)nTicket, nTicketChargeTime);

    if (hashTable.ContainsKey("sleep_enter"))
    {
      int.TryParse(hashTable["sleep_enter"].ToString(), out nSleepEnter);
    }

    if (hashTable.ContainsKey("sleep_time"))
    {
      DateTime.TryParse(hashTable["sleep_time"].ToString(), out nSleepTime);
    }

    Set_Sleep_Info(nSleepEnter, nSleepTime);

    if (hashTable.ContainsKey("infinite"))
    {
      // Unlike the other fields, the floor changes only when parsing succeeds. The parsed value
      // goes straight into the field, so it is not passed through a setter.
      int nInfinite = 0;
      if (int.TryParse(hashTable["infinite"].ToString(), out nInfinite))
        m_nInfinity_Cur_Floor = nInfinite;
    }

    if (hashTable.ContainsKey("expedition"))
      int.TryParse(hashTable["expedition"].ToString(), out nExpeditionLv);
    // Both expedition values are written back even when their keys are absent, in which case they
    // keep the values read from the fields above.
    if (hashTable.ContainsKey("expedition_count"))
      int.TryParse(hashTable["expedition_count"].ToString(), out resetCount);
    m_nSelectExpedition_Lv = nExpeditionLv;
    m_ExpeditionResetCount = resetCount;

    if (hashTable.ContainsKey("free_lottery_char_diff_time"))
    {
      DateTime.TryParse(hashTable["free_lottery_char_diff_time"].ToString(), out nItemLotteryTime);
    }

    if (hashTable.ContainsKey("free_lottery_item_diff_time"))
    {
      DateTime.TryParse(hashTable["free_lottery_item_diff_time"].ToString(), out nGearLotteryTime);
    }
    // Both free lottery times go to ShopManager in one call, each keeping the shop's current value
    // when its key is missing.
    ShopManager.Instance.SetDateTime(nItemLotteryTime, nGearLotteryTime);

    if (hashTable.ContainsKey("tutorial_step"))
    {
      int nTutorialStep = 0;
      if (int.TryParse(hashTable["tutorial_step"].ToString(), out nTutorialStep))
      {
        // The tutorial step is applied only when it parses. The second argument is false here.
        TutorialManager.Instance.TutorialInit(nTutorialStep, false);
      }
    }

    if (hashTable.ContainsKey("MonTeam"))
    {
      // Team layout must be loaded before MonInfo. Add_Monster_Info reads teamMemberInfo, built by
      // SetTeam, to fill each monster's teamSlot.
      SetTeam((ArrayList)hashTable["MonTeam"]);
    }

    if (hashTable.ContainsKey("ItemInfo"))
    {
      // Gear must be loaded before MonInfo. Add_Monster_Info looks up equipped gear in m_vGearList
      // to add its options to the monster's stats.
      SetAllGearInfo((ArrayList)hashTable["ItemInfo"]);
    }

    if (hashTable.ContainsKey("MonInfo"))
    {
      SetAllMonInfo((ArrayList)hashTable["MonInfo"]);
    }

    // Set after the whole record, including monsters, has been applied.
    UserInfo_Complete = true;
  }

  /// <summary>
  /// Grid of monster ids indexed by team and zero-based slot, with 0 for an empty slot. SetTeam
  /// builds it, SetPlayerTeamSlot edits it and SetTeamInfo reads it. It is null until SetTeam first
  /// runs.
  /// </summary>
  int[,] teamMemberInfo;
  private void SetTeam(ArrayList monTeamList)
  {
    // A fresh array on every call, so any team not listed in monTeamList ends up entirely empty.
    teamMemberInfo = new int[(int)Team.Type_End, m_nTeamSlotMax];
    long team_Index = 0;
    Hashtable teamInfoHash;
    for (int i = 0; i < monTeamList.Count; i++)
    {
      teamInfoHash = (Hashtable)monTeamList[i];

      if (teamInfoHash.ContainsKey("team_no"))
      {
        // team_no is 1-based: team_no 2 fills row 1, Team.Type_Expedition. Entries without team_no
        // are skipped. The value must be between 1 and Team.Type_End for the row index to be
        // valid.
        long.TryParse(teamInfoHash["team_no"].ToString(), out team_Index);

        for (int j = 0; j < m_nTeamSlotMax; j++)
        {
          // Reads monster_id_01, monster_id_02 and monster_id_03 for slots 0 to 2. Each entry that
          // has team_no must carry all three keys, because a missing key gives null, whose
          // ToString throws. An unparseable id stores 0 as an empty slot.
          int.TryParse(teamInfoHash[string.Format("monster_id_{0:D2}", j + 1)].ToString(), out teamMemberInfo[team_Index - 1, j]);
        }
      }
    }
  }
  /// <summary>
  /// 현재 팀중에 캐릭터가 몇 번 째 슬롯인지 셋팅하는 함수
  /// </summary>
  /// <param name="monID"></param>
  /// <returns></returns>
  public int[] SetTeamInfo(int monID)
  {
    // Builds one entry per team holding the 1-based slot in which monID sits, or 0 when it is not
    // in that team. For example, monID 57 stored at teamMemberInfo[2,1] gives result[2] = 2. If
    // the id appears twice in one team, the later slot wins. SetTeam must have run first.
    int[] _temp = new int[(int)Team.Type_End];
    for (int i = 0; i < _temp.Length; i++)
    {
      for (int j = 0; j < m_nTeamSlotMax; j++)
      {
        if (monID.Equals(teamMemberInfo[i, j]))
          _temp[i] = (j + 1);
      }
    }

    return _temp;
  }
  /// <summary>
  /// 이 캐릭터가 여러 팀 중에 Exist 하는지 여부 확인
  /// </summary>
  /// <param name="teamSlot"></param>
  /// <returns></returns>
  public bool CheckTeamInfo(int[] teamSlot)
  {
    // True when any team entry is non-zero, meaning the monster belongs to at least one team. This
    // is the same test as CheckPlayerTeamExist.
    for (int i = 0; i < teamSlot.Length; i++)
    {
      if (!teamSlot[i].Equals(0))
        return true;
    }
    return false;
  }
  /// <summary>
  /// 팀 바껴도 남은 맴버가 있는지 체크
  /// </summary>
  /// <param name="monID"></param>
  /// <returns></returns>
  public bool CheckRemainTeamInfo(int monID)
  {
    // Only the arena team is constrained: for any other current team, removal is always allowed
    // and the method returns true.
    if (!Cur_Select_Team.Equals((int)ClientDataManager.Team.Type_Arena))
      return true;

    // Counts the other monsters that hold a slot in the current team. The result is true when at
    // least one would remain after monID leaves.
    int teamCount = 0;
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      if (monInfo.nMonID.Equals(monID))
        continue;

      if (m_vAllMonList[i].teamSlot[Cur_Select_Team] > 0)
        teamCount++;
    }
    return !teamCount.Equals(0);
  }
  /// <summary>
  /// Four skill levels, each starting at 1. SetMonInfo overwrites them from skill_1_level to
  /// skill_4_level, and GetBattlePower counts level 1 as giving no bonus.
  /// </summary>
  public int[] InitSkillLevelGroup()
  {
    int[] _temp = new int[4];
    for (int i = 0; i < _temp.Length; i++)
    {
      _temp[i] = 1;
    }
    return _temp;
  }

  public void SetDailyReward(Hashtable hashTable)
  {
    // Starts at 0 rather than the current values, so a reply missing either key resets that value
    // to 0.
    int nDailyCount = 0;
    int nDailyReward = 0;

    if (hashTable.ContainsKey("daily_count"))
    {
      int.TryParse(hashTable["daily_count"].ToString(), out nDailyCount);
    }

    if (hashTable.ContainsKey("daily_reward"))
    {
      int.TryParse(hashTable["daily_reward"].ToString(), out nDailyReward);
    }

    m_nDailyCount = nDailyCount;
    m_nDailyReward = nDailyReward;
  }

  /// <summary>
  /// Updates the four currencies from a reply. Missing keys keep the GoodsManager value, and
  /// negative results are clamped to 0 before storing. The main bar is refreshed only when a lobby
  /// scene manager exists.
  /// </summary>
  public void SetGoods(Hashtable hashTable)
  {
    int nCash = GoodsManager.Instance.GetGoodsValue(ItemType.Type_Jewel);
    int nGold = GoodsManager.Instance.GetGoodsValue(ItemType.Type_Gold);
    int nTicket = GoodsManager.Instance.GetGoodsValue(ItemType.Type_Sword);
    int nPoint = GoodsManager.Instance.GetGoodsValue(ItemType.Type_Friend_Point);

    if (hashTable.ContainsKey("cash"))
    {
      int.TryParse(hashTable["cash"].ToString(), out nCash);
    }

    if (hashTable.ContainsKey("gold"))
    {
      int.TryParse(hashTable["gold"].ToString(), out nGold);
    }

    if (hashTable.ContainsKey("ticket"))
    {
      int.TryParse(hashTable["ticket"].ToString(), out nTicket);
    }

    if (hashTable.ContainsKey("point"))
    {
      int.TryParse(hashTable["point"].ToString(), out nPoint);
    }

    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Jewel, Mathf.Clamp(nCash, 0, int.MaxValue));
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Gold, Mathf.Clamp(nGold, 0, int.MaxValue));
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Sword, Mathf.Clamp(nTicket, 0, int.MaxValue));
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Friend_Point, Mathf.Clamp(nPoint, 0, int.MaxValue));

    if (LobbySceneScriptManager.Instance != null)
      LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
  }

  /// <summary>
  /// Full replacement: clears the owned list and its id list, then adds every entry as a player
  /// monster.
  /// </summary>
  public void SetAllMonInfo(ArrayList monList)
  {
    Clear_All_Monster_List();

    Hashtable monInfo;
    for (int i = 0; i < monList.Count; i++)
    {
      monInfo = (Hashtable)monList[i];
      SetMonInfo(monInfo, CharacterTeam.Type_Player);
    }
  }

  /// <summary>
  /// Adds or updates monsters without clearing first. With an enemy team value they are appended to
  /// m_vEnemyMonList instead.
  /// </summary>
  public void SetMonInfoList(ArrayList monList, CharacterTeam team = CharacterTeam.Type_Player)
  {
    Hashtable monInfo;
    for (int i = 0; i < monList.Count; i++)
    {
      monInfo = (Hashtable)monList[i];
      SetMonInfo(monInfo, team);
    }
  }

  /// <summary>
  /// Turns one monster entry into Add_Monster_Info arguments. monster_id is the per-player id and
  /// monster_code the character table id. Numbers are read as long, keep 0 when missing, and are
  /// cast to int on the way out.
  /// </summary>
  public void SetMonInfo(Hashtable resultHashMonInfo, CharacterTeam team = CharacterTeam.Type_Player)
  {
    if (resultHashMonInfo != null)
    {
      long monGuID = 0;
      long monCode = 0;
      List<int> monEquipList = new List<int>();
      long passiveSlot = 0;
      long level = 0;
      long exp = 0;
      long enchantLevel = 0;
      long enchantPoint = 0;
      long nAwake = 0;
      long nAwakeExp = 0;
      long hp = 0;
      int[] skillLevelGroup = InitSkillLevelGroup();

      if (resultHashMonInfo.ContainsKey("monster_id"))
      {
        long.TryParse(resultHashMonInfo["monster_id"].ToString(), out monGuID);
      }

      if (resultHashMonInfo.ContainsKey("monster_code"))
      {
        long.TryParse(resultHashMonInfo["monster_code"].ToString(), out monCode);
      }

      int nEquipID = 0;
      string itemKey = string.Empty;
      // Only equip keys that are present add an entry, so the list can be shorter than six. A
      // present key whose value does not parse adds 0, which the gear bonus sum skips.
      for (int i = 0; i < m_nItemEquipMax; i++)
      {
        itemKey = string.Format("equip_{0:D2}", (i + 1));
        if (resultHashMonInfo.ContainsKey(itemKey))
        {
          if (int.TryParse(resultHashMonInfo[itemKey].ToString(), out nEquipID))
            monEquipList.Add(nEquipID);
          else
            monEquipList.Add(0);
        }
      }

      if (resultHashMonInfo.ContainsKey("passive_slot"))
      {
        long.TryParse(resultHashMonInfo["passive_slot"].ToString(), out passiveSlot);
      }

      if (resultHashMonInfo.ContainsKey("level"))
      {
        long.TryParse(resultHashMonInfo["level"].ToString(), out level);
      }

      if (resultHashMonInfo.ContainsKey("exp"))
      {
        long.TryParse(resultHashMonInfo["exp"].ToString(), out exp);
      }

      if (resultHashMonInfo.ContainsKey("enchant_level"))
      {
        long.TryParse(resultHashMonInfo["enchant_level"].ToString(), out enchantLevel);
      }

      if (resultHashMonInfo.ContainsKey("enchant_point"))
      {
        long.TryParse(resultHashMonInfo["enchant_point"].ToString(), out enchantPoint);
      }

      if (resultHashMonInfo.ContainsKey("transcendence"))
      {
        long.TryParse(resultHashMonInfo["transcendence"].ToString(), out nAwake);
      }

      if (resultHashMonInfo.ContainsKey("transcendence_exp"))
      {
        long.TryParse(resultHashMonInfo["transcendence_exp"].ToString(), out nAwakeExp);
      }

      if (resultHashMonInfo.ContainsKey("hp"))
      {
        long.TryParse(resultHashMonInfo["hp"].ToString(), out hp);
      }

      int nSkillLevel = 0;
      string skillKey = string.Empty;
      // A skill key that is missing, null or unparseable keeps the level 1 from
      // InitSkillLevelGroup.
      for (int i = 0; i < skillLevelGroup.Length; i++)
      {
        skillKey = string.Format("skill_{0}_level", i + 1);
        if (resultHashMonInfo.ContainsKey(skillKey))
        {
          if (resultHashMonInfo[skillKey] != null)
          {
            if (int.TryParse(resultHashMonInfo[skillKey].ToString(), out nSkillLevel))
            {
              skillLevelGroup[i] = nSkillLevel;
            }
          }
        }
      }

      // A new Guid is made on every call. Reloading a monster that already exists replaces its
      // stored record with one carrying a fresh guid, so guids held from earlier no longer match.
      Add_Monster_Info(Guid.NewGuid(), (int)monGuID, (int)monCode, monEquipList, (int)passiveSlot, (int)level, exp, (int)enchantLevel, (int)enchantPoint, (int)nAwake, nAwakeExp, (int)hp, skillLevelGroup, team);
    }
  }

  /// <summary>
  /// Full replacement of the owned gear list and its id list, then each entry is added as player
  /// gear.
  /// </summary>
  public void SetAllGearInfo(ArrayList itemList)
  {
    Clear_Gear_List();

    Hashtable gearInfo;
    for (int i = 0; i < itemList.Count; i++)
    {
      gearInfo = (Hashtable)itemList[i];
      SetGearInfo(gearInfo);
    }
  }

  /// <summary>
  /// Adds or updates gear without clearing. Non-player team values append to the enemy gear list.
  /// </summary>
  public void SetGearInfoList(ArrayList itemList, CharacterTeam team = CharacterTeam.Type_Player)
  {
    Hashtable gearInfo;
    for (int i = 0; i < itemList.Count; i++)
    {
      gearInfo = (Hashtable)itemList[i];
      SetGearInfo(gearInfo, team);
    }
  }

  /// <summary>
  /// Reads the five numeric fields, each 0 when missing. A null hashtable adds nothing.
  /// </summary>
  public void SetGearInfo(Hashtable resultGearHash, CharacterTeam team = CharacterTeam.Type_Player)
  {
    long itemID = 0;
    long itemCode = 0;
    long itemLv = 0;
    long itemExp = 0;
    long equipMonID = 0;

    if (resultGearHash != null)
    {
      if (resultGearHash.ContainsKey("item_id"))
      {
        long.TryParse(resultGearHash["item_id"].ToString(), out itemID);
      }

      if (resultGearHash.ContainsKey("item_code"))
      {
        long.TryParse(resultGearHash["item_code"].ToString(), out itemCode);
      }

      if (resultGearHash.ContainsKey("item_lv"))
      {
        long.TryParse(resultGearHash["item_lv"].ToString(), out itemLv);
      }

      if (resultGearHash.ContainsKey("item_exp"))
      {
        long.TryParse(resultGearHash["item_exp"].ToString(), out itemExp);
      }

      if (resultGearHash.ContainsKey("equip_monster_id"))
      {
        long.TryParse(resultGearHash["equip_monster_id"].ToString(), out equipMonID);
      }

      // An equip_monster_id of 0 means unequipped; Add_Gear_Info clamps negative values to 0.
      Add_Gear_Info((int)itemID, (int)itemCode, (int)itemLv, (long)itemExp, (int)equipMonID, team);
    }
  }

  /// <summary>
  /// Value type, so entries read from the friend list are copies. sendPointTime holds the server
  /// time already shifted by SetFriendHash.
  /// </summary>
  public struct Game_Friend_Info
  {
    public int nFriendID;
    public string wszName;
    public string wszIconName;
    public int nAccountRank;
    public int nInfinite;
    public System.DateTime sendPointTime;
    public System.DateTime lastLoginTime;
  }
  public struct Recommend_Friend_Info
  {
    public int nFriendID;
    public string wszName;
    public string wszIconName;
    public int nAccountRank;
  }

  /// <summary>
  /// What a mail was sent for (mail_type); its header text's string id ends in the same number.
  /// </summary>
  public enum MAIL_TYPE
  {
    DAILY = 111,
    WEEKLY = 112,
    GUILD_EXP = 113,
    SWORD = 121,
    SWORD_PREMIUM = 122,
    SWORD_BUY = 123,
    SWORD_FRIEND = 124,
    SWORD_REGISTER = 125,
    ENTER_FREE = 126,
    SEAL = 127,
    EVOLVE = 128,
    POINT = 131,
    POINT_ADS = 132,
    POINT_BUY = 133,
    POINT_GUILD = 134,
    CRYSTAL = 201,
    CRYSTAL_EVENT = 202,
    GEM = 203,
    GEM_EVENT = 204,
  }

  /// <summary>
  /// Value type. rewardType comes from "reward_id" and rewardValue from "reward_count". Deletion by
  /// struct matches on every field.
  /// </summary>
  public struct Mail_Info
  {
    public int mailID;
    public int category;
    public int mailType;
    public string sendNickName;
    public string iconName;
    public int rewardType;
    public int rewardValue;
  }

  /// <summary>
  /// Reference type, unlike Mon_Info. An object returned by FindGearInfo is the same one stored in
  /// the list, so changing its fields changes the stored gear.
  /// </summary>
  public class Gear_Info
  {
    public int itemID;
    public int itemCode;
    public ItemTableManager.ItemType itemType;
    public ItemTableManager.ItemShape itemShape;              // 모양도 있어야 합니다!
    public string itemName;
    public string iconName;
    public string iconBgName;                               // 타입별로 2종이 나옵니다.
    public int grade;
    public int trans;           // 각성 레벨표시
    public long transExp;       // 각성 경험치
    public int slotCount;
    public int equipMonID;
    public List<ItemTableManager.Option> baseOptionList;

    public Gear_Info()
    {
      itemID = 0;
      itemCode = 0;
      itemType = ItemTableManager.ItemType.Type_None;
      itemShape = ItemTableManager.ItemShape.Type_None;
      itemName = string.Empty;
      iconName = string.Empty;
      iconBgName = string.Empty;                               // 타입별로 2종이 나옵니다.
      grade = 0;
      trans = 0;           // 각성 레벨표시
      transExp = 0;       // 각성 경험치 
      slotCount = 0;
      equipMonID = 0;
      baseOptionList = new List<ItemTableManager.Option>();
    }
    /// <summary>
    /// Copies every field and builds a new option list, so adding or removing options on the copy
    /// does not touch the source list.
    /// </summary>
    public Gear_Info(Gear_Info info)
    {
      itemID = info.itemID;
      itemCode = info.itemCode;
      itemType = info.itemType;
      itemShape = info.itemShape;              // 모양도 있어야 합니다!
      itemName = info.itemName;
      iconName = info.iconName;
      iconBgName = info.iconBgName;                               // 타입별로 2종이 나옵니다.
      grade = info.grade;
      trans = info.trans;           // 각성 레벨표시
      transExp = info.transExp;       // 각성 경험치 
      slotCount = info.slotCount;
      equipMonID = info.equipMonID;
      baseOptionList = new List<ItemTableManager.Option>();
      baseOptionList.AddRange(info.baseOptionList);

    }
    ~Gear_Info()
    {
      baseOptionList = null;
    }
  }

  /// <summary>
  /// Value type. In Set_Expedition_Match_Info, vMon_Info points at m_vEnemyMonList itself rather
  /// than a copy.
  /// </summary>
  public struct Match_Info
  {
    public string szName;
    public string wszIconName;
    public int nId;
    public int nPoint;
    public int nRank;
    public List<Mon_Info> vMon_Info;
  };

  /// <summary>
  /// Reference type, returned directly by GetArenaOwnInfo. nRanking stays -1 until a reply supplies
  /// current_rank.
  /// </summary>
  public class Arene_Own_Info
  {
    public int nMaxPoint;
    public int nArenaPoint;
    public int nChagePoint;
    public int nWin;
    public int nLose;
    public int nWinning_Rate;
    public float fRankPer;
    public bool isRewardEnable;
    public int nRanking = -1;
  };
  public class Arena_Ranker_Info
  {
    public int accID;
    public string wszNickName;
    public int nArenaPoint;
    public int nAccountLevel;
  };
  /// <summary>
  /// Value type: reading from a list gives a copy, so changes must be written back by index, as the
  /// Set methods do. teamSlot, equipGearList and skillLevelGroup are references, so changes inside
  /// them show in every copy.
  /// </summary>
  public struct Mon_Info
  {
    public System.Guid guid;
    public int nMonID;
    public int nTableID;
    public int nGroupID;            // 000000로 되어 있는 부분
    public CharacterTeam team;
    public int[] teamSlot;
    public List<int> equipGearList;
    public int nPassiveSlot;
    public int nLevel;
    public int nMaxLevel;			// 레벨 제증가
    public bool bIsMaxLevel;		// 제증가 맥스여부
    public long nCurExp;
    public long nAccrueExp;
    public long nCurMaxExp;
    public int[] skillLevelGroup;
    public int nEnchantLevel;
    public bool bIsEnchantMax;		// 돌파 맥스여부
    public int nEnchantPoint;
    public int nGrade;
    public int nHP;
    public int nMaxHP;
    public int nBattleHP;
    public int nBattlePower;
    public int nPhysicalAttack;
    public int nMagicAttack;
    public int nPhysicalDefence;
    public int nMagicDefence;
    public float fCritical;
    public float fAvoid;
    public string wszName;
    public string wszIconName;
    public CharacterType type;
    public int nPowerUp;
    public long nPowerUpExp;
    public int nPowerUpAddLevel;
    public int nMaxPowerUp;         // 각성 맥스
    public bool bIsMaxPowerUp;		// 각성 맥스여부

    /// <summary>
    /// Adds 0.25% of the base battle power for each skill level above 1. For example, base 1000
    /// with skills 1, 3, 3 and 1 gives (0+2+2+0) * 2.5 = 10, so 1010. Levels at or below 1 add
    /// nothing because of the clamp.
    /// </summary>
    public int GetBattlePower()
    {
      if (skillLevelGroup != null)
      {
        float fTotalIncrease = 0;
        for (int i = 0; i < skillLevelGroup.Length; i++)
        {
          fTotalIncrease += (nBattlePower * Mathf.Clamp(skillLevelGroup[i] - 1, 0, skillLevelGroup[i]) * 0.0025f);
        }

        return nBattlePower + Mathf.RoundToInt(fTotalIncrease);
      }

      return nBattlePower;
    }
  };

  public struct Stage_Clear_Info
  {
    public int nStageID;
    public int nGroup;
    public int nStageGroupID;
    public int nClearTime;
    public bool isGroupReward;
  };

  public struct Book_Info
  {
    public int nMonCode;
    public int nMaxLevelReward;
    public int nType;
    public bool bIsNew;
  };

  public struct First_Max_Level_Info
  {
    public int nMonCode;
  };

  public struct Server_ShutDown_Info
  {
    public bool isShutDown;
    public DateTime startTime;
    public DateTime endTime;
    /// <summary>
    /// Sets isShutDown to false and both times to now; the arguments are not read.
    /// </summary>
    public Server_ShutDown_Info(params object[] param)
    {
      isShutDown = false;
      startTime = DateTime.Now;
      endTime = DateTime.Now;
    }
  };

  /// <summary>
  /// Master list of owned monsters. Most lookups, team building and list getters work from it, and
  /// all player monsters are added through Add_Monster_Info.
  /// </summary>
  private List<Mon_Info> m_vAllMonList = new List<Mon_Info>();
  /// <summary>
  /// Scratch list refilled by the monster list getters and sorted by Set_MonsterList_Sort before
  /// being copied out.
  /// </summary>
  private List<Mon_Info> m_vMonList = new List<Mon_Info>();
  /// <summary>
  /// The team currently collected from teamSlot data. The play team list can hold this same list
  /// object.
  /// </summary>
  private List<Mon_Info> m_vMonList_Team = new List<Mon_Info>();
  /// <summary>
  /// Ids of monsters in the order they were first added. Set_All_Old_MonID_List snapshots it into
  /// the old list used for "new" markers.
  /// </summary>
  private List<int> m_vAllMonID_List = new List<int>();
  private List<int> m_vOld_AllMonID_List = new List<int>();
  private List<int> m_vCheckMonID_List = new List<int>();

  /// <summary>
  /// Owned gear objects, plus id lists that work like the monster id lists for new-gear marking.
  /// </summary>
  private List<Gear_Info> m_vGearList = new List<Gear_Info>();
  private List<int> m_vGearID_List = new List<int>();
  private List<int> m_vOld_GearID_List = new List<int>();
  private List<int> m_vCheckGearID_List = new List<int>();

  /// <summary>
  /// Enemy monsters and gear from match data. Add_Monster_Info and Add_Gear_Info append to these
  /// when team is not the player.
  /// </summary>
  private List<Mon_Info> m_vEnemyMonList = new List<Mon_Info>();
  private List<Gear_Info> m_vEnemyGearList = new List<Gear_Info>();
  private List<Mail_Info> m_vMailList = new List<Mail_Info>();
  private List<Game_Friend_Info> m_vGameFriendList = new List<Game_Friend_Info>();
  private List<Game_Friend_Info> oldGameFriendList = new List<Game_Friend_Info>();
  private List<Recommend_Friend_Info> m_vRecommend_Friend_Wait_List = new List<Recommend_Friend_Info>();
  private List<Recommend_Friend_Info> oldAcceptFriendList = new List<Recommend_Friend_Info>();
  private List<Recommend_Friend_Info> m_vRecommend_Friend_Rec_List = new List<Recommend_Friend_Info>();
  /// <summary>
  /// Battle teams: index 0 is the player team and index 1 the enemy team, as GetMyTeamList,
  /// GetEnemyTeamList and FindPlayTeam_Info_Level expect.
  /// </summary>
  private List<List<Mon_Info>> m_vPlayTeamList = new List<List<Mon_Info>>();
  private List<float> m_vPlayerTeamLifeDamage = new List<float>();

  private List<Stage_Clear_Info> m_vStageClearList = new List<Stage_Clear_Info>();
  private List<Book_Info> m_vBookList = new List<Book_Info>();
  private List<First_Max_Level_Info> m_vFirstMaxLevelList = new List<First_Max_Level_Info>();
  private Arene_Own_Info m_Arena_Own_Info = new Arene_Own_Info();
  private Match_Info m_Arena_Enemy_Info = new Match_Info();
  private Match_Info m_ExpeditionMatchInfo = new Match_Info();
  private List<Arena_Ranker_Info> m_vArenaRankerList = new List<Arena_Ranker_Info>();

  public List<Mon_Info> EnemyList
  {
    get { return m_vEnemyMonList; }
  }

  /// <summary>
  /// Panels closed earlier, pushed by ClosePrevPanel and SetPrevPanelPushStack and popped by
  /// OpenPrevPanel.
  /// </summary>
  private Stack<Panel_Type> panelStack = new Stack<Panel_Type>();

  public void Clear_All_Monster_List()
  {
    m_vAllMonList.Clear();
    m_vAllMonID_List.Clear();
  }
  /// <summary>
  /// Also sets the expedition info flag back to true so opponent data counts as not yet received.
  /// </summary>
  public void Clear_Enemy_Team_Info()
  {
    m_vEnemyMonList.Clear();
    m_vEnemyGearList.Clear();
    isGetExpeditionInfo = true;
  }
  public void Clear_Monster_List()
  {
    m_vMonList.Clear();
  }
  public void Clear_MonsterTeam_List()
  {
    m_vMonList_Team.Clear();
  }
  public void Clear_Gear_List()
  {
    m_vGearList.Clear();
    m_vGearID_List.Clear();
  }

  public void Clear_Mail_List()
  {
    m_vMailList.Clear();
  }
  public void Clear_PlayTeam_List()
  {
    m_vPlayTeamList.Clear();
  }
  public void Clear_PlayTeam_LifeDamage_List()
  {
    m_vPlayerTeamLifeDamage.Clear();
  }

  public void Clear_Game_Friend_List()
  {
    m_vGameFriendList.Clear();
  }
  public void Clear_Recommend_Friend_Rec_List()
  {
    m_vRecommend_Friend_Rec_List.Clear();
  }
  public void Clear_Recommend_Friend_Wait_List()
  {
    m_vRecommend_Friend_Wait_List.Clear();
  }

  public void Clear_Book_List()
  {
    m_vBookList.Clear();
  }
  public void Clear_First_MaxLevel_List()
  {
    m_vFirstMaxLevelList.Clear();
  }

  public void Clear_Arena_Ranker_List()
  {
    m_vArenaRankerList.Clear();
  }

  /// <summary>
  /// Orders by type ascending, then grade, level and enchant descending, then table id ascending.
  /// </summary>
  static private System.Comparison<Mon_Info> MonsterList_Type_Sort = delegate (Mon_Info a, Mon_Info b)
  {
    if (a.type > b.type) return 1;
    if (a.type < b.type) return -1;

    if (a.nGrade < b.nGrade) return 1;
    if (a.nGrade > b.nGrade) return -1;

    if (a.nLevel < b.nLevel) return 1;
    if (a.nLevel > b.nLevel) return -1;

    if (a.nEnchantLevel < b.nEnchantLevel) return 1;
    if (a.nEnchantLevel > b.nEnchantLevel) return -1;

    return a.nTableID.CompareTo(b.nTableID);
  };
  /// <summary>
  /// Orders by level, grade and enchant descending, then type ascending, then table id ascending.
  /// </summary>
  static private System.Comparison<Mon_Info> MonsterList_Level_Sort = delegate (Mon_Info a, Mon_Info b)
  {
    if (a.nLevel < b.nLevel) return 1;
    if (a.nLevel > b.nLevel) return -1;

    if (a.nGrade < b.nGrade) return 1;
    if (a.nGrade > b.nGrade) return -1;

    if (a.nEnchantLevel < b.nEnchantLevel) return 1;
    if (a.nEnchantLevel > b.nEnchantLevel) return -1;

    if (a.type > b.type) return 1;
    if (a.type < b.type) return -1;

    return a.nTableID.CompareTo(b.nTableID);

  };
  /// <summary>
  /// Monsters missing from the old id snapshot come first. Then level and grade descending, then
  /// table id ascending. Both Instance and instance_ refer to the same object while the instance is
  /// unchanged.
  /// </summary>
  static private System.Comparison<Mon_Info> MonsterList_New_Level_Sort = delegate (Mon_Info a, Mon_Info b)
  {
    if (ClientDataManager.Instance.Check_New_Monster(a.nMonID) && !instance_.Check_New_Monster(b.nMonID))
      return -1;
    if (!ClientDataManager.Instance.Check_New_Monster(a.nMonID) && instance_.Check_New_Monster(b.nMonID))
      return 1;
    if (a.nLevel < b.nLevel) return 1;
    if (a.nLevel > b.nLevel) return -1;
    if (a.nLevel == b.nLevel)
    {
      if (a.nGrade < b.nGrade) return 1;
      if (a.nGrade > b.nGrade) return -1;
      if (a.nGrade == b.nGrade)
      {
        if (a.nTableID < b.nTableID) return -1;
        if (a.nTableID > b.nTableID) return 1;
      }
      return 0;
    }
    return 0;
  };
  /// <summary>
  /// Orders by grade, level and enchant descending, then type ascending, then table id ascending.
  /// </summary>
  static private System.Comparison<Mon_Info> MonsterList_Grade_Sort = delegate (Mon_Info a, Mon_Info b)
  {
    if (a.nGrade < b.nGrade) return 1;
    if (a.nGrade > b.nGrade) return -1;

    if (a.nLevel < b.nLevel) return 1;
    if (a.nLevel > b.nLevel) return -1;

    if (a.nEnchantLevel < b.nEnchantLevel) return 1;
    if (a.nEnchantLevel > b.nEnchantLevel) return -1;

    if (a.type > b.type) return 1;
    if (a.type < b.type) return -1;

    return a.nTableID.CompareTo(b.nTableID);

  };
  static private System.Comparison<Mon_Info> MonsterList_Team_Sort = delegate (Mon_Info a, Mon_Info b)
  {
    // Orders by 1-based slot in the current team, so slot 0 (not in the team) sorts first. Every
    // compared monster needs a non-null teamSlot.
    int teamIndex = instance_.Cur_Select_Team;

    if (a.teamSlot[teamIndex] < b.teamSlot[teamIndex]) return -1;
    if (a.teamSlot[teamIndex] > b.teamSlot[teamIndex]) return 1;

    return 0;
  };
  static private System.Comparison<Mon_Info> MonsterList_Passive_Sort = delegate (Mon_Info a, Mon_Info b)
  {

    // Orders by passive slot ascending.
    if (a.nPassiveSlot < b.nPassiveSlot) return -1;
    if (a.nPassiveSlot > b.nPassiveSlot) return 1;
    return 0;
  };
  static private System.Comparison<Game_Friend_Info> GameFriendList_Name_Sort = delegate (Game_Friend_Info a, Game_Friend_Info b)
  {
    // Uses culture-sensitive string comparison, so the order follows the current culture's rules.
    if (string.Compare(a.wszName, b.wszName) > 0) return 1;
    if (string.Compare(a.wszName, b.wszName) < 0) return -1;
    return 0;
  };

  public void Set_MonsterList_Sort()
  {
    // Sorts m_vMonList only, using the stored sort type. List.Sort is not stable, so monsters that
    // compare equal can change relative order between calls.
    switch (m_CharacterSortType)
    {
      case SortType.Type_Type:

        m_vMonList.Sort(MonsterList_Type_Sort);
        break;
      case SortType.Type_Level:

        m_vMonList.Sort(MonsterList_Level_Sort);
        break;
      case SortType.Type_Grade:

        m_vMonList.Sort(MonsterList_Grade_Sort);
        break;

      case SortType.Type_New_Level:
        m_vMonList.Sort(MonsterList_New_Level_Sort);
        break;
    }
  }
  public void Set_MonsterList_Sort(SortType type)
  {
    // Same as the other overload, but with a caller-chosen sort type that does not replace the
    // stored one.
    switch (type)
    {
      case SortType.Type_Type:

        m_vMonList.Sort(MonsterList_Type_Sort);
        break;
      case SortType.Type_Level:

        m_vMonList.Sort(MonsterList_Level_Sort);
        break;
      case SortType.Type_Grade:

        m_vMonList.Sort(MonsterList_Grade_Sort);
        break;
      case SortType.Type_New_Level:
        m_vMonList.Sort(MonsterList_New_Level_Sort);
        break;
    }
  }
  public void Set_MonsterList_Team_Sort()
  {
    // Orders the current team list by each monster's slot in Cur_Select_Team.
    m_vMonList_Team.Sort(MonsterList_Team_Sort);
  }

  public void Set_GearList_Grade_Sort()
  {
  }

  public void Set_GameFriendList_Name_Sort()
  {
    // Sorts the stored friend list in place, which also changes the order later getters see.
    m_vGameFriendList.Sort(GameFriendList_Name_Sort);
  }

  #region Method of Monster
  /// <summary>
  /// Builds a monster record and stores it. The player team upserts into the owned list by nMonID;
  /// other teams append to the enemy list. A table code of 0 or less stores nothing. If the
  /// character table has no row, the record is still stored with zero stats and empty names.
  /// </summary>
  public void Add_Monster_Info(System.Guid MonGuID, int nMonID, int nMonCode, List<int> gearIDList, int nPassiveSlot, int nLevel, long nExp, int nEnchantLevel, int nEnchantPoint, int nPowerUp, long nPowerUpExp, int nBattleHP, int[] skillLevelGroup, CharacterTeam team)
  {
    if (nMonCode <= 0)
      return;

    Mon_Info monInfo = new Mon_Info();

    monInfo.nMonID = nMonID;
    monInfo.guid = MonGuID;

    monInfo.nTableID = nMonCode;
    monInfo.team = team;
    monInfo.equipGearList = new List<int>();
    monInfo.equipGearList.AddRange(gearIDList);
    monInfo.skillLevelGroup = skillLevelGroup;
    monInfo.nPassiveSlot = nPassiveSlot;
    monInfo.nLevel = 0;         // 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.nMaxLevel = 0;
    monInfo.bIsMaxLevel = false;
    monInfo.nCurExp = 0;				// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.nAccrueExp = nExp;      // 이걸로 넘어옵니다.
    monInfo.nCurMaxExp = 0;			// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.nEnchantLevel = nEnchantLevel;
    monInfo.bIsEnchantMax = false;
    monInfo.nEnchantPoint = nEnchantPoint;
    monInfo.nHP = 0;						// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.nMaxHP = 0;					// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.nBattleHP = nBattleHP;
    monInfo.nGrade = 0;					// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.wszName = string.Empty;		// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.wszIconName = string.Empty;	// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.type = CharacterType.NONE;	// 캐릭터 테이블에서 다시 배치됩니다.
    monInfo.nPowerUp = 0;
    monInfo.nPowerUpExp = 0;
    monInfo.nPowerUpAddLevel = 0;
    monInfo.nMaxPowerUp = 0;
    monInfo.bIsMaxPowerUp = false;

    int nAddHP, nAddPAck, nAddMAck, nAddPDef, nAddMDef;
    float fAddHpRto, fAddPAckRto, fAddMActRto, fAddPDefRto, fAddMDefRto, fAddCriticalRto, fAddAvoidRto;
    fAddHpRto = fAddPAckRto = fAddMActRto = fAddPDefRto = fAddMDefRto = fAddCriticalRto = fAddAvoidRto = 0.0f;

    // Gear bonuses are summed first because every stat below takes them as input. Player gear must
    // already be in m_vGearList, and enemy gear in m_vEnemyGearList.
    SetEquipGearAddValue(monInfo.equipGearList, out nAddHP, out nAddPAck, out nAddMAck, out nAddPDef, out nAddMDef, out fAddHpRto, out fAddPAckRto, out fAddMActRto, out fAddPDefRto, out fAddMDefRto, out fAddCriticalRto, out fAddAvoidRto, team);

    CharacterTableManager.CTable Character_Table_Info;
    if (CharacterTableManager.Instance.FindTable(nMonCode, out Character_Table_Info))
    {
      monInfo.wszName = MagiStringUtil.GetString(Character_Table_Info.destString);
      monInfo.wszIconName = Character_Table_Info.IconName;
      monInfo.nGroupID = Character_Table_Info.groupID;

      monInfo.nGrade = Character_Table_Info.grade;
      monInfo.type = Character_Table_Info.type;

      int nLevelValue;
      long nCurExpValue, nCurMaxExpValue;
      ServerValueTableManager.Instance.Get_Level_Exp(monInfo.nAccrueExp, out nLevelValue, out nCurExpValue, out nCurMaxExpValue);
      // With zero accrued experience the passed level is kept; otherwise the level derived from
      // experience wins. For example, nExp 0 with nLevel 20 stays at 20.
      monInfo.nLevel = nExp.Equals(0) ? nLevel : nLevelValue;
      monInfo.nCurExp = nCurExpValue;
      monInfo.nCurMaxExp = nCurMaxExpValue;
      monInfo.nPowerUp = nPowerUp;
      monInfo.nPowerUpExp = nPowerUpExp;
      monInfo.nPowerUpAddLevel = CharacterPowerUpTableManager.Instance.GetPowerUpAddLevelValue(nPowerUp);
      // Power-up cap is one below grade, so grade 5 allows 4.
      monInfo.nMaxPowerUp = monInfo.nGrade - 1;
      monInfo.nMaxLevel = ((monInfo.nGrade * m_nCharacterLevelFactor) + (monInfo.nEnchantLevel * m_nCharacterAddLevelFactor));
      // The level is clamped to the cap from grade and enchant and flagged as max when it reaches
      // it.
      if (monInfo.nLevel >= monInfo.nMaxLevel)
      {
        monInfo.nLevel = monInfo.nMaxLevel;
        monInfo.bIsMaxLevel = true;
      }
      if (monInfo.nPowerUp >= monInfo.nMaxPowerUp)
      {
        monInfo.bIsMaxPowerUp = true;
      }
      if (monInfo.nEnchantLevel >= m_nCharacterEnchantMax)
      {
        monInfo.nEnchantLevel = m_nCharacterEnchantMax;
        monInfo.bIsEnchantMax = true;
      }



      // Each stat uses level plus power-up bonus levels. The Content result is combined with
      // Encryption by XOR before being stored as int.
      monInfo.nHP = (int)(Content.GetMaxHP(monInfo.nLevel + monInfo.nPowerUpAddLevel, Character_Table_Info, fAddHpRto, nAddHP) ^ Encryption);

      monInfo.nMaxHP = monInfo.nHP;

      monInfo.nPhysicalAttack = (int)(Content.GetPhysicalAttack(monInfo.nLevel + monInfo.nPowerUpAddLevel, Character_Table_Info, fAddPAckRto, nAddPAck) ^ Encryption);

      monInfo.nMagicAttack = (int)(Content.GetMagicAttack(monInfo.nLevel + monInfo.nPowerUpAddLevel, Character_Table_Info, fAddMActRto, nAddMAck) ^ Encryption);

      monInfo.nPhysicalDefence = (int)(Content.GetPhysicalDefense(monInfo.nLevel + monInfo.nPowerUpAddLevel, Character_Table_Info, fAddPDefRto, nAddPDef) ^ Encryption);

      monInfo.nMagicDefence = (int)(Content.GetMagicDefense(monInfo.nLevel + monInfo.nPowerUpAddLevel, Character_Table_Info, fAddMDefRto, nAddMDef) ^ Encryption);

      monInfo.fCritical = Character_Table_Info.critical + (fAddCriticalRto);

      monInfo.fAvoid = Character_Table_Info.avoid + (fAddAvoidRto);

      // Battle power is computed from the stored stat values, the same XOR-combined values kept in
      // the fields above.
      monInfo.nBattlePower = Content.GetBattlePower(
        monInfo.nPhysicalAttack,
        monInfo.nMagicAttack,
        monInfo.nPhysicalDefence,
        monInfo.nMagicDefence,
        monInfo.nHP,
        monInfo.fCritical,
        monInfo.fAvoid);
    }

    switch (team)
    {
      case CharacterTeam.Type_Player:

        // 캐릭터 도감 확인, 신규획득 설정
        if (CollectionListTableManager.Instance.FindCollectionTable(nMonCode))
        {
          // A monster in the collection table that has no book entry yet gets one marked new.
          Book_Info nBookInfo;
          if (FindBook_Info(nMonCode, out nBookInfo) == false)
          {
            Add_Book_Info(nMonCode, 0, true);
          }
        }

        // 몬스터가 해당 팀에 있나 체크
        monInfo.teamSlot = SetTeamInfo(nMonID);

        // Index 1 is the expedition team. A monster placed there with zero battle HP is dropped
        // from it in this record.
        if (monInfo.teamSlot[1] > 0 && monInfo.nBattleHP.Equals(0))
          monInfo.teamSlot[1] = 0;

        // An existing monster with the same id is replaced in place, and its id is not added to
        // the id list again.
        if (Set_Monster_Info(nMonID, monInfo) == true)
          return;

        m_vAllMonList.Add(monInfo);
        m_vAllMonID_List.Add(nMonID);
        break;
      default:

        monInfo.teamSlot = new int[(int)ClientDataManager.Team.Type_End];    // 몬스터가 해당 팀에 있나 체크
        // Enemies take their 0-based position in the enemy list as their slot in the current team.
        monInfo.teamSlot[m_nCur_Select_Team] = m_vEnemyMonList.Count;
        m_vEnemyMonList.Add(monInfo);
        break;
    }
  }
  public bool Set_Monster_Info(int nMonID, Mon_Info mon_Info)
  {
    // Replaces the first record with the same id and returns true. It returns false when there is
    // none, so Add_Monster_Info appends instead.
    if (m_vAllMonList == null)
      return false;

    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      if (m_vAllMonList[i].nMonID == nMonID)
      {
        m_vAllMonList[i] = mon_Info;
        return true;
      }
    }
    return false;
  }

  public void Refresh_Monster_Info(int monID)
  {
    // A missing id gives a default record with table id 0, which Add_Monster_Info ignores. Present
    // ids are rebuilt from stored level, experience and gear, with stats recomputed.
    Mon_Info monInfo = FindMonsterInfo(monID);
    Add_Monster_Info(monInfo.guid, monInfo.nMonID, monInfo.nTableID, monInfo.equipGearList, monInfo.nPassiveSlot, monInfo.nLevel, monInfo.nAccrueExp, monInfo.nEnchantLevel, monInfo.nEnchantPoint, monInfo.nPowerUp, monInfo.nPowerUpExp, monInfo.nBattleHP, monInfo.skillLevelGroup, CharacterTeam.Type_Player);
  }

  public void SetEquipGearMonInfo(int monID, Gear_Info gearInfo, bool isEquip = true)
  {
    // Equips or unequips one gear item on a monster and keeps both sides in step: the monster's id
    // list and the gear's equipMonID.
    int _index = m_vAllMonList.FindIndex(a => a.nMonID.Equals(monID));
    if (_index > -1)
    {
      Mon_Info monInfo = m_vAllMonList[_index];
      if (isEquip)
      {
        Gear_Info deleteGear = null;
        // Equipping first removes any gear of the same item type the monster already wears and
        // marks it unequipped, so a monster holds one item per type.
        for (int i = 0; i < monInfo.equipGearList.Count; i++)
        {
          if (FindGearInfo(monInfo.equipGearList[i], out deleteGear, CharacterTeam.Type_Player))
          {
            if (deleteGear.itemType.Equals(gearInfo.itemType) && monInfo.equipGearList.Contains(deleteGear.itemID))
            {
              monInfo.equipGearList.Remove(deleteGear.itemID);
              deleteGear.equipMonID = 0;
              Set_Gear_Info(deleteGear.itemID, deleteGear);
            }
          }
        }

        if (!monInfo.equipGearList.Contains(gearInfo.itemID))
        {
          monInfo.equipGearList.Add(gearInfo.itemID);
          gearInfo.equipMonID = monInfo.nMonID;
          // The Gear_Info object is changed in place, and Set_Gear_Info stores it back under its
          // id.
          Set_Gear_Info(gearInfo.itemID, gearInfo);
        }
      }
      else
      {
        if (monInfo.equipGearList.Contains(gearInfo.itemID))
        {
          monInfo.equipGearList.Remove(gearInfo.itemID);
          gearInfo.equipMonID = 0;
          Set_Gear_Info(gearInfo.itemID, gearInfo);
        }
      }
      // The struct is written back before the refresh, which then rebuilds the record and its
      // stats from the updated gear list.
      m_vAllMonList[_index] = monInfo;
      Refresh_Monster_Info(m_vAllMonList[_index].nMonID);
    }
  }

  /// <summary>
  /// 장비 하나의 옵션 능력치 합산
  /// </summary>
  public void SetEquipGearAddValue(Gear_Info gearInfo, out int addHP, out int addPAck, out int addMAck, out int addPDef, out int addMDef, out float addHpRto, out float addPAckRto, out float addMActRto, out float addPDefRto, out float addMDefRto, out float addCriticalRto, out float addAvoidRto, CharacterTeam team)
  {
    // Sums one item's options. Item id 0 yields all zeros. Each option value is scaled by the
    // upgrade factor for the item's awake level, and set effects are not included.
    addHP = addPAck = addMAck = addPDef = addMDef = 0;
    addHpRto = addPAckRto = addMActRto = addPDefRto = addMDefRto = addCriticalRto = addAvoidRto = 0.0f;

    if (gearInfo.itemID.Equals(0))
      return;

    for (int i = 0; i < gearInfo.baseOptionList.Count; i++)
    {
      ItemTableManager.Option option = gearInfo.baseOptionList[i];
      float fValue = option.value * ItemUpgradeTableManager.Instance.GetAddValue(option.option, gearInfo.trans);
      AddGearOptionValue(option.option, fValue, ref addHP, ref addPAck, ref addMAck, ref addPDef, ref addMDef, ref addHpRto, ref addPAckRto, ref addMActRto, ref addPDefRto, ref addMDefRto, ref addCriticalRto, ref addAvoidRto);
    }
  }

  /// <summary>
  /// 장착한 장비 ID 목록으로 옵션과 세트 효과 능력치 합산
  /// </summary>
  public void SetEquipGearAddValue(List<int> gearIDList, out int addHP, out int addPAck, out int addMAck, out int addPDef, out int addMDef, out float addHpRto, out float addPAckRto, out float addMActRto, out float addPDefRto, out float addMDefRto, out float addCriticalRto, out float addAvoidRto, CharacterTeam team)
  {
    // Sums options for equipped gear ids and then adds set effects. Ids of 0 and ids not found in
    // the team's gear list are skipped. Player gear comes from m_vGearList and any other team from
    // m_vEnemyGearList.
    addHP = addPAck = addMAck = addPDef = addMDef = 0;
    addHpRto = addPAckRto = addMActRto = addPDefRto = addMDefRto = addCriticalRto = addAvoidRto = 0.0f;

    List<Gear_Info> equipGearList = new List<Gear_Info>();
    Gear_Info gearInfo = null;
    for (int i = 0; i < gearIDList.Count; i++)
    {
      int nGearID = gearIDList[i];
      if (nGearID.Equals(0))
        continue;

      if (team.Equals(CharacterTeam.Type_Player))
        gearInfo = m_vGearList.Find(a => a.itemID.Equals(nGearID));
      else
        gearInfo = m_vEnemyGearList.Find(a => a.itemID.Equals(nGearID));

      if (gearInfo == null)
        continue;

      equipGearList.Add(gearInfo);
      for (int j = 0; j < gearInfo.baseOptionList.Count; j++)
      {
        ItemTableManager.Option option = gearInfo.baseOptionList[j];
        float fValue = option.value * ItemUpgradeTableManager.Instance.GetAddValue(option.option, gearInfo.trans);
        AddGearOptionValue(option.option, fValue, ref addHP, ref addPAck, ref addMAck, ref addPDef, ref addMDef, ref addHpRto, ref addPAckRto, ref addMActRto, ref addPDefRto, ref addMDefRto, ref addCriticalRto, ref addAvoidRto);
      }
    }

    List<ItemSetEffectTableManager.STable> setEffectList = new List<ItemSetEffectTableManager.STable>();
    // Set effects are found from the matched gear objects only, and their values are added without
    // awake scaling.
    if (ItemSetEffectTableManager.Instance.GetSetEffect(equipGearList, out setEffectList))
    {
      for (int i = 0; i < setEffectList.Count; i++)
      {
        AddGearOptionValue(setEffectList[i].setOption.option, setEffectList[i].setOption.value, ref addHP, ref addPAck, ref addMAck, ref addPDef, ref addMDef, ref addHpRto, ref addPAckRto, ref addMActRto, ref addPDefRto, ref addMDefRto, ref addCriticalRto, ref addAvoidRto);
      }
    }
  }

  /// <summary>
  /// 장비 목록으로 옵션과 세트 효과 능력치 합산
  /// </summary>
  public void SetEquipGearAddValue(List<Gear_Info> gearList, out int addHP, out int addPAck, out int addMAck, out int addPDef, out int addMDef, out float addHpRto, out float addPAckRto, out float addMActRto, out float addPDefRto, out float addMDefRto, out float addCriticalRto, out float addAvoidRto, CharacterTeam team)
  {
    // Same sum as the id overload but for gear objects the caller already holds. Null entries are
    // skipped.
    addHP = addPAck = addMAck = addPDef = addMDef = 0;
    addHpRto = addPAckRto = addMActRto = addPDefRto = addMDefRto = addCriticalRto = addAvoidRto = 0.0f;

    Gear_Info gearInfo = null;
    for (int i = 0; i < gearList.Count; i++)
    {
      gearInfo = gearList[i];
      if (gearInfo == null)
        continue;

      for (int j = 0; j < gearInfo.baseOptionList.Count; j++)
      {
        ItemTableManager.Option option = gearInfo.baseOptionList[j];
        float fValue = option.value * ItemUpgradeTableManager.Instance.GetAddValue(option.option, gearInfo.trans);
        AddGearOptionValue(option.option, fValue, ref addHP, ref addPAck, ref addMAck, ref addPDef, ref addMDef, ref addHpRto, ref addPAckRto, ref addMActRto, ref addPDefRto, ref addMDefRto, ref addCriticalRto, ref addAvoidRto);
      }
    }

    List<ItemSetEffectTableManager.STable> setEffectList = new List<ItemSetEffectTableManager.STable>();
    if (ItemSetEffectTableManager.Instance.GetSetEffect(gearList, out setEffectList))
    {
      for (int i = 0; i < setEffectList.Count; i++)
      {
        AddGearOptionValue(setEffectList[i].setOption.option, setEffectList[i].setOption.value, ref addHP, ref addPAck, ref addMAck, ref addPDef, ref addMDef, ref addHpRto, ref addPAckRto, ref addMActRto, ref addPDefRto, ref addMDefRto, ref addCriticalRto, ref addAvoidRto);
      }
    }
  }

  private void AddGearOptionValue(ItemOptionType option, float fValue, ref int addHP, ref int addPAck, ref int addMAck, ref int addPDef, ref int addMDef, ref float addHpRto, ref float addPAckRto, ref float addMActRto, ref float addPDefRto, ref float addMDefRto, ref float addCriticalRto, ref float addAvoidRto)
  {
    // Flat values are truncated to int for each option before adding, so two options of 12.7 HP
    // add 24, not 25. Option types not listed here add nothing.
    switch (option)
    {
      case ItemOptionType.Type_Hp_Value:
        addHP += (int)fValue;
        break;
      case ItemOptionType.Type_Physical_Attack_Value:
        addPAck += (int)fValue;
        break;
      case ItemOptionType.Type_Magic_Attack_Value:
        addMAck += (int)fValue;
        break;
      case ItemOptionType.Type_Physical_Defence_Value:
        addPDef += (int)fValue;
        break;
      case ItemOptionType.Type_Magic_Defence_Value:
        addMDef += (int)fValue;
        break;
      case ItemOptionType.Type_Hp_Ratio:
        addHpRto += fValue;
        break;
      case ItemOptionType.Type_Physical_Attack_Ratio:
        addPAckRto += fValue;
        break;
      case ItemOptionType.Type_Magic_Attack_Ratio:
        addMActRto += fValue;
        break;
      case ItemOptionType.Type_Physical_Defence_Ratio:
        addPDefRto += fValue;
        break;
      case ItemOptionType.Type_Magic_Defence_Ratio:
        addMDefRto += fValue;
        break;
      case ItemOptionType.Type_Critical_Ratio:
        addCriticalRto += fValue;
        break;
      case ItemOptionType.Type_Avoid_Ratio:
        addAvoidRto += fValue;
        break;
    }
  }

  public int GetLastMonListMonID
  {
    // Highest nMonID among owned monsters, found by sorting a copy ascending and taking the last.
    // An empty list gives 1, not 0.
    get
    {
      List<Mon_Info> monList = new List<Mon_Info>();
      monList.AddRange(m_vAllMonList);
      if (monList.Count.Equals(0))
        return 1;

      monList.Sort((first, second) => first.nMonID.CompareTo(second.nMonID));
      return monList[monList.Count - 1].nMonID;
    }
  }

  #endregion


  #region Method of Gear
  public void Add_Gear_Info(int itemID, int itemCode, int itemLv, long itemExp, int equipMonID, CharacterTeam team = CharacterTeam.Type_Player)
  {
    // Builds a gear record from its id, code and awake experience. Table fields are filled only
    // when the item table has the code; otherwise the empty option list from the constructor
    // stays.
    Gear_Info gearInfo = new Gear_Info();

    // paramater값 집어넣기...
    gearInfo.itemID = itemID;
    gearInfo.itemCode = itemCode;

    ItemTableManager.STable tableData;
    // gearInfo의 값 채우기 - table값으로
    if (ItemTableManager.Instance.FindTable(itemCode, out tableData))
    {
      gearInfo.grade = tableData.grade;
      gearInfo.slotCount = ItemTableManager.Instance.GetSlotCount(tableData.grade);
      gearInfo.itemType = tableData.type;
      gearInfo.itemShape = tableData.shape;
      gearInfo.itemName = MagiStringUtil.GetString(tableData.descString);
      gearInfo.iconName = ItemTableManager.Instance.GetIconName(tableData.shape);
      gearInfo.iconBgName = ItemTableManager.Instance.GetIconBgName(tableData.type);
      gearInfo.baseOptionList = new List<ItemTableManager.Option>(); // 리스트 값을저장 받는 방식...그래서 리스트를 다시 만들어야 함.
      gearInfo.baseOptionList.AddRange(tableData.optionList);
    }
    // transExp must be set before GetAwakeExp, because that call derives the awake level from the
    // experience and writes it straight into gearInfo.trans.
    gearInfo.transExp = itemExp;
    ItemUpgradeTableManager.Instance.GetAwakeExp(gearInfo, out gearInfo.trans);
    // Negative equip ids become 0, the unequipped value.
    gearInfo.equipMonID = Mathf.Clamp(equipMonID, 0, int.MaxValue);

    switch (team)
    {
      case CharacterTeam.Type_Player:
        // Player gear replaces any entry with the same item id, and only new ids are appended to
        // both lists. Enemy gear is always appended.
        if (Set_Gear_Info(itemID, gearInfo) == true)
          return;

        m_vGearList.Add(gearInfo);
        m_vGearID_List.Add(itemID);
        break;
      default:
        m_vEnemyGearList.Add(gearInfo);
        break;
    }
  }

  public bool Set_Gear_Info(int nItemID, Gear_Info gear_Info)
  {
    // Replaces the first entry with the same item id and returns true, or returns false when there
    // is none.
    if (m_vGearList == null)
      return false;

    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].itemID == nItemID)
      {
        m_vGearList[i] = gear_Info;
        return true;
      }
    }
    return false;
  }

  public int GetLastGearListID
  {
    // Item id of the last gear in list order, which is not necessarily the largest id. An empty
    // list gives 0.
    get
    {
      int nGearID = 0;
      if (m_vGearList.Count.Equals(0))
        return nGearID;

      return m_vGearList[Mathf.Clamp(m_vGearList.Count - 1, 0, m_vGearList.Count)].itemID;
    }
  }
  #endregion

  #region method of User-Info
  public void Set_User_Info(int nAccID, int nProfileNum, int nCash, int nPoint, int nGold)
  {
    // Currencies are stored as given, with no clamping as in SetGoods.
    m_OwnAccID = nAccID;
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Jewel, nCash);
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Gold, nGold);
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Friend_Point, nPoint);

    // Unknown profile numbers fall back to the default icon id. The icon name changes only when
    // that id resolves in the character table.
    m_OwnIconNum = CharacterTableManager.Instance.CheckTableExist(nProfileNum) ? nProfileNum : DefaultIconTableManager.Instance.GetDefaultIconID;
    CharacterTableManager.CTable nProfileIconTable;
    if (CharacterTableManager.Instance.FindTable(m_OwnIconNum, out nProfileIconTable))
    {
      m_OwnIcon = nProfileIconTable.IconName;
    }
  }

  public void Set_User_Rank_Info(int nRank, int nRankExp)
  {
    // Derives level and within-level experience from the total through the rank table, stores all
    // five rank values, then re-runs the content table init after every rank update.
    int nRankLevel;
    long nRankCurExp, nRankMaxExp;
    bool isRankMax;

    RankTableManager.Instance.Get_Rank_Exp(nRankExp, out nRankLevel, out nRankCurExp, out nRankMaxExp, out isRankMax);
    m_OwnRankTotalExp = nRankExp;
    m_OwnRankExp = nRankCurExp;
    m_OwnRankMaxExp = nRankMaxExp;
    m_OwnRankLevel = nRankLevel;
    m_bIsOwnRankMax = isRankMax;
    ContentActiveTableManager.Instance.ContentsTableInit();
  }

  public void Set_Dungeon_Enter_SwordTicket(int nTicket, System.DateTime ticketTime)
  {
    // Removing before adding keeps exactly one subscription, because delegates for the same method
    // on the same instance compare equal.
    PatchManager.Instance.onTimer -= new PatchManager.OnTimer(DungeonTicketTimer);
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Sword, nTicket);
    // The cap grows with rank: base 4 plus rank level.
    m_nOwnSwordTicketMax = m_nOwnSwordTicketBaseMax + m_OwnRankLevel;
    m_OwnSwordTicketMaxTime = ticketTime;

    PatchManager.Instance.onTimer += new PatchManager.OnTimer(DungeonTicketTimer);
  }

  void DungeonTicketTimer()
  {
    // At most one ticket per tick, and only once the due time has passed and GoodsManager's check
    // against the cap returns false. The due time moves forward by one interval from its old
    // value, so a long gap is worked off one ticket per tick. For example, due at 10:00 becomes
    // 10:10.
    if (m_OwnSwordTicketMaxTime <= System.DateTime.Now && !GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Sword, m_nOwnSwordTicketMax))
    {
      GoodsManager.Instance.AddGoodsValue(ItemType.Type_Sword, 1);
      m_OwnSwordTicketMaxTime = m_OwnSwordTicketMaxTime.AddSeconds((double)m_nSwordTicketRefreshTime);
    }
  }

  public void Set_Sleep_Info(int nSleepEnter, System.DateTime sleepTime)
  {
    // Stores the server's sleep entry and end time as given.
    m_OwnSleepEnter = nSleepEnter;
    m_OwnSleepTime = sleepTime;
  }
  public void Set_Sleep_Info(SleepTableManager.STable table)
  {
    // Starting a sleep session spends nPlayCount sword tickets, then refreshes the main bar if the
    // lobby manager exists.
    GoodsManager.Instance.AddGoodsValue(ItemType.Type_Sword, -table.nPlayCount);
    if (LobbySceneScriptManager.Instance != null)
      LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

    m_OwnSleepEnter = table.nSleepID;
    // Lead time is in hours: nLeadTime 2 sets the end to now plus 7200 seconds.
    m_OwnSleepTime = System.DateTime.Now.AddSeconds((double)(table.nLeadTime * 60 * 60));
  }
  #endregion

  #region method of Expedition Info
  public void Set_Expedition_Info(Hashtable resultHash)
  {
    // Expedition level, count and max point start at 0, so missing keys reset them. The medal
    // count starts from the current value and keeps it when absent.
    int nExpedition = 0;
    int nRestCount = 0;
    int nMaxPoint = 0;
    int expedition_medal = GoodsManager.Instance.GetGoodsValue(ItemType.Type_Expedition_Medal);

    if (resultHash.Contains("expedition"))
      int.TryParse(resultHash["expedition"].ToString(), out nExpedition);

    if (resultHash.Contains("expedition_count"))
      int.TryParse(resultHash["expedition_count"].ToString(), out nRestCount);

    if (resultHash.Contains("point_max"))
      int.TryParse(resultHash["point_max"].ToString(), out nMaxPoint);

    if (resultHash.Contains("expedition_medal"))
      int.TryParse(resultHash["expedition_medal"].ToString(), out expedition_medal);


    m_nSelectExpedition_Lv = nExpedition;
    m_ExpeditionResetCount = nRestCount;
    // The expedition reply's point_max is stored in the arena own info.
    if (m_Arena_Own_Info != null)
      m_Arena_Own_Info.nMaxPoint = nMaxPoint;
    GoodsManager.Instance.SetGoodsInfo(ItemType.Type_Expedition_Medal, expedition_medal);

  }
  #endregion

  public void Reset_Expedition_Info()
  {
    // Removes every owned monster from the expedition team and sets its battle HP to 100. teamSlot
    // is changed in place, and the struct is written back for the HP change.
    Mon_Info monInfo;
    monInfo = new Mon_Info();

    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      monInfo = m_vAllMonList[i];
      monInfo.teamSlot[(int)ClientDataManager.Team.Type_Expedition] = 0;
      monInfo.nBattleHP = 100;
      m_vAllMonList[i] = monInfo;
    }
  }

  #region Method of Mail
  public void SetMailHash(Hashtable hashTable)
  {
    // The "message" entry is a JSON array string; each element becomes one mail.
    ArrayList jsonArry = MiniJsonExtensions.arrayListFromJson(hashTable["message"].ToString());

    // These values are declared outside the loop, so a mail missing a key reuses the previous
    // mail's value for it.
    long mailID = 0;
    long category = 0;
    long mailType = 0;
    string sendNickName = string.Empty;
    long profileNum = 0;
    long rewardType = 0;
    long rewardValue = 0;

    Hashtable arrMail;
    for (int i = 0; i < jsonArry.Count; i++)
    {
      arrMail = (Hashtable)jsonArry[i];
      if (arrMail.ContainsKey("mail_id"))
      {
        long.TryParse(arrMail["mail_id"].ToString(), out mailID);
      }
      if (arrMail.ContainsKey("mail_type"))
      {
        long.TryParse(arrMail["mail_type"].ToString(), out mailType);
      }
      if (arrMail.ContainsKey("category"))
      {
        long.TryParse(arrMail["category"].ToString(), out category);
      }
      if (arrMail.ContainsKey("send_nick"))
      {
        sendNickName = arrMail["send_nick"].ToString();
      }
      if (arrMail.ContainsKey("send_profile"))
      {
        long.TryParse(arrMail["send_profile"].ToString(), out profileNum);
      }
      if (arrMail.ContainsKey("reward_id"))
      {
        long.TryParse(arrMail["reward_id"].ToString(), out rewardType);
      }
      if (arrMail.ContainsKey("reward_count"))
      {
        long.TryParse(arrMail["reward_count"].ToString(), out rewardValue);
      }

      // Numbers read as long are cast to int for storage.
      Add_Mail_Info((int)mailID, (int)mailType, (int)category, sendNickName, (int)profileNum, (int)rewardType, (int)rewardValue);
    }
  }

  public void Add_Mail_Info(int mailID, int mailType, int category, string sendNickName, int profileNum, int rewardType, int rewardCount)
  {
    // Builds a mail record with its sender icon resolved, falling back to the default icon id, and
    // upserts it by mail id.
    Mail_Info mailInfo = new Mail_Info();

    mailInfo.mailID = mailID;
    mailInfo.mailType = mailType;
    mailInfo.category = category;
    mailInfo.sendNickName = sendNickName;
    int iconNumber = CharacterTableManager.Instance.CheckTableExist(profileNum) ? profileNum : DefaultIconTableManager.Instance.GetDefaultIconID;
    CharacterTableManager.CTable iconTable;
    if (CharacterTableManager.Instance.FindTable(iconNumber, out iconTable))
    {
      mailInfo.iconName = iconTable.IconName;
    }
    mailInfo.rewardType = rewardType;
    mailInfo.rewardValue = rewardCount;

    if (Set_Mail_Info(mailID, mailInfo) == true)
      return;

    m_vMailList.Add(mailInfo);
  }

  public bool Set_Mail_Info(int nMailID, Mail_Info mail_Info)
  {
    if (m_vMailList == null)
      return false;

    for (int i = 0; i < m_vMailList.Count; i++)
    {
      if (m_vMailList[i].mailID == nMailID)
      {
        m_vMailList[i] = mail_Info;
        return true;
      }
    }
    return false;
  }

  public int GetLastMailID
  {
    // Mail id of the last mail in list order, or 0 when there is none.
    get
    {
      int nMailID = 0;
      if (m_vMailList.Count.Equals(0))
        return nMailID;

      return m_vMailList[Mathf.Clamp(m_vMailList.Count - 1, 0, m_vMailList.Count)].mailID;
    }
  }

  public bool FindMailInfo(int mailID, out Mail_Info mailInfo)
  {
    // Linear search by mail id. On a miss the out value is a default Mail_Info.
    mailInfo = new Mail_Info();
    if (m_vMailList == null)
      return false;

    for (int i = 0; i < m_vMailList.Count; i++)
    {
      if (m_vMailList[i].mailID.Equals(mailID))
      {
        mailInfo = m_vMailList[i];
        return true;
      }
    }
    return false;
  }
  #endregion

  #region Method of GameFriend
  public void SetFriendHash(Hashtable hashTable)
  {
    // Parses the friend array from the "message" JSON. As with mail, values carry over to the next
    // entry when a key is missing.
    ArrayList jsonArry = MiniJsonExtensions.arrayListFromJson(hashTable["message"].ToString());

    long friendID = 0;
    string nickName = string.Empty;
    long profileNum = 0;
    long rank = 0;
    long infinite = 0;
    DateTime pointTime = DateTime.Now;
    DateTime loginTime = DateTime.Now;

    Hashtable arrFriend;
    for (int i = 0; i < jsonArry.Count; i++)
    {
      arrFriend = (Hashtable)jsonArry[i];
      if (arrFriend.ContainsKey("friend_id"))
      {
        long.TryParse(arrFriend["friend_id"].ToString(), out friendID);
      }
      if (arrFriend.ContainsKey("friend_name"))
      {
        nickName = arrFriend["friend_name"].ToString();
      }
      if (arrFriend.ContainsKey("profile_number"))
      {
        long.TryParse(arrFriend["profile_number"].ToString(), out profileNum);
      }
      if (arrFriend.ContainsKey("friend_rank"))
      {
        long.TryParse(arrFriend["friend_rank"].ToString(), out rank);
      }
      if (arrFriend.ContainsKey("infinite"))
      {
        long.TryParse(arrFriend["infinite"].ToString(), out infinite);
      }
      if (arrFriend.ContainsKey("send_point_time"))
      {
        if (arrFriend["send_point_time"] != null)
        {
          // A parsed send time is moved forward by one day, so 09:00 becomes 09:00 the next day.
          // An unparseable value leaves DateTime.MinValue and adds no day.
          if (DateTime.TryParse(arrFriend["send_point_time"].ToString(), out pointTime))
          {
            pointTime = pointTime.AddSeconds(AddSendFriendPointTime);
          }
        }
        else
        {
          // A null send time becomes now minus one day.
          pointTime = DateTime.Now.AddSeconds(-AddSendFriendPointTime);
        }
      }
      if (arrFriend.ContainsKey("last_login_time"))
      {
        if (arrFriend["last_login_time"] != null)
        {
          DateTime.TryParse(arrFriend["last_login_time"].ToString(), out loginTime);
        }
      }

      Add_Game_Friend_Info((int)friendID, nickName, (int)profileNum, (int)rank, (int)infinite, pointTime, loginTime);
    }
  }

  public void Add_Game_Friend_Info(int friendID, string nickName, int profileNumber, int rank, int infinite, System.DateTime sendPointTime, System.DateTime lastLoginTime)
  {
    // Builds a friend record with its icon resolved and upserts it by friend id.
    Game_Friend_Info friendInfo = new Game_Friend_Info();

    friendInfo.nFriendID = friendID;
    friendInfo.wszName = nickName;
    int iconNumber = CharacterTableManager.Instance.CheckTableExist(profileNumber) ? profileNumber : DefaultIconTableManager.Instance.GetDefaultIconID;
    CharacterTableManager.CTable iconTable;
    if (CharacterTableManager.Instance.FindTable(iconNumber, out iconTable))
    {
      friendInfo.wszIconName = iconTable.IconName;
    }
    friendInfo.nInfinite = infinite;
    friendInfo.nAccountRank = rank;
    friendInfo.sendPointTime = sendPointTime;
    friendInfo.lastLoginTime = lastLoginTime;

    if (Set_Game_Friend_Info(friendID, friendInfo) == true)
      return;

    m_vGameFriendList.Add(friendInfo);
  }

  public bool Set_Game_Friend_Info(int nFriendID, Game_Friend_Info friend_Info)
  {
    if (m_vGameFriendList == null)
      return false;

    for (int i = 0; i < m_vGameFriendList.Count; i++)
    {
      if (m_vGameFriendList[i].nFriendID == nFriendID)
      {
        m_vGameFriendList[i] = friend_Info;
        return true;
      }
    }
    return false;
  }

  public void SetGameFriendSort()
  {
    if (m_vGameFriendList == null) return;
    // Orders by last login ascending, so the oldest login comes first.
    m_vGameFriendList.Sort((a, b) => a.lastLoginTime.CompareTo(b.lastLoginTime));
  }

  public void SetOldGameFriendList()
  {
    // Snapshot used by both CheckGameFriendListNew overloads.
    oldGameFriendList.Clear();
    oldGameFriendList.AddRange(m_vGameFriendList);
  }

  public bool CheckGameFriendListNew(Game_Friend_Info friendInfo)
  {
    // A friend counts as new when no one in the snapshot has the same name; ids are not compared.
    bool isCheck = oldGameFriendList.Exists((a) =>
    {
      return a.wszName.Equals(friendInfo.wszName);
    });
    return !isCheck;
  }

  public bool CheckGameFriendListNew()
  {
    // True only when the list has grown since the snapshot, regardless of who was added or
    // removed.
    return m_vGameFriendList.Count > oldGameFriendList.Count;
  }
  #endregion

  #region Method of Recommend Friend
  public bool Check_Game_Friend_Recommend_Friend_Same(Recommend_Friend_Info friend_Info)
  {
    if (m_vGameFriendList == null)
      return false;
    // Matches by name against current game friends. Add_Recommend_Friend uses this to drop people
    // already befriended.
    bool isCheck = m_vGameFriendList.Exists((a) =>
    {
      return a.wszName.Equals(friend_Info.wszName);
    });
    return isCheck;
  }
  public bool Check_Game_Friend_Recommend_Friend_Same(string name)
  {
    if (m_vGameFriendList == null)
      return false;
    bool isCheck = m_vGameFriendList.Exists((a) =>
    {
      return a.wszName.Equals(name);
    });
    return isCheck;
  }


  public void SetRecommendFriendHash(Hashtable hashTable)
  {
    // Each entry goes to the received list or the waiting list according to its state. Values
    // carry over between entries when keys are missing.
    ArrayList jsonArry = MiniJsonExtensions.arrayListFromJson(hashTable["message"].ToString());

    long userID = 0;
    string nickName = string.Empty;
    long profileNum = 0;
    long rank = 0;
    long state = 0;
    DateTime loginTime = DateTime.Now;

    Hashtable arrFriend;
    for (int i = 0; i < jsonArry.Count; i++)
    {
      arrFriend = (Hashtable)jsonArry[i];
      if (arrFriend.ContainsKey("user_id"))
      {
        long.TryParse(arrFriend["user_id"].ToString(), out userID);
      }
      if (arrFriend.ContainsKey("user_nickname"))
      {
        nickName = arrFriend["user_nickname"].ToString();
      }
      if (arrFriend.ContainsKey("profile_number"))
      {
        long.TryParse(arrFriend["profile_number"].ToString(), out profileNum);
      }
      if (arrFriend.ContainsKey("rank"))
      {
        long.TryParse(arrFriend["rank"].ToString(), out rank);
      }
      if (arrFriend.ContainsKey("state"))
      {
        long.TryParse(arrFriend["state"].ToString(), out state);
      }
      if (arrFriend.ContainsKey("last_login_time"))
      {
        if (arrFriend["last_login_time"] != null)
        {
          DateTime.TryParse(arrFriend["last_login_time"].ToString(), out loginTime);
        }
      }

      Add_Recommend_Friend((int)userID, nickName, (int)profileNum, (int)rank, (int)state);
    }
  }

  public void Add_Recommend_Friend(int accID, string nickName, int profileNum, int rank, int state)
  {
    Recommend_Friend_Info friendInfo = new Recommend_Friend_Info();

    friendInfo.nFriendID = accID;
    friendInfo.wszName = nickName;
    int iconNumber = CharacterTableManager.Instance.CheckTableExist(profileNum) ? profileNum : DefaultIconTableManager.Instance.GetDefaultIconID;
    CharacterTableManager.CTable iconTable;
    if (CharacterTableManager.Instance.FindTable(iconNumber, out iconTable))
    {
      friendInfo.wszIconName = iconTable.IconName;
    }
    friendInfo.nAccountRank = rank;

    // People already in the game friend list by name are not added.
    if (Check_Game_Friend_Recommend_Friend_Same(friendInfo))
      return;

    // State 0 goes to the received list; any other value goes to the waiting list. Entries are
    // appended without checking for an earlier one with the same id.
    if (state.Equals(0))
      m_vRecommend_Friend_Rec_List.Add(friendInfo);
    else
      m_vRecommend_Friend_Wait_List.Add(friendInfo);
  }

  public bool Set_Recommend_Friend_Info(int accID, Recommend_Friend_Info friend_Info, bool isDelete = false)
  {
    if (m_vRecommend_Friend_Rec_List == null)
      return false;

    // Deletion matches the whole struct by value, so every field must equal the stored entry.
    if (isDelete == true)
    {
      if (m_vRecommend_Friend_Rec_List.Contains(friend_Info) == false)
        return false;

      m_vRecommend_Friend_Rec_List.Remove(friend_Info);
      return true;
    }

    // Without deletion, the entry with the same id is replaced. The method returns false when no
    // id matches, and in that case nothing is added.
    for (int i = 0; i < m_vRecommend_Friend_Rec_List.Count; i++)
    {
      if (m_vRecommend_Friend_Rec_List[i].nFriendID == accID)
      {
        m_vRecommend_Friend_Rec_List[i] = friend_Info;
        return true;
      }
    }
    return false;
  }
  public bool Set_AcceptWait_Friend_Info(int accID, Recommend_Friend_Info friend_Info, bool isDelete = false)
  {
    if (m_vRecommend_Friend_Wait_List == null)
      return false;

    // Same delete-or-replace rules as the received list, applied to the waiting list.
    if (isDelete == true)
    {
      if (m_vRecommend_Friend_Wait_List.Contains(friend_Info) == false)
        return false;

      m_vRecommend_Friend_Wait_List.Remove(friend_Info);
      return true;
    }

    for (int i = 0; i < m_vRecommend_Friend_Wait_List.Count; i++)
    {
      if (m_vRecommend_Friend_Wait_List[i].nFriendID == accID)
      {
        m_vRecommend_Friend_Wait_List[i] = friend_Info;
        return true;
      }
    }
    return false;
  }

  public void SetOldAcceptWaitFriendList()
  {
    // Snapshot for the two CheckAcceptWaitListNew overloads, which work like the game friend ones.
    oldAcceptFriendList.Clear();
    oldAcceptFriendList.AddRange(m_vRecommend_Friend_Wait_List);
  }

  public bool CheckAcceptWaitListNew(Recommend_Friend_Info recommendInfo)
  {
    bool isCheck = oldAcceptFriendList.Exists((a) =>
    {
      return a.wszName.Equals(recommendInfo.wszName);
    });
    return !isCheck;

  }

  public bool CheckAcceptWaitListNew()
  {
    return m_vRecommend_Friend_Wait_List.Count > oldAcceptFriendList.Count;
  }
  #endregion

  #region Method of StageClear
  public void SetStageClearHash(Hashtable hashTable)
  {
    // A null parse result adds nothing. Otherwise each entry is stored, with reward_flag 1 meaning
    // the group reward flag is set.
    ArrayList jsonArry = MiniJsonExtensions.arrayListFromJson(hashTable["message"].ToString());

    long stageID = 0;
    long clearTime = 0;
    long rewardCheck = 0;

    Hashtable arrFriend;

    if (jsonArry != null)
    {
      for (int i = 0; i < jsonArry.Count; i++)
      {
        arrFriend = (Hashtable)jsonArry[i];
        if (arrFriend.ContainsKey("stage_id"))
        {
          long.TryParse(arrFriend["stage_id"].ToString(), out stageID);
        }
        if (arrFriend.ContainsKey("clear_time"))
        {
          long.TryParse(arrFriend["clear_time"].ToString(), out clearTime);
        }
        if (arrFriend.ContainsKey("reward_flag"))
        {
          long.TryParse(arrFriend["reward_flag"].ToString(), out rewardCheck);
        }

        Add_Stage_Clear_Info((int)stageID, (int)clearTime, ((int)rewardCheck).Equals(1));
      }
    }
  }

  public void Add_Stage_Clear_Info(int nStageID, int nClearTime, bool isRewardCheck)
  {
    StageSelectTableManager.STable ssT;
    // Only stages found in the stage select table are stored, with their group and stage group ids
    // taken from that table. They upsert by stage id.
    if (StageSelectTableManager.Instance.FindStageTable(nStageID, out ssT))
    {
      Stage_Clear_Info stageInfo = new Stage_Clear_Info();

      stageInfo.nStageID = nStageID;
      stageInfo.nClearTime = nClearTime;
      stageInfo.nGroup = ssT.nGroup;
      stageInfo.nStageGroupID = ssT.nStageGroupID;
      stageInfo.isGroupReward = isRewardCheck;

      if (Set_Stage_Clear_Info(nStageID, stageInfo) == true)
        return;

      m_vStageClearList.Add(stageInfo);
    }
  }

  public void Sort_Stage_Clear_Info()
  {
    if (m_vStageClearList == null)
      return;

    // Orders clear records by stage id ascending.
    m_vStageClearList.Sort((a, b) => a.nStageID.CompareTo(b.nStageID));
  }

  public bool Set_Stage_Clear_Info(int nStageID, Stage_Clear_Info stage_Info)
  {
    if (m_vStageClearList == null)
      return false;

    for (int i = 0; i < m_vStageClearList.Count; i++)
    {
      if (m_vStageClearList[i].nStageID == nStageID)
      {
        m_vStageClearList[i] = stage_Info;
        return true;
      }
    }
    return false;
  }

  public void Set_Find_DungeonGroup_Next_Stage()
  {
    // With no clears, selection starts at the normal group: group id 1 plus that group's start id,
    // and the stage the table returns for the group.
    if (m_vStageClearList.Count.Equals(0))
    {
      stageGroup_Type = StageSelectTableManager.Instance.NormalGroup;
      stageGroup_ID = 1 + StageSelectTableManager.Instance.NormalGroup_Start_ID;
      stageID_ = StageSelectTableManager.Instance.FindLastStageID(stageGroup_Type);
      return;
    }
    // 스테이지 클리어 하고 들어온 경우 다음 스테이지 찾기
    Stage_Clear_Info lastClearStgInfo = m_vStageClearList[m_vStageClearList.Count - 1];
    StageManager.Instance.ClearStage();

    if (StageSelectTableManager.Instance.FindNextStageTable(lastClearStgInfo.nGroup, lastClearStgInfo.nStageGroupID, lastClearStgInfo.nStageID, out stageGroup_ID, out stageID_, out stageGroup_Type) == false)
    {
      stageGroup_ID = lastClearStgInfo.nStageGroupID;
      stageID_ = lastClearStgInfo.nStageID;
    }
  }

  public bool CheckAreaReward(int stageGroupID)
  {
    Stage_Clear_Info clearInfo;
    // Returns false if any clear in the group already has its reward flag set. It returns true
    // otherwise, including when the group has no clears at all.
    for (int i = 0; i < m_vStageClearList.Count; i++)
    {
      clearInfo = m_vStageClearList[i];
      if (clearInfo.nStageGroupID.Equals(stageGroupID))
      {
        if (m_vStageClearList[i].isGroupReward)
        {
          return false;
        }
      }
    }
    return true;
  }

  public void SetAreaRewardFlag(int stageGroupID, bool isSwitch = true)
  {
    Stage_Clear_Info clearInfo;
    // Sets the flag on every clear record in the group, writing each struct back.
    for (int i = 0; i < m_vStageClearList.Count; i++)
    {
      clearInfo = m_vStageClearList[i];
      if (clearInfo.nStageGroupID.Equals(stageGroupID))
      {
        clearInfo = m_vStageClearList[i];
        clearInfo.isGroupReward = isSwitch;
        m_vStageClearList[i] = clearInfo;
      }
    }
  }

  #endregion
  public void Add_Book_Info(int nMonCode, int nMaxLevelReward, bool bIsNew)
  {
    // Upserts by monster code. nType stays 0 when the character table has no row.
    Book_Info bookInfo = new Book_Info();
    bookInfo.nMonCode = nMonCode;
    bookInfo.nMaxLevelReward = nMaxLevelReward;
    bookInfo.bIsNew = bIsNew;
    CharacterTableManager.CTable table;
    if (CharacterTableManager.Instance.FindTable(nMonCode, out table))
      bookInfo.nType = (int)table.type;

    if (Set_Book_Info(nMonCode, bookInfo) == true)
      return;

    m_vBookList.Add(bookInfo);
  }
  public bool Set_Book_Info(int nMonCode, Book_Info book_Info)
  {
    if (m_vBookList == null)
      return false;

    for (int i = 0; i < m_vBookList.Count; i++)
    {
      if (m_vBookList[i].nMonCode == nMonCode)
      {
        m_vBookList[i] = book_Info;
        return true;
      }
    }
    return false;
  }

  public void Add_First_MaxLevel_Info(int nMonCode)
  {
    // Appended without checking for an existing entry with the same code.
    First_Max_Level_Info nCodeInfo = new First_Max_Level_Info();
    nCodeInfo.nMonCode = nMonCode;
    m_vFirstMaxLevelList.Add(nCodeInfo);
  }

  public void Add_Arena_Ranker_Info(int userID, string nickName, int point, int level)
  {
    Arena_Ranker_Info arenaRankInfo = new Arena_Ranker_Info();
    arenaRankInfo.accID = userID;
    arenaRankInfo.wszNickName = nickName;
    arenaRankInfo.nArenaPoint = point;
    arenaRankInfo.nAccountLevel = level;

    // Upserts by account id so repeated ranking replies do not duplicate players.
    int _index = m_vArenaRankerList.FindIndex(rankerInfo => rankerInfo.accID.Equals(userID));
    if (_index > -1)
    {
      m_vArenaRankerList[_index] = arenaRankInfo;
    }
    else
    {
      m_vArenaRankerList.Add(arenaRankInfo);
    }
  }
  public void ArenaRankerListSort()
  {
    // Orders by arena point descending.
    m_vArenaRankerList.Sort((a, b) => b.nArenaPoint.CompareTo(a.nArenaPoint));
  }
  #region Method of Find Info
  public bool FindMonsterInfo(int monID, out Mon_Info mon_Info)
  {
    // Linear search by monster id. On a miss the out value is a default Mon_Info with null lists.
    mon_Info = new Mon_Info();
    if (m_vAllMonList == null)
      return false;

    Mon_Info monInfo;
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      monInfo = m_vAllMonList[i];
      if (monInfo.nMonID.Equals(monID))
      {
        mon_Info = monInfo;
        return true;
      }
    }
    return false;
  }
  public bool FindMonsterInfoForTableID(GameMode mode, int tableID)
  {
    if (m_vAllMonList == null)
      return false;

    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      if (monInfo.nTableID.Equals(tableID))
      {
        // For expedition only a copy at level 10 or higher with battle HP left counts, and the
        // scan goes on through other copies of the same table id.
        if (mode.Equals(GameMode.ExpeditionMode))
        {
          if (m_vAllMonList[i].nLevel >= 10)
          {
            if (m_vAllMonList[i].nBattleHP > 0)
              return true;
          }
        }
        else
          return true;
      }
    }
    return false;
  }
  public bool FindMonsterInfoForGroupID(GameMode mode, int groupID)
  {
    if (m_vAllMonList == null)
      return false;

    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      if (monInfo.nGroupID.Equals(groupID))
      {
        // Same rules as the table-id check, but matching the character group id.
        if (mode.Equals(GameMode.ExpeditionMode))
        {
          if (m_vAllMonList[i].nLevel >= 10)
          {
            if (m_vAllMonList[i].nBattleHP > 0)
              return true;
          }
        }
        else
          return true;
      }
    }
    return false;

  }
  public bool FindMonsterInfoForTableID(int tableID, out Mon_Info mon_Info)
  {
    // First owned monster with the table id.
    mon_Info = new Mon_Info();
    if (m_vAllMonList == null)
      return false;

    Mon_Info monInfo;
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      monInfo = m_vAllMonList[i];
      if (monInfo.nTableID.Equals(tableID))
      {
        mon_Info = monInfo;
        return true;
      }
    }
    return false;
  }
  public bool FindMonsterInfoForGroupID(int groupID, out Mon_Info mon_Info)
  {
    mon_Info = new Mon_Info();
    if (m_vAllMonList == null)
      return false;

    List<Mon_Info> monList = new List<Mon_Info>();
    Mon_Info monInfo;
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      monInfo = m_vAllMonList[i];
      if (monInfo.nGroupID.Equals(groupID))
      {
        monList.Add(m_vAllMonList[i]);
      }
    }

    if (monList.Count.Equals(0))
      return false;

    // Of all owned monsters in the group, returns the one with the highest battle power.
    monList.Sort((a, b) => b.nBattlePower.CompareTo(a.nBattlePower));
    mon_Info = monList[0];
    return true;

  }


  public Mon_Info FindMonsterInfo(int monID)
  {
    // A miss returns a default Mon_Info with id 0 and null lists.
    return m_vAllMonList.Find(a => a.nMonID.Equals(monID));
  }
  public bool FindResultAfterMonInfo(out Mon_Info monInfo)
  {
    monInfo = new Mon_Info();
    if (m_vAllMonList == null)
      return false;
    List<Mon_Info> monInfo_SortByList = new List<Mon_Info>();
    monInfo_SortByList.AddRange(m_vAllMonList);
    if (monInfo_SortByList.Count.Equals(0))
      return false;
    // The monster with the highest nMonID, taken from a sorted copy.
    monInfo_SortByList.Sort(delegate (Mon_Info first, Mon_Info second)
    {
      return first.nMonID.CompareTo(second.nMonID);
    });
    monInfo = monInfo_SortByList[monInfo_SortByList.Count - 1];
    return true;
  }
  public bool Find_All_Monster_EmptyTeam(int nTeam, int nTeamNum)
  {
    if (m_vAllMonList == null)
      return false;

    // True when some monster holds slot nTeamNum in team nTeam.
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      if (m_vAllMonList[i].teamSlot[nTeam] == nTeamNum)
      {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// 몬스터 팀이 포지션이 있나 
  /// </summary>
  /// <param name="nTeam">팀</param>
  /// <param name="nIndex">팀의 슬롯 번호</param>
  /// <param name="mon_Info"></param>
  /// <returns></returns>
  public bool Find_All_Monster_TeamInfo(int nTeam, int nIndex, out Mon_Info mon_Info)
  {
    // First monster whose slot in team nTeam equals nIndex. An nIndex of 0 matches monsters not in
    // that team.
    mon_Info = new Mon_Info();
    if (m_vAllMonList == null)
      return false;

    Mon_Info monInfo;
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      monInfo = m_vAllMonList[i];
      if (monInfo.teamSlot[nTeam] == nIndex)
      {
        mon_Info = monInfo;
        return true;
      }
    }
    return false;
  }

  public bool FindGearInfo(int itemID, out Gear_Info gearInfo, CharacterTeam teamType = CharacterTeam.Type_Player)
  {
    // The found object is the stored reference, so changes to it affect the list. The default case
    // covers every non-player team and searches enemy gear.
    gearInfo = null;
    switch (teamType)
    {
      case CharacterTeam.Type_Player:
        if (m_vGearList == null)
          return false;

        for (int i = 0; i < m_vGearList.Count; i++)
        {
          if (m_vGearList[i].itemID.Equals(itemID))
          {
            gearInfo = m_vGearList[i];
            return true;
          }
        }
        break;
      default:
        if (m_vEnemyGearList == null)
          return false;

        for (int i = 0; i < m_vEnemyGearList.Count; i++)
        {
          if (m_vEnemyGearList[i].itemID.Equals(itemID))
          {
            gearInfo = m_vEnemyGearList[i];
            return true;
          }
        }
        break;
    }

    return false;
  }
  public bool FindEnemyGearInfo(int itemID, out Gear_Info gearInfo)
  {
    gearInfo = null;
    if (m_vEnemyGearList == null)
      return false;

    for (int i = 0; i < m_vEnemyGearList.Count; i++)
    {
      if (m_vEnemyGearList[i].itemID.Equals(itemID))
      {
        gearInfo = m_vEnemyGearList[i];
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Null when no owned gear has the id.
  /// </summary>
  public Gear_Info FindGearInfo(int itemID)
  {
    return m_vGearList.Find(a => a.itemID.Equals(itemID));
  }
  public Gear_Info FindEnemyGearInfo(int itemID)
  {
    return m_vEnemyGearList.Find(a => a.itemID.Equals(itemID));
  }

  /// <summary>
  /// 해당 Player - 몬스터 uid로 레벨을 얻는 코드
  /// </summary>
  /// <param name="guid"></param>
  /// <param name="team"></param>
  /// <param name="nPlayerLevel"></param>
  /// <returns></returns>
  public bool FindPlayTeam_Info_Level(System.Guid guid, CharacterTeam team, out int nPlayerLevel)
  {
    // Player guids are searched in m_vPlayTeamList[0] and every other team in [1]. The list must
    // hold that index, which SetBattlePlayer_Team_List provides.
    nPlayerLevel = 0;
    if (m_vPlayTeamList == null)
      return false;

    int nCount = (team == CharacterTeam.Type_Player) ? 0 : 1;

    for (int j = 0; j < m_vPlayTeamList[nCount].Count; j++)
    {
      Mon_Info monInfo = m_vPlayTeamList[nCount][j];
      if (monInfo.guid == guid)
      {
        nPlayerLevel = monInfo.nLevel;
        return true;
      }
    }
    return false;
  }
  public bool FindGameFriend_Info(int nFriendID, out Game_Friend_Info friend_Info)
  {
    friend_Info = new Game_Friend_Info();
    if (m_vGameFriendList == null)
      return false;

    Game_Friend_Info friendInfo;
    for (int i = 0; i < m_vGameFriendList.Count; i++)
    {
      friendInfo = m_vGameFriendList[i];
      if (friendInfo.nFriendID == nFriendID)
      {
        friend_Info = friendInfo;
        return true;
      }
    }
    return false;
  }
  public bool FindGameFriend_Info(string szFriendName, out Game_Friend_Info friend_Info)
  {
    friend_Info = new Game_Friend_Info();
    if (m_vGameFriendList == null)
      return false;
    // Find returns a default struct on a miss, which is detected by friend id 0. A real friend
    // with id 0 would therefore also read as not found.
    friend_Info = m_vGameFriendList.Find(a => a.wszName.Equals(szFriendName));
    if (friend_Info.nFriendID.Equals(0))
      return false;
    return true;
  }

  public bool FIndGameFriend_InfinityFloor(int infinityFoor, out List<Game_Friend_Info> friendList)
  {
    // Collects friends currently on the given infinity floor; returns false when none are.
    friendList = new List<Game_Friend_Info>();
    if (m_vGameFriendList == null)
      return false;

    for (int i = 0; i < m_vGameFriendList.Count; i++)
    {
      Game_Friend_Info friendInfo = m_vGameFriendList[i];
      if (friendInfo.nInfinite.Equals(infinityFoor))
      {
        friendList.Add(m_vGameFriendList[i]);
      }
    }

    return !friendList.Count.Equals(0);
  }
  public bool FindStage_Info(int nStageID, out Stage_Clear_Info stage_Info)
  {
    stage_Info = new Stage_Clear_Info();
    if (m_vStageClearList == null)
      return false;

    Stage_Clear_Info clearInfo;
    for (int i = 0; i < m_vStageClearList.Count; i++)
    {
      clearInfo = m_vStageClearList[i];
      if (clearInfo.nStageID == nStageID)
      {
        stage_Info = clearInfo;
        return true;
      }
    }
    return false;
  }

  public bool FindStage_Info(int nStageID)
  {
    if (m_vStageClearList == null)
      return false;

    Stage_Clear_Info clearInfo;
    for (int i = 0; i < m_vStageClearList.Count; i++)
    {
      clearInfo = m_vStageClearList[i];
      if (clearInfo.nStageID.Equals(nStageID))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Scans from the end for the first stage id strictly between nStageTypeLimit and nStageTypeLimit
  /// + 10000. For example, a limit of 10000 accepts 10001 to 19999. The result is 0 when none
  /// matches.
  /// </summary>
  public int FindLastClearStageID(int nStageTypeLimit)
  {
    if (m_vStageClearList == null)
      return 0;

    for (int i = m_vStageClearList.Count - 1; i >= 0; i--)
    {
      if ((nStageTypeLimit + 10000) > m_vStageClearList[i].nStageID)
      {
        if (m_vStageClearList[i].nStageID > nStageTypeLimit)
        {
          return m_vStageClearList[i].nStageID;
        }
      }
    }
    return 0;
  }

  public int Get_Last_Stage_Clear()
  {
    // Stage id of the last clear in list order, or 0 with no clears.
    return (m_vStageClearList.Count.Equals(0)) ? 0 : m_vStageClearList[Mathf.Clamp(m_vStageClearList.Count - 1, 0, m_vStageClearList.Count - 1)].nStageID;
  }
  public bool FindBook_Info(int nMonCode, out Book_Info book_Info)
  {
    book_Info = new Book_Info();
    if (m_vBookList == null)
      return false;

    Book_Info bookInfo;
    for (int i = 0; i < m_vBookList.Count; i++)
    {
      bookInfo = m_vBookList[i];
      if (bookInfo.nMonCode == nMonCode)
      {
        book_Info = bookInfo;
        return true;
      }
    }
    return false;
  }
  public bool CheckBook_Info_Exist(int nMonCode)
  {
    if (m_vBookList == null)
      return false;

    bool isCheck = m_vBookList.Exists(a => a.nMonCode.Equals(nMonCode));
    return isCheck;
  }
  public bool CheckBook_Info_New(int nMonCode)
  {
    if (m_vBookList == null)
      return false;

    bool isCheck = m_vBookList.Exists(a => a.nMonCode.Equals(nMonCode) && a.bIsNew);
    return isCheck;
  }
  public bool CheckBook_Info_MaxLevel(int nMonCode)
  {
    if (m_vBookList == null)
      return false;

    // A book entry counts as max-level rewarded when nMaxLevelReward is above 0.
    bool isCheck = m_vBookList.Exists(a => a.nMonCode.Equals(nMonCode) && a.nMaxLevelReward > 0);

    return isCheck;
  }

  public bool GetBook_Info_MaxLevel(out List<Book_Info> maxLevelBookList)
  {
    maxLevelBookList = new List<Book_Info>();
    if (m_vBookList == null)
      return false;
    for (int i = 0; i < m_vBookList.Count; i++)
    {
      if (m_vBookList[i].nMaxLevelReward > 0)
        maxLevelBookList.Add(m_vBookList[i]);
    }
    return maxLevelBookList.Count > 0;
  }
  #endregion

  #region Method of Getter

  private ClientDataManager.Panel_Type currentTopPanelType = ClientDataManager.Panel_Type.Panel_None;
  public Panel_Type CurrentTopPanel
  {
    get { return currentTopPanelType; }
    set { currentTopPanelType = value; }
  }

  private ClientDataManager.Panel_Type currentPopupPanelType = ClientDataManager.Panel_Type.Panel_None;
  public Panel_Type CurrentPopupPanel
  {
    get { return currentPopupPanelType; }
    set { currentPopupPanelType = value; }
  }
  public int GetAllMonster_List_Count()
  {
    // Count helpers return 0 when their list has been nulled by DestroyMe.
    int nMonCount = 0;
    if (m_vAllMonList == null)
      return nMonCount;

    nMonCount = m_vAllMonList.Count;
    return nMonCount;
  }
  public int GetOldAllMonsterID_List_Count()
  {
    int nMonCount = 0;
    if (m_vOld_AllMonID_List == null)
      return nMonCount;

    nMonCount = m_vOld_AllMonID_List.Count;
    return nMonCount;
  }
  public string[] GetPlayTeamMonID
  {
    get
    {
      // Ids of the current team list, as strings in list order.
      List<string> teamIDList = new List<string>();
      for (int i = 0; i < m_vMonList_Team.Count; i++)
      {
        teamIDList.Add(m_vMonList_Team[i].nMonID.ToString());
      }

      return teamIDList.ToArray();
    }
  }
  public int FindPlayTeam_Info_MonCode(int monCode)
  {
    // Returns 0 when no team member has the table id.
    Mon_Info monInfo = m_vMonList_Team.Find(a => a.nTableID.Equals(monCode));
    return monInfo.nMonID;
  }

  public int GetGear_List_Count()
  {
    int nGearCount = 0;
    if (m_vGearList == null)
      return nGearCount;

    // Counts only unequipped gear.
    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].equipMonID.Equals(0))
        nGearCount++;
    }
    return nGearCount;
  }

  public int GetOldAllGearID_List_Count()
  {
    int nGearCount = 0;
    if (m_vOld_GearID_List == null)
      return nGearCount;

    nGearCount = m_vOld_GearID_List.Count;
    return nGearCount;
  }

  public int GetMail_List_Count()
  {
    int nMailCount = 0;
    if (m_vMailList == null)
      return nMailCount;

    nMailCount = m_vMailList.Count;
    return nMailCount;
  }

  public int GetGameFriend_List_Count()
  {
    int nFriendCount = 0;
    if (m_vGameFriendList == null)
      return nFriendCount;

    nFriendCount = m_vGameFriendList.Count;
    return nFriendCount;
  }

  public int GetRecommendFriend_List_Count()
  {
    int nRFriendCount = 0;
    if (m_vRecommend_Friend_Rec_List == null)
      return nRFriendCount;

    nRFriendCount = m_vRecommend_Friend_Rec_List.Count;
    return nRFriendCount;
  }

  public int GetBookList_Count()
  {
    int nBookCount = 0;
    if (m_vBookList == null)
      return nBookCount;

    nBookCount = m_vBookList.Count;
    return nBookCount;
  }

  public int GetFirstMaxLevelList_Count()
  {
    int nFirstCount = 0;
    if (m_vFirstMaxLevelList == null)
      return nFirstCount;

    nFirstCount = m_vFirstMaxLevelList.Count;
    return nFirstCount;
  }


  /// <summary>
  /// 원정에서 해당 선택한 팀으로 몬스터 LIST 팀 INFO
  /// </summary>
  /// <param name="nSelectTeam_Index"></param>
  /// <param name="monList"></param>
  /// <returns></returns>
  public bool GetMonsterList_Team(int nSelectTeam_Index, ref List<Mon_Info> monList)
  {
    // Collects up to TeamSlotMax monsters from that team in master-list order and sorts them by
    // slot. Set_MonsterList_Sort afterwards sorts m_vMonList, not this team list, so the copy
    // handed back stays in slot order.
    Clear_MonsterTeam_List();
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      if (m_vMonList_Team.Count >= TeamSlotMax)
        break;
      if (monInfo.teamSlot[nSelectTeam_Index] > 0)
      {
        m_vMonList_Team.Add(monInfo);
      }
    }

    Set_MonsterList_Team_Sort();
    Set_MonsterList_Sort();
    monList.Clear();
    monList.AddRange(m_vMonList_Team);
    return (monList.Count != 0);
  }

  /// <summary>
  /// 해당 모든 몬스터 LIST 팀을 만들어줍니다. 
  /// TYPE .. 순으로 TEAM맴버를 넣어줍니다. 
  /// </summary>
  /// <param name="monList"></param>
  /// <returns></returns>
  public bool GetMonsterListNonSort(ref List<Mon_Info> monList, SortType type)
  {
    // Copies every owned monster into the scratch list and sorts it by the given type.
    Clear_Monster_List();
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      m_vMonList.Add(monInfo);
    }

    Set_MonsterList_Sort(type);
    monList.Clear();
    monList.AddRange(m_vMonList);
    return (monList.Count != 0);
  }
  public bool GetMonsterListNonSort(ref List<Mon_Info> monList, GameMode mode, SortType type)
  {
    Clear_Monster_List();
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      switch (mode)
      {
        // In expedition mode only monsters at level 10 or higher are listed.
        case GameMode.ExpeditionMode:
          if (monInfo.nLevel >= 10)
            m_vMonList.Add(monInfo);
          break;
        default:
          m_vMonList.Add(monInfo);
          break;
      }
    }

    Set_MonsterList_Sort(type);
    monList.Clear();
    monList.AddRange(m_vMonList);
    return (monList.Count != 0);
  }

  public bool GetEnchantMatMonsterList(int tableID, ref List<Mon_Info> monList)
  {
    // Enchant materials are monsters with the same table id, excluding the selected monster and
    // any monster in any team. They are sorted by the stored sort type.
    Clear_Monster_List();
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      if (monInfo.nMonID.Equals(m_nCur_Select_Player_ID))
        continue;
      if (CheckTeamInfo(monInfo.teamSlot))
        continue;
      if (monInfo.nTableID.Equals(tableID))
        m_vMonList.Add(monInfo);
    }
    Set_MonsterList_Sort();
    monList.Clear();
    monList.AddRange(m_vMonList);
    return (monList.Count != 0);
  }

  public bool GetPowerUpMatMonsterList(ref List<Mon_Info> monList)
  {
    // Power-up materials are every monster except the selected one and those in any team.
    Clear_Monster_List();
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      if (monInfo.nMonID.Equals(m_nCur_Select_Player_ID))
        continue;
      if (CheckTeamInfo(monInfo.teamSlot))
        continue;
      m_vMonList.Add(monInfo);
    }
    Set_MonsterList_Sort();
    monList.Clear();
    monList.AddRange(m_vMonList);
    return (monList.Count != 0);
  }

  public bool GetGearList(GearSortType sortType, ref List<Gear_Info> gearList)
  {
    // Lists unequipped gear only. Grade sorting orders by grade and awake level descending, then
    // code ascending. Attribute sorting first orders by item type ascending. Other sort types keep
    // list order.
    gearList.Clear();
    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].equipMonID.Equals(0))
      {
        gearList.Add(m_vGearList[i]);
      }
    }

    switch (sortType)
    {
      case GearSortType.Type_Grade:
        gearList.Sort(delegate (Gear_Info a, Gear_Info b)
        {
          if (a.grade < b.grade) return 1;
          if (a.grade > b.grade) return -1;

          if (a.trans < b.trans) return 1;
          if (a.trans > b.trans) return -1;

          return a.itemCode.CompareTo(b.itemCode);
        });
        break;
      case GearSortType.Type_Attribute:
        gearList.Sort(delegate (Gear_Info a, Gear_Info b)
        {
          if (a.itemType > b.itemType) return 1;
          if (a.itemType < b.itemType) return -1;

          if (a.grade < b.grade) return 1;
          if (a.grade > b.grade) return -1;

          if (a.trans < b.trans) return 1;
          if (a.trans > b.trans) return -1;

          return a.itemCode.CompareTo(b.itemCode);
        });
        break;
    }
    return (gearList.Count.Equals(0) == false);
  }

  public bool GetGearList(ItemTableManager.ItemType type, ref List<Gear_Info> gearList)
  {
    // Unequipped gear of one item type, sorted by grade and awake level descending, then code
    // ascending.
    gearList.Clear();
    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].itemType.Equals(type) && m_vGearList[i].equipMonID.Equals(0))
      {
        gearList.Add(m_vGearList[i]);
      }
    }

    gearList.Sort(delegate (Gear_Info a, Gear_Info b)
    {
      if (a.grade < b.grade) return 1;
      if (a.grade > b.grade) return -1;

      if (a.trans < b.trans) return 1;
      if (a.trans > b.trans) return -1;

      return a.itemCode.CompareTo(b.itemCode);
    });

    return (gearList.Count.Equals(0) == false);
  }

  public bool GetAwakeGearList(GearSortType sortType, int itemID, ref List<Gear_Info> gearList)
  {
    // Candidates exclude the target item itself and anything equipped.
    gearList.Clear();
    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].itemID.Equals(itemID) == false && m_vGearList[i].equipMonID.Equals(0))
      {
        gearList.Add(m_vGearList[i]);
      }
    }

    switch (sortType)
    {
      case GearSortType.Type_Grade:
        gearList.Sort(delegate (Gear_Info a, Gear_Info b)
        {
          if (a.grade < b.grade) return 1;
          if (a.grade > b.grade) return -1;

          if (a.trans < b.trans) return 1;
          if (a.trans > b.trans) return -1;

          return a.itemCode.CompareTo(b.itemCode);
        });
        break;
      case GearSortType.Type_Attribute:
        gearList.Sort(delegate (Gear_Info a, Gear_Info b)
        {
          if (a.itemType > b.itemType) return 1;
          if (a.itemType < b.itemType) return -1;

          if (a.grade < b.grade) return 1;
          if (a.grade > b.grade) return -1;

          if (a.trans < b.trans) return 1;
          if (a.trans > b.trans) return -1;

          return a.itemCode.CompareTo(b.itemCode);
        });
        break;
    }
    return (gearList.Count.Equals(0) == false);
  }

  public bool GetComposeGearList(GearSortType sortType, int itemID, ref List<Gear_Info> gearList)
  {
    // Compose candidates also need an awake level exactly equal to ItemAwakeMax.
    gearList.Clear();
    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].itemID.Equals(itemID) == false && m_vGearList[i].equipMonID.Equals(0) && m_vGearList[i].trans.Equals(ItemAwakeMax))
      {
        gearList.Add(m_vGearList[i]);
      }
    }

    switch (sortType)
    {
      case GearSortType.Type_Grade:
        gearList.Sort(delegate (Gear_Info a, Gear_Info b)
        {
          if (a.grade < b.grade) return 1;
          if (a.grade > b.grade) return -1;

          if (a.trans < b.trans) return 1;
          if (a.trans > b.trans) return -1;

          return a.itemCode.CompareTo(b.itemCode);
        });
        break;
      case GearSortType.Type_Attribute:
        gearList.Sort(delegate (Gear_Info a, Gear_Info b)
        {
          if (a.itemType > b.itemType) return 1;
          if (a.itemType < b.itemType) return -1;

          if (a.grade < b.grade) return 1;
          if (a.grade > b.grade) return -1;

          if (a.trans < b.trans) return 1;
          if (a.trans > b.trans) return -1;


          return a.itemCode.CompareTo(b.itemCode);
        });
        break;
    }
    return (gearList.Count.Equals(0) == false);
  }

  public bool CheckGearExist(ItemTableManager.ItemType type)
  {
    // True when at least one unequipped gear of the type exists.
    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].itemType.Equals(type) && m_vGearList[i].equipMonID.Equals(0))
        return true;
    }
    return false;
  }

  public void DeleteMailItem(Mail_Info removeTarget)
  {
    if (m_vMailList == null)
      return;
    // Matches the whole struct by value.
    if (m_vMailList.Contains(removeTarget) == false)
      return;

    m_vMailList.Remove(removeTarget);
  }

  public void DeleteMailItem(int mailID)
  {
    if (m_vMailList == null)
      return;
    // A miss returns a default Mail_Info, and Remove then removes nothing unless an identical
    // default entry is stored.
    Mail_Info mailInfo = m_vMailList.Find(a => a.mailID.Equals(mailID));
    m_vMailList.Remove(mailInfo);
  }

  public void SetMailListNew(GameObject swordNew, GameObject friendPointNew, GameObject itemNew, GameObject giftNew)
  {
    // Hides all four markers, then shows each one whose category has at least one mail.
    swordNew.SetActive(false);
    friendPointNew.SetActive(false);
    itemNew.SetActive(false);
    giftNew.SetActive(false);
    for (int i = 0; i < m_vMailList.Count; i++)
    {
      switch (m_vMailList[i].category)
      {
        case (int)MailCategory.Type_Sword:
          if (!swordNew.activeInHierarchy)
            swordNew.SetActive(true);
          break;
        case (int)MailCategory.Type_Point:
          if (!friendPointNew.activeInHierarchy)
            friendPointNew.SetActive(true);
          break;
        case (int)MailCategory.Type_Item:
          if (!itemNew.activeInHierarchy)
            itemNew.SetActive(true);
          break;
        case (int)MailCategory.Type_Gift:
          if (!giftNew.activeInHierarchy)
            giftNew.SetActive(true);
          break;
      }
    }
  }

  public bool GetMailList(MailCategory mode, ref List<ClientDataManager.Mail_Info> sortMailList)
  {
    // Mails of one category, in stored order.
    List<Mail_Info> mailList = new List<Mail_Info>();
    for (int i = 0; i < m_vMailList.Count; i++)
    {
      if (m_vMailList[i].category.Equals((int)mode))
      {
        mailList.Add(m_vMailList[i]);
      }
    }
    sortMailList.Clear();
    sortMailList.AddRange(mailList);
    return (sortMailList.Count != 0);
  }

  /// <summary>
  /// 스페셜 메일리스트를 제외한 mail하나에 여러개의 아이템을 보상해줌.
  /// </summary>
  /// <param name="sortMailList"></param>
  /// <returns></returns>
  public bool GetMailList(ref List<ClientDataManager.Mail_Info> sortMailList)
  {
    // Only Sword, Point and Gift categories are collected; Item mail is left out.
    List<Mail_Info> mailList = new List<Mail_Info>();

    for (int i = 0; i < m_vMailList.Count; i++)
    {
      switch (m_vMailList[i].category)
      {
        case (int)MailCategory.Type_Sword:
        case (int)MailCategory.Type_Point:
        case (int)MailCategory.Type_Gift:
          mailList.Add(m_vMailList[i]);
          break;
        default:
          break;
      }
    }
    sortMailList.Clear();
    sortMailList.AddRange(mailList);
    return (sortMailList.Count != 0);
  }

  /// <summary>
  /// Get Gmae Friend List ... 다음단계인 Delete는 WebControl에서 UI관련 처리만 해줌
  /// </summary>
  /// <param name="friendList"></param>
  /// <returns></returns>
  public bool GetGameFriendList(ref List<Game_Friend_Info> friendList)
  {
    // Sorts the stored list by name in place before copying it out.
    Set_GameFriendList_Name_Sort();
    friendList.Clear();
    friendList.AddRange(m_vGameFriendList);
    return (friendList.Count != 0);
  }

  public bool GetRecommendFriend_RecList(ref List<Recommend_Friend_Info> friendList)
  {
    friendList.Clear();
    friendList.AddRange(m_vRecommend_Friend_Rec_List);
    return (friendList.Count != 0);
  }

  public bool GetRecommendFriend_WaitList(ref List<Recommend_Friend_Info> friendList)
  {
    friendList.Clear();
    friendList.AddRange(m_vRecommend_Friend_Wait_List);
    return (friendList.Count != 0);
  }

  public bool GetPlayTeamList(ref List<List<Mon_Info>> teamList)
  {
    teamList.Clear();
    // Copies the outer list only; the team lists inside are the same objects.
    teamList.AddRange(m_vPlayTeamList);
    return (teamList.Count != 0);
  }

  public bool GetBookList(ref List<Book_Info> bookList)
  {
    bookList.Clear();
    bookList.AddRange(m_vBookList);
    return bookList.Count != 0;
  }
  public bool GetMyTeamList(ref List<Mon_Info> teamList)
  {
    teamList.Clear();
    // Index 0 is the player team. GetEnemyTeamList reads index 1, which requires at least two
    // entries.
    if (m_vPlayTeamList == null || m_vPlayTeamList.Count.Equals(0))
      return false;

    teamList.AddRange(m_vPlayTeamList[0]);
    return !(teamList.Count == 0);
  }

  public bool GetEnemyTeamList(ref List<Mon_Info> teamList)
  {
    teamList.Clear();
    if (m_vPlayTeamList == null || m_vPlayTeamList.Count.Equals(0))
      return false;

    teamList.AddRange(m_vPlayTeamList[1]);
    return !(teamList.Count == 0);
  }

  public void SetPlayTeamList(List<List<Mon_Info>> teamList)
  {
    // Keeps the caller's inner lists by reference.
    m_vPlayTeamList.Clear();
    m_vPlayTeamList.AddRange(teamList);
  }

  public void SetPlayTeam_LifeTime_List(List<float> teamList)
  {
    m_vPlayerTeamLifeDamage.Clear();
    m_vPlayerTeamLifeDamage.AddRange(teamList);
  }

  public void SetCharacterExp(System.Guid uid, long addExp)
  {
    // Finds the owned monster by guid, adds experience and recomputes the level. Add_Monster_Info
    // then rebuilds the record by nMonID, redoing the level clamp, max flags and stats from the
    // passed values.
    int nIndex = m_vAllMonList.IndexOf(m_vAllMonList.Find(a => a.guid.Equals(uid)));
    Mon_Info monInfo = m_vAllMonList[nIndex];
    monInfo.nAccrueExp += addExp;
    ServerValueTableManager.Instance.Get_Level_Exp(monInfo.nAccrueExp, out monInfo.nLevel, out monInfo.nCurExp, out monInfo.nCurMaxExp);
    if (monInfo.nLevel.Equals(monInfo.nMaxLevel))
      monInfo.bIsMaxLevel = true;
    Add_Monster_Info(monInfo.guid, monInfo.nMonID, monInfo.nTableID, monInfo.equipGearList, monInfo.nPassiveSlot, monInfo.nLevel, monInfo.nAccrueExp, monInfo.nEnchantLevel, monInfo.nEnchantPoint, monInfo.nPowerUp, monInfo.nPowerUpExp, monInfo.nBattleHP, monInfo.skillLevelGroup, CharacterTeam.Type_Player);
  }
  public void SetPowerUpExp(System.Guid uid, long addExp)
  {
    // Adds power-up experience and derives the new power-up level from the power-up table for the
    // monster's grade, then rebuilds the record.
    int nIndex = m_vAllMonList.IndexOf(m_vAllMonList.Find(a => a.guid.Equals(uid)));
    Mon_Info monInfo = m_vAllMonList[nIndex];
    monInfo.nPowerUpExp += addExp;
    int getPowerUp;
    long getPowerUoExp;
    long getMaxPowerUpExp;
    CharacterPowerUpTableManager.Instance.GetPowerUpExp(monInfo.nPowerUpExp, monInfo.nGrade, out getPowerUp, out getPowerUoExp, out getMaxPowerUpExp);
    monInfo.nPowerUp = getPowerUp;
    if (monInfo.nPowerUp.Equals(monInfo.nMaxPowerUp))
      monInfo.bIsMaxPowerUp = true;
    Add_Monster_Info(monInfo.guid, monInfo.nMonID, monInfo.nTableID, monInfo.equipGearList, monInfo.nPassiveSlot, monInfo.nLevel, monInfo.nAccrueExp, monInfo.nEnchantLevel, monInfo.nEnchantPoint, monInfo.nPowerUp, monInfo.nPowerUpExp, monInfo.nBattleHP, monInfo.skillLevelGroup, CharacterTeam.Type_Player);
  }
  public void SetEnchantLevel(System.Guid uid)
  {
    int nIndex = m_vAllMonList.IndexOf(m_vAllMonList.Find(a => a.guid.Equals(uid)));
    Mon_Info monInfo = m_vAllMonList[nIndex];
    // Raises enchant by one, clamped at the cap. The rebuild then raises the level cap by
    // m_nCharacterAddLevelFactor per enchant level.
    monInfo.nEnchantLevel++;
    if (monInfo.nEnchantLevel >= m_nCharacterEnchantMax)
    {
      monInfo.nEnchantLevel = m_nCharacterEnchantMax;
      monInfo.bIsEnchantMax = true;
    }
    Add_Monster_Info(monInfo.guid, monInfo.nMonID, monInfo.nTableID, monInfo.equipGearList, monInfo.nPassiveSlot, monInfo.nLevel, monInfo.nAccrueExp, monInfo.nEnchantLevel, monInfo.nEnchantPoint, monInfo.nPowerUp, monInfo.nPowerUpExp, monInfo.nBattleHP, monInfo.skillLevelGroup, CharacterTeam.Type_Player);
  }

  public void SetPlayerTeamSlot(int nMonID, int nTeam, int nSlot, bool isAddIn)
  {
    if (m_vAllMonList == null)
      return;

    int nIndex = 0;
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      if (m_vAllMonList[i].nMonID == nMonID)
      {
        nIndex = i;
        break;
      }
    }

    Mon_Info monInfo = m_vAllMonList[nIndex];
    // The slot is 1-based, and 0 removes the monster from the team. teamSlot is shared with other
    // copies of the struct, so the change shows in them too.
    monInfo.teamSlot[nTeam] = (isAddIn ? nSlot : 0);
    m_vAllMonList[nIndex] = monInfo;

    // teamMemberInfo is updated only for slot 1 or higher, storing the id on add and 0 on removal.
    if (nSlot - 1 >= 0)
      teamMemberInfo[nTeam, nSlot - 1] = (isAddIn ? nMonID : 0);
  }

  public bool CheckPlayerTeamExist(int[] teamSlot)
  {
    // True when any team entry is non-zero. This is the same test as CheckTeamInfo.
    for (int i = 0; i < teamSlot.Length; i++)
    {
      if (!teamSlot[i].Equals(0))
        return true;
    }
    return false;
  }

  public void DeleteGearList_Item(int nItemID)
  {
    if (m_vGearList == null)
      return;

    Gear_Info gear = null;
    // Removes the first gear with the id when its id is positive. The id lists are not changed.
    for (int i = 0; i < m_vGearList.Count; i++)
    {
      if (m_vGearList[i].itemID == nItemID)
      {
        gear = m_vGearList[i];
        break;
      }
    }
    if (gear != null && gear.itemID > 0)
    {
      m_vGearList.Remove(gear);
    }
  }

  public void DeleteMonsterList_Item(List<Mon_Info> monInfo_)
  {
    if (m_vAllMonList == null)
      return;

    // Removal matches by struct equality across all fields, so a copy changed after it was read no
    // longer matches.
    for (int i = 0; i < monInfo_.Count; i++)
    {
      if (m_vAllMonList.Contains(monInfo_[i]))
      {
        m_vAllMonList.Remove(monInfo_[i]);
      }
    }
  }

  public void DeleteMonsterList_Item(int nMonID)
  {
    if (m_vAllMonList == null)
      return;

    Mon_Info monInfo;
    monInfo = new Mon_Info();
    // Removes the first monster with the id; ids of 0 or less are never removed.
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      if (m_vAllMonList[i].nMonID == nMonID)
      {
        monInfo = m_vAllMonList[i];
        break;
      }
    }
    if (monInfo.nMonID > 0)
    {
      m_vAllMonList.Remove(monInfo);
    }
  }

  public void SetPrevPanelPushStack(ClientDataManager.Panel_Type curPanel)
  {
    panelStack.Push(curPanel);
  }

  public ClientDataManager.Panel_Type GetPrevPanelPop()
  {
    // An empty stack gives Panel_None, which OpenPrevPanel treats as a return to the lobby.
    if (panelStack.Count.Equals(0))
      return ClientDataManager.Panel_Type.Panel_None;
    return panelStack.Pop();
  }

  public void AllReset_PrevPanel_Value()
  {
    panelStack.Clear();
  }

  public void SetPlay_Team_List()
  {
    // Stores the current team list object itself, so later changes to m_vMonList_Team show in the
    // play team list.
    Clear_PlayTeam_List();

    if (m_vMonList_Team == null)
      return;

    m_vPlayTeamList.Add(m_vMonList_Team);
  }

  /// <summary>
  /// 불러들이는 최초 Team 정보... 원정에서만 해당 
  /// </summary>
  /// <param name="nSelectTeam_Index"></param>
  public void SetPlay_Team_List(int nSelectTeam_Index)
  {
    // Rebuilds the team list from one team's slots, capped at TeamSlotMax and sorted by slot, then
    // makes it the only play team.
    Clear_MonsterTeam_List();
    Clear_PlayTeam_List();
    for (int i = 0; i < m_vAllMonList.Count; i++)
    {
      Mon_Info monInfo = m_vAllMonList[i];
      if (m_vMonList_Team.Count >= TeamSlotMax) break;
      if (monInfo.teamSlot[nSelectTeam_Index] > 0)
      {
        m_vMonList_Team.Add(monInfo);
      }
    }
    Set_MonsterList_Team_Sort();

    m_vPlayTeamList.Add(m_vMonList_Team);
  }
  /// <summary>
  /// BattleScene에서만 쓰는 List를 만들어 줍니다. 그러므로 Expedition_SelectTeam값이 아닌 0 또는 1번째 값을 만들어줍니다.
  /// </summary>
  public void SetBattlePlayer_Team_List()
  {
    // Player team goes to index 0 and the enemy list to index 1.
    Clear_PlayTeam_List();
    if (m_vMonList_Team != null)
      m_vPlayTeamList.Add(m_vMonList_Team);

    if (m_vEnemyMonList != null)
    {
      // Enemies with zero battle HP sort last; the rest are ordered by slot in the current team.
      // The sort changes m_vEnemyMonList in place.
      m_vEnemyMonList.Sort(delegate (Mon_Info a, Mon_Info b)
      {
        if (a.nBattleHP.Equals(0) && !b.nBattleHP.Equals(0))
          return 1;
        if (!a.nBattleHP.Equals(0) && b.nBattleHP.Equals(0))
          return -1;
        return a.teamSlot[Cur_Select_Team].CompareTo(b.teamSlot[Cur_Select_Team]);
      });
      m_vPlayTeamList.Add(m_vEnemyMonList);
    }
  }

  /// <summary>
  /// Game-Friend-Delete OK 창에서 Web으로 Delete 명령 전송하기 전에 User UI에서 우선 처리 하기.
  /// </summary>
  /// <param name="friend_Info"></param>
  public void SetDeleteGameFriend_Info(Game_Friend_Info friend_Info)
  {
    // Removes by struct equality, so the passed record must match the stored one field for field.
    m_vGameFriendList.Remove(friend_Info);
  }

  public void Set_Book_Group_New_Delete(int characterID)
  {
    if (m_vBookList == null)
      return;

    // Clears the new mark on one monster code's book entry; an unknown code does nothing.
    int _index = m_vBookList.FindIndex(a => a.nMonCode.Equals(characterID));
    if (_index < 0)
      return;

    Book_Info bookInfo = m_vBookList[_index];
    bookInfo.bIsNew = false;
    m_vBookList[_index] = bookInfo;
  }

  public void Set_Book_Group_New_Delete()
  {
    if (m_vBookList == null)
      return;

    Book_Info bookInfo;
    // Clears the new mark on every book entry.
    for (int i = 0; i < m_vBookList.Count; i++)
    {
      bookInfo = m_vBookList[i];
      bookInfo.bIsNew = false;
      m_vBookList[i] = bookInfo;
    }
  }

  public void Set_All_Old_MonID_List()
  {
    // Snapshot of current monster ids. Check_New_Monster treats any id outside it as new, so
    // before the first snapshot every monster counts as new.
    m_vOld_AllMonID_List.Clear();
    m_vOld_AllMonID_List.AddRange(m_vAllMonID_List);
  }

  public void Set_Old_MonID(int monID)
  {
    // Adds one id to the snapshot without duplicating it, so that monster stops counting as new.
    if (m_vOld_AllMonID_List.Contains(monID))
      return;

    m_vOld_AllMonID_List.Add(monID);
  }

  public void Set_All_Old_GearID_List()
  {
    // Snapshot of gear ids for Check_New_Gear.
    m_vOld_GearID_List.Clear();
    m_vOld_GearID_List.AddRange(m_vGearID_List);
  }

  public bool Check_New_Monster(int nMonID)
  {
    if (m_vOld_AllMonID_List == null)
      return false;

    return !m_vOld_AllMonID_List.Contains(nMonID);
  }

  public bool Check_New_Gear(int nGearID)
  {
    if (m_vOld_GearID_List == null)
      return false;

    return !m_vOld_GearID_List.Contains(nGearID);
  }

  #endregion

  #region Method of Expedition
  public void Set_Expedition_Match_Info(string name_, int profileNum_, int rank_, int point_)
  {
    // Stores the opponent's name, icon, rank and point, and uses the enemy list object itself as
    // their team. Clearing the enemy list later also empties this team.
    m_ExpeditionMatchInfo.szName = name_;
    int iconNumber = CharacterTableManager.Instance.CheckTableExist(profileNum_) ? profileNum_ : DefaultIconTableManager.Instance.GetDefaultIconID;
    CharacterTableManager.CTable iconTable;
    if (CharacterTableManager.Instance.FindTable(iconNumber, out iconTable))
    {
      m_ExpeditionMatchInfo.wszIconName = iconTable.IconName;
    }
    m_ExpeditionMatchInfo.nRank = rank_;
    m_ExpeditionMatchInfo.nPoint = point_;
    m_ExpeditionMatchInfo.vMon_Info = m_vEnemyMonList;
    // Hides the loading frame and marks expedition info as received. A lobby manager must exist
    // for this call.
    LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    isGetExpeditionInfo = false;
  }

  public Match_Info Get_Expedition_Match_Info
  {
    get { return m_ExpeditionMatchInfo; }
  }
  #endregion

  public void Reset_GameMode()
  {
    m_SelectGameMode = GameMode.None;
  }

  #region Method of Arena
  /// <summary>
  /// Returns the stored object, so changes made by the caller change the stored data.
  /// </summary>
  public Arene_Own_Info GetArenaOwnInfo()
  {
    return m_Arena_Own_Info;
  }
  /// <summary>
  /// Returns a copy of the struct; its monster list is still a shared reference.
  /// </summary>
  public Match_Info GetArenaEnamyInfo()
  {
    return m_Arena_Enemy_Info;
  }
  public void SetArenaOwnInfo(Hashtable hashTable)
  {
    // Detached at the start and re-attached at the end, so the timer never runs on half-updated
    // ticket data and stays subscribed once.
    PatchManager.Instance.onTimer -= new PatchManager.OnTimer(ArenaTicketTimer);

    int nMaxPoint = m_Arena_Own_Info.nMaxPoint;
    int nWin = m_Arena_Own_Info.nWin;
    int nLose = m_Arena_Own_Info.nLose;
    // Current point starts at 0 rather than the stored value, so a reply without point_current
    // sets it to 0. Other fields keep their stored values.
    int nArenaPoint = 0;
    int nRankining = m_Arena_Own_Info.nRanking;
    float nRankPer = m_Arena_Own_Info.fRankPer;
    int nArenaTicket = m_OwnArenaTicket;        // 스웜
    System.DateTime chargeTime = m_OwnArenaTicketTime;      // charge한 시간
    bool isRewardEnable = false;    // 보상 가능여부

    if (hashTable.ContainsKey("reward_available"))
    {
      bool.TryParse(hashTable["reward_available"].ToString(), out isRewardEnable);
    }
    if (hashTable.ContainsKey("total_win"))
    {
      int.TryParse(hashTable["total_win"].ToString(), out nWin);
    }
    if (hashTable.ContainsKey("total_lose"))
    {
      int.TryParse(hashTable["total_lose"].ToString(), out nLose);
    }
    if (hashTable.ContainsKey("point_current"))
    {
      int.TryParse(hashTable["point_current"].ToString(), out nArenaPoint);
    }
    if (hashTable.ContainsKey("point_max"))
    {
      int.TryParse(hashTable["point_max"].ToString(), out nMaxPoint);
    }
    if (hashTable.ContainsKey("current_rank"))
    {
      int.TryParse(hashTable["current_rank"].ToString(), out nRankining);
    }
    if (hashTable.ContainsKey("rank_per"))
    {
      float.TryParse(hashTable["rank_per"].ToString(), out nRankPer);
    }
    if (hashTable.ContainsKey("pvp_ticket"))
    {
      int.TryParse(hashTable["pvp_ticket"].ToString(), out nArenaTicket);
    }
    if (hashTable.ContainsKey("pvp_ticket_charge_diff_time"))
    {
      System.DateTime.TryParse(hashTable["pvp_ticket_charge_diff_time"].ToString(), out chargeTime);
    }

    // Point change is 0 when the old point was 0 or unchanged, and otherwise new minus old. For
    // example, 1200 to 1230 gives 30. It is computed before the old point is overwritten below.
    m_Arena_Own_Info.nChagePoint = m_Arena_Own_Info.nArenaPoint.Equals(0) ? 0 : (m_Arena_Own_Info.nArenaPoint.Equals(nArenaPoint) ? 0 : nArenaPoint - m_Arena_Own_Info.nArenaPoint);

    m_Arena_Own_Info.isRewardEnable = isRewardEnable;   // 보상 가능여부
    m_Arena_Own_Info.nMaxPoint = nMaxPoint;     // 최고 점수[득점 포인트], 레벨 버프 
    m_Arena_Own_Info.nArenaPoint = nArenaPoint; // 현재 포인트 
    m_Arena_Own_Info.nWin = nWin;   // 승리
    m_Arena_Own_Info.nLose = nLose;   // 패배
    m_Arena_Own_Info.nRanking = nRankining;   // 랭킹
    m_Arena_Own_Info.fRankPer = nRankPer;   // 랭킹

    m_OwnArenaTicket = nArenaTicket;
    m_OwnArenaTicketTime = chargeTime;

    PatchManager.Instance.onTimer += new PatchManager.OnTimer(ArenaTicketTimer);
  }

  public void Set_Arena_Enter_Ticket(int count, System.DateTime time)
  {
    // Same detach, update, re-attach pattern as SetArenaOwnInfo, using values the caller supplies.
    PatchManager.Instance.onTimer -= new PatchManager.OnTimer(ArenaTicketTimer);
    m_OwnArenaTicket = count;
    m_OwnArenaTicketTime = time;
    PatchManager.Instance.onTimer += new PatchManager.OnTimer(ArenaTicketTimer);
  }

  void ArenaTicketTimer()
  {
    // Grants one ticket per tick once due, up to the cap, and moves the due time forward by 3600
    // seconds from its previous value.
    if (m_OwnArenaTicketTime <= System.DateTime.Now)
    {
      if (m_OwnArenaTicket < m_OwnArenaTicketMax)
      {
        m_OwnArenaTicket++;
        m_OwnArenaTicketTime = m_OwnArenaTicketTime.AddSeconds((double)m_ArenaTicketRefreshTime);
      }
    }
  }

  public void SetArenaEnemyInfo(int nArenaPoint, int nRankLevel, string wszName, int nProfileNum, int nId)
  {
    m_Arena_Enemy_Info.nPoint = nArenaPoint;
    m_Arena_Enemy_Info.nRank = nRankLevel;
    m_Arena_Enemy_Info.szName = wszName;
    m_Arena_Enemy_Info.nId = nId;

    // Falls back to the default icon id when the profile number is not in the character table.
    int nProfileIconNum = CharacterTableManager.Instance.CheckTableExist(nProfileNum) ? nProfileNum : DefaultIconTableManager.Instance.GetDefaultIconID;

    CharacterTableManager.CTable nProfileIconTable;
    if (CharacterTableManager.Instance.FindTable(nProfileIconNum, out nProfileIconTable))
    {
      m_Arena_Enemy_Info.wszIconName = nProfileIconTable.IconName;
    }
  }

  public bool FindMonListTeam(System.Guid uid_, out int monID)
  {
    // Searches the current team list by guid. An empty list returns false with id 0.
    monID = 0;
    if (m_vMonList_Team.Count.Equals(0))
      return false;

    for (int i = 0; i < m_vMonList_Team.Count; i++)
    {
      Mon_Info monInfo = m_vMonList_Team[i];
      if (monInfo.guid.Equals(uid_))
      {
        monID = monInfo.nMonID;
        return true;
      }
    }
    return false;
  }

  public bool FindMonListTeam(System.Guid uid_, out Mon_Info monInfo)
  {
    monInfo = new Mon_Info();
    if (m_vMonList_Team.Count.Equals(0))
      return false;

    for (int i = 0; i < m_vMonList_Team.Count; i++)
    {
      if (m_vMonList_Team[i].guid.Equals(uid_))
      {
        monInfo = m_vMonList_Team[i];
        return true;
      }
    }
    return false;
  }

  public bool FindMonListEnemy(System.Guid uid_, out int monID)
  {
    // Same guid search over the enemy list.
    monID = 0;
    if (m_vEnemyMonList.Count.Equals(0))
      return false;

    for (int i = 0; i < m_vEnemyMonList.Count; i++)
    {
      Mon_Info monInfo = m_vEnemyMonList[i];
      if (monInfo.guid.Equals(uid_))
      {
        monID = monInfo.nMonID;
        return true;
      }
    }
    return false;
  }

  public bool Get_Arena_Ranker_List(out List<Arena_Ranker_Info> vArenaRankerList)
  {
    // Returns a new list holding the stored entries.
    vArenaRankerList = new List<Arena_Ranker_Info>();
    vArenaRankerList.AddRange(m_vArenaRankerList);
    return (vArenaRankerList.Count != 0);
  }

  public bool Get_Arena_Ranker_List(int listStart, int listCount, ref List<Arena_Ranker_Info> vArenaRankerList)
  {
    vArenaRankerList.Clear();
    // The count is cut to the entries left after listStart. For example, 100 entries with start 90
    // and count 20 give 10. listStart must be between 0 and the list count.
    int nCount = listCount;
    if (m_vArenaRankerList.Count - listStart < listCount)
      nCount = m_vArenaRankerList.Count - listStart;

    // Replaces the caller's list reference with the new range list after clearing the old one.
    vArenaRankerList = m_vArenaRankerList.GetRange(listStart, nCount);
    return (vArenaRankerList.Count != 0);
  }
  #endregion

  #region Method of Book
  public bool CheckBookNew()
  {
    for (int i = 0; i < m_vBookList.Count; i++)
    {
      if (m_vBookList[i].bIsNew)
        return true;
    }
    return false;
  }

  public bool CheckBookNew(int tableID)
  {
    bool isCheck = m_vBookList.Exists(a => a.bIsNew && a.nMonCode.Equals(tableID));
    return isCheck;
  }

  /// <summary>
  /// Distinct type values that have at least one new book entry, in the order first found.
  /// </summary>
  public List<int> CheckBookGroupTypeNew()
  {
    List<int> typeList = new List<int>();
    for (int i = 0; i < m_vBookList.Count; i++)
    {
      if (m_vBookList[i].bIsNew && !typeList.Contains(m_vBookList[i].nType))
        typeList.Add(m_vBookList[i].nType);
    }
    return typeList;
  }
  #endregion

  public bool CheckRecommendFriendNew()
  {
    // True whenever anyone is waiting, whatever the snapshot holds.
    return m_vRecommend_Friend_Wait_List.Count > 0;
  }

  #region UI Manager

  #region Lobby Method
  public void OpenPrevPanel()
  {
    // Pops panels until it finds one it can reopen. Unhandled types recurse and pop again. An
    // empty stack gives Panel_None, which opens the lobby, so the recursion always ends.
    ClientDataManager.Panel_Type prevPanel = GetPrevPanelPop();
    switch (prevPanel)
    {
      case ClientDataManager.Panel_Type.Panel_GameReady:
        LobbySceneScriptManager.Instance.OpenGameReady(true);
        break;
      case ClientDataManager.Panel_Type.Panel_Dungeon_Select:
        LobbySceneScriptManager.Instance.OpenDungeonSelectManager(true);
        break;
      case ClientDataManager.Panel_Type.Panel_Arena:
      case ClientDataManager.Panel_Type.Panel_Arena_Information:
        LobbySceneScriptManager.Instance.OpenArena(true);
        break;
      case ClientDataManager.Panel_Type.Panel_Expedition:
        LobbySceneScriptManager.Instance.OpenExpedition(true);
        break;
      case ClientDataManager.Panel_Type.Panel_Infinity:
        LobbySceneScriptManager.Instance.OpenInfinity(true);
        break;
      case ClientDataManager.Panel_Type.Panel_EventDungeonSelect:
      case ClientDataManager.Panel_Type.Panel_EventDungeon_BossAttack_LevelSelect:
        LobbySceneScriptManager.Instance.OpenEventDungeon(prevPanel, true);
        break;
      case ClientDataManager.Panel_Type.Panel_None:
      case ClientDataManager.Panel_Type.Panel_Lobby:
        LobbySceneScriptManager.Instance.OpenLobbyManager();
        break;
      default:
        OpenPrevPanel();
        break;
    }
  }
  /// <summary>
  /// 이전 TopPanel 끄기
  /// </summary>
  public void ClosePrevPanel(bool isAddStack = true)
  {
    // Closes the current top panel through its lobby event object. Types not listed close nothing,
    // but are still pushed when isAddStack is true.
    switch (currentTopPanelType)
    {
      case Panel_Type.Panel_Arena:
        LobbySceneScriptManager.Instance.m_ArenaEvent.CloseArena();
        break;
      case Panel_Type.Panel_Book:
        LobbySceneScriptManager.Instance.m_BookEvent.CloseBook();
        break;
      case Panel_Type.Panel_Dungeon_Select:
        LobbySceneScriptManager.Instance.m_DungeonSelectEvent.CloseDungeonSelectManager();
        break;
      case Panel_Type.Panel_Expedition:
        LobbySceneScriptManager.Instance.expeditionEvent.CloseStageSelectExpedition();
        break;
      case Panel_Type.Panel_GameReady:
        LobbySceneScriptManager.Instance.m_GameReadyEvent.CloseGameReady();
        break;
      case Panel_Type.Panel_Infinity:
        LobbySceneScriptManager.Instance.m_InfinityEvent.CloseInfinity();
        break;
      case Panel_Type.Panel_Lobby:
        LobbySceneScriptManager.Instance.m_LobbyEvent.CloseLobbyManager();
        break;
      case Panel_Type.Panel_Mission:
        LobbySceneScriptManager.Instance.m_MissionEvent.CloseMission();
        break;
      case Panel_Type.Panel_Shop:
        LobbySceneScriptManager.Instance.m_ShopEvent.CloseShop();
        break;
      case Panel_Type.Panel_Sleep:
        LobbySceneScriptManager.Instance.m_SleepEvent.CloseSleepEvent();
        break;
      case Panel_Type.Panel_Character:
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.CloseCharacterManager();
        break;
      case Panel_Type.Panel_EventDungeonSelect:
      case Panel_Type.Panel_EventDungeon_BossAttack_LevelSelect:
        LobbySceneScriptManager.Instance.m_EventDungeonSelectEvent.CloseEventDungeonSelect();
        break;
    }
    if (isAddStack)
      panelStack.Push(currentTopPanelType);
  }
  /// <summary>
  /// 이전 PopupPanel 끄기
  /// </summary>
  public void ClosePopupPanel()
  {
    // Popups close without being pushed on the panel stack.
    switch (currentPopupPanelType)
    {
      case Panel_Type.Panel_Mission:
        LobbySceneScriptManager.Instance.m_MissionEvent.CloseMission();
        break;
      case Panel_Type.Panel_Friend:
        LobbySceneScriptManager.Instance.m_FriendEvent.CloseFriend();
        break;
      case Panel_Type.Panel_Mail:
        LobbySceneScriptManager.Instance.m_MailEvent.CloseMail();
        break;
      case Panel_Type.Panel_Attendance:
        LobbySceneScriptManager.Instance.attendanceEvent.ClosePanel();
        break;
      case Panel_Type.Panel_GameMenu:
        LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
        break;
      case Panel_Type.Panel_Option:
        LobbySceneScriptManager.Instance.m_GameOption.CloseUIGameOption();
        break;
      case Panel_Type.Panel_Chat:
        LobbySceneScriptManager.Instance.m_ChatEvent.CloseFrame();
        break;
    }
  }

  public void SetActiveCurrentPanel(bool isSwitch)
  {
    // Shows or hides the current top panel without closing it. The shop is reopened on its current
    // category or closed instead.
    switch (currentTopPanelType)
    {
      case Panel_Type.Panel_Arena:
        LobbySceneScriptManager.Instance.m_ArenaEvent.gameObject.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_Book:
        LobbySceneScriptManager.Instance.m_BookEvent.gameObject.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_Dungeon_Select:
        LobbySceneScriptManager.Instance.m_DungeonSelectEvent.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_Expedition:
        LobbySceneScriptManager.Instance.expeditionEvent.gameObject.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_GameReady:
        LobbySceneScriptManager.Instance.m_GameReadyEvent.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_Infinity:
        LobbySceneScriptManager.Instance.m_InfinityEvent.gameObject.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_Lobby:
        LobbySceneScriptManager.Instance.m_LobbyEvent.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_Shop:
        if (isSwitch)
        {
          LobbySceneScriptManager.Instance.m_ShopEvent.OpenShop(LobbySceneScriptManager.Instance.m_ShopEvent.GetCurrentShopCategory);
        }
        else
        {
          LobbySceneScriptManager.Instance.m_ShopEvent.CloseShop();
        }
        break;
      case Panel_Type.Panel_Sleep:
        LobbySceneScriptManager.Instance.m_SleepEvent.SetActive(isSwitch);
        break;
      case Panel_Type.Panel_Character:
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.SetActive(isSwitch);
        break;
    }
  }
  #endregion

  public void SetNextScene(string nextScene_)
  {
    // Does nothing if the active scene manager already started a load, which prevents a double
    // transition. Scene modes without a manager here skip the guard.
    if (Instance.SelectSceneMode.Equals(SceneMode.Lobby))
    {
      if (LobbySceneScriptManager.Instance.GoNextScene) return;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Dungeon))
    {
      if (DungeonSceneScriptManager.Instance.GoNextScene) return;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Login))
    {
      if (GameLoginScene.Instance.GoNextScene) return;
    }
    sceneName_ = nextScene_;
    // Always goes through the "scene_loading" scene, which reads SceneName for the real target.
    Application.LoadLevelAsync("scene_loading");
    // Marks the active scene manager as loading so later calls return early.
    if (Instance.SelectSceneMode.Equals(SceneMode.Lobby))
    {
      LobbySceneScriptManager.Instance.GoNextScene = true;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Dungeon))
    {
      DungeonSceneScriptManager.Instance.GoNextScene = true;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Login))
    {
      GameLoginScene.Instance.GoNextScene = true;
    }
  }

  public void SetNextScene(string nextScene_, Panel_Type panelType_)
  {
    if (Instance.SelectSceneMode.Equals(SceneMode.Lobby))
    {
      if (LobbySceneScriptManager.Instance.GoNextScene) return;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Dungeon))
    {
      if (DungeonSceneScriptManager.Instance.GoNextScene) return;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Login))
    {
      if (GameLoginScene.Instance.GoNextScene) return;
    }
    sceneName_ = nextScene_;
    // Clears the panel stack and, unless Panel_None is given, seeds it with one panel for
    // OpenPrevPanel to reopen after the scene loads.
    AllReset_PrevPanel_Value();
    if (!panelType_.Equals(Panel_Type.Panel_None))
      SetPrevPanelPushStack(panelType_);
    Application.LoadLevelAsync("scene_loading");
    if (Instance.SelectSceneMode.Equals(SceneMode.Lobby))
    {
      LobbySceneScriptManager.Instance.GoNextScene = true;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Dungeon))
    {
      DungeonSceneScriptManager.Instance.GoNextScene = true;
    }
    else if (Instance.SelectSceneMode.Equals(SceneMode.Login))
    {
      GameLoginScene.Instance.GoNextScene = true;
    }
  }

  #endregion

  public void DestroyMe()
  {
    // Clears the shared instance and nulls the lists. Afterwards Instance returns null, and
    // methods that check their list for null return empty results, while the rest can no longer
    // use their lists.
    instance_ = null;
    teamMemberInfo = null;
    oldGameFriendList = null;
    oldAcceptFriendList = null;
    panelStack = null;
    m_vAllMonList = null;
    m_vMonList = null;
    m_vMonList_Team = null;
    m_vAllMonID_List = null;
    m_vOld_AllMonID_List = null;
    m_vCheckMonID_List = null;

    m_vGearList = null;
    m_vGearID_List = null;
    m_vOld_GearID_List = null;
    m_vCheckGearID_List = null;

    m_vEnemyMonList = null;
    m_vEnemyGearList = null;
    m_vMailList = null;
    m_vGameFriendList = null;
    m_vRecommend_Friend_Wait_List = null;
    m_vRecommend_Friend_Rec_List = null;
    m_vPlayTeamList = null;
    m_vPlayerTeamLifeDamage = null;
    m_vStageClearList = null;
    m_vBookList = null;
    m_vFirstMaxLevelList = null;
    m_Arena_Own_Info = null;
    m_vArenaRankerList = null;
  }
}
