using UnityEngine;

/// <summary>
/// Common message box of the lobby and dungeon scenes. A warning has one confirm button. A
/// confirm message carries a Type, and its OK button runs that type's follow-up (open the shop,
/// send the friend request, and so on) with the params given to SetConfirmMessage.
/// </summary>
public class MessageBoxEvent : MonoBehaviour
{
	/// <summary>
	/// What the OK button does. Type_None and Type_Normal only close the box.
	/// </summary>
	public enum Type
	{
		Type_None = -1,
		Type_Normal,
		Type_Default_Restart,
		Type_Logout_Check,

		Type_Gold_Lack,
		Type_Cash_Lack,
		Type_Sword_Lack,
		Type_Arena_Ticket_Lack,
		Type_Character_Inv_Lack,
		Type_Gear_Inv_Lack,

		Type_Friend_GameFriend_Delete,
		Type_Friend_RecommendFriend_Accept,
		Type_Friend_RecommendFriend_Reject,
		Type_Friend_RecommendFriend_Request,

		Type_Expedition_Need_Class,
		Type_Expedition_Reset,
		Type_Expedition_Shop_Reset,

		Type_PowerUp_Check_Team,
		Type_Rebirth_Check,
		Type_Skill_Up_Need_Essence,

		Type_AutoLoop_Cancel,
	}

	public enum MessageBoxType
	{
		Type_Confirm,
		Type_Ok_Cancel,
	}

	public GameObject tweenUIGroup;
	private TweenScale tweenScale;

	public UILabel messageLb;

	public GameObject okCancelBtnGroup;
	public UILabel okBtnLb;
	public UILabel cancelBtnLb;

	public GameObject confirmBtnGroup;
	public UILabel confirmBtnLb;

	private Type currentType = Type.Type_None;
	private object[] paramArray;

	void Awake()
	{
		tweenScale = tweenUIGroup.GetComponent<TweenScale>();

		okBtnLb.text = MagiStringUtil.GetString(1000128);
		cancelBtnLb.text = MagiStringUtil.GetString(1000129);
		confirmBtnLb.text = MagiStringUtil.GetString(1000128);

		// The box starts hidden and is shown by the Set methods.
		gameObject.SetActive(false);
	}

	public void SetWarningMessage(string message)
	{
		SetConfirmMessage(Type.Type_None, message, MessageBoxType.Type_Confirm);
	}

	/// <summary>
	/// A new message replaces the one shown. param is kept until the box closes and read by the
	/// OK follow-up of the type.
	/// </summary>
	public void SetConfirmMessage(Type type, string message, MessageBoxType boxType, params object[] param)
	{
		currentType = type;
		paramArray = param;

		messageLb.text = message;

		okCancelBtnGroup.SetActive(boxType.Equals(MessageBoxType.Type_Ok_Cancel));
		confirmBtnGroup.SetActive(boxType.Equals(MessageBoxType.Type_Confirm));

		gameObject.SetActive(true);
		tweenScale.gameObject.SetActive(true);
		tweenScale.ResetToBeginning();
		tweenScale.PlayForward();
	}

	public void ClosePanel()
	{
		currentType = Type.Type_None;
		paramArray = null;

		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Wired to both the OK and the confirm button. The box closes before the follow-up runs, so
	/// a follow-up may open the box again.
	/// </summary>
	public void OnOk()
	{
		Type type = currentType;
		object[] param = paramArray;

		// The restart coroutine runs on this object, so the box stays open until the scene goes.
		if (type.Equals(Type.Type_Default_Restart))
		{
			StartCoroutine(ClientManager.Instance.LoadStartScene());
			return;
		}

		ClosePanel();

		switch (type)
		{
		case Type.Type_Logout_Check:
			LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendLogout(true);
			break;
		case Type.Type_Gold_Lack:
			OpenShop(ShopCategory.Type_Gold);
			break;
		case Type.Type_Cash_Lack:
			OpenShop(ShopCategory.Type_Cash);
			break;
		// Arena tickets are not sold apart; the sword shop is the nearest.
		case Type.Type_Sword_Lack:
		case Type.Type_Arena_Ticket_Lack:
			OpenShop(ShopCategory.Type_Sword);
			break;
		// Room is made by selling in the character manager, where gear is managed too.
		case Type.Type_Character_Inv_Lack:
		case Type.Type_Gear_Inv_Lack:
			OpenCharacterManager();
			break;
		case Type.Type_Friend_GameFriend_Delete:
			LobbySceneScriptManager.Instance.m_FriendEvent.SendFriendDelete();
			break;
		case Type.Type_Friend_RecommendFriend_Accept:
			LobbySceneScriptManager.Instance.m_FriendEvent.SendAcceptFriend();
			break;
		case Type.Type_Friend_RecommendFriend_Reject:
			LobbySceneScriptManager.Instance.m_FriendEvent.SendRefusalFriend();
			break;
		case Type.Type_Friend_RecommendFriend_Request:
			LobbySceneScriptManager.Instance.m_FriendEvent.SendFriendRequest();
			break;
		// The class comes from arena points, so the arena is opened.
		case Type.Type_Expedition_Need_Class:
		{
			System.Action action = () =>
			{
				LobbySceneScriptManager.Instance.OpenArena(false);
			};
			LobbySceneScriptManager.Instance.SetCameraFade(action);
		}
			break;
		case Type.Type_Expedition_Reset:
			LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionReset();
			break;
		case Type.Type_Expedition_Shop_Reset:
			LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendExpeditionShopReset();
			break;
		// param[0] is the clicked UICharacterIcon.
		case Type.Type_PowerUp_Check_Team:
			LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterPowerUpFrame.OnAddPlayerGroup((UICharacterIcon)param[0]);
			break;
		case Type.Type_Rebirth_Check:
			LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame.StartRebirth();
			break;
		// param is { monID, 1-based skill slot }.
		case Type.Type_Skill_Up_Need_Essence:
			LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterSkillUp((int)param[0], (int)param[1]);
			break;
		case Type.Type_AutoLoop_Cancel:
			DungeonSceneScriptManager.Instance.m_AutoLoopFrame.ReleaseAutoLoop();
			break;
		}
	}

	public void OnCancel()
	{
		ClosePanel();
	}

	/// <summary>
	/// A popup over the screen (mail, mission…) is closed first; the shop opens behind a fade.
	/// </summary>
	private void OpenShop(ShopCategory category)
	{
		ClientDataManager.Instance.ClosePopupPanel();
		LobbySceneScriptManager.Instance.OpenShop(category);
	}

	private void OpenCharacterManager()
	{
		ClientDataManager.Instance.ClosePopupPanel();

		MagiUtil.CameraFadeCB fadeCB = LobbySceneScriptManager.Instance.OpenCharacterManager;
		LobbySceneScriptManager.Instance.SetCameraFade(fadeCB);
	}

	void OnDestroy()
	{
		tweenUIGroup = null;
		tweenScale = null;
		messageLb = null;
		okCancelBtnGroup = null;
		okBtnLb = null;
		cancelBtnLb = null;
		confirmBtnGroup = null;
		confirmBtnLb = null;
		paramArray = null;
	}
}
