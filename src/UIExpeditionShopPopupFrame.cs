/*
 * Runs the purchase confirmation popup for one expedition medal shop entry. OpenFrame stores the
 * entry, product ID and slot, and shows the price in medals, colored by whether the player can
 * afford it. It then clones the given icon prefab under itemGroupObj, fills the icon according to
 * the entry type and plays the scale tween. OnOk checks the medal balance and inventory room
 * again, then sends the buy request with the stored product ID and slot. ClosePanel destroys the
 * cloned icon and rewinds the tween. OnOk reads info, so OpenFrame must run first.
 */
using UnityEngine;

public class UIExpeditionShopPopupFrame : MonoBehaviour
{
	/// <summary>
	/// Values index textColor, with Enable at 0 and Disable at 1, so textColor needs at least two
	/// entries.
	/// </summary>
	private enum ColorIndex
	{
		Type_None = -1,
		Type_Enable,
		Type_Disable,
		Type_End
	};

	public GameObject tweenUIGroup;
	private TweenScale tweenScale;

	public UILabel titleLb;
	public UILabel buyItemTextLb;
	public UILabel cancelBtnLb;
	public UILabel buyBtnLb;
	public UILabel buyPriceLb;

	public GameObject itemGroupObj;

	private PointShopInfo info = null;
	private GameObject createObj = null;
	private int productID;
	private int slotNumber;

	public UnityEngine.Color[] textColor;



	void Awake()
	{
		// Needs tweenUIGroup to be assigned; if the TweenScale is missing, ClosePanel returns
		// without hiding anything.
		tweenScale = tweenUIGroup.GetComponent<TweenScale>();
		if(titleLb != null)
		{
			titleLb.text = MagiStringUtil.GetString(1118058);
		}

		if(buyItemTextLb != null)
		{
			buyItemTextLb.text = MagiStringUtil.GetString(1118059);
		}

		if(buyBtnLb != null)
		{
			buyBtnLb.text = MagiStringUtil.GetString(1102202);
		}

		if(cancelBtnLb != null)
		{
			cancelBtnLb.text = MagiStringUtil.GetString(1102210);
		}
	}

	public void OpenFrame(PointShopInfo shopInfo, int pID, int sID, GameObject iconObj)
	{
		gameObject.SetActive(true);

		info = shopInfo;
		productID = pID;
		slotNumber = sID;

		if(buyPriceLb != null)
		{
			// n0 adds group separators and drops decimals, so 12000 shows as "12,000" in an
			// English culture.
			buyPriceLb.text =  string.Format("{0:n0}",shopInfo.price);
			if(!GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Expedition_Medal, shopInfo.price))
			{
				buyPriceLb.color = textColor[(int)ColorIndex.Type_Disable];
			}
			else
			{
				buyPriceLb.color = textColor[(int)ColorIndex.Type_Enable];
			}
		}


		// Only one cloned icon is kept; opening again destroys the previous clone before adding
		// the new one.
		if(createObj != null)
		{
			Destroy(createObj);
		}

		createObj = NGUITools.AddChild(itemGroupObj, iconObj, true, true);

		switch(shopInfo.type)
		{
		case PointShopType.Type_Character:
			UICharacterIcon chrIcon = createObj.GetComponent<UICharacterIcon>();
			CharacterTableManager.CTable cTable = null;
			if(CharacterTableManager.Instance.FindTable(shopInfo.code, out cTable))
			{
				chrIcon.SetItem(cTable, 1);
			}
			else
			{
				// A failed lookup returns before the tween plays, though the frame was already
				// activated above.
				return;
			}
			break;
		case PointShopType.Type_Gear:
			UIGearIcon gearIcon = createObj.GetComponent<UIGearIcon>();
			ItemTableManager.STable sTable = null;
			// The item table key is the entry code plus one, so code 5000 looks up 5001.
			if(ItemTableManager.Instance.FindTable(shopInfo.code + 1, out sTable))
			{
				gearIcon.SetItem(sTable);
			}
			else
			{
				return;
			}
			break;
		default:
			UIGoodsIcon goodsIcon = createObj.GetComponent<UIGoodsIcon>();
			// Any other type treats code as an ItemType and value as the amount, so a value of
			// 1500 shows as "x1,500".
			goodsIcon.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)shopInfo.code), string.Format("x{0:n0}", shopInfo.value), GoodsManager.Instance.GetItemName((ItemType)shopInfo.code), false);
			break;
		}

		tweenScale.gameObject.SetActive(true);
		tweenScale.Play(true);
	}

	public void ClosePanel()
	{   
		if (tweenScale == null) return;

		if(createObj != null)
		{
			Destroy(createObj);
		}
		
		gameObject.SetActive(false);
		tweenScale.ResetToBeginning();
	}

	/// <summary>
	/// When the open tween finishes during a tutorial, this clears the waiting tutorial event.
	/// </summary>
	public void TweenComplete()
	{   
		//튜토리얼에서 온거면 완료처리한다.
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.ClearEventSequence();
		}
	}	

	public void OnOk()
	{   
		// Ignores the press while a lobby server post is in flight, so a second tap cannot queue
		// another purchase.
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

		// The price color set in OpenFrame does not block buying, so the balance is checked here
		// at press time.
		if(!GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Expedition_Medal, info.price))
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetReplaceString(1102208, "#@PriceType@#", GoodsManager.Instance.GetItemName(ItemType.Type_Expedition_Medal)));
			return;
		}

		switch(info.type)
		{
		case PointShopType.Type_Character:
			// Storage counts as full when the count reaches the maximum; the message asks for room
			// for one.
			if(ClientDataManager.Instance.OwnPlayerMax <= ClientDataManager.Instance.GetAllMonster_List_Count())
			{
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(
					MessageBoxEvent.Type.Type_Character_Inv_Lack,
					MagiStringUtil.GetReplaceString(10003009, "#@value@#", "1"),
					MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
				return;
			}
			break;

		case PointShopType.Type_Gear:
			if(ClientDataManager.Instance.OwnGearMax <= ClientDataManager.Instance.GetGear_List_Count())
			{
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(
					MessageBoxEvent.Type.Type_Gear_Inv_Lack,
					MagiStringUtil.GetReplaceString(10003011, "#@value@#", "1"),
					MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
				return;
			}
			break;
		}
		// Types other than character and gear skip the storage check.
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionShopBuy(productID, slotNumber);
	}

	void OnDestroy()
	{
		tweenUIGroup = null;
		tweenScale = null;
		
		titleLb = null;
		buyItemTextLb = null;
		cancelBtnLb = null;
		buyBtnLb = null;
		buyPriceLb = null;

		itemGroupObj = null;
		
		info = null;
		createObj = null;
		
		textColor = null;
	}
}
