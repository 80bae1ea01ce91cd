/*
 * Sends the dungeon scene's requests to the game server one at a time and applies each reply to
 * the client's managers. Each Send method writes the request kind into m_WWW_Dungeon_Type, builds
 * a key/value payload with the kind's number as "pno", and hands it to POST. POST encrypts and
 * compresses the JSON and queues it together with that kind. Update starts the request at the head
 * of the queue only while m_bIs_WWW_Request is true, so at most one is in flight. WaitForRequest
 * waits for it under a ServerTimeOut guard, removes it from the queue and switches on the kind to
 * a Set handler; several handlers send a follow-up, such as SetUserInfo into SendEventReward,
 * which goes out on a later frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Update is what drains the request queue, so requests only go out while the component is enabled
/// and its GameObject is active.
/// </summary>
public class WWW_Dungeon_Server : MonoBehaviour
{
	/// <summary>
	/// Request kinds. The numeric value of each is sent as the "pno" field, e.g. Type_User_Info
	/// goes out as "20001", and the same value is stored with each queued post to pick the reply
	/// handler. Type_None (-1) marks that no reply handler should run.
	/// </summary>
	public enum WWW_Dungeon_Type
	{
		Type_None = -1,

		Type_User_Info			= 20001,
		
		Type_Content_Unlock		= 90001,
		
		Type_Tutorial_Step		= 90002,
		
		Type_Logout				= 20016,
		
		Type_Adventure_Enter	= 40001,
		Type_AdventureClear_Info	= 40002,
		
		Type_Arena_Complete			= 50003,
		
		Type_Expedition_Clear_Info	= 70004,
		Type_Expedition_Check		= 70005,
		
		Type_Infinity_Info			= 51003,
		Type_InfinityClear_Info		= 51002,

		Type_TimeAttack_Info		= 40005,
		Type_TimeAttack_Clear		= 40007,

		Type_BossAttack_Info		= 40008,
		Type_BossAttack_Clear		= 40010,
		
		Type_Team_Slot_Clear		= 30009,
		
		Type_Event_Reward			= 20019,
		
		Type_In_BackGround			= 20021,
		Type_In_ForeGround			= 20022,
		
		Type_End					= 20023,
	}

	/// <summary>
	/// Set when POST queues a request and cleared when WaitForRequest finishes or ServerTimeOut
	/// fires; exposed as GetWWWSendPost.
	/// </summary>
	private bool 				isSendPost;
	
	public WWW_Dungeon_Type 						GetWWWType			{ get { return m_WWW_Dungeon_Type;} }
	public bool 									GetWWWSendPost		{ get { return isSendPost;} }
	
	/// <summary>
	/// Shared between the send and receive paths. Send methods set it before calling POST, which
	/// copies it into the queued post. Update overwrites it with the head post's kind when starting
	/// a request, and WaitForRequest reads it for dispatch and resets it to Type_None.
	/// </summary>
	private WWW_Dungeon_Type 						m_WWW_Dungeon_Type	= WWW_Dungeon_Type.Type_None;
	/// <summary>
	/// Gate for Update, true when no request is in flight. Update clears it when starting one,
	/// WaitForRequest sets it again once the reply arrives, and ServerTimeOut sets it after a first
	/// timeout so the same post is resent.
	/// </summary>
	private bool									m_bIs_WWW_Request	= true;
	/// <summary>
	/// Becomes true on the first timeout; nothing in this class sets it back to false, so every
	/// later timeout shows the restart message instead of resending. Parameters named isRetry in
	/// SendUserInfo and SendEventReward shadow this field.
	/// </summary>
	private bool									isRetry				= false;
	/// <summary>
	/// Tutorial state captured in SetUserInfo before the new user data is applied, and compared in
	/// SetEventReward to detect a tutorial that has just become active.
	/// </summary>
	private bool									isTutorialProgress	= false;

	/// <summary>
	/// FIFO of pending requests. The head stays queued while it is in flight and is only dequeued
	/// after its response arrives, which is what lets a timeout resend it.
	/// </summary>
	private Queue<WWWPOST> 							wwwPostQueue_		= new Queue<WWWPOST>();
	
	/// <summary>
	/// One queued request: the kind used for reply dispatch, the target URL, the finished form, and
	/// the extra arguments POST received, which are handed back to the reply handler. For example,
	/// SendLogout(true) stores param_ = { true }, which SetLogout reads as param[0].
	/// </summary>
	public struct WWWPOST
	{
		public WWW_Dungeon_Type type_;
		public string			url_;
		public WWWForm			form_;
		public object[]			param_;
	}

	
	/// <summary>
	/// Starts at most one request per frame, and only when none is in flight. Peek rather than
	/// Dequeue keeps the post at the head until WaitForRequest removes it.
	/// </summary>
	void Update()
	{
		if( m_bIs_WWW_Request == true && wwwPostQueue_.Count > 0 )
		{
			WWWPOST post = wwwPostQueue_.Peek();
			
			WWW www = new WWW( post.url_, post.form_ );
			
			// Restores the shared kind from the post, since Send calls made after queueing may
			// have overwritten it.
			m_WWW_Dungeon_Type = post.type_;
			
			// Started by name so that ServerTimeOut can stop it with StopCoroutine(string), which
			// only stops coroutines started through the string overload.
			StartCoroutine( "WaitForRequest", www );
			m_bIs_WWW_Request = false;
		}
	}
	
	/// <summary>
	/// Started by WaitForRequest and stopped by it when the response arrives in time. If the wait
	/// elapses first, it stops WaitForRequest before that coroutine dequeues, so the post is still
	/// at the head. On the first timeout it sets isRetry, resets the dispatch kind, hides the
	/// loading frame and reopens the gate, so Update resends the same post on the next frame. On
	/// any later timeout it shows the restart message box and the gate stays closed, so no queued
	/// request is started.
	/// </summary>
	private IEnumerator ServerTimeOut()
	{
		yield return new WaitForSeconds( ClientDataManager.Instance.ServerTimeOut );
		StopCoroutine( "WaitForRequest" );
		if(isRetry)
			DungeonSceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Default_Restart, MagiStringUtil.GetString (10001006), MessageBoxEvent.MessageBoxType.Type_Confirm);
		else
		{
			isRetry = true;
			m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_None;
			DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
			m_bIs_WWW_Request = true;
		}
		
		// Cleared in both branches, even though the timed-out post is still queued.
		isSendPost = false;
	}
	
	/// <summary>
	/// Runs one request to completion while the timeout guard runs alongside it. After the
	/// response, the head post is dequeued and the gate reopened before dispatch, so any request a
	/// handler sends is queued behind and started by Update on a later frame.
	/// </summary>
	IEnumerator WaitForRequest( WWW www )
	{
		StartCoroutine("ServerTimeOut");
		
		// Yielding a WWW suspends until the download finishes, with or without an error.
		yield return www;
		
		StopCoroutine("ServerTimeOut");
		
		// This Dequeue matches the Peek in Update because only one request runs at a time. param_
		// holds what POST received after the payload.
		WWWPOST post = wwwPostQueue_.Dequeue();
		object[] param = post.param_;

		// Reopened before the handlers run, so a follow-up sent from a handler is not blocked.
		m_bIs_WWW_Request = true;

		// Transport errors show the restart message box. Only a response without an error is
		// checked by WWW_Error.CheckWWWtext, which fills hashTable_ when it accepts the text.
		if ( www.error == null )
		{
			Hashtable hashTable_ = null;
			
			if ( WWW_Error.Instance.CheckWWWtext( www.text, out hashTable_, true ) )
			{
				// Copies the kind and resets the shared field before dispatch, because handlers
				// may call Send methods that overwrite it.
				WWW_Dungeon_Type type = m_WWW_Dungeon_Type;
				m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_None;
				
				switch( type )
				{
				// Reached when the field is already Type_None at completion; only the loading
				// frame is hidden.
				case WWW_Dungeon_Type.Type_None:
					DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
					break;
					
				case WWW_Dungeon_Type.Type_User_Info:
					{
						SetUserInfo( hashTable_, param );
					}
					break;
				case WWW_Dungeon_Type.Type_Arena_Complete:
					{
						SetCompleteArena( hashTable_, param );
					}
					break;
				case WWW_Dungeon_Type.Type_Team_Slot_Clear:
					{
						SetTeamSlotClear(hashTable_);
					}
					break;
				case WWW_Dungeon_Type.Type_Event_Reward:
					{
						SetEventReward(hashTable_, param);
					}
					break;
				case WWW_Dungeon_Type.Type_In_ForeGround:
					{
						SetInForeground( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_In_BackGround:
					{
						SetInBackground( hashTable_ );
					}
					break;
				
				case WWW_Dungeon_Type.Type_Logout:
					{
						SetLogout( hashTable_, param );
					}
					break;
				case WWW_Dungeon_Type.Type_Tutorial_Step:
					{
						SetTutorialStep( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_Content_Unlock:
					{
						SetContentUnlock( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_Adventure_Enter:
					{
						SetAdventureEnter( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_AdventureClear_Info:
					{
						SetAdventureClear( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_Infinity_Info:
					{
						SetInfinityInfo( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_InfinityClear_Info:
					{
						SetInfinityClear( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_Expedition_Clear_Info:
					{
						SetExpeditionClearInfo( hashTable_ );
					}break;
				case WWW_Dungeon_Type.Type_Expedition_Check:
					{
						SetExpeditionCheck( hashTable_ );
					}break;
				case WWW_Dungeon_Type.Type_TimeAttack_Info:
					{
						SetTimeAttackInfo( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_TimeAttack_Clear:
					{
						SetTimeAttackClear( hashTable_ );
					}break;
				case WWW_Dungeon_Type.Type_BossAttack_Info:
					{
						SetBossAttackInfo( hashTable_ );
					}
					break;
				case WWW_Dungeon_Type.Type_BossAttack_Clear:
					{
						SetBossAttackClear( hashTable_ );
					}break;
				}
			}
			else
			{
				// The response was rejected by CheckWWWtext, so no handler runs; the kind is reset
				// and the loading frame is hidden.
				m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_None;
				DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
			}
		}
		else
		{
			DungeonSceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage( MessageBoxEvent.Type.Type_Default_Restart, MagiStringUtil.GetString (999900001), MessageBoxEvent.MessageBoxType.Type_Confirm);
			m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_None;
			DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( false );
		}
		
		www.Dispose();
		www = null;
		
		// Cleared after dispatch, so it reads false even when a handler has just queued a
		// follow-up.
		isSendPost = false;
	}
	
	/// <summary>
	/// Requests the full user info ("AllInfo" = "1") from /lobby and clears UserInfo_Complete
	/// first. isRetry travels as param[0] to SetUserInfo, which passes it on to SendEventReward.
	/// When it is true and no tutorial has just become active, SetEventReward then sends
	/// SendAdventureEnter; otherwise it loads the lobby scene.
	/// </summary>
	public void SendUserInfo(bool isRetry = false)
	{
		MagiDebug.Log("SendUserInfo");

		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		ClientDataManager.Instance.UserInfo_Complete = false;
		// Must be set before POST, which copies the field into the queued post.
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_User_Info;
		
		// The enum value becomes the "pno" protocol number, e.g. "20001".
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("AllInfo", "1");
		postData.Add ("NickName", ClientDataManager.Instance.OwnName);
		// Passing isRetry as the extra argument makes it param[0] of the reply handler.
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, isRetry );
	}
	
	/// <summary>
	/// Sends the logout request with the current rank to /lobby. isLogout becomes param[0].
	/// SetLogout then either logs out of the SDK and returns to the start scene (true) or quits the
	/// application (false).
	/// </summary>
	public void SendLogout( bool isLogout )
	{
		MagiDebug.Log("SendLogout");
		
		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Logout;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string Rank				= string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Rank",Rank);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, isLogout );
	}
	
	/// <summary>
	/// Reports a tutorial step to /tutorial without showing the loading frame. SetTutorialStep only
	/// calls TutorialManager.RespClear on the reply.
	/// </summary>
	public void SendTutorialStepChange( int tutorialStep )
	{
		MagiDebug.Log( "SendTutorialStepChange" );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Tutorial_Step;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string Step				= string.Format( "{0}", tutorialStep );

		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Step",Step);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/tutorial"), postData );
	}
	
	/// <summary>
	/// Reports a content id to /tutorial, the same endpoint as the step change, told apart by pno.
	/// The reply's message goes to TutorialManager.SetContentsClose before RespClear.
	/// </summary>
	public void SendContentsUnlock( int contentsID )
	{
		MagiDebug.Log( "SendContentsUnlock" );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Content_Unlock;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string Content			= string.Format( "{0}", contentsID );

		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Content",Content);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/tutorial"), postData );
	}
	
	/// <summary>
	/// Requests dungeon entry. It uses a Hashtable and the private POST overload because
	/// option_info holds the result of InitBattleItemState rather than a string. SetAdventureEnter
	/// applies the reply and loads scene_Dungeon, and also stores the issue key that the completion
	/// requests send back as IssueKey.
	/// </summary>
	public void SendAdventureEnter()
	{
		MagiDebug.Log("SendAdventureEnter");
		
		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Adventure_Enter;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Hashtable postData = new Hashtable ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("option_info",BattleItemManager.Instance.InitBattleItemState(ClientDataManager.GameMode.NormalMode));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}

	/// <summary>
	/// Reports an adventure clear to /dungeon without the loading frame. vMonID is serialized to a
	/// JSON array as MonIDList, and IssueKey is the code stored by SetAdventureEnter. The reply
	/// fills the result screen and opens the game clear frame.
	/// </summary>
	public void SendAdventureComplete( int nDungeonID, int nClearSection, int nPlayTime, string[] vMonID )
	{
		MagiDebug.Log("SendAdventureComplete");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_AdventureClear_Info;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string DungeonID		= string.Format( "{0}", nDungeonID );
		string ClearSection		= string.Format( "{0}", nClearSection );
		string ClearTime		= string.Format( "{0}", nPlayTime );

		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",		AccID.Trim());
		postData.Add ("DungeonID",	DungeonID.Trim());
		postData.Add ("ClearSection",ClearSection.Trim());
		postData.Add ("ClearTime",	ClearTime.Trim());
		
		postData.Add ("MonIDList", MiniJsonExtensions.toJson(vMonID));
		postData.Add ("IssueKey",	ClientDataManager.Instance.IssueCode);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}

	/// <summary>
	/// Same payload as SendAdventureComplete, but it is sent to /infinite and the clear section
	/// goes under "SectionNum" instead of "ClearSection".
	/// </summary>
	public void SendInfinityComplete( int nDungeonID, int nClearSection, int nPlayTime, string[] vMonID )
	{
		MagiDebug.Log("SendInfinityComplete");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_InfinityClear_Info;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string DungeonID		= string.Format( "{0}", nDungeonID );
		string ClearSection		= string.Format( "{0}", nClearSection );
		string ClearTime		= string.Format( "{0}", nPlayTime );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",	AccID.Trim());
		postData.Add ("DungeonID",	DungeonID.Trim());
		postData.Add ("SectionNum",	ClearSection.Trim());
		postData.Add ("ClearTime",	ClearTime.Trim());
		
		postData.Add ("MonIDList", MiniJsonExtensions.toJson(vMonID));
		postData.Add ("IssueKey",	ClientDataManager.Instance.IssueCode);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/infinite"), postData );
	}
	
	/// <summary>
	/// Fetches the infinity floor from /infinite. SetInfinityInfo stores it and then sends
	/// SendUserInfo(false).
	/// </summary>
	public void SendInfinityInfo()
	{
		MagiDebug.Log("SendInfinityInfo");
		
		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Infinity_Info;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/infinite"), postData );
	}

	/// <summary>
	/// Reports an arena result to /pvp with the enemy's point value and the player's own profile
	/// icon, name and rank. isGameOut always becomes param[0], which SetCompleteArena reads without
	/// a length check. True routes the reply to a user info refresh instead of the clear frame.
	/// </summary>
	public void SendArenaComplete( string result, int playTime, string[] vMonID, bool isGameOut = false )
	{
		MagiDebug.Log("SendArenaComplete");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Arena_Complete;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID.ToString() );
		string EnemyPoint		= string.Format( "{0}", ClientDataManager.Instance.GetArenaEnamyInfo().nPoint.ToString() );
		string ClearTime		= string.Format( "{0}", playTime.ToString() );
		string ProfileNumber	= string.Format( "{0}", ClientDataManager.Instance.OwnProfileIconNumber.ToString() );
		string AccountRank		= string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel.ToString() );

		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",			pno);
		postData.Add ("AccID",			AccID);
		postData.Add ("EnemyPoint",		EnemyPoint);
		postData.Add ("Result",			result);
		postData.Add ("ClearTime",		ClearTime);
		postData.Add ("IssueKey",		ClientDataManager.Instance.IssueCode);
		postData.Add ("ProfileNumber",	ProfileNumber);
		postData.Add ("NickName",		ClientDataManager.Instance.OwnName);
		postData.Add ("AccountRank",	AccountRank);
		
		postData.Add ("MonIDList",		MiniJsonExtensions.toJson(vMonID));
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/pvp"), postData, isGameOut );
	}

	/// <summary>
	/// Reports an expedition result to /expedition with the remaining HP percentage of each enemy
	/// and ally in battle. The values are keyed by monster id and serialized as the JSON objects
	/// EnemyHpInfo and UserHpInfo.
	/// </summary>
	public void SendExpeditionComplate( string clear, int playTime )
	{
		MagiDebug.Log("SendExpeditionComplate");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Expedition_Clear_Info;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("ClearTime",playTime.ToString());
		postData.Add ("Clear",clear);
		postData.Add ("IssueKey",ClientDataManager.Instance.IssueCode);
		
		Character character = null;
		int damage = 0;
		int monID;
		Dictionary<string, string> enemyDic = new Dictionary<string, string>();
		for( int i = 0 ; i < CharacterManager.Instance.Battle_Enemy.Count ; ++i )
		{
			character = CharacterManager.Instance.Battle_Enemy[ i ];
			// Rounded HP percent: HP 37 of maxHP 120 gives 30.83, sent as "31". Values above 100
			// are capped, and any character with HP at or below 0 reports 0.
			damage = Mathf.RoundToInt(((float)character.HP/(float)character.maxHP)*100);
			if( damage > 100 )
				damage = 100;
			if( damage < 0 || character.HP <= 0 )
				damage = 0;
			// Characters whose UID is not found in the enemy monster list are left out. A second
			// character with the same monID would make Dictionary.Add throw.
			if( ClientDataManager.Instance.FindMonListEnemy( character.UID, out monID ) )
				enemyDic.Add( monID.ToString(), damage.ToString() );
		}
		postData.Add ("EnemyHpInfo", MiniJsonExtensions.toJson(enemyDic));
		
		Dictionary<string, string> teamDic = new Dictionary<string, string>();
		for( int i = 0 ; i < CharacterManager.Instance.Battle_Player.Count ; ++i )
		{
			character = CharacterManager.Instance.Battle_Player[ i ];
			// Same percentage rule as for enemies.
			damage = Mathf.RoundToInt(((float)character.HP/(float)character.maxHP)*100);
			if( damage > 100 )
				damage = 100;
			if( damage < 0 || character.HP <= 0 )
				damage = 0;
			// Looked up in the team list rather than the enemy list.
			if( ClientDataManager.Instance.FindMonListTeam( character.UID, out monID ) )
				teamDic.Add( monID.ToString(), damage.ToString() );
		}
		postData.Add ("UserHpInfo", MiniJsonExtensions.toJson(teamDic));
		
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData );
	}
	
	/// <summary>
	/// Fetches expedition state from /expedition. SetExpeditionCheck stores it via
	/// Set_Expedition_Info and then sends SendUserInfo(false).
	/// </summary>
	public void SendExpeditionCheck()
	{
		MagiDebug.Log("SendExpeditionCheck");
		
		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Expedition_Check;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/expedition"), postData );
	}
	
	/// <summary>
	/// Fetches the time attack ticket count. The reply handler stores it in OwnTimeAttackTicket and
	/// then refreshes user info.
	/// </summary>
	public void SendTimeAttackInfo()
	{
		MagiDebug.Log( "SendTimeAttackInfo" );
		
		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_TimeAttack_Info;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );

		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	public void SendTimeAttackClear()
	{
		MagiDebug.Log( "SendTimeAttackClear" );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_TimeAttack_Clear;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		// Wave number derived by subtracting 400 from the current stage id, e.g. stage 403 sends
		// "3".
		string WaveID			= string.Format( "{0}", StageManager.Instance.CurrentStageID - 400 );
		// Gold dropped during the run, read from the time attack event.
		string AcquireGold		= string.Format( "{0}", DungeonSceneScriptManager.Instance.m_TimeAttackEvent.CurrentDropGold );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("WaveID",WaveID);
		postData.Add ("AcquireGold",AcquireGold);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	/// <summary>
	/// Fetches the boss attack ticket and day. Both are stored by SetBossAttackInfo, which then
	/// sends SendUserInfo(false).
	/// </summary>
	public void SendBossAttackInfo()
	{
		MagiDebug.Log("SendBossAttackInfo");
		
		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_BossAttack_Info;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}
	
	/// <summary>
	/// result is sent as-is under IsWin. Rewards in the reply are added through
	/// GoodsManager.AddGoodsInfo before the clear frame opens.
	/// </summary>
	public void SendBossAttackClear(string result, int playTime)
	{
		MagiDebug.Log("SendBossAttackClear");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_BossAttack_Clear;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string ClearTime		= string.Format( "{0}", playTime.ToString() );
		string Rank				= string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel.ToString() );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("IsWin",result);
		postData.Add ("ClearTime",ClearTime);
		postData.Add ("Rank",Rank);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/dungeon"), postData );
	}

	/// <summary>
	/// Asks /monmanage to clear one team slot. nTeamIndex is zero-based here and sent one-based, so
	/// index 0 goes out as TeamNo "1"; nSlot is sent unchanged. Called from SetExpeditionClearInfo
	/// for each defeated team member.
	/// </summary>
	public void SendTeamSlotClear( int nTeamIndex, int nSlot )
	{
		MagiDebug.Log("SendTeamSlotClear");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Team_Slot_Clear;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string TeamNo			= string.Format( "{0}", nTeamIndex + 1 );
		string SlotNo			= string.Format( "{0}", nSlot );

		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("TeamNo",	TeamNo);
		postData.Add ("SlotNo",	SlotNo);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/monmanage"), postData );
	}
	
	/// <summary>
	/// Requests event rewards from /lobby and passes isRetry on as param[0] for SetEventReward.
	/// SetUserInfo calls this with the retry flag it received.
	/// </summary>
	public void SendEventReward( bool isRetry = false )
	{
		MagiDebug.Log("SendEventReward");
		
		DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame( true );
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_Event_Reward;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData, isRetry );
	}
	
	/// <summary>
	/// Reports that the app went to the background, with the current rank. SetInBackground applies
	/// nothing from the reply.
	/// </summary>
	public void SendInBackground()
	{
		MagiDebug.Log("SendInBackground");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_In_BackGround;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string Rank				= string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Rank",Rank);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}

	/// <summary>
	/// Reports the return to the foreground. SetInForeground refreshes the dungeon sword ticket and
	/// arena ticket counts and times from the reply.
	/// </summary>
	public void SendInForeground()
	{
		MagiDebug.Log("SendInForeground");
		
		m_WWW_Dungeon_Type = WWW_Dungeon_Type.Type_In_ForeGround;
		
		string pno 				= ((int)m_WWW_Dungeon_Type).ToString();
		string AccID			= string.Format( "{0}", ClientDataManager.Instance.account_ID );
		string Rank				= string.Format( "{0}", ClientDataManager.Instance.OwnRankLevel );
		
		Dictionary<string, string> postData = new Dictionary<string, string> ();
		postData.Add ("pno",pno);
		postData.Add ("AccID",AccID);
		postData.Add ("Rank",Rank);
		POST( string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/lobby"), postData );
	}
	
	/// <summary>
	/// Turns a payload into a queued request. The session key, if any, is added to the caller's
	/// dictionary. The dictionary is then serialized to JSON, AES-encrypted, gzip-compressed and
	/// sent as the single form field "Msg". The kind is taken from m_WWW_Dungeon_Type at this
	/// moment, so callers must set it first, and the request only goes out when Update reaches it
	/// in the queue.
	/// </summary>
	public void POST (string url, Dictionary<string, string> post, params object[] param)
	{
		// This mutates the passed dictionary; reusing one dictionary for a second POST would make
		// Add throw on the existing "SessionKey".
		if(ClientDataManager.Instance.SessionCode != string.Empty)
			post.Add ("SessionKey", ClientDataManager.Instance.SessionCode);
		
		WWWForm form = new WWWForm ();
		string msg = MagiUtil.GzipCompression(MagiUtil.AESEncrypt256(MiniJsonExtensions.toJson(post)));
		form.AddField ("Msg", msg);
		
		WWWPOST wwwpost;
		wwwpost.type_ = m_WWW_Dungeon_Type;
		wwwpost.url_ = url;
		wwwpost.form_ = form;
		// Extra arguments are kept for the reply handler; with none passed, param_ is an empty
		// array.
		wwwpost.param_ = param;
		
		wwwPostQueue_.Enqueue( wwwpost );
		
		// Stays true until a request completes or times out.
		isSendPost = true;
	}

	/// <summary>
	/// Same steps as the public overload, for payloads whose values are not all strings; only
	/// SendAdventureEnter uses it.
	/// </summary>
	private void POST (string url, Hashtable post, params object[] param)
	{
		if(ClientDataManager.Instance.SessionCode != string.Empty)
			post.Add ("SessionKey", ClientDataManager.Instance.SessionCode);
		
		WWWForm form = new WWWForm ();
		string msg = MagiUtil.GzipCompression(MagiUtil.AESEncrypt256(MiniJsonExtensions.toJson(post)));
		form.AddField ("Msg", msg);
		
		WWWPOST wwwpost;
		wwwpost.type_ = m_WWW_Dungeon_Type;
		wwwpost.url_ = url;
		wwwpost.form_ = form;
		wwwpost.param_ = param;
		
		wwwPostQueue_.Enqueue( wwwpost );
		
		isSendPost = true;
	}
	
	/// <summary>
	/// Applies the user hash from the reply's JSON message, first recording whether the tutorial
	/// was in progress. It then always sends SendEventReward with the retry flag from param[0], or
	/// false if no argument was queued.
	/// </summary>
	private void SetUserInfo( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetUserInfo");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson(back_message);
			// Read before SetUserHash so that SetEventReward can compare the tutorial state before
			// and after the new data.
			isTutorialProgress	= TutorialManager.Instance.CheckTutorialProgress;
			ClientDataManager.Instance.SetUserHash(hashtable_message);
		}
		
		bool param_isRetry = false;
		if( param.Length > 0 ) 
			param_isRetry = (bool)param[0];

		SendEventReward(param_isRetry);
	}
	
	/// <summary>
	/// Resets Time.timeScale to 1, then picks the next step. If the tutorial became active with
	/// this user data, the panel stack is reset to the lobby panel and the lobby scene is loaded.
	/// Otherwise a retry re-sends SendAdventureEnter, and any other case loads the lobby scene.
	/// </summary>
	private void SetEventReward( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetEventReward");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		bool param_isRetry = false;
		if( param.Length > 0 ) 
			param_isRetry = (bool)param[0];
		
		Time.timeScale = 1;
		// Example: tutorial off when SetUserInfo captured it and on now takes this branch even
		// when param_isRetry is true.
		if( isTutorialProgress == false && TutorialManager.Instance.CheckTutorialProgress == true )
		{
			ClientDataManager.Instance.AllReset_PrevPanel_Value();
			ClientDataManager.Instance.SetPrevPanelPushStack( ClientDataManager.Panel_Type.Panel_Lobby );
			ClientDataManager.Instance.SetNextScene( "scene_lobby" );
		}
		else
		{
			if( param_isRetry == true )
				SendAdventureEnter ();
			else
				ClientDataManager.Instance.SetNextScene( "scene_lobby" );
		}
	}
	
	/// <summary>
	/// param[0] comes from SendLogout. True logs out of the SDK, deletes the stored platform id,
	/// disconnects chat and loads the start scene. False, or no argument, quits the application.
	/// </summary>
	private void SetLogout( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetLogout");
		
		bool success = false;
		if (result.ContainsKey("success")) {
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		bool param_isLogout = false;
		if( param.Length > 0 ) 
			param_isLogout = (bool)param[0];
		
		if( param_isLogout )
		{
			FenvirioSDKManager.Instance.Logout();
			PatchManager.Instance.DeletePlatformID();
			ChatManager.Instance.Disconnect();
			StartCoroutine( ClientManager.Instance.LoadStartScene() );
		}
		else
		{
			Application.Quit();
		}
	}
	
	/// <summary>
	/// Passes the parsed message to TutorialManager.SetContentsClose when one is present; RespClear
	/// is called either way.
	/// </summary>
	private void SetContentUnlock( Hashtable result )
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
			TutorialManager.Instance.SetContentsClose( hashtable_message );
		}
		
		TutorialManager.Instance.RespClear();
	}
	
	/// <summary>
	/// Nothing from the reply body is applied; TutorialManager.RespClear is called once the step
	/// request is acknowledged.
	/// </summary>
	private void SetTutorialStep( Hashtable result )
	{
		MagiDebug.Log("SetTutorialStep");
		
		bool success = false;
		if (result.ContainsKey("success")) {
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		TutorialManager.Instance.RespClear();
	}
	
	/// <summary>
	/// Applies the entry reply: completed missions, battle item state, gold spent and the issue
	/// key. The steps after the message block run whether or not a message came back: the selected
	/// team becomes the play team, two swords are deducted and scene_Dungeon is loaded.
	/// </summary>
	private void SetAdventureEnter( Hashtable result )
	{
		MagiDebug.Log("SetAdventureEnter");
		
		bool success = false;
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			
			Hashtable hasht = MiniJsonExtensions.hashtableFromJson(back_message);
			
			if( hasht.ContainsKey("mission") )
				MissionManager.Instance.SetCompleteMissionList( (ArrayList)hasht["mission"] );
			
			if( hasht.ContainsKey("used_option") && hasht["used_option"] != null )
				BattleItemManager.Instance.RespBattleItemState( ClientDataManager.GameMode.NormalMode, (ArrayList)hasht["used_option"] );
			
			if( hasht.ContainsKey("used_gold") && hasht["used_gold"] != null )
			{
				int used_gold = 0;
				// used_gold is subtracted by adding its negative, so 300 adds -300 gold; an
				// unparsable value deducts nothing.
				if( int.TryParse( hasht["used_gold"].ToString(), out used_gold ) )
					GoodsManager.Instance.AddGoodsValue( ItemType.Type_Gold, -used_gold );
			}
			
			//issue_key를 받아서 String으로 넣어준다
			if (hasht.ContainsKey ("issue_key") && hasht ["issue_key"] != null) {
				// Sent back as IssueKey by SendAdventureComplete, SendInfinityComplete,
				// SendArenaComplete and SendExpeditionComplate.
				ClientDataManager.Instance.IssueCode=hasht ["issue_key"].ToString ();
			}
		}
		
		ClientDataManager.Instance.SetPlay_Team_List( ClientDataManager.Instance.Cur_Select_Team );
		
		// The client deducts a fixed two swords per entry.
		GoodsManager.Instance.AddGoodsValue( ItemType.Type_Sword, -2 );
		
		ClientDataManager.Instance.SetNextScene( "scene_Dungeon" , ClientDataManager.Panel_Type.Panel_None );
	}
	
	/// <summary>
	/// Walks the top-level keys of the message. "reward" fills the result screen values,
	/// "user_info" is passed on whole, "mission" updates completed missions, and other keys are
	/// ignored. The game clear frame opens even when no message came back.
	/// </summary>
	private void SetAdventureClear( Hashtable result )
	{
		MagiDebug.Log( "SetAdventureClear" );
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			
			Hashtable hasht = MiniJsonExtensions.hashtableFromJson(back_message);
			
			int exp = 0;
			int gold = 0;
			string rewardType = string.Empty;
			int rewardCode = 0;
			int rewardCount = 0;
			int rewardID = 0;
			foreach( string key in hasht.Keys )
			{
				switch( key )
				{
				case "reward":
					// Missing or unparsable fields stay 0 or empty, since int.TryParse writes 0 on
					// failure.
					Hashtable rewardHash = (Hashtable)hasht[ key ];
					if( rewardHash.ContainsKey("Exp"))
						int.TryParse( rewardHash["Exp"].ToString(), out exp);
					if( rewardHash.ContainsKey("Gold"))
						int.TryParse( rewardHash["Gold"].ToString(), out gold);
					if( rewardHash.ContainsKey("RewardType") )
						rewardType = rewardHash["RewardType"].ToString();
					if( rewardHash.ContainsKey("RewardCode") )
						int.TryParse( rewardHash["RewardCode"].ToString(), out rewardCode);
					if( rewardHash.ContainsKey("RewardCount") )
						int.TryParse( rewardHash["RewardCount"].ToString(), out rewardCount);
					if( rewardHash.ContainsKey("reward_id") )
						int.TryParse( rewardHash["reward_id"].ToString(), out rewardID);
					
					// rewardID comes before rewardCount in this call, the reverse of the order in
					// which they are parsed.
					DungeonSceneScriptManager.Instance.m_AdventureResultEvent.SetAdventureResultInfo( exp, gold, rewardType, rewardCode, rewardID, rewardCount );
					break;
				case "user_info":
					Hashtable userInfoHash = (Hashtable)hasht[ key ];
					DungeonSceneScriptManager.Instance.m_AdventureResultEvent.SetResultUserInfoHash( userInfoHash );
					break;
				case "mission":
					MissionManager.Instance.SetCompleteMissionList( (ArrayList)hasht["mission"] );
					break;
				}
			}
		}
		DungeonSceneScriptManager.Instance.m_GameClearEvent.OpenFrame();
	}
	
	/// <summary>
	/// Stores the "infinite" value as InfinityFloor only when it parses as an int, then sends
	/// SendUserInfo(false) so the flow continues with a user info refresh.
	/// </summary>
	private void SetInfinityInfo( Hashtable result )
	{
		MagiDebug.Log( "SetInfinityInfo" );
		
		bool success = false;
		
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			
			Hashtable hasht = MiniJsonExtensions.hashtableFromJson(back_message);
			
			int nInfiniteMaxClearStageIndex = 0;
			if( hasht.ContainsKey("infinite") )
				if( int.TryParse( hasht["infinite"].ToString(), out nInfiniteMaxClearStageIndex ) )
				ClientDataManager.Instance.InfinityFloor = nInfiniteMaxClearStageIndex;
		}
		
		SendUserInfo( false );
	}
	
	/// <summary>
	/// Applies nothing from the reply and opens the game clear frame.
	/// </summary>
	private void SetInfinityClear( Hashtable result )
	{
		MagiDebug.Log( "SetInfinityClear" );
		
		bool success = false;
		
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		DungeonSceneScriptManager.Instance.m_GameClearEvent.OpenFrame();
	}

	/// <summary>
	/// Applies completed missions and arena info from the message, then branches on param[0] from
	/// SendArenaComplete, which must exist and be a bool. True clears the panel stack down to the
	/// arena panel and sends a user info request through DungeonSceneScriptManager's
	/// m_WWW_Dungeon_Server. False opens the game clear frame.
	/// </summary>
	private void SetCompleteArena( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetCompleteArena");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			Hashtable hashtable_message = MiniJsonExtensions.hashtableFromJson(back_message);
			
			if( hashtable_message.ContainsKey("mission") )
				MissionManager.Instance.SetCompleteMissionList( (ArrayList)hashtable_message["mission"] );
			
			ClientDataManager.Instance.SetArenaOwnInfo (hashtable_message);
		}
		
		if( (bool)param[ 0 ] )
		{
			ClientDataManager.Instance.AllReset_PrevPanel_Value();
			ClientDataManager.Instance.SetPrevPanelPushStack( ClientDataManager.Panel_Type.Panel_Arena );
			DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo();
		}
		else
		{
			DungeonSceneScriptManager.Instance.m_GameClearEvent.OpenFrame();
		}
	}

	/// <summary>
	/// Shows the gold, item code and reward id from the message on the expedition result screen,
	/// then writes each team member's remaining HP percent back into its Mon_Info. A member at 0
	/// percent is taken out of its slot in the current team: SendTeamSlotClear queues a server
	/// request and the slot entry is set to 0 locally. The game clear frame opens last.
	/// </summary>
	private void SetExpeditionClearInfo(Hashtable result)
	{
		MagiDebug.Log("SetExpeditionClearInfo");
		
		bool success = false;
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			Hashtable hasht			= MiniJsonExtensions.hashtableFromJson(back_message);
			
			if( hasht.ContainsKey( "mission" ) )
				MissionManager.Instance.SetCompleteMissionList( (ArrayList)hasht["mission"] );
			
			int getGold = 0;
			int itemCode = 0;
			int nRewardID = 0;
			if( hasht.ContainsKey( "get_gold" ) )
				int.TryParse( hasht["get_gold"].ToString(), out getGold );
			if( hasht.ContainsKey( "item_code" ) )
				int.TryParse( hasht["item_code"].ToString(), out itemCode );
			if( hasht.ContainsKey( "reward_id" ) )
				int.TryParse( hasht["reward_id"].ToString(), out nRewardID );
			
			DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.SetExpeditionResultInfo( getGold, itemCode, nRewardID );
		}
		
		List<ClientDataManager.Mon_Info> teamList = new List<ClientDataManager.Mon_Info>();
		if( ClientDataManager.Instance.GetMonsterList_Team( ClientDataManager.Instance.Cur_Select_Team, ref teamList ) == true )
		{
			Character character = null;
			int damage = 0;
			ClientDataManager.Mon_Info monInfo;
			
			for( int i = 0 ; i < teamList.Count ; ++i )
			{
				// Matches battle characters to team entries by UID against guid; team members
				// without a battle character are left unchanged.
				character = CharacterManager.Instance.Battle_Player.Find( (Character a) => {return a.UID.Equals(teamList[ i ].guid);} );
				if( character != null )
				{
					// Same rounding and clamping as in SendExpeditionComplate, so HP 0 of 500
					// gives 0 and triggers the slot clear below.
					damage = Mathf.RoundToInt(((float)character.HP/(float)character.maxHP)*100);
					if( damage > 100 )
						damage = 100;
					if( damage < 0 || character.HP <= 0 )
						damage = 0;
					
					monInfo = teamList[ i ];
					monInfo.nBattleHP = damage;
					if( damage.Equals(0) )
					{
						// Sent with the slot number before it is zeroed. Each defeated member
						// queues its own request, which starts after this reply finishes.
						SendTeamSlotClear( ClientDataManager.Instance.Cur_Select_Team, monInfo.teamSlot[ ClientDataManager.Instance.Cur_Select_Team ] );
						monInfo.teamSlot[ ClientDataManager.Instance.Cur_Select_Team ] = 0;
					}
					// Writes the changed entry back, keyed by monster id.
					ClientDataManager.Instance.Set_Monster_Info( monInfo.nMonID, monInfo );
				}
			}
		}
		
		DungeonSceneScriptManager.Instance.m_GameClearEvent.OpenFrame();
	}
	
	/// <summary>
	/// Stores expedition state via Set_Expedition_Info, then sends SendUserInfo(false). Dispatch
	/// calls this with no extra arguments, so param is empty.
	/// </summary>
	private void SetExpeditionCheck(Hashtable result, params object[] param)
	{
		MagiDebug.Log("SetExpeditionCheck");
		
		bool success = false;
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			Hashtable hasht			= MiniJsonExtensions.hashtableFromJson(back_message);
			
			ClientDataManager.Instance.Set_Expedition_Info( hasht );
		}
		
		SendUserInfo( false );
	}
	
	/// <summary>
	/// Updates OwnTimeAttackTicket only when "ticket" parses, then refreshes user info.
	/// </summary>
	private void SetTimeAttackInfo( Hashtable result )
	{
		MagiDebug.Log( "SetTimeAttackInfo" );
		
		bool success = false;
		
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			
			Hashtable hasht = MiniJsonExtensions.hashtableFromJson(back_message);
			
			int ticket = 0;
			if( hasht.ContainsKey("ticket") )
				if( int.TryParse( hasht["ticket"].ToString(), out ticket ) )
					ClientDataManager.Instance.OwnTimeAttackTicket = ticket;
		}
		
		SendUserInfo( false );
	}

	/// <summary>
	/// Updates completed missions if the message parses to a table, then opens the game clear
	/// frame.
	/// </summary>
	private void SetTimeAttackClear( Hashtable result )
	{
		MagiDebug.Log( "SetTimeAttackClear" );
		
		bool success = false;
		
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey( "message" ) && result[ "message" ] != null )
		{
			string	back_message = result["message"].ToString() ;
			
			Hashtable hasht = MiniJsonExtensions.hashtableFromJson(back_message);
			
			if( hasht != null )
			{
				if( hasht.ContainsKey( "mission" ) )
					MissionManager.Instance.SetCompleteMissionList( (ArrayList)hasht["mission"] );
			}
		}
		
		DungeonSceneScriptManager.Instance.m_GameClearEvent.OpenFrame();
	}
	
	/// <summary>
	/// Stores the ticket and day-of-week values, each on its own, when present and parsable, then
	/// refreshes user info.
	/// </summary>
	private void SetBossAttackInfo( Hashtable result )
	{
		MagiDebug.Log( "SetBossAttackInfo" );
		
		bool success = false;
		
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey("message") && result["message"] != null )
		{
			string	back_message	= result["message"].ToString();
			
			Hashtable hasht = MiniJsonExtensions.hashtableFromJson(back_message);
			
			int ticket = 0;
			if( hasht.ContainsKey("ticket") && hasht["ticket"] != null )
				if( int.TryParse( hasht["ticket"].ToString(), out ticket ) )
					ClientDataManager.Instance.BossAttackTicket = ticket;
			int dayofweek = 0;
			if( hasht.ContainsKey("dayofweek") && hasht["dayofweek"] != null )
				if( int.TryParse( hasht["dayofweek"].ToString(), out dayofweek ) )
					ClientDataManager.Instance.BossAttackDay = dayofweek;
		}
		
		SendUserInfo( false );
	}
	
	/// <summary>
	/// Each element of the "reward" list is cast to Hashtable and handed to
	/// GoodsManager.AddGoodsInfo; the clear frame opens afterwards.
	/// </summary>
	private void SetBossAttackClear( Hashtable result )
	{
		MagiDebug.Log( "SetBossAttackClear" );
		
		bool success = false;
		
		if( result.ContainsKey("success") ) 
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
		
		if( result.ContainsKey( "message" ) && result[ "message" ] != null )
		{
			string	back_message = result["message"].ToString() ;
			
			Hashtable hasht = MiniJsonExtensions.hashtableFromJson(back_message);
			
			if( hasht.Contains( "reward" ) && hasht[ "reward" ] != null )
			{
				ArrayList rewardList = (ArrayList)hasht[ "reward" ];
				
				for( int i = 0 ; i < rewardList.Count ; ++i )
				{
					GoodsManager.Instance.AddGoodsInfo( (Hashtable)rewardList[ i ] );
				}
			}
		}
		
		DungeonSceneScriptManager.Instance.m_GameClearEvent.OpenFrame();
	}
	
	/// <summary>
	/// Applies nothing, because SetExpeditionClearInfo already cleared the slot locally before
	/// sending this request.
	/// </summary>
	private void SetTeamSlotClear( Hashtable result, params object[] param )
	{
		MagiDebug.Log("SetTeamSlotClear");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
	}
	
	/// <summary>
	/// Reads the sword ticket and arena ticket counts and their times from the message, and passes
	/// each pair to ClientDataManager.
	/// </summary>
	private void SetInForeground( Hashtable result )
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
			// Default used when ticket_dt is absent; if it is present but unparsable,
			// DateTime.TryParse leaves DateTime.MinValue.
			DateTime dt = DateTime.Now;
			
			if( hashtable_message.ContainsKey("ticket") && hashtable_message["ticket"] != null )
				int.TryParse(hashtable_message["ticket"].ToString(), out ticket);
			if( hashtable_message.ContainsKey("ticket_dt") && hashtable_message["ticket_dt"] != null )
				DateTime.TryParse(hashtable_message["ticket_dt"].ToString(), out dt);
		
			ClientDataManager.Instance.Set_Dungeon_Enter_SwordTicket(ticket, dt);
			
			// ticket and dt are reused, so when pvp_ticket or pvp_ticket_dt is absent, the sword
			// ticket values from above are passed to Set_Arena_Enter_Ticket.
			if( hashtable_message.ContainsKey("pvp_ticket") && hashtable_message["pvp_ticket"] != null )
				int.TryParse(hashtable_message["pvp_ticket"].ToString(), out ticket);
			if( hashtable_message.ContainsKey("pvp_ticket_dt") && hashtable_message["pvp_ticket_dt"] != null )
				DateTime.TryParse( hashtable_message["pvp_ticket_dt"].ToString(), out dt);
			
			ClientDataManager.Instance.Set_Arena_Enter_Ticket(ticket, dt);
		}
	}

	/// <summary>
	/// Nothing from the reply is applied.
	/// </summary>
	private void SetInBackground( Hashtable result )
	{
		MagiDebug.Log("SetInBackground");
		
		bool success = false;
		if (result.ContainsKey("success"))
		{
			bool.TryParse(result["success"].ToString(), out success);
		}
	}

	/// <summary>
	/// Drops the queue; posts still waiting are never sent.
	/// </summary>
	void OnDestroy()
	{
		wwwPostQueue_ = null;
	}
}
