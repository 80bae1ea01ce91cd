using UnityEngine;

/// <summary>
/// Top bar of the lobby: player name, rank level and exp, profile icon, gold, jewel and sword
/// counts, and one extra goods slot chosen by the open screen. On sub screens it shows the back
/// button, whose listener the open screen hooks through BackBtnEventListener.
/// </summary>
public class MainBarEvent : MonoBehaviour
{
	public UILabel nameLb;
	public UILabel levelLb;
	public UISlider expSl;
	public UISprite profileIconSp;

	public UILabel goldLb;
	public UILabel jewelLb;
	public UILabel swordLb;

	public GameObject addGoodsGroup;
	public UISprite addGoodsSp;
	public UILabel addGoodsLb;

	public GameObject backBtn;
	public GameObject menuNewObj;

	public GameObject[] effectGroup;

	private ItemType addGoodsType = ItemType.Type_None;

	/// <summary>
	/// Screens add their back handler on open and remove it on close.
	/// </summary>
	public UIEventListener BackBtnEventListener
	{
		get { return UIEventListener.Get(backBtn); }
	}

	void OnEnable()
	{
		// Swords recharge on PatchManager's second timer without a Refresh call, so the counts
		// are redrawn on each tick while the bar is shown.
		if (PatchManager.Instance != null)
			PatchManager.Instance.onTimer += RefreshGoods;
	}

	void OnDisable()
	{
		if (PatchManager.Instance != null)
			PatchManager.Instance.onTimer -= RefreshGoods;
	}

	/// <summary>
	/// isSubMenu true is a screen above the lobby: the back button shows. goodsType other than
	/// Type_None adds that goods count to the bar.
	/// </summary>
	public void OpenMainBar(bool isSubMenu = true, ItemType goodsType = ItemType.Type_None)
	{
		gameObject.SetActive(true);

		if (backBtn != null)
			backBtn.SetActive(isSubMenu);

		addGoodsType = goodsType;

		Refresh();
		RefreshNew();
	}

	public void CloseMainBar()
	{
		gameObject.SetActive(false);
	}

	public void Refresh()
	{
		if (nameLb != null)
			nameLb.text = ClientDataManager.Instance.OwnName;

		if (levelLb != null)
			levelLb.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", ClientDataManager.Instance.OwnRankLevel.ToString());

		if (expSl != null)
		{
			if (ClientDataManager.Instance.OwnRankMax)
				expSl.value = 1f;
			// A zero max exp leaves the gauge unchanged.
			else if (ClientDataManager.Instance.OwnRankMaxExp > 0)
				expSl.value = (float)ClientDataManager.Instance.OwnRankExp / (float)ClientDataManager.Instance.OwnRankMaxExp;
		}

		if (profileIconSp != null)
			profileIconSp.spriteName = ClientDataManager.Instance.OwnIcon;

		RefreshGoods();
	}

	/// <summary>
	/// The menu button's marker: anything new behind the menu's mail, mission, friend or book.
	/// </summary>
	public void RefreshNew()
	{
		if (menuNewObj == null)
			return;

		menuNewObj.SetActive(ClientDataManager.Instance.CheckMailNew
		                     || MissionManager.Instance.CheckMissionNew
		                     || ClientDataManager.Instance.CheckRecommendFriendNew()
		                     || ClientDataManager.Instance.CheckBookNew());
	}

	public void EffectActive(bool isSwitch)
	{
		if (effectGroup == null)
			return;

		for (int i = 0; i < effectGroup.Length; ++i)
		{
			if (effectGroup[i] != null)
				effectGroup[i].SetActive(isSwitch);
		}
	}

	public void OnMenuBtn()
	{
		if (!CheckTutorialClick())
			return;

		if (LobbySceneScriptManager.Instance.menuEvent.MenuActive)
			LobbySceneScriptManager.Instance.menuEvent.CloseMenu();
		else
			LobbySceneScriptManager.Instance.menuEvent.OpenMenu();
	}

	public void OnProfileBtn()
	{
		if (!CheckTutorialClick())
			return;

		LobbySceneScriptManager.Instance.OpenProfile();
	}

	/// <summary>
	/// During the tutorial a forced step is cleared by the click; otherwise the bar takes clicks
	/// only once the tutorial allows it, as the shop's back button does.
	/// </summary>
	private bool CheckTutorialClick()
	{
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
			else if (!TutorialManager.Instance.CheckTutorialMainBarClick)
			{
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(10003002));
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Counts use group separators, e.g. 12500 gives "12,500"; swords show count/max.
	/// </summary>
	private void RefreshGoods()
	{
		if (goldLb != null)
			goldLb.text = string.Format("{0:n0}", GoodsManager.Instance.GetGoodsValue(ItemType.Type_Gold));

		if (jewelLb != null)
			jewelLb.text = string.Format("{0:n0}", GoodsManager.Instance.GetGoodsValue(ItemType.Type_Jewel));

		if (swordLb != null)
			swordLb.text = string.Format("{0}/{1}", GoodsManager.Instance.GetGoodsValue(ItemType.Type_Sword), ClientDataManager.Instance.OwnSwordTicketMax);

		if (addGoodsGroup != null)
		{
			addGoodsGroup.SetActive(!addGoodsType.Equals(ItemType.Type_None));

			if (!addGoodsType.Equals(ItemType.Type_None))
			{
				if (addGoodsSp != null)
					addGoodsSp.spriteName = GoodsManager.Instance.GetSpriteName(addGoodsType);
				if (addGoodsLb != null)
					addGoodsLb.text = string.Format("{0:n0}", GoodsManager.Instance.GetGoodsValue(addGoodsType));
			}
		}
	}

	void OnDestroy()
	{
		nameLb = null;
		levelLb = null;
		expSl = null;
		profileIconSp = null;
		goldLb = null;
		jewelLb = null;
		swordLb = null;
		addGoodsGroup = null;
		addGoodsSp = null;
		addGoodsLb = null;
		backBtn = null;
		menuNewObj = null;
		effectGroup = null;
	}
}
