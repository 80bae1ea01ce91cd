using UnityEngine;

/// <summary>
/// Game menu popup opened from the main bar's menu button. Its icons are UIMenuIcons, which
/// refresh their own markers when shown and close this menu after acting.
/// </summary>
public class MenuEvent : MonoBehaviour
{
	public GameObject tweenUIGroup;
	private TweenScale tweenScale;

	public bool MenuActive
	{
		get { return gameObject.activeSelf; }
	}

	void Awake()
	{
		tweenScale = tweenUIGroup.GetComponent<TweenScale>();

		gameObject.SetActive(false);

		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

	public void OpenMenu()
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_GameMenu;

		gameObject.SetActive(true);

		tweenScale.gameObject.SetActive(true);
		tweenScale.PlayForward();
	}

	/// <summary>
	/// Icons call this after every click, also when the menu is not open; a closed menu is left
	/// as it is.
	/// </summary>
	public void CloseMenu()
	{
		if (!gameObject.activeSelf)
			return;

		// The icon may already have opened another popup, which keeps its own popup type.
		if (ClientDataManager.Instance.CurrentPopupPanel.Equals(ClientDataManager.Panel_Type.Panel_GameMenu))
			ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;

		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);
	}

	public void OnCloseBtn()
	{
		CloseMenu();
	}

	void OnDestroy()
	{
		tweenUIGroup = null;
		tweenScale = null;
	}
}
