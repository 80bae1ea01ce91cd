/*
 * Draws one node on the expedition stage map, either a numbered stage flag or a medal reward box,
 * based on its icon state. Taps are reported through delegateStageItemButtonClick with the info
 * the node holds. Init takes the map's scroll view, hides the lock and clear marks, and hooks up
 * drag scrolling. SetStageItemExpedition then hides every group and shows only the ones for the
 * state. ItemPosition must be set before Start, which copies it to localPosition once.
 */
using UnityEngine;

public struct UIStageItemExpeditionInfo
{
	public int 					itemId;
	public string 				itemRankName;
	public eItemIconStateType 	itemIconStateType;

	/// <summary>
	/// Resets to ID -1, an empty rank name and state None.
	/// </summary>
	public void Clear()
	{
		itemId 				= -1;
		itemRankName		= string.Empty;
		itemIconStateType	= eItemIconStateType.None;
	}
}

public class UIStageItemExpedition : MonoBehaviour 
{
	/// <summary>
	/// These values index textColor from 0 to 3, so textColor needs at least four entries.
	/// </summary>
	public enum ColorIndex
	{
		Type_None = -1,
		Type_Enable,
		Type_EnableEdge,
		Type_Disable,
		Type_DisableEdge,
		Type_End
	};

	public delegate void StageItemButtonClickDelegate(UIStageItemExpeditionInfo info);	
	public StageItemButtonClickDelegate delegateStageItemButtonClick;

	public GameObject basicInfoGroup;

	public UISprite bgSp;
	public UILabel countLb;
	public UILabel rankLb;
	public GameObject lockObj;
	public GameObject clearGroup;
	public UILabel clearLb;

	public GameObject rewardGroup;
	public UISprite rewardBoxSp;

	public UnityEngine.Color[] textColor;

	
	private Transform thisTransform;
	private UIStageItemExpeditionInfo stageItemExpeditionInfo;

	/// <summary>
	/// The Impossibility, Possibility and Clear cases index this array by their enum value, so
	/// those values must fall between 0 and 2. The None case always uses entry 0.
	/// </summary>
	private string[] bgSpriteName = new string[] {
		"map_icon_flag_redA",
		"map_icon_flag_redA",
		"map_icon_flag_gold_A"
	};
	
	Vector3 itemPosition = Vector3.zero;
	
