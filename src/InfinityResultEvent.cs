using UnityEngine;

/// <summary>
/// Infinity tower result screen. It shows clear or fail and the floor played. Next is offered after
/// a clear when the floor above exists and is open at the player's rank; retry after a loss. The
/// buttons push the target panels and send a server request: Back, Next and Retry refresh the
/// tower first (SendInfinityInfo), Home, Character and Summon only the user info.
/// </summary>
public class InfinityResultEvent : MonoBehaviour {

	/// <summary>
	/// Values index textColor and effect: success at 0, fail at 1.
	/// </summary>
	private enum ColorIndex
	{
		Type_None		= -1,
		Type_Success	= 0,
		Type_Fail		= 1,
		Type_End
	}

	private enum EffectIndex
	{
		Type_None			= -1,
		Type_SuccessEffect	= 0,
		Type_FailEffect		= 1,
		Type_End
	}

	public UILabel			titleLb;
	private TweenScale		titleTweenScale;

	public GameObject		centerGroup;
	private TweenPosition	centerTweenPos;

	public UILabel			areaTitleLb;

	public GameObject		iconGroup;
	public UIMenuIcon[]		menuIconGroup;

	public Color[]			textColor;
	public GameObject[]		effect;

	private bool isSetNextFloor = false;

	private void OnDestroy()
	{
		titleLb = null;
		titleTweenScale = null;

		centerGroup = null;
		centerTweenPos = null;

		areaTitleLb = null;

		iconGroup = null;
		menuIconGroup = null;

		textColor = null;
		effect = null;
	}

	private void Awake()
	{
		// The tweens are fetched before the object deactivates itself below.
		titleTweenScale = titleLb.gameObject.GetComponent< TweenScale >();
		centerTweenPos = centerGroup.GetComponent< TweenPosition >();

		titleLb.gameObject.SetActive(false);
		centerGroup.SetActive(false);
		iconGroup.SetActive(false);

		isSetNextFloor = false;

		// Stays hidden until OpenResult.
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
		gameObject.SetActive(true);

		bool isSuccess = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success;

		SetButton(isSuccess);
		SetInfinityPanelInfo(isSuccess);
	}

	private void SetInfinityPanelInfo(bool isSuccess)
	{
		titleLb.text = MagiStringUtil.GetString(isSuccess ? 1106002 : 1106003);
		titleLb.color = textColor[isSuccess ? (int)ColorIndex.Type_Success : (int)ColorIndex.Type_Fail];

		// The floor played is the player's current floor; InfinityFloor is refreshed only by the
		// info request a button sends.
		areaTitleLb.text = MagiStringUtil.GetReplaceString(1112066, "#@Floor@#", ClientDataManager.Instance.InfinityFloor.ToString());

		centerGroup.SetActive(true);
		// Sequence: the center slides in, TweenPositionComplete then scales in the title, and
		// TweenScaleComplete spawns the effect and shows the icons.
		centerTweenPos.PlayForward();
	}

	private void SetButton(bool isSuccess)
	{
		InfinityTableManager.STable nextTable;
		bool isNextFloor = isSuccess && FindNextFloor(out nextTable) && nextTable.openLevel <= ClientDataManager.Instance.OwnRankLevel;

		for(int i = 0; i < menuIconGroup.Length; i++)
		{
			switch(menuIconGroup[i].menuIcon.icon)
			{
			case EIcon.Type_Infinity_Next:
				menuIconGroup[i].gameObject.SetActive(isNextFloor);
				break;
			case EIcon.Type_Infinity_Retry:
				// A cleared floor can not be entered again, so retry is offered only after a loss.
				menuIconGroup[i].gameObject.SetActive(!isSuccess);
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// The floor above the one whose stage was played.
	/// </summary>
	private bool FindNextFloor(out InfinityTableManager.STable nextTable)
	{
		nextTable = null;
		int stageID = ClientDataManager.Instance.SelectedStage;
		InfinityTableManager.STable currentTable = InfinityTableManager.Instance.GetInfinityTable.Find((InfinityTableManager.STable a) => { return a.stageID.Equals(stageID); });
		if(currentTable == null)
			return false;

		return InfinityTableManager.Instance.FindTable(currentTable.floorID + 1, out nextTable);
	}

	public void TweenPositionComplete()
	{
		titleLb.gameObject.SetActive(true);
		titleTweenScale.PlayForward();
	}

	public void TweenScaleComplete()
	{
		int effectIndex = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success ? (int)EffectIndex.Type_SuccessEffect : (int)EffectIndex.Type_FailEffect;
		// The effect is parented to m_Root and copies the prefab's local position.
		GameObject createEffect = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, effect[effectIndex], true);
		createEffect.transform.localPosition = effect[effectIndex].transform.localPosition;

		iconGroup.SetActive(true);

		if(DungeonSceneScriptManager.Instance.m_GameClearEvent != null)
		{
			DungeonSceneScriptManager.Instance.m_GameClearEvent.InitMissionCompleteToast();
		}
	}

	public void OnInfinityHome()
	{
		// Ignored while a request is in flight, so repeated taps do not send twice.
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}

	public void OnInfinityBack()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Infinity);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendInfinityInfo();
	}

	public void OnInfinityCharacterManage()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}

	public void OnInfinitySummon()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}

	public void OnInfinityNext()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		// The selected stage moves up one floor at most once per result screen. The lobby's game
		// ready screen then opens on that floor's stage.
		if(!isSetNextFloor)
		{
			InfinityTableManager.STable nextTable;
			if(FindNextFloor(out nextTable))
			{
				ClientDataManager.Instance.SelectedStage = nextTable.stageID;
			}

			isSetNextFloor = true;
		}

		ClearTutorialSelect();

		// Infinity first and then game ready, so back from game ready lands on the tower.
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Infinity);
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendInfinityInfo();
	}

	public void OnInfinityTryAgain()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Infinity);
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendInfinityInfo();
	}

	private void ClearTutorialSelect()
	{
		if(TutorialManager.Instance.CheckTutorialProgress)
		{
			if(TutorialManager.Instance.CheckSelectEventSequence())
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}
	}
}
