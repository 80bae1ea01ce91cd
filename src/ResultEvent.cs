/*
 * Shows and hides a result popup built from the resultFrame prefab. OpenFrame hides the current
 * panel and the main bar, sets the frame up in shop or default mode, then hands it one result code
 * or a list of them. CloseFrame undoes this, resumes a pending tutorial check and reopens a mail
 * or mission popup if that was the current popup panel. The frame instance is created once in
 * Awake and reused for every open.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultEvent : MonoBehaviour
{
    public GameObject resultFrame;
    UIResultFrame uiResultFrame;
    public GameObject altarObj;
	public UISprite backGroundSp;

    void Awake()
    {
        // The prefab copy is parented under this object, so hiding this object with
        // SetActive(false) also hides the frame.
        GameObject obj = Instantiate(resultFrame) as GameObject;
        obj.transform.parent = gameObject.transform;
        uiResultFrame = obj.GetComponent<UIResultFrame>();
        gameObject.SetActive(false);
    }
    
    public void OpenFrame(int resultCode, bool isSummon = false)
    {
        ClientDataManager.Instance.SetActiveCurrentPanel(false);

        LobbySceneScriptManager.Instance.m_MainBarEvent.CloseMainBar();
        // The frame is put into shop or default mode before it receives the code, so its init runs
        // first.
        if (isSummon)
        {
			uiResultFrame.ShopInit();
        }
        else
        {
			uiResultFrame.DefaultInit();
        }
        gameObject.SetActive(true);
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
        uiResultFrame.OpenFrame(resultCode);
    }

    public void OpenFrame(List<int> resultCodeList, bool isShop = false)
    {
        ClientDataManager.Instance.SetActiveCurrentPanel(false);

        LobbySceneScriptManager.Instance.m_MainBarEvent.CloseMainBar();
        if (isShop)
        {
			uiResultFrame.ShopInit();
        }
        else
        {
			uiResultFrame.DefaultInit();
        }
        gameObject.SetActive(true);
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
        uiResultFrame.OpenFrame(resultCodeList);
    }
    
    public void CloseFrame()
    {
        uiResultFrame.CloseFrame();
        gameObject.SetActive(false);

        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.CheckTutorial();
        }

		// The main bar is reopened with true for any top panel other than the lobby, and with
		// false on the lobby.
		LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(!ClientDataManager.Instance.CurrentTopPanel.Equals(ClientDataManager.Panel_Type.Panel_Lobby), ItemType.Type_None);
        ClientDataManager.Instance.SetActiveCurrentPanel(true);

        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);

        // Only mail and mission popups are shown again here; any other CurrentPopupPanel value
        // leaves popups as they are.
        switch (ClientDataManager.Instance.CurrentPopupPanel)
        {
            case ClientDataManager.Panel_Type.Panel_Mail:
                LobbySceneScriptManager.Instance.m_MailEvent.SetActive(true);
                break;
            case ClientDataManager.Panel_Type.Panel_Mission:
                LobbySceneScriptManager.Instance.m_MissionEvent.SetActive(true);
                break;
        }
    }

	public void SetButtonGroup(bool isSwitch)
	{
		uiResultFrame.buttonGroup.SetActive(isSwitch);
	}
	
	public void OnResultFrameButton(bool isMore)
	{
        if (isMore)
        {
			uiResultFrame.OnMoreBtn();
        }
        else
        {
            uiResultFrame.OnOkBtn();
        }
    }
	
	public void SetBotGroup(bool isSwitch, CharacterType type = CharacterType.MAGIC)
	{
		altarObj.SetActive(isSwitch);
		
		// The sprite name is built from the enum's integer value plus one, so a CharacterType
		// whose value is 0 gives summons_1.
		string spriteName = string.Format("summons_{0}", ((int)type + 1).ToString());
		backGroundSp.spriteName = spriteName;
	}

    void OnDestroy()
    {
        resultFrame = null;
        uiResultFrame = null;
        altarObj = null;
		backGroundSp = null;
    }
}
