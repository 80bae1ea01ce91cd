/*
 * Shows the arena result screen after a match: a win or lose title, both players' rows, the new
 * arena point total and change, and a tier-change box when the points cross into another tier.
 * Awake caches the tweens and hides every part. OpenArenaResult fills in the data and slides the
 * left and right groups in. TweenPositionComplete then reveals and scales the title, and
 * TweenScaleComplete spawns the win or lose effect and shows the navigation icons. Each navigation
 * button records the panels to return to and sends user info to the server, and is ignored while
 * GetWWWSendPost is true.
 */
using UnityEngine;

/// <summary>
/// One player's row on the result screen, with its widgets assigned through these serializable
/// fields.
/// </summary>
[System.Serializable]
public class UIArenaMasterInfo
{
	public UISprite resultSp;
	public UILabel resultLb;
	
	public UISprite iconSp;
	public UILabel lvLb;
	public UILabel nameLb;
	public GameObject overBg;
	
	public void SetArenaInfo(string iconName, string nickName, int level, bool isSuccess)
	{
		iconSp.spriteName = iconName;
		nameLb.text = nickName;
		lvLb.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", level.ToString());
		// isSuccess picks both the win/lose sprite and the caption string, so the enemy row is
		// filled with the inverse flag.
		resultSp.spriteName = isSuccess ? "common_icon_win" : "common_icon_lose";
		resultLb.text = MagiStringUtil.GetString( isSuccess ? 1112050 : 1112051) ;
	}
	
	~UIArenaMasterInfo()
	{
		resultSp = null;
		resultLb = null;
		iconSp = null;
		lvLb = null;
		nameLb = null;
		overBg = null;
	}
}

/// <summary>
/// Box shown only when the arena tier changes. Init hides it; SetChangeInfo shows and fills it.
/// </summary>
[System.Serializable]
public class UIArenaTierChangeInfo
{
	public GameObject obj;
	public UISprite beforeTierSp;
	public UILabel beforeTitleLb;
	public UILabel expeditionOpenLb;
	public UILabel changeTitleLb;
	
	public void Init()
	{
		beforeTitleLb.text = MagiStringUtil.GetString(1112078);
		// Cleared here because SetChangeInfo writes this label only when an expedition class
		// opens.
		expeditionOpenLb.text = string.Empty;
		obj.SetActive(false);
	}
	
	public void SetChangeInfo(int beforePoint, ClientDataManager.Arene_Own_Info arenaInfo, bool isUp)
	{
		obj.SetActive(true);
		
		PvpTierTableManager.STable beforeTable;
		
		// The previous tier icon comes from the points before the match. If no tier row matches,
		// the sprite keeps its prefab value.
		if( PvpTierTableManager.Instance.FindPvpTierTable_Point(beforePoint, out beforeTable) )
		{
			beforeTierSp.spriteName = beforeTable.szIconName;
		}
		
		ExpeditionTableManager.CTable expedTable;
		
		// Set only when the new points exceed the stored maximum and an expedition class exists
		// for them, e.g. a maximum of 1400, new points of 1450, and a matching class.
		if(arenaInfo.nMaxPoint < arenaInfo.nArenaPoint && ExpeditionTableManager.Instance.FindExpeditionClass(arenaInfo.nArenaPoint, out expedTable))
		{
			expeditionOpenLb.text = MagiStringUtil.GetReplaceString(1112049, "#@Value@#", MagiStringUtil.GetString(expedTable.nStepString));
		}
		
		changeTitleLb.text = MagiStringUtil.GetString(isUp ? 1112047  : 1112048);
	}
	
	~UIArenaTierChangeInfo()
	{
		obj = null;
		beforeTierSp = null;
		beforeTitleLb = null;
		expeditionOpenLb = null;
		changeTitleLb = null;
	}
}

public class ArenaResultEvent : MonoBehaviour
{

	/// <summary>
	/// Values are indexes into textColor: 0 for the win color, 1 for the lose color.
	/// </summary>
	private enum ColorIndex
	{
		Type_None = -1,
		Type_Success = 0,
		Type_Fail = 1,
		Type_End
	};
	
