/*
 * Runs the lobby shop. OpenShop shows the main bar, hooks its back button, activates the panel,
 * stores the category and asks the lobby server for the shop list; RespShopEnter then builds that
 * category's page. SetShopPanelType updates the category toggles, destroys the existing entries
 * and instantiates one list item per ShopInfo from ShopManager. Clicking an item stores its
 * ShopInfo and opens the buy popup, whose prefab is loaded and instantiated on first use and
 * reused afterward. Purchase responses refresh the main bar and are forwarded to the popup, and
 * CloseShop unhooks the back button and resets the toggles.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable so the toggle entries can be filled in the inspector as elements of toggleGroup.
/// </summary>
[System.Serializable]
public class UIShopToggle {
	public UIToggle toggle;
	public UILabel titleLb;
	public GameObject	newObj;

	~UIShopToggle() {
		toggle	= null;
		titleLb	= null;
		newObj	= null;
	}
}

public class ShopEvent : MonoBehaviour {
	/// <summary>
	/// Entry i corresponds to ShopCategory value i; Awake, SetShopPanelType and OnShopToggleBtn all
	/// rely on this order.
	/// </summary>
	public UIShopToggle[] toggleGroup;
	/// <summary>
	/// One item prefab per category, indexed by (int)currentShopCategory in UpdateShopList.
	/// </summary>
	public GameObject[] shopItemGroup;

	public UIScrollBar shopScrollBar;
	public UIScrollView shopView;
	public GameObject shopGrid;
	
	public TweenSprite npcSprite;

										//0 = on		//1 = on  Edge		//2 = off		//3 = off edge
	public Color[] textColor;


	public string soundPathName = string.Empty;
	/// <summary>
	/// Indices into textColor for the on and off label colors and their outline colors.
	/// </summary>
	private enum ColorIndex {
		Type_None		= -1,

		Type_Enable		= 0,
		Type_EnableEdge,
		Type_Disable,
		Type_DisableEdge,

		Type_End,
	}

	/// <summary>
	/// Created on the first item click by LoadPanelComplateCB and kept for later clicks.
	/// </summary>
	private ShopFrontPanel_Buy	shopBuyPanel;
	private ShopInfo		currentShopInfo 	= new ShopInfo();
	private string frontBuyPanelString			= "ui/ui_lobby/ui_lobby_shop/panel_shop_popup_ui";
	/// <summary>
	/// Set by OpenShop, SetShopPanelType and OnShopToggleBtn; read when choosing the item prefab
	/// and the active toggle.
	/// </summary>
	private ShopCategory currentShopCategory	= ShopCategory.Type_Cash;
	public ShopCategory GetCurrentShopCategory {
		get { return currentShopCategory; }
	}
	public ShopInfo GetCurrentShopInfo {
		get { return currentShopInfo; }
	}

	private void Awake() {
		for(int i=0; i<toggleGroup.Length; ++i) {
			// Label text ids are consecutive: toggle 0 uses 1102001, toggle 1 uses 1102002, and so
			// on.
			toggleGroup[i].titleLb.text	= MagiStringUtil.GetString(1102001 + i);
		}
		gameObject.SetActive(false);
		LobbySceneScriptManager.Instance.SetPanelLoadComplete	= true;
	}

	public void OpenShop(ShopCategory category = ShopCategory.Type_Character) {
		ClientDataManager.Instance.CurrentTopPanel	= ClientDataManager.Panel_Type.Panel_Shop;

		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_Friend_Point);
		// Each OpenShop adds this handler and CloseShop removes one copy, so opens and closes must
		// alternate for the back button to run it once.
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick	+= OnShopPrevBtn;

		AudioClipManager.Instance.LoadSound(soundPathName);

		if(null != shopBuyPanel && shopBuyPanel.gameObject.activeSelf) {
			shopBuyPanel.ClosePanel();
		}
		
		gameObject.SetActive(true);

		currentShopCategory	= category;
		// The page is built later in RespShopEnter from the category stored above.
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendShopList(currentShopCategory);
	}

	public void RespShopEnter() {
		SetShopPanelType(currentShopCategory);

		// Lets the tutorial manager act once the shop page exists.
		if(TutorialManager.Instance.CheckTutorialProgress) {
			TutorialManager.Instance.CheckTutorial();
		}
		npcSprite.TweenOn();
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	//상점 닫기
	public void CloseShop() {
		if(null != shopBuyPanel && shopBuyPanel.gameObject.activeSelf) {
			shopBuyPanel.ClosePanel();
		}
		LobbySceneScriptManager.Instance.m_MainBarEvent.BackBtnEventListener.onClick	-= OnShopPrevBtn;
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(false, ItemType.Type_None);

		DeleteItem();

		shopScrollBar.value	= 0f;
		for(int i=0; i<toggleGroup.Length; ++i) {
			SetToggleButton(toggleGroup[i], false);
		}
		npcSprite.TweenOff();
		gameObject.SetActive(false);
	}

	public void Refresh() {
		SetShopPanelType(currentShopCategory);
	}
    
	//뒤로가기 버튼
	private void  OnShopPrevBtn(GameObject obj) {
		// During the tutorial, a pending forced sequence is cleared and leaving proceeds; without
		// one, leaving needs CheckTutorialMainBarClick, otherwise a warning is shown and the
		// method returns.
		if(TutorialManager.Instance.CheckTutorialProgress) {
			if(TutorialManager.Instance.CheckSelectEventSequence()) {		//튜토리얼 중 강제조작이 있다면 강제조작값 모두 clear
				TutorialManager.Instance.ClearSelectEventSequence();
			}
			else if(false == TutorialManager.Instance.CheckTutorialMainBarClick) {
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(10003002));	
				return;
			}
		}
		MagiUtil.CameraFadeCB fadeCB	= ClientDataManager.Instance.OpenPrevPanel;
		// The previous panel is opened when the camera fade invokes this callback.
		LobbySceneScriptManager.Instance.SetCameraFade(fadeCB);
	}

	//현재 선택된 패널인지 확인 (true = 현재 선택된 패널)
	public bool CheckSelectShopPanelType(ShopCategory category) {
		return currentShopCategory.Equals(category);
	}
    
	//상점종류 패널 선택
	public void SetShopPanelType(ShopCategory selectType) {
		if(null != shopBuyPanel && shopBuyPanel.gameObject.activeSelf) {
			shopBuyPanel.ClosePanel();
		}

		currentShopCategory			= selectType;
		shopScrollBar.value		= 0f;
		for(int i=0; i<toggleGroup.Length; ++i) {
			// Toggle i is on exactly when i equals the category's numeric value; ShopManager's
			// free-time flags decide whether the new marker shows.
			SetToggleButton(toggleGroup[i], i.Equals((int)currentShopCategory), (ShopCategory)i);
		}
	
		// Old entries are destroyed before ShopManager is asked, so an empty or failed lookup
		// leaves an empty list.
		DeleteItem();

		List<ShopInfo>		originShopList	= new List<ShopInfo>();
		if(ShopManager.Instance.GetShopList(selectType, ref originShopList)) {
			UpdateShopList(originShopList);
		}
	}
    
	//상점종류 선택(typeBtn)
	public void OnShopToggleBtn(GameObject obj) {
		for(int i=0; i<toggleGroup.Length; ++i) {
			// SetToggleButton returns true only for the toggle whose object was clicked; if its
			// category is already current, the method returns there and the list is not rebuilt.
			if(SetToggleButton(toggleGroup[i], toggleGroup[i].toggle.gameObject.Equals(obj), (ShopCategory)i)) {
				if(currentShopCategory.Equals((ShopCategory)i)) {
					return;	
				}
				else {
					currentShopCategory	= (ShopCategory)i;
				}
			}
		}
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
            {		//튜토리얼 중 강제조작이 있다면 강제조작값 모두 clear
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }
        SetShopPanelType(currentShopCategory);
	}

	/// <summary>
	/// Used only when closing; it sets the colors and the toggle value but leaves the new marker
	/// alone.
	/// </summary>
	private bool SetToggleButton(UIShopToggle toggle, bool isSwitch) {
		toggle.toggle.value	= isSwitch;

		// An on toggle uses textColor[0] for text and [1] for the outline; an off toggle uses [2]
		// and [3].
		toggle.titleLb.color		= textColor[(int)(isSwitch ? ColorIndex.Type_Enable : ColorIndex.Type_Disable)];
		toggle.titleLb.effectColor	= textColor[(int)(isSwitch ? ColorIndex.Type_EnableEdge : ColorIndex.Type_DisableEdge)];

		return isSwitch;
	}

	private bool SetToggleButton(UIShopToggle toggle, bool isSwitch, ShopCategory category) {
		toggle.toggle.value	= isSwitch;

		toggle.titleLb.color		= textColor[(int)(isSwitch ? ColorIndex.Type_Enable : ColorIndex.Type_Disable)];
		toggle.titleLb.effectColor	= textColor[(int)(isSwitch ? ColorIndex.Type_EnableEdge : ColorIndex.Type_DisableEdge)];
		
		switch(category) {
		case ShopCategory.Type_Character:
			if(null != toggle.newObj) {
				toggle.newObj.SetActive(ShopManager.Instance.CheckFreeGetCharacterTime);
			}
			break;

		case ShopCategory.Type_Item:
			if(null != toggle.newObj) {
				toggle.newObj.SetActive(ShopManager.Instance.CheckFreeGetGearTime);
			}
			break;

		default:
			if(null != toggle.newObj) {
				toggle.newObj.SetActive(false);
			}
			break;
		}

		return isSwitch;
	}

	//상점 리스트업
	private void UpdateShopList(List<ShopInfo> shopList) {
		for(int i=0; i<shopList.Count; ++i) {
			// The prefab comes from shopItemGroup at the current category, so that array must
			// cover every category index.
			GameObject item	= NGUITools.AddChild(shopGrid, shopItemGroup[(int)currentShopCategory]);
			ShopListItem shopItem	= item.GetComponent<ShopListItem>();
			shopItem.SetItem(shopList[i]);
			// Activated explicitly because instantiation keeps the template's active state.
			item.SetActive(true);
		}

		ResetPosList();
	}

	private void ResetPosList() {
		SpringPanel sp = shopView.GetComponent<SpringPanel>();
		if (sp)
		{
			Vector3 target = sp.target;
			target.Set(0, 0, 0);
			sp.target = target;
		}

		shopGrid.GetComponent<UIGrid>().Reposition();
		// Runs after any SpringPanel target is zeroed and the grid lays out the new entries.
		shopView.ResetPosition();
	}

	//상점 아이템 제거
	private void DeleteItem() {
		int childCount = shopGrid.transform.childCount;
		if(childCount <= 0) {
			return;
		}
		
		// Destroys children from last to first, so lower indices stay valid if children are
		// detached.
		for(int i = childCount-1; i >= 0; --i) {
			Transform child = shopGrid.transform.GetChild(i);
			if(null == child) {
				continue;
			}
			NGUITools.Destroy(child.gameObject);
		}
	}

	//상점 아이템 선택
	public void OnShopItemBtn(GameObject obj) {
		// The clicked object is a child of the list entry, so ShopListItem is read from its
		// parent.
		UnityEngine.Transform setObj = obj.transform.parent;
		ShopListItem shopItem	= setObj.GetComponent<ShopListItem>();
		currentShopInfo		= shopItem.GetCurrentShopInfo;

		// Term cash goods are refused with a warning while ShopManager's isPeriodPurchase is set.
		if(currentShopInfo.category.Equals(ShopCategory.Type_Term_Cash)) {
			if(ShopManager.Instance.GetShopPurchaseInfo.isPeriodPurchase) {
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1102228));
				return;
			}
		}
		
		if(TutorialManager.Instance.CheckTutorialProgress) {
			if(TutorialManager.Instance.CheckSelectEventSequence()) {		//튜토리얼 중 강제조작이 있다면 강제조작값 모두 clear
				// Unlike the back and toggle handlers, this disables the forced sequence instead
				// of clearing it.
				TutorialManager.Instance.SelectEventSequenceDisable();
			}
		}
		
		// The first click starts a prefab load and the popup opens in LoadPanelComplateCB; later
		// clicks reuse the instance.
		if(null == shopBuyPanel) {
			Magi.LoadAssetbundle.LoadPrefabComplateCB loadPrefabComplateCB	= LoadPanelComplateCB;
			PrefabManager.Instance.LoadPrefab(string.Empty, frontBuyPanelString.ToLower(), System.Guid.Empty, loadPrefabComplateCB);
		}
		else {
			shopBuyPanel.OpenPanel(currentShopInfo);
		}
	}

	//상점구매후 처리
	public void RespBuyGoods() {
		LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

		// Skipped if the popup was never created; the main bar is still refreshed and the wait
		// frame hidden.
		if(null != shopBuyPanel) {
			shopBuyPanel.RespShopBuyGoods();
		}
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	public void RespBuyCharacter(List<int> monCodeList) {
		LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

		if(null != shopBuyPanel) {
			shopBuyPanel.RespShopBuyCharacter(monCodeList);
		}
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	//구매창 Lobby Ac Panel에 Instance  후 OpenPanel
	private void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param) {
		GameObject BuyPanel	= GameObject.Instantiate(o) as GameObject;
		// Assigning transform.parent keeps world values, so the local position and scale are then
		// reset to the anchor's origin and unit scale.
		BuyPanel.transform.parent		= LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
		BuyPanel.transform.localPosition	= Vector3.zero;
		BuyPanel.transform.localScale		= Vector3.one;
		shopBuyPanel	= BuyPanel.GetComponent<ShopFrontPanel_Buy>();
		// Opens with currentShopInfo as it is when the load finishes.
		shopBuyPanel.OpenPanel(currentShopInfo);
	}

	private void OnDestroy() {
		toggleGroup		= null;
		shopItemGroup	= null;

		shopScrollBar	= null;
		shopView		= null;
		shopGrid		= null;
		
		npcSprite		= null;

		textColor		= null;

		shopBuyPanel	= null;
	}
}
