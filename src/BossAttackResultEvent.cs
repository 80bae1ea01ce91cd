using UnityEngine;

/// <summary>
/// Boss attack result screen. It shows clear or fail, the day's boss attack and the level played.
/// The buttons push the target panels and send a server request: Back and Retry refresh the boss
/// attack info first (SendBossAttackInfo), Home, Character and Summon only the user info.
/// </summary>
public class BossAttackResultEvent : MonoBehaviour {

	/// <summary>
	/// Level names are consecutive string ids: level 1 uses 2420022, level 6 uses 2420027.
	/// </summary>
	private const int LEVEL_STRING_ID = 2420022;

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
	public UILabel			levelLb;

	public GameObject		iconGroup;

	public Color[]			textColor;
	public GameObject[]		effect;

	private void OnDestroy()
	{
		titleLb = null;
		titleTweenScale = null;

		centerGroup = null;
		centerTweenPos = null;

		areaTitleLb = null;
		levelLb = null;

		iconGroup = null;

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

		SetBossAttackPanelInfo(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success);
	}

	private void SetBossAttackPanelInfo(bool isSuccess)
	{
		titleLb.text = MagiStringUtil.GetString(isSuccess ? 1106002 : 1106003);
		titleLb.color = textColor[isSuccess ? (int)ColorIndex.Type_Success : (int)ColorIndex.Type_Fail];

		BossAttackTableManager.STable bossAttackTable;
		if(BossAttackTableManager.Instance.FindTable(ClientDataManager.Instance.BossAttackDay, out bossAttackTable))
		{
			areaTitleLb.text = MagiStringUtil.GetString(bossAttackTable.titleStringID);
		}

		levelLb.text = MagiStringUtil.GetString(LEVEL_STRING_ID + ClientDataManager.Instance.BossAttackLevel - 1);

		centerGroup.SetActive(true);
		// Sequence: the center slides in, TweenPositionComplete then scales in the title, and
		// TweenScaleComplete spawns the effect and shows the icons.
		centerTweenPos.PlayForward();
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

	public void OnBossAttackHome()
	{
		// Ignored while a request is in flight, so repeated taps do not send twice.
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}

	public void OnBossAttackBack()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		// The level-select panel type reopens the event dungeon screen on boss attack.
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_EventDungeon_BossAttack_LevelSelect);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendBossAttackInfo();
	}

	public void OnBossAttackCharacter()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}

	public void OnBossAttackSummon()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
	}

	public void OnBossAttackTryAgain()
	{
		if(DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost) return;

		ClearTutorialSelect();

		// Boss attack first and then game ready, which still holds the level's stage, so back
		// from game ready lands on the boss attack screen.
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_EventDungeon_BossAttack_LevelSelect);
		ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
		DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendBossAttackInfo();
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
