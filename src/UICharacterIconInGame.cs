/*
 * Shows one character's portrait, level, grade frame, attribute, HP bar and dead state in the
 * in-game team list. SetItem fills the static parts from a Mon_Info, looks up the live Character
 * by guid among players or enemies, and marks the icon dead when none is found; UpdateGauge later
 * refreshes HP from that cached character. The attribute-advantage marker is shown only in the
 * listed stage categories and only while the icon is not marked dead, and SetDeadGroup hides it
 * whenever the icon is marked dead.
 */
using UnityEngine;

public class UICharacterIconInGame : MonoBehaviour {

    public UISprite m_Icon_Sp;
	public UISprite m_Attribute_Sp;
	public UISprite m_Edge_Sp;
	public UILabel m_Level_Lb;
	public UILabel m_Trans_Lb;
	
	public UISprite m_CoolTime_Sp;
	public UILabel m_CoolTime_Lb;
	
	public UISlider m_Hp_Sl;
	
	public GameObject attributeUpperGroup;
	public GameObject deadGroup;
	
	private Character character;
	
	private ClientDataManager.Mon_Info teamInfo;
	
	private bool isCharacterChangeCoolTime;
	
	#region public property
	public Character GetCharacter { get { return character; } }
	
	public ClientDataManager.Mon_Info GetCharacterInfo { get { return teamInfo; } }
	
	public bool ChangeCoolTimeCheck {
		get {
			return isCharacterChangeCoolTime;
		}
		set {
			isCharacterChangeCoolTime = value;
		}
	}
	
	/// <summary>
	/// Reads the dead overlay's visibility, so it reflects the last SetItem or UpdateGauge call
	/// rather than the character itself.
	/// </summary>
	public bool CheckCharacterDead {
		get {
			return deadGroup.activeSelf;
		}
	}
	
	public CharacterType Type {
		get {
			if(null == character) return CharacterType.NONE;
			return character.STable.type;
		}
	}
	#endregion
	
	private void Awake() {
		//set cooltime ready state
		m_CoolTime_Sp.fillAmount = 0;
		m_CoolTime_Lb.text = string.Empty;
	}
	
