/*
 * Reward frame that pages through a reward list one icon at a time. InitFrame sets the labels and
 * the success or failure styling. SetReward copies the list and shows its first entry. OnLeft and
 * OnRight step the index. Each step rebuilds a single icon under rewardGroup and updates which
 * arrow buttons are visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRewardBoxFrame : MonoBehaviour
{

	private enum ColorIndex
	{
		Type_None = -1,

		Type_Success = 0,
		Type_Fail,

		Type_End
	}

	private enum IconType
	{
		Type_None = -1,

		Type_Character = 0,
		Type_Gear,
		Type_Item,

		Type_End
	}

	public UILabel titleLb;
	public GameObject rewardGroup;
	public GameObject iconObj;
	public GameObject nonGroup;
	public UILabel nonLb;

	public GameObject leftBtn;
	public GameObject rightBtn;

	public Color[] textColor;
	public GameObject[] iconGroup;

	/// <summary>
	/// Index of the reward now shown; SetIcon reads rewardList at this position.
	/// </summary>
	private int rewardListCount;
	private GameObject rewardObj;
	private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();

	public void InitFrame(bool isSuccess)
	{
		titleLb.text = MagiStringUtil.GetString(1106006);
		nonLb.text = MagiStringUtil.GetString(1002101);

		leftBtn.SetActive(false);
		rightBtn.SetActive(false);

		// On success the title keeps its current color; on failure it takes the second entry of
		// textColor.
		titleLb.color = isSuccess ? titleLb.color : textColor[(int)ColorIndex.Type_Fail];

		iconObj.SetActive(isSuccess);
		nonGroup.SetActive(!isSuccess);
	}

	public void SetReward(List<RewardKeyPair> list)
	{
		rewardList.Clear();
		rewardList.AddRange(list);
		rewardListCount = 0;
		iconObj.SetActive(false);

		SetIcon();
	}

	public void OnLeft()
	{
		rewardListCount -= 1;
		SetIcon();
	}

	public void OnRight()
	{
		rewardListCount += 1;
		SetIcon();
	}

	private void SetIcon()
	{
		if (rewardObj != null)
		{
			// Only one reward icon exists at a time, so the previous one is destroyed before the
			// next is created.
			NGUITools.Destroy(rewardObj);
		}

		RewardKeyPair pair = rewardList[rewardListCount];
		switch (pair.type)
		{
			case "Character":
				rewardObj = NGUITools.AddChild(rewardGroup, iconGroup[(int)IconType.Type_Character]);
				UICharacterIcon uiCharacter = rewardObj.GetComponent<UICharacterIcon>();

				CharacterTableManager.CTable character;
				if (CharacterTableManager.Instance.FindTable(pair.code, out character))
				{
					uiCharacter.SetItem(character, 1);
				}

				break;
			case "Item":
				// Item rewards use the gear prefab slot, while Goods rewards use the item slot.
				rewardObj = NGUITools.AddChild(rewardGroup, iconGroup[(int)IconType.Type_Gear]);
				UIGearIcon uiGear = rewardObj.GetComponent<UIGearIcon>();

				ItemTableManager.STable item;
				if (ItemTableManager.Instance.FindTable(pair.code, out item))
				{
					uiGear.SetItem(item);
				}

				break;
			case "Goods":
				rewardObj = NGUITools.AddChild(rewardGroup, iconGroup[(int)IconType.Type_Item]);
				UIGoodsIcon uiGoods = rewardObj.GetComponent<UIGoodsIcon>();

				uiGoods.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)pair.code),
					GoodsManager.Instance.GetRewardGoodsValueText((ItemType)pair.code, pair.count),
					false);
				break;
		}

		// With three rewards, index 0 shows only the right button, index 1 shows both and index 2
		// shows only the left; a single reward shows neither.
		leftBtn.SetActive(!rewardListCount.Equals(0));
		rightBtn.SetActive(!rewardListCount.Equals(rewardList.Count - 1));
	}

	private void OnDestroy()
	{
		titleLb = null;
		rewardGroup = null;
		iconObj = null;
		nonGroup = null;
		nonLb = null;
		leftBtn = null;
		rightBtn = null;
		textColor = null;
		iconGroup = null;
		rewardList = null;
		rewardObj = null;
	}
}