	public Vector3 ItemPosition
	{
		get
		{
			return itemPosition;
		}
		
		set
		{
			itemPosition = value;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		thisTransform = this.gameObject.transform;
		stageItemExpeditionInfo.Clear ();
	}
	
	void Start()
	{
		// The position is applied only here, so setting ItemPosition after Start does not move the
		// node.
		thisTransform.localPosition = itemPosition;
	}
	
	public void Init(UIScrollView scrollView)
	{
		lockObj.SetActive(false);
		clearGroup.SetActive (false);
		
		// The node needs a UIDragScrollView, so dragging it scrolls the given map view.
		UIDragScrollView dragScrollView = this.gameObject.GetComponent<UIDragScrollView>();
		dragScrollView.scrollView = scrollView;
	}
	
	public void SetStageItemID(int ID)
	{
		// Sets only the ID; a later SetStageItemExpedition replaces the whole info.
		stageItemExpeditionInfo.itemId = ID;
	}

	public void SetStageItemExpedition(UIStageItemExpeditionInfo info, ExpeditionTableManager.CTable table)
	{
		stageItemExpeditionInfo.Clear ();
		stageItemExpeditionInfo = info;
		// Every group is turned off first, so a reused node shows nothing from its previous state.
		this.gameObject.GetComponent<UIButton>().isEnabled = true;
		clearGroup.SetActive (false);
		lockObj.SetActive (false);
		basicInfoGroup.SetActive (false);
		rewardGroup.SetActive (false);
		switch (info.itemIconStateType) 
		{
			// Same as Possibility but with the lock shown; the button stays enabled, so taps still
			// reach the delegate.
			case eItemIconStateType.Impossibility:
			this.gameObject.GetComponent<UIButton>().isEnabled = true;
			basicInfoGroup.SetActive (true);
			bgSp.spriteName = bgSpriteName [(int)info.itemIconStateType];
			countLb.text = table.nStageNo.ToString ();
			countLb.color = textColor [(int)ColorIndex.Type_Disable];
			countLb.effectColor = textColor [(int)ColorIndex.Type_DisableEdge];
			rankLb.text = info.itemRankName;
			clearGroup.SetActive (false);
			lockObj.SetActive (true);
			break;

			case eItemIconStateType.Possibility:
			this.gameObject.GetComponent<UIButton>().isEnabled = true;
			basicInfoGroup.SetActive (true);
			bgSp.spriteName = bgSpriteName [(int)info.itemIconStateType];
			countLb.text = table.nStageNo.ToString ();
			countLb.color = textColor [(int)ColorIndex.Type_Disable];
			countLb.effectColor = textColor [(int)ColorIndex.Type_DisableEdge];
			rankLb.text = info.itemRankName;
			clearGroup.SetActive (false);
			break;

			case eItemIconStateType.Clear:
			// A cleared node cannot be tapped; stage nodes show the clear label in Enable colors,
			// and other nodes show an opened box.
			this.gameObject.GetComponent<UIButton>().isEnabled = false;
			if (table.category.Equals (ExpeditionTableManager.Category.Type_Stage)) {
				basicInfoGroup.SetActive (true);
				bgSp.spriteName = bgSpriteName [(int)info.itemIconStateType];
				countLb.text = table.nStageNo.ToString ();
				countLb.color = textColor [(int)ColorIndex.Type_Enable];
				countLb.effectColor = textColor [(int)ColorIndex.Type_EnableEdge];
				rankLb.text = string.Empty;
				clearLb.text = MagiStringUtil.GetString(1010006);
				clearGroup.SetActive (true);
			} else {
				rewardGroup.SetActive(true);
				rewardBoxSp.spriteName = "medalbox_opened";
			}
			break;

			case eItemIconStateType.RewardBox:
			// An unclaimed reward box shows as closed and cannot be tapped.
			this.gameObject.GetComponent<UIButton>().isEnabled = false;
			rewardGroup.SetActive(true);
			rewardBoxSp.spriteName = "medalbox_closed";
			break;
			
			case eItemIconStateType.None:
			// With no state, the node stays tappable; stage nodes use sprite 0, and other nodes
			// show a closed box.
			this.gameObject.GetComponent<UIButton>().isEnabled = true;
			if (table.category.Equals (ExpeditionTableManager.Category.Type_Stage)) {
				basicInfoGroup.SetActive (true);
				bgSp.spriteName = bgSpriteName [0];
				countLb.text = table.nStageNo.ToString ();
				countLb.color = textColor [(int)ColorIndex.Type_Disable];
				countLb.effectColor = textColor [(int)ColorIndex.Type_DisableEdge];
				rankLb.text = info.itemRankName;
				clearGroup.SetActive (false);
			} else {
				rewardGroup.SetActive(true);
				rewardBoxSp.spriteName = "medalbox_closed";
			}
			break;
		}
	}
	
	public void OnButtonClick()
	{
		// The delegate must be assigned, and it receives a copy of the info struct.
		delegateStageItemButtonClick(stageItemExpeditionInfo);
	}

	public UIStageItemExpeditionInfo GetStageItemExpeditionInfo
	{
		get
		{
			return stageItemExpeditionInfo;
		}
	}

	void OnDestroy()
	{
		basicInfoGroup = null;

		bgSp = null;
		countLb = null;
		rankLb = null;
		lockObj = null;
		clearGroup = null;
		clearLb = null;

		textColor = null;
		bgSpriteName = null;

		thisTransform = null;

		rewardGroup = null;
		rewardBoxSp = null;
	}
}
