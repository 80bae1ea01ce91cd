/*
 * Lists the player's runes or essences in a scrolling grid, switched by a row of toggles.
 * OpenFrame, Refresh and OnToggleButton only request data through SendGoodsInfo. The grid is
 * rebuilt when RespGoodsInfo is called with the answer, reading the list from GoodsManager. Toggle
 * i stands for ListType i, so toggleGroup must follow the enum's order.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGoodsManageFrame : MonoBehaviour
{
	public enum ListType
	{
		Type_None = -1,
		Type_Rune,
		Type_Essence,
		Type_End
	}
	/// <summary>
	/// Indexes textColor, which needs at least four entries in this order.
	/// </summary>
	private enum ColorIndex
	{
		Type_None = -1,
		Type_Enable,
		Type_EnableEdge,
		Type_Disable,
		Type_DisableEdge,
		Type_End
	}
	
	public UILabel titleLb;
	public UIGoodsListToggle[] toggleGroup;
	public UIScrollView view;
	public UIGrid grid;
	public GameObject item;
	public UIScrollBar scrollBar;
	public Color[] textColor;
	
	private ListType listType;
	private List<UIGoodsIcon> uiGoodsIconList = new List<UIGoodsIcon>();
	
	#region MonoBehaviour Interface
	
	void Awake()
	{
		if(titleLb != null)
		{
			titleLb.text = MagiStringUtil.GetString(1007300);
		}
		for(int i = 0; i < toggleGroup.Length; ++i)
		{
			if(toggleGroup[i].titleLb != null)
			{
				// Title strings are consecutive IDs, one per toggle in array order.
				toggleGroup[i].titleLb.text = MagiStringUtil.GetString(1007301 + i);
			}
		}
	}
	
	#endregion
	
	
	public void OpenFrame(ListType type)
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		listType = type;
		for(int i = 0; i < toggleGroup.Length; ++i)
		{
			// Highlights only the toggle whose index equals the requested type.
			SetToggleButton(toggleGroup[i], listType.Equals((ListType)i));
		}
		SendGoodsInfo();
	}
	public void Refresh()
	{
		SendGoodsInfo();
	}
	public void CloseFrame()
	{
		DeleteGridList();
		gameObject.SetActive(false);
	}
	public void OnToggleButton(GameObject obj)
	{
		if(TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
		{	//튜토리얼 진행 중..
			TutorialManager.Instance.ClearSelectEventSequence();
		}
		for(int i = 0; i < toggleGroup.Length; ++i)
		{
			// SetToggleButton returns the switch, so this branch runs for the clicked toggle only;
			// clicking the current type returns without a new request.
			if(SetToggleButton(toggleGroup[i], toggleGroup[i].toggle.gameObject.Equals(obj)))
			{
				if(listType.Equals((ListType)i))
				{
					return;
				}
				listType = (ListType)i;
			}
		}
		SendGoodsInfo();
	}
	
	private void UpdateList()
	{
		DeleteGridList();
		
		List<GoodsManager.GoodsPair> goodsList = new List<GoodsManager.GoodsPair>();
		if(GoodsManager.Instance.GetGoodsList(listType, ref goodsList) == false)
		{
			return;
		}
		
		GameObject addObj = null;
		
		PlayerItemList playerItemList;
		// Rows = goods count / slots per row + 1, e.g. 10 goods at 4 per row give 3 rows.
		int gridCount = (goodsList.Count / item.GetComponent<PlayerItemList>().GetGoodsItemList.Count) + 1;
		for (int i = 0; i < gridCount; ++i)
		{
			addObj = NGUITools.AddChild(grid.gameObject, item);
			playerItemList = addObj.GetComponent<PlayerItemList>();
			uiGoodsIconList.AddRange(playerItemList.GetGoodsItemList);
		}
		for (int i = 0; i < uiGoodsIconList.Count; ++i)
		{
			// Slots beyond the goods count keep the prefab's state.
			if (goodsList.Count <= i)
			{
				continue;
			}
			uiGoodsIconList[i].SetItem(goodsList[i]);
			uiGoodsIconList[i].gameObject.SetActive(true);
		}
		
		ResetPositionView();
	}
	private void DeleteGridList()
	{
		// Cleared before the rows holding these icons are destroyed, so no entry points at a
		// removed icon.
		uiGoodsIconList.Clear();
		
		int childCount = grid.transform.childCount;
		if (childCount <= 0)
		{
			return;
		}
		for (int i = childCount - 1; i >= 0; --i)
		{
			Transform obj = grid.transform.GetChild(i);
			if (obj == null)
			{
				continue;
			}
			NGUITools.Destroy(obj.gameObject);
		}
	}
	private void ResetPositionView()
	{
		SpringPanel componentView = view.GetComponent<SpringPanel>();
		if (componentView)
		{
			Vector3 pos = componentView.target;
			pos.Set(0.0f, 0.0f, 0.0f);
			componentView.target = pos;
		}
		scrollBar.value = 0;
		grid.GetComponent<UIGrid>().Reposition();
		view.UpdatePosition();
	}
	
	#region Server Info
	private void SendGoodsInfo()
	{
		// No new request while one is pending, so the grid keeps its current contents.
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
		{
			return;
		}
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool bAddInfo = true;
			if(TutorialManager.Instance.CheckSelectEventSequence(out bAddInfo))
			{//RESP수신 후 처리해야 함. 조건에 맞지 않으면 clear해줌. 
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}		
		
		// Only Rune and Essence send; any other type sends nothing and the grid is not refreshed.
		switch(listType)
		{
			// 보석
			case ListType.Type_Rune:
				LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGoodsRuneInfo(UICharacterInfoButtonIndex.Type_Goods_Info);
				break;
			// 정수
			case ListType.Type_Essence:
				LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGoodsEssenceInfo(UICharacterInfoButtonIndex.Type_Goods_Info);
				break;
		}
	}
	public void RespGoodsInfo()
	{
		UpdateList();
	}
	#endregion
	
	private bool SetToggleButton(UIGoodsListToggle toggle, bool isSwitch)
	{
		toggle.toggle.value = isSwitch;
		// Label colour and outline colour both come from textColor, picked by the on or off state.
		toggle.titleLb.color = textColor[isSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
		toggle.titleLb.effectColor = textColor[isSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
		return isSwitch;
	}
	
	#region Memory Info
	
	void OnDestroy()
	{
		titleLb = null;
		toggleGroup = null;
		view = null;
		grid = null;
		item = null;
		scrollBar = null;
		textColor = null;
		uiGoodsIconList = null;
	}
	#endregion
}
