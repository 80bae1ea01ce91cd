/*
 * Shows one character's level and power-up state, lists candidate material characters of the same
 * table ID, and lets the player pick one material to spend on an enchant. OpenFrame stores the
 * target, clears the selection, then rebuilds the info, the list and the selection panel in that
 * order. Clicks on list icons change addMonID, and UpdateAddGroup redraws the panel and confirm
 * button from it. OnEnchant checks for a pending request, enough gold and a chosen material before
 * sending, and RespEnchantResult applies the server's answer to local data; during a tutorial step
 * OnEnchant can apply the same result locally without a request.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharacterEnchantFrame : MonoBehaviour 
{
	public UICharacterIcon characterIcon;
	public UILabel levelLb;
	public UILabel powerUpLb;
	public UISlider powerUpExpSl;
	public UISprite[] powerUpSpGroup;
	
	public GameObject enableGroup;
	public UICharacterIcon selectCharacterIcon;
	public GameObject disableGroup;
	public UILabel helpTextLb;
	
	public UIScrollView playerView;
	public UIGrid playerGrid;
	public GameObject playerItem;
	public UIScrollBar playerScrollBar;
	
	public UILabel useValueLb;
	public GameObject confirmBtn;
	public UILabel confirmBtnLb;
	
	/// <summary>
	/// The character being enchanted; replaced by OpenFrame and read by every update method.
	/// </summary>
	private ClientDataManager.Mon_Info characterInfo = new ClientDataManager.Mon_Info();
	private CharacterTableManager.CTable characterTable = null;
	
	/// <summary>
	/// Info of the chosen material shown in selectCharacterIcon; only meaningful while addMonID is
	/// not 0.
	/// </summary>
	private ClientDataManager.Mon_Info selectCharacterInfo = new ClientDataManager.Mon_Info();
	/// <summary>
	/// nMonID of the chosen material, 0 meaning none; at most one material can be chosen at a time.
	/// </summary>
	private int addMonID = 0;
	/// <summary>
	/// The material ID sent with the last enchant request.
	/// </summary>
	private int sentMonID = 0;
	
	/// <summary>
	/// Every icon slot across all instantiated rows in row order, so index i lines up with entry i
	/// of the material list.
	/// </summary>
	private List<UICharacterIcon> characterItemList = new List<UICharacterIcon>();
	
	//제물 캐릭터당 2만원.
	private int useGoldValue = 20000;
	
	void Awake()
	{
		confirmBtnLb.text = MagiStringUtil.GetString(1005201);
		helpTextLb.text = MagiStringUtil.GetString(1005202);
		gameObject.SetActive(false);
	}
	
	public void OpenFrame(ClientDataManager.Mon_Info info)
	{
		gameObject.SetActive(true);
		
		characterInfo = info;
		// A missing table is only logged; the frame keeps opening.
		if(CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable) == false)
		{
			MagiDebug.LogError(string.Format("CharacterTable not found. {0}", info.nTableID));
		}
		// Cleared before UpdatePlayerList so no icon comes up marked as selected.
		addMonID = 0;
		UpdateCharacterInfo();
		UpdatePlayerList();
		UpdateAddGroup();
	}
	public void CloseFrame()
	{
		addMonID = 0;
		gameObject.SetActive(false);
	}
	
	public void OnClear()
	{
		// Nothing chosen means no icon is marked, so the loop and redraw are skipped.
		if(addMonID.Equals(0))
		{
			return;
		}
		addMonID = 0;
		for(int i = 0; i < characterItemList.Count; ++i)
		{
			if(characterItemList[i].gameObject.activeSelf)
			{
				characterItemList[i].SetSelectGroup(false);
			}
		}
		UpdateAddGroup();
	}
	public void OnEnchant()
	{
		// A request is already in flight; returning here keeps a second enchant from going out
		// before the first answer.
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
		{
			return;
		}
		// The check uses useGoldValue alone; on shortage a gold-lack box opens and nothing is
		// sent.
		if(GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, useGoldValue) == false)
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gold_Lack, MagiStringUtil.GetString(1102205), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			return;
		}
		if(addMonID.Equals(0))
		{
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1002115));
			return;
		}
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool bAddInfo = true;
			// When the tutorial's select step reports bAddInfo false, the enchant is applied
			// locally instead of sent: gold drops by useGoldValue, the main bar refreshes, the
			// material leaves the monster list and the result frame opens, as RespEnchantResult
			// does.
			if(TutorialManager.Instance.CheckSelectEventSequence(out bAddInfo))
			{//RESP수신 후 처리해야 함. 조건에 맞지 않으면 clear해줌. 
				if(!bAddInfo)
				{
					TutorialManager.Instance.SelectEventSequenceDisable();
					GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -(useGoldValue));
					LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
					ClientDataManager.Instance.DeleteMonsterList_Item(addMonID);
					ClientDataManager.Instance.SetEnchantLevel(characterInfo.guid);
					LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterResultFrame(CharacterManagerResultType.Type_Enchant);
					return;
				}
				else
				{
					// Here the step is only disabled and the normal request below still goes out.
					TutorialManager.Instance.SelectEventSequenceDisable();
				}
			}
		}
		// Recorded so RespEnchantResult removes the material that was actually sent.
		sentMonID = addMonID;
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterEnchant(characterInfo.nMonID, addMonID);
	}
	
	/// <summary>
	/// Uses the material ID recorded when SendCharacterEnchant was called, so later changes
	/// to addMonID by OnClear or CloseFrame do not affect it.
	/// </summary>
	public void RespEnchantResult()
	{
		ClientDataManager.Instance.DeleteMonsterList_Item(sentMonID);
		// The target's enchant level is updated by guid, while the request itself was keyed by
		// nMonID.
		ClientDataManager.Instance.SetEnchantLevel(characterInfo.guid);
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterResultFrame(CharacterManagerResultType.Type_Enchant);
	}
	
	private void UpdateCharacterInfo()
	{
		characterIcon.SetItem(characterInfo);
		if(levelLb != null)
		{
			levelLb.text = characterInfo.nEnchantLevel.Equals(0) ? MagiStringUtil.GetReplaceString(1000108, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString()) : 
				MagiStringUtil.GetReplaceString(1000110, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString());
		}
		if(powerUpLb != null)
		{
			powerUpLb.text = MagiStringUtil.GetReplaceString(1000109, "#@Value01@#", characterInfo.nPowerUp.ToString(), "#@Value02@#", characterInfo.nMaxPowerUp.ToString());
		}
		// Each slot up to MaxPowerUp is shown if its index is below nMaxPowerUp and filled if
		// below nPowerUp; e.g. nMaxPowerUp 3 and nPowerUp 1 show slots 0 to 2 with only slot 0
		// filled. powerUpSpGroup needs at least MaxPowerUp entries.
		for(int i = 0; i < ClientDataManager.Instance.MaxPowerUp; ++i)
		{
			powerUpSpGroup[i].transform.parent.gameObject.SetActive(characterInfo.nMaxPowerUp > i);
			if(characterInfo.nPowerUp > i)
			{
				powerUpSpGroup[i].gameObject.SetActive(true);
			}
			else
			{
				powerUpSpGroup[i].gameObject.SetActive(false);
			}
		}
		// The bar is always drawn full, so its label reads "100%".
		powerUpExpSl.value = 1.0f;
		if(powerUpExpSl.valueWidget != null)
		{
			powerUpExpSl.valueWidget.text = string.Format("{0}%", (int)(powerUpExpSl.value * 100));
		}
		
		// Cost shown grows with grade and enchant level: grade 3 at enchant level 1 gives 3 ×
		// 20000 × 2 = 120,000, printed with group separators by "n0".
		useValueLb.text = string.Format("{0:n0}", characterInfo.nGrade * useGoldValue * (characterInfo.nEnchantLevel + 1));
	}
	private void UpdatePlayerList()
	{
		DeleteGridList(playerGrid.transform);
		characterItemList.Clear();
		
		List<ClientDataManager.Mon_Info> playerList = new List<ClientDataManager.Mon_Info>();
		// With no materials the grid stays empty after the old rows are destroyed.
		if(ClientDataManager.Instance.GetEnchantMatMonsterList(characterInfo.nTableID, ref playerList) == false)
		{
			return;
		}
		
		GameObject addObj = null;
		
		PlayerItemList playerItemList;
		// One row more than the whole rows: with 10 materials and 4 slots per row, 10 / 4 + 1 = 3
		// rows, 12 slots.
		int gridCount = (playerList.Count / playerItem.GetComponent<PlayerItemList>().GetPlayerItemList.Count) + 1;
		for (int i = 0; i < gridCount; ++i)
		{
			addObj = NGUITools.AddChild(playerGrid.gameObject, playerItem);
			playerItemList = addObj.GetComponent<PlayerItemList>();
			characterItemList.AddRange(playerItemList.GetPlayerItemList);
		}
		for (int i = 0; i < characterItemList.Count; ++i)
		{
			// Slots past the last material are left as the prefab set them.
			if (playerList.Count <= i)
			{
				continue;
			}
			UIEventListener playerEventListener = characterItemList[i].gameObject.GetComponent<UIEventListener>();
			// The click handler is hooked only when the slot has no listener yet, so it is not
			// subscribed twice to the same listener.
			if (playerEventListener == null)
			{
				playerEventListener = characterItemList[i].gameObject.AddComponent<UIEventListener>();
				playerEventListener.onClick += OnPlayerGroupClick;
			}
			characterItemList[i].SetItem(playerList[i]);
			characterItemList[i].SetSelectGroup(addMonID.Equals(characterItemList[i].CharacterItemMonInfo.nMonID));
			characterItemList[i].gameObject.SetActive(true);
		}
		
		ResetPositionView();
	}
	private void DeleteGridList(Transform grid)
	{
		//초기화
		int childCount = grid.childCount;
		if (childCount <= 0)
		{
			return;
		}
		// Walks from the last child to the first, destroying each row object.
		for (int i = childCount - 1; i >= 0; --i)
		{
			Transform obj = grid.GetChild(i);
			if (obj == null)
			{
				continue;
			}
			NGUITools.Destroy(obj.gameObject);
		}
	}
	private void ResetPositionView()
	{
		// A SpringPanel, if present, gets its target set to the origin so its spring aims at the
		// reset position rather than an old one.
		SpringPanel componentView = playerView.GetComponent<SpringPanel>();
		if (componentView)
		{
			Vector3 pos = componentView.target;
			pos.Set(0.0f, 0.0f, 0.0f);
			componentView.target = pos;
		}
		playerScrollBar.value = 0;
		playerGrid.GetComponent<UIGrid>().Reposition();
		playerView.UpdatePosition();
	}
	
	private void OnPlayerGroupClick(GameObject player_Item)
	{
		UICharacterIcon playerItem = player_Item.GetComponent<UICharacterIcon>();
		
		if(TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
		{	//튜토리얼 진행 중..
			TutorialManager.Instance.ClearSelectEventSequence();
		}
		// Clicking the selected icon deselects it; clicking another while one is chosen does
		// nothing until the first is deselected.
		if(playerItem.selectGroup.activeSelf)
		{	// 선택 되어 있을 경우 -> 선택 해제
			addMonID = 0;
			playerItem.SetSelectGroup(false);
		}
		else
		{
			if(!addMonID.Equals(0))
			{
				return;
			}
			addMonID = playerItem.CharacterItemMonInfo.nMonID;
			selectCharacterInfo = playerItem.CharacterItemMonInfo;
			playerItem.SetSelectGroup(true);
		}
		UpdateAddGroup();
	}
	private void UpdateAddGroup()
	{
		// Without a material the plain level string is shown; with one, string 1005205 or 1005206
		// also carries CharacterLevelAddFactor, chosen by whether the enchant level is 0 as in
		// UpdateCharacterInfo.
		if(addMonID.Equals(0))
		{
			enableGroup.SetActive(false);
			disableGroup.SetActive(true);
			if(levelLb != null)
			{
				levelLb.text = characterInfo.nEnchantLevel.Equals(0) ? MagiStringUtil.GetReplaceString(1000108, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString()) : 
					MagiStringUtil.GetReplaceString(1000110, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString());
			}
		}
		else
		{
			enableGroup.SetActive(true);
			disableGroup.SetActive(false);
			selectCharacterIcon.SetItem(selectCharacterInfo);
			if(levelLb != null)
			{
				levelLb.text = characterInfo.nEnchantLevel.Equals(0) ? 
					MagiStringUtil.GetReplaceString(1005205, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString(), "#@AddValue@#", ClientDataManager.Instance.CharacterLevelAddFactor.ToString()) : 
					MagiStringUtil.GetReplaceString(1005206, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString(), "#@AddValue@#", ClientDataManager.Instance.CharacterLevelAddFactor.ToString());
			}
		}
		// Confirm is visible only while a material is chosen.
		confirmBtn.SetActive(!addMonID.Equals(0));
	}
	
	#region Memory Info
	void OnDestroy()
	{
		characterIcon = null;
		levelLb = null;
		powerUpLb = null;
		powerUpExpSl = null;
		powerUpSpGroup = null;
		enableGroup = null;
		selectCharacterIcon = null;
		disableGroup = null;
		helpTextLb = null;
		playerView = null;
		playerGrid = null;
		playerItem = null;
		playerScrollBar = null;
		useValueLb = null;
		confirmBtn = null;
		confirmBtnLb = null;
		
		characterItemList = null;
		characterTable = null;
	}
	#endregion
}
