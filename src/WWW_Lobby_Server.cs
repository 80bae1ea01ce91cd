/*
 * Sends the lobby's requests to the game server and routes their replies. Each Send method sets
 * m_WWW_Lobby_Type and builds a field set with pno and AccID. POST adds the session key, turns the
 * fields into JSON, encrypts and compresses them, and queues the form with the type and the
 * caller's values. Update sends the head post when the gate is open, and WaitForRequest waits for
 * it under a ServerTimeOut timer. It then dequeues the post, checks the envelope through WWW_Error
 * and switches on the type to a private Set handler. Each handler parses the message into the data
 * managers and calls back into a lobby panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Queues encrypted requests to the game server from the lobby, sends them one at a time from
/// Update and routes each reply to a Set handler by request type. Works like WWW_Dungeon_Server.
/// </summary>
public class WWW_Lobby_Server : MonoBehaviour
{
	/// <summary>
	/// Each value is sent as the "pno" field of its request. Requests that are the same as the
	/// dungeon server's keep its numbers. The leading digits name the server path: 200xx /lobby,
	/// 300xx /monmanage, 310xx /itemmanage, 400xx /dungeon, 500xx /pvp, 510xx /infinite,
	/// 600xx /shop, 700xx /expedition, 900xx /tutorial. Type_None means no reply is awaited.
	/// </summary>
	public enum WWW_Lobby_Type
	{
		/// <summary>
		/// WaitForRequest also sees Type_None after a timeout retry has cleared the type, and then
		/// it only hides the loading frame.
		/// </summary>
		Type_None = -1,

		/// <summary>
		/// Profile list and change go to /lobby; the change reply is answered by the profile panel
		/// and the list reply fills the book.
		/// </summary>
		Type_Profile_List				= 20002,
		Type_Profile_Change				= 20003,
		/// <summary>
		/// Mail list replaces the held mails; mail accept is sent once per mail, also while
		/// accepting all.
		/// </summary>
		Type_Mail_List					= 20004,
		Type_Mail_Accept				= 20005,
		/// <summary>
		/// Friend list and recommendation list are sent as a pair: the friend list handler sends
		/// the recommendation request itself.
		/// </summary>
		Type_Friend_List				= 20006,
		Type_Friend_Recommend_List		= 20007,
		Type_Friend_Search				= 20008,
		Type_Friend_Heart_Point			= 20009,
		Type_Friend_Delete				= 20010,
		Type_Friend_Request				= 20011,
		Type_Friend_Accept				= 20012,
		Type_Friend_Refusal				= 20013,
		/// <summary>
		/// The mission list may carry a category; the mission reward reply names the reward
		/// granted.
		/// </summary>
		Type_Mission_List				= 20014,
		Type_Mission_Reward				= 20015,
		/// <summary>
		/// Logout serves both sign-out and quit; the handler tells them apart by a parameter.
		/// </summary>
		Type_Logout						= 20016,
		Type_Special_Event				= 20017,
		Type_Special_Event_Reward		= 20018,
		/// <summary>
		/// Background and foreground are sent without the loading frame. Only the foreground reply
		/// stores data: the sword and arena tickets.
		/// </summary>
		Type_In_BackGround				= 20021,
		Type_In_ForeGround				= 20022,
		/// <summary>
		/// The sleep pair: enter replaces the sword count and charge time, and reward opens the
		/// token popup with the goods.
		/// </summary>
		Type_Sleep_Enter				= 20024,
		Type_Sleep_Reward				= 20025,

		/// <summary>
		/// /monmanage requests: every reply that spends goods carries the new totals for SetGoods.
		/// </summary>
		Type_Character_List				= 30001,
		Type_Character_Info				= 30002,
		Type_Character_PowerUp			= 30003,
		Type_Character_Enchant			= 30004,
		Type_Character_Rebirth			= 30005,
		Type_Character_Evolution		= 30006,
		Type_Character_Sell				= 30007,
		Type_Character_SkillUp			= 30008,
		/// <summary>
		/// Clear and add show no loading frame. Their reply either releases the chain-break wait or
		/// goes to the game-ready screen.
		/// </summary>
		Type_Team_Slot_Clear			= 30009,
		Type_Team_Slot_Add				= 30010,
		/// <summary>
		/// Rune and essence info replies list every type and then open or refresh the screen passed
		/// in.
		/// </summary>
		Type_Goods_Rune_Info			= 30011,
		Type_Goods_Essence_Info			= 30012,

		/// <summary>
		/// /itemmanage requests: the equip and release replies are answered by the gear tab's
		/// detail frame.
		/// </summary>
		Type_Gear_List					= 31001,
		Type_Gear_Info					= 31002,
		Type_Gear_Equip					= 31003,
		Type_Gear_Release				= 31004,
		Type_Gear_PowerUp				= 31005,
		Type_Gear_Compose				= 31006,
		Type_Gear_Promote				= 31007,
		Type_Gear_Option_Change			= 31008,
		Type_Gear_Sell					= 31009,

		/// <summary>
		/// The adventure, time attack and boss entries send option_info with the battle items for
		/// their mode, and read used_option, used_gold and issue_key back.
		/// </summary>
		Type_Adventure_Enter			= 40001,
		Type_Stage_Group_Reward			= 40003,
		Type_TimeAttack_Info			= 40005,
		Type_TimeAttack_Enter			= 40006,
		Type_BossAttack_Info			= 40008,
		Type_BossAttack_Enter			= 40009,

		/// <summary>
		/// The arena entry reply also carries the opponent and its team, which replace the enemy
		/// list.
		/// </summary>
		Type_Arena_Info					= 50001,
		Type_Arena_Enter				= 50002,
		Type_Arena_Reward				= 50004,
		Type_Arena_Ranker_List			= 50005,
		Type_Arena_Ranker_Team_Info		= 50006,
		Type_Arena_Ranker_Detail_Info	= 50007,

		/// <summary>
		/// The infinity info reply also carries the friend list with each friend's floor.
		/// </summary>
		Type_Infinity_Enter				= 51001,
		Type_Infinity_Info				= 51003,

		Type_Shop_List					= 60001,
		Type_Shop_Buy_Character_Item	= 60002,
		Type_Shop_Buy_Item				= 60003,

		/// <summary>
		/// Check is what the side menu and the map send first. With isFade true, its reply goes on
		/// to Type_Expedition_Info for the marked stage.
		/// </summary>
		Type_Expedition_Info			= 70001,
		Type_Expedition_Get_Reward		= 70002,
		Type_Expedition_Enter			= 70003,
		Type_Expedition_Check			= 70005,
		Type_Expedition_Shop_Info		= 70006,
		Type_Expedition_Shop_Buy		= 70007,
		/// <summary>
		/// The shop reset reply has the same fields as the shop info reply, so both share one
		/// handler.
		/// </summary>
		Type_Expedition_Shop_Reset		= 70008,
		Type_Expedition_Reset			= 70009,

		/// <summary>
		/// The tutorial path pair: each reply clears TutorialManager's pending response.
		/// </summary>
		Type_Content_Unlock				= 90001,
		Type_Tutorial_Step				= 90002,
	}

	/// <summary>
	/// Set by every POST and cleared when WaitForRequest or ServerTimeOut finishes. It is therefore
	/// false after a reply even while later posts still wait in the queue.
	/// </summary>
	private bool 				isSendPost;
	
	public WWW_Lobby_Type 							GetWWWType			{ get { return m_WWW_Lobby_Type;} }
	public bool 									GetWWWSendPost		{ get { return isSendPost;} }
	
	/// <summary>
	/// Written by each Send method for POST to copy, and by Update from the post it sends. It is
	/// reset to Type_None once a reply or timeout is handled, and WaitForRequest switches on its
	/// value.
	/// </summary>
	private WWW_Lobby_Type 							m_WWW_Lobby_Type	= WWW_Lobby_Type.Type_None;
	/// <summary>
	/// The send gate, true while no post is in flight. Update closes it when it starts a request; a
	/// reply, or a first timeout, opens it again.
	/// </summary>
	private bool									m_bIs_WWW_Request	= true;
	/// <summary>
	/// Records that one timeout has happened; ServerTimeOut reads it to choose between resending
	/// and the restart message.
	/// </summary>
	private bool									isRetry				= false;

	/// <summary>
	/// Posts wait here in order, and the head stays until its reply is read, so a retry resends
	/// that same post.
	/// </summary>
	private Queue<WWWPOST> 							wwwPostQueue_		= new Queue<WWWPOST>();
	
	/// <summary>
	/// One queued request: the type the reply is dispatched on, the full URL, the encrypted form,
	/// and the caller's values that go back to the handler as param.
	/// </summary>
	public struct WWWPOST
	{
		public WWW_Lobby_Type	type_;
		public string			url_;
		public WWWForm			form_;
		public object[]			param_;
	}

	
	/// <summary>
	/// Polls every frame. A post queued while another is in flight goes out on the first frame
	/// after the gate reopens.
	/// </summary>
	void Update()
	{
		// One request in flight at a time; the gate reopens on a reply or on the first timeout.
		if( m_bIs_WWW_Request == true && wwwPostQueue_.Count > 0 )
		{
			WWWPOST post = wwwPostQueue_.Peek();
			
			// Creating the WWW starts the request at once; the form carries only the Msg field
			// built in POST.
			WWW www = new WWW( post.url_, post.form_ );
			
			// Sets the field to the type of the post being sent, since WaitForRequest dispatches
			// on the field rather than on the post.
			m_WWW_Lobby_Type = post.type_;
			
			// Started by name so that ServerTimeOut can stop it by name; Unity's StopCoroutine
			// with a string only stops coroutines started with a string.
			StartCoroutine( "WaitForRequest", www );
			// Closed before the next frame, so Update starts nothing more until this request ends.
			m_bIs_WWW_Request = false;
		}
	}
	
	/// <summary>
	/// As in the dungeon: the first timeout reopens the gate so the same head post is sent again;
	/// a later one shows the restart message and the queue stops.
	/// </summary>
	private IEnumerator ServerTimeOut()
	{
		// The wait is ClientDataManager.ServerTimeOut seconds and restarts with each request,
		// because WaitForRequest starts this coroutine anew.
		yield return new WaitForSeconds( ClientDataManager.Instance.ServerTimeOut );
		// Stopping the wait abandons the reply, so the post is never dequeued or dispatched.
		StopCoroutine( "WaitForRequest" );
		// The restart box uses string 10001006; the gate stays closed, so queued posts are not
		// sent.
		if(isRetry)
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Default_Restart, MagiStringUtil.GetString (10001006), MessageBoxEvent.MessageBoxType.Type_Confirm);
		else
		{
			isRetry = true;
			// Cleared so nothing is dispatched for the abandoned request. Update sets the type
			// again from the head post when it resends it.
			m_WWW_Lobby_Type = WWW_Lobby_Type.Type_None;
			// The loading frame is hidden during the retry, and the resend does not show it again.
			LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
			m_bIs_WWW_Request = true;
		}
		
		// Cleared in both branches, as after a reply.
		isSendPost = false;
	}
	
	/// <summary>
	/// Runs one request to its end: it starts the timer, waits for the WWW, stops the timer,
	/// dequeues the post and handles the reply. The WWW is disposed at the end in every branch.
	/// </summary>
	IEnumerator WaitForRequest( WWW www )
	{
		// Started by name so the same name can stop it once the reply is in.
		StartCoroutine("ServerTimeOut");
		
		// Yielding a WWW resumes when the download ends, either with its text or with a transport
		// error.
		yield return www;
		
		// Stopped before anything else, so a slow handler cannot be cut by the timeout.
		StopCoroutine("ServerTimeOut");
		
		// Dequeued only once a reply arrives, so a timed-out post stays at the head.
		WWWPOST post = wwwPostQueue_.Dequeue();
		// The values the Send method passed to POST; each handler reads them by position.
		object[] param = post.param_;

		// The gate reopens before the handler runs, so a request sent from inside a handler goes
		// out on the next frame.
		m_bIs_WWW_Request = true;

		// A null error means the HTTP exchange completed, but the envelope can still refuse the
		// request.
		if ( www.error == null )
		{
			Hashtable hashTable_ = null;
			// The chain-break rebuild's clear of a team's last member is refused by design: not shown.
			bool isShowError = !( m_WWW_Lobby_Type == WWW_Lobby_Type.Type_Team_Slot_Clear && param.Length > 2 && (bool)param[2] );
			
			// CheckWWWtext always gives a table, never null, and returns true only for "success":
			// true. A refused reply has already been shown to the player unless isShowError is
			// false.
			if ( WWW_Error.Instance.CheckWWWtext( www.text, out hashTable_, isShowError ) )
			{
				// The type is copied and cleared before the handler runs. A handler that sends
				// again, such as the friend list or the expedition check, therefore keeps the type
				// it sets.
				WWW_Lobby_Type type = m_WWW_Lobby_Type;
				m_WWW_Lobby_Type = WWW_Lobby_Type.Type_None;
				
				switch( type )
				{
				// Reached when the type was reset by a timeout retry.
				case WWW_Lobby_Type.Type_None:
					LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
					break;
					
				// Foreground, background and logout are sent without the loading frame, so their
				// handlers do not close one.
				case WWW_Lobby_Type.Type_In_ForeGround:
					SetInForeground( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_In_BackGround:
					SetInBackground( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Logout:
					SetLogout( hashTable_, param );
					break;
				// Step change and content unlock share the /tutorial path; both handlers end by
				// clearing the tutorial's pending response.
				case WWW_Lobby_Type.Type_Tutorial_Step:
					SetTutorialStep( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Content_Unlock:
					SetContentUnlock( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Profile_Change:
					SetProfileChange( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Profile_List:
					SetProfileList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Special_Event:
					SetSpecialEvent( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Special_Event_Reward:
					SetSpecialEventReward( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Sleep_Enter:
					SetSleepEnter( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Sleep_Reward:
					SetSleepReward( hashTable_, param );
					break;
				// The mail list handler replaces the mails only when the reply has a message.
				case WWW_Lobby_Type.Type_Mail_List:
					SetMailList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Mail_Accept:
					SetAcceptMail( hashTable_, param );
					break;
				// The friend list reply triggers the recommendation request, whose reply draws the
				// panel.
				case WWW_Lobby_Type.Type_Friend_List:
					SetFriendList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Friend_Recommend_List:
					SetRecommendFriendList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Friend_Search:
					SetSearchFriend( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Friend_Heart_Point:
					SetFriendHeartPoint( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Friend_Delete:
					SetFriendDelete( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Friend_Request:
					SetRequestFriend( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Friend_Accept:
					SetAcceptFriend( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Friend_Refusal:
					SetRefusalFriend( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Mission_List:
					SetMissionList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Mission_Reward:
					SetMissionReward( hashTable_, param );
					break;
				// Character replies update ClientDataManager and then call the character manager's
				// frames.
				case WWW_Lobby_Type.Type_Character_List:
					SetCharacterList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Character_Info:
					SetCharacterInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Character_PowerUp:
					SetCharacterPowerUp( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Character_Enchant:
					SetCharacterEnchant( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Character_Rebirth:
					SetCharacterRebirth( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Character_Evolution:
					SetCharacterEvolution( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Character_Sell:
					SetCharacterSell( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Character_SkillUp:
					SetCharacterSkillUp( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Team_Slot_Add:
					SetTeamSlotAdd( hashTable_, param );
					break;
				// Slot add and clear share SetTeamSlot; the third param decides who is answered.
				case WWW_Lobby_Type.Type_Team_Slot_Clear:
					SetTeamSlotClear( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Goods_Rune_Info:
					SetGoodsRuneInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Goods_Essence_Info:
					SetGoodsEssenceInfo( hashTable_, param );
					break;
				// Gear replies update ClientDataManager's gear list and then the gear tab or the
				// gear frames.
				case WWW_Lobby_Type.Type_Gear_List:
					SetGearList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_Info:
					SetGearInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_Equip:
					SetGearEquip( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_Release:
					SetGearRelease( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_PowerUp:
					SetGearPowerUp( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_Compose:
					SetGearCompose( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_Promote:
					SetGearPromote( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_Option_Change:
					SetGearOptionChange( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Gear_Sell:
					SetGearSell( hashTable_, param );
					break;
				// The entry replies store the issue key and the spent battle items before the
				// game-ready screen moves on.
				case WWW_Lobby_Type.Type_Adventure_Enter:
					SetAdventureEnter( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Stage_Group_Reward:
					SetStageGroupReward( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_TimeAttack_Info:
					SetTimeAttackInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_TimeAttack_Enter:
					SetTimeAttackEnter( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_BossAttack_Info:
					SetBossAttackInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_BossAttack_Enter:
					SetBossAttackEnter( hashTable_, param );
					break;
				// Arena replies either open arena frames or fill the enemy list for a match.
				case WWW_Lobby_Type.Type_Arena_Info:
					SetArenaInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Arena_Enter:
					SetArenaEnter( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Arena_Reward:
					SetArenaReward( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Arena_Ranker_List:
					SetArenaRankerList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Arena_Ranker_Team_Info:
					SetArenaRankerTeamInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Arena_Ranker_Detail_Info:
					SetArenaRankerDetailInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Infinity_Info:
					SetInfinityInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Infinity_Enter:
					SetInfinityEnter( hashTable_, param );
					break;
				// The expedition check may chain to the expedition info request, as its handler
				// decides from param[0].
				case WWW_Lobby_Type.Type_Expedition_Check:
					SetExpeditionCheck( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Expedition_Info:
					SetExpeditionInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Expedition_Get_Reward:
					SetExpeditionGetReward( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Expedition_Enter:
					SetExpeditionEnter( hashTable_, param );
					break;
				// A shop reset answers with the same shop info as the opening, so both go to one
				// handler.
				case WWW_Lobby_Type.Type_Expedition_Shop_Info:
				case WWW_Lobby_Type.Type_Expedition_Shop_Reset:
					SetExpeditionShopInfo( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Expedition_Reset:
					SetExpeditionReset( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Expedition_Shop_Buy:
					SetExpeditionShopBuy( hashTable_, param );
					break;
				// Shop replies go to ShopManager or SetGoods, then to the shop panel.
				case WWW_Lobby_Type.Type_Shop_List:
					SetShopList( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Shop_Buy_Character_Item:
					SetShopBuyCharacterItem( hashTable_, param );
					break;
				case WWW_Lobby_Type.Type_Shop_Buy_Item:
					SetShopBuyItem( hashTable_, param );
					break;
				}
			}
			else
			{
				// A refused reply dispatches nothing; WWW_Error has shown the server's message
				// unless the request was a chain-break clear.
				m_WWW_Lobby_Type = WWW_Lobby_Type.Type_None;
				// A refused reply ends a wait on it too (the chain-break rebuild: the server keeps a
				// team's last member until an add takes its slot).
				ClientDataManager.Instance.Server_Send_Resp_Complate = true;
				// Any loading frame shown by the Send method is closed here, since no handler will
				// close it.
				LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
			}
		}
		else
		{
			// A transport error shows the restart box with string 999900001. The post was already
			// dequeued, so it is not resent.
			LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Default_Restart, MagiStringUtil.GetString (999900001), MessageBoxEvent.MessageBoxType.Type_Confirm);
			// The type is cleared so the next reply is not read as this one.
			m_WWW_Lobby_Type = WWW_Lobby_Type.Type_None;
			LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		}
		
		// Disposed in every branch, once the text has been read.
		www.Dispose();
		www = null;
		
		// Cleared for every reply, including refusals and transport errors.
		isSendPost = false;
	}
	
	/// <summary>
	/// Tells the server the app came back to the front; the reply updates the sword and arena
	/// tickets and their charge times. No loading frame is shown.
	/// </summary>
	public void SendInForeground()
	{
		MagiDebug.Log("SendInForeground");
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_In_ForeGround;
		
		// pno is the enum value as text, "20022" for this request; the server routes on it
		// together with the /lobby path.
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		// Formatting with {0} writes the numeric account id as plain decimal text.
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Rank carries ClientDataManager.OwnRankLevel as text.
		postData.Add ("Rank", string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel ));
		// The URL is the configured game server path with /lobby appended. POST queues the
		// request, and Update sends it when the gate is open.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// Shows no loading frame. The handler either signs out or quits the application.
	/// </summary>
	public void SendLogout( bool isLogout )
	{
		MagiDebug.Log("SendLogout");
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Logout;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Rank", string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel ));
		// isLogout becomes param[0], the only value SetLogout reads.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, isLogout );
	}
	
	/// <summary>
	/// Sent when the app goes to the background; its handler stores nothing.
	/// </summary>
	public void SendInBackground()
	{
		MagiDebug.Log("SendInBackground");
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_In_BackGround;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Rank", string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// Shows no loading frame, as in the dungeon. The reply only clears the tutorial's pending response.
	/// </summary>
	public void SendTutorialStepChange( int tutorialStep )
	{
		// Sent to /tutorial; the loading frame stays hidden so the tutorial can go on while the
		// request runs.
		MagiDebug.Log("SendTutorialStepChange");
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Tutorial_Step;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Step is the tutorial step number, the key of the tutorial table row.
		postData.Add ("Step", string.Format( "{0}", tutorialStep ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/tutorial"), postData );
	}
	
	/// <summary>
	/// contentsID is the content a tutorial step unlocks. The reply's message goes to
	/// TutorialManager.SetContentsClose, and the pending response is cleared.
	/// </summary>
	public void SendContentsUnlock( int contentsID )
	{
		MagiDebug.Log("SendContentsUnlock");
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Content_Unlock;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Content is sent as the decimal id.
		postData.Add ("Content", string.Format( "{0}", contentsID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/tutorial"), postData );
	}
	
	/// <summary>
	/// Shows the loading frame; on a refused or failed reply WaitForRequest hides it.
	/// </summary>
	public void SendUserProfileChange( int iconID )
	{
		MagiDebug.Log("SendUserProfileChange");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Profile_Change;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// ProfileNumber is the chosen icon id.
		postData.Add ("ProfileNumber", string.Format( "{0}", iconID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, iconID );
	}
	
	/// <summary>
	/// Asks which characters have reached their level cap; the reply adds book entries and lists
	/// the profile icons.
	/// </summary>
	public void SendProfileList()
	{
		MagiDebug.Log("SendProfileList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Profile_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// isCheck goes to the handler as param[0]. True is a silent refresh that only hides the
	/// loading frame; false fills the open attendance panel.
	/// </summary>
	public void SendSpecialEvent( bool isCheck )
	{
		MagiDebug.Log("SendSpecialEvent");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Special_Event;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, isCheck );
	}
	
	/// <summary>
	/// eventID names the event whose current step is claimed.
	/// </summary>
	public void SendSpecialEventReward( int eventID )
	{
		MagiDebug.Log("SendSpecialEventReward");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Special_Event_Reward;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("EventID", string.Format( "{0}", eventID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// sleepID picks the sleep row. The reply's sword count and charge time replace the client's,
	/// and fields the reply lacks keep the local value.
	/// </summary>
	public void SendSleepEnter( int sleepID )
	{
		MagiDebug.Log("SendSleepEnter");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Sleep_Enter;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("SleepID", string.Format( "{0}", sleepID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// Claims the sleep's goods; the reply lists each reward type and amount for the token popup.
	/// </summary>
	public void SendSleepReward( int sleepID )
	{
		MagiDebug.Log("SendSleepReward");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Sleep_Reward;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("SleepID", string.Format( "{0}", sleepID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// Asks for every mail; the reply replaces the held list only when it has a message.
	/// </summary>
	public void SendMailList()
	{
		MagiDebug.Log("SendMailList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Mail_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// One mail per request. isAll tells the reply whether it is part of accepting every mail.
	/// </summary>
	public void SendAcceptMail( ClientDataManager.Mail_Info mailInfo, bool isAll )
	{
		// Shows the loading frame for each mail, including each one sent while accepting all.
		MagiDebug.Log("SendAcceptMail");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Mail_Accept;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MailID", string.Format( "{0}", mailInfo.mailID ));
		// param is { mailInfo, isAll }; SetAcceptMail reads isAll at index 1.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, mailInfo, isAll );
	}
	
	/// <summary>
	/// Starts a two-request chain: this handler fills the friend list and sends
	/// SendRecommendFriendList, whose handler draws the panel.
	/// </summary>
	public void SendGameFriendList()
	{
		MagiDebug.Log("SendGameFriendList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// One reply fills both the recommendation list and the waiting request list.
	/// </summary>
	public void SendRecommendFriendList()
	{
		MagiDebug.Log("SendRecommendFriendList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_Recommend_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// NickName is sent as typed. The handler puts the match in the recommendation list, and an
	/// empty list means no match.
	/// </summary>
	public void SendSearchFriend( string nickName )
	{
		MagiDebug.Log("SendSearchFriend");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_Search;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("NickName", nickName);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// FriendID is the friend's id; friendInfo rides along as param[0].
	/// </summary>
	public void SendFriendHeartPoint( ClientDataManager.Game_Friend_Info friendInfo )
	{
		MagiDebug.Log("SendFriendHeartPoint");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_Heart_Point;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("FriendID", string.Format( "{0}", friendInfo.nFriendID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, friendInfo );
	}
	
	/// <summary>
	/// The handler passes the envelope's success flag to the panel.
	/// </summary>
	public void SendFriendDelete( ClientDataManager.Game_Friend_Info friendInfo )
	{
		MagiDebug.Log("SendFriendDelete");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_Delete;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("FriendID", string.Format( "{0}", friendInfo.nFriendID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, friendInfo );
	}
	
	/// <summary>
	/// friendID goes both as FriendID and as param[0].
	/// </summary>
	public void SendRequestFriend( int friendID )
	{
		MagiDebug.Log("SendRequestFriend");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_Request;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("FriendID", string.Format( "{0}", friendID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, friendID );
	}
	
	/// <summary>
	/// Accepting moves a waiting request to friends; the panel does the update in RespAcceptFriend.
	/// </summary>
	public void SendAcceptFriend( int friendID )
	{
		MagiDebug.Log("SendAcceptFriend");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_Accept;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("FriendID", string.Format( "{0}", friendID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, friendID );
	}
	
	/// <summary>
	/// The handler passes the envelope's success flag to the panel.
	/// </summary>
	public void SendRefusalFriend( int friendID )
	{
		MagiDebug.Log("SendRefusalFriend");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Friend_Refusal;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("FriendID", string.Format( "{0}", friendID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, friendID );
	}
	
	/// <summary>
	/// Category goes as its integer value and as param[0], so the handler keeps an empty list for a
	/// category that has no missions.
	/// </summary>
	public void SendMissionList( MissionTableManager.MissionCategory category )
	{
		MagiDebug.Log("SendMissionList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Mission_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Category", string.Format( "{0}", (int)category ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, category );
	}
	
	/// <summary>
	/// Without a category every mission comes back.
	/// </summary>
	public void SendMissionList()
	{
		// Without param, only categories that appear in the reply are handed to MissionManager.
		MagiDebug.Log("SendMissionList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Mission_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// missionID goes as param[0]; the reply's mission_id replaces it when present.
	/// </summary>
	public void SendMissionReward( int missionID )
	{
		MagiDebug.Log("SendMissionReward");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Mission_Reward;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MissionID", string.Format( "{0}", missionID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, missionID );
	}
	
	/// <summary>
	/// isRefresh goes as param[0]; true also redraws the character manager once the list has been
	/// replaced.
	/// </summary>
	public void SendCharacterList( bool isRefresh )
	{
		MagiDebug.Log("SendCharacterList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, isRefresh );
	}
	
	/// <summary>
	/// Fetches one monster, whose reply replaces or adds that single entry.
	/// </summary>
	public void SendCharacterInfo( int monID )
	{
		MagiDebug.Log("SendCharacterInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData );
	}
	
	/// <summary>
	/// The material monster IDs go as one JSON array string, like MonIDList in the dungeon.
	/// </summary>
	public void SendCharacterPowerUp( int monID, string[] vMaterialMonID )
	{
		// The materials to release come from the reply's MaterialList, not from this call.
		MagiDebug.Log("SendCharacterPowerUp");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_PowerUp;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		// toJson of the string array gives one field value such as ["12","15"].
		postData.Add ("MaterialList", MiniJsonExtensions.toJson(vMaterialMonID));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID );
	}
	
	/// <summary>
	/// Enchant uses one material character; the handler releases it from teams and gear.
	/// </summary>
	public void SendCharacterEnchant( int monID, int materialMonID )
	{
		MagiDebug.Log("SendCharacterEnchant");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_Enchant;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		postData.Add ("MaterialMonID", string.Format( "{0}", materialMonID ));
		// param is { monID, materialMonID }; SetCharacterEnchant releases param[1].
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID, materialMonID );
	}
	
	/// <summary>
	/// The handler takes the gear off param[0] before storing the reborn entry.
	/// </summary>
	public void SendCharacterRebirth( int monID )
	{
		MagiDebug.Log("SendCharacterRebirth");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_Rebirth;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID );
	}
	
	/// <summary>
	/// The server reads the evolution from its own table, so the row only rides along to the reply.
	/// </summary>
	public void SendCharacterEvolution( int monID, CharacterRebirthTableManager.STable rebirthData )
	{
		// Only MonID is sent; the reply carries the evolved character and the runes left.
		MagiDebug.Log("SendCharacterEvolution");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_Evolution;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID, rebirthData );
	}
	
	/// <summary>
	/// monID is already text here, and the handler parses param[0] back to an int.
	/// </summary>
	public void SendCharacterSell( string monID )
	{
		MagiDebug.Log("SendCharacterSell");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_Sell;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Sent as given, with no formatting.
		postData.Add ("MonID", monID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID );
	}
	
	/// <summary>
	/// skillNo counts from 1.
	/// </summary>
	public void SendCharacterSkillUp( int monID, int skillNo )
	{
		// The handler reads param[1], the skillNo, as the fallback when the reply has no skill_no.
		MagiDebug.Log("SendCharacterSkillUp");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Character_SkillUp;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		postData.Add ("SkillNo", string.Format( "{0}", skillNo ));
		// param is { monID, skillNo }; the panel gets skillNo - 1, so skill 1 becomes index 0.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID, skillNo );
	}
	
	/// <summary>
	/// Teams are numbered from 1 on the server, as in the dungeon's SendTeamSlotClear. isChainBreak
	/// marks the chain-break rebuild, which waits on ClientDataManager.Server_Send_Resp_Complate.
	/// </summary>
	public void SendTeamSlotAdd( int monID, int nTeamIndex, int nSlot, bool isChainBreak )
	{
		// Shows no loading frame, like the clear.
		MagiDebug.Log("SendTeamSlotAdd");
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Team_Slot_Add;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		// nTeamIndex counts from 0 on the client, so team index 0 is sent as TeamNo 1.
		postData.Add ("TeamNo", string.Format( "{0}", nTeamIndex + 1 ));
		// SlotNo is sent as given, with no offset.
		postData.Add ("SlotNo", string.Format( "{0}", nSlot ));
		// param is { monID, nSlot, isChainBreak }. SetTeamSlot reads index 2 to pick who is
		// answered, and WaitForRequest reads it to silence a refused chain-break clear.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID, nSlot, isChainBreak );
	}
	
	/// <summary>
	/// Same fields and param as the add; only pno differs.
	/// </summary>
	public void SendTeamSlotClear( int monID, int nTeamIndex, int nSlot, bool isChainBreak )
	{
		MagiDebug.Log("SendTeamSlotClear");
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Team_Slot_Clear;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		postData.Add ("TeamNo", string.Format( "{0}", nTeamIndex + 1 ));
		postData.Add ("SlotNo", string.Format( "{0}", nSlot ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, monID, nSlot, isChainBreak );
	}
	
	/// <summary>
	/// buttonIndex names the screen the reply opens or refreshes.
	/// </summary>
	public void SendGoodsRuneInfo( UICharacterInfoButtonIndex buttonIndex )
	{
		// The request carries no filter, and the reply lists every rune type.
		MagiDebug.Log("SendGoodsRuneInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Goods_Rune_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Only the screen index goes as param, for OpenGoodsScreen.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, buttonIndex );
	}
	
	/// <summary>
	/// Same shape as the rune request; the reply lists every essence type.
	/// </summary>
	public void SendGoodsEssenceInfo( UICharacterInfoButtonIndex buttonIndex )
	{
		MagiDebug.Log("SendGoodsEssenceInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Goods_Essence_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData, buttonIndex );
	}
	
	/// <summary>
	/// The reply's list replaces every owned gear.
	/// </summary>
	public void SendGearList()
	{
		MagiDebug.Log("SendGearList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData );
	}
	
	/// <summary>
	/// ItemID picks one gear, which the reply adds or replaces.
	/// </summary>
	public void SendGearInfo( int itemID )
	{
		MagiDebug.Log("SendGearInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData );
	}
	
	/// <summary>
	/// slot is the item type plus 1.
	/// </summary>
	public void SendGearEquip( int monID, int slot, int itemID, UIGearManageFrame.DetailFrameIndex frameIndex )
	{
		// slot is the item type plus 1, as the summary says; MonID is the character shown.
		MagiDebug.Log("SendGearEquip");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_Equip;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		postData.Add ("SlotNo", string.Format( "{0}", slot ));
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		// param is { monID, slot, itemID, frameIndex }; the handler uses index 3 to pick the
		// detail frame to update.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData, monID, slot, itemID, frameIndex );
	}
	
	/// <summary>
	/// Same fields and param as the equip; the reply's gear goes back to the list.
	/// </summary>
	public void SendGearRelease( int monID, int slot, int itemID, UIGearManageFrame.DetailFrameIndex frameIndex )
	{
		MagiDebug.Log("SendGearRelease");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_Release;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("MonID", string.Format( "{0}", monID ));
		postData.Add ("SlotNo", string.Format( "{0}", slot ));
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData, monID, slot, itemID, frameIndex );
	}
	
	/// <summary>
	/// The material item IDs go as one JSON array string of numeric strings.
	/// </summary>
	public void SendGearPowerUp( int itemID, int[] vMaterialItemID )
	{
		MagiDebug.Log("SendGearPowerUp");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_PowerUp;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		// The ids become strings first, so {7, 9} is sent as ["7","9"], the same form as the
		// character power-up's list.
		string[] vMaterial = new string[ vMaterialItemID.Length ];
		for( int i = 0 ; i < vMaterialItemID.Length ; ++i )
			vMaterial[ i ] = vMaterialItemID[ i ].ToString();
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		postData.Add ("MaterialList", MiniJsonExtensions.toJson(vMaterial));
		// param[0] is the gear whose wearer, if any, the handler refreshes once the new exp is
		// stored.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData, itemID );
	}
	
	/// <summary>
	/// param is { itemID, materialItemID }; the compose frame removes its material itself.
	/// </summary>
	public void SendGearCompose( int itemID, int materialItemID )
	{
		MagiDebug.Log("SendGearCompose");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_Compose;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		postData.Add ("MaterialItemID", string.Format( "{0}", materialItemID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData, itemID, materialItemID );
	}
	
	/// <summary>
	/// The reply carries the new item code and the runes left.
	/// </summary>
	public void SendGearPromote( int itemID )
	{
		MagiDebug.Log("SendGearPromote");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_Promote;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData, itemID );
	}
	
	/// <summary>
	/// The reply carries the new code with the changed option and the jewel total.
	/// </summary>
	public void SendGearOptionChange( int itemID )
	{
		MagiDebug.Log("SendGearOptionChange");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_Option_Change;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData, itemID );
	}
	
	/// <summary>
	/// param[0] is the gear the handler removes from the list after the sale.
	/// </summary>
	public void SendGearSell( int itemID )
	{
		MagiDebug.Log("SendGearSell");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Gear_Sell;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ItemID", string.Format( "{0}", itemID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/itemmanage"), postData, itemID );
	}
	
	/// <summary>
	/// Same request as the dungeon's retry entry, sent through the Hashtable overload because
	/// option_info is not a string.
	/// </summary>
	public void SendAdventureEnter()
	{
		// Shows the loading frame, which the handler closes before the game-ready screen connects.
		MagiDebug.Log("SendAdventureEnter");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Adventure_Enter;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Hashtable postData = new Hashtable ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// InitBattleItemState for NormalMode gives the battle items chosen for this run; the
		// reply's used_option says which were paid.
		postData.Add ("option_info", BattleItemManager.Instance.InitBattleItemState(ClientDataManager.GameMode.NormalMode));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	public void SendStageGroupReward( int stageGroupID )
	{
		MagiDebug.Log("SendStageGroupReward");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Stage_Group_Reward;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("StageGroupID", string.Format( "{0}", stageGroupID ));
		// param[0] is the group that SetStageGroupReward marks as rewarded.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData, stageGroupID );
	}
	
	/// <summary>
	/// The reply's ticket, when it parses, becomes OwnTimeAttackTicket.
	/// </summary>
	public void SendTimeAttackInfo()
	{
		MagiDebug.Log("SendTimeAttackInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_TimeAttack_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	public void SendTimeAttackEnter()
	{
		MagiDebug.Log("SendTimeAttackEnter");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_TimeAttack_Enter;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Hashtable postData = new Hashtable ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Same entry shape as the adventure, with TimeAttackMode's battle item state.
		postData.Add ("option_info", BattleItemManager.Instance.InitBattleItemState(ClientDataManager.GameMode.TimeAttackMode));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	/// <summary>
	/// The reply gives the boss tickets and the day of the week for the boss day frame.
	/// </summary>
	public void SendBossAttackInfo()
	{
		MagiDebug.Log("SendBossAttackInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_BossAttack_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	public void SendBossAttackEnter()
	{
		MagiDebug.Log("SendBossAttackEnter");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_BossAttack_Enter;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Hashtable postData = new Hashtable ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Level is ClientDataManager.BossAttackLevel, which must be set before this call.
		postData.Add ("Level", string.Format( "{0}", ClientDataManager.Instance.BossAttackLevel ));
		postData.Add ("option_info", BattleItemManager.Instance.InitBattleItemState(ClientDataManager.GameMode.BossAttackMode));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	/// <summary>
	/// isFade is true from the side menu, false when the lobby opens the arena itself.
	/// </summary>
	public void SendArenaInfo( bool isFade )
	{
		// isFade goes as param[0]; true opens the arena after a camera fade.
		MagiDebug.Log("SendArenaInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Arena_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/pvp"), postData, isFade );
	}
	
	public void SendArenaEnter()
	{
		MagiDebug.Log("SendArenaEnter");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Arena_Enter;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Hashtable postData = new Hashtable ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("option_info", BattleItemManager.Instance.InitBattleItemState(ClientDataManager.GameMode.ArenaMode));
		// Same entry shape, with ArenaMode's battle item state.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/pvp"), postData );
	}
	
	/// <summary>
	/// Claims the weekly reward. The handler turns isRewardEnable off and shows string 10004001.
	/// </summary>
	public void SendArenaReward()
	{
		MagiDebug.Log("SendArenaReward");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Arena_Reward;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/pvp"), postData );
	}
	
	public void SendArenaRankerList( int startRank, int endRank )
	{
		MagiDebug.Log("SendArenaRankerList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Arena_Ranker_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("StartRank", string.Format( "{0}", startRank ));
		postData.Add ("EndRank", string.Format( "{0}", endRank ));
		// Both bounds go to the server and as params, and the handler replaces the whole ranker
		// list with the page.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/pvp"), postData, startRank, endRank );
	}
	
	public void SendArenaRankerTeamInfo( int accID, bool isPrev = false )
	{
		MagiDebug.Log("SendArenaRankerTeamInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Arena_Ranker_Team_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("TargetAccID", string.Format( "{0}", accID ));
		// param is { accID, isPrev }; the handler passes isPrev on to OpenTeamInfo.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/pvp"), postData, accID, isPrev );
	}
	
	public void SendArenaRankerDetailInfo( int accID, int monID )
	{
		MagiDebug.Log("SendArenaRankerDetailInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Arena_Ranker_Detail_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("TargetAccID", string.Format( "{0}", accID ));
		postData.Add ("MonID", string.Format( "{0}", monID ));
		// param is { accID, monID }; the reply's character is appended to the enemy list.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/pvp"), postData, accID, monID );
	}
	
	/// <summary>
	/// isOpen is true from the side menu when the floor is open for the player's rank.
	/// </summary>
	public void SendInfinityInfo( bool isOpen )
	{
		MagiDebug.Log("SendInfinityInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Infinity_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// isOpen goes as param[0]; true skips the tower and opens the team setup for the refreshed
		// floor.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/infinite"), postData, isOpen );
	}
	
	public void SendInfinityEnter()
	{
		MagiDebug.Log("SendInfinityEnter");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Infinity_Enter;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Hashtable postData = new Hashtable ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// Same entry shape, with InfinityMode's battle item state.
		postData.Add ("option_info", BattleItemManager.Instance.InitBattleItemState(ClientDataManager.GameMode.InfinityMode));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/infinite"), postData );
	}
	
	public void SendExpeditionCheck( bool isFade )
	{
		MagiDebug.Log("SendExpeditionCheck");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Expedition_Check;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		// isFade goes as param[0]; true chains to SendExpeditionInfo for the marked stage.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData, isFade );
	}
	
	public void SendExpeditionInfo( int expeditionID, bool isOpen )
	{
		MagiDebug.Log("SendExpeditionInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Expedition_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ExpeditionID", string.Format( "{0}", expeditionID ));
		// param is { expeditionID, isOpen }; true makes the handler go straight to that stage's
		// team setup.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData, expeditionID, isOpen );
	}
	
	public void SendExpeditionGetReward( int expeditionID )
	{
		MagiDebug.Log("SendExpeditionGetReward");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Expedition_Get_Reward;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ExpeditionID", string.Format( "{0}", expeditionID ));
		// The handler stores the new expedition state and passes the medals to the map.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData, expeditionID );
	}
	
	public void SendExpeditionEnter()
	{
		MagiDebug.Log("SendExpeditionEnter");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Expedition_Enter;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Hashtable postData = new Hashtable ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("option_info", BattleItemManager.Instance.InitBattleItemState(ClientDataManager.GameMode.ExpeditionMode));
		// Same entry shape, with ExpeditionMode's battle item state.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData );
	}
	
	/// <summary>
	/// The reply lists the line-up and the sold-out slots, along with the medal and jewel totals.
	/// </summary>
	public void SendExpeditionShopInfo()
	{
		MagiDebug.Log("SendExpeditionShopInfo");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Expedition_Shop_Info;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData );
	}
	
	public void SendExpeditionShopBuy( int productID, int slotNo )
	{
		MagiDebug.Log("SendExpeditionShopBuy");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Expedition_Shop_Buy;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ProductID", string.Format( "{0}", productID ));
		postData.Add ("SlotNo", string.Format( "{0}", slotNo ));
		// param is { productID, slotNo }; the shop marks the slot from its own state.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData, productID, slotNo );
	}
	
	/// <summary>
	/// A new line-up of the medal shop for jewels (Type_Expedition_Shop_Reset, 30 × the refreshes so far + 1).
	/// </summary>
	public void SendExpeditionShopReset()
	{
		SendExpedition( WWW_Lobby_Type.Type_Expedition_Shop_Reset );
	}
	
	/// <summary>
	/// Spends one of the expedition's resets (Type_Expedition_Reset): back to the first stage with full HP.
	/// </summary>
	public void SendExpeditionReset()
	{
		SendExpedition( WWW_Lobby_Type.Type_Expedition_Reset );
	}
	
	/// <summary>
	/// Shared body for the two parameterless expedition requests, which differ only in the type.
	/// </summary>
	private void SendExpedition( WWW_Lobby_Type type )
	{
		MagiDebug.Log("SendExpedition " + type);
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = type;
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno", ((int)m_WWW_Lobby_Type).ToString());
		postData.Add ("AccID", string.Format( "{0}", ClientDataManager.Instance.account_ID ));
		// No params are passed; both handlers read everything from the reply.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData );
	}
	
	public void SendShopList( ShopCategory category )
	{
		MagiDebug.Log("SendShopList");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Shop_List;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Category", string.Format( "{0}", (int)category ));
		// Category goes as its integer value and as param[0].
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/shop"), postData, category );
	}
	
	/// <summary>
	/// Character and gear summons. isFree spends the daily free summon instead of the price.
	/// </summary>
	public void SendShopBuyCharacterItem( ShopInfo shopInfo, bool isFree )
	{
		MagiDebug.Log("SendShopBuyCharacterItem");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Shop_Buy_Character_Item;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ProductID", string.Format( "{0}", shopInfo.nID ));
		// IsFree is sent as "1" or "0"; param is { shopInfo, isFree }.
		postData.Add ("IsFree", isFree ? "1" : "0");
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/shop"), postData, shopInfo, isFree );
	}
	
	/// <summary>
	/// Cash goods once the store has taken the payment: payInfo is the store's receipt, which the
	/// server checks before it grants them.
	/// </summary>
	public void SendShopBuyItem( int productID, string payInfo )
	{
		MagiDebug.Log("SendShopBuyItem");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Shop_Buy_Item;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ProductID", string.Format( "{0}", productID ));
		// PayInfo is sent unchanged inside the encrypted Msg.
		postData.Add ("PayInfo", payInfo);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/shop"), postData, productID );
	}
	
	/// <summary>
	/// Same request without a PayInfo field.
	/// </summary>
	public void SendShopBuyItem( int productID )
	{
		MagiDebug.Log("SendShopBuyItem");
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Lobby_Type = WWW_Lobby_Type.Type_Shop_Buy_Item;
		
		string pno 				= ((int)m_WWW_Lobby_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ProductID", string.Format( "{0}", productID ));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/shop"), postData, productID );
	}
	
	/// <summary>
	/// Queues rather than sends. The fields become JSON, the JSON is encrypted and compressed into
	/// the single form field Msg, and the post waits for Update.
	/// </summary>
	public void POST (string url, Dictionary<string, string> post, params object[] param)
	{
		// The key is added to the caller's dictionary itself. Dictionary.Add throws on a duplicate
		// key, so each call needs a dictionary without SessionKey; every Send method builds a new
		// one.
		if(ClientDataManager.Instance.SessionCode != string.Empty)
			post.Add ("SessionKey", ClientDataManager.Instance.SessionCode);
		
		WWWForm form = new WWWForm ();
		// Encryption works on the JSON text and compression on the encrypted text, so the reading
		// side must decompress, then decrypt, then parse.
		string msg = MagiUtil.GzipCompression(MagiUtil.AESEncrypt256(MiniJsonExtensions.toJson(post)));
		form.AddField ("Msg", msg);
		
		WWWPOST wwwpost;
		// Every Send method sets m_WWW_Lobby_Type before calling POST.
		wwwpost.type_ = m_WWW_Lobby_Type;
		wwwpost.url_ = url;
		wwwpost.form_ = form;
		// Handed back unchanged to the reply handler.
		wwwpost.param_ = param;
		
		// Enqueued in call order, so replies come back in the order the Send methods were called.
		wwwPostQueue_.Enqueue( wwwpost );
		
		isSendPost = true;
	}

	/// <summary>
	/// The Hashtable twin of POST, for requests with a field that is not a string, option_info;
	/// otherwise the same steps.
	/// </summary>
	private void POST (string url, Hashtable post, params object[] param)
	{
		// Hashtable.Add also throws on a duplicate key, so the table must not already hold
		// SessionKey.
		if(ClientDataManager.Instance.SessionCode != string.Empty)
			post.Add ("SessionKey", ClientDataManager.Instance.SessionCode);
		
		WWWForm form = new WWWForm ();
		string msg = MagiUtil.GzipCompression(MagiUtil.AESEncrypt256(MiniJsonExtensions.toJson(post)));
		form.AddField ("Msg", msg);
		
		WWWPOST wwwpost;
		wwwpost.type_ = m_WWW_Lobby_Type;
		wwwpost.url_ = url;
		wwwpost.form_ = form;
		wwwpost.param_ = param;
		
		wwwPostQueue_.Enqueue( wwwpost );
		
		isSendPost = true;
	}
	
	/// <summary>
	/// Reads the sword and arena ticket counts and their charge times from the message. A field the
	/// reply lacks falls back to 0 and the current local time.
	/// </summary>
	private void SetInForeground( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetInForeground");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string back_message	= result["message"].ToString();
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson(back_message);
			
			int ticket = 0;
			// DateTime.Now is used only when ticket_dt is absent. A present field that fails to
			// parse leaves DateTime.MinValue, as TryParse does on failure.
			DateTime dt = DateTime.Now;
			
			if( hashtable_message.ContainsKey("ticket") && hashtable_message["ticket"] != null )
				int.TryParse(hashtable_message["ticket"].ToString(), out ticket);
			if( hashtable_message.ContainsKey("ticket_dt") && hashtable_message["ticket_dt"] != null )
				DateTime.TryParse(hashtable_message["ticket_dt"].ToString(), out dt);
		
			// The sword ticket count and charge time are stored before the same variables are
			// reused for the arena.
			ClientDataManager.Instance.Set_Dungeon_Enter_SwordTicket(ticket, dt);
			
			// As in the dungeon, a missing pvp field keeps the value read for the sword ticket.
			if( hashtable_message.ContainsKey("pvp_ticket") && hashtable_message["pvp_ticket"] != null )
				int.TryParse(hashtable_message["pvp_ticket"].ToString(), out ticket);
			if( hashtable_message.ContainsKey("pvp_ticket_dt") && hashtable_message["pvp_ticket_dt"] != null )
				DateTime.TryParse( hashtable_message["pvp_ticket_dt"].ToString(), out dt);
			
			// The arena ticket gets whatever ticket and dt hold after the pvp fields were read.
			ClientDataManager.Instance.Set_Arena_Enter_Ticket(ticket, dt);
		}
	}

	/// <summary>
	/// As in the dungeon: a logout signs out of the SDK, forgets the platform id, disconnects chat
	/// and goes back to the start scene; otherwise the game quits.
	/// </summary>
	private void SetLogout( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetLogout");
		
		bool param_isLogout = false;
		// param[0] is the isLogout value SendLogout passed; with no param the game quits.
		if( param.Length > 0 ) 
			param_isLogout = (bool)param[0];
		
		if( param_isLogout )
		{
			FenvirioSDKManager.Instance.Logout();
			PatchManager.Instance.DeletePlatformID();
			ChatManager.Instance.Disconnect();
			// The start scene load is a ClientManager coroutine run on this object.
			StartCoroutine( ClientManager.Instance.LoadStartScene() );
		}
		else
		{
			Application.Quit();
		}
	}
	
	private void SetInBackground( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetInBackground");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
	}
	
	private void SetTutorialStep( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetTutorialStep");
		
		bool success = false;
		if (result.ContainsKey("success")) {
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		// Handlers run only after CheckWWWtext returned true; RespClear is this handler's only
		// effect.
		TutorialManager.Instance.RespClear();
	}
	
	private void SetContentUnlock( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetContentUnlock");
		
		bool success = false;
		if (result.ContainsKey("success")) {
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson(back_message);
			// The unlock message goes to SetContentsClose as a table. A reply without a message
			// skips this step but still clears the pending response.
			TutorialManager.Instance.SetContentsClose( hashtable_message );
		}
		
		TutorialManager.Instance.RespClear();
	}
	
	/// <summary>
	/// message: {"profile_number":iconID}. The icon asked for is the one the profile panel has
	/// selected; the panel stores it and refreshes the main bar.
	/// </summary>
	private void SetProfileChange( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetProfileChange");
		
		// The reply's message is not read here; the profile panel stores the icon it has selected.
		LobbySceneScriptManager.Instance.m_ProfileEvent.RespProfileChange();
	}
	
	/// <summary>
	/// message: JSON array [{"monster_code":code}] of the characters raised to their level cap. Each
	/// becomes a book entry with its max-level mark (its new mark kept), then the panel lists the icons.
	/// </summary>
	private void SetProfileList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetProfileList");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			// The message is a JSON array, so it is read with arrayListFromJson rather than as a
			// table.
			ArrayList codeList = MiniJsonExtensions.arrayListFromJson( result["message"].ToString() );
			
			for( int i = 0 ; i < codeList.Count ; ++i )
			{
				Hashtable codeInfo = (Hashtable)codeList[ i ];
				int monCode = 0;
				// A missing monster_code leaves monCode 0, and that code is still added as a book
				// entry.
				if( codeInfo.ContainsKey("monster_code") )
					int.TryParse( codeInfo["monster_code"].ToString(), out monCode );
				
				ClientDataManager.Book_Info bookInfo;
				// Short-circuit evaluation means bookInfo is read only when FindBook_Info found an
				// entry, so an unknown code gives isNew false.
				bool isNew = ClientDataManager.Instance.FindBook_Info( monCode, out bookInfo ) && bookInfo.bIsNew;
				ClientDataManager.Instance.Add_Book_Info( monCode, 1, isNew );
			}
		}
		
		// The icon list is drawn even when the reply had no message.
		LobbySceneScriptManager.Instance.m_ProfileEvent.SetIconList();
	}
	
	/// <summary>
	/// message: {"event_id", "start_time", "end_time", "reward_step", "is_rewarded", "EventItem":[{"day",
	/// "reward_type", "reward_value"}]}, read into SpecialEventManager. isCheck (param[0]) only
	/// refreshes the event, as the lobby does at its start; otherwise the open panel is filled.
	/// </summary>
	private void SetSpecialEvent( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetSpecialEvent");
		
		bool param_isCheck = false;
		if( param.Length > 0 )
			param_isCheck = (bool)param[0];
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			// A reply without a message leaves SpecialEventManager's old event data as it was.
			SpecialEventManager.Instance.SetEventHash( hashtable_message );
		}
		
		if( param_isCheck )
			LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		else
			LobbySceneScriptManager.Instance.m_SpecialAttendanceEvent.RespSpecialEvent();
	}
	
	/// <summary>
	/// message: {"reward_step", "is_rewarded"}; the reward itself went to the mail.
	/// </summary>
	private void SetSpecialEventReward( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetSpecialEventReward");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			// SetRewardHash takes the reward step and flag; the panel's RespReward then runs in
			// every case.
			SpecialEventManager.Instance.SetRewardHash( hashtable_message );
		}
		
		LobbySceneScriptManager.Instance.m_SpecialAttendanceEvent.RespReward();
	}
	
	private void SetSleepEnter( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetSleepEnter");
		
		// The end time comes from the sleep's row; the swords left and the next one's time, as
		// the server counts them, replace the row's local spend.
		LobbySceneScriptManager.Instance.m_SleepEvent.RespStartSleep();
		
		// A reply without a message leaves the sword count and time as RespStartSleep left them.
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			// The fallbacks are the client's current sword count and charge time, so a field the
			// reply lacks keeps the local value.
			int ticket = GoodsManager.Instance.GetGoodsValue( ItemType.Type_Sword );
			DateTime dt = ClientDataManager.Instance.OwnSwordTicketTime;
			
			if( hashtable_message.ContainsKey("ticket") && hashtable_message["ticket"] != null )
				int.TryParse( hashtable_message["ticket"].ToString(), out ticket );
			if( hashtable_message.ContainsKey("ticket_dt") && hashtable_message["ticket_dt"] != null )
				DateTime.TryParse( hashtable_message["ticket_dt"].ToString(), out dt );
			
			ClientDataManager.Instance.Set_Dungeon_Enter_SwordTicket( ticket, dt );
		}
	}
	
	/// <summary>
	/// message: {"reward":[{"rewardType":ItemType,"rewardValue":count}]}. The goods are
	/// added and shown in the token popup, whose close ends the sleep (SleepEvent.CloseReward).
	/// </summary>
	private void SetSleepReward( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetSleepReward");
		
		List<RewardKeyPair> rewardList = new List<RewardKeyPair>();
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			if( hashtable_message.ContainsKey("reward") && hashtable_message["reward"] != null )
			{
				// Each entry is used twice: GoodsManager adds the raw entry, and the parsed type
				// and value build the popup row.
				ArrayList rewards = (ArrayList)hashtable_message["reward"];
				
				for( int i = 0 ; i < rewards.Count ; ++i )
				{
					Hashtable reward = (Hashtable)rewards[ i ];
					int type = 0;
					int value = 0;
					// rewardType and rewardValue are read without key checks, so each entry must
					// carry both.
					int.TryParse( reward["rewardType"].ToString(), out type );
					int.TryParse( reward["rewardValue"].ToString(), out value );
					
					GoodsManager.Instance.AddGoodsInfo( reward );
					// Every sleep reward is shown as goods, with id 0.
					rewardList.Add( new RewardKeyPair( 0, "Goods", type, value ) );
				}
			}
		}
		
		// The loading frame closes before the popup opens, even when the reply listed no rewards.
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame( rewardList );
	}
	
	/// <summary>
	/// message: the JSON array of every mail (ClientDataManager.SetMailHash); the server's list
	/// replaces the one held.
	/// </summary>
	private void SetMailList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetMailList");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			// The list is cleared only when a message came, so a reply without one keeps the old
			// mails. SetMailHash takes the whole envelope, not the message.
			ClientDataManager.Instance.Clear_Mail_List();
			ClientDataManager.Instance.SetMailHash( result );
		}
		
		LobbySceneScriptManager.Instance.m_MailEvent.RespMailListComplete();
	}
	
	/// <summary>
	/// message: the goods totals {"cash","gold","ticket","point"}, plus "MonInfo" for a character or
	/// "ItemInfo" for a gear the mail gave. param: the mail claimed and whether it is part of
	/// claiming all (then only RespAllAcceptMail runs, for every kind).
	/// </summary>
	private void SetAcceptMail( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetAcceptMail");
		
		bool param_isAll = false;
		// isAll is param[1]; param[0] is the claimed mail.
		if( param.Length > 1 )
			param_isAll = (bool)param[1];
		
		// Starts empty, so without a message SetGoods and the checks below run on no keys.
		Hashtable hashtable_message = new Hashtable();
		if( result.ContainsKey("message") && result["message"] != null )
			hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		MailEvent mailEvent = LobbySceneScriptManager.Instance.m_MailEvent;
		
		if( hashtable_message.ContainsKey("MonInfo") && hashtable_message["MonInfo"] != null )
		{
			Hashtable monHash = (Hashtable)hashtable_message["MonInfo"];
			// The new character is stored first, so FindMonsterInfo can hand the stored entry to
			// the mail panel.
			ClientDataManager.Instance.SetMonInfo( monHash );
			
			int monID = 0;
			// MonInfo must carry monster_id; it is read without a key check.
			int.TryParse( monHash["monster_id"].ToString(), out monID );
			
			if( param_isAll )
				mailEvent.RespAllAcceptMail();
			else
				mailEvent.RespAcceptMail( ClientDataManager.Instance.FindMonsterInfo( monID ) );
		}
		else if( hashtable_message.ContainsKey("ItemInfo") && hashtable_message["ItemInfo"] != null )
		{
			Hashtable gearHash = (Hashtable)hashtable_message["ItemInfo"];
			ClientDataManager.Instance.SetGearInfo( gearHash );
			
			int itemID = 0;
			// ItemInfo must carry item_id, which is read without a key check.
			int.TryParse( gearHash["item_id"].ToString(), out itemID );
			
			if( param_isAll )
				mailEvent.RespAllAcceptMail();
			else
				mailEvent.RespAcceptMail( ClientDataManager.Instance.FindGearInfo( itemID ) );
		}
		else if( param_isAll )
		{
			mailEvent.RespAllAcceptMail();
		}
		else
		{
			mailEvent.RespAcceptMail();
		}
	}
	
	private void SetFriendList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetFriendList");
		
		// SetFriendHash takes the whole envelope; the old list is cleared first so removed friends
		// drop out.
		ClientDataManager.Instance.Clear_Game_Friend_List();
		ClientDataManager.Instance.SetFriendHash( result );
		
		// The pending requests and the recommendations come with the next reply, which draws the panel.
		SendRecommendFriendList();
	}
	
	/// <summary>
	/// State 0 rows are recommendations, the others requests waiting for this player's answer.
	/// </summary>
	private void SetRecommendFriendList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetRecommendFriendList");
		
		// Both lists are cleared, because one reply refills both.
		ClientDataManager.Instance.Clear_Recommend_Friend_Rec_List();
		ClientDataManager.Instance.Clear_Recommend_Friend_Wait_List();
		ClientDataManager.Instance.SetRecommendFriendHash( result );
		
		LobbySceneScriptManager.Instance.m_FriendEvent.RespFriendList();
	}
	
	/// <summary>
	/// The found player replaces the recommendations; an empty list means no one was found.
	/// </summary>
	private void SetSearchFriend( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetSearchFriend");
		
		// Only the recommendation list is cleared; the waiting requests stay as they were.
		ClientDataManager.Instance.Clear_Recommend_Friend_Rec_List();
		ClientDataManager.Instance.SetRecommendFriendHash( result );
		
		LobbySceneScriptManager.Instance.m_FriendEvent.RespFriendSearch();
	}
	
	private void SetFriendHeartPoint( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetFriendHeartPoint");
		
		// The reply's data is not read; the panel updates the heart point state itself.
		LobbySceneScriptManager.Instance.m_FriendEvent.RespFriendPoint();
	}
	
	private void SetFriendDelete( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetFriendDelete");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		// Handlers are only reached when CheckWWWtext returned true, so the flag passed here comes
		// out true.
		LobbySceneScriptManager.Instance.m_FriendEvent.RespFriendDelete( success );
	}
	
	private void SetRequestFriend( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetRequestFriend");
		
		// The panel is told the request went through; the reply's data is not read.
		LobbySceneScriptManager.Instance.m_FriendEvent.RespFriendRequest();
	}
	
	private void SetAcceptFriend( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetAcceptFriend");
		
		LobbySceneScriptManager.Instance.m_FriendEvent.RespAcceptFriend();
	}
	
	private void SetRefusalFriend( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetRefusalFriend");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		LobbySceneScriptManager.Instance.m_FriendEvent.RespRefusalFriend( success );
	}
	
	/// <summary>
	/// message: {"mission_list":[{"mission_id","mission_rank","mission_value","complete","reward"}]},
	/// the missions of the asked category (param[0]), or of every category when none was asked.
	/// </summary>
	private void SetMissionList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetMissionList");
		
		// Each key present is handed to MissionManager with its list, so only the categories asked
		// for or returned are touched.
		Dictionary<MissionTableManager.MissionCategory, List<MissionInfo>> categoryList = new Dictionary<MissionTableManager.MissionCategory, List<MissionInfo>>();
		// The asked category counts as received even when it has no mission.
		if( param != null && param.Length > 0 )
			categoryList.Add( (MissionTableManager.MissionCategory)param[0], new List<MissionInfo>() );
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			if( hashtable_message.ContainsKey("mission_list") && hashtable_message["mission_list"] != null )
			{
				foreach( object item in (ArrayList)hashtable_message["mission_list"] )
				{
					Hashtable hasht = item as Hashtable;
					// Entries that are not JSON objects are skipped.
					if( hasht == null )
						continue;
					
					MissionInfo info = new MissionInfo();
					int flag = 0;
					// mission_id is read without a key check. TryParse leaves 0 for a non-number,
					// and the table lookup below then decides whether the mission is kept.
					int.TryParse( hasht["mission_id"].ToString(), out info.id );
					// A mission the table does not know is left out.
					if( !MissionTableManager.Instance.FindTable( info.id, out info.missionTable ) )
						continue;
					
					if( hasht.ContainsKey("mission_rank") )
						int.TryParse( hasht["mission_rank"].ToString(), out info.rank );
					if( hasht.ContainsKey("mission_value") )
						int.TryParse( hasht["mission_value"].ToString(), out info.value );
					// complete and reward are 0/1 flags; only the value 1 sets the flag true, and
					// 2 or a non-number does not.
					if( hasht.ContainsKey("complete") && int.TryParse( hasht["complete"].ToString(), out flag ) )
						info.isComplete = flag.Equals(1);
					if( hasht.ContainsKey("reward") && int.TryParse( hasht["reward"].ToString(), out flag ) )
						info.isRewarded = flag.Equals(1);
					
					// Missions outside the asked category are grouped under their own table
					// category.
					if( !categoryList.ContainsKey( info.missionTable.category ) )
						categoryList.Add( info.missionTable.category, new List<MissionInfo>() );
					categoryList[ info.missionTable.category ].Add( info );
				}
			}
		}
		
		foreach( KeyValuePair<MissionTableManager.MissionCategory, List<MissionInfo>> pair in categoryList )
			MissionManager.Instance.SetMissionList( pair.Key, pair.Value );
		
		// activeInHierarchy means the panel and all its parents are active. A hidden or missing
		// panel does not get the list, and the loading frame is closed here instead.
		if( LobbySceneScriptManager.Instance.m_MissionEvent != null && LobbySceneScriptManager.Instance.m_MissionEvent.gameObject.activeInHierarchy )
			LobbySceneScriptManager.Instance.m_MissionEvent.RespMissionList();
		else
			LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"mission_id","reward_id" (the new character or gear, else 0),"reward_type" (ItemType),
	/// "reward_value" (the amount, or the character or gear code)}.
	/// </summary>
	private void SetMissionReward( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetMissionReward");
		
		// missionID defaults to the id sent, which is 0 when param is empty.
		int missionID = (param != null && param.Length > 0) ? (int)param[0] : 0;
		int rewardID = 0;
		int rewardType = 0;
		int rewardValue = 0;
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			if( hashtable_message.ContainsKey("mission_id") )
				int.TryParse( hashtable_message["mission_id"].ToString(), out missionID );
			if( hashtable_message.ContainsKey("reward_id") )
				int.TryParse( hashtable_message["reward_id"].ToString(), out rewardID );
			if( hashtable_message.ContainsKey("reward_type") )
				int.TryParse( hashtable_message["reward_type"].ToString(), out rewardType );
			if( hashtable_message.ContainsKey("reward_value") )
				int.TryParse( hashtable_message["reward_value"].ToString(), out rewardValue );
		}
		
		// Any field the reply lacks stays 0, except missionID, which keeps the sent id.
		LobbySceneScriptManager.Instance.m_MissionEvent.RespRewardMission( rewardID, rewardType, rewardValue, missionID );
	}
	
	/// <summary>
	/// message: {"MonInfo": [monsters as in the user info]}; the list replaces every owned
	/// character. isRefresh redraws the character manager.
	/// </summary>
	private void SetCharacterList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterList");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			// SetAllMonInfo replaces the whole owned list; without MonInfo the old list stays.
			if( hashtable_message.ContainsKey("MonInfo") && hashtable_message["MonInfo"] != null )
				ClientDataManager.Instance.SetAllMonInfo( (ArrayList)hashtable_message["MonInfo"] );
		}
		
		// Short-circuit order: param[0] is cast only when it exists, and Refresh runs only when
		// the manager exists.
		if( param.Length > 0 && (bool)param[0] && LobbySceneScriptManager.Instance.m_CharacterManagerEvent != null )
			LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"MonInfo": one monster}, added or replacing the one of the same id.
	/// </summary>
	private void SetCharacterInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterInfo");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			if( hashtable_message.ContainsKey("MonInfo") && hashtable_message["MonInfo"] != null )
				ClientDataManager.Instance.SetMonInfo( (Hashtable)hashtable_message["MonInfo"] );
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"gold", "exp", "MaterialList": [material ids], "MonInfo"}. The power-up frame
	/// applies the exp it reckoned and removes its materials.
	/// </summary>
	private void SetCharacterPowerUp( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterPowerUp");
		
		// The power-up reply must carry a message, which is parsed here without a check.
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		if( hashtable_message.ContainsKey("MaterialList") && hashtable_message["MaterialList"] != null )
		{
			ArrayList materialList = (ArrayList)hashtable_message["MaterialList"];
			// Convert.ToInt32 accepts the JSON numbers whatever numeric type the parser gave them,
			// where a direct (int) cast of a boxed value would throw. Each material leaves its
			// teams and has its gear taken off.
			for( int i = 0 ; i < materialList.Count ; ++i )
				ReleaseCharacter( Convert.ToInt32( materialList[ i ] ), true );
		}
		
		// The character's new exp and level are applied by the frame from what it reckoned.
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.SetPowerUpResult();
	}
	
	/// <summary>
	/// message: {"gold", "MaterialMonID", "MonInfo"}. The enchant frame removes its material and
	/// raises the level.
	/// </summary>
	private void SetCharacterEnchant( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterEnchant");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		// param[1] is the material character from SendCharacterEnchant; it leaves its teams and
		// its gear comes off.
		if( param.Length > 1 )
			ReleaseCharacter( (int)param[1], true );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.SetEnchantResult();
	}
	
	/// <summary>
	/// message: {"gold", "MonInfo": the reborn character}. Its gear has come off.
	/// </summary>
	private void SetCharacterRebirth( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterRebirth");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		// false keeps the reborn character in its teams and only takes its gear off, before the
		// reply's entry replaces the old one.
		ReleaseCharacter( (int)param[0], false );
		ClientDataManager.Instance.SetMonInfo( (Hashtable)hashtable_message["MonInfo"] );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterResultFrame( CharacterManagerResultType.Type_Rebirth );
	}
	
	/// <summary>
	/// message: {"gold", "rune_type", "rune_count" (the rune spent, as left), "MonInfo": the
	/// evolved character}.
	/// </summary>
	private void SetCharacterEvolution( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterEvolution");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		// SetRuneInfo reads rune_type and rune_count from the same message to set the rune count
		// left.
		GoodsManager.Instance.SetRuneInfo( hashtable_message );
		
		ClientDataManager.Instance.SetMonInfo( (Hashtable)hashtable_message["MonInfo"] );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterResultFrame( CharacterManagerResultType.Type_Evolution );
	}
	
	/// <summary>
	/// message: {"gold", "MonID"}. The sold character leaves the list, which the manager shows
	/// again.
	/// </summary>
	private void SetCharacterSell( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterSell");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		
		int monID = 0;
		// param[0] is the id as text from SendCharacterSell; a non-number leaves 0.
		int.TryParse( param[0].ToString(), out monID );
		// Released before deletion, since ReleaseCharacter needs the entry to find its teams and
		// gear.
		ReleaseCharacter( monID, true );
		ClientDataManager.Instance.DeleteMonsterList_Item( monID );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterListFrame();
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"gold", "skill_no" (from 1), "skill_level", and "essence_type", "essence_count"
	/// when essences were spent}.
	/// </summary>
	private void SetCharacterSkillUp( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCharacterSkillUp");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		// Essence counts change only when the skill-up spent essences.
		if( hashtable_message.ContainsKey("essence_type") )
			GoodsManager.Instance.SetEssenceInfo( hashtable_message );
		
		// (int)param[1] is the skillNo sent; it stays when the reply has no skill_no.
		int skillNo = (int)param[1];
		int skillLevel = 0;
		if( hashtable_message.ContainsKey("skill_no") )
			int.TryParse( hashtable_message["skill_no"].ToString(), out skillNo );
		if( hashtable_message.ContainsKey("skill_level") )
			int.TryParse( hashtable_message["skill_level"].ToString(), out skillLevel );
		
		// skillNo counts from 1 and the panel from 0, so skill 2 becomes index 1.
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.RespSkillUp( skillLevel, skillNo - 1 );
	}
	
	/// <summary>
	/// A character that leaves the account (a material, one sold) also leaves its team slots; its
	/// gear comes off, as with a rebirth. The server has done the same.
	/// </summary>
	private void ReleaseCharacter( int monID, bool isLeaving )
	{
		ClientDataManager.Mon_Info monInfo;
		// Unknown ids are ignored.
		if( !ClientDataManager.Instance.FindMonsterInfo( monID, out monInfo ) )
			return;
		
		// isLeaving is part of the loop condition, so a rebirth (false) skips team removal and
		// goes straight to the gear.
		for( int team = 0 ; isLeaving && team < monInfo.teamSlot.Length ; ++team )
		{
			// A value above 0 is the slot the character holds in that team. For example, teamSlot
			// {0, 3} removes it from slot 3 of team index 1.
			if( monInfo.teamSlot[ team ] > 0 )
				ClientDataManager.Instance.SetPlayerTeamSlot( monID, team, monInfo.teamSlot[ team ], false );
		}
		
		ClientDataManager.Gear_Info gearInfo;
		for( int i = 0 ; i < monInfo.equipGearList.Count ; ++i )
		{
			// Gear not found in the owned list is skipped; the found gear gets no wearer.
			if( ClientDataManager.Instance.FindGearInfo( monInfo.equipGearList[ i ], out gearInfo ) )
				gearInfo.equipMonID = 0;
		}
	}
	
	/// <summary>
	/// message: {}. param is { monID, slot, isChainBreak }: the game-ready screen takes the change;
	/// the chain-break rebuild has set the slot itself and only waits for the reply.
	/// </summary>
	private void SetTeamSlotAdd( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetTeamSlotAdd");
		
		// true tells the game-ready screen the slot was filled.
		SetTeamSlot( true, param );
	}
	
	private void SetTeamSlotClear( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetTeamSlotClear");
		
		// false tells the game-ready screen the slot was emptied.
		SetTeamSlot( false, param );
	}
	
	private void SetTeamSlot( bool isAdd, object[] param )
	{
		// param[2] is isChainBreak. When it is true, only the waiting rebuild is released;
		// otherwise monID and the slot go to the game-ready screen with the add or clear flag.
		if( (bool)param[2] )
			ClientDataManager.Instance.Server_Send_Resp_Complate = true;
		else
			LobbySceneScriptManager.Instance.m_GameReadyEvent.RespTeamSlot( (int)param[0], (int)param[1], isAdd );
	}
	
	/// <summary>
	/// message: {"rune_list": [{"rune_type", "rune_count"}, …]} with every rune type. param[0] is
	/// the screen to open or refresh.
	/// </summary>
	private void SetGoodsRuneInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGoodsRuneInfo");
		
		// The rune reply must carry a message, which is parsed here without a check.
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		if( hashtable_message.ContainsKey("rune_list") && hashtable_message["rune_list"] != null )
		{
			ArrayList runeList = (ArrayList)hashtable_message["rune_list"];
			// Each entry sets one rune type's count.
			for( int i = 0 ; i < runeList.Count ; ++i )
				GoodsManager.Instance.SetRuneInfo( (Hashtable)runeList[ i ] );
		}
		
		// param[0] is the buttonIndex given to SendGoodsRuneInfo.
		OpenGoodsScreen( (UICharacterInfoButtonIndex)param[0] );
	}
	
	/// <summary>
	/// message: {"essence_list": [{"essence_type", "essence_count"}, …]} with every essence type.
	/// </summary>
	private void SetGoodsEssenceInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGoodsEssenceInfo");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		if( hashtable_message.ContainsKey("essence_list") && hashtable_message["essence_list"] != null )
		{
			ArrayList essenceList = (ArrayList)hashtable_message["essence_list"];
			// Each entry sets one essence type's count.
			for( int i = 0 ; i < essenceList.Count ; ++i )
				GoodsManager.Instance.SetEssenceInfo( (Hashtable)essenceList[ i ] );
		}
		
		OpenGoodsScreen( (UICharacterInfoButtonIndex)param[0] );
	}
	
	/// <summary>
	/// The screen that asked for the goods counts: the skill tab, the evolution or rebirth frame of
	/// the character shown, or the goods tab.
	/// </summary>
	private void OpenGoodsScreen( UICharacterInfoButtonIndex buttonIndex )
	{
		CharacterManagerEvent characterManager = LobbySceneScriptManager.Instance.m_CharacterManagerEvent;
		
		// Type_Rebirth opens the rebirth frame for the character currently shown. Any index other
		// than these three only closes the loading frame.
		switch( buttonIndex )
		{
		case UICharacterInfoButtonIndex.Type_Skill_Info:
			characterManager.uiCharacterInfoFrame.InitFrame( UICharacterInfoButtonIndex.Type_Skill_Info );
			break;
		case UICharacterInfoButtonIndex.Type_Rebirth:
			characterManager.OpenCharacterRebirthFrame( characterManager.GetCurrentCharacterInfo );
			break;
		case UICharacterInfoButtonIndex.Type_Goods_Info:
			// The goods tab may not exist yet, and then nothing is refreshed.
			if( characterManager.uiCharacterInfoFrame.uiGoodsManageInfo != null )
				characterManager.uiCharacterInfoFrame.uiGoodsManageInfo.RespGoodsInfo();
			break;
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"ItemInfo": [every gear, as in the user info]}; the list replaces the owned gear.
	/// </summary>
	private void SetGearList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearList");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			// SetAllGearInfo replaces the whole owned gear list; without ItemInfo the old list
			// stays.
			if( hashtable_message.ContainsKey("ItemInfo") && hashtable_message["ItemInfo"] != null )
				ClientDataManager.Instance.SetAllGearInfo( (ArrayList)hashtable_message["ItemInfo"] );
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"ItemInfo": one gear}, added or replacing the one of the same id.
	/// </summary>
	private void SetGearInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearInfo");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			if( hashtable_message.ContainsKey("ItemInfo") && hashtable_message["ItemInfo"] != null )
				ClientDataManager.Instance.SetGearInfo( (Hashtable)hashtable_message["ItemInfo"] );
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"MonID", "SlotNo", "ItemID", "ReleaseItemID" (the gear of the same type that came
	/// off, else 0)}. The gear tab puts the gear of the detail frame param[3] on the character shown,
	/// taking off the one of its type, as the server did.
	/// </summary>
	private void SetGearEquip( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearEquip");
		
		// param[3] is the DetailFrameIndex from SendGearEquip; the ids in the reply are not read
		// here.
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.RespGearEquip( (UIGearManageFrame.DetailFrameIndex)param[3] );
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"MonID", "SlotNo", "ItemID"}. The gear of the detail frame param[3] goes back to
	/// the list.
	/// </summary>
	private void SetGearRelease( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearRelease");
		
		// param[3] is the DetailFrameIndex from SendGearRelease.
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.RespGearRelease( (UIGearManageFrame.DetailFrameIndex)param[3] );
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"gold", "exp", "MaterialList": [material ids], "ItemInfo": the gear with its new
	/// awakening exp}. The materials leave the list; the character wearing the gear takes its new
	/// stats.
	/// </summary>
	private void SetGearPowerUp( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearPowerUp");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		// Gold is updated first; the materials are deleted before the upgraded gear is stored.
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		if( hashtable_message.ContainsKey("MaterialList") && hashtable_message["MaterialList"] != null )
		{
			ArrayList materialList = (ArrayList)hashtable_message["MaterialList"];
			for( int i = 0 ; i < materialList.Count ; ++i )
				ClientDataManager.Instance.DeleteGearList_Item( Convert.ToInt32( materialList[ i ] ) );
		}
		
		if( hashtable_message.ContainsKey("ItemInfo") && hashtable_message["ItemInfo"] != null )
			ClientDataManager.Instance.SetGearInfo( (Hashtable)hashtable_message["ItemInfo"] );
		
		ClientDataManager.Gear_Info gearInfo;
		// param[0] is the powered gear's id. A wearer id of 0 means no one wears it, so no stats
		// are refreshed.
		if( ClientDataManager.Instance.FindGearInfo( (int)param[0], out gearInfo ) && !gearInfo.equipMonID.Equals( 0 ) )
			ClientDataManager.Instance.Refresh_Monster_Info( gearInfo.equipMonID );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPowerUpFrame.RespGearPowerUp();
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"gold", "item_code" (the gear's new code), "MaterialItemID", "ItemInfo"}. The
	/// compose frame removes its material, gives the gear the new code and opens the result.
	/// </summary>
	private void SetGearCompose( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearCompose");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		// newCode stays 0 when item_code is absent; the frame gets it either way.
		int newCode = 0;
		if( hashtable_message.ContainsKey("item_code") )
			int.TryParse( hashtable_message["item_code"].ToString(), out newCode );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearComposeFrame.RespGearCompose( newCode );
	}
	
	/// <summary>
	/// message: {"gold", "item_code", "rune_list": [{"rune_type", "rune_count"}, …] (the runes
	/// spent, as left), "ItemInfo"}. The promote frame takes the costs it showed off the counts and
	/// opens the result; the server's totals then replace the counts.
	/// </summary>
	private void SetGearPromote( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearPromote");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		
		int newCode = 0;
		if( hashtable_message.ContainsKey("item_code") )
			int.TryParse( hashtable_message["item_code"].ToString(), out newCode );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearPromoteFrame.RespGearPromote( newCode );
		
		ClientDataManager.Instance.SetGoods( hashtable_message );
		if( hashtable_message.ContainsKey("rune_list") && hashtable_message["rune_list"] != null )
		{
			ArrayList runeList = (ArrayList)hashtable_message["rune_list"];
			// Each rune_list entry sets that rune type's count.
			for( int i = 0 ; i < runeList.Count ; ++i )
				GoodsManager.Instance.SetRuneInfo( (Hashtable)runeList[ i ] );
		}
	}
	
	/// <summary>
	/// message: {"cash", "item_code" (the code with the new third option), "ItemInfo"}. The option
	/// frame takes the jewels off, gives the gear the new code and shows the option before and
	/// after; the server's jewel total then replaces the count.
	/// </summary>
	private void SetGearOptionChange( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearOptionChange");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		
		int newCode = 0;
		// newCode stays 0 when item_code is absent or not a number.
		if( hashtable_message.ContainsKey("item_code") )
			int.TryParse( hashtable_message["item_code"].ToString(), out newCode );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearOptionChangeFrame.RespOptionChange( newCode );
		
		ClientDataManager.Instance.SetGoods( hashtable_message );
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"gold", "ItemID"}. The sold gear leaves the list.
	/// </summary>
	private void SetGearSell( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetGearSell");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		
		// param[0] is the sold gear's id, removed before the goods update.
		ClientDataManager.Instance.DeleteGearList_Item( (int)param[0] );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame.uiGearManageInfo.RespGearSell();
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
	}
	
	/// <summary>
	/// message: {"used_option": [the battle items paid], "used_gold", "issue_key", "mission"}, read
	/// as the dungeon's entry reply; then the game-ready screen spends the swords and goes to the
	/// dungeon.
	/// </summary>
	private void SetAdventureEnter( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetAdventureEnter");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			// mission holds the missions the entry completed.
			if( hashtable_message.ContainsKey("mission") && hashtable_message["mission"] != null )
				MissionManager.Instance.SetCompleteMissionList( (ArrayList)hashtable_message["mission"] );
			
			if( hashtable_message.ContainsKey("used_option") && hashtable_message["used_option"] != null )
				BattleItemManager.Instance.RespBattleItemState( ClientDataManager.GameMode.NormalMode, (ArrayList)hashtable_message["used_option"] );
			
			int used_gold = 0;
			// used_gold is subtracted from the client's gold, so 120 used leaves 880 of 1000. A
			// missing or non-numeric value changes nothing.
			if( hashtable_message.ContainsKey("used_gold") && hashtable_message["used_gold"] != null && int.TryParse( hashtable_message["used_gold"].ToString(), out used_gold ) )
				GoodsManager.Instance.AddGoodsValue( ItemType.Type_Gold, -used_gold );
			
			// The issue key is kept as ClientDataManager.IssueCode for the run that follows.
			if( hashtable_message.ContainsKey("issue_key") && hashtable_message["issue_key"] != null )
				ClientDataManager.Instance.IssueCode = hashtable_message["issue_key"].ToString();
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_GameReadyEvent.RespAdventureConnect();
	}
	
	/// <summary>
	/// message: {}. The reward went to the mailbox; param[0], the group, is marked as rewarded.
	/// </summary>
	private void SetStageGroupReward( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetStageGroupReward");
		
		// param[0] is the stage group id from SendStageGroupReward.
		ClientDataManager.Instance.SetAreaRewardFlag( (int)param[0] );
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_DungeonSelectEvent.RespStageGroupReward();
	}
	
	/// <summary>
	/// message: {"ticket"}. Sets the time attack mode and opens its team setup.
	/// </summary>
	private void SetTimeAttackInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetTimeAttackInfo");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			int ticket = 0;
			// The ticket is replaced only when it parses.
			if( hashtable_message.ContainsKey("ticket") && hashtable_message["ticket"] != null && int.TryParse( hashtable_message["ticket"].ToString(), out ticket ) )
				ClientDataManager.Instance.OwnTimeAttackTicket = ticket;
		}
		
		// The mode is set before the game-ready screen opens.
		ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.TimeAttackMode;
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.OpenGameReady();
	}
	
	/// <summary>
	/// message: {"used_option", "used_gold", "issue_key"}, as the adventure entry.
	/// </summary>
	private void SetTimeAttackEnter( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetTimeAttackEnter");
		
		SetEventDungeonEnter( result, ClientDataManager.GameMode.TimeAttackMode );
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_GameReadyEvent.RespTimeAttackConnect();
	}
	
	/// <summary>
	/// message: {"ticket", "dayofweek"} (1 Monday … 7 Sunday). Sets the boss attack mode and opens the boss day frame.
	/// </summary>
	private void SetBossAttackInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetBossAttackInfo");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			int ticket = 0;
			if( hashtable_message.ContainsKey("ticket") && hashtable_message["ticket"] != null && int.TryParse( hashtable_message["ticket"].ToString(), out ticket ) )
				ClientDataManager.Instance.BossAttackTicket = ticket;
			int dayofweek = 0;
			if( hashtable_message.ContainsKey("dayofweek") && hashtable_message["dayofweek"] != null && int.TryParse( hashtable_message["dayofweek"].ToString(), out dayofweek ) )
				ClientDataManager.Instance.BossAttackDay = dayofweek;
		}
		
		ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.BossAttackMode;
		LobbySceneScriptManager.Instance.m_EventDungeonSelectEvent.OpenBossAttackFrame();
	}
	
	/// <summary>
	/// message: {"used_option", "used_gold", "issue_key"}, as the adventure entry.
	/// </summary>
	private void SetBossAttackEnter( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetBossAttackEnter");
		
		SetEventDungeonEnter( result, ClientDataManager.GameMode.BossAttackMode );
		// The boss ticket drops by one on the client; this reply carries no ticket count.
		ClientDataManager.Instance.BossAttackTicket--;
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_GameReadyEvent.RespBossAttackConnect();
	}
	
	/// <summary>
	/// Shared entry reading for time attack, boss, arena and expedition: the battle items paid in
	/// the given mode, the gold spent and the run's issue key.
	/// </summary>
	private void SetEventDungeonEnter( Hashtable result, ClientDataManager.GameMode mode )
	{
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			if( hashtable_message.ContainsKey("used_option") && hashtable_message["used_option"] != null )
				BattleItemManager.Instance.RespBattleItemState( mode, (ArrayList)hashtable_message["used_option"] );
			
			int used_gold = 0;
			if( hashtable_message.ContainsKey("used_gold") && hashtable_message["used_gold"] != null && int.TryParse( hashtable_message["used_gold"].ToString(), out used_gold ) )
				GoodsManager.Instance.AddGoodsValue( ItemType.Type_Gold, -used_gold );
			
			if( hashtable_message.ContainsKey("issue_key") && hashtable_message["issue_key"] != null )
				ClientDataManager.Instance.IssueCode = hashtable_message["issue_key"].ToString();
		}
	}
	
	/// <summary>
	/// message: the arena as SetArenaOwnInfo reads it. Opens the arena; from the side menu
	/// (param[0] true) after a fade, loading its panel first if need be.
	/// </summary>
	private void SetArenaInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetArenaInfo");
		
		if( result.ContainsKey("message") && result["message"] != null )
			ClientDataManager.Instance.SetArenaOwnInfo( MiniJsonExtensions.hashtableFromJson( result["message"].ToString() ) );
		
		// param[0] is isFade from SendArenaInfo.
		if( param != null && param.Length > 0 && (bool)param[0] )
		{
			LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
			// The arena opens only when the camera fade calls back, after the loading frame is
			// already hidden.
			System.Action goToArena = delegate
			{
				LobbySceneScriptManager.Instance.OpenArena( true );
			};
			LobbySceneScriptManager.Instance.SetCameraFade( goToArena );
			return;
		}
		
		LobbySceneScriptManager.Instance.m_ArenaEvent.OpenArena();
	}
	
	/// <summary>
	/// message: the entry as the event dungeons' ("used_option", "used_gold", "issue_key"), the
	/// tickets left ("pvp_ticket", "pvp_ticket_dt"), the opponent ("enemy": "user_id", "nickname",
	/// "point", "rank", "profile_number") and its team ("monster_list", "item_list"), which becomes
	/// the enemy team. Opens the match screen.
	/// </summary>
	private void SetArenaEnter( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetArenaEnter");
		
		// The message is parsed twice, once inside SetEventDungeonEnter and once below for the
		// tickets and the opponent.
		SetEventDungeonEnter( result, ClientDataManager.GameMode.ArenaMode );
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			// The fallbacks are the current arena ticket and charge time.
			int ticket = ClientDataManager.Instance.OwnArenaTicket;
			DateTime dt = ClientDataManager.Instance.OwnArenaTicketChargeTime;
			if( hashtable_message.ContainsKey("pvp_ticket") && hashtable_message["pvp_ticket"] != null )
				int.TryParse( hashtable_message["pvp_ticket"].ToString(), out ticket );
			if( hashtable_message.ContainsKey("pvp_ticket_dt") && hashtable_message["pvp_ticket_dt"] != null )
				DateTime.TryParse( hashtable_message["pvp_ticket_dt"].ToString(), out dt );
			ClientDataManager.Instance.Set_Arena_Enter_Ticket( ticket, dt );
			
			// The enemy list is cleared before the opponent's team is added, so the match holds
			// only this opponent.
			ClientDataManager.Instance.Clear_Enemy_Team_Info();
			SetArenaTeam( hashtable_message );
			
			if( hashtable_message.ContainsKey("enemy") && hashtable_message["enemy"] != null )
			{
				Hashtable enemy = (Hashtable)hashtable_message["enemy"];
				// nickname is read without a check, while the numbers fall back to 0 through
				// ArenaInt.
				ClientDataManager.Instance.SetArenaEnemyInfo( ArenaInt( enemy, "point" ), ArenaInt( enemy, "rank" ), enemy["nickname"].ToString(), ArenaInt( enemy, "profile_number" ), ArenaInt( enemy, "user_id" ) );
			}
		}
		
		LobbySceneScriptManager.Instance.m_GameReadyEvent.RespArenaConnect();
	}
	
	/// <summary>
	/// A ranker's monsters ("monster_list") with the gear they wear ("item_list"), added to the
	/// enemy list (the gear first, for the monsters' stats).
	/// </summary>
	private void SetArenaTeam( Hashtable hashtable_message )
	{
		if( hashtable_message.ContainsKey("item_list") && hashtable_message["item_list"] != null )
			ClientDataManager.Instance.SetGearInfoList( (ArrayList)hashtable_message["item_list"], CharacterTeam.Type_MatchEnemy );
		if( hashtable_message.ContainsKey("monster_list") && hashtable_message["monster_list"] != null )
			ClientDataManager.Instance.SetMonInfoList( (ArrayList)hashtable_message["monster_list"], CharacterTeam.Type_MatchEnemy );
	}
	
	/// <summary>A number of the reply, 0 when it is missing.</summary>
	private static int ArenaInt( Hashtable hash, string key )
	{
		int value = 0;
		if( hash.ContainsKey(key) && hash[key] != null )
			int.TryParse( hash[key].ToString(), out value );
		return value;
	}
	
	/// <summary>
	/// message: {"reward_id"}. The weekly reward went to the mailbox; the arena offers it no more.
	/// </summary>
	private void SetArenaReward( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetArenaReward");
		
		// Only the local flag changes, and string 10004001 is shown as a warning box.
		ClientDataManager.Instance.GetArenaOwnInfo().isRewardEnable = false;
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage( MagiStringUtil.GetString( 10004001 ) );
	}
	
	/// <summary>
	/// message: {"ranker_list": [{"user_id", "nickname", "point", "rank"}], "is_complete": no one
	/// past the page}. The page's rankers replace the list shown.
	/// </summary>
	private void SetArenaRankerList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetArenaRankerList");
		
		// isComplete defaults to true, so a reply without is_complete reads as the last page.
		bool isComplete = true;
		// Cleared before the message is read, so a reply without one leaves an empty list.
		ClientDataManager.Instance.Clear_Arena_Ranker_List();
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			if( hashtable_message.ContainsKey("ranker_list") && hashtable_message["ranker_list"] != null )
			{
				// The foreach loop casts each entry to Hashtable, so every ranker must be a JSON
				// object with a nickname.
				foreach( Hashtable ranker in (ArrayList)hashtable_message["ranker_list"] )
					ClientDataManager.Instance.Add_Arena_Ranker_Info( ArenaInt( ranker, "user_id" ), ranker["nickname"].ToString(), ArenaInt( ranker, "point" ), ArenaInt( ranker, "rank" ) );
				// The order of the list is whatever ArenaRankerListSort gives, applied after the
				// whole page is added.
				ClientDataManager.Instance.ArenaRankerListSort();
			}
			if( hashtable_message.ContainsKey("is_complete") && hashtable_message["is_complete"] != null )
				bool.TryParse( hashtable_message["is_complete"].ToString(), out isComplete );
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_ArenaEvent.RespArenaTopRankerList( isComplete );
	}
	
	/// <summary>
	/// message: the ranker's (param[0]) arena team, "monster_list" (codes and ids, in slot order).
	/// Opens its team frame; param[1] (back from a match result) opens the arena under it first.
	/// </summary>
	private void SetArenaRankerTeamInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetArenaRankerTeamInfo");
		
		List<int> codes = new List<int>();
		List<int> ids = new List<int>();
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			if( hashtable_message.ContainsKey("monster_list") && hashtable_message["monster_list"] != null )
			{
				foreach( Hashtable mon in (ArrayList)hashtable_message["monster_list"] )
				{
					// A monster without a code or id gets 0 there, which keeps the two arrays the
					// same length and in slot order.
					codes.Add( ArenaInt( mon, "monster_code" ) );
					ids.Add( ArenaInt( mon, "monster_id" ) );
				}
			}
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		// param[1] is isPrev, which is false unless the caller passed true.
		LobbySceneScriptManager.Instance.m_ArenaEvent.OpenTeamInfo( codes.ToArray(), ids.ToArray(), (bool)param[1] );
	}
	
	/// <summary>
	/// message: one character of the ranker's team ("monster_list") and its gear ("item_list"),
	/// appended to the enemy list, whose order follows the team frame's first clicks. Opens its
	/// detail.
	/// </summary>
	private void SetArenaRankerDetailInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetArenaRankerDetailInfo");
		
		if( result.ContainsKey("message") && result["message"] != null )
			SetArenaTeam( MiniJsonExtensions.hashtableFromJson( result["message"].ToString() ) );
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		// The detail opened is the last enemy entry, the one just appended; with three entries the
		// index is 2.
		LobbySceneScriptManager.Instance.m_ArenaEvent.OpenTeamDetailInfo( ClientDataManager.Instance.EnemyList.Count - 1 );
	}
	
	/// <summary>
	/// message: {"infinite": the account's floor, "friend_list": the friends as SetFriendHash reads
	/// them, each with its floor}. Opens the tower.
	/// </summary>
	private void SetInfinityInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetInfinityInfo");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			int floor = 0;
			// InfinityFloor changes only when infinite parses.
			if( hashtable_message.ContainsKey("infinite") && hashtable_message["infinite"] != null && int.TryParse( hashtable_message["infinite"].ToString(), out floor ) )
				ClientDataManager.Instance.InfinityFloor = floor;
			
			if( hashtable_message.ContainsKey("friend_list") && hashtable_message["friend_list"] != null )
			{
				Hashtable friendHash = new Hashtable();
				// The friend list is wrapped as {"message": json text}, so SetFriendHash reads it
				// the way it reads the friend list reply.
				friendHash.Add( "message", MiniJsonExtensions.toJson( (ArrayList)hashtable_message["friend_list"] ) );
				ClientDataManager.Instance.Clear_Game_Friend_List();
				ClientDataManager.Instance.SetFriendHash( friendHash );
			}
		}
		
		// From the side menu (param[0] true: the floor is open at the player's rank) straight to the
		// team setup of the refreshed floor's stage; else the tower.
		if( param != null && param.Length > 0 && (bool)param[0] )
		{
			InfinityTableManager.STable infinityTable = null;
			// SelectedStage changes only when the floor is found in the infinity table.
			if( InfinityTableManager.Instance.FindTable( ClientDataManager.Instance.InfinityFloor, out infinityTable ) )
				ClientDataManager.Instance.SelectedStage = infinityTable.stageID;
			
			LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
			System.Action goToGameReady = delegate
			{
				LobbySceneScriptManager.Instance.OpenGameReady( false );
			};
			LobbySceneScriptManager.Instance.SetCameraFade( goToGameReady );
			return;
		}
		
		// The tower opens without closing the loading frame here.
		LobbySceneScriptManager.Instance.m_InfinityEvent.OpenInfinity();
	}
	
	/// <summary>
	/// message: {"used_option": [battle item types paid], "used_gold", "issue_key"}, as the adventure entry.
	/// </summary>
	private void SetInfinityEnter( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetInfinityEnter");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			
			if( hashtable_message.ContainsKey("used_option") && hashtable_message["used_option"] != null )
				BattleItemManager.Instance.RespBattleItemState( ClientDataManager.GameMode.InfinityMode, (ArrayList)hashtable_message["used_option"] );
			
			int used_gold = 0;
			if( hashtable_message.ContainsKey("used_gold") && hashtable_message["used_gold"] != null && int.TryParse( hashtable_message["used_gold"].ToString(), out used_gold ) )
				GoodsManager.Instance.AddGoodsValue( ItemType.Type_Gold, -used_gold );
			
			if( hashtable_message.ContainsKey("issue_key") && hashtable_message["issue_key"] != null )
				ClientDataManager.Instance.IssueCode = hashtable_message["issue_key"].ToString();
		}
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_GameReadyEvent.RespInfinityConnect();
	}
	
	/// <summary>
	/// message: {"expedition" (the marker), "expedition_count" (resets left), "point_max" (best arena
	/// score), "expedition_medal"}, as Set_Expedition_Info reads it. From the side menu (param[0]
	/// true, the marker at a stage) on to the stage's opponent and team setup; else the map opens.
	/// </summary>
	private void SetExpeditionCheck( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetExpeditionCheck");
		
		// The message is required. Set_Expedition_Info reads the marker, the resets left, the best
		// score and the medals.
		ClientDataManager.Instance.Set_Expedition_Info( MiniJsonExtensions.hashtableFromJson( result["message"].ToString() ) );
		
		// param[0] is isFade. When it is true, this sends the info request for
		// SelectedExpeditionStageLv with isOpen true, which leads on to the team setup.
		if( (bool)param[0] )
			SendExpeditionInfo( ClientDataManager.Instance.SelectedExpeditionStageLv, true );
		else
			LobbySceneScriptManager.Instance.expeditionEvent.OpenStageSelectExpedition();
	}
	
	/// <summary>
	/// message: the current stage's opponent {"user_name", "profile", "rank", "point", "MonInfo",
	/// "ItemInfo"}: its team as the enemy list (each with the HP it has left) and the gear they wear.
	/// Opens the stage popup, or (param[1] true) the stage's team setup.
	/// </summary>
	private void SetExpeditionInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetExpeditionInfo");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		
		ClientDataManager.Instance.Clear_Enemy_Team_Info();
		// Gear is added before monsters, as for the arena enemy.
		if( hashtable_message.ContainsKey("ItemInfo") && hashtable_message["ItemInfo"] != null )
			ClientDataManager.Instance.SetGearInfoList( (ArrayList)hashtable_message["ItemInfo"], CharacterTeam.Type_MatchEnemy );
		if( hashtable_message.ContainsKey("MonInfo") && hashtable_message["MonInfo"] != null )
			ClientDataManager.Instance.SetMonInfoList( (ArrayList)hashtable_message["MonInfo"], CharacterTeam.Type_MatchEnemy );
		
		int profile = 0;
		int rank = 0;
		int point = 0;
		// profile, rank, point and user_name are read without key checks, so the reply must carry
		// all four.
		int.TryParse( hashtable_message["profile"].ToString(), out profile );
		int.TryParse( hashtable_message["rank"].ToString(), out rank );
		int.TryParse( hashtable_message["point"].ToString(), out point );
		ClientDataManager.Instance.Set_Expedition_Match_Info( hashtable_message["user_name"].ToString(), profile, rank, point );
		
		if( (bool)param[1] )
		{
			ExpeditionTableManager.CTable expeditionTable = null;
			// param[0] is the expedition id that was sent; its table row gives the stage.
			if( ExpeditionTableManager.Instance.FindTableByID( (int)param[0], out expeditionTable ) )
				ClientDataManager.Instance.SelectedStage = expeditionTable.nStageID;
			// The mode is set before the fade, so the game-ready screen opens in expedition mode.
			ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.ExpeditionMode;
			System.Action goToGameReady = delegate
			{
				LobbySceneScriptManager.Instance.OpenGameReady( false );
			};
			LobbySceneScriptManager.Instance.SetCameraFade( goToGameReady );
			return;
		}
		
		LobbySceneScriptManager.Instance.expeditionEvent.ReceiveOpenStageInfoExpedition();
	}
	
	/// <summary>
	/// message: as the check, with "medal" (the box's medals). The marker moves past the box.
	/// </summary>
	private void SetExpeditionGetReward( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetExpeditionGetReward");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.Set_Expedition_Info( hashtable_message );
		
		int medal = 0;
		// medal must be present; its parsed value goes to the map's reward response.
		int.TryParse( hashtable_message["medal"].ToString(), out medal );
		LobbySceneScriptManager.Instance.expeditionEvent.ReceiveGetReward( medal );
	}
	
	/// <summary>
	/// message: {"used_option", "used_gold", "issue_key"}, as the adventure entry.
	/// </summary>
	private void SetExpeditionEnter( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetExpeditionEnter");
		
		SetEventDungeonEnter( result, ClientDataManager.GameMode.ExpeditionMode );
		
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		LobbySceneScriptManager.Instance.m_GameReadyEvent.RespExpeditionConnect();
	}
	
	/// <summary>
	/// message: {"product_id" (the pointshop row on sale), "reset_count" (refreshes today),
	/// "reset_time" (seconds to the next line-up), "sold_out": [a bool a slot], "expedition_medal",
	/// "cash"}. Also the reply of a refresh, which spent the jewels.
	/// </summary>
	private void SetExpeditionShopInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetExpeditionShopInfo");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		// SetGoods takes the jewel total, which a refresh lowered.
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		int productID = 0;
		int reset = 0;
		int timer = 0;
		int medal = 0;
		// Every field, sold_out included, is read without a key check.
		int.TryParse( hashtable_message["product_id"].ToString(), out productID );
		int.TryParse( hashtable_message["reset_count"].ToString(), out reset );
		int.TryParse( hashtable_message["reset_time"].ToString(), out timer );
		int.TryParse( hashtable_message["expedition_medal"].ToString(), out medal );
		// The medal total from the reply becomes the held count.
		GoodsManager.Instance.SetGoodsInfo( ItemType.Type_Expedition_Medal, medal );
		
		ArrayList soldList = (ArrayList)hashtable_message["sold_out"];
		bool[] soldOut = new bool[ soldList.Count ];
		// Each sold_out entry is cast to bool, so it must be a JSON true or false; the array has
		// one entry for each shop slot.
		for( int i = 0 ; i < soldList.Count ; ++i )
			soldOut[ i ] = (bool)soldList[ i ];
		
		LobbySceneScriptManager.Instance.expeditionEvent.uiExpeditionShop.RespShopInfo( productID, reset, timer, soldOut );
	}
	
	/// <summary>
	/// message: {"reward_id" (the bought character's or gear's id, else 0), "expedition_medal", the
	/// goods totals "cash", "gold", "ticket", "point", and "item_type"/"item_count" for other goods}.
	/// The shop marks the slot sold and takes the medals off.
	/// </summary>
	private void SetExpeditionShopBuy( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetExpeditionShopBuy");
		
		Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
		ClientDataManager.Instance.SetGoods( hashtable_message );
		
		int itemType = 0;
		int itemCount = 0;
		// Short-circuit: item_count is parsed only when item_type exists and parses.
		if( hashtable_message.ContainsKey("item_type") && int.TryParse( hashtable_message["item_type"].ToString(), out itemType ) && int.TryParse( hashtable_message["item_count"].ToString(), out itemCount ) )
			GoodsManager.Instance.SetGoodsInfo( (ItemType)itemType, itemCount );
		
		int rewardID = 0;
		// reward_id must be present; it is 0 when the purchase was goods.
		int.TryParse( hashtable_message["reward_id"].ToString(), out rewardID );
		LobbySceneScriptManager.Instance.expeditionEvent.uiExpeditionShop.RespShopBuy( rewardID );
	}
	
	/// <summary>
	/// message: as the check, after a reset. Every character's expedition slot and HP start over and
	/// the map is drawn again.
	/// </summary>
	private void SetExpeditionReset( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetExpeditionReset");
		
		ClientDataManager.Instance.Set_Expedition_Info( MiniJsonExtensions.hashtableFromJson( result["message"].ToString() ) );
		// Set_Expedition_Info stores the new marker and counts before Reset_Expedition_Info
		// restarts the characters' expedition state.
		ClientDataManager.Instance.Reset_Expedition_Info();
		LobbySceneScriptManager.Instance.expeditionEvent.ReceiveSetAllStageItemFromTable();
	}
	
	/// <summary>
	/// message: {"shop_list": [every category's products: "product_id", "category", "item_type",
	/// "item_count", "bonus_count", "first_bonus_count", "price_type", "price_ios", "price_android",
	/// "android_item_id", "icon_name", "name_string", "desc_string", "bonus_string", "grade_string",
	/// "subscription_day", "subscription_count"], "first_purchase", "period_id", "period_end", and the
	/// free draw times as in the user info}, read into ShopManager; the shop shows the asked category.
	/// </summary>
	private void SetShopList( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetShopList");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			// ShopManager reads every category at once, so the later category switches need no new
			// request.
			ShopManager.Instance.SetShopHash( hashtable_message );
		}
		
		LobbySceneScriptManager.Instance.m_ShopEvent.RespShopEnter();
	}
	
	/// <summary>
	/// message: the goods totals {"cash","gold","ticket","point"}, the free draw times, and what was
	/// drawn: "MonInfo" (characters) or "ItemInfo" (gear), a list each. Their codes go to the result panel.
	/// </summary>
	private void SetShopBuyCharacterItem( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetShopBuyCharacterItem");
		
		List<int> codeList = new List<int>();
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			ClientDataManager.Instance.SetGoods( hashtable_message );
			// SetFreeTimeHash stores the free draw times the reply carries.
			ShopManager.Instance.SetFreeTimeHash( hashtable_message );
			
			if( hashtable_message.ContainsKey("MonInfo") && hashtable_message["MonInfo"] != null )
			{
				ArrayList monList = (ArrayList)hashtable_message["MonInfo"];
				for( int i = 0 ; i < monList.Count ; ++i )
				{
					Hashtable monHash = (Hashtable)monList[ i ];
					ClientDataManager.Instance.SetMonInfo( monHash );
					// Codes are collected in reply order, characters before gear, for the result
					// panel.
					codeList.Add( Convert.ToInt32( monHash["monster_code"] ) );
				}
			}
			
			if( hashtable_message.ContainsKey("ItemInfo") && hashtable_message["ItemInfo"] != null )
			{
				ArrayList gearList = (ArrayList)hashtable_message["ItemInfo"];
				for( int i = 0 ; i < gearList.Count ; ++i )
				{
					Hashtable gearHash = (Hashtable)gearList[ i ];
					ClientDataManager.Instance.SetGearInfo( gearHash );
					// Each gear is stored before its code is listed, so the result panel can find
					// it.
					codeList.Add( Convert.ToInt32( gearHash["item_code"] ) );
				}
			}
		}
		
		// An empty list reaches the panel when the reply had neither MonInfo nor ItemInfo.
		LobbySceneScriptManager.Instance.m_ShopEvent.RespBuyCharacter( codeList );
	}
	
	/// <summary>
	/// message: the goods totals {"cash","gold","ticket","point"} once the price is spent and the goods
	/// added (a pass's jewels go to the mail), with "ticket_dt", the time of the next sword.
	/// </summary>
	private void SetShopBuyItem( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetShopBuyItem");
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson( result["message"].ToString() );
			ClientDataManager.Instance.SetGoods( hashtable_message );
			
			// Both ticket and ticket_dt must be present before the sword count and charge time are
			// replaced.
			if( hashtable_message.ContainsKey("ticket") && hashtable_message.ContainsKey("ticket_dt") )
			{
				// The fallbacks are the current values, but a present field that fails to parse
				// becomes 0 or DateTime.MinValue.
				int ticket = GoodsManager.Instance.GetGoodsValue( ItemType.Type_Sword );
				DateTime dt = ClientDataManager.Instance.OwnSwordTicketTime;
				int.TryParse( hashtable_message["ticket"].ToString(), out ticket );
				DateTime.TryParse( hashtable_message["ticket_dt"].ToString(), out dt );
				ClientDataManager.Instance.Set_Dungeon_Enter_SwordTicket( ticket, dt );
			}
		}
		
		LobbySceneScriptManager.Instance.m_ShopEvent.RespBuyGoods();
	}
	
	void OnDestroy()
	{
		// Releases the queued posts with the object.
		wwwPostQueue_ = null;
	}
}