	public void SetItem(ClientDataManager.Mon_Info myTeamInfo, bool isMyTeam = true) {
		if(null != m_Icon_Sp) { //set icon spire
			m_Icon_Sp.spriteName = myTeamInfo.wszIconName;
		}
		if(null != m_Level_Lb) { //set characcter level
			// One of two string IDs is chosen by whether nEnchantLevel is 0, with nLevel filled
			// into the #@Value@# slot.
			m_Level_Lb.text = MagiStringUtil.GetReplaceString(myTeamInfo.nEnchantLevel.Equals(0) ? 1000140 : 1000141, "#@Value@#", myTeamInfo.nLevel.ToString());
		}
		if(null != m_Trans_Lb) { //set characcter transcendend level
			// nPowerUp 3 shows +3; 0 or less shows nothing.
			m_Trans_Lb.text = (myTeamInfo.nPowerUp > 0) ? string.Format("+{0}", myTeamInfo.nPowerUp.ToString()) : string.Empty;
		}
		if(null != m_Attribute_Sp) { //set attribut type
			m_Attribute_Sp.spriteName = CharacterManager.Instance.GetCharacterAttributeSpriteName(myTeamInfo.type);
		}
		if(null != m_Edge_Sp) { //set grade type
			// The frame sprite name follows the grade, e.g. grade 5 gives frame_5star, but the
			// frame is shown only for grade 4 and above.
			m_Edge_Sp.spriteName = string.Format("frame_{0}star", myTeamInfo.nGrade.ToString());
			m_Edge_Sp.gameObject.SetActive((4 <= myTeamInfo.nGrade));
		}
		CharacterType advantageType = CharacterManager.Instance.GetAdvantageCharacterType(myTeamInfo.type);
		// In these categories the marker shows when this character's advantage type equals the
		// enemy attribute reported by GameManager.
		if(StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.NORMAL)
		|| StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.INFINITE)
		|| StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.TIME_ATTACK)
		|| StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.BOSS_ATTACK)) { //if an advantage appears
			// This uses the dead state left by earlier calls, since this call only sets it further
			// below.
			if(!deadGroup.activeSelf) { //if not dead
				attributeUpperGroup.SetActive(advantageType.Equals(GameManager.Instance.GetEnemyAttributeType));
			}
		} else if(StageManager.Instance.stageTable.category.Equals(StageTableManager.Category.EXPEDITION)) { //if a team fight
			if(!deadGroup.activeSelf) { //if not dead
				if(isMyTeam) { //if player's team
					attributeUpperGroup.SetActive(advantageType.Equals(CharacterManager.Instance.ActiveEnemy.STable.type));
				}
			}
		}
		if(isMyTeam) { //if player's team
			// The lookup writes straight into the character field; if no player is found, HP is
			// set to 0 and the icon is marked dead.
			if(CharacterManager.Instance.FindHashPlayer(myTeamInfo.guid, out character)) { //search player
				if(null != character) {
					// The ratio is skipped when maxHP is 0; otherwise e.g. 300 of 1200 HP gives a
					// slider value of 0.25.
					if(!character.maxHP.Equals(0)) {
						m_Hp_Sl.value = ((float)character.HP / (float)character.maxHP);
					}
				}
			} else {
				m_Hp_Sl.value = 0; //is not player's
				if(null != m_Hp_Sl.valueWidget) {
					// Shows 0 over the stored max HP, e.g. 0/1200.
					m_Hp_Sl.valueWidget.text = string.Format("{0}/{1}", 0, myTeamInfo.nMaxHP);
				}
				SetDeadGroup(true);
			}
		} else {
			if(CharacterManager.Instance.FindHashEnemy(myTeamInfo.guid, out character)) { //search enemy
				if(null != character) {
					if(!character.maxHP.Equals(0)) {
						m_Hp_Sl.value = ((float)character.HP / (float)character.maxHP);
					}
				}
			} else {
				m_Hp_Sl.value = 0; //is not enemy's
				if(null != m_Hp_Sl.valueWidget) {
					m_Hp_Sl.valueWidget.text = string.Format("{0}/{1}", 0, myTeamInfo.nMaxHP);
				}
				SetDeadGroup(true);
			}
		}
		teamInfo = myTeamInfo;
		gameObject.SetActive(true);
	}
	
	public void UpdateGauge() {
		// Does nothing until SetItem has found a character with a positive maxHP.
		if((null != character) && (0 < character.maxHP)) {
			m_Hp_Sl.value = ((float)character.HP / (float)character.maxHP);
			
			if(null != m_Hp_Sl.valueWidget) {
				m_Hp_Sl.valueWidget.text = string.Format("{0}/{1}", character.HP, character.maxHP);
			}
			SetDeadGroup(!character.CheckCharacterAlive);
		}
	}
	
	private void SetDeadGroup(bool isSwitch) {
		if(null != deadGroup) {
			// Toggles only on a real change: activeSelf equal to !isSwitch means the overlay
			// differs from the wanted state.
			if(deadGroup.activeSelf.Equals(!isSwitch))
				deadGroup.SetActive(isSwitch);
		}
		if(isSwitch && (null != attributeUpperGroup)) {
			attributeUpperGroup.SetActive(false);
		}
	}
	
	private void OnDestroy() {
		m_Icon_Sp = null;
		m_Attribute_Sp = null;
		m_Edge_Sp = null;
		m_Level_Lb = null;
		m_Trans_Lb = null;
		m_CoolTime_Sp = null;
		m_CoolTime_Lb = null;
		m_Hp_Sl = null;
		attributeUpperGroup = null;
		deadGroup = null;
		character = null;
	}
}
