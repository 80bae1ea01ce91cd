/*
 * Shows a lobby pop-up for one of four events (mission complete, sleep, infinity rank, arena),
 * fills its label and button texts from string-table entries, and fades it in with an NPC sprite.
 * OpenFrame stores the type and starts SetFrame, which waits for loading to end, sets the texts,
 * shows or loads that type's NPC and plays the alpha tween. TweenComplete sets the flag that both
 * OnConfirm and CloseFrame require, so neither does anything until it has run. NPC sprites are
 * loaded once per type and cached by enum value.
 */
using UnityEngine;
using System.Collections;

public class UILobbyDialogue : MonoBehaviour 
{
	/// <summary>
	/// Values from Type_Mission (0) up to Type_Arena (3) double as indices into npcPathArray and
	/// npcSpriteArray.
	/// </summary>
	public enum TypeIndex
	{
		Type_None = -1,
		Type_Mission,
		Type_Sleep,
		Type_Infinity,
		Type_Arena,
		Type_End
	}
	
	public GameObject dialogueGroup;
	TweenAlpha dialogueTweenAlpha;
	public UILabel textLb;

	public GameObject okBtn;
	public UILabel okBtnLb;

	public GameObject closeBtn;
	public UILabel closeBtnLb;

	TypeIndex eTypeIndex = TypeIndex.Type_None;
	/// <summary>
	/// Set by TweenComplete and cleared by CloseFrame, this flag blocks confirm and close while the
	/// dialogue is still fading in.
	/// </summary>
	bool isTweenComplete = false;
	MissionInfo selectMissionInfo;

	/// <summary>
	/// Order must match the enum, because entries are picked by (int)eTypeIndex: Type_Infinity (2)
	/// loads the third path.
	/// </summary>
	string[] npcPathArray = new string[]{"ui/ui_lobby/ui_lobby_dialogue_npc/Roselle_Q","ui/ui_lobby/ui_lobby_dialogue_npc/Natasha_Q","ui/ui_lobby/ui_lobby_dialogue_npc/Leila_Q","ui/ui_lobby/ui_lobby_dialogue_npc/Meilin_Q"};
	TweenSprite[] npcSpriteArray;

	void Awake()
	{
		if(dialogueGroup != null)
		{
			dialogueTweenAlpha = dialogueGroup.GetComponent<TweenAlpha>();
			dialogueGroup.SetActive(false);
		}

		if(textLb != null)
			textLb.gameObject.SetActive(false);

		if(okBtn != null)
			okBtn.SetActive(false);

		if(closeBtn != null)
			closeBtn.SetActive(false);

		// Starts empty and is filled one slot at a time by LoadNpcFrameComplateCB.
		npcSpriteArray = new TweenSprite[npcPathArray.Length];
	}

	public void OpenFrame(TypeIndex typeIndex)
	{
		// The object is activated first because Unity cannot start a coroutine on an inactive
		// GameObject.
		if(!gameObject.activeInHierarchy)
			gameObject.SetActive(true);

		eTypeIndex = typeIndex;

		StartCoroutine("SetFrame");
	}

	IEnumerator SetFrame()
	{
		// Polls once per frame until the loading scene manager instance is gone.
		while(LoadingSceneManager.Instance != null)
			yield return null;

		switch(eTypeIndex)
		{
		case TypeIndex.Type_Mission:
			if (MissionManager.Instance.CheckMissionCompleteEvent(out selectMissionInfo))
			{
				// Achievements scale with rank: conditionValue 10, addValue 5, rank 2, addFactor
				// 0.5 gives 10 + round(5 * 4 * 0.5) = 20. Other categories use conditionValue
				// unchanged.
				int clearValue = selectMissionInfo.missionTable.category.Equals(MissionTableManager.MissionCategory.Type_Achievement) ? selectMissionInfo.missionTable.conditionValue + Mathf.RoundToInt(selectMissionInfo.missionTable.addValue * (selectMissionInfo.rank * selectMissionInfo.rank * selectMissionInfo.missionTable.addFactor)) : selectMissionInfo.missionTable.conditionValue;
				// The clear value, with thousands separators, replaces #@Number@# in the mission
				// text, and the result replaces #@Title@# in string 1110014.
				if(textLb != null)
					textLb.text = MagiStringUtil.GetReplaceString(1110014, "#@Title@#", MagiStringUtil.GetReplaceString(selectMissionInfo.missionTable.missionString, "#@Number@#", string.Format("{0:n0}",clearValue)));
			}

			if(okBtnLb != null)
				okBtnLb.text = MagiStringUtil.GetString(1110021);

			if(closeBtnLb != null)
				closeBtnLb.text = MagiStringUtil.GetString(1110020);
			break;
		case TypeIndex.Type_Sleep:
			SleepTableManager.STable sleepTable = null;
			// If no sleep table is found, the label keeps whatever text it had before.
			if(SleepTableManager.Instance.FindTable(ClientDataManager.Instance.OwnSleepEnter, out sleepTable))
			{
				if(textLb != null)
					textLb.text = MagiStringUtil.GetReplaceString(1140027, "#@Title@#", MagiStringUtil.GetString(sleepTable.nNameStringID));
			}

			if(okBtnLb != null)
				okBtnLb.text = MagiStringUtil.GetString(1110021);

			if(closeBtnLb != null)
				closeBtnLb.text = MagiStringUtil.GetString(1110020);
			break;
		case TypeIndex.Type_Arena:
			if(textLb != null)
				textLb.text = MagiStringUtil.GetString(1120076);

			if(okBtnLb != null)
				okBtnLb.text = MagiStringUtil.GetString(1112027);

			if(closeBtnLb != null)
				closeBtnLb.text = MagiStringUtil.GetString(1110020);
			break;
		case TypeIndex.Type_Infinity:
			InfinityTableManager.STable infinityTable = null;
			if(InfinityTableManager.Instance.FindTableByLevel(ClientDataManager.Instance.OwnRankLevel, out infinityTable))
			{
				if(textLb != null)
					textLb.text = MagiStringUtil.GetReplaceString(1112079, "#@Level@#", infinityTable.floorID.ToString());
			}
			
			if(okBtnLb != null)
				okBtnLb.text = MagiStringUtil.GetString(1110021);
			
			if(closeBtnLb != null)
				closeBtnLb.text = MagiStringUtil.GetString(1110020);

			// Showing the infinity dialogue clears the rank-up flag.
			ClientDataManager.Instance.CheckRankUp = false;
			break;
		}

		yield return new WaitForSeconds(0.03f);

		// A cached sprite is replayed. Otherwise the prefab is loaded, and the type is passed as a
		// callback parameter so the result lands in the right slot.
		if(npcSpriteArray[(int)eTypeIndex] != null)
		{
			npcSpriteArray[(int)eTypeIndex].TweenOn();
		}
		else
		{
			Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadNpcFrameComplateCB);
			PrefabManager.Instance.LoadPrefab(string.Empty, npcPathArray[(int)eTypeIndex].ToLower(), System.Guid.Empty, loadComplateCB, new object[]{eTypeIndex});
		}

