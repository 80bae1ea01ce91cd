using UnityEngine;

/// <summary>
/// Gear portrait used in gear lists, rewards and frames: icon, type background, grade stars,
/// awakening level, equipped marker and select marker. Every widget is optional.
/// </summary>
public class UIGearIcon : MonoBehaviour {

	public UISprite iconSp;
	public UISprite bgSp;
	public UISprite[] gradeSpGroup;
	public UILabel transLb;

	public GameObject equipObj;
	public GameObject selectedCheck;

	private ClientDataManager.Gear_Info gearInfo = new ClientDataManager.Gear_Info();
	private ItemTableManager.STable gearTable;

	private bool isLoadComplete;

	#region public property
	public ClientDataManager.Gear_Info GearItemInfo {
		get { return gearInfo; }
	}

	public ClientDataManager.Gear_Info GetGearInfo {
		get { return gearInfo; }
	}

	public ItemTableManager.STable GetGearTable {
		get { return gearTable; }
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
	/// Owned gear. The icon shows: the gear panels hide the icons of empty slots and read a hidden
	/// icon as an empty slot.
	/// </summary>
	public void SetItem(ClientDataManager.Gear_Info info) {
		gameObject.SetActive(true);
		gearInfo = info;
		ItemTableManager.Instance.FindTable(info.itemCode, out gearTable);

		SetIcon(info.iconName, info.iconBgName);
		SetGrade(info.grade);
		SetTransValue(info.trans, false);

		if(null != equipObj) {
			equipObj.SetActive(info.equipMonID > 0);
		}
	}

	/// <summary>
	/// Gear from the table (rewards, book), not owned.
	/// </summary>
	public void SetItem(ItemTableManager.STable table) {
		gearInfo = new ClientDataManager.Gear_Info();
		gearTable = table;

		SetIcon(ItemTableManager.Instance.GetIconName(table.shape), ItemTableManager.Instance.GetIconBgName(table.type));
		SetGrade(table.grade);
		SetTransValue(0, false);

		if(null != equipObj) {
			equipObj.SetActive(false);
		}
	}

	public void SetSelectGroup(bool isSwitch) {
		if(null != selectedCheck) {
			selectedCheck.SetActive(isSwitch);
		}
	}

	/// <summary>
	/// Awakening level as "+n". Level 0 is shown as "+0" only when isShowZero is set (the book
	/// browses levels from 0); otherwise it leaves the label empty.
	/// </summary>
	public void SetTransValue(int trans, bool isShowZero) {
		if(null != transLb) {
			transLb.text = (trans > 0 || isShowZero) ? string.Format("+{0}", trans.ToString()) : string.Empty;
		}
	}

	private void SetIcon(string iconName, string bgName) {
		if(null != iconSp) {
			iconSp.spriteName = iconName;
		}
		if(null != bgSp) {
			bgSp.spriteName = bgName;
		}
	}

	/// <summary>
	/// The first grade stars are shown: grade 3 lights stars 0 to 2.
	/// </summary>
	private void SetGrade(int grade) {
		if(null == gradeSpGroup) {
			return;
		}
		for(int i = 0; i < gradeSpGroup.Length; ++i) {
			gradeSpGroup[i].gameObject.SetActive(i < grade);
		}
	}

	private void OnDestroy() {
		iconSp = null;
		bgSp = null;
		gradeSpGroup = null;
		transLb = null;
		equipObj = null;
		selectedCheck = null;
		gearInfo = null;
		gearTable = null;
	}
}
