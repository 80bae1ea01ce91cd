/*
 * Drives the in-battle arena overlay: a countdown from 300 seconds of play time, one icon per
 * fighter on each side, total team HP bars, and switching which ally the player controls. The
 * panel hides itself in Awake. OpenArenaPlay shows it and starts the SetPanel coroutine, which
 * waits for the stage table and then the enemy-spawn state before it creates the icons and sets
 * isArenaLoadComplete. Until that flag is set, Update only ticks the timer and clicks on icons are
 * ignored. A successful icon click hands control to that ally, starts the switch cooldown on the
 * other icons, and re-sorts the team so the active character fills the first icon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ArenaPlayEvent : MonoBehaviour
{
	
	/// <summary>
	/// Local positions for icons, indexed by team slot. Both teams use the same positions inside
	/// their own group, so it needs at least as many entries as the larger team.
	/// </summary>
	public Vector3[] characterIconPos;
	
	public UISprite myIconSp;
	public UILabel myInfoLb;
	public UISlider myTotalHpSl;
	public GameObject myTeamIconGroup;
	
	public UISprite otherIconSp;
	
	public UILabel otherInfoLb;
	public UISlider otherTotalHpSl;
	public GameObject enemyTeamGroup;
	
	public UILabel timeLb;
	
	/// <summary>
	/// Icon prefab that SetPanel clones under each team group. It must carry UICharacterIconInGame,
	/// and UIEventListener for own-team clicks.
	/// </summary>
	public GameObject characterIcon;
	private CharacterSkillText skillTextPanel;
	/// <summary>
	/// Own team data, filled by GetMyTeamList in SetPanel and re-sorted in RefreshMyTeamInfo. Entry
	/// i feeds uiMyTeamIconList[i].
	/// </summary>
	private List<ClientDataManager.Mon_Info> myTeam = new List<ClientDataManager.Mon_Info>();
	private List<UICharacterIconInGame> uiMyTeamIconList = new List<UICharacterIconInGame>();
	private List<UICharacterIconInGame> uiEnemyTeamIconList = new List<UICharacterIconInGame>();
	
	private int myTeamCurrentHP;
	private int otherTeamCurrentHP;
	/// <summary>
	/// Match length in the same units as PlayTime. SetTimerText counts down from it and IsTimeOver
	/// compares against it.
	/// </summary>
	private float m_fPlayTotalTime = 300;
	
	private bool m_bStartPlayTime = false;
	private bool isArenaLoadComplete = false;
	/// <summary>
	/// Set only while OnChangePlayerClick performs a switch, so a second click that arrives during
	/// RefreshMyTeamInfo is dropped.
	/// </summary>
	private bool m_bIs_Player_Change = false;
	
	public bool StartPlayTime
	{
		get
		{
			return m_bStartPlayTime;
		}
		set
		{
			m_bStartPlayTime = value;
		}
	}
    
    public bool ArenaPanelLoadComplete 
    {
    	get { return isArenaLoadComplete; }
    }
	
	/// <summary>
	/// True only once the timer has started and PlayTime has passed 300. Before WaitDelayTime sets
	/// the start flag it stays false, whatever PlayTime is.
	/// </summary>
	public bool IsTimeOver
	{
		get
		{
			if(m_bStartPlayTime && DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime > m_fPlayTotalTime)
				return true;
			
			return false;
		}
	}
	
	#region Unity CallBack Method
	
	void Awake()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Start runs once the object is first active, which Awake defers until OpenArenaPlay. The
	/// label is set once here so it shows the remaining time before the per-frame countdown is
	/// enabled.
	/// </summary>
	void Start()
	{
		SetTimerText();
	
		StartCoroutine("WaitDelayTime");
	}
	
	/// <summary>
	/// Polls once per frame until the dungeon event's StartDelayTime turns true, then enables the
	/// per-frame timer update.
	/// </summary>
	IEnumerator WaitDelayTime()
	{
		while( !(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.StartDelayTime) )
		{
			yield return null;
		}
		
		m_bStartPlayTime = true;
	}
	
	void Update()
	{
		if(m_bStartPlayTime) SetTimerText();
		
		if ( isArenaLoadComplete )
		{
			UpdateGauge();
			UpdatePlayerCoolTime();	
		}
	}
	
	#endregion Unity CallBack Method
	
	#region UI Info Update Method
	
	/// <summary>
	/// UI 갱신 루틴
	/// </summary>
	private void UpdateGauge()
	{
		// Sums current and maximum HP over each team's icons, refreshing each icon's own gauge on
		// the way, then feeds the totals to the team bars. For example, allies at 300/500 and
		// 200/500 give a bar value of 0.5.
		int teamSourceHp = 0;
		int teamMaxHp = 0;
		
		for(int i=0; i<uiMyTeamIconList.Count; i++)
		{
			uiMyTeamIconList[i].UpdateGauge();
			
			teamSourceHp += uiMyTeamIconList[i].GetCharacter.HP;
			
			teamMaxHp += uiMyTeamIconList[i].GetCharacter.maxHP;
		}
		
		myTeamCurrentHP = teamSourceHp;
		UpdateTotalGauge(myTotalHpSl, myTeamCurrentHP, teamMaxHp);
		
		teamSourceHp = 0;
		teamMaxHp = 0;
		
		for(int i=0; i<uiEnemyTeamIconList.Count; i++)
		{
			uiEnemyTeamIconList[i].UpdateGauge();
			
			teamSourceHp += uiEnemyTeamIconList[i].GetCharacter.HP;
			
			teamMaxHp += uiEnemyTeamIconList[i].GetCharacter.maxHP;
		}
		
		otherTeamCurrentHP = teamSourceHp;
		UpdateTotalGauge(otherTotalHpSl, otherTeamCurrentHP, teamMaxHp);
	}
	
	void UpdatePlayerCoolTime()
	{
		// Remaining switch cooldown, clamped to 0..1.5. If GetChangeActivePlayerStartTime returns
		// 0.4, changeTime is 1.1, the overlay fill is 1 - 1.1/1.5 ≈ 0.27, and the label reads 2 (1
		// plus the truncated 1.1).
		float changeTime = Mathf.Clamp(1.5f - GameManager.Instance.GetChangeActivePlayerStartTime , 0.0f , 1.5f);
		for(int i=0; i<this.uiMyTeamIconList.Count; i++)
		{
			if( this.uiMyTeamIconList[i].ChangeCoolTimeCheck)
			{
				if(changeTime > 0)
				{
					this.uiMyTeamIconList[i].m_CoolTime_Sp.fillAmount = 1-Mathf.Clamp(changeTime/1.5f , 0.0f , 1.0f );
					this.uiMyTeamIconList[i].m_CoolTime_Lb.text = (1 + (int)(changeTime)).ToString();
				}
				else
				{
					// Once nothing is left, the overlay and label are cleared and the flag is
					// dropped, so this icon is skipped until the next switch sets it again.
					this.uiMyTeamIconList[i].m_CoolTime_Sp.fillAmount = 0;
					this.uiMyTeamIconList[i].m_CoolTime_Lb.text = string.Empty;
					this.uiMyTeamIconList[i].ChangeCoolTimeCheck = false;
				}
			}
		}
	}
	
	
	/// <summary>
	/// 아레나 정보 갱신.
	/// </summary>
	public void RefreshMyTeamInfo()
	{
		System.Guid uid = CharacterManager.Instance.ActivePlayerUID;
		
		//리스트 정리.
		myTeam.Sort(delegate(ClientDataManager.Mon_Info a, ClientDataManager.Mon_Info b) 
		{ 		
			// Orders the active character first and every other member by its slot in the
			// currently selected team. When both or neither are active, the slot numbers decide.
			if(uid.Equals(a.guid) && uid.Equals(b.guid) == false)
			{
				return -1;
			}
			else if(uid.Equals(a.guid)==false && uid.Equals(b.guid))
			{
				return 1;
			}
			else
			{
				return a.teamSlot[ClientDataManager.Instance.Cur_Select_Team].CompareTo(b.teamSlot[ClientDataManager.Instance.Cur_Select_Team]);
				
			}
		});
		
		// Icons stay in place and only their data is rebound, so icon 0 now shows the active
		// character. This relies on myTeam holding at least as many entries as there are icons,
		// which SetPanel gives by creating one icon per member.
		for(int i = 0; i < uiMyTeamIconList.Count; i++)
		{
			uiMyTeamIconList[i].SetItem(myTeam[i], true);
		}
		
		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.RefreshCharacterInfo();
	}
	
	/// <summary>
	/// Spawns a floating skill-name label over the own-team icon whose character has the given
	/// monID, placed at the prefab's own local position. It does nothing if no prefab is set.
	/// </summary>
	public void OnSkillName(string skillName, int monID )
	{
		if(CharacterManager.Instance.uiSkillText == null) return;
		
		UICharacterIconInGame orgGameICon = uiMyTeamIconList.Find( (UICharacterIconInGame gIcon) =>
		{
			ClientDataManager.Mon_Info monInfo = gIcon.GetCharacterInfo;
			
			return monInfo.nMonID.Equals(monID);
		});
		
		skillTextPanel = UnityEngine.Object.Instantiate(CharacterManager.Instance.uiSkillText) as CharacterSkillText;
		
		skillTextPanel.Init(skillName , orgGameICon.gameObject.transform , CharacterManager.Instance.uiSkillText.transform.localPosition);
	}
	
	/// <summary>
	/// Sets the bar to current/max and lets the midground sprite drain toward it instead of
	/// jumping. Above zero, the drain speed per second is twice the gap, clamped to 0.05..2:
	/// midground 0.8 and value 0.5 drain at 0.6 per second. At zero it drains at 2 per second. A
	/// rising value does not raise the midground here. The text shows a truncated percent, so 0.456
	/// reads 45%.
	/// </summary>
	void UpdateTotalGauge(UISlider slider, float currentValue, float maxValue)
	{
		slider.value = currentValue/maxValue;			
		
		if(slider.midgroundWidget != null)
		{
			UISprite midSprite = slider.midgroundWidget.GetComponent< UISprite >();
			
			if(slider.value <= midSprite.fillAmount)
			{
				if(slider.value <= 0)
				{
					midSprite.fillAmount = midSprite.fillAmount - Time.deltaTime * 2;
				}
				else
				{
					float diffValue = (midSprite.fillAmount - slider.value)*2;
					
					diffValue = Mathf.Clamp(diffValue , 0.05f , 2f);
					
					midSprite.fillAmount -= Time.deltaTime * diffValue;
				}
			}
		}
		
		if(slider.valueWidget != null)
			slider.valueWidget.text = string.Format("{0}%" , (int)(slider.value * 100));			
	}
	
	
	/// <summary>
	/// 게임 플레이 타이머 갱신
	/// </summary>
	private void SetTimerText()
	{
		// Remaining time is clamped to 0..300, so it never goes negative after time over. For
		// example, 224.6 left gives minute 3, second 44 and the text 03 : 44.
		float playfloat = Mathf.Clamp(m_fPlayTotalTime - DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime, 0, m_fPlayTotalTime);
		
		int minute = (int) (playfloat / 60);
		int second = (int) (playfloat % 60);
		
		timeLb.text = string.Format("{0:D2} : {1:D2}", minute, second);
	}

	
	#endregion UI Info Update Method
	
	#region  UI Common Method
	
	/// <summary>
	/// 아레나 UI 열기
	/// </summary>
	public void OpenArenaPlay()
	{
		// The object must be active before StartCoroutine, since Unity cannot start a coroutine on
		// an inactive object.
		gameObject.SetActive(true);
		StartCoroutine("SetPanel");
	}
	
	public void CloseArenaPlay()
	{
		gameObject.SetActive(false);	
	}
	
	
	
	/// <summary>
	/// 아레나 UI 초기화
	/// </summary>
	IEnumerator SetPanel()
	{
		////////! 공용 데이타 셋팅 ! ////////
		// 자신 정보 셋팅
		myInfoLb.text 	= MagiStringUtil.GetReplaceString
			(
				1112045
			, 	"#@Value@#" 
			, 	ClientDataManager.Instance.OwnRankLevel.ToString()
			,	"#@Name@#" 
			, 	ClientDataManager.Instance.OwnName
			);
		myIconSp.spriteName = ClientDataManager.Instance.OwnIcon;
		
		// 적 정보 셋팅
		while(StageManager.Instance.stageTable == null)
			yield return null;
		
		// Enemy info is read only after the stage table exists. Name and icon are each applied
		// only when present; otherwise the prefab's values stay.
		ClientDataManager.Match_Info enemyInfo = ClientDataManager.Instance.GetArenaEnamyInfo();
		
		if(enemyInfo.szName != null)
			otherInfoLb.text = MagiStringUtil.GetReplaceString(1112046, "#@Value@#" , enemyInfo.nRank.ToString() ,"#@Name@#" ,enemyInfo.szName);
		
		if(enemyInfo.wszIconName != null)
			otherIconSp.spriteName = enemyInfo.wszIconName;
		
		//캐릭터 아이콘 셋팅
		
		while(GameManager.Instance.GetState(GameManager.State.StartEnemySpawn) == false)
			yield return null;
		
		// Icons are created only after the enemy-spawn state is reached, one per own team member,
		// each listening for clicks to switch control.
		if( ClientDataManager.Instance.GetMyTeamList(ref myTeam) )
		{
			for(int i = 0; i < myTeam.Count; i++)
			{
				GameObject createIcon = NGUITools.AddChild(myTeamIconGroup, characterIcon);
				
				createIcon.transform.localPosition = characterIconPos[i];
				
				UICharacterIconInGame uiCharacterIcon = createIcon.GetComponent<UICharacterIconInGame>();
				
				uiCharacterIcon.SetItem(myTeam[i], true);
				
				
				UIEventListener eventListener = createIcon.GetComponent< UIEventListener >();
				
				eventListener.onClick += new UIEventListener.VoidDelegate(OnChangePlayerClick);
				
				uiMyTeamIconList.Add(uiCharacterIcon);
			}
			
			// Groups are laid out for a full team, and each empty slot shifts the group down 64
			// units. TeamSlotMax 5 with 3 members moves it 128 units down.
			int groupClampFactor = ClientDataManager.Instance.TeamSlotMax - myTeam.Count;
			
			myTeamIconGroup.transform.localPosition += (Vector3.down * 64 * groupClampFactor);
		}
		
		
		List<ClientDataManager.Mon_Info> enemyTeam = new List<ClientDataManager.Mon_Info>();
		
		// Enemy icons get no click listener and are bound with false, unlike the own team.
		if( ClientDataManager.Instance.GetEnemyTeamList( ref enemyTeam) )
		{
			for(int i = 0; i < enemyTeam.Count; i++)
			{
				GameObject createIcon = NGUITools.AddChild(enemyTeamGroup, characterIcon);
				
				createIcon.transform.localPosition = characterIconPos[i];
				
				UICharacterIconInGame uiCharacterIcon = createIcon.GetComponent<UICharacterIconInGame>();
				
				uiCharacterIcon.SetItem(enemyTeam[i], false);
				
				uiEnemyTeamIconList.Add(uiCharacterIcon);
			}
			
			int groupClampFactor = ClientDataManager.Instance.TeamSlotMax - enemyTeam.Count;
			
			enemyTeamGroup.transform.localPosition += (Vector3.down * 64 * groupClampFactor);
		}
		
		// Enables per-frame gauge and cooldown updates in Update and unlocks icon clicks.
		isArenaLoadComplete = true;
		
		yield break;
	}
	
	/// <summary>
	/// Click handler for own-team icons. The checks run in this order: panel loaded, no switch
	/// under way, Fight state, tutorial gate, icon not cooling down, character alive (error
	/// 10001003 otherwise), and not already active. GameManager must then accept the change (error
	/// 10001002 otherwise).
	/// </summary>
	void OnChangePlayerClick(GameObject object_)
	{
		if(isArenaLoadComplete == false)
			return;
		
		if(m_bIs_Player_Change)
			return;
		
		if(GameManager.Instance.GetState(GameManager.State.Fight) == false)
			return;
		
		// During a tutorial, the click is accepted if it completes the current selection step,
		// which is then cleared, or if the tutorial allows dungeon clicks. Any other click is
		// ignored.
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			bool is_clear = true;
			if (TutorialManager.Instance.CheckSelectEventSequence(out is_clear))
			{
				TutorialManager.Instance.ClearSelectEventSequence();	
			}
			else if (TutorialManager.Instance.CheckTutorialDungeonPlayClick == false)
			{
				return;
			}
		}
			
		
		UICharacterIconInGame info = object_.GetComponent< UICharacterIconInGame >();
		
		if(info.ChangeCoolTimeCheck)
			return;
		
		if(info.CheckCharacterDead)
		{
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetDungeonErrorText(10001003);
			return;
		}
		
		System.Guid uid = CharacterManager.Instance.ActivePlayerUID;
		
		if(uid.Equals(info.GetCharacterInfo.guid))
			return;
		
		if( !GameManager.Instance.ChangeControlPlayer(info.GetCharacterInfo.guid) )
		{
			//Error
			DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetDungeonErrorText(10001002);
			return;
		}
		
		
		m_bIs_Player_Change = true;
		// Starts at 1 because, after the refresh below, icon 0 shows the newly active character.
		// Every other icon gets the cooldown.
		for(int i=1; i<this.uiMyTeamIconList.Count; i++)
		{
			this.uiMyTeamIconList[i].ChangeCoolTimeCheck = true;
		}
		
		RefreshMyTeamInfo();
		
		m_bIs_Player_Change = false;
	}

	#endregion UI Common Method
	
	public void SetActive(bool isSwitch)
	{
		gameObject.SetActive(isSwitch);
	}
	
	void OnDestroy()
	{
		characterIconPos = null;
		myIconSp = null;
		myInfoLb = null;
		myTotalHpSl = null;
		myTeamIconGroup = null;
		
		otherIconSp = null;
		otherInfoLb = null;
		otherTotalHpSl = null;
		enemyTeamGroup = null;
		
		timeLb = null;
		
		characterIcon = null;
		
		myTeam = null;
		
		uiMyTeamIconList = null;
		uiEnemyTeamIconList = null;
		
		skillTextPanel = null;
	}
}
