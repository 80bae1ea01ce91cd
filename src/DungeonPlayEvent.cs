/*
 * Drives the in-game battle HUD for a dungeon run. Awake builds one character icon per team slot;
 * after that, each frame advances play time and redraws skill cool-downs, HP bars, the boss gauge
 * and swap cool-downs. OpenDungeonPlay sets a refresh flag, and Update answers it by starting the
 * ResetDungeonPlay coroutine, which shows or hides buttons per stage category, registers auto-mode
 * callbacks and rebuilds the icons; while the flag is set, the button handlers and LateUpdate
 * return early. Once OnLoadComplate passes true, LateUpdate plays the stage-start effects and then
 * marks play as started after a real-time delay. SetGameResult stops the clock and, after any
 * tutorial step, reports the result to the server according to the stage category.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Awake deactivates this component's own GameObject, so Update and LateUpdate stay idle until
/// OpenDungeonPlay turns it back on.
/// </summary>
public class DungeonPlayEvent : MonoBehaviour
{
    // 컨트롤러
    public GameObject controllerGroup;

    // 데미지 텍스트
    public GameObject damageTextGroup;

    // 시작 이펙트
    public GameObject gameStartEffect;

    // 캐릭터 아이콘
    public GameObject characterIcon;

    // 스킬 아이콘
    public SkillIcon_InGame[] skillIconList;

    // 기본 UI 그룹
    public GameObject m_Player_Info;

    // 스킬 UI 그룹
    public GameObject m_Skill_Info;

    // 자동 공격 버튼 (0 : Off, 1 : On)
    public GameObject autoAttackBtn;
    /// <summary>
    /// Filled once from the string table by SetDungeonPlay_TableText on the first Update.
    /// </summary>
    public UILabel autoAttackBtnLb;

    // 자동 공격 활성시 켜지는 이펙트
    public GameObject autoAttackEffect;
    /// <summary>
    /// Runtime instance of autoAttackEffect, created lazily by UpdateAutoAttackBtn under the scene
    /// root. It stays null until that first call, so every member that toggles it checks for null
    /// first.
    /// </summary>
    private GameObject autoEffect;

    // 게임 정지 버튼
    public GameObject gamePauseBtn;

    // 스테이지 구간 표시
    public UILabel stageSectionLb;

    // Boss Gauge Tween
    RandomTweenPosition bossGaugeTween = null;

    // 보스 Gauge ( Boss Stage 한정, 그 외에는 Hide )
    public UISlider m_Boss_Gauge;
    /// <summary>
    /// The boss name label and attribute sprite are filled only by SetBossHP_Bar, from
    /// CharacterManager's boss table entry.
    /// </summary>
    public UILabel m_Boss_Name_Lb;
    /// <summary>
    /// Sprite name comes from CharacterManager.GetCharacterAttributeSpriteName using the boss
    /// table's type.
    /// </summary>
    public UISprite m_Boss_Attribute_Sp;

    /// <summary>
    /// Parent grid for messages created by SetDungeonErrorText. Each call adds a child, and
    /// UIGrid.Reposition lays the children out again.
    /// </summary>
    public GameObject m_Text_Grid;
    /// <summary>
    /// Template cloned for every message. It must have a child named "Text_Lb" carrying a UILabel,
    /// because SetDungeonErrorText looks that child up without a null check.
    /// </summary>
    public GameObject m_Text_Item;

    // 콤보 프레임
    public ComboFrame comboFrame;

    // 출력형으로 알아주세요. PowerUp 프레임
    public PowerUpFrame powerUpFrame;

    // 전투 버프 아이콘 프레임
    public UIAddBattleBuffFrame buffIconFrame;

    // 채팅
    public GameObject chatGroup;
    /// <summary>
    /// UpdateInGameChat writes to this label only for messages whose type is Type_None.
    /// </summary>
    public UILabel chatTextLb;

    // 블러드 이펙트 ( 캐릭터 사망시 )
    public GameObject bloodEffect;
    /// <summary>
    /// Cached in Awake from bloodEffect. Within this class it is only ever cleared again, in
    /// OnDestroy.
    /// </summary>
    TweenAlpha bloodTweenAlpha = null;

    // 타겟 이펙트
    public GameObject targetEffectObj;
    // 액티브 이펙트
    public GameObject activePlayerEffectObj;
    // 방향 이펙트
    public GameObject directionEffectObj;

    // 게임 시작 BGM
    public AudioClip gameStartSoundClip;

    // UI Delay Time
    float m_fStartDelayMaxTime = 2.0f;

    // 적정 그룹 목록
    private List<ClientDataManager.Mon_Info> myTeamList;

    // Character Skill 목록
    private List<SkillTableManager.CTable> m_vSkill_List = null;

    // Skill Name
    CharacterSkillText skillTextPanel = null;

    // UI Table 출력 여부
    private bool m_bIsDungeonPlay_TableText = false;

    // 던전 진입시 초기화 여부
    private bool m_bRefeshDungeonPlay_Info = false;

    // 캐릭터 스왑 체크
    private bool m_bIs_Player_Change = false;

    // 채굴 유저 정보
    List<UICharacterIconInGame> characterIconList = new List<UICharacterIconInGame>();

    #region Play Time

    // Play Time 출력 여부
    private bool m_bStartPlayTime = false;
    /// <summary>
    /// Set true by Update on the first frame GameManager reports the Fight state, and set false by
    /// SetGameResult. The pause and chat buttons ignore clicks while it is false.
    /// </summary>
    public bool StartPlayTime
    {
        get { return m_bStartPlayTime; }
        set { m_bStartPlayTime = value; }
    }

    // Play Time
    private float m_fPlayTime = 0.0f;
    /// <summary>
    /// Seconds of play, summed from Time.deltaTime only while the game is not paused.
    /// SendGameResult truncates it to whole seconds, e.g. 83.9 becomes 83.
    /// </summary>
    public float PlayTime
    {
        get { return m_fPlayTime; }
        set { m_fPlayTime = value; }
    }

    #endregion

    #region Start Delay Time

    // 게임 시작 딜레이 여부
    private bool m_bStartDelay = false;

    // Load Complate
    private bool m_bStartUIDelayTime = false;

    // Play 실행 딜레이 여부
    private bool m_bStartDelayTime = false;
    /// <summary>
    /// Becomes true either at once for a tutorial start or after the start delay has passed.
    /// LateUpdate keeps testing the delay only while this is still false.
    /// </summary>
    public bool StartDelayTime
    {
        get { return m_bStartDelayTime; }
        set { m_bStartDelayTime = value; }
    }

    // Play 실행 딜레이 시작 시간
    private float m_fStartDelayTime;

    #endregion

    #region Game Ending

    // 게임 성공, 실패 여부
    private bool m_bIsGame_Success = false;
    /// <summary>
    /// Set by SetGameResult. SendGameResult reads it to choose result code "1" or "2" and to choose
    /// the step number it reports.
    /// </summary>
    public bool Game_Success
    {
        get { return m_bIsGame_Success; }
        set { m_bIsGame_Success = value; }
    }

    // 게임 신기록 여부
    private bool m_bIsGame_New_Record = false;
    /// <summary>
    /// SetGameResult resets this to false. Only a successful NORMAL stage in SendGameResult can set
    /// it true.
    /// </summary>
    public bool Game_New_Record
    {
        get { return m_bIsGame_New_Record; }
        set { m_bIsGame_New_Record = value; }
    }

    #endregion

    /// <summary>
    /// Creates TeamSlotMax icon clones stacked 130 units apart upward: slot 0 at y 0, slot 1 at y
    /// 130, slot 2 at y 260. Each clone starts hidden and its click goes to OnChangePlayerClick.
    /// characterIconList keeps slot order, and UpdateTeamInfo relies on that order by pairing icon
    /// i with team member i.
    /// </summary>
    void Awake()
    {
        for( int i = 0; i < ClientDataManager.Instance.TeamSlotMax; i++ )
        {
            GameObject obj_      = NGUITools.AddChild( m_Player_Info, characterIcon, true );

            // Names are one-based, so the first slot is "Player_Info_1".
            obj_.name            = string.Format( "Player_Info_{0}", ( i + 1 ).ToString() );
            obj_.transform.localPosition = Vector3.up * 130f * i;

            // The icon prefab must carry both UIEventListener and UICharacterIconInGame; both are
            // used without null checks.
            UIEventListener icon = obj_.GetComponent<UIEventListener>();
            UICharacterIconInGame iconInGame = obj_.GetComponent<UICharacterIconInGame>();
                     
            icon.onClick += OnChangePlayerClick;
            // The icon is added to the list even while hidden, so list indices always match slot
            // indices.
            obj_.SetActive( false );

            characterIconList.Add( iconInGame );
        }

        // The boss gauge must carry a RandomTweenPosition, because BossGaugeTween calls it without
        // a null check.
        bossGaugeTween = m_Boss_Gauge.gameObject.GetComponent< RandomTweenPosition >();

        bloodTweenAlpha = bloodEffect.GetComponent< TweenAlpha >();
        // The blood overlay starts hidden; OnBlood toggles it afterwards.
        bloodEffect.SetActive( false );

        // Deactivating here means nothing updates until OpenDungeonPlay calls
        // gameObject.SetActive(true).
        this.gameObject.SetActive( false );
    }

    /// <summary>
    /// The order is: one-time label text, the pending refresh, play-time bookkeeping, then the
    /// per-frame display refreshes.
    /// </summary>
    void Update()
    {
        // Dungeon Play Table 초기화
        SetDungeonPlay_TableText();

        // Dungeon Play Team Refresh
        if( m_bRefeshDungeonPlay_Info )
        {
            // The flag is cleared right after the coroutine is started, so each OpenDungeonPlay
            // starts exactly one reset. The coroutine may still be waiting on an arena or
            // expedition event after the flag is already false. Resetting Time.timeScale to 1
            // undoes the 0 that OnGamePauseBtn sets; within this class, this is the only place it
            // is restored.
            StartCoroutine( "ResetDungeonPlay" );
            m_bRefeshDungeonPlay_Info = false;

            // 타임 스케일 원상 복구
            Time.timeScale = 1.0f;
        }

        // 플레이 시작
        if( !m_bStartPlayTime && GameManager.Instance.GetState( GameManager.State.Fight ) )
        {
            // Runs once per fight: the timer starts from zero on the first Fight frame and stays
            // running until SetGameResult clears m_bStartPlayTime.
            m_bStartPlayTime = true;
            m_fPlayTime = 0.0f;
        }

        // Play Time 체크
        if( m_bStartPlayTime && !GameManager.Instance.GamePause )
            m_fPlayTime += Time.deltaTime;

        // Player Skill 쿨타임 갱신
        UpdateSkillCoolTime();

        // Player Gauge Update
        UpdatePlayerGauge();

        // Boss Gauge Update
        UpdateBossGauge();

        // Change Player Cool Time Update
        UpdatePlayerCoolTime();
    }

    /// <summary>
    /// Runs only while visible, once the dungeon UI table is loaded, and when no refresh is
    /// pending. It handles the one-shot start action triggered by OnLoadComplate, then the timed
    /// start delay.
    /// </summary>
    void LateUpdate()
    {
        // Active 상태가 true = 나옴, false = 화면에서 사라짐 
        if( gameObject.activeInHierarchy == false )
            return;

        // 던전 테이블이 아직 로드되지 않았을 시
        if( ClientDataManager.Instance.Check_Load_Table_Dungeon_UI() == false )
            return;

        // 그룹 초기화가 마무리될 시 무시
        if( m_bRefeshDungeonPlay_Info == true )
            return;

        // Game Start Action
        if( m_bStartUIDelayTime == true )
        {
            // Start effects, panels and sounds play only on step 1. On later steps the flags below
            // still advance and SectionActive is still called, but with no effects.
            if( StageManager.Instance.StageCurStep.Equals( 1 ) )
            {
                GameObject obj_ = null;
                // Categories not listed here get no effects, but they still go through the shared
                // flag and timestamp code after the switch.
                switch( StageManager.Instance.stageTable.category )
                {
                    // The tutorial uses no gameStartEffect, power-up or auto button. It sets
                    // m_bStartDelayTime at once, so the timed delay block below never fires for
                    // it, and it returns before the shared reset code, doing its own flag handling
                    // instead.
                    case StageTableManager.Category.TUTORIAL:                       // Tutorial Stage
                        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Adventure_Start;

                        // Target, Direction Effect
                        if( targetEffectObj != null )
                            GameObject.Instantiate( targetEffectObj );

                        if( directionEffectObj != null )
                            GameObject.Instantiate( directionEffectObj );

                        // BGM Start
                        if( gameStartSoundClip != null )
                            NGUITools.PlaySound( gameStartSoundClip );

                        // Clearing the trigger makes this block run once. m_bStartDelay is set,
                        // but because m_bStartDelayTime is already true, the delay check below
                        // never passes.
                        m_bStartUIDelayTime = false;
                        m_bStartDelay = true;

                        // Start Tutorial Check StageAction Programmable 처리
                        if( TutorialManager.Instance.CheckTutorialProgress )
                            TutorialManager.Instance.CheckTutorial();

                        // 게임 플레이
                        m_bStartDelayTime = true;

                        // Stage Section Active
                        GameManager.Instance.SectionActive();

                        // Returning skips both the real-time timestamp and the delay check for
                        // this frame.
                        return;

                    // NORMAL plays the start effect under the scene root, sets the Adventure_Start
                    // top panel, spawns the target and direction effects, plays the BGM,
                    // initialises power-up and creates or refreshes the auto-attack effect.
                    case StageTableManager.Category.NORMAL :                        // Main Stage
                        if( gameStartEffect != null )
                            obj_ = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, gameStartEffect );

                        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Adventure_Start;

                        // Target, Direction Effect
                        if( targetEffectObj != null )
                            GameObject.Instantiate( targetEffectObj );

                        if( directionEffectObj != null )
                            GameObject.Instantiate( directionEffectObj );

                        // BGM Start
                        if( gameStartSoundClip != null )
                            NGUITools.PlaySound( gameStartSoundClip );

                        // Power Up Button
                        InitPowerUp();

                        // Auto Attack Btn 출력
                        UpdateAutoAttackBtn();
                        break;

                    // INFINITE runs the same sequence as NORMAL.
                    case StageTableManager.Category.INFINITE :                      // Infinite Stage
                        if( gameStartEffect != null )
                            obj_ = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, gameStartEffect );

                        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Adventure_Start;

                        // Target, Direction Effect
                        if( targetEffectObj != null )
                            GameObject.Instantiate( targetEffectObj );

                        if( directionEffectObj != null )
                            GameObject.Instantiate( directionEffectObj );                            

                        // BGM Start
                        if( gameStartSoundClip != null )
                            NGUITools.PlaySound( gameStartSoundClip );

                        // Power Up Button
                        InitPowerUp();

                        // Auto Attack Btn 출력
                        UpdateAutoAttackBtn();
                        break;
                    // Both arena categories use the Battle_Start panel and spawn
                    // activePlayerEffectObj instead of the direction effect. They do not
                    // initialise power-up or the auto button.
                    case StageTableManager.Category.PVP33 :                         // Arena Stage
                    case StageTableManager.Category.PVP_TEST :                      // Arena Test Stage
                        if( gameStartEffect != null )
                            obj_ = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, gameStartEffect );

                        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Battle_Start;

                        // Target, Direction Effect
                        if( targetEffectObj != null )
                            GameObject.Instantiate( targetEffectObj );

                        if( activePlayerEffectObj != null )
                            GameObject.Instantiate( activePlayerEffectObj );

                        // BGM Start
                        if( gameStartSoundClip != null )
                            NGUITools.PlaySound( gameStartSoundClip );
                        break;

                    // EXPEDITION only plays the start effect, sets the Battle_Start panel and
                    // plays the BGM.
                    case StageTableManager.Category.EXPEDITION :
                        if( gameStartEffect != null )
                            obj_ = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, gameStartEffect );

                        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Battle_Start;

                        // BGM Start
                        if( gameStartSoundClip != null )
                            NGUITools.PlaySound( gameStartSoundClip );
                        break;

                    // TIME_ATTACK also calls SetTime(true) on the time-attack event and
                    // initialises power-up. It spawns no target or direction effect and does not
                    // touch the auto button.
                    case StageTableManager.Category.TIME_ATTACK :                   // Time Attack Stage
                        if( gameStartEffect != null )
                            obj_ = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, gameStartEffect );

                        DungeonSceneScriptManager.Instance.m_TimeAttackEvent.SetTime( true );

                        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Battle_Start;

                        // BGM Start
                        if( gameStartSoundClip != null )
                            NGUITools.PlaySound( gameStartSoundClip );

                        // Power Up Button
                        InitPowerUp();
                        break;

                    // BOSS_ATTACK matches NORMAL apart from using the Battle_Start panel.
                    case StageTableManager.Category.BOSS_ATTACK :                   // Boss Attack Stage
                        if( gameStartEffect != null )
                            obj_ = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, gameStartEffect );

                        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Battle_Start;

                        // Target, Direction Effect
                        if( targetEffectObj != null )
                            GameObject.Instantiate( targetEffectObj );

                        if( directionEffectObj != null )
                            GameObject.Instantiate( directionEffectObj ); 

                        // BGM Start
                        if( gameStartSoundClip != null )
                            NGUITools.PlaySound( gameStartSoundClip );

                        // Power Up Button
                        InitPowerUp();

                        // Auto Attack Btn 출력
                        UpdateAutoAttackBtn();
                        break;

                }
            }

            // Shared start for every non-tutorial category. The timestamp uses
            // realtimeSinceStartup, so the delay runs even while Time.timeScale is 0. Example:
            // stamped at 10.0 with a maximum of 2.0, the delay block fires on the first LateUpdate
            // after 12.0.
            m_bStartUIDelayTime = false;
            m_bStartDelay = true;
            m_fStartDelayTime = Time.realtimeSinceStartup;

            // Stage Section Active
            GameManager.Instance.SectionActive();
        }

        // Start Delay Time
        if( m_bStartDelay && 
            !m_bStartDelayTime && 
            Time.realtimeSinceStartup - m_fStartDelayTime > m_fStartDelayMaxTime )
        {
            // Check Programmable 정보
            if( TutorialManager.Instance.CheckTutorialProgress )
                TutorialManager.Instance.CheckTutorial();

            // Within this class only the StartDelayTime setter can clear this again, so the
            // tutorial check above runs once per start.
            m_bStartDelayTime = true;
        }
    }

    // Dungeon Play Table 초기화
    void SetDungeonPlay_TableText()
    {
        // Guards the one-time label setup so it runs only on the first Update of this component.
        if( m_bIsDungeonPlay_TableText == true )
            return;

        m_bIsDungeonPlay_TableText = true;

        // 자동 진행 버튼
        autoAttackBtnLb.text = MagiStringUtil.GetString( 1119007 );
    }

    /// <summary>
    /// Starts the stage BGM in any case. Only a true argument arms the start action in LateUpdate;
    /// false disarms it.
    /// </summary>
    public void OnLoadComplate( bool complate_ )
    {
        StageManager.Instance.BGM_Start();
        m_bStartUIDelayTime = complate_;
    }

    /// <summary>
    /// Hides the auto button first, then sets button visibility by category. For the arena and
    /// expedition categories it waits frame by frame until the scene manager's event object exists,
    /// then opens it. After that it hides all skill icons, registers the auto skill and auto swap
    /// callbacks, initialises the buff frame and refreshes the character info, which restarts skill
    /// icon setup.
    /// </summary>
    IEnumerator ResetDungeonPlay()
    {
        // 기본 화면 출력 여부
        autoAttackBtn.SetActive( false );

        // An unlisted category leaves every control except the auto button as it was.
        switch( StageManager.Instance.stageTable.category )
        {
            // The tutorial hides pause, chat and auto, but shows the section label and the player
            // icons.
            case StageTableManager.Category.TUTORIAL :                      // Tutorial
                gamePauseBtn.SetActive( false );                        // Game Pause Button
                chatGroup.SetActive( false );                           // Chat Btn
                autoAttackBtn.SetActive( false );                       // Auto Attack Button

                // Stage Section Text 출력
                stageSectionLb.gameObject.SetActive( true );

                // Character Test Btn 기능
                m_Player_Info.SetActive( true );                        // Player Btn
                break;
        
            // NORMAL shows pause, chat, auto, the section label and the player icons.
            case StageTableManager.Category.NORMAL :                        // Normal
                gamePauseBtn.SetActive( true );                         // Game Pause Button
                chatGroup.SetActive( true );                            // Chat Btn
                autoAttackBtn.SetActive( true );                        // Auto Attack Button

                // Stage Section Text 출력
                stageSectionLb.gameObject.SetActive( true );

                // Character Test Btn 기능
                m_Player_Info.SetActive( true );                        // Player Btn
                break;

            // TIME_ATTACK shows pause, the section label and the player icons, but hides chat and
            // auto.
            case StageTableManager.Category.TIME_ATTACK :                   // Time Attack
                gamePauseBtn.SetActive( true );                         // Game Pause Button
                chatGroup.SetActive( false );                           // Chat Btn
                autoAttackBtn.SetActive( false );                       // Auto Attack Btn

                // Stage Step, Section Text 출력 여부
                stageSectionLb.gameObject.SetActive( true );

                // Character Test Btn 기능
                m_Player_Info.SetActive( true );
                break;

            // BOSS_ATTACK shows the same set as NORMAL.
            case StageTableManager.Category.BOSS_ATTACK :                   // Boss Attack
                gamePauseBtn.SetActive( true );                         // Game Pause Button
                chatGroup.SetActive( true );                            // Chat Btn
                autoAttackBtn.SetActive( true );                        // Auto Attack Button

                // Stage Step, Section Text 출력 여부
                stageSectionLb.gameObject.SetActive( true );

                // Character Test Btn 기능
                m_Player_Info.SetActive( true );
                break;

            // INFINITE shows the same set as NORMAL.
            case StageTableManager.Category.INFINITE :                      // Infinite Mode
                gamePauseBtn.SetActive( true );                         // Game Pause Button
                chatGroup.SetActive( true );                            // Chat Btn
                autoAttackBtn.SetActive( true );                        // Auto Attack Button

                // Stage Section Text 출력 여부
                stageSectionLb.gameObject.SetActive( true );

                // Character Test Btn 기능
                m_Player_Info.SetActive( true );                        // Player Btn
                break;

            // The arena categories hide pause, chat, auto, the section label and the player icons,
            // then hand the display to the arena play event.
            case StageTableManager.Category.PVP33 :
                gamePauseBtn.SetActive( false );                        // Game Pause Button
                chatGroup.SetActive( false );                           // Chat Btn
                autoAttackBtn.SetActive( false );                       // Auto Attack Button

                // Stage Section Text 숨김
                stageSectionLb.gameObject.SetActive( false );

                // Character Test Btn 기능
                m_Player_Info.SetActive( false );                       // Player Btn

                // Yields one frame per check. If the event is never assigned, the coroutine waits
                // forever and the skill icon, callback and refresh steps below never run.
                while( DungeonSceneScriptManager.Instance.m_ArenaPlayEvent == null )
                    yield return null;

                DungeonSceneScriptManager.Instance.m_ArenaPlayEvent.OpenArenaPlay();
                break;

            case StageTableManager.Category.PVP_TEST :
                gamePauseBtn.SetActive( false );                        // Game Pause Button
                chatGroup.SetActive( false );                           // Chat Btn
                autoAttackBtn.SetActive( false );                       // Auto Attack Button

                // Stage Section Text 숨김
                stageSectionLb.gameObject.SetActive( false );           

                // Character Test Btn 기능
                m_Player_Info.SetActive( false );                       // Player Btn

                while( DungeonSceneScriptManager.Instance.m_ArenaPlayEvent == null )
                    yield return null;

                DungeonSceneScriptManager.Instance.m_ArenaPlayEvent.OpenArenaPlay();
                break;

            case StageTableManager.Category.EXPEDITION :
                gamePauseBtn.SetActive( false );                        // Game Pause Button
                chatGroup.SetActive( false );                           // Chat Btn
                autoAttackBtn.SetActive( false );                       // Auto Attack Button

                // Stage Section Text 숨김
                stageSectionLb.gameObject.SetActive( false );

                // Character Test Btn 기능
                m_Player_Info.SetActive( false );                       // Player Btn

                // Same wait-then-open pattern as the arena, using the expedition play event.
                while( DungeonSceneScriptManager.Instance.m_ExpeditionPlayEvent == null )
                    yield return null;

                DungeonSceneScriptManager.Instance.m_ExpeditionPlayEvent.OpenExpeditionPlay();
                break;
        }
        
        // 캐릭터 아이콘 초기화
        for( int i = 0; i < skillIconList.Length; i++ )
            skillIconList[ i ].gameObject.SetActive( false );

        // Reset Skill
        CharacterManager.Instance.SetAuto_UseSkillActivePlayerCB( Auto_UseSkillActivePlayerCB );

        // Reset ChangePlayer
        CharacterManager.Instance.SetAuto_ChangeActivePlayerCB( Auto_ChangeActivePlayerCB );

        // Add Battle Buff Init
        if( buffIconFrame != null )
            buffIconFrame.Init();

        // 출전 정보
        RefreshCharacterInfo();
    }

    // 게임이 처음 시작될 시( 던전 )
    public void OpenDungeonPlay()
    {
        // A fresh list is made on each call. If GetMyTeamList fails, the method returns before
        // anything else, so the HUD stays inactive and no refresh is queued.
        myTeamList   = new List<ClientDataManager.Mon_Info>();
        
        // UpdateTeamInfo runs before the duplicate check, so team icons refresh even when a
        // refresh is already pending.
        if( ClientDataManager.Instance.GetMyTeamList( ref myTeamList ) == false )
            return;

        // 팀 초기화
        UpdateTeamInfo();

        // Check Test
        if( m_bRefeshDungeonPlay_Info == true )
            return;
        
        // 초기화
        m_bRefeshDungeonPlay_Info = true;

        // 초기화가 마음에 안들땐 Update메소드에 보면 'bool m_bRefeshDungeonPlay_Info' 참고

        // 채팅 정보가 있다면
        UIMessage chat_Msg;
        // Seeds the in-game chat label with the chat event's last message, if there is one.
        if ( DungeonSceneScriptManager.Instance.m_ChatEvent != null && 
             DungeonSceneScriptManager.Instance.m_ChatEvent.GetLastMessage( out chat_Msg ))
        {
            UpdateInGameChat( chat_Msg );
        }

        // Dundeon Play UI Active
        gameObject.SetActive( true );
    }

    // Dungeon Play Active
    public void SetActive( bool isSwitch )
    {
        // Shows or hides the controller and damage text. When showing, the auto effect follows
        // ClientDataManager.Auto_Play; when hiding, it is forced off. The power-up frame follows
        // isSwitch.
        controllerGroup.SetActive( isSwitch );
        damageTextGroup.SetActive( isSwitch );

		// Hiding also closes the chat frame when one exists.
		if( !isSwitch && DungeonSceneScriptManager.Instance.m_ChatEvent != null )
			DungeonSceneScriptManager.Instance.m_ChatEvent.CloseFrame();

        // Auto Effect Play
        if( autoEffect != null )
            autoEffect.SetActive( isSwitch ? ClientDataManager.Instance.Auto_Play : isSwitch );

        // PowerUp Frame Active
        if( powerUpFrame != null )
            powerUpFrame.SetActive( isSwitch );

        // Game 모드에 따른 정보
        switch(ClientDataManager.Instance.SelectGameMode )
        {
            // The per-mode panel is chosen by SelectGameMode, not by the stage category. Modes not
            // listed only change the shared elements above.
            case ClientDataManager.GameMode.TimeAttackMode :
                DungeonSceneScriptManager.Instance.m_TimeAttackEvent.SetActive( isSwitch );
                break;

            case ClientDataManager.GameMode.BossAttackMode :
                DungeonSceneScriptManager.Instance.m_BossAttackEvent.SetActive( isSwitch );
                break;
 
            case ClientDataManager.GameMode.ExpeditionMode :
                DungeonSceneScriptManager.Instance.m_ExpeditionPlayEvent.SetActive( isSwitch );
                break;

            case ClientDataManager.GameMode.ArenaMode :
                DungeonSceneScriptManager.Instance.m_ArenaPlayEvent.SetActive( isSwitch );
                break;
        }
    }

    #region UI Button Command

    // 게임 일시 정지 버튼
    public void OnGamePauseBtn()
    {
        // Ignored during a refresh, before play time has started, and during a tutorial. Otherwise
        // it sets Time.timeScale to 0 and opens the pause panel.
        if( m_bRefeshDungeonPlay_Info == true )
            return;

        if( m_bStartPlayTime == false )
            return;

        // Tutorial State
        if( TutorialManager.Instance.CheckTutorialProgress == true )
            return;

        // Time Scale 정지
        Time.timeScale = 0.0f;

        // 게임 일시 정지 패널 출력
        DungeonSceneScriptManager.Instance.m_GamePauseEvent.OpenGamePauseManager();
    }

    // 자동 공격 버튼
    public void OnAutoAttackBtn()
    {
        // Dungeon Play에서 필요한 정보를 갱신중이라면
        if( m_bRefeshDungeonPlay_Info == true )
            return;

        // Tutorial State
        if( TutorialManager.Instance.CheckTutorialProgress == true &&
            TutorialManager.Instance.CheckSelectEventSequence() == true )
        {
            // A pending tutorial selection sequence is cleared before Auto_Play is toggled.
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        // Auto Play
        ClientDataManager.Instance.Auto_Play = !ClientDataManager.Instance.Auto_Play;

        // Auto Play Auto Attack Btn
        UpdateAutoAttackBtn();
    }

    // 자동 공격 버튼 갱신
    void UpdateAutoAttackBtn()
    {
        // Auto_Play is read once. The effect is either created or toggled to match it.
        bool isAuto = ClientDataManager.Instance.Auto_Play;

        // Effect가 출력되지 않은 상태라면
        if( autoEffect == null )
        {
            if( autoAttackEffect != null )
            {
                // Creates the effect only the first time, when a prefab is assigned.
                autoEffect = Instantiate( autoAttackEffect ) as GameObject;

                // Setting transform.parent directly keeps the world transform, so the prefab's
                // local scale and position are copied again afterwards.
                autoEffect.transform.parent           = DungeonSceneScriptManager.Instance.m_Root.transform;

                autoEffect.transform.localScale       = autoAttackEffect.transform.localScale;
                autoEffect.transform.localPosition    = autoAttackEffect.transform.localPosition;

                // The new effect starts in the current auto state.
                autoEffect.SetActive( isAuto );
            }
        }
        else
        {
            // 켜졌다 꺼졌다 반복
            // 1. 옵션 선택
            // 1. 자동 버튼
            autoEffect.SetActive( isAuto );
        }
    }

    // 던전에서 사용하는 버튼 의 설정 상태 Check
    public void SetActive_GameOption( bool bShow )
    {
        // auto play on/off에 부가적인 옵션이 있다면
        if( autoEffect != null )
            autoEffect.SetActive( bShow );

        // PowerUp Frame Active
        if( powerUpFrame != null )
            powerUpFrame.SetActive( bShow );

        // 게임 정지 버튼
        gamePauseBtn.SetActive( bShow );

        // 채티 버튼
        chatGroup.SetActive( bShow );
                                
        // Auto Attack Button
        autoAttackBtn.SetActive( bShow );

        // Message 박스 출력 절대 금지
        if( bShow == false )
            DungeonSceneScriptManager.Instance.m_MessageBoxEvent.ClosePanel();
    }

    // 게임 결과
    public void SetGameResult( bool bSuccess )
    {
        // Mobile Vibration
        MagiPlugin.SetVibration( 500 );

        // 게임 플레이 시간 정지
        m_bStartPlayTime    = false;

        // 게임 결과
        m_bIsGame_Success   = bSuccess;
        // Cleared so a previous run's record flag does not carry over into this result.
        m_bIsGame_New_Record = false;

        // Player DPS Check
        if( DungeonTestManager.Instance != null )
            DungeonTestManager.Instance.PrintCumulativeDamage();

        // 튜토리얼 진행 중이라면 로직 Check
        if( TutorialManager.Instance.CheckTutorialProgress )
        {
            // In a tutorial the server report is deferred to TutorialGameResult, and returning
            // here stops it from being sent twice.
            StartCoroutine( "TutorialGameResult" );
            return;
        }

        // 게임 성공에 따른 서버 처리
        SendGameResult();
    }

    // Check Tutorial Programmable
    IEnumerator TutorialGameResult()
    {
        // Passes the result to the tutorial, then waits one frame at a time while the tutorial
        // reports an ongoing situation.
        TutorialManager.Instance.CheckTutorial( m_bIsGame_Success );

        while( TutorialManager.Instance.CheckTutorialSituation )
            yield return null;

        // Reached only after the tutorial situation has ended.
        SendGameResult();
    }

    /// <summary>
    /// Sends the result according to the stage category. Time is play time truncated to whole
    /// seconds, and the result code is "1" for success and "2" for failure. Unlisted categories
    /// send nothing.
    /// </summary>
    void SendGameResult()
    {
        int time = 0;

        switch( StageManager.Instance.stageTable.category )
        {
            case StageTableManager.Category.PVP33 :
                // For example, 95.7 seconds of play is sent as 95.
                time = (int) m_fPlayTime;

                DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendArenaComplete( m_bIsGame_Success ? "1" : "2",
                                                                                           time,
                                                                                           ClientDataManager.Instance.GetPlayTeamMonID,
                                                                                           false );
                break;

            case StageTableManager.Category.EXPEDITION :
                // The expedition flag is set before the request is sent.
                ClientDataManager.Instance.ExpeditionInfoCheck = true;
                time = (int) m_fPlayTime;

                DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendExpeditionComplate( m_bIsGame_Success ? "1" : "2", time );
                break;

            case StageTableManager.Category.INFINITE :
                time = ( int ) m_fPlayTime;

                // The reported step is StageMaxStep + 1 on success and StageCurStep on failure.
                // For example, with a maximum of 5 and the current step at 3, success sends 6 and
                // failure sends 3.
                DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendInfinityComplete( StageManager.Instance.CurrentStageID,
                                                                                              m_bIsGame_Success ? StageManager.Instance.StageMaxStep + 1 : StageManager.Instance.StageCurStep,
                                                                                              time,
                                                                                              ClientDataManager.Instance.GetPlayTeamMonID );
                break;

            case StageTableManager.Category.NORMAL :
                time = ( int ) m_fPlayTime;

                // 게임 성공시, 스테이지 탐색 시간 갱신
                if( m_bIsGame_Success == true )
                {
                    // A stored clear time greater than or equal to the new time counts as a new
                    // record, so ties count. Stored 120 with a run of 120 saves 120 and keeps
                    // isGroupReward; stored 100 with a run of 120 changes nothing. A first clear
                    // is saved with isGroupReward false.
                    ClientDataManager.Stage_Clear_Info stageInfo;

                    // 기존의 Stage Info가 있다면
                    if( ClientDataManager.Instance.FindStage_Info( StageManager.Instance.CurrentStageID, out stageInfo ))
                    {
                        // 플레이 타임이 기존것 보다 좋다면
                        if( stageInfo.nClearTime >= time )
                        {
                            m_bIsGame_New_Record = true;
                            ClientDataManager.Instance.Add_Stage_Clear_Info( StageManager.Instance.CurrentStageID, time, stageInfo.isGroupReward );
                        }
                    }
                    // 기존의 스테이지 정보가 없다면
                    else
                    {
                        m_bIsGame_New_Record = true;
                        ClientDataManager.Instance.Add_Stage_Clear_Info( StageManager.Instance.CurrentStageID, time, false );
                    }
                }

                // In a tutorial, success sends StageMaxStep + 1 and failure only opens the game
                // clear frame without a server call. Outside a tutorial, the step rule is the same
                // as for INFINITE.
                if( TutorialManager.Instance.CheckTutorialProgress )
                {
                    if( m_bIsGame_Success == true )
                    {
                        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendAdventureComplete( StageManager.Instance.CurrentStageID,
                                                                                                       StageManager.Instance.StageMaxStep + 1,
                                                                                                       time,
                                                                                                       ClientDataManager.Instance.GetPlayTeamMonID );
                    }
                    else
                    {
                        DungeonSceneScriptManager.Instance.m_GameClearEvent.OpenFrame();
                    }
                }
                else
                {
                    DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendAdventureComplete( StageManager.Instance.CurrentStageID,
                                                                                                   m_bIsGame_Success ? StageManager.Instance.StageMaxStep + 1 : StageManager.Instance.StageCurStep,
                                                                                                   time,
                                                                                                   ClientDataManager.Instance.GetPlayTeamMonID );
                }
                break;

            // TIME_ATTACK sends neither a time nor a result code.
            case StageTableManager.Category.TIME_ATTACK :
                DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendTimeAttackClear();
                break;

            case StageTableManager.Category.BOSS_ATTACK :
                // BOSS_ATTACK sends the result code and whole seconds.
                time = (int) m_fPlayTime;
                DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendBossAttackClear( m_bIsGame_Success ? "1" : "2", time );
                break;
        }
    }

    // Player Skill 처리
    IEnumerator SetPlayer_SkillBtn()
    {
        // Yields one frame at a time until the active player has a skill table.
        // RefreshCharacterInfo starts this only when ActivePlayer is non-null.
        while( CharacterManager.Instance.ActivePlayer.skillTable == null )
            yield return null;

        // Every later skill lookup by slot index, in UseSkillBtn and UpdateSkillCoolTime, goes
        // through this list.
        m_vSkill_List = CharacterManager.Instance.ActivePlayer.skillTable;

        float coolTime = 0.0f;

        // Icons past the skill count are hidden. With 3 skills and 4 icons, icon 3 is hidden.
        for( int i = 0; i < skillIconList.Length; i++ )
        {
            // 스킬의 개수가 없다면
            if( m_vSkill_List.Count <= i )
            {
                skillIconList[ i ].gameObject.SetActive( false );
            }
            // 스킬이 존재한다면
            else
            {
                // Skill Icon
                skillIconList[ i ].skillIconSp.spriteName = m_vSkill_List[ i ].skillIcon;

                // All four button state sprites are set to the same icon, so hovering, pressing or
                // disabling the button does not swap in another image.
                UIButton skillButton = skillIconList[ i ].gameObject.GetComponent< UIButton >();
                skillButton.normalSprite     = m_vSkill_List[ i ].skillIcon;
                skillButton.hoverSprite      = m_vSkill_List[ i ].skillIcon;
                skillButton.pressedSprite    = m_vSkill_List[ i ].skillIcon;
                skillButton.disabledSprite   = m_vSkill_List[ i ].skillIcon;

                // Skill Info
                skillIconList[ i ].SkillInfo = m_vSkill_List[ i ];

                // Check Skill Cool Time Status
                if( GameManager.Instance.GetSkillCoolNormalizedTime( out coolTime, m_vSkill_List[i].id ))
                {
                    // SKill Cool Time Check
                    skillIconList[ i ].skillCoolTimeLb.text = string.Format( "{0}", (int) m_vSkill_List[ i ].coolTime  );
                    // A skill already cooling shows its full cool time in whole seconds at once;
                    // UpdateSkillCoolTime overwrites this on later frames.
                    skillIconList[ i ].SetSkillCoolTime( true );
                }

                skillIconList[ i ].gameObject.SetActive( true );
            }
        }
    }

    // 실패 언어표
    public void SetDungeonErrorText( int textID_ )
    {
        // Clones the template under the grid, sets the text from the string table by ID, activates
        // it, then lets the grid lay it out. This class never removes these messages.
        GameObject obj = NGUITools.AddChild( m_Text_Grid, m_Text_Item );
        UILabel newText = obj.transform.FindChild("Text_Lb").GetComponent<UILabel>();

        newText.text = MagiStringUtil.GetString( textID_ );
        obj.SetActive( true );

        // Reposition is needed so that the newly added child is placed in the grid layout.
        m_Text_Grid.GetComponent<UIGrid>().Reposition();
    }

    // 스킬 사용
    void UseSkillBtn( int nIndex )
    {
        // The index must be within the cached skill list. If InstantlySkill refuses the skill, an
        // error message is shown and the camera is not touched; otherwise a non-zero
        // directingCameraValue zooms the camera by that value.
        if( m_vSkill_List != null &&
           m_vSkill_List.Count > nIndex &&
           m_vSkill_List[ nIndex ] != null )
        {
            // 스킬 발동
            Character m_Player = CharacterManager.Instance.ActivePlayer;

            // 스킬 사용 ID 전송
            if( m_Player.InstantlySkill( m_vSkill_List[ nIndex ].id ) == false )
            {
                // The skill did not fire, so the method stops before any camera zoom.
                SetDungeonErrorText( 10001000 );
                return;
            }

            // 사용 가능 카메라라면
            if( !m_vSkill_List[ nIndex ].directingCameraValue.Equals( 0.0f ) )
                DungeonSceneScriptManager.Instance.magiCamera.SetCameraZoom( m_vSkill_List[ nIndex ].directingCameraValue );
        }
    }

    // 스킬 쿨타임
    public void SetCurrentSkillCoolTime( int skillTableID )
    {
        if( m_vSkill_List == null )
            return;

        for( int i = 0; i < m_vSkill_List.Count; i++ )
            if( m_vSkill_List[ i ].id == skillTableID )
                break;
    }

    // Auto Mode(Skill)
    private void Auto_UseSkillActivePlayerCB( int skillTableID )
    {
        // Registered with CharacterManager in ResetDungeonPlay. It maps a skill ID to its slot and
        // shows the reserve text there; an ID not in the list does nothing.
        if( m_vSkill_List == null )
            return;

        for( int i = 0; i < m_vSkill_List.Count; i++ )
        {
            if( m_vSkill_List[ i ].id == skillTableID )
            {
                // Only the first matching slot is marked.
                SetUseSkillReserveText( i );
                break;
            }
        }
    }

    // 예약어 텍스트 출력
    void SetUseSkillReserveText( int nIndex )
    {
        // Fills the cool-down sprite completely and replaces the label. On the next frame,
        // UpdateSkillCoolTime rewrites the sprite, and it rewrites the label when the skill is not
        // cooling or still has seconds left.
        skillIconList[ nIndex ].skillCoolTimeSp.fillAmount = 1.0f;
        skillIconList[ nIndex ].skillCoolTimeLb.text       = MagiStringUtil.GetString( 1107003 );
    }
    
    // 캐릭터 Swap 체인지 쿨타임
    void UpdatePlayerCoolTime()
    {
        // The swap cool-down spans 1.5 seconds, and the remaining time is clamped to the range 0
        // to 1.5. If GetChangeActivePlayerStartTime returns 0.5, the remaining time is 1.0, the
        // fill is 1 - 1.0/1.5 = 0.33 and the label is "2". At 1.2 the remaining time is 0.3, the
        // fill is 0.8 and the label is "1". At 1.5 or more the icon is cleared and its check flag
        // turned off.
        float changePlayerCoolTime = Mathf.Clamp( 1.5f - GameManager.Instance.GetChangeActivePlayerStartTime, 0, 1.5f );
        // Only icons flagged by a swap show the cool-down. The flag stays on until the remaining
        // time reaches 0.
        for( int i = 0; i < characterIconList.Count; i++ )
        {
            // Change 했을 쿨타임 체크
            if( characterIconList[i].ChangeCoolTimeCheck )
            {
                // 쿨타임 시간 체크
                if( changePlayerCoolTime > 0 )
                {
                    // Fill Amount
                    characterIconList[ i ].m_CoolTime_Sp.fillAmount = 1.0f - Mathf.Clamp( changePlayerCoolTime / 1.5f, 0, 1 );

                    // Text
                    characterIconList[ i ].m_CoolTime_Lb.text       = ( (int) changePlayerCoolTime + 1 ).ToString();
                }
                else
                {
                    // Fll Amoutn
                    characterIconList[ i ].m_CoolTime_Sp.fillAmount = 0;

                    // Text
                    characterIconList[ i ].m_CoolTime_Lb.text       = string.Empty;

                    // Cool Time Check
                    characterIconList[ i ].ChangeCoolTimeCheck      = false;
                }
            }
        }
    }

    // 스킬 쿨타임 표시
    void UpdateSkillCoolTime()
    {
        // The list stays null until SetPlayer_SkillBtn first runs, so nothing is drawn before
        // that.
        if( m_vSkill_List == null )
            return;

        float coolTime = 0.0f;
        int coolTime_Int = 0;

        // skillIconList is indexed by the same i, so the skill list must not be longer than
        // skillIconList. While a skill is cooling, the fill is 1 minus the normalized value, so
        // 0.25 gives 0.75.
        for( int i = 0; i < m_vSkill_List.Count; i++ )
        {
            // Check Skill Cool Time Status
            if( GameManager.Instance.GetSkillCoolNormalizedTime( out coolTime, m_vSkill_List[ i ].id ))
            {
                // Skill Cool Time
                skillIconList[ i ].skillCoolTimeSp.fillAmount = 1.0f - coolTime;

                // SKill Cool Time Check
                GameManager.Instance.GetSkillCoolRemainTime( out coolTime_Int, m_vSkill_List[ i ].id );
                // The label changes only while seconds remain. At 0 it keeps its last text until
                // the skill stops cooling.
                if( coolTime_Int > 0 )
                    skillIconList[ i ].skillCoolTimeLb.text = coolTime_Int.ToString();

                skillIconList[ i ].SetSkillCoolTime( true );
            }
            // 해당 스킬이 사용할 상황이 아니라면
            else
            {
                // Cool Time Image 초기화
                skillIconList[ i ].skillCoolTimeSp.fillAmount = 0.0f;

                // Cool Time Text
                skillIconList[ i ].skillCoolTimeLb.text       = string.Empty;

                // Cool Time Check
                skillIconList[ i ].SetSkillCoolTime( false );
            }
        }
    }

    // 스킬 버튼
    public void OnSkillClick( GameObject object_ )
    {
        // Dungeon Play에서 필요한 정보를 갱신중이라면
        if( m_bRefeshDungeonPlay_Info == true )
            return;

        // 게임 플레이 상태가 아니라면
        if( GameManager.Instance.GetState( GameManager.State.Fight ) == false )
            return;

        // Tutorial State
        if( TutorialManager.Instance.CheckTutorialProgress == true )
        {
            // During a tutorial, a pending selection sequence is cleared and the click goes ahead.
            // Otherwise the click is allowed only when the tutorial permits skill clicks, and an
            // error message is shown if it does not.
            if( TutorialManager.Instance.CheckSelectEventSequence() == true )
                TutorialManager.Instance.ClearSelectEventSequence();
            else if( TutorialManager.Instance.CheckTutorialSkillClick == false )
            {
                SetDungeonErrorText( 10001000 );
                return;
            }
        }

        // Button object names map to slots 0 to 3. Any other name is ignored.
        switch( object_.name )
        {
            case "Skill01" :
                UseSkillBtn( 0 );
                break;

            case "Skill02" :
                UseSkillBtn( 1 );
                break;

            case "Skill03" :
                UseSkillBtn( 2 );
                break;

            case "Skill04" :
                UseSkillBtn( 3 );
                break;
        }
    }

    // Auto Mode(Change Player)
    private void Auto_ChangeActivePlayerCB( System.Guid uid )
    {       
        // 올려고 했던 캐릭터의 이미지를 제외한 나머지 캐릭터 쿨타임 표시
        for( int i = 0; i < characterIconList.Count; i++ )
        {
            // Auto-mode swap callback. Every icon whose guid differs from the newly active uid
            // starts the swap cool-down, in the same way as a manual swap.
            ClientDataManager.Mon_Info getCharacterID = characterIconList[i].GetCharacterInfo;

            if( !getCharacterID.guid.Equals(uid) )
                characterIconList[i].ChangeCoolTimeCheck = true;
        }
        
        // Skill Text 삭제
        if( skillTextPanel != null )
            skillTextPanel.DestroyMe();
        
        // 출전 정보
        RefreshCharacterInfo();
    }

    // UI Button Command

    // 캐릭터 체인지
    private void OnChangePlayerClick( GameObject object_ )
    {
        // Dungeon Play에서 필요한 정보를 갱신중이라면
        if( m_bRefeshDungeonPlay_Info == true )
            return;

        // Set true just before the icon loop and false at the end of this method, so it only
        // blocks calls made while this method body is running.
        if( m_bIs_Player_Change == true )
            return;

        // 게임 플레이 상태가 아니라면
        if( GameManager.Instance.GetState( GameManager.State.Fight ) == false )
            return;

        // Tutorial State
        if( TutorialManager.Instance.CheckTutorialProgress == true )
        {
            // A pending tutorial selection sequence is cleared and the swap goes ahead. Otherwise
            // the swap needs the tutorial's dungeon play click permission.
            bool isSwap = true;
            if( TutorialManager.Instance.CheckSelectEventSequence( out isSwap ) == true )
                TutorialManager.Instance.ClearSelectEventSequence();
            else if( TutorialManager.Instance.CheckTutorialDungeonPlayClick == false )
                return;
        }

        // 선택한 캐릭터를 플레이어로 내정함
        UICharacterIconInGame icon = object_.GetComponent<UICharacterIconInGame>();

        // 캐릭터가 올리지 혹은 내리지 못할 상황이라면
        if( icon.ChangeCoolTimeCheck )
            return;

        // 선택한 캐릭터가 죽어있는 상태라면
        if( icon.CheckCharacterDead == true )
        {
            // A dead character cannot be swapped in, and an error message is shown.
            SetDungeonErrorText( 10001003 );
            return;
        }

        // PowerUp이 켜져있는 상황이라면
        if( powerUpFrame.CheckActivePowerUp == true )
        {
            // An active power-up blocks swapping, and it shows the same message as a swap refused
            // by GameManager.
            SetDungeonErrorText( 10001002 );
            return;
        }

        // Check Active
        System.Guid GetCurActivePlayerGUID = CharacterManager.Instance.ActivePlayerUID;

        // 이미 액티브 상태라면
        if( GetCurActivePlayerGUID.Equals( icon.GetCharacterInfo.guid ))
            return;

        // Dungeon Play UI Refresh
        if( GameManager.Instance.ChangeActivePlayer( icon.GetCharacterInfo.guid, false ) == false )
        {
            // ChangeActivePlayer returned false, so no flags or icons change.
            SetDungeonErrorText( 10001002 );
            return;
        }

        // From here on, the swap has already succeeded in GameManager.
        m_bIs_Player_Change = true;

        // 올려고 했던 캐릭터의 이미지를 제외한 나머지 캐릭터 쿨타임 표시
        for( int i = 0; i < characterIconList.Count; i++ )
        {
            ClientDataManager.Mon_Info getCharacterID = characterIconList[ i ].GetCharacterInfo;

            // ActivePlayerUID is read after the swap, so every icon except the newly active one
            // gets the cool-down.
            if( !getCharacterID.guid.Equals( CharacterManager.Instance.ActivePlayerUID ) )
                characterIconList[ i ].ChangeCoolTimeCheck = true;
        }

        // Skill Text 삭제
        if( skillTextPanel != null )
            skillTextPanel.DestroyMe();

        // 출전 정보
        RefreshCharacterInfo();
        
        // Cleared so the next click can swap again.
        m_bIs_Player_Change = false;
    }
    #endregion // UI Button Command

    #region UI Setting

    // 출전 캐릭터 정보 갱신
    public void RefreshCharacterInfo()
    {
        // 팀 초기화
        UpdateTeamInfo();

        // 플레이어 스킬 초기화
        if( CharacterManager.Instance.ActivePlayer != null )
            StartCoroutine( "SetPlayer_SkillBtn" );
    }

    // 팀 초기화
    public void UpdateTeamInfo()
    {
        // 캐릭터 초기화
        TweenScale tweenScale = null;
        // Loops over the team count and indexes characterIconList by the same index. This needs
        // myTeamList to have been filled by OpenDungeonPlay and the team to be no larger than
        // TeamSlotMax. The icon matching the active player's guid plays its scale tween forward,
        // and the others reset to the start.
        for( int i = 0; i < myTeamList.Count; i++ )
        {
            tweenScale = characterIconList[i].gameObject.GetComponent<TweenScale>();
            if( tweenScale != null )
            {
                ClientDataManager.Mon_Info info = characterIconList[i].GetCharacterInfo;

                // The guid compared here is the one the icon holds before SetItem below assigns
                // this frame's team entry.
                if( info.guid.Equals( CharacterManager.Instance.ActivePlayerUID ) )
                    tweenScale.PlayForward();
                else
                    tweenScale.ResetToBeginning();
            }

            // 캐릭터 초기화
            characterIconList[i].SetItem( myTeamList[i], true );
        }
    }

    // 캐릭터 체력바 표시
    public void UpdatePlayerGauge( Character character )
    {
        // The character must have an icon, because FindIndex returns -1 when none matches and
        // indexing with -1 throws.
        int index = characterIconList.FindIndex( (UICharacterIconInGame a) => { ClientDataManager.Mon_Info info_ = a.GetCharacterInfo; return info_.guid.Equals( character.UID ); } );

        // The float casts avoid integer division: 300 / 1200 gives 0.25 rather than 0.
        characterIconList[index].m_Hp_Sl.value = (float)character.HP / (float)character.maxHP;
   }

    // 플레이어 체력바
    void UpdatePlayerGauge()
    {
        // This overload, called every frame from Update, lets each icon refresh its own gauge.
        for( int i = 0; i < characterIconList.Count; i++ )
            characterIconList[ i ].UpdateGauge();
    }

    // 스테이지 2-1, 구분 표시
    public void UpdateStageStep()
    {
        // TUTORIAL and NORMAL show the stage name with the current and maximum step, INFINITE
        // shows the floor, EXPEDITION shows a name and stage number, and TIME_ATTACK and
        // BOSS_ATTACK clear the label.
        switch( StageManager.Instance.stageTable.category )
        {
            case StageTableManager.Category.TUTORIAL :
            case StageTableManager.Category.NORMAL:
                // "D1" means at least one digit with no padding, so 2 becomes "2" and 12 becomes
                // "12".
                string curStep   = string.Format( "{0:D1}", StageManager.Instance.StageCurStep );
                string maxStep   = string.Format( "{0:D1}", StageManager.Instance.StageMaxStep );

                // 현재 진행 스테이지 단계 출력
                stageSectionLb.text  = MagiStringUtil.GetReplaceString( 1107001, "#@StageName@#", MagiStringUtil.GetString( StageManager.Instance.stageTable.nDest ), "#@Count@#", curStep, "#@MaxCount@#", maxStep );
                break;

            case StageTableManager.Category.INFINITE :
                // The floor number is put into the template text through its placeholder.
                stageSectionLb.text     = MagiStringUtil.GetReplaceString( 1112083, "#@Floor@#", ClientDataManager.Instance.InfinityFloor.ToString() );
                break;

            case StageTableManager.Category.EXPEDITION :
                // 미궁채집 진행 탐색 구역 표시
                ExpeditionTableManager.CTable expdTable = null;
                // The label is written only when the table lookup succeeds; otherwise it keeps its
                // previous text. The result has the form "name-stageNo".
                if( ExpeditionTableManager.Instance.FindTableByID( ClientDataManager.Instance.SelectedExpeditionStageLv, out expdTable ))
                    stageSectionLb.text = string.Format( "{0}-{1}", MagiStringUtil.GetString( 1010001 ), expdTable.nStageNo.ToString() );
                break;

            case StageTableManager.Category.TIME_ATTACK :
            case StageTableManager.Category.BOSS_ATTACK :
                // These modes clear the section label.
                stageSectionLb.text     = string.Empty;
                break;
        }
    }

    // Boss HP Bar
    public void SetBossHP_Bar()
    {
        // The section label is cleared because the boss gauge takes over the display.
        if( stageSectionLb != null )
            stageSectionLb.text = string.Empty;

        // 보스 HP Bar 출력
        m_Boss_Gauge.gameObject.SetActive(true);

        // Boss Info가 존재한다면
        if( CharacterManager.Instance.Boss != null )
        {
            int hp = CharacterManager.Instance.Boss.HP;
            int maxHp = CharacterManager.Instance.Boss.maxHP;

            // For example, 4500 / 6000 gives a gauge value of 0.75.
            m_Boss_Gauge.value          = ( float ) hp / ( float ) maxHp;
            if( m_Boss_Gauge.valueWidget != null )
                m_Boss_Gauge.valueWidget.text = MagiStringUtil.GetReplaceString( 1119015, "#@value01@#", hp.ToString(), "#@value02@#", maxHp.ToString() );

            m_Boss_Name_Lb.text         = MagiStringUtil.GetReplaceString( 1119016, "#@Name@#", MagiStringUtil.GetString( CharacterManager.Instance.Boss.STable.destString ) );
            m_Boss_Attribute_Sp.spriteName = CharacterManager.Instance.GetCharacterAttributeSpriteName( CharacterManager.Instance.Boss.STable.type );

            // Runs the same update at once, which here gives the same values as those just set
            // above.
            UpdateBossGauge();
        }
    }

    // Boss HP Update
    public void UpdateBossGauge()
    {
        // Boos HP
        if( m_Boss_Gauge.gameObject.activeInHierarchy &&
            CharacterManager.Instance.Boss != null )
        {
            // 보스 최신 정보 갱신
            int hp = CharacterManager.Instance.Boss.HP;
            // Updates only while the gauge is active in the hierarchy, which needs its parents to
            // be active too, and while a boss exists.
            int maxHp = CharacterManager.Instance.Boss.maxHP;

            // Same HP-to-ratio rule as SetBossHP_Bar.
            m_Boss_Gauge.value          = ( float ) hp / ( float ) maxHp;
            if( m_Boss_Gauge.valueWidget != null )
                m_Boss_Gauge.valueWidget.text = MagiStringUtil.GetReplaceString( 1119015, "#@value01@#", hp.ToString(), "#@value02@#", maxHp.ToString() );
        }
    }

    // 보스 체력바 흔들림
    public void BossGaugeTween()
    {
        // Uses the tween cached in Awake.
        bossGaugeTween.TweenPlay();
    }

    // Combo 숫자 출력
    public void OnCombo()
    {
        // Combo Event 발생
        comboFrame.OnCombo();
    }

    // Power Up 초기화
    public void InitPowerUp()
    {
        // The power-up coroutine runs on this component, so Unity stops it if this GameObject is
        // deactivated.
        if( powerUpFrame != null )
            StartCoroutine( powerUpFrame.InitPowerUp() );
    }

    // PowerUp Text 출력
    public void AddPowerUpCount( int addValue )
    {
        // PowerUp 카운트 증가
        powerUpFrame.AddCount( addValue );
    }

    // Dungeon Play 블러드 Effect
    public void OnBlood( bool isActive ) // true = 문혀야 함
    {
        // While paused, the blood overlay is forced off whatever isActive asks for.
        if( GameManager.Instance != null && GameManager.Instance.GamePause )
        {
            if( bloodEffect.activeSelf )
                bloodEffect.SetActive( false );

            return;
        }

        bloodEffect.SetActive( isActive );
    }

    /// <summary>
    /// Shows a skill name panel anchored to the icon whose monster ID matches. Any previous panel
    /// is destroyed first, so at most one panel is tracked at a time.
    /// </summary>
    public void OnSkillName( string skillName, int monID )
    {
        if( CharacterManager.Instance.uiSkillText == null )
            return;

        // If no icon matches, the old panel is still removed and no new one is shown.
        UICharacterIconInGame getInGame_Icon = characterIconList.Find( gIcon => { ClientDataManager.Mon_Info info = gIcon.GetCharacterInfo; return info.nMonID.Equals( monID ); } );

        // 스킬명이 존재한다면 기존의 스킬명은 삭제
        if( skillTextPanel != null )
            skillTextPanel.DestroyMe();

        if( getInGame_Icon != null )
        {
            // Skill Text 출력
            skillTextPanel = Instantiate( CharacterManager.Instance.uiSkillText ) as CharacterSkillText;
            // The new panel is placed at the template's own local position, relative to the
            // matched icon's transform.
            skillTextPanel.Init( skillName, getInGame_Icon.gameObject.transform, CharacterManager.Instance.uiSkillText.transform.localPosition );
        }
    }

    #endregion // UI Setting

    // Dungeon Play Time Chat Update
    public void UpdateInGameChat( UIMessage uiMessage )
    {
        // Only Type_None messages reach the label; other types leave it as it was.
        switch( uiMessage.type )
        {
            case SendMessageType.Type_None :
                chatTextLb.text = uiMessage.message;
                break;
        }
    }

    // Chat Frame On
    public void OnGameChatBtn()
    {
        // The chat button uses the same gates as pause: no refresh pending, play time running, and
        // no tutorial in progress.
        if( m_bRefeshDungeonPlay_Info == true )
            return;

        if( m_bStartPlayTime == false )
            return;

        // Tutorial State
        if( TutorialManager.Instance.CheckTutorialProgress == true )
            return;

        // Chat Frame On
        DungeonSceneScriptManager.Instance.m_ChatEvent.OpenFrame();
    }

    /// <summary>
    /// Drops the scene, prefab, list and cache references held by this component when Unity
    /// destroys it.
    /// </summary>
    void OnDestroy()
    {
        controllerGroup      = null;
        damageTextGroup      = null;
        gameStartEffect      = null;
        characterIcon        = null;
        skillIconList        = null;
        characterIconList    = null;
        m_Player_Info        = null;
        m_Skill_Info         = null;
        autoAttackBtn        = null;
        autoAttackBtnLb      = null;
        autoAttackEffect     = null;
        autoEffect           = null;
        gamePauseBtn         = null;
        stageSectionLb       = null;
        bossGaugeTween       = null;
        m_Boss_Gauge         = null;
        m_Boss_Name_Lb       = null;
        m_Boss_Attribute_Sp  = null;
        m_Text_Grid          = null;
        m_Text_Item          = null;
        comboFrame           = null;
        powerUpFrame         = null;
        buffIconFrame        = null;
        chatGroup            = null;
        chatTextLb           = null;
        bloodEffect          = null;
        bloodTweenAlpha      = null;
        targetEffectObj      = null;
        directionEffectObj   = null;
        activePlayerEffectObj= null;
        myTeamList           = null;
        m_vSkill_List        = null;
        skillTextPanel       = null;
        gameStartSoundClip   = null;
    }
}