	/// <summary>
	/// Same numbering as the effect array order used in TweenScaleComplete: 0 for success, 1 for
	/// failure.
	/// </summary>
	private enum EffectIndex
	{
		Type_None = -1,
		Type_SuccessEffect = 0,
		Type_FailEffect = 1,
		Type_End
	};
	
	
	public UILabel titleLb;
	TweenScale titleTweenScale;
	
	public GameObject leftGroup;
	TweenPosition leftTweenPos;
	public UIArenaMasterInfo myInfo;
	public UIArenaMasterInfo enemyInfo;
	
	public GameObject rightGroup;
	TweenPosition rightTweenPos;	
	public UISprite tierSp;
	public UILabel tierLb;
	public UILabel arenaValueLb;
	public UILabel arenaAddValueLb;
	
	public GameObject informationGroup;
	public UIArenaTierChangeInfo tierChangeGroup;
	
	public GameObject iconGroup;
	
	/// <summary>
	/// Needs at least two entries: index 0 for a win title, 1 for a loss.
	/// </summary>
	public Color[] textColor;
	/// <summary>
	/// Effect prefabs: index 0 is spawned on a win, 1 on a loss.
	/// </summary>
	public GameObject[] effect;
	
	#region Unity Method

	// Use this for initialization
	void Awake () 
	{
		// Tweens are cached once here for SetArenaPanelInfo and TweenPositionComplete, before the
		// object hides itself.
		titleTweenScale = titleLb.gameObject.GetComponent< TweenScale >();
		
		leftTweenPos = leftGroup.GetComponent< TweenPosition >();
		
		rightTweenPos = rightGroup.GetComponent< TweenPosition >();
		
		tierChangeGroup.Init();
		
		titleLb.gameObject.SetActive(false);
		
		leftGroup.SetActive(false);
		rightGroup.SetActive(false);
		iconGroup.SetActive(false);
		
		gameObject.SetActive(false);
	}

	#endregion Unity Method

	#region UI Common Method

	public void OpenArenaResult()
	{
		// Marks the result screen as the top panel and clears previous-panel values before the
		// navigation buttons push new ones.
		ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Battle_Result;
		ClientDataManager.Instance.AllReset_PrevPanel_Value();
		
		gameObject.SetActive(true);
		
		SetArenaPanelInfo(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success);
	}
	
	void SetArenaPanelInfo(bool isSuccess)
	{
		titleLb.text = MagiStringUtil.GetString( isSuccess ? 1120010 : 1120011 );
		titleLb.color = textColor[(int)( isSuccess ? ArenaResultEvent.ColorIndex.Type_Success : ArenaResultEvent.ColorIndex.Type_Fail )];
		
		ClientDataManager.Arene_Own_Info ownInfo = ClientDataManager.Instance.GetArenaOwnInfo();
		
		myInfo.SetArenaInfo(ClientDataManager.Instance.OwnIcon, ClientDataManager.Instance.OwnName, ClientDataManager.Instance.OwnRankLevel, isSuccess);
		
		ClientDataManager.Match_Info enemyMatchInfo = ClientDataManager.Instance.GetArenaEnamyInfo();
		
		// The enemy row gets the opposite outcome to the player's.
		enemyInfo.SetArenaInfo(enemyMatchInfo.wszIconName, enemyMatchInfo.szName, enemyMatchInfo.nRank, !isSuccess);
		
		// The information group is hidden when the enemy's nId is 0.
		informationGroup.SetActive(!(enemyMatchInfo.nId.Equals(0)));
		
		// Points before the match: 1250 now with a change of +30 gives 1220, and with a change of
		// -15 gives 1265.
		int prevPoint = ownInfo.nArenaPoint - ownInfo.nChagePoint;
		
		PvpTierTableManager.STable tierTable;
		
		if( PvpTierTableManager.Instance.FindPvpTierTable_Point(ownInfo.nArenaPoint, out tierTable) )
		{
			tierSp.spriteName = tierTable.szIconName;
			tierLb.text = MagiStringUtil.GetString( tierTable.nStringID );
		}
		
		// Formats with thousands grouping, so 1250 becomes 1,250 under a culture that uses commas.
		arenaValueLb.text = MagiStringUtil.GetReplaceString(1112037, "#@Value@#", string.Format("{0:n0}",ownInfo.nArenaPoint));
		
		// A change of 0 or more uses string 1120043 and a negative one uses 1120044. The number
		// shown is the absolute value, so -15 appears as 15.
		arenaAddValueLb.text = MagiStringUtil.GetReplaceString(ownInfo.nChagePoint > -1 ? 1120043 : 1120044, "#@Value@#", Mathf.Abs(ownInfo.nChagePoint).ToString());
		
		// The tier box appears only when CheckPvpTierChange reports that the old and new points
		// differ in tier. A zero change counts as up.
		if(PvpTierTableManager.Instance.CheckPvpTierChange(prevPoint, ownInfo.nArenaPoint))
		{
			tierChangeGroup.SetChangeInfo(prevPoint, ownInfo, (ownInfo.nChagePoint > -1) );
		}
		
		// Both groups must be active before their tweens play. The title stays hidden until
		// TweenPositionComplete.
		leftGroup.SetActive(true);
		leftTweenPos.PlayForward();
		rightGroup.SetActive(true);
		rightTweenPos.PlayForward();
	}
	
