using UnityEngine;

/// <summary>
/// End of a dungeon run. Once the clear or fail reply is in, OpenFrame hides the play HUD and opens
/// the result screen that belongs to the stage's category. Result screens call
/// InitMissionCompleteToast once their reward is shown.
/// </summary>
public class GameClearEvent : MonoBehaviour {

	/// <summary>
	/// Toast prefab carrying UIMissionToast. A copy is added under the popup anchor.
	/// </summary>
	public GameObject missionToast;

	public void OpenFrame()
	{
		DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.SetActive(false);

		// Same categories as DungeonPlayEvent.SendGameResult, whose reply leads here. A tutorial
		// stage is played as NORMAL.
		switch(StageManager.Instance.stageTable.category)
		{
		case StageTableManager.Category.NORMAL:
			DungeonSceneScriptManager.Instance.m_AdventureResultEvent.OpenAdventureResult();
			break;
		case StageTableManager.Category.INFINITE:
			DungeonSceneScriptManager.Instance.m_InfinityResultEvent.OpenResult();
			break;
		case StageTableManager.Category.PVP33:
			DungeonSceneScriptManager.Instance.m_ArenaResultEvent.OpenArenaResult();
			break;
		case StageTableManager.Category.EXPEDITION:
			DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.OpenExpeditionResult();
			break;
		case StageTableManager.Category.TIME_ATTACK:
			DungeonSceneScriptManager.Instance.m_TimeAttackResultEvent.OpenResult();
			break;
		case StageTableManager.Category.BOSS_ATTACK:
			DungeonSceneScriptManager.Instance.m_BossAttackResultEvent.OpenResult();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Toasts a mission that the run completed (the list the clear reply handed to MissionManager).
	/// The text is the mission's own line, worked out as the lobby's mission dialogue does.
	/// </summary>
	public void InitMissionCompleteToast()
	{
		MissionInfo missionInfo;
		if(!MissionManager.Instance.CheckMissionCompleteEvent(out missionInfo))
			return;

		// Achievements grow with rank squared; other categories use conditionValue as is.
		int clearValue = missionInfo.missionTable.category.Equals(MissionTableManager.MissionCategory.Type_Achievement) ? missionInfo.missionTable.conditionValue + Mathf.RoundToInt(missionInfo.missionTable.addValue * (missionInfo.rank * missionInfo.rank * missionInfo.missionTable.addFactor)) : missionInfo.missionTable.conditionValue;
		string clearText = MagiStringUtil.GetReplaceString(missionInfo.missionTable.missionString, "#@Number@#", string.Format("{0:n0}", clearValue));

		GameObject toastObj = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_UIPopupAc, missionToast);
		toastObj.GetComponent<UIMissionToast>().Init(clearText);
	}

	private void OnDestroy()
	{
		missionToast = null;
	}
}
