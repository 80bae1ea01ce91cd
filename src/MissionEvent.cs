/*
 * Runs the lobby mission popup, with daily, weekly and challenge tabs. Opening selects a tab and
 * requests the mission list from the server. When the response comes in, the tab's rows are
 * rebuilt from ClientDataManager and the scale tween is replayed. Reward responses refresh the new
 * markers, rebuild the list, and open the reward popup. mToggle is indexed by MissionType values,
 * so its order must match that enum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MissionEvent : MonoBehaviour 
{
	[SerializeField]
	private GameObject tweenUIGroup;
	private TweenScale tweenScale;
	
	[SerializeField]
	private UILabel titleLb;
	
	[SerializeField]
	private UIMissionToggle[] mToggle;
	
	[SerializeField]
	private UILabel missionHelpLb;
	
	[SerializeField]
	private UIScrollBar scrollbar;
	[SerializeField]
	private UIScrollView listView;
	[SerializeField]
	private UIGrid listGrid;
	[SerializeField]
	private GameObject missionItem;
	
	/// <summary>
	/// isLoadComplete is set at the end of Awake, and both setup coroutines wait on it;
	/// isMissionTableTextSet makes the fixed text load once.
	/// </summary>
	private bool isLoadComplete;
	private bool isMissionTableTextSet;
	private bool isRespReward;
	
	private List<MissionListItem> missonItemList = new List<MissionListItem>();

	/// <summary>
	/// Starts at the MissionType whose value is 0, and is kept across close and reopen.
	/// </summary>
	private MissionType currentMissionMode = 0;
	
	#region Coded

	private void Awake()
	{
		tweenScale = tweenUIGroup.GetComponent<TweenScale>();
		
		this.gameObject.SetActive(false);
		
		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
		isLoadComplete = true;
	}
	
	#region Button

	/// <summary>
	/// Maps the toggle name to a tab and always rebuilds, even when that tab is already shown. An
	/// unknown name rebuilds the current tab.
	/// </summary>
	public void OnMissionToggleBtn(GameObject btnObj)
	{
		switch(btnObj.name)
		{
			case "First_Toggle":
				currentMissionMode = MissionType.Daily;
				break;
			case "Second_Toggle":
				currentMissionMode = MissionType.Weekly;
				break;
			case "Third_Toggle":
				currentMissionMode = MissionType.Challenge;
				break;
		}
		
		SetMissionPanelType(currentMissionMode);
	}
	
	public void OnMissionClose()
	{
		CloseMission();
	}

	#endregion
	
	#region Table Setting
	
	/// <summary>
	/// Loads the title, the first three toggle labels and the help text once, and resets the tween
	/// on that first pass; mToggle needs at least three entries.
	/// </summary>
	private void SetMissionTableText()
	{
		if(!isMissionTableTextSet)
		{
			isMissionTableTextSet = true;
			
			titleLb.text = MagiStringUtil.GetString(3101001);
			
			mToggle[0].titleLb.text = MagiStringUtil.GetString(3003001);
			mToggle[1].titleLb.text = MagiStringUtil.GetString(3003002);
			mToggle[2].titleLb.text = MagiStringUtil.GetString(3003004);

			missionHelpLb.text = MagiStringUtil.GetString(3101003);
			
			tweenScale.ResetToBeginning();
		}
	}
	
	#endregion
	
	#endregion
	
	#region Mission Panel Table Setting

	/// <summary>
	/// Marks the mission panel as the current popup, shows it, plays the tween in reverse, and
	/// starts setup for the requested tab.
	/// </summary>
	public void OpenMission(MissionType selectType = 0)
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Mission;
		
		this.gameObject.SetActive(true);
		tweenScale.PlayReverse();
		this.StartCoroutine(_SetMissionPanel(selectType));
	}
	
	/// <summary>
	/// Clears the current-popup mark, destroys the rows, refreshes the main bar's new markers,
	/// resets the tween and hides the panel.
	/// </summary>
	public void CloseMission()
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;
		
		DeleteMissionItem();
		LobbySceneScriptManager.Instance.m_MainBarEvent.RefreshNew();
		
		this.tweenScale.ResetToBeginning();
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Turning the panel back on reruns setup for the tab that was last shown.
	/// </summary>
	public void SetActive(bool isSwitch)
	{
		this.gameObject.SetActive(isSwitch);
		
		if(isSwitch)
			RefreshMission(currentMissionMode);
	}
	
	public void RefreshMission(MissionType selectType = 0)
	{
		if(!this.gameObject.activeSelf)
			this.gameObject.SetActive(true);
		
		this.StartCoroutine(_SetMissionPanel(selectType));
	}

	/// <summary>
	/// Fades the help label with the tween: a horizontal scale of 0.5 gives an alpha of 0.5.
	/// </summary>
	public void TweenUpdateFactor()
	{
		this.missionHelpLb.alpha = this.tweenScale.scale.x;
	}

	/// <summary>
	/// Waits for Awake, selects the toggle whose index equals the tab's integer value, and requests
	/// the mission list; the rows are built only when the response arrives.
	/// </summary>
	private IEnumerator _SetMissionPanel(MissionType selectType)
	{
		while(!this.isLoadComplete)
		{
			yield return null;
		}

		this.currentMissionMode = selectType;
		
		for(int i=0; i<mToggle.Length; i++)
		{
			if( i.Equals((int)currentMissionMode) )
				mToggle[i].toggle.value = true;
			else
				mToggle[i].toggle.value = false;
		}
		
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendMissionList();
	}
	
	/// <summary>
	/// Refreshes the new markers, makes sure the fixed text is set, then rebuilds the current tab.
	/// </summary>
	public void SetMissionPanelType()
	{
		ClientDataManager.Instance.SetMissionListNew(mToggle[ (int)MissionType.Daily ].newObj,
		                                             mToggle[ (int)MissionType.Weekly ].newObj,
		                                             mToggle[ (int)MissionType.Challenge ].newObj);

		this.SetMissionTableText();
		SetMissionPanelType(currentMissionMode);
	}
	
	/// <summary>
	/// Destroys the old rows, creates one row per mission with its text from the string table,
	/// resets scrolling, and replays the open tween from the start.
	/// </summary>
	private void SetMissionPanelType(MissionType selectType)
	{
		currentMissionMode = selectType;
		
		DeleteMissionItem();
		
		List<ClientDataManager.Mission_Info> missionList = new List<ClientDataManager.Mission_Info>();
		if(ClientDataManager.Instance.GetMissionList(currentMissionMode, ref missionList))
		{
			for(int i=0; i<missionList.Count; i++)
			{
				GameObject missionItemObj = NGUITools.AddChild(listGrid.gameObject, missionItem);
				MissionListItem itemInfo = missionItemObj.GetComponent<MissionListItem>();
				
				itemInfo.SetItem(missionList[i], MagiStringUtil.GetString(missionList[i].questTalkTableID));
				missonItemList.Add(itemInfo);
				
				missionItemObj.SetActive(true);
			}
		}
		
		ResetPosList();
		
		this.tweenScale.ResetToBeginning();
		this.tweenScale.gameObject.SetActive(true);
		this.tweenScale.PlayForward();
	}

	#region MissionItem

	/// <summary>
	/// Destroys each child of the grid and then empties missonItemList.
	/// </summary>
	private void DeleteMissionItem()
	{
		int count = listGrid.transform.childCount;
		for(int i=0; i<count; i++)
		{
			Transform obj = listGrid.transform.GetChild(i);
			if(obj == null)
				continue;
			
			NGUITools.Destroy(obj.gameObject);
		}

		missonItemList.Clear();
	}

	/// <summary>
	/// Returns the list to the top by zeroing any SpringPanel target, repositioning the grid, and
	/// resetting the scrollbar.
	/// </summary>
	private void ResetPosList()
	{
		SpringPanel sp = listView.GetComponent<SpringPanel>();
		if(sp)
		{
			Vector3 target = sp.target;
			target.Set(0f, 0f, 0f);
			sp.target = target;
		}
		listGrid.Reposition();
		scrollbar.value = 0f;
	}

	#endregion
	
	#endregion

	#region Respones
	
	/// <summary>
	/// Runs as a coroutine so that a response arriving before Awake has finished waits instead of
	/// touching uninitialised state.
	/// </summary>
	public void RespMissionListComplete()
	{
		this.StartCoroutine(this._RespMissionListComplete());
	}

	private IEnumerator _RespMissionListComplete()
	{
		while(!this.isLoadComplete)
		{
			yield return null;
		}

		ClientDataManager.Instance.SetMissionListNew(this.mToggle[ (int)MissionType.Daily ].newObj,
		                                             this.mToggle[ (int)MissionType.Weekly ].newObj,
		                                             this.mToggle[ (int)MissionType.Challenge ].newObj);
		
		SetMissionPanelType(this.currentMissionMode);
	}
	
	/// <summary>
	/// Reward response: refreshes the new markers, rebuilds the current tab, then shows the
	/// received rewards.
	/// </summary>
	public void RespRewardMission(List<RewardKeyPair> data)
	{
		ClientDataManager.Instance.SetMissionListNew(this.mToggle[ (int)MissionType.Daily ].newObj,
		                                             this.mToggle[ (int)MissionType.Weekly ].newObj,
		                                             this.mToggle[ (int)MissionType.Challenge ].newObj);
		
		SetMissionPanelType(this.currentMissionMode);

		LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(data);
	}
	
	#endregion
}