	/// <summary>
	/// Second step of the reveal: shows the title and plays its scale tween.
	/// </summary>
	public void TweenPositionComplete()
	{		
		titleLb.gameObject.SetActive(true);
		titleTweenScale.PlayForward();
	}
	
	/// <summary>
	/// Last step of the reveal: spawns the win or lose effect under the dungeon root at the
	/// prefab's own local position, shows the navigation icons, advances any running tutorial, and
	/// starts the mission toast when a clear event exists.
	/// </summary>
	public void TweenScaleComplete()
	{
		if(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success)
		{
			GameObject createEffect = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, effect[0] ,true);		
			createEffect.transform.localPosition = effect[0].transform.localPosition;
		}
		else
		{
			GameObject createEffect = NGUITools.AddChild( DungeonSceneScriptManager.Instance.m_Root, effect[1] ,true);
			createEffect.transform.localPosition = effect[1].transform.localPosition;
		}
		
		iconGroup.SetActive(true);
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			TutorialManager.Instance.CheckTutorial();
		}
		
		if (DungeonSceneScriptManager.Instance.m_GameClearEvent != null)
		{
			DungeonSceneScriptManager.Instance.m_GameClearEvent.InitMissionCompleteToast();
		}
	}
	
	/// <summary>
	/// Each navigation handler follows the same pattern. It ignores the press while GetWWWSendPost
	/// is true, clears a matching tutorial selection step, pushes the target panels, and then calls
	/// SendUserInfo(false). This one pushes two panels, Arena first and GameReady second.
	/// </summary>
	public void OnArenaNext()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Arena);
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	public void OnArenaHome()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	public void OnArenaCharacter()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	public void OnArenaSummon()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}

	/// <summary>
	/// Same as OnArenaNext, but pushes only Arena.
	/// </summary>
	public void OnArenaBack()
	{		
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Arena);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	public void OnArenaInformation()
	{		
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;
		
		if (TutorialManager.Instance.CheckTutorialProgress)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
		
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Arena_Information);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}
	
	#endregion UI Common Method
	
	void OnDestroy()
	{
		titleLb = null;
		titleTweenScale = null;
		
		leftGroup = null;		
		leftTweenPos = null;
		
		myInfo = null;
		enemyInfo = null;
		
		rightGroup = null;		
		rightTweenPos = null;
	
		tierSp = null;
		tierLb = null;
		arenaValueLb = null;
		arenaAddValueLb = null;
		
		informationGroup = null;
		tierChangeGroup = null;
		
		iconGroup = null;
		
		textColor = null;
		effect = null;
	}
}
