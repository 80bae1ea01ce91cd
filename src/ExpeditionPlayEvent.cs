/*
 * Runs the expedition battle HUD: a countdown against a 300-second limit, one icon per character
 * for both teams, team HP bars and a tap-to-switch control for the player's active character. The
 * object hides itself in Awake. OpenExpeditionPlay shows it and starts SetPanel, which waits for
 * the stage table and enemy spawn, builds the icons and only then sets the load flag that lets
 * Update refresh gauges and cooldowns and lets clicks through. Both team lists keep their active
 * character at index 0, and the team HP bars mirror slot 0. Timer text counts only after
 * WaitDelayTime sees the dungeon's start delay end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class ExpeditionPlayEvent : MonoBehaviour
{
    /// <summary>
    /// Local positions for team icons, indexed by member order; SetPanel indexes this per member,
    /// so neither team may have more members than it has entries.
    /// </summary>
    [SerializeField] public Vector3[] characterIconPos;
    
    // my team
    [SerializeField] public UILabel myInfoLb;
    [SerializeField] public UISlider myCurrentTeamHpSl;
    [SerializeField] public GameObject myTeamIconGroup;
    
    // enemy team
    [SerializeField] public UILabel enemyInfoLb;
    [SerializeField] public UISlider enemyCurrentTeamHpSl;
    [SerializeField] public GameObject enemyTeamGroup;
    
    [SerializeField] public UILabel timeLb;
    [SerializeField] public GameObject characterIcon;
       
    /// <summary>
    /// Team data in display order. After RefreshMyTeamInfo or RefreshEnemyTeamInfo the active
    /// character comes first, and the icon lists are rebound by the same index.
    /// </summary>
    private List<ClientDataManager.Mon_Info> myTeam = new List<ClientDataManager.Mon_Info>();
    private List<ClientDataManager.Mon_Info> enemyTeam = new List<ClientDataManager.Mon_Info>();
    private List<UICharacterIconInGame> uiMyTeamIconList = new List<UICharacterIconInGame>();
    private List<UICharacterIconInGame> uiEnemyTeamIconList = new List<UICharacterIconInGame>();
    /// <summary>
    /// Debuffs built by InitDeBuff and handed to each enemy character in SetPanel; stays empty if
    /// the expedition table lookup misses or the player's team list isn't obtained.
    /// </summary>
    private List<ESkillProperty> eSkillPropertyList = new List<ESkillProperty>();
    /// <summary>
    /// At most one skill-name popup at a time; OnSkillName and a successful player change destroy
    /// the previous one.
    /// </summary>
    private CharacterSkillText skillTextPanel;
        
    private bool m_bStartPlayTime = false;
    private bool isExpeditionLoadComplete = false;
    /// <summary>
    /// Raised for the length of a switch in OnChangePlayerClick so a re-entrant click during that
    /// switch is ignored.
    /// </summary>
    private bool m_bIs_Player_Change;
    /// <summary>
    /// Battle length in seconds; also passed into both expedition debuffs.
    /// </summary>
    private const float PLAY_TOTAL_TIME = 300f;

    // public variable
    // 시간 체크
    public bool StartPlayTime
    {
        get {return m_bStartPlayTime;}
        set { m_bStartPlayTime = value;}
    }

    public bool ExpeditionPanelLoadComplete
    {
        get {return isExpeditionLoadComplete;}
    }

    /// <summary>
    /// True only while the timer is running and the dungeon play time has passed 300 seconds;
    /// before WaitDelayTime finishes it stays false whatever PlayTime is.
    /// </summary>
    public bool IsTimeOver
    {
        get
        {
            // 타임 체크 중인데 기준시간이 지나면 true
            if( m_bStartPlayTime && DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime > PLAY_TOTAL_TIME)
                return true;
            return false;
        }
    }
    // private function

    private void Awake()
    {
        // Hidden until OpenExpeditionPlay; because Start only runs on first activation, the timer
        // coroutine also begins then.
        gameObject.SetActive(false);
    }

    private void Start()
    {
        // Draws the time once before counting starts, e.g. "05 : 00" while PlayTime is still 0.
        SetTimerText();
        StartCoroutine("WaitDelayTime");
    }
    private IEnumerator WaitDelayTime()
    {
        // Polled every frame until the dungeon reports its start delay done; from then on Update
        // redraws the timer.
        while (!DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.StartDelayTime)
        {
            yield return null;
        }

        m_bStartPlayTime = true;
    }
    
    private void Update()
    {
        if (m_bStartPlayTime)
        {
            SetTimerText();
        }

        // Gauges and cooldowns read the icon lists filled by SetPanel, so they wait for the load
        // flag.
        if (isExpeditionLoadComplete)
        {
            UpdateGauge();
            UpdatePlayerCoolTime();
        }
    }
    
    public void OpenExpeditionPlay()
    {
        gameObject.SetActive(true);
        // Builds the panel over several frames; the load flag stays false until it finishes.
        StartCoroutine("SetPanel");
    }

    public void CloseExpeditionPlay()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Ends the fight for both sides by zeroing HP and calling Death on each non-null battle
    /// character that isn't already dead, players first, then enemies.
    /// </summary>
    private void SetExpeditionTeamOutCome()
    {
        // kill all character
        Character _character = null;
        for (int iIndex = 0; iIndex < CharacterManager.Instance.Battle_Player.Count; iIndex++)
        {
            _character = CharacterManager.Instance.Battle_Player[iIndex];
            if (_character == null)
                continue;
            if (_character.GetState() == Character.State.Death)
                continue;
            
            _character.HP = 0;
            _character.Death(Character.SubState.Init);
        }
        
        for (int iIndex = 0; iIndex < CharacterManager.Instance.Battle_Enemy.Count; iIndex++)
        {
            _character = CharacterManager.Instance.Battle_Enemy[iIndex];
            if (_character == null)
                continue;
            if (_character.GetState() == Character.State.Death)
                continue;
            
            _character.HP = 0;
            _character.Death(Character.SubState.Init);
        }
    }
    
    // 시간 체크
    private void SetTimerText()
    {
        // Remaining time clamped to 0..300 so the label never goes negative or above the limit.
        // Example: PlayTime 75.4 gives 224.6, truncated to 224, which splits into 3 minutes 44
        // seconds and prints "03 : 44".
        float _leftTime = Mathf.Clamp(PLAY_TOTAL_TIME - DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime, 0, PLAY_TOTAL_TIME);
        int minute = (int)_leftTime / 60;
        int second = (int)_leftTime % 60;
        timeLb.text = string.Format("{0:D2} : {1:D2}", minute, second);
    }    

    #region Gauge Update

    /// <summary>
    /// Each icon refreshes its own gauges first so slot 0's slider is current before the team bar
    /// copies it; slot 0 holds the active character, so the bar shows that character's HP. Both
    /// icon lists need at least one entry.
    /// </summary>
    private void UpdateGauge()
    {
        for (int i = 0; i < uiMyTeamIconList.Count; i++)
        {
            uiMyTeamIconList[i].UpdateGauge();
        }
        myCurrentTeamHpSl.value = uiMyTeamIconList[0].m_Hp_Sl.value;
        for (int i = 0; i < uiEnemyTeamIconList.Count; i++)
        {
            uiEnemyTeamIconList[i].UpdateGauge();
        }
        enemyCurrentTeamHpSl.value = uiEnemyTeamIconList[0].m_Hp_Sl.value;
    }

    private void UpdatePlayerCoolTime()
    {
        // The value falls from 1.5 to 0 as GetChangeActivePlayerStartTime rises from 0 to 1.5,
        // clamped at both ends. Example: 0.4 gives 1.1, a fill of 1 - 1.1/1.5 ≈ 0.27 and a label
        // of "2" (int 1 plus 1).
        float elapsedTime = Mathf.Clamp(1.5f - GameManager.Instance.GetChangeActivePlayerStartTime, 0f, 1.5f);

        for (int i = 0; i < uiMyTeamIconList.Count; i++)
        {
            if (uiMyTeamIconList[i].ChangeCoolTimeCheck)
            {
                if (elapsedTime > 0f)
                {
                    uiMyTeamIconList[i].m_CoolTime_Sp.fillAmount = 1 - Mathf.Clamp(elapsedTime / 1.5f, 0f, 1f);
                    uiMyTeamIconList[i].m_CoolTime_Lb.text = ( (int)elapsedTime + 1).ToString();
                }
                else
                {
                    // Once the value reaches 0 the overlay is cleared and the flag dropped, so
                    // later frames skip the icon until the next player change sets it again.
                    uiMyTeamIconList[i].m_CoolTime_Sp.fillAmount = 0f;
                    uiMyTeamIconList[i].m_CoolTime_Lb.text = string.Empty;
                    uiMyTeamIconList[i].ChangeCoolTimeCheck = false;
                }
            }
        }
    }
    #endregion

    public void RefreshMyTeamInfo()
    {
        Guid currPlayerUid = CharacterManager.Instance.ActivePlayerUID;
        // Active character first, the rest by their slot in the currently selected team. Icons are
        // then rebound by index, so myTeam must hold at least as many entries as there are icons.
        myTeam.Sort((a, b) =>
        {
            if ((currPlayerUid.Equals(a.guid) && !currPlayerUid.Equals(b.guid)))
                return -1;
            else if ((!currPlayerUid.Equals(a.guid) && currPlayerUid.Equals(b.guid)))
                return 1;
            else
                return a.teamSlot[ClientDataManager.Instance.Cur_Select_Team].CompareTo(b.teamSlot[ClientDataManager.Instance.Cur_Select_Team]);
        });

        for (int i = 0; i < uiMyTeamIconList.Count; i++)
        {
            uiMyTeamIconList[i].SetItem(myTeam[i], true);
        }
        // Lets the dungeon play event refresh its own character info after the icons are rebound.
        DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.RefreshCharacterInfo();
    }
    
    public void RefreshEnemyTeamInfo()
    {
        Guid currEnemyUid = CharacterManager.Instance.ActiveEnemyUID;
        // Moves the active enemy to the front and keeps the others in their existing order, e.g.
        // [A, B, C] with B active becomes [B, A, C], so icon 0 and the enemy team bar follow it.
        var target = enemyTeam.Find(a => a.guid.Equals(currEnemyUid));
        enemyTeam.Remove(target);
        
        List<ClientDataManager.Mon_Info> sortList = new List<ClientDataManager.Mon_Info> {target};
        sortList.AddRange(enemyTeam);
        enemyTeam.Clear();
        enemyTeam.AddRange(sortList);
        
        RefreshAllCharacterIconList();
        
        // Points the active player at the new active enemy; skipped when no player is active.
        if (CharacterManager.Instance.ActivePlayer != null)
        {
            CharacterManager.Instance.ActivePlayer.EnemyPresent = CharacterManager.Instance.ActiveEnemy;
        }
    }

    public void OnSkillName(string skillName, int monID)
    {
        if (CharacterManager.Instance.uiSkillText == null)
            return;

        // Find skill activate target.
        var activeSkillTarget = uiMyTeamIconList.Find(gIcon =>
        {
            ClientDataManager.Mon_Info _info = gIcon.GetCharacterInfo;
            return _info.nMonID.Equals(monID);
        });
        
        // Removes the previous popup before spawning a new one.
        if (skillTextPanel != null)
        {
            skillTextPanel.DestroyMe();
        }

        // generate Text animation.
        skillTextPanel = Instantiate(CharacterManager.Instance.uiSkillText) as CharacterSkillText;
        // The popup is anchored to the icon of the player character whose nMonID matches monID,
        // using the prefab's own local position.
        skillTextPanel.Init(skillName, activeSkillTarget.gameObject.transform, CharacterManager.Instance.uiSkillText.transform.localPosition);
    }
    /// <summary>
    /// Rebinds both icon sets from the current list order; each team list must be at least as long
    /// as its icon list.
    /// </summary>
    private void RefreshAllCharacterIconList()
    {
        for (int i = 0; i < uiMyTeamIconList.Count; i++)
        {
            uiMyTeamIconList[i].SetItem(myTeam[i], true);
        }
        for (int i = 0; i < uiEnemyTeamIconList.Count; i++)
        {
            uiEnemyTeamIconList[i].SetItem(enemyTeam[i], false);
        }
    }
    /// <summary>
    /// 카드 생성 및 초기화.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetPanel()
    {
        // Team and match data are read only after the stage table exists and the game has reached
        // the enemy-spawn state.
        while (StageManager.Instance.stageTable == null)
        {
            yield return null;
        }
        while (!GameManager.Instance.GetState(GameManager.State.StartEnemySpawn))
        {
            yield return null;
        }
        
        var enemyExpeditionInfo = ClientDataManager.Instance.Get_Expedition_Match_Info;
        
        myInfoLb.text = MagiStringUtil.GetReplaceString(1112045, "#@Value@#", ClientDataManager.Instance.OwnRankLevel.ToString(), "#@Name@#", ClientDataManager.Instance.OwnName);
        // The enemy label is left unchanged when the match info has no name.
        if (enemyExpeditionInfo.szName != null)
            enemyInfoLb.text = MagiStringUtil.GetReplaceString(1112046, "#@Value@#", enemyExpeditionInfo.nRank.ToString(), "#@Name@#", enemyExpeditionInfo.szName);
        
        if (ClientDataManager.Instance.GetMyTeamList(ref myTeam))
        {
            // Must run before the enemy loop below, which hands eSkillPropertyList to each enemy
            // character.
            InitDeBuff();
            
            for (int i = 0; i < myTeam.Count; i++)
            {
                var createIcon = NGUITools.AddChild(myTeamIconGroup, characterIcon);
                createIcon.transform.localPosition = characterIconPos[i];
                var uiCharacterIcon = createIcon.GetComponent<UICharacterIconInGame>();
                uiCharacterIcon.SetItem(myTeam[i], true);
                
                var eventListener = createIcon.GetComponent<UIEventListener>();
                // Only the player's icons get a click listener; enemy icons cannot be tapped.
                eventListener.onClick += OnChangePlayerClick;
                
                uiMyTeamIconList.Add(uiCharacterIcon);
            }

            // Shifts the group down 64 units per unused slot, e.g. TeamSlotMax 5 with 3 members
            // moves it 128 units down.
            var groupClampFactor = ClientDataManager.Instance.TeamSlotMax - myTeam.Count;
            myTeamIconGroup.transform.localPosition += (Vector3.down * 64f * groupClampFactor);
        }

        if(ClientDataManager.Instance.GetEnemyTeamList(ref enemyTeam))
        {
            for (int i = 0; i < enemyTeam.Count; i++)
            {
                var createIcon = NGUITools.AddChild(enemyTeamGroup, characterIcon);
                createIcon.transform.localPosition = characterIconPos[i];
                var uiCharacterIcon = createIcon.GetComponent<UICharacterIconInGame>();
                uiCharacterIcon.SetItem(enemyTeam[i], false);
                
                uiEnemyTeamIconList.Add(uiCharacterIcon);
                if (uiCharacterIcon.GetCharacter != null)
                {
                    // Icons whose GetCharacter is null get no debuffs; the active player is passed
                    // along with the list.
                    uiCharacterIcon.GetCharacter.AddDebuff(eSkillPropertyList, CharacterManager.Instance.ActivePlayer);
                }
            }

            var groupClampFactor = ClientDataManager.Instance.TeamSlotMax - enemyTeam.Count;
            enemyTeamGroup.transform.localPosition += (Vector3.down * 64f * groupClampFactor);
        }

        // Set last, so Update and OnChangePlayerClick ignore the panel until every icon exists.
        isExpeditionLoadComplete = true;
    }
    
    // private function
    private void OnChangePlayerClick(GameObject object_)
    {
        // Each check below returns without switching, in this order: panel loaded, no switch in
        // progress, fight state, tutorial gate, slot cooldown, dead character (error 10001003),
        // active power-up (10001002), tapping the already active character, and a rejected change
        // (10001002).
        if (!isExpeditionLoadComplete)
            return;
        
        if (m_bIs_Player_Change)
            return;
        
        //필드 위에 존재하는 활성화 상태인 캐릭터만 체인지 가능.
        if (!GameManager.Instance.GetState(GameManager.State.Fight))
            return;

        // During a tutorial a pending select-event step is cleared and the click goes on;
        // otherwise the click passes only when the tutorial allows dungeon-play clicks.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool _alreadyCheck = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out _alreadyCheck))
                TutorialManager.Instance.ClearSelectEventSequence();
            else
                if (!TutorialManager.Instance.CheckTutorialDungeonPlayClick)
                    return;
        }

        // cancel.
        var uiCharacterIcon = object_.GetComponent<UICharacterIconInGame>();
        if (uiCharacterIcon.ChangeCoolTimeCheck)
            return;

        if (uiCharacterIcon.CheckCharacterDead)
        {
            DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetDungeonErrorText(10001003);
            return;
        }
        if (DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.powerUpFrame.CheckActivePowerUp)
        {
            DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetDungeonErrorText(10001002);
            return;
        }
        var currActiveUid = CharacterManager.Instance.ActivePlayerUID;
        if (currActiveUid.Equals(uiCharacterIcon.GetCharacterInfo.guid))
        {
            return;
        }

        // check success.
        if (false == GameManager.Instance.ChangeActivePlayer(uiCharacterIcon.GetCharacterInfo.guid, false))
        {
            DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetDungeonErrorText(10001002);
            return;
        }

        m_bIs_Player_Change = true;
        
        // Cooldown flags sit on the icon objects, not on characters. Slot 0 is skipped, and after
        // RefreshMyTeamInfo re-sorts it holds the newly active character, so every other slot
        // shows the 1.5-second cooldown.
        for (int i = 1; i < uiMyTeamIconList.Count; i++)
        {
            uiMyTeamIconList[i].ChangeCoolTimeCheck = true;
        }

        if (skillTextPanel != null)
        {
            skillTextPanel.DestroyMe();
        }
        RefreshMyTeamInfo();
        // Cleared in the same call, so the flag only blocks clicks that arrive while the switch
        // above is running.
        m_bIs_Player_Change = false;
    }

    /// <summary>
    /// Shows or hides the panel without starting SetPanel, unlike OpenExpeditionPlay.
    /// </summary>
    public void SetActive(bool isSwitch)
    {
        gameObject.SetActive(isSwitch);
    }

    private void InitDeBuff()
    {
        ExpeditionTableManager.CTable tInfo = null;
        // The debuff value comes from the expedition table row for the selected stage level; on a
        // miss the list is left as it was.
        if (ExpeditionTableManager.Instance.FindTableByID(ClientDataManager.Instance.SelectedExpeditionStageLv, out tInfo))
        {
            // Physical and magic attack debuffs share the table's fDebuffValue and
            // PLAY_TOTAL_TIME.
            ESkillProperty[] propertyArray =
            {
                new ESkillProperty(ESkillType.Debuff_MinusPhysicalAttack, ESkillBaseStatus.None, false, tInfo.fDebuffValue, 0f, 0, 0, PLAY_TOTAL_TIME, 0, 0, string.Empty),
                new ESkillProperty(ESkillType.Debuff_MinusMagicAttack, ESkillBaseStatus.None, false, tInfo.fDebuffValue, 0f, 0, 0, PLAY_TOTAL_TIME, 0, 0, string.Empty),
            };

            this.eSkillPropertyList = propertyArray.ToList();
        }
    }
    
    void OnDestroy()
    {
        // Drops references to serialized objects and lists once the component is destroyed.
        characterIconPos = null;
        myInfoLb = null;
        myCurrentTeamHpSl = null;
        myTeamIconGroup = null;
        enemyInfoLb = null;
        enemyCurrentTeamHpSl = null;
        enemyTeamGroup = null;
        timeLb = null;
        characterIcon = null;
        myTeam = null;
        enemyTeam = null;

        uiMyTeamIconList = null;
        uiEnemyTeamIconList = null;
        skillTextPanel = null;
    }
}
