/*
 * Popup that reveals rewards one by one. OpenFrame copies the rewards, shows the first and plays
 * the scale tween, and TweenComplete then spawns the reward effect under the current scene's root.
 * Each CloseFrame call shows the next reward with a fresh effect until the list is used up. The
 * last call notifies the scene's reward box and panel handlers, removes the effect, rewinds the
 * tween and hides the popup; when it was opened with isSwitch, it also shows a warning message.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRewardTokenInfo : MonoBehaviour
{

	public GameObject tweenGroup;
	private TweenScale tweenScale;

	public UILabel titleLb;
	public UILabel confirmBtnLb;
	public UICharacterIcon uiCharacterIcon;
	public UIGearIcon uiGearIcon;
	public UIGoodsIcon uiGoodsIcon;

	public GameObject rewardEffect;

	/// <summary>
	/// Index of the next reward to show; SetRewardIcon increments it after each display, so it
	/// equals the number already shown.
	/// </summary>
	private int rewardCount;
	private GameObject createEffect;
	private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();

	/// <summary>
	/// Set from isSwitch on open; when true, the final close shows a warning message box.
	/// </summary>
	private bool isOnMail;

	private void Awake()
	{
		tweenScale = tweenGroup.GetComponent<TweenScale>();

		titleLb.text = MagiStringUtil.GetString(10003003);
		confirmBtnLb.text = MagiStringUtil.GetString(1000128);

		uiCharacterIcon.gameObject.SetActive(false);
		uiGearIcon.gameObject.SetActive(false);
		uiGoodsIcon.gameObject.SetActive(false);

		// Starts hidden with all icons off; OpenFrame activates it.
		gameObject.SetActive(false);
	}

	public void OpenFrame(List<RewardKeyPair> list, bool isSwitch = false)
	{
		// An empty list is ignored, leaving the popup as it is.
		if (list.Count.Equals(0))
		{
			return;
		}

		gameObject.SetActive(true);
		rewardList.Clear();
		rewardList.AddRange(list);
		rewardCount = 0;
		SetRewardIcon(list[rewardCount]);

		isOnMail = isSwitch;

		tweenScale.PlayForward();
	}

	/// <summary>
	/// Single-reward variant: the pair is wrapped in the list, so the next CloseFrame finishes.
	/// </summary>
	public void OpenFrame(RewardKeyPair pair, bool isSwitch = false)
	{
		gameObject.SetActive(true);
		rewardList.Clear();
		rewardList.Add(pair);
		rewardCount = 0;
		SetRewardIcon(rewardList[rewardCount]);

		isOnMail = isSwitch;

		tweenScale.PlayForward();
	}

	private void SetRewardIcon(RewardKeyPair pair)
	{
		// All three icons are hidden first, so only the one matching the reward type ends up
		// visible.
		uiCharacterIcon.gameObject.SetActive(false);
		uiGearIcon.gameObject.SetActive(false);
		uiGoodsIcon.gameObject.SetActive(false);

		switch (pair.type)
		{
			case "Character":
				uiCharacterIcon.gameObject.SetActive(true);
				CharacterTableManager.CTable character;
				if (CharacterTableManager.Instance.FindTable(pair.code, out character))
				{
					uiCharacterIcon.SetItem(character, 1);
				}

				// Characters of grade 5 or higher, and likewise items, are reported through
				// ChatManager.SendGetItem with the reward code.
				if (character.grade >= 5)
				{
					ChatManager.Instance.SendGetItem(pair.code);
				}

				break;
			case "Item":
				uiGearIcon.gameObject.SetActive(true);
				ItemTableManager.STable item;
				if (ItemTableManager.Instance.FindTable(pair.code, out item))
				{
					uiGearIcon.SetItem(item);
				}

				if (item.grade >= 5)
				{
					ChatManager.Instance.SendGetItem(pair.code);
				}

				break;
			case "Goods":
				uiGoodsIcon.gameObject.SetActive(true);
				uiGoodsIcon.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)pair.code),
					GoodsManager.Instance.GetRewardGoodsValueText((ItemType)pair.code, pair.count),
					false);
				break;
		}

		rewardCount += 1;
	}

	public void CloseFrame()
	{
		// Example with three rewards: opening shows index 0 and the count becomes 1. The next two
		// closes show indices 1 and 2. The third close finds that 3 is not below 3 and finishes.
		if (rewardCount < rewardList.Count)
		{
			if (createEffect != null)
			{
				Destroy(createEffect);
			}

			if (rewardEffect != null)
			{
				// The effect is parented to the lobby root in Lobby mode and to the dungeon root
				// otherwise.
				createEffect = NGUITools.AddChild(
					ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby) ? LobbySceneScriptManager.Instance.m_Root : DungeonSceneScriptManager.Instance.m_Root,
					rewardEffect,
					true);
			}

			SetRewardIcon(rewardList[rewardCount]);
			return;
		}

		// All rewards have been shown: the current scene's reward box is closed and the handler
		// for the current top panel is told the rewards are done. For Battle_Result, only
		// expedition mode is notified.
		switch (ClientDataManager.Instance.SelectSceneMode)
		{
			case ClientDataManager.SceneMode.Lobby:
				if (LobbySceneScriptManager.Instance.m_RewardBoxEffect != null)
				{
					LobbySceneScriptManager.Instance.m_RewardBoxEffect.CloseFrame();
				}

				switch (ClientDataManager.Instance.CurrentTopPanel)
				{
					case ClientDataManager.Panel_Type.Panel_Sleep:
						LobbySceneScriptManager.Instance.m_SleepEvent.CloseReward();
						break;
					case ClientDataManager.Panel_Type.Panel_Character:
						LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();
						break;
				}
				LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
				break;
			case ClientDataManager.SceneMode.Dungeon:
				if (DungeonSceneScriptManager.Instance.m_RewardBoxEffect != null)
				{
					DungeonSceneScriptManager.Instance.m_RewardBoxEffect.CloseFrame();
				}

				switch (ClientDataManager.Instance.CurrentTopPanel)
				{
					case ClientDataManager.Panel_Type.Adventure_Result:
						DungeonSceneScriptManager.Instance.m_AdventureResultEvent.RewardComplete();
						break;
					case ClientDataManager.Panel_Type.Battle_Result:
						if (ClientDataManager.Instance.SelectGameMode.Equals(ClientDataManager.GameMode.ExpeditionMode))
						{
							DungeonSceneScriptManager.Instance.m_ExpeditionResultEvent.RewardComplete();
						}
						break;
				}
				break;
		}

		if (createEffect != null)
		{
			Destroy(createEffect);
		}

		// Rewinding the tween lets the next OpenFrame play the scale-in from its start.
		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);

		if (isOnMail)
		{
			switch (ClientDataManager.Instance.SelectSceneMode)
			{
				case ClientDataManager.SceneMode.Lobby:
					LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(
						MagiStringUtil.GetString(10004001));
					break;
				case ClientDataManager.SceneMode.Dungeon:
					DungeonSceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(
						MagiStringUtil.GetString(10004001));
					break;
			}
		}
	}

	public void TweenComplete()
	{
		if (rewardEffect != null)
		{
			createEffect = NGUITools.AddChild(
				ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby) ? LobbySceneScriptManager.Instance.m_Root : DungeonSceneScriptManager.Instance.m_Root,
				rewardEffect,
				true);
		}
	}

	private void OnDestroy()
	{
		tweenGroup = null;
		tweenScale = null;
		titleLb = null;
		confirmBtnLb = null;
		uiCharacterIcon = null;
		uiGearIcon = null;
		uiGoodsIcon = null;
		rewardEffect = null;
		rewardList = null;
		createEffect = null;
	}
}
