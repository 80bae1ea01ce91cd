/*
 * Drives the end-of-run results panel for the time-attack dungeon. Awake caches the tweens and
 * hides the panel; OpenResult marks the result panel as current, shows it and fills the labels
 * with the collected gold and the ticket count. Tween callbacks then reveal the center group
 * first, then the title, then the particle effect and icon group. Each button handler sets the
 * lobby panel to return to and asks the dungeon server helper to send data, except that during a
 * tutorial select sequence that reports no event entry, it loads the lobby scene directly.
 */
using UnityEngine;

public class TimeAttackResultEvent : MonoBehaviour {
	
	public UILabel			titleLb;
	private TweenScale		titleTweenScale;
	
	public GameObject		centerGroup;
	private TweenPosition	centerTweenPos;
	
	public UILabel areaTitleLb;
	
	public UIGoodsIcon timeAttackIcon;
	
	public GameObject iconGroup;
	
	public GameObject effect;
	
	public UIMenuIcon actionIcon;
	public UILabel ticketCountLb;
	
	
	private void OnDestroy()
	{
		titleLb = null;
		titleTweenScale = null;
		
		centerGroup = null;
		centerTweenPos = null;
		
		areaTitleLb = null;
		
		timeAttackIcon = null;
		iconGroup = null;
		
		actionIcon = null;
		
		effect = null;
		
		ticketCountLb = null;
	}
	
	private void Awake ()
	{
		// The title label and center group must carry these tweens, since the reveal steps below
		// play them.
		titleTweenScale = titleLb.gameObject.GetComponent< TweenScale >();
		centerTweenPos = centerGroup.GetComponent< TweenPosition >();
		
		timeAttackIcon.gameObject.SetActive(false);
		titleLb.gameObject.SetActive(false);
		iconGroup.SetActive(false);
		
		// The panel starts hidden and OpenResult turns it back on.
		gameObject.SetActive(false);
	}
	
	public void OpenResult()
	{
		ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Adventure_Result;
		ClientDataManager.Instance.AllReset_PrevPanel_Value();
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.CheckTutorial();
		}
		gameObject.SetActive( true );
		
		SetEventDungeonResultPanelInfo();
		
	}
	
	private void SetEventDungeonResultPanelInfo()
	{
		titleLb.text = MagiStringUtil.GetString(1112074);
		
		areaTitleLb.text = MagiStringUtil.GetString(2410013);
		
		// The gold total comes from the play event's CurrentDropGold and is inserted at the
		// #@Value@# placeholder of a localized string.
		timeAttackIcon.valueLb.text = MagiStringUtil.GetReplaceString(1003016, "#@Value@#", DungeonSceneScriptManager.Instance.m_TimeAttackEvent.CurrentDropGold.ToString());
		timeAttackIcon.gameObject.SetActive(true);
		
		// True only when the ticket count is exactly 0; it picks which string ID and icon number
		// the action button uses.
		bool purchaseTick = ClientDataManager.Instance.OwnTimeAttackTicket.Equals(0);
		
		actionIcon.menuIcon.text.text = MagiStringUtil.GetString(purchaseTick ? 2410019 : 2410011);
		actionIcon.menuIcon.icon = (EIcon)((purchaseTick) ? 18 : 37);
		
		ticketCountLb.text = MagiStringUtil.GetReplaceString(2410010, "#@Value@#", ClientDataManager.Instance.OwnTimeAttackTicket.ToString());
		
		centerGroup.SetActive(true);
		// The center group's position tween starts the reveal, and TweenPositionComplete continues
		// it.
		centerTweenPos.PlayForward();
	}
	
	/// <summary>
	/// Reveal step after the center group has moved: shows the title label and plays its scale
	/// tween.
	/// </summary>
	public void TweenPositionComplete()
	{
		titleLb.gameObject.SetActive(true);
		titleTweenScale.PlayForward();
	}
	
	public void TweenScaleComplete ()
	{
		// The particle is spawned under the dungeon root at the prefab's own local position, and
		// the icon group is shown after it.
		UnityEngine.GameObject particle = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, effect, true);
		particle.transform.localPosition = effect.transform.localPosition;
		
		iconGroup.SetActive(true);
	}
	
	public void OnTimeAttackHome()
	{
		// Returns early while the server helper reports a pending post, so a tap during a request
		// does nothing.
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		// During a tutorial, a pending select sequence that reports no event entry loads the lobby
		// directly with no server call; otherwise the sequence is cleared and the normal path
		// below runs.
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			
			bool isEnterEvent = true;
			
			if(TutorialManager.Instance.CheckSelectEventSequence(out isEnterEvent))
			{
				if(!isEnterEvent)
				{
					ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
					TutorialManager.Instance.ClearSelectEventSequence();
					// Time scale is set back to 1 before the scene switch so the next scene does
					// not start paused or slowed.
					Time.timeScale = 1.0f;
					ClientDataManager.Instance.SetNextScene("scene_lobby");
					return;
				}
				
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		
		// The pushed panel sets where the lobby opens; Home returns to the lobby panel and sends
		// user info.
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	public void OnTimeAttackBack()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isEnterEvent = true;
			
			if(TutorialManager.Instance.CheckSelectEventSequence(out isEnterEvent))
			{
				if(!isEnterEvent)
				{
					ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_EventDungeonSelect);
					TutorialManager.Instance.ClearSelectEventSequence();
					Time.timeScale = 1.0f;
					ClientDataManager.Instance.SetNextScene("scene_lobby");
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_EventDungeonSelect);
		// Back returns to event dungeon selection and sends time-attack info instead of user info.
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendTimeAttackInfo();
	}
	
	public void OnTimeAttackCharacter()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isEnterEvent = true;
			
			if(TutorialManager.Instance.CheckSelectEventSequence(out isEnterEvent))
			{
				if(!isEnterEvent)
				{
					ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
					TutorialManager.Instance.ClearSelectEventSequence();
					Time.timeScale = 1.0f;
					ClientDataManager.Instance.SetNextScene("scene_lobby");
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
		// Same flow as Home, but the lobby opens on the character panel.
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	public void OnTimeAttackSummon()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isEnterEvent = true;
			
			if(TutorialManager.Instance.CheckSelectEventSequence(out isEnterEvent))
			{
				if(!isEnterEvent)
				{
					ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
					TutorialManager.Instance.ClearSelectEventSequence();
					Time.timeScale = 1.0f;
					ClientDataManager.Instance.SetNextScene("scene_lobby");
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
		// Same flow as Home, but the lobby opens on the shop panel.
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	public void OnTimeAttackNext()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			bool isEnterEvent = true;
			
			if(TutorialManager.Instance.CheckSelectEventSequence(out isEnterEvent))
			{
				if(!isEnterEvent)
				{
					// Two panels are pushed in this order, dungeon selection and then game ready,
					// on both the tutorial path and the normal path.
					ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_EventDungeonSelect);
					ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
					TutorialManager.Instance.ClearSelectEventSequence();
					Time.timeScale = 1.0f;
					ClientDataManager.Instance.SetNextScene("scene_lobby");
					return;
				}
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_EventDungeonSelect);
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
		// Same server call as Back, with the game-ready panel pushed after dungeon selection.
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendTimeAttackInfo();
	}
}
