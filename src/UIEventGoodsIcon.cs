/*
 * Serializable slot for one day of the special event, held in SpecialAttendanceEvent's icon array.
 * Each Set method shows the slot, writes the day label, and covers the slot when its day id is at
 * or below the current reward step. The token variants also instantiate the given token prefab
 * under obj and fill it for a character, gear, random or goods reward. ActiveCover shows the cover
 * with its tween when a new reward is claimed.
 */
using UnityEngine;
using System;

[Serializable]
public class UIEventGoodsIcon
{
	public GameObject obj;

	public UILabel dailyLb;

	public GameObject coverObj;
	
	/// <summary>
	/// Holds the instantiated token so the next set call can destroy it first.
	/// </summary>
	private GameObject iconObj;

	/// <summary>
	/// Updates only the label and cover, leaving any existing token icon untouched.
	/// </summary>
	public void SetIcon( SpecialEventItemInfo info )
	{
		obj.SetActive(true);

		if( dailyLb != null )
		{
			dailyLb.text = MagiStringUtil.GetReplaceString(1116011, "#@Day@#", info.id.ToString());
		}

		// Days up to the reward step count as received: at step 3, days 1 to 3 are covered.
		coverObj.SetActive( info.id <= SpecialEventManager.Instance.GetRewardStep );
	}

	public void SetCharacterIcon( GameObject token, SpecialEventItemInfo info )
	{
		obj.SetActive(true);
		
		if( dailyLb != null )
		{
			dailyLb.text = MagiStringUtil.GetReplaceString(1116011, "#@Day@#", info.id.ToString());
		}

		// Each setter instantiates the token prefab under obj and keeps the new child in iconObj.
		// The icon of an earlier open is replaced, not stacked.
		if( iconObj != null )
		{
			UnityEngine.Object.Destroy(iconObj);
		}
		iconObj = NGUITools.AddChild(obj, token, true, true);

		UICharacterIcon iconData = iconObj.GetComponent<UICharacterIcon>();
		
		CharacterTableManager.CTable _cTable = null;
		// rewardValue is a character table id here, shown at level 1; in SetGearIcon it is an item
		// table id.
		if( CharacterTableManager.Instance.FindTable(info.rewardValue, out _cTable) )
		{
			iconData.SetItem(_cTable, 1);
		}

		coverObj.SetActive( info.id <= SpecialEventManager.Instance.GetRewardStep );
	}

	public void SetGearIcon( GameObject token, SpecialEventItemInfo info )
	{
		obj.SetActive(true);
		
		if( dailyLb != null )
		{
			dailyLb.text = MagiStringUtil.GetReplaceString(1116011, "#@Day@#", info.id.ToString());
		}

		// The icon of an earlier open is replaced, not stacked.
		if( iconObj != null )
		{
			UnityEngine.Object.Destroy(iconObj);
		}
		iconObj = NGUITools.AddChild(obj, token, true, true);

		UIGearIcon iconData = iconObj.GetComponent<UIGearIcon>();
		
		ItemTableManager.STable _table = null;
		if( ItemTableManager.Instance.FindTable(info.rewardValue, out _table) )
		{
			iconData.SetItem(_table);
		}

		coverObj.SetActive( info.id <= SpecialEventManager.Instance.GetRewardStep );
	}

	public void SetRandomIcon( GameObject token, SpecialEventItemInfo info )
	{
		obj.SetActive(true);
		
		if( dailyLb != null )
		{
			dailyLb.text = MagiStringUtil.GetReplaceString(1116011, "#@Day@#", info.id.ToString());
		}

		// The icon of an earlier open is replaced, not stacked.
		if( iconObj != null )
		{
			UnityEngine.Object.Destroy(iconObj);
		}
		iconObj = NGUITools.AddChild(obj, token, true, true);

		UIGoodsIcon iconData = iconObj.GetComponent<UIGoodsIcon>();

		// Random rewards also get the random type's grade written as the level text, and the flag
		// is true; SetGoodsIcon passes false.
		iconData.SetItem( GoodsManager.Instance.GetSpriteName((ItemType)info.rewardType), GoodsManager.Instance.GetSpecialEventGoodsValueText((ItemType)info.rewardType, info.rewardValue), true );
		iconData.SetLevel( GoodsManager.Instance.GetRandomItemsGrade( (ItemType)info.rewardType ).ToString() );

		coverObj.SetActive( info.id <= SpecialEventManager.Instance.GetRewardStep );
	}

	public void SetGoodsIcon( GameObject token, SpecialEventItemInfo info )
	{
		obj.SetActive(true);
		
		if( dailyLb != null )
		{
			dailyLb.text = MagiStringUtil.GetReplaceString(1116011, "#@Day@#", info.id.ToString());
		}

		// The icon of an earlier open is replaced, not stacked.
		if( iconObj != null )
		{
			UnityEngine.Object.Destroy(iconObj);
		}
		iconObj = NGUITools.AddChild(obj, token, true, true);
		
		UIGoodsIcon iconData = iconObj.GetComponent<UIGoodsIcon>();

		iconData.SetItem( GoodsManager.Instance.GetSpriteName((ItemType)info.rewardType), GoodsManager.Instance.GetSpecialEventGoodsValueText((ItemType)info.rewardType, info.rewardValue), false );

		coverObj.SetActive( info.id <= SpecialEventManager.Instance.GetRewardStep );
	}

	public void ActiveCover()
	{
		// Without a TweenScale on the cover, it is shown without animation.
		TweenScale _ts = coverObj.GetComponent<TweenScale>();

		coverObj.SetActive(true);

		if( _ts != null )
		{
			_ts.PlayForward();
		}
	}

	~UIEventGoodsIcon()
	{
		obj = null;

		dailyLb = null;

		coverObj = null;

		iconObj = null;
	}
}
