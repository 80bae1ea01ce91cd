using UnityEngine;

/// <summary>
/// Lobby character portrait used in lists, rewards and frames: icon, level, awakening, attribute,
/// grade frame, name, and the select, new and bonus markers. Every widget is optional.
/// </summary>
public class UICharacterIcon : MonoBehaviour {

	public UISprite m_Icon_Sp;
	public UISprite m_Attribute_Sp;
	public UISprite m_Edge_Sp;
	public UILabel m_Level_Lb;
	public UILabel m_Trans_Lb;
	public UILabel m_Name_Lb;

	public GameObject selectGroup;
	public UISprite m_Selected_Check_Sp;

	public GameObject m_New_Obj;
	public GameObject m_BonusExp_Obj;

	public UISlider m_Hp_Sl;

	private ClientDataManager.Mon_Info characterInfo;
	private CharacterTableManager.CTable characterTable;

	private bool isLoadComplete;

	#region public property
	public ClientDataManager.Mon_Info CharacterItemMonInfo {
		get { return characterInfo; }
		set { characterInfo = value; }
	}

	public CharacterTableManager.CTable CharacterTableInfo {
		get { return characterTable; }
	}

	/// <summary>
	/// Free flag for the owner; the result screens use it to mark a card as revealed.
	/// </summary>
	public bool CheckLoadComplete {
		get { return isLoadComplete; }
		set { isLoadComplete = value; }
	}
	#endregion

	/// <summary>
	/// An owned character. isExpedition shows the expedition HP gauge (nBattleHP is a percent).
	/// </summary>
	public void SetItem(ClientDataManager.Mon_Info info, bool isExpedition = false) {
		characterInfo = info;
		CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable);

		SetIcon(info.wszIconName, false);
		SetLevel(info.nLevel, !info.nEnchantLevel.Equals(0));
		SetTrans(info.nPowerUp);
		SetAttribute(info.type);
		SetGrade(info.nGrade);
		SetName(info.wszName);

		if(null != m_Hp_Sl) {
			m_Hp_Sl.gameObject.SetActive(isExpedition);
			if(isExpedition) {
				m_Hp_Sl.value = info.nBattleHP / 100f;
			}
		}
	}

	/// <summary>
	/// An owned character with its current HP, as the expedition result shows it.
	/// </summary>
	public void SetItem(ClientDataManager.Mon_Info info, int hp, int maxHP) {
		SetItem(info, false);

		if(null != m_Hp_Sl) {
			m_Hp_Sl.gameObject.SetActive(true);
			// A zero maxHP leaves the gauge unchanged.
			if(!maxHP.Equals(0)) {
				m_Hp_Sl.value = (float)hp / (float)maxHP;
			}
		}
	}

	/// <summary>
	/// A character from the table (rewards, book, bosses) shown at the given level.
	/// </summary>
	public void SetItem(CharacterTableManager.CTable table, int level) {
		SetTable(table);
		SetLevel(level);
	}

	/// <summary>
	/// A character from the table with no level shown.
	/// </summary>
	public void SetItem(CharacterTableManager.CTable table) {
		SetTable(table);
		if(null != m_Level_Lb) {
			m_Level_Lb.text = string.Empty;
		}
	}

	public void SetIcon(string spriteName, bool isMakePixelPerfect) {
		if(null != m_Icon_Sp) {
			m_Icon_Sp.spriteName = spriteName;
			if(isMakePixelPerfect) {
				m_Icon_Sp.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// The string id depends on whether the character is enchanted; the level fills #@Value@#.
	/// </summary>
	public void SetLevel(int level, bool isEnchant = false) {
		if(null != m_Level_Lb) {
			m_Level_Lb.text = MagiStringUtil.GetReplaceString(isEnchant ? 1000141 : 1000140, "#@Value@#", level.ToString());
		}
	}

	public void SetGrade(int grade) {
		if(null != m_Edge_Sp) {
			m_Edge_Sp.spriteName = string.Format("frame_{0}star", grade.ToString());
			// Same rule as the in-game portrait: the frame only shows from 4 stars up.
			m_Edge_Sp.gameObject.SetActive((4 <= grade));
		}
	}

	public void SetAttribute(CharacterType type) {
		if(null != m_Attribute_Sp) {
			m_Attribute_Sp.spriteName = CharacterManager.Instance.GetCharacterAttributeSpriteName(type);
		}
	}

	public void SetNew(bool isSwitch) {
		if(null != m_New_Obj) {
			m_New_Obj.SetActive(isSwitch);
		}
	}

	public void SetSelectGroup(bool isSwitch) {
		if(null != selectGroup) {
			selectGroup.SetActive(isSwitch);
		}
	}

	/// <summary>
	/// Marks a power-up material of the same character table as the target, which gives the
	/// doubled exp.
	/// </summary>
	public void SetBonusExp(ClientDataManager.Mon_Info target) {
		if(null != m_BonusExp_Obj) {
			m_BonusExp_Obj.SetActive(characterInfo.nTableID.Equals(target.nTableID));
		}
	}

	private void SetTable(CharacterTableManager.CTable table) {
		characterInfo = new ClientDataManager.Mon_Info();
		characterTable = table;

		SetIcon(table.IconName, false);
		SetTrans(0);
		SetAttribute(table.type);
		SetGrade(table.grade);
		SetName(MagiStringUtil.GetString(table.destString));

		if(null != m_Hp_Sl) {
			m_Hp_Sl.gameObject.SetActive(false);
		}
	}

	private void SetTrans(int powerUp) {
		if(null != m_Trans_Lb) {
			m_Trans_Lb.text = (powerUp > 0) ? string.Format("+{0}", powerUp.ToString()) : string.Empty;
		}
	}

	private void SetName(string name) {
		if(null != m_Name_Lb) {
			m_Name_Lb.text = name;
		}
	}

	private void OnDestroy() {
		m_Icon_Sp = null;
		m_Attribute_Sp = null;
		m_Edge_Sp = null;
		m_Level_Lb = null;
		m_Trans_Lb = null;
		m_Name_Lb = null;
		selectGroup = null;
		m_Selected_Check_Sp = null;
		m_New_Obj = null;
		m_BonusExp_Obj = null;
		m_Hp_Sl = null;
		characterTable = null;
	}
}
