/*
 * One day cell of the attendance calendar. SetItem writes the day number, finds that day's reward
 * for the current month and loads a matching icon prefab asynchronously, and LoadIconCompleteCB
 * fills the loaded icon from the reward table passed along with the request. OnAttendanceMark
 * covers the cell and, when asked, plays the scale tween on the mark; OnTweenComplete then sets
 * the flag that TweenComplete exposes and that AttendanceEvent's coroutine polls.
 */
using UnityEngine;
using System;

public class AttendanceItem : MonoBehaviour
{
	public UILabel countLb;
	public GameObject completeCoverGroup;
	public UILabel attendanceMarkLb;

	private TweenScale tweenScale;
	
	private GameObject iconObj;

	/// <summary>
	/// Never reset, so once set it stays true for this cell.
	/// </summary>
	private bool isTweenComplete;
	public bool TweenComplete{
		get{
			return isTweenComplete;
		}
	}

	private void Awake()
	{
		attendanceMarkLb.text = MagiStringUtil.GetString(1116006);

		tweenScale = attendanceMarkLb.gameObject.GetComponent<TweenScale>();

		completeCoverGroup.SetActive(false);
	}

	public void SetItem( int count )
	{
		countLb.text = string.Format("{0}", count);

		DailyRewardTableManager.STable _dailyTable = null;
		// With no daily table the previous icon, if any, is left in place.
		if( !DailyRewardTableManager.Instance.FindDailyRewardTable( count, out _dailyTable ) )
		{
			MagiDebug.LogError(string.Format("DailyRewardTable not found. {0}", count));
			return;
		}

		// The old icon is destroyed before the reward lookup, so a day whose reward is missing
		// shows no icon.
		if( iconObj != null )
		{
			UnityEngine.Object.Destroy(iconObj);
		}

		RewardTableManager.STable _table = null;
		// The daily row holds one reward id per month, read by calendar month minus one: March
		// reads index 2.
		if( RewardTableManager.Instance.FindRewardTable( _dailyTable.nRewardIDList[DateTime.Today.Month-1], out _table ) )
		{
			// The four branches load different prefabs; LoadIconCompleteCB switches on the same
			// types to read the component each prefab carries, and the reward table rides along as
			// the single extra parameter.
			Magi.LoadAssetbundle.LoadPrefabComplateCB _callback = null;
			switch( (ItemTableManager.ItemType)_table.nItemType )
			{
				case ItemTableManager.ItemType.Type_Character_Reward:
					_callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadIconCompleteCB);
					PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_attendance/CharacterIcon_Attendance_Token".ToLower() , Guid.Empty, _callback, _table );
					break;
				case ItemTableManager.ItemType.Type_Gear_Reward:
					_callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadIconCompleteCB);
					PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_attendance/GearIcon_Attendance_Token".ToLower() , Guid.Empty, _callback, _table );
					break;
				// 랜덤 캐릭터 추가
				case ItemTableManager.ItemType.Type_Random_Character_Grade_3:
				case ItemTableManager.ItemType.Type_Random_Character_Grade_4:
				case ItemTableManager.ItemType.Type_Random_Character_Grade_5:
				case ItemTableManager.ItemType.Type_Random_Character_Grade_6:
				// 랜덤 아이템 추가
				case ItemTableManager.ItemType.Type_Random_Item_Grade_2:
				case ItemTableManager.ItemType.Type_Random_Item_Grade_3:
				case ItemTableManager.ItemType.Type_Random_Item_Grade_4:
				case ItemTableManager.ItemType.Type_Random_Item_Grade_5:
				case ItemTableManager.ItemType.Type_Random_Item_Grade_6:
				case ItemTableManager.ItemType.Type_Random_Character:
				case ItemTableManager.ItemType.Type_Random_Gear:

					_callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadIconCompleteCB);
					PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_attendance/RandomIcon_Attendance_Token".ToLower() , Guid.Empty, _callback, _table );
					break;
				default:
					_callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadIconCompleteCB);
					PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_attendance/GoodsIcon_Attendance_Token".ToLower() , Guid.Empty, _callback, _table );
					break;
			}
		}
	}

	public void OnAttendanceMark(bool isActive)
	{
		// The cover and mark label are shown for past and current days alike; only the tween
		// differs.
		completeCoverGroup.SetActive(true);
		attendanceMarkLb.gameObject.SetActive(true);

		if(isActive)
		{
			// 당일 출석했을때만 트윈
			tweenScale.gameObject.SetActive(true);
			tweenScale.Play(true); // Unity5와 NGUI 3.8 업그레이드후 추가
		}
	}

	public void OnTweenComplete()
	{
		isTweenComplete = true;
	}

	private void LoadIconCompleteCB( string tableName, GameObject o, Guid uid, string name, params object[] param )
	{
		// The new child replaces iconObj; param[0] is the reward table handed to LoadPrefab in
		// SetItem.
		iconObj = NGUITools.AddChild(gameObject, o, true, true);

		RewardTableManager.STable _table = (RewardTableManager.STable)param[0];

		switch( (ItemTableManager.ItemType)_table.nItemType )
		{
			case ItemTableManager.ItemType.Type_Character_Reward:
				UICharacterIcon _char = iconObj.GetComponent<UICharacterIcon>();

				CharacterTableManager.CTable _cTable = null;
				// For character rewards nItemTypeValue is a character table id, shown at level 1;
				// for gear rewards it is an item table id.
				if( CharacterTableManager.Instance.FindTable( (int)_table.nItemTypeValue , out _cTable ) )
				{
					_char.SetItem(_cTable, 1);
				}
				break;
			case ItemTableManager.ItemType.Type_Gear_Reward:
				UIGearIcon _gear = iconObj.GetComponent<UIGearIcon>();

				ItemTableManager.STable _stable = null;
				if( ItemTableManager.Instance.FindTable((int)_table.nItemTypeValue, out _stable) )
				{
					_gear.SetItem(_stable);
				}
				break;
			// 랜덤 캐릭터 추가
			case ItemTableManager.ItemType.Type_Random_Character_Grade_3:
			case ItemTableManager.ItemType.Type_Random_Character_Grade_4:
			case ItemTableManager.ItemType.Type_Random_Character_Grade_5:
			case ItemTableManager.ItemType.Type_Random_Character_Grade_6:
			// 랜덤 아이템 추가
			case ItemTableManager.ItemType.Type_Random_Item_Grade_2:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_3:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_4:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_5:
			case ItemTableManager.ItemType.Type_Random_Item_Grade_6:
			case ItemTableManager.ItemType.Type_Random_Character:
			case ItemTableManager.ItemType.Type_Random_Gear:
				UIGoodsIcon _random = iconObj.GetComponent<UIGoodsIcon>();
				// Random rewards show the type's name with the flag set to true, while plain goods
				// show the amount with group separators, such as 15000 as 15,000 under an English
				// culture.
				_random.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)_table.nItemType), GoodsManager.Instance.GetItemName((ItemType)_table.nItemType), true );
				break;
			default:
				UIGoodsIcon _goods = iconObj.GetComponent<UIGoodsIcon>();
				_goods.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)_table.nItemType), string.Format("{0:n0}", _table.nItemTypeValue), false );
				break;
		}
	}

	private void OnDestroy()
	{
		countLb = null;
		completeCoverGroup = null;
		attendanceMarkLb = null;

		tweenScale = null;

		iconObj = null;
	}
}
