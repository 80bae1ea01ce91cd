/*
 * Fills and drives the detail panel beside the lobby menu. Init records the chosen icon and shows
 * the one sub-group that belongs to it: Adventure and Infinity share the adventure group, Arena
 * and Expedition share the arena group, and Sleep has its own. It then fills that group and hides
 * the whole frame when the mode is locked or its data is missing. OnMenuEnter turns the recorded
 * icon into the matching action: a server request through the lobby server, or a camera fade that
 * opens a screen. It also clears tutorial select steps along the way.
 */
using UnityEngine;

public class SideMenuFrame : MonoBehaviour 
{
	/// <summary>
	/// Set by each Init and read by OnMenuEnter, so entering acts on the icon that was initialised
	/// last.
	/// </summary>
	EIcon currentSelectMenu = EIcon.Type_None;
	public UILabel titleLb;
	public UISideAdventure adventureGroup;
	public UISideArena arenaGroup;
	public UISideSleep sleepGroup;

	void ClearMenu(EIcon eIcon)
	{
		// For an icon with no case, such as EventDungeonSelect, all three groups are switched off.
		adventureGroup.SetActive(eIcon.Equals(EIcon.Type_Adventure)||eIcon.Equals(EIcon.Type_Infinity));
		arenaGroup.SetActive(eIcon.Equals(EIcon.Type_Arena)||eIcon.Equals(EIcon.Type_Expedition));
		sleepGroup.SetActive(eIcon.Equals(EIcon.Type_Sleep));
	}

	public void SetActive(bool isSwitch)
	{
		// Only calls SetActive when the state actually changes.
		if (!gameObject.activeSelf.Equals(isSwitch))
		{
			gameObject.SetActive(isSwitch);
		}
	}

	/// <summary>
	/// isActive arrives as "not locked" from LobbyMenuFrame.SetMenu.
	/// </summary>
	public void Init(EIcon eIcon, bool isActive = true)
	{
		currentSelectMenu = eIcon;
		ClearMenu(eIcon);
		switch (eIcon)
		{
		case EIcon.Type_Adventure:
			titleLb.text = MagiStringUtil.GetString(1004013);
			adventureGroup.SetAdventureMenu();
			break;
		case EIcon.Type_Expedition:
			titleLb.text = MagiStringUtil.GetString(1004018);
			// The group setup runs only when the mode is unlocked, and its result decides
			// visibility. For example, an unlocked Expedition whose step does not exist hides the
			// frame.
			isActive = isActive ? arenaGroup.SetExpeditionMenu() : isActive;
			break;
		case EIcon.Type_Arena:
			titleLb.text = MagiStringUtil.GetString(1004014);
			arenaGroup.SetArenaMenu();
			break;
		case EIcon.Type_Infinity:
			titleLb.text = MagiStringUtil.GetString(1004013);
			isActive = isActive ? adventureGroup.SetInfinityMenu() : isActive;
			break;
		case EIcon.Type_Sleep:
			titleLb.text = MagiStringUtil.GetString(1004016);
			sleepGroup.SetMenu();
			break;
		case EIcon.Type_EventDungeonSelect:
			// Event dungeon selection never shows the side frame.
			isActive = false;
			break;

		}
		SetActive(isActive);
	}

	public void OnMenuEnter()
	{
		switch (currentSelectMenu)
		{
		case EIcon.Type_Adventure:
			if (TutorialManager.Instance.CheckTutorialProgress)
				TutorialManager.Instance.ClearSelectEventSequence();

			ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.NormalMode;
			System.Action goToGameReady = delegate
			{
				LobbySceneScriptManager.Instance.OpenGameReady(false);
			};
			LobbySceneScriptManager.Instance.SetCameraFade(goToGameReady);
			break;
		case EIcon.Type_Expedition:
			// Ignored while a lobby server post is still pending, so repeated taps send no second
			// request.
			if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
				return;

			if (ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Expedition))
			{
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1010103));
				return;
			}

			if (TutorialManager.Instance.CheckTutorialProgress)
				TutorialManager.Instance.ClearSelectEventSequence();

			ExpeditionTableManager.CTable selTable = null;
			// If the selected expedition level has no table entry, nothing happens. Stage entries
			// go through the server check; other categories fade straight to the expedition
			// screen.
			if (ExpeditionTableManager.Instance.FindTableByID(ClientDataManager.Instance.SelectedExpeditionStageLv, out selTable))
			{
				if (selTable.category.Equals(ExpeditionTableManager.Category.Type_Stage))
				{
					LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionCheck(true);
				}
				else
				{
					System.Action goToExpedition = delegate
					{
						LobbySceneScriptManager.Instance.OpenExpedition(false);
					};
					LobbySceneScriptManager.Instance.SetCameraFade(goToExpedition);
				}
			}
			break;
		case EIcon.Type_Arena:
			if (ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Arena))
			{
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1120064));
				return;
			}

			if (TutorialManager.Instance.CheckTutorialProgress)
				TutorialManager.Instance.ClearSelectEventSequence();

			LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendArenaInfo(true);		
			break;
		case EIcon.Type_Infinity:
			if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
				return;

			InfinityTableManager.STable infinityTable = null;
			// Stops here if the current floor has no table entry; otherwise the floor's stage
			// becomes the selected stage before anything else.
			if (!InfinityTableManager.Instance.FindTable(ClientDataManager.Instance.InfinityFloor, out infinityTable))
				return;

			ClientDataManager.Instance.SelectedStage = infinityTable.stageID;

			if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
				TutorialManager.Instance.ClearSelectEventSequence();

			// For example, with openLevel 20 and rank 15 the floor is not open. The game mode is
			// left unchanged and the player is faded to the infinity screen instead of a server
			// request. When open, the argument passed is this same comparison, so it is true.
			bool openInfinity = infinityTable.openLevel <= ClientDataManager.Instance.OwnRankLevel;
			if (openInfinity)
			{
				ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.InfinityMode;
				LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendInfinityInfo(infinityTable.openLevel <= ClientDataManager.Instance.OwnRankLevel);
			}
			else
			{
				System.Action goToInfinity = delegate
				{
					LobbySceneScriptManager.Instance.OpenInfinity(false);
				};
				LobbySceneScriptManager.Instance.SetCameraFade(goToInfinity);
			}
			break;
		case EIcon.Type_Sleep:
			if (TutorialManager.Instance.CheckTutorialProgress)
				TutorialManager.Instance.ClearSelectEventSequence();

			System.Action goToSleep = delegate
			{
				LobbySceneScriptManager.Instance.OpenSleep();
			};
			LobbySceneScriptManager.Instance.SetCameraFade(goToSleep);
			break;
		}
	}
		
	void OnDestroy()
	{
		titleLb = null;
		// The groups are plain serialized classes and not components, so their OnDestroy runs only
		// through this call.
		adventureGroup.OnDestroy();
		adventureGroup = null;
		arenaGroup.OnDestroy();
		arenaGroup = null;
		sleepGroup.OnDestroy();
		sleepGroup = null;
	}
}
