/*
 * Manages the main lobby menu: a row of UIMenuIcons with a sliding selection highlight, an enter
 * button and a chat line. Init picks the icon to select, and SetMenu applies a selection by moving
 * the highlight, updating the side panel and asking LobbyEvent to show that icon's effect.
 * Switching is two-phase: StartButtonAction records the new icon and starts the highlight tween,
 * and TweenComplete finishes through SetMenu. isButtonAction blocks new switches and enter clicks
 * in between.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class LobbyMenuFrame : MonoBehaviour
{
	/// <summary>
	/// Indexes into textColor, so the inspector array needs at least six entries in this order.
	/// </summary>
	enum ColorIndex
	{
		Type_None = -1,

		Type_Enable,
		Type_EnableEdge,
		Type_Disable,
		Type_DisableEdge,
		Type_NonSelect,
		Type_Select,

		Type_End,
	}

	public UIMenuIcon[] menuIcon;
	public UIMenuIcon[] sideMenuIcon;
	public GameObject selectGroup;
	TweenPosition tweenSelectGroup;
	/// <summary>
	/// Filled from menuIcon in Awake. Positions in this list are the effect indexes passed to
	/// LobbyEvent.OnLobbyEffect and the wrap range for GetNextMenu.
	/// </summary>
	List<UIMenuIcon> menuIconList = new List<UIMenuIcon>();
	public UILabel enterBtnLb;
	public GameObject enterBtn;
	public SideMenuFrame sideMenuFrame;
	public GameObject chatGroup;
	public UILabel chatTextLb;
	public Color[] textColor;

	UIMenuIcon currentSelectMenu;
	/// <summary>
	/// True from StartButtonAction until SetMenu, while the highlight is moving.
	/// </summary>
	bool isButtonAction;
	
	public UIMenuIcon CurrentMenu
	{
		get{ return currentSelectMenu; }
	}

    void Awake()
    {
		tweenSelectGroup = selectGroup.GetComponent<TweenPosition>();
		menuIconList = menuIcon.ToList();
		// Starts hidden; Init shows it once a selection has been applied.
		gameObject.SetActive(false);
    }
	
	public void Init()
	{
		// A previous selection is kept across lobby reopenings. Only the first Init derives the
		// selection from the current top panel, and any panel not listed falls back to Adventure.
		if(currentSelectMenu != null)
		{
			SetMenu(currentSelectMenu);
		}
		else
		{
			SetMenu(menuIconList.Find(a =>
		   	{
				switch(ClientDataManager.Instance.CurrentTopPanel)
				{
					case ClientDataManager.Panel_Type.Panel_Dungeon_Select:
						return a.menuIcon.icon.Equals(EIcon.Type_Adventure);
					case ClientDataManager.Panel_Type.Panel_Expedition:
						return a.menuIcon.icon.Equals(EIcon.Type_Expedition);
					case ClientDataManager.Panel_Type.Panel_Arena:
						return a.menuIcon.icon.Equals(EIcon.Type_Arena);
					case ClientDataManager.Panel_Type.Panel_Infinity:
						return a.menuIcon.icon.Equals(EIcon.Type_Infinity);
					case ClientDataManager.Panel_Type.Panel_Sleep:
						return a.menuIcon.icon.Equals(EIcon.Type_Sleep);
					case ClientDataManager.Panel_Type.Panel_EventDungeonSelect:
						return a.menuIcon.icon.Equals(EIcon.Type_EventDungeonSelect);
					default:
						return a.menuIcon.icon.Equals(EIcon.Type_Adventure);
				}
			}));
			// Only this branch refreshes the enter button; on a reopening it keeps the state left
			// by the last TweenComplete.
			SetEnterButton();
		}
		
		UIMessage message;
		if(LobbySceneScriptManager.Instance.m_ChatEvent != null && LobbySceneScriptManager.Instance.m_ChatEvent.GetLastMessage(out message))
		{
			UpdateLobbyChat(message);
		}

		gameObject.SetActive(true);
	}
	
	void SetMenu(UIMenuIcon uiIcon)
	{
		currentSelectMenu = uiIcon;
		// Snaps the highlight straight to the icon. Setting the tween's from and to to the same
		// point keeps ResetToBeginning from moving it back.
		selectGroup.transform.localPosition = uiIcon.transform.localPosition;
		uiIcon.menuIcon.text.color = textColor[(int)ColorIndex.Type_Select];

		tweenSelectGroup.from = uiIcon.transform.localPosition;
		tweenSelectGroup.to = uiIcon.transform.localPosition;
		tweenSelectGroup.ResetToBeginning();
		
		// The side panel is shown as active only when the icon's lock object is hidden.
		sideMenuFrame.Init(uiIcon.menuIcon.icon, uiIcon.menuIcon.lockObj.activeSelf == false);
		LobbySceneScriptManager.Instance.m_LobbyEvent.OnLobbyEffect(menuIconList.FindIndex(a => a.Equals(currentSelectMenu)));
		isButtonAction = false;
	}
	
	/// <summary>
	/// Runs when the highlight tween ends: clears tutorial event steps, turns the enter effect back
	/// on and refreshes the enter button. SetMenu then finalises the selection and releases
	/// isButtonAction.
	/// </summary>
	public void TweenComplete()
	{
		if(TutorialManager.Instance.CheckTutorialProgress == true)
		{
			TutorialManager.Instance.ClearEventSequence();
		}
		LobbySceneScriptManager.Instance.m_LobbyEvent.EffectActive(true);
		
		SetEnterButton();
		SetMenu(currentSelectMenu);
	}
	
	public bool GetNextMenu(bool isDirection, out UIMenuIcon uiIcon)
	{
		int currentIndex = menuIconList.FindIndex(a => a.Equals(currentSelectMenu));

		// true steps backwards and false forwards, wrapping at both ends. With 6 icons, true from
		// index 0 gives 5 and false from index 5 gives 0.
		int index = isDirection ?	currentIndex-1 < 0 ? menuIconList.Count-1 : currentIndex-1 :
									currentIndex+1 > menuIconList.Count-1 ? 0 : currentIndex+1;
		uiIcon = menuIconList[index];
		return index >= 0;
	}

	public void StartButtonAction(UIMenuIcon uiIcon)
	{
		if(isButtonAction == true)
		{
			return;
		}
		
		if(currentSelectMenu != null)
		{
			if(currentSelectMenu.Equals(uiIcon))
			{
				return;
			}
			// Only the label colour is reset here; the new icon gets the selected colour in
			// SetMenu when the tween ends.
			currentSelectMenu.menuIcon.text.color = textColor[(int)ColorIndex.Type_NonSelect];
		}
		
		// Set before the tween so LobbyEvent.TweenAlphaComplete, which reads CurrentMenu, already
		// sees the new icon.
		currentSelectMenu = uiIcon;
		// The tween starts from where the highlight is now.
		tweenSelectGroup.from = selectGroup.transform.localPosition;
		tweenSelectGroup.to = uiIcon.transform.localPosition;
		tweenSelectGroup.PlayForward();
		isButtonAction = true;
	}

	/// <summary>
	/// Enter is refused while the highlight is moving, so the screen opened always matches the icon
	/// the tween finished on.
	/// </summary>
	public void OnEnterClick()
	{
		if(isButtonAction == true)
		{
			return;
		}
		
		if(currentSelectMenu == null)
		{
			return;
		}
		
		LobbySceneScriptManager.Instance.m_LobbyEvent.OnMenuEnter(currentSelectMenu.menuIcon.icon);
	}

	public void RefreshMenu()
	{
		for(int i = 0; i < menuIconList.Count; i++)
		{
			menuIconList[i].RefreshIcon();
		}
		
		for(int i = 0; i < sideMenuIcon.Length; i++)
		{
			sideMenuIcon[i].RefreshIcon();
		}
	}
	
	public void CloseMenu()
	{
		if(currentSelectMenu != null)
		{
			currentSelectMenu.menuIcon.text.color = textColor[(int)ColorIndex.Type_NonSelect];
		}
		gameObject.SetActive(false);
	}

	public void OpenChat()
	{
		LobbySceneScriptManager.Instance.m_ChatEvent.OpenFrame();
	}
	
	public void UpdateLobbyChat(UIMessage uiMessage)
	{
		// Only Type_None messages update the label; other message types leave it unchanged.
		switch(uiMessage.type)
		{
			case SendMessageType.Type_None:
				chatTextLb.text = uiMessage.message;
				break;
		}
	}
	
	void SetEnterButton()
	{
		// The local variable shadows the enterBtn field; the field is the object that holds the
		// UIButton.
		UIButton enterBtn = this.enterBtn.GetComponent<UIButton>();
		// Lock state is read from whether the icon's lock object is active. It disables the button
		// and chooses the disabled or enabled gradient pair from textColor.
		bool isLock = currentSelectMenu.menuIcon.lockObj.activeSelf;
		enterBtn.isEnabled = (isLock == false);
		
		enterBtnLb.gradientTop = textColor[isLock == true ? (int)ColorIndex.Type_Disable : (int)ColorIndex.Type_Enable];
		enterBtnLb.gradientBottom = textColor[isLock == true ? (int)ColorIndex.Type_DisableEdge : (int)ColorIndex.Type_EnableEdge];
		
		switch(currentSelectMenu.menuIcon.icon)
		{
			case EIcon.Type_Adventure:
				enterBtnLb.text = MagiStringUtil.GetString(1000017);
				break;
			case EIcon.Type_Expedition:
				enterBtnLb.text = MagiStringUtil.GetString(1010011);
				break;
			case EIcon.Type_Arena:
				enterBtnLb.text = MagiStringUtil.GetString(1112090);
				break;
			case EIcon.Type_Infinity:
				enterBtnLb.text = MagiStringUtil.GetString(1112091);
				break;
			case EIcon.Type_Sleep:
				enterBtnLb.text = MagiStringUtil.GetString(1140025);
				break;
			case EIcon.Type_EventDungeonSelect:
				enterBtnLb.text = MagiStringUtil.GetString(2410015);
				break;
		}
	}

    void OnDestroy()
    {
        menuIcon = null;
		sideMenuIcon = null;
        selectGroup = null;
        tweenSelectGroup = null;
		enterBtnLb = null;
		enterBtn = null;
		sideMenuFrame = null;
		chatGroup = null;
		chatTextLb = null;
		textColor = null;

        menuIconList = null;
		currentSelectMenu = null;
    }
}
