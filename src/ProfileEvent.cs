/*
 * Drives the profile-icon popup. Opening marks the popup in ClientDataManager, activates the panel
 * and runs a coroutine that clears the grid and plays the scale tween. TweenComplete asks the
 * lobby server for the profile list. SetIconList builds rows of icons from the default ids plus
 * the ids of max-level book entries, and OnCharacterIconClick keeps the highlighted icon in
 * currentSelectProfile. OnProfileChangeBtn sends that icon's id, and RespProfileChange writes the
 * same icon's id and sprite into ClientDataManager. Closing destroys the rows and rewinds the
 * tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProfileEvent : MonoBehaviour {
	public GameObject tweenUIGroup;
	private TweenScale tweenScale;

	public UILabel titleLb;
	public UILabel helpTextLb;
	public UILabel changeBtnLb;

	public UIScrollView listView;
	public UIScrollBar listScrollbar;
	public UIGrid listGrid;
	public GameObject listItem;
	
	/// <summary>
	/// Flat list of every icon slot across all instantiated rows, in row order; slot i pairs with
	/// the i-th id in SetIconList.
	/// </summary>
	private List<CharacterIcon_Profile> iconGroupList = new List<CharacterIcon_Profile>();
	/// <summary>
	/// The icon last clicked, or the one matched to the owned icon; RespProfileChange reads it, so
	/// it must still point at the requested icon when that method runs.
	/// </summary>
	private CharacterIcon_Profile currentSelectProfile;

    /// <summary>
    /// Set at the end of Awake; SetFrame waits on it before touching the grid or the tween.
    /// </summary>
    private bool isLoadComplete = false;

    private void Awake()
    {
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        titleLb.text		= MagiStringUtil.GetString(1008118);
        helpTextLb.text     = MagiStringUtil.GetString(1008004);
        changeBtnLb.text    = MagiStringUtil.GetString(1008112);

        // Hidden right after setup so the panel only appears through OpenProfile.
        gameObject.SetActive(false);
        isLoadComplete = true;
		LobbySceneScriptManager.Instance.SetPanelLoadComplete	= true;
    }

    public void OpenProfile()
    {
		ClientDataManager.Instance.CurrentPopupPanel	= ClientDataManager.Panel_Type.Panel_Profile;

        gameObject.SetActive(true);
        // StartCoroutine needs an active object, which the line above ensures; the coroutine is
        // started by its name.
        StartCoroutine("SetFrame");
	}

	public void CloseProfile() {
		ClientDataManager.Instance.CurrentPopupPanel	= ClientDataManager.Panel_Type.Panel_None;

		DeleteGridList(listGrid.transform);
		iconGroupList.Clear();

		// Rewinds the scale tween so the next PlayForward in SetFrame starts from the first frame.
		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);
	}

    public void SetActive(bool isSwitch)
    {
        gameObject.SetActive(isSwitch);
    }

	public void OnProfileCloseBtn() {
		CloseProfile();
	}

    public void OnProfileChangeBtn() {
		// Returns while the lobby server reports a post in progress, so repeated clicks send
		// nothing extra.
		if(LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) {
			return;
		}
		
		// Nothing is sent when no icon is highlighted or the highlighted one is already owned.
		if(null == currentSelectProfile || ClientDataManager.Instance.OwnProfileIconNumber.Equals(currentSelectProfile.CheckIconID)) {
			return;	
		}
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendUserProfileChange(currentSelectProfile.CheckIconID);
    } 

    public void OnCharacterIconClick(GameObject obj)
    {
        CharacterIcon_Profile iconGroup = obj.GetComponent<CharacterIcon_Profile>();

        // Clicking the already highlighted icon returns before the sound plays, so SetSelect is
        // not called on it again.
        if (iconGroup == currentSelectProfile)
        {
            return;
        }
		NGUITools.PlaySound(iconGroup.audioClip);

        // SetSelect is called on the previous icon first, then on the new one after the field is
        // swapped.
        if (null != currentSelectProfile)
            currentSelectProfile.SetSelect();
		currentSelectProfile
			= iconGroup;
		currentSelectProfile.SetSelect();
    }

    IEnumerator SetFrame()
    {
        // Awake sets the flag, so this loop normally ends on the first check.
        while (!isLoadComplete)
        {
            yield return null;
        }
        
        // Clears rows left from an earlier opening so SetIconList starts from an empty grid.
        DeleteGridList(listGrid.transform);
        iconGroupList.Clear();

        tweenScale.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }

    public void TweenComplete()
    {
		// This only sends the request; the grid is filled separately by SetIconList.
		LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendProfileList();
    }

    /// <summary>
    /// 프로필아이콘 목록을 셋팅합니다.
    /// </summary>
    public void SetIconList()
    {
		// Starts from the default icon ids, then appends each max-level character code; codes
		// already in the list are skipped, so the appended entries add no duplicates.
		List<int> iconList	= DefaultIconTableManager.Instance.GetDefaultIconIDList();

		List<ClientDataManager.Book_Info> haveCharacterList	= new List<ClientDataManager.Book_Info>();
		if(ClientDataManager.Instance.GetBook_Info_MaxLevel(out haveCharacterList)) {
			for(int i=0; i<haveCharacterList.Count; ++i) {
				if(iconList.Contains(haveCharacterList[i].nMonCode)) {
					continue;	
				}
				iconList.Add(haveCharacterList[i].nMonCode);
			}
		}

		GameObject gridItem			= null;
		List<CharacterIcon_Profile> iconGroup	= null;
		// The row count is the id count divided by the slots in one row template, plus one: 12 ids
		// with 5 slots per row give 12/5+1 = 3 rows and 15 slots.
		for(int i=0; i<iconList.Count/ listItem.GetComponent<PlayerItemList>().GetProfileItemList.Count + 1; ++i) {
			gridItem		= NGUITools.AddChild(listGrid.gameObject, listItem);
			PlayerItemList item	= gridItem.GetComponent<PlayerItemList>();
			iconGroup		= item.GetProfileItemList;

			iconGroupList.AddRange(iconGroup);
		}

		CharacterTableManager.CTable characterTable	= null;
		// Slots past the id count are skipped and stay as the template left them. Ids with no
		// character table entry are also skipped, which leaves that slot unfilled, so slot i still
		// matches iconList[i].
		for(int i=0; i<iconGroupList.Count; ++i) {
			if(iconList.Count <= i) {
				continue;	
			}
			if(false == CharacterTableManager.Instance.FindTable(iconList[i], out characterTable)) {
				continue;	
			}
			iconGroupList[i].iconSp.spriteName		= characterTable.IconName;
			iconGroupList[i].CheckIconID			= iconList[i];

			iconGroupList[i].gameObject.GetComponent<UIEventListener>().onClick	+= OnCharacterIconClick;
			iconGroupList[i].characterGroup.SetActive(true);
		}

        // Pre-highlights the slot that holds the currently owned icon id; if no slot matches,
        // nothing is highlighted and the change button does nothing until an icon is clicked.
        currentSelectProfile = iconGroupList.Find(a =>
        {
            return a.CheckIconID.Equals(ClientDataManager.Instance.OwnProfileIconNumber);
        });
		if(null != currentSelectProfile) {
			currentSelectProfile.SetSelect();
		}

        ResetListPos(listScrollbar, listGrid, listView);
        // Hides the lobby wait-loading frame once the grid is built.
        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    private void DeleteGridList(Transform grid)
    {
        int childCount = grid.childCount;
        if (childCount <= 0)
        {
            return;
        }

        // Walks the children from last to first, so if destroying detaches a child, the lower
        // indices still point at the right objects.
        for (int i = childCount - 1; i >= 0; --i)
        {
            Transform child = grid.GetChild(i);
            if (null == child)
            {
                continue;
            }
            NGUITools.Destroy(child.gameObject);
        }
    }

    private void ResetListPos(UIScrollBar scroll, UIGrid grid, UIScrollView view)
    {
        // Zeroes any SpringPanel target so a running spring glides to the origin instead of to the
        // old scroll offset.
        SpringPanel sp = view.GetComponent<SpringPanel>();
        if (sp)
        {
            Vector3 target = sp.target;
            target.Set(0, 0, 0);
            sp.target = target;
        }

        scroll.value = 0;
        grid.Reposition();
        view.UpdatePosition();
    }

	public void RespProfileChange() {
		// Commits the highlighted icon's id and sprite name as the owned icon; the main bar
		// refresh then shows it.
		ClientDataManager.Instance.OwnProfileIconNumber	= currentSelectProfile.CheckIconID;
		ClientDataManager.Instance.OwnIcon				= currentSelectProfile.iconSp.spriteName;
		
		LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
		LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
	}

	private void OnDestroy() {
		tweenUIGroup	= null;
		tweenScale		= null;

		titleLb			= null;
		helpTextLb		= null;
		changeBtnLb		= null;

		listView		= null;
		listScrollbar	= null;
		listGrid		= null;
		listItem		= null;

		currentSelectProfile	= null;
		iconGroupList			= null;
	}
}
