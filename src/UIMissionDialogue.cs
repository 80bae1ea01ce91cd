/*
 * Shows a mission dialogue in three chained steps. DialogueInit waits for loading, builds the text
 * and starts the NPC tween; NpcTweenComplete fades in the dialogue box; TweenComplete reveals the
 * label and both buttons. isTweenComplete gates the buttons, so clicks before the fade ends do
 * nothing. In dungeon mode the game is paused while the dialogue is open and resumed in
 * ClosePanel, and OnMove also opens the mission panel for the mission's category.
 */
using UnityEngine;
using System.Collections;

public class UIMissionDialogue : MonoBehaviour {
	public GameObject dialogueGroup;
	private TweenAlpha dialogueTweenAlpha;

	public UILabel textLb;

	public GameObject npcObj;
	private TweenSprite npcTweenSprite;

	public GameObject okBtn;
	public UILabel okBtnLb;

	public GameObject moveBtn;
	public UILabel moveBtnLb;

	private MissionInfo currentMissionInfo;
	private bool isTweenComplete = false;

	private void Awake() {
		dialogueTweenAlpha = dialogueGroup.GetComponent<TweenAlpha>();
		dialogueGroup.SetActive(false);

		npcTweenSprite = npcObj.GetComponent<TweenSprite>();

		textLb.gameObject.SetActive(false);
		okBtn.SetActive(false);
		moveBtn.SetActive(false);

		//ok
		okBtnLb.text = MagiStringUtil.GetString(1110020);
		//move
		moveBtnLb.text = MagiStringUtil.GetString(1110021);
	}

	public void OpenDialogue(MissionInfo missionInfo) {
		if(false == gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
		}
		currentMissionInfo	= missionInfo;
		// Started by name with the mission as its argument; StartCoroutine needs the object
		// active, which is ensured above.
		StartCoroutine("DialogueInit", missionInfo);
	}

	private IEnumerator DialogueInit(MissionInfo missionInfo) {
		// Waits while a LoadingSceneManager instance exists and until the NPC sprite has loaded.
		while(null != LoadingSceneManager.Instance || false == npcTweenSprite.CheckLoadComplete) {
			yield return null;
		}
		if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon)) {
			// On the adventure and battle result panels time keeps running at normal speed, and
			// elsewhere in a dungeon it is frozen; GamePause is set in both cases.
			switch(ClientDataManager.Instance.CurrentTopPanel) {
				case ClientDataManager.Panel_Type.Adventure_Result:
				case ClientDataManager.Panel_Type.Battle_Result:
					Time.timeScale	= 1f;
					break;
				default:
					Time.timeScale	= 0.0f;
					break;
			}
			GameManager.Instance.GamePause = true;
		}
        // Achievement targets grow with the square of rank: conditionValue 100, addValue 10, rank
        // 3 and addFactor 0.5 give 100 + round(10 * 4.5) = 145. Other categories use
        // conditionValue alone.
        int clearValue = (MissionTableManager.MissionCategory.Type_Achievement.Equals(missionInfo.missionTable.category)) ? (missionInfo.missionTable.conditionValue+ Mathf.RoundToInt(missionInfo.missionTable.addValue * (missionInfo.rank * missionInfo.rank * missionInfo.missionTable.addFactor))) : missionInfo.missionTable.conditionValue;
                
        // The count, formatted with group separators and no decimals, replaces #@Number@# in the
        // mission text, and that text then replaces #@Title@# in string 1110014.
        textLb.text     = MagiStringUtil.GetReplaceString(1110014, "#@Title@#", MagiStringUtil.GetReplaceString(missionInfo.missionTable.missionString, "#@Number@#", string.Format("{0:n0}", clearValue)));
		// Real time is used because timeScale may be 0 here, which would stall a scaled-time wait.
		float waitEndTime = Time.realtimeSinceStartup + 0.03f;
		while(Time.realtimeSinceStartup < waitEndTime) {
			yield return null;
		}
		if(null != npcTweenSprite) {
			npcTweenSprite.TweenOn();
		}
	}

	public void NpcTweenComplete() {
		dialogueTweenAlpha.gameObject.SetActive(true);
		dialogueTweenAlpha.PlayForward();
	}

	public void TweenComplete() {
		isTweenComplete	= true;
		okBtn.SetActive(true);
		moveBtn.SetActive(true);
		textLb.gameObject.SetActive(true);
	}

	public void OnOk() {
		if(false == isTweenComplete) {
			return;	
		}
		ClosePanel();
	}

	public void OnMove() {
		if(false == isTweenComplete) {
			return;
		}
		LobbySceneScriptManager.Instance.OpenMission(currentMissionInfo.missionTable.category);
		ClosePanel();
	}

	private void ClosePanel() {
		if(false == isTweenComplete) {
			return;	
		}
		dialogueGroup.SetActive(false);
		okBtn.SetActive(false);
		moveBtn.SetActive(false);
		textLb.gameObject.SetActive(false);

		dialogueTweenAlpha.ResetToBeginning();
		if(null != npcTweenSprite) {
			npcTweenSprite.TweenOff();
		}
		// Undoes the dungeon pause set in DialogueInit, always restoring timeScale to 1.
		if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon)) {
			Time.timeScale			= 1f;
			GameManager.Instance.GamePause = false;
		}
		isTweenComplete	= false;
		gameObject.SetActive(false);
	}

	private void OnDestroy() {
		dialogueGroup	= null;
		dialogueTweenAlpha	= null;
		textLb	= null;
		npcObj	= null;
		npcTweenSprite	= null;
		okBtn	= null;
		okBtnLb	= null;
		moveBtn	= null;
		moveBtnLb	= null;
	}
}
