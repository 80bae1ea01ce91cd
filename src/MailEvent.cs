/*
 * Drives a lobby mail popup that shows mail by category, lets the player claim one mail or every
 * mail in the current category, and shows what was received. Opening plays a scale tween;
 * TweenComplete then requests the mail list, and RespMailListComplete rebuilds the rows from
 * ClientDataManager. Each row is a MailListItem whose button claims that mail, after a space check
 * for character and gear rewards. The RespAcceptMail overloads and RespAllAcceptMail apply the
 * results, sharing currentSelectMailInfo as the mail in flight. For claim-all, a coroutine and the
 * isRespAcceptMail flag send requests one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One row of the mail list: its labels, the claim button, the reward icon placed under that
/// button, and the mail data the row stands for.
/// </summary>
public class MailListItem : MonoBehaviour
{
	/// <summary>
	/// Scene references assigned in the inspector; MailEvent writes botLb and subscribes to
	/// mailBtn, and the icon is parented to mailBtn.
	/// </summary>
	public UISprite spriteSp;
	public UILabel topLb;
	public UILabel botLb;
	public UIEventListener mailBtn;
	
	/// <summary>
	/// The icon spawned by the most recent SetItem call; it is only held so OnDestroy can drop the
	/// reference.
	/// </summary>
	private GameObject mailRewardIconObj;
	/// <summary>
	/// Mail this row represents; the claim handler reads it back through ItemMailInfo after getting
	/// this component from the button's parent.
	/// </summary>
	private ClientDataManager.Mail_Info mailInfo;

	#region Public API

	public ClientDataManager.Mail_Info ItemMailInfo
	{
		get { return mailInfo; }
		set { mailInfo = value; }
	}

	/// <summary>
	/// Character reward: instantiates iconObj under the button and fills its UICharacterIcon with
	/// the table entry and a fixed value of 1, so the prefab must carry that component.
	/// </summary>
	public void SetItem(GameObject iconObj, CharacterTableManager.CTable characterTable)
	{
		// 아이콘 오브젝트 생성
		mailRewardIconObj = NGUITools.AddChild(this.mailBtn.gameObject, iconObj, true, true);
		// 스크립트 컴포넌트 가져오기
		UICharacterIcon uiCharacterIcon = mailRewardIconObj.GetComponent<UICharacterIcon>();
		
		// 데이터 설정
		uiCharacterIcon.SetItem(characterTable, 1);
	}
	
	/// <summary>
	/// Gear reward: same spawning as the character overload, but the prefab must carry UIGearIcon,
	/// which is filled from the item table entry.
	/// </summary>
	public void SetItem(GameObject iconObj, ItemTableManager.STable itemTable)
	{
		// 아이콘 오브젝트 생성
		mailRewardIconObj = NGUITools.AddChild(this.mailBtn.gameObject, iconObj, true, true);
		// 스크립트 컴포넌트 가져오기
		UIGearIcon uiGearIcon = mailRewardIconObj.GetComponent<UIGearIcon>();
		
		// 데이터 설정
		uiGearIcon.SetItem(itemTable);
	}
	
	/// <summary>
	/// Goods reward: the prefab must carry UIGoodsIcon, which gets the goods sprite name and the
	/// amount with group separators, so 12000 shows as "12,000" under a culture that uses commas.
	/// </summary>
	public void SetItem(GameObject iconObj, ItemType itemType, int value)
	{
		// 아이콘 오브젝트 생성
		mailRewardIconObj = NGUITools.AddChild(this.mailBtn.gameObject, iconObj, true, true);
		// 스크립트 컴포넌트 가져오기
		UIGoodsIcon uiGoodsIcon = mailRewardIconObj.GetComponent<UIGoodsIcon>();
		
		// 데이터 설정
		uiGoodsIcon.SetItem(GoodsManager.Instance.GetSpriteName(itemType), string.Format("{0:n0}", value), true);
	}
	
	/// <summary>
	/// Random or box reward: reuses the UICharacterIcon component to show the goods sprite and a
	/// grade frame from GoodsManager's random grade for that type.
	/// </summary>
	public void SetItem(GameObject iconObj, ItemType itemType)
	{
		// 아이콘 오브젝트 생성
		mailRewardIconObj = NGUITools.AddChild(this.mailBtn.gameObject, iconObj, true, true);
		// 스크립트 컴포넌트 가져오기
		UICharacterIcon uiCharacterIcon = mailRewardIconObj.GetComponent<UICharacterIcon>();
		
		// 데이터 설정
		uiCharacterIcon.SetIcon(GoodsManager.Instance.GetSpriteName(itemType), true);
		uiCharacterIcon.SetGrade(GoodsManager.Instance.GetRandomItemsGrade(itemType));
	}

	#endregion

	/// <summary>
	/// Clears serialized and spawned references when the row is destroyed; the objects themselves
	/// are not destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		this.spriteSp = null;
		this.topLb = null;
		this.botLb = null;
		this.mailBtn = null;
		
		this.mailRewardIconObj = null;
	}
}

/// <summary>
/// Popup controller for the mail panel; public handlers are wired to buttons and tweens in the
/// scene, and the Resp methods apply server results.
/// </summary>
public class MailEvent : MonoBehaviour
{
	/// <summary>
	/// Root of the animated panel; Awake reads its TweenScale, which open and close play and reset.
	/// </summary>
	public GameObject tweenUIGroup;
	private TweenScale tweenScale;
	
	public UILabel titleLb;
	
	/// <summary>
	/// Category toggles in order; toggle i is on when the current category's integer value is i +
	/// 1, and each must carry a UIEventListener.
	/// </summary>
	public UIToggle[] toggleBtn;
	public UILabel swordBtnLb;
	public GameObject swordNewObj;
	public UILabel pointBtnLb;
	public GameObject pointNewObj;
	public UILabel itemBtnLb;
	public GameObject itemNewObj;
	public UILabel giftBtnLb;
	public GameObject giftNewObj;
	
	/// <summary>
	/// mailCountLb shows total mail against the mailbox maximum; mailHelpLb only receives fixed
	/// text once.
	/// </summary>
	public UILabel mailCountLb;
	public UILabel mailHelpLb;
	
	/// <summary>
	/// Claim-all button, hidden in the Item category and whenever the list is empty.
	/// </summary>
	public GameObject acceptBtn;
	public UILabel acceptBtnLb;

	public UIScrollBar scrollbar;
	public UIScrollView listView;
	public UIGrid listGrid;
	public GameObject mailItem;
	
	/// <summary>
	/// Icon prefabs passed to MailListItem.SetItem; each must carry the component that overload
	/// expects.
	/// </summary>
	public GameObject uiCharacterIcon;
	public GameObject uiGearIcon;
	public GameObject uiGoodsIcon;
	public GameObject uiRandomIcon;
	
	/// <summary>
	/// Label colors indexed by ColorIndex, so the array needs at least four entries (indices 0 to
	/// 3).
	/// </summary>
	public Color[] textColor;
	enum ColorIndex
	{
		Type_None = -1,
		Type_Enable = 0,
		Type_EnableEdge,
		Type_Disable,
		Type_DisableEdge,
		Type_End
	}
	
	/// <summary>
	/// isLoadComplete is set at the end of Awake, and SetMailPanel waits on it; isMailTableTextSet
	/// makes the fixed label text load once.
	/// </summary>
	private bool isLoadComplete;
	private bool isMailTableTextSet;
	
	/// <summary>
	/// Rows currently shown; rebuilt by SetMailPanelType and cleared together with the grid
	/// children.
	/// </summary>
	private List<MailListItem> mailItemList = new List<MailListItem>();
	/// <summary>
	/// Mail whose claim request is in flight; the response handlers read it, delete it from client
	/// data, then replace it with an empty Mail_Info.
	/// </summary>
	private ClientDataManager.Mail_Info currentSelectMailInfo = new ClientDataManager.Mail_Info();
	
	/// <summary>
	/// Category being shown; kept across close and reopen by SetActive(true).
	/// </summary>
	private MailCategory currentMailMode = MailCategory.Type_Sword;
	public MailCategory GetCurrentMailMode
	{
		get{ return this.currentMailMode; }
	}

	#region All Accept

	/// <summary>
	/// Claim-all handshake: false while a request is awaiting RespAllAcceptMail, true when the
	/// coroutine may send the next mail. allAcceptMailReward collects every reward so they can be
	/// shown together at the end.
	/// </summary>
	private bool isRespAcceptMail = false;
	private List<RewardKeyPair> allAcceptMailReward = new List<RewardKeyPair>();

	#endregion

	#region Coded

	/// <summary>
	/// Subscribes the toggles, caches the tween, then hides the panel until OpenMail. Setting
	/// isLoadComplete here releases any SetMailPanel coroutine that is waiting.
	/// </summary>
	private void Awake()
	{

		// Adds the handler to each toggle's listener; Awake runs once, so each toggle gets one
		// subscription.
		for (int i = 0; i < toggleBtn.Length; i++) {
			UIEventListener listener = toggleBtn[i].gameObject.GetComponent<UIEventListener>();
			listener.onClick += OnMailToggleBtn;
		}
		
		tweenScale = tweenUIGroup.GetComponent<TweenScale>();
		
		this.gameObject.SetActive(false);
		
		this.isLoadComplete = true;
		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

	#region Button

	/// <summary>
	/// Maps the clicked toggle's object name to a category. Clicking the category already shown
	/// returns without rebuilding. An unrecognised name leaves the category unchanged but still
	/// rebuilds the list.
	/// </summary>
	private void OnMailToggleBtn(GameObject obj)
	{
		switch(obj.name)
		{
			case "Sword_Btn":
				if(this.currentMailMode.Equals(MailCategory.Type_Sword))
					return;
				this.currentMailMode = MailCategory.Type_Sword;
				break;
			case "Point_Btn":
				if(this.currentMailMode.Equals(MailCategory.Type_Point))
					return;
				this.currentMailMode = MailCategory.Type_Point;
				break;
			case "Item_Btn":
				if(this.currentMailMode.Equals(MailCategory.Type_Item))
					return;
				this.currentMailMode = MailCategory.Type_Item;
				break;
			case "Gift_Btn":
				if(this.currentMailMode.Equals(MailCategory.Type_Gift))
					return;
				this.currentMailMode = MailCategory.Type_Gift;
				break;
		}
		
		SetMailPanelType(this.currentMailMode);
	}

	public void OnMailClose()
	{
		CloseMail();
	}
	
	/// <summary>
	/// Claims a single mail. Ignored while another server request is pending. For character or gear
	/// rewards it first checks that one more unit fits: with a limit of 100 and 100 owned, 100 &lt;
	/// 101 shows the shortage message and stops; with 99 owned, 100 &lt; 100 is false and the claim
	/// proceeds.
	/// </summary>
	private void OnMailAcceptBtn(GameObject obj)
	{
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
			return;
		
		// The clicked object is the row's mailBtn, so its parent must hold the MailListItem; this
		// depends on the prefab hierarchy.
		MailListItem mailItemInfo = obj.transform.parent.GetComponent<MailListItem>();

		// Each mail adds one unit, and this count is also substituted into the shortage message.
		int addCount = 1;
		switch (mailItemInfo.ItemMailInfo.rewardType)
		{
			// 진화 불가한 등급의 캐릭터 상자
			case (int)ItemType.CTABoxLowGrade	: 
			// 진화 가능한 등급의 캐릭터 상자
			case (int)ItemType.CTABoxMidGrade	: 
			// 최소 진화 보장 캐릭터 상자
			case (int)ItemType.CTABoxHighGrade	: 
			// 진화 전용 재료 캐릭터 상자
			case (int)ItemType.CTABoxNonEvo		: 
			// 캐릭터
			case (int)ItemType.CTA				:	
				if(ClientDataManager.Instance.OwnPlayerMax < 
				   ClientDataManager.Instance.GetAllMonster_List_Count() + addCount)
				{
					LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Character_Inv_Lack,
					                                                                     MagiStringUtil.GetReplaceString(10003009, "#@value@#", addCount.ToString()), 
					                                                                     MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
					return;
				}
				break;
				
			// 진화 불가한 등급의 장비 상자
			case (int)ItemType.GearBoxLowGrade	: 
			// 진화 가능한 등급의 장비 상자
			case (int)ItemType.GearBoxMidGrade	: 
			// 최소 진화 보장 장비 상자
			case (int)ItemType.GearBoxHighGrade	: 
			// 진화 전용 재료 장비 상자
			case (int)ItemType.GearBoxNonEvo	: 
			case (int)ItemType.GearBoxSpecial	: 
			// 장비
			case (int)ItemType.GEAR				: 			
				if(ClientDataManager.Instance.OwnGearMax <
				   ClientDataManager.Instance.GetGear_List_Count() + addCount)
				{
					LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Gear_Inv_Lack,
					                                                                     MagiStringUtil.GetReplaceString(10003011, "#@value@#", addCount.ToString()), 
					                                                                     MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
					return;
				}
				break;
		}

		// Remembered before sending so that whichever RespAcceptMail overload runs can find and
		// remove this mail.
		this.currentSelectMailInfo = mailItemInfo.ItemMailInfo;
		// The false flag marks a single claim, as opposed to the true flag used by claim-all.
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendAcceptMail(this.currentSelectMailInfo, false);
	}
	
	/// <summary>
	/// Started by name as a coroutine, so it runs over several frames while requests complete one
	/// by one.
	/// </summary>
	public void OnMailAllAcceptBtn()
	{
		StartCoroutine("SendAllAccpetMail");
	}
	
	#endregion
	
	#region Table Setting
	
	/// <summary>
	/// Loads the fixed label text from the string table the first time the panel is set up; later
	/// calls do nothing.
	/// </summary>
	private void SetMailTableText()
	{
		if(!isMailTableTextSet)
		{
			isMailTableTextSet = true;
			titleLb.text = MagiStringUtil.GetString(1101001);
			
			swordBtnLb.text = MagiStringUtil.GetString(1003001);
			pointBtnLb.text = MagiStringUtil.GetString(1003004);
			itemBtnLb.text = MagiStringUtil.GetString(1101011);
			giftBtnLb.text = MagiStringUtil.GetString(1101010);
			
			mailHelpLb.text = MagiStringUtil.GetString(1101003);
			
			acceptBtnLb.text = MagiStringUtil.GetString(1101004);
		}
	}

	#endregion

	#endregion
	
	#region Mail Panel Table Setting

	/// <summary>
	/// Marks the mail panel as the current popup, shows it, and starts the setup coroutine for the
	/// requested category, which defaults to Sword.
	/// </summary>
	public void OpenMail(MailCategory selectMode = MailCategory.Type_Sword)
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Mail;
		
		this.gameObject.SetActive(true);
		this.StartCoroutine("SetMailPanel", selectMode);
	}
	
	/// <summary>
	/// Clears the current-popup mark, destroys the rows, refreshes the main bar's new markers, and
	/// resets the tween so the next open animates from the start.
	/// </summary>
	public void CloseMail()
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;
		
		DeleteMailItem();
		LobbySceneScriptManager.Instance.m_MainBarEvent.RefreshNew();
		
		this.tweenScale.ResetToBeginning();
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Used to hide the panel while the result panel is shown; turning it back on rebuilds the
	/// category that was last shown.
	/// </summary>
	public void SetActive(bool isSwitch)
	{
		this.gameObject.SetActive(isSwitch);
		
		if(isSwitch)
			RefreshMail(this.currentMailMode);
	}
	
	/// <summary>
	/// Reactivates the panel if needed and reruns setup for the given category.
	/// </summary>
	public void RefreshMail(MailCategory selectMode = MailCategory.Type_Sword)
	{
		if(!this.gameObject.activeSelf)
			this.gameObject.SetActive(true);
		
		StartCoroutine("SetMailPanel", selectMode);
	}
	
	/// <summary>
	/// Waits for Awake to finish, sets the text and toggles, clears the new-mail flag, and plays
	/// the open tween. The list itself is only requested in TweenComplete.
	/// </summary>
	private IEnumerator SetMailPanel(MailCategory selectModeType)
	{
		while(!isLoadComplete)
		{
			yield return null;
		}
		
		SetMailTableText();
		
		this.currentMailMode = selectModeType;
		
		// Category values are assumed to start at 1 for the first toggle; a category with value 2
		// turns on toggle index 1.
		for(int i=0; i<this.toggleBtn.Length; i++)
		{
			if( ((i+1).Equals((int)this.currentMailMode)) )
				this.toggleBtn[i].value = true;
			else
				this.toggleBtn[i].value = false;
		}
		
		ClientDataManager.Instance.MailNew = false;
		
		this.tweenScale.gameObject.SetActive(true);
		this.tweenScale.PlayForward();
	}
	
	/// <summary>
	/// Requests the mail list from the server once the open tween has finished; the answer arrives
	/// in RespMailListComplete.
	/// </summary>
	public void TweenComplete()
	{
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendMailList();
	}
	
	/// <summary>
	/// Refreshes the per-category new markers, then rebuilds the current category.
	/// </summary>
	public void SetMailPanelType()
	{
		ClientDataManager.Instance.SetMailListNew(this.swordNewObj, this.pointNewObj, this.itemNewObj, this.giftNewObj);
		
		SetMailPanelType(this.currentMailMode);
	}
	
	/// <summary>
	/// Rebuilds the list for a category: it destroys the old rows, adds one row from the mailItem
	/// prefab for each mail that GetMailList returns, then resets scrolling, the claim-all button,
	/// the toggle colors and the counter.
	/// </summary>
	private void SetMailPanelType(MailCategory selectType)
	{
		this.currentMailMode = selectType;
		
		DeleteMailItem();
		
		List<ClientDataManager.Mail_Info> mailList = new List<ClientDataManager.Mail_Info>();
		// If GetMailList returns false the list stays empty, and the later steps still run and
		// hide the claim-all button.
		if(ClientDataManager.Instance.GetMailList(this.currentMailMode, ref mailList))
		{
			for(int i=0; i<mailList.Count; i++)
			{
				GameObject mailItemObj = NGUITools.AddChild(this.listGrid.gameObject, this.mailItem);
				MailListItem itemInfo = mailItemObj.GetComponent<MailListItem>();
				SetMailItem(itemInfo, mailList[i]);
				
				mailItemList.Add(itemInfo);
				
				// Rows are activated only after their data is set, in case the row prefab is
				// stored inactive.
				mailItemObj.SetActive(true);
			}
		}
		
		ResetPosList();
		
		// Shows claim-all only outside the Item category and only when there is at least one row;
		// for example, Point with three rows shows it, while Item with three rows or Sword with
		// none hides it.
		acceptBtn.SetActive( !this.currentMailMode.Equals(MailCategory.Type_Item) ? mailItemList.Count.Equals((int)0) ? false : true : false );
		UpdateToggleNameColor(selectType);
		// Mailbox total against the maximum, using NGUI color tags for the two parts; 5 mails with
		// a limit of 50 displays as "5/50".
		mailCountLb.text = string.Format("[CFB97C]{0}[-][514F4F]/{1}[-]",
                                    ClientDataManager.Instance.GetMail_List_Count().ToString(),
                                    ClientDataManager.Instance.OwnMailMax.ToString());
	}
	
	/// <summary>
	/// Gives the selected category's label the enabled color and edge color, and every other label
	/// the disabled pair.
	/// </summary>
	private void UpdateToggleNameColor(MailCategory selectType)
	{			
		swordBtnLb.color = textColor[ selectType.Equals(MailCategory.Type_Sword) ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable ];
		swordBtnLb.effectColor = textColor[ selectType.Equals(MailCategory.Type_Sword) ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge ];
		
		pointBtnLb.color = textColor[ selectType.Equals(MailCategory.Type_Point) ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable ];
		pointBtnLb.effectColor = textColor[ selectType.Equals(MailCategory.Type_Point) ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge ];
		
		itemBtnLb.color = textColor[ selectType.Equals(MailCategory.Type_Item) ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable ];
		itemBtnLb.effectColor = textColor[ selectType.Equals(MailCategory.Type_Item) ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge ];
		
		giftBtnLb.color = textColor[ selectType.Equals(MailCategory.Type_Gift) ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable ];
		giftBtnLb.effectColor = textColor[ selectType.Equals(MailCategory.Type_Gift) ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge ];
	}

	#region MailItem

	/// <summary>
	/// Destroys every row under the grid, walking backwards from the last child, then empties
	/// mailItemList.
	/// </summary>
	private void DeleteMailItem()
	{
		int count = this.listGrid.transform.childCount;
		if(count <= 0)
			return;
		
		for(int i = count - 1; i >= 0; i--)
		{
			Transform obj = this.listGrid.transform.GetChild(i);
			if(obj == null)
				continue;

			NGUITools.Destroy(obj.gameObject);
		}
		
		mailItemList.Clear();
	}
	
	/// <summary>
	/// Moves the scroll view back to the top: it zeroes any active SpringPanel target so the spring
	/// does not pull the list back, repositions the grid, and sets the scrollbar to 0.
	/// </summary>
	private void ResetPosList()
	{
		SpringPanel sp = this.listView.GetComponent<SpringPanel>();
		if(sp)
		{
			Vector3 target = sp.target;
			target.Set(0f, 0f, 0f);
			sp.target = target;
		}
		this.listGrid.Reposition();
		this.scrollbar.value = 0f;
		this.listView.UpdatePosition();
	}
	
	/// <summary>
	/// Fills one row's text and icon, wires its button to the single-claim handler, and stores the
	/// mail on the row. Each row is newly instantiated, so it gets exactly one subscription.
	/// </summary>
	private void SetMailItem(MailListItem mailItem, ClientDataManager.Mail_Info mailInfo)
	{
		SetMailTopText(mailItem.topLb, mailInfo);
		SetMailBotText(mailItem, mailInfo);
		
		mailItem.mailBtn.onClick += OnMailAcceptBtn;
		
		mailItem.ItemMailInfo = mailInfo;
	}

	#endregion

	#endregion

	#region Respones

	/// <summary>
	/// Server list response: refreshes the new markers, rebuilds the current category, and hides
	/// the waiting indicator.
	/// </summary>
	public void RespMailListComplete()
	{		
		ClientDataManager.Instance.SetMailListNew(this.swordNewObj, this.pointNewObj, this.itemNewObj, this.giftNewObj);

		SetMailPanelType(this.currentMailMode);
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}
	
	/// <summary>
	/// Result of claiming a character. A plain character reward is shown in the reward popup with a
	/// count of 1, after the list is rebuilt. Any other reward type, such as a box, opens the
	/// result panel for monInfo.nTableID, loading that panel's prefab the first time.
	/// </summary>
	public void RespAcceptMail(ClientDataManager.Mon_Info monInfo)
	{
		// The claimed mail is removed from client data before anything else, so the rebuilt list
		// no longer contains it.
		ClientDataManager.Instance.DeleteMailItem(this.currentSelectMailInfo.mailID);

		switch (this.currentSelectMailInfo.rewardType)
		{
			// 캐릭터
			case (int)ItemType.CTA : 
				List<RewardKeyPair> data = new List<RewardKeyPair>();
				RewardKeyPair pair = new RewardKeyPair();
				pair.type = "Character";
				pair.code = currentSelectMailInfo.rewardValue;
				pair.count = 1;
				data.Add(pair);

				// The in-flight mail is cleared before the rebuild so a stale value is not reused
				// by a later response.
				currentSelectMailInfo = new ClientDataManager.Mail_Info();
				ClientDataManager.Instance.SetMailListNew(this.swordNewObj, this.pointNewObj, this.itemNewObj, this.giftNewObj);
				SetMailPanelType(this.currentMailMode);
				
				LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(data);
				LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
				break;

			default:
				// When the result panel does not exist yet, it is loaded asynchronously and
				// LoadPanelCompleteCB opens it; the id goes along as the extra parameter.
				if(LobbySceneScriptManager.Instance.m_ResultEvent == null)
				{
					Magi.LoadAssetbundle.LoadPrefabComplateCB callback = LoadPanelCompleteCB;
					PrefabManager.Instance.LoadPrefab("", "ui/ui_common/ui_common_result_panel/Panel_Result_UI".ToLower(), System.Guid.Empty, callback, monInfo.nTableID);
				}
				else
				{
					this.SetActive(false);
					LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame(monInfo.nTableID);
				}
				break;
		}
	}
	
	/// <summary>
	/// Gear counterpart of the character response: a plain gear reward is shown as an "Item" entry
	/// with a count of 1, and other types open the result panel for gearInfo.itemCode.
	/// </summary>
	public void RespAcceptMail(ClientDataManager.Gear_Info gearInfo)
	{
		ClientDataManager.Instance.DeleteMailItem(this.currentSelectMailInfo.mailID);

		switch (this.currentSelectMailInfo.rewardType)
		{
			// 장비
			case (int)ItemType.GEAR : 
				List<RewardKeyPair> data = new List<RewardKeyPair>();
				RewardKeyPair pair = new RewardKeyPair();
				pair.type = "Item";
				pair.code = currentSelectMailInfo.rewardValue;
				pair.count = 1;
				data.Add(pair);

				currentSelectMailInfo = new ClientDataManager.Mail_Info();
				ClientDataManager.Instance.SetMailListNew(this.swordNewObj, this.pointNewObj, this.itemNewObj, this.giftNewObj);
				SetMailPanelType(this.currentMailMode);
				
				LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(data);
				LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
				break;
			
			default:
				if(LobbySceneScriptManager.Instance.m_ResultEvent == null)
				{
					Magi.LoadAssetbundle.LoadPrefabComplateCB callback = LoadPanelCompleteCB;
					PrefabManager.Instance.LoadPrefab("", "ui/ui_common/ui_common_result_panel/Panel_Result_UI".ToLower(), System.Guid.Empty, callback, gearInfo.itemCode);
				}
				else
				{
					this.SetActive(false);
					LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame(gearInfo.itemCode);
				}
				break;
		}
	}

	/// <summary>
	/// Goods response: it always shows one "Goods" entry, then rebuilds the list and hides the
	/// waiting indicator.
	/// </summary>
	public void RespAcceptMail()
	{
		ClientDataManager.Instance.DeleteMailItem(this.currentSelectMailInfo.mailID);

		List<RewardKeyPair> data = new List<RewardKeyPair>();
		RewardKeyPair pair = new RewardKeyPair();
		pair.type = "Goods";
		// For goods, the reward type serves as the code and rewardValue as the amount.
		pair.code = currentSelectMailInfo.rewardType;
		pair.count = currentSelectMailInfo.rewardValue;
		data.Add(pair);

		currentSelectMailInfo = new ClientDataManager.Mail_Info();
		ClientDataManager.Instance.SetMailListNew(this.swordNewObj, this.pointNewObj, this.itemNewObj, this.giftNewObj);
		SetMailPanelType(this.currentMailMode);
		
		LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(data);
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	#region All Accept
	
	/// <summary>
	/// Claims every mail in the current category one at a time, then refreshes the list and shows
	/// all collected rewards in one reward popup. If GetMailList returns false, the coroutine ends
	/// with nothing sent.
	/// </summary>
	private IEnumerator SendAllAccpetMail()
	{
		this.allAcceptMailReward.Clear();
		List<ClientDataManager.Mail_Info> mailList = new List<ClientDataManager.Mail_Info>();
		if(!ClientDataManager.Instance.GetMailList(this.currentMailMode, ref mailList))
			yield break;

		for (int i = 0; i < mailList.Count; i++) {
			// Waits for any pending request to finish before sending the next.
			while(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
				yield return null;
			SendAcceptMail(mailList[i]);
			// Waits until SendAcceptMail skipped the mail or RespAllAcceptMail marked the response
			// as handled; each wait lasts about one frame.
			while(!this.isRespAcceptMail)
				yield return new WaitForSeconds(Time.deltaTime);
		}

		ClientDataManager.Instance.SetMailListNew(this.swordNewObj, this.pointNewObj, this.itemNewObj, this.giftNewObj);
		SetMailPanelType(this.currentMailMode);
		
		LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(this.allAcceptMailReward);
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	/// <summary>
	/// Sends one claim-all request. Box, character, gear and ticket rewards are skipped and left in
	/// the mailbox, with the flag already set to true so the coroutine moves on. Every other type
	/// is sent, and the flag is cleared until its response arrives.
	/// </summary>
	private void SendAcceptMail(ClientDataManager.Mail_Info mailInfo)
	{
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
			return;

		this.isRespAcceptMail = true;
		switch (mailInfo.rewardType)
		{
			// 진화 불가한 등급의 캐릭터 상자
			case (int)ItemType.CTABoxLowGrade	: 
			// 진화 가능한 등급의 캐릭터 상자
			case (int)ItemType.CTABoxMidGrade	: 
			// 최소 진화 보장 캐릭터 상자
			case (int)ItemType.CTABoxHighGrade	: 
			// 진화 전용 재료 캐릭터 상자
			case (int)ItemType.CTABoxNonEvo		:
			// 진화 불가한 등급의 장비 상자
			case (int)ItemType.GearBoxLowGrade	: 
			// 진화 가능한 등급의 장비 상자
			case (int)ItemType.GearBoxMidGrade	: 
			// 최소 진화 보장 장비 상자
			case (int)ItemType.GearBoxHighGrade	: 
			// 진화 전용 재료 장비 상자
			case (int)ItemType.GearBoxNonEvo	:
			case (int)ItemType.GearBoxSpecial	:
			// 캐릭터
			case (int)ItemType.CTA				:	
			// 장비
			case (int)ItemType.GEAR				:
			// 무기 전용 뽑기 소환권
			case (int)ItemType.WeaponGachaTicket	:
			// 아머 전용 뽑기 소환권
			case (int)ItemType.ArmorGachaTicket	:
				break;
				
			default:
				LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendAcceptMail(mailInfo, true);
				this.currentSelectMailInfo = mailInfo;

				// Set after sending, so the coroutine blocks until RespAllAcceptMail sets the flag
				// back to true.
				this.isRespAcceptMail = false;
				break;
		}
	}

	/// <summary>
	/// Claim-all response: turns the in-flight mail into a reward entry (a character or gear with
	/// count 1, otherwise goods with type as code and rewardValue as amount), adds it to the batch,
	/// deletes the mail from client data, and releases the coroutine.
	/// </summary>
	public void RespAllAcceptMail()
	{
		RewardKeyPair pair = new RewardKeyPair();

		switch (this.currentSelectMailInfo.rewardType)
		{
			// 캐릭터
			case (int)ItemType.CTA : 
				pair.type = "Character";
				pair.code = currentSelectMailInfo.rewardValue;
				pair.count = 1;
				break;
			
			// 장비
			case (int)ItemType.GEAR :
				pair.type = "Item";
				pair.code = currentSelectMailInfo.rewardValue;
				pair.count = 1;
				break;

			default:
				pair.type = "Goods";
				pair.code = currentSelectMailInfo.rewardType;
				pair.count = currentSelectMailInfo.rewardValue;
				break;
		}
		this.allAcceptMailReward.Add(pair);

		ClientDataManager.Instance.DeleteMailItem(this.currentSelectMailInfo.mailID);
		this.currentSelectMailInfo = new ClientDataManager.Mail_Info();
		this.isRespAcceptMail = true;
	}

	#endregion

	#endregion
	

	#region MailItem Data

	/// <summary>
	/// Sets the row's title from the mail type. DAILY puts the sender's nickname into the string,
	/// and the others use fixed strings. Any type not listed keeps the label text the prefab
	/// already had.
	/// </summary>
	private void SetMailTopText(UILabel label, ClientDataManager.Mail_Info info)
	{
		switch (info.mailType)
		{
			#region Time Mail

			case (int)ClientDataManager.MAIL_TYPE.DAILY : 
				label.text = MagiStringUtil.GetReplaceString(1101111, "#@Friend@#", info.sendNickName);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.WEEKLY : 
				label.text = MagiStringUtil.GetString(1101112);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.GUILD_EXP : 
				label.text = MagiStringUtil.GetString(1101113);
				break;

			#endregion

			#region Sword Mail

			case (int)ClientDataManager.MAIL_TYPE.SWORD : 
				label.text = MagiStringUtil.GetString(1101121);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.SWORD_PREMIUM : 
				label.text = MagiStringUtil.GetString(1101122);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.SWORD_BUY : 
				label.text = MagiStringUtil.GetString(1101123);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.SWORD_FRIEND : 
				label.text = MagiStringUtil.GetString(1101124);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.SWORD_REGISTER : 
				label.text = MagiStringUtil.GetString(1101125);
				break;
			#endregion

			#region Point Mail

			case (int)ClientDataManager.MAIL_TYPE.POINT : 
				label.text = MagiStringUtil.GetString(1101131);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.POINT_ADS : 
				label.text = MagiStringUtil.GetString(1101132);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.POINT_BUY : 
				label.text = MagiStringUtil.GetString(1101133);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.POINT_GUILD : 
				label.text = MagiStringUtil.GetString(1101134);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.CRYSTAL : 
				label.text = MagiStringUtil.GetString(1101201);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.CRYSTAL_EVENT : 
				label.text = MagiStringUtil.GetString(1101202);
				break;

			#endregion
				
			#region Item Mail
				
			case (int)ClientDataManager.MAIL_TYPE.ENTER_FREE : 
				label.text = MagiStringUtil.GetString(1101126);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.SEAL : 
				label.text = MagiStringUtil.GetString(1101127);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.EVOLVE : 
				label.text = MagiStringUtil.GetString(1101128);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.GEM : 
				label.text = MagiStringUtil.GetString(1101203);
				break;
				
			case (int)ClientDataManager.MAIL_TYPE.GEM_EVENT : 
				label.text = MagiStringUtil.GetString(1101204);
				break;

			#endregion
		}
	}

	/// <summary>
	/// Sets the reward description and icon for a row. Characters and gear are looked up in their
	/// tables, and if the lookup fails, the label and icon are left unset. Boxes and random-grade
	/// rewards use the random icon, and every other type uses the goods icon with its amount.
	/// </summary>
	private void SetMailBotText(MailListItem mailItem, ClientDataManager.Mail_Info mailInfo)
	{
		switch (mailInfo.rewardType)
		{
			// 캐릭터
			case (int)ItemType.CTA : 
				CharacterTableManager.CTable characterData;
				if(CharacterTableManager.Instance.FindTable(mailInfo.rewardValue, out characterData))
				{
					// Joins the name, the grade number and a suffix string; grade 3 gives "<name>
					// 3<suffix>".
					mailItem.botLb.text = string.Format("{0} {1}{2}",
					                                    MagiStringUtil.GetString(characterData.destString),
					                                    characterData.grade.ToString(),
					                                    MagiStringUtil.GetString(1101206)
					                                    );
					
					mailItem.SetItem(this.uiCharacterIcon, characterData);
				}

				break;
				
			// 장비
			case (int)ItemType.GEAR : 
				ItemTableManager.STable gearData;
				if(ItemTableManager.Instance.FindTable(mailInfo.rewardValue, out gearData))
				{
					mailItem.botLb.text = string.Format("{0} {1}{2}",
					                                    MagiStringUtil.GetString(gearData.descString),
					                                    gearData.grade.ToString(),
					                                    MagiStringUtil.GetString(1101206)
					                                    );
					
					mailItem.SetItem(this.uiGearIcon, gearData);
				}
				break;

			// 진화 불가한 등급의 캐릭터 상자
			case (int)ItemType.CTABoxLowGrade	: 
			// 진화 가능한 등급의 캐릭터 상자
			case (int)ItemType.CTABoxMidGrade	: 
			// 최소 진화 보장 캐릭터 상자
			case (int)ItemType.CTABoxHighGrade	: 
			// 진화 전용 재료 캐릭터 상자
			case (int)ItemType.CTABoxNonEvo		: 
			// 진화 불가한 등급의 장비 상자
			case (int)ItemType.GearBoxLowGrade	: 
			// 진화 가능한 등급의 장비 상자
			case (int)ItemType.GearBoxMidGrade	: 
			// 최소 진화 보장 장비 상자
			case (int)ItemType.GearBoxHighGrade	: 
			// 진화 전용 재료 장비 상자
			case (int)ItemType.GearBoxNonEvo	:
			case (int)ItemType.GearBoxSpecial	:

			// 무기의 랜덤 등급
			case (int)ItemType.WeaponGradeRandom	:
			// 종족의 랜덤 등급
			case (int)ItemType.RaceGradeRandom	:
			// 방어구의 랜덤 등급
			case (int)ItemType.ArmorGradeRandom	:
			// 액세서리의 랜덤 등급
			case (int)ItemType.AccessaryGradeRandom	:
				mailItem.botLb.text = GoodsManager.Instance.GetRewardGoodsValueText((ItemType)mailInfo.rewardType, mailInfo.rewardValue);
				mailItem.SetItem(this.uiRandomIcon, (ItemType)mailInfo.rewardType);
				break;
	
			default:
				mailItem.botLb.text = GoodsManager.Instance.GetRewardGoodsValueText((ItemType)mailInfo.rewardType, mailInfo.rewardValue);
				mailItem.SetItem(this.uiGoodsIcon, (ItemType)mailInfo.rewardType, mailInfo.rewardValue);
				break;
		}
	}
	#endregion

	#region ResultPanel

	/// <summary>
	/// Runs after the result panel prefab loads: it instantiates the panel under the lobby UI root
	/// with default position and scale, stores it so later claims reuse it, hides the mail panel,
	/// and opens the result for the id in param[0].
	/// </summary>
	private void LoadPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject uiObj = Instantiate(o) as GameObject;
		uiObj.transform.parent = LobbySceneScriptManager.Instance.m_UIAc.transform;
		uiObj.transform.localPosition = Vector3.zero;
		uiObj.transform.localScale = Vector3.one;
		
		LobbySceneScriptManager.Instance.m_ResultEvent = uiObj.GetComponent<ResultEvent>();
		
		this.SetActive(false);
		LobbySceneScriptManager.Instance.m_ResultEvent.OpenFrame((int)param[0]);
	}
	
	#endregion
	
	#region Destroy
	
	/// <summary>
	/// Drops the inspector and list references when the panel is destroyed.
	/// </summary>
	void OnDestroy()
	{
		this.tweenUIGroup = null;
		this.tweenScale = null;
		this.titleLb = null;
		this.toggleBtn = null;
		this.swordBtnLb = null;
		this.swordNewObj = null;
		this.pointBtnLb = null;
		this.pointNewObj = null;
		this.itemBtnLb = null;
		this.itemNewObj = null;
		this.giftBtnLb = null;
		this.giftNewObj = null;
		this.mailCountLb = null;
		this.mailHelpLb = null;
		this.acceptBtn = null;
		this.acceptBtnLb = null;
		this.scrollbar = null;
		this.listView = null;
		this.listGrid = null;
		this.mailItem = null;
		this.textColor = null;
		this.mailItemList = null;

		this.uiCharacterIcon = null;
		this.uiGearIcon = null;
		this.uiGoodsIcon = null;
		this.uiRandomIcon = null;
	}
	
	#endregion
}