		dialogueTweenAlpha.gameObject.SetActive(true);
		dialogueTweenAlpha.PlayForward();
	}
	
	public void TweenComplete()
	{
		isTweenComplete = true;

		if(okBtn != null)
			okBtn.SetActive(true);

		// The arena dialogue has no close button, so the player has to confirm.
		if(closeBtn != null)
			closeBtn.SetActive(!eTypeIndex.Equals(TypeIndex.Type_Arena));

		if(textLb != null)
			textLb.gameObject.SetActive(true);
	}

	public void OnConfirm()
	{
		if(!isTweenComplete)
			return;

		// Input is ignored while a lobby server post is still pending.
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
			return;

		switch(eTypeIndex)
		{
		case TypeIndex.Type_Mission:
			LobbySceneScriptManager.Instance.OpenMission(selectMissionInfo.missionTable.category);
			break;
		case TypeIndex.Type_Infinity:
			// Infinity and sleep open only after the camera fade, via the callback.
			System.Action goToInfinity = delegate
			{
				LobbySceneScriptManager.Instance.OpenInfinity(false);
			};
			LobbySceneScriptManager.Instance.SetCameraFade(goToInfinity);
			break;
		case TypeIndex.Type_Sleep:
			System.Action goToSleep = delegate
			{
				LobbySceneScriptManager.Instance.OpenSleep();
			};
			LobbySceneScriptManager.Instance.SetCameraFade(goToSleep);
			break;
		case TypeIndex.Type_Arena:
			LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendArenaReward();	
			break;
		}

		// Runs after every confirm that gets past the guards above.
		CloseFrame();
	}

	public void CloseFrame()
	{
		if(!isTweenComplete)
			return;

		if(dialogueGroup != null)
			dialogueGroup.SetActive(false);

		if(textLb != null)
			textLb.gameObject.SetActive(false);

		if(okBtn != null)
			okBtn.SetActive(false);

		if(closeBtn != null)
			closeBtn.SetActive(false);

		if(dialogueTweenAlpha != null)
			dialogueTweenAlpha.ResetToBeginning();

		// Hides every cached NPC, not just the current one.
		for(int array = 0; array < npcSpriteArray.Length; array++)
		{
			if(npcSpriteArray[array] != null)
				npcSpriteArray[array].TweenOff();
		}

		isTweenComplete = false;

		// The whole object is deactivated, and OpenFrame reactivates it.
		gameObject.SetActive(false);
	}

	void LoadNpcFrameComplateCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		// The loaded prefab is created as a child of this dialogue.
		GameObject createObj = NGUITools.AddChild(gameObject, go, true, true, true);

		npcSpriteArray[(int)param[0]] = createObj.GetComponent<TweenSprite>();

		StartCoroutine("WaitTween", npcSpriteArray[(int)param[0]]);
	}

	IEnumerator WaitTween(TweenSprite tweenSprite)
	{
		// Waits frame by frame until the sprite reports that it has loaded, then plays it.
		while(!tweenSprite.CheckLoadComplete)
		{
			yield return null;
		}

		tweenSprite.TweenOn();
	}

	void OnDestroy()
	{
		// Clears every reference when the component is destroyed.
		dialogueGroup = null;
		dialogueTweenAlpha = null;
		npcPathArray = null;
		npcSpriteArray = null;
		textLb = null;
		okBtn = null;
		okBtnLb = null;
		closeBtn = null;
		closeBtnLb = null;
	}
}
