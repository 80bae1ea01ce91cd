/*
 * Fills one row of the friends screen for one of three cases: an existing friend, a recommended
 * player, or a pending request to accept. Each setup method writes the icon, rank and name, hooks
 * the row's buttons to handlers on the lobby's friend event object, and stores the friend data in
 * a property the handlers can read back from the row. For an existing friend it also turns the
 * last login time into relative-time text and, while a point-send cooldown runs, hides the send
 * button and shows the time left.
 */
using UnityEngine;

public class MyFriendListItem : MonoBehaviour {

    public UISprite iconSp;
    public UISprite newSp;
    public UILabel levelLb;
    public UILabel nameLb;

    public UILabel lastConnectTextLb;

    public UIEventListener actionBtn;
    public UILabel actionBtnLb;

    public UILabel timeTitleLb;
    public UILabel timeLb;

    public UIEventListener rejectBtn;
    public UILabel rejectBtnLb;

    /// <summary>
    /// Mirrors whether the send-point button is shown; read through ActionBtnEnable.
    /// </summary>
    private bool isAction = true;

    private ClientDataManager.Game_Friend_Info friendInfo;
    public ClientDataManager.Game_Friend_Info ItemFriendInfo
    {
        set
        {
            friendInfo = value;
        }

        get
        {
            return friendInfo;
        }
    }
    private ClientDataManager.Recommend_Friend_Info recommendFriendInfo;
    public ClientDataManager.Recommend_Friend_Info ItemRecommendFriendInfo
    {
        set
        {
            recommendFriendInfo = value;
        }

        get
        {
            return recommendFriendInfo;
        }
    }

    public bool ActionBtnEnable
    {
        get
        {
            return isAction;
        }
    }

    /// <summary>
    /// isSwitch true shows the send button and false hides it; szLb goes to the time label, so an
    /// empty string clears it.
    /// </summary>
    public void SetFriendPointBtnInit(bool isSwitch, string szLb)
    {
        isAction = isSwitch;
        actionBtn.gameObject.SetActive(isSwitch);
        timeLb.text = szLb;
    }

    public void SetMyFriendListItem(ClientDataManager.Game_Friend_Info friendInfo)
    {
        iconSp.spriteName = friendInfo.wszIconName;
        levelLb.text = friendInfo.nAccountRank.ToString();
        nameLb.text = friendInfo.wszName;

        // 신규 친구 체크.
        newSp.gameObject.SetActive(ClientDataManager.Instance.CheckGameFriendListNew(friendInfo));

        // Both times are local; whole days choose the branch, e.g. 2 hours 30 minutes gives Days 0
        // and TotalMinutes 150, so the hours text is built with 2.
        System.TimeSpan interval = System.DateTime.Now - friendInfo.lastLoginTime;
        if(interval.Days.Equals(0))
        {
            // 1분 이하
            if (interval.TotalMinutes <= 1)
            {
                lastConnectTextLb.text = MagiStringUtil.GetString(1109039);
            }
            // 60분 이하
            else if(interval.TotalMinutes <= 60)
            {
                // Between one and sixty minutes the Minutes component is shown, e.g. 45 minutes
                // shows 45.
                lastConnectTextLb.text = MagiStringUtil.GetReplaceString(1109048, "#@Time@#", interval.Minutes.ToString());
            }
            else
            {
                lastConnectTextLb.text = MagiStringUtil.GetReplaceString(1109049, "#@Time@#", interval.Hours.ToString());
            }
        }
        // 30일 미만
        else if(interval.Days < 30)
        {
            // One to 29 days show the day count; 30 days or more fall through to a fixed text.
            lastConnectTextLb.text = MagiStringUtil.GetReplaceString(1109050, "#@Time@#", interval.Days.ToString());
        }
        else
        {
            lastConnectTextLb.text = MagiStringUtil.GetString(1109041);
        }

        // 포인트 보내기.
        actionBtn.onClick += LobbySceneScriptManager.Instance.m_FriendEvent.OnSendFriendPointBtn;
        actionBtnLb.text = MagiStringUtil.GetString(1109031);
        
        // 포인트 보냈는지 체크.
        if (friendInfo.sendPointTime > System.DateTime.Now)
        {
            string szLb = string.Empty;

            // A sendPointTime in the future marks the end of the send-point cooldown; the time
            // left shows as hours and minutes when at least one hour remains, e.g. 3 and 15, and
            // as minutes alone otherwise, e.g. 45.
            System.TimeSpan interval_end = friendInfo.sendPointTime - System.DateTime.Now;

            if(interval_end.Hours > 0)
            {
                szLb = MagiStringUtil.GetReplaceString(1110026, "#@Hour@#", interval_end.Hours.ToString(), "#@Min@#", interval_end.Minutes.ToString());
            }
            else
            {
                szLb = MagiStringUtil.GetReplaceString(1110028, "#@Min@#", interval_end.Minutes.ToString());
            }
            
            SetFriendPointBtnInit(false, szLb);
        }
        else
        {
            SetFriendPointBtnInit(true, string.Empty);
        }

        // 삭제.
        rejectBtn.onClick += LobbySceneScriptManager.Instance.m_FriendEvent.OnSendFriendDeleteBtn;
        rejectBtnLb.text = MagiStringUtil.GetString(1109035);

        // Stored after the buttons are wired so the click handlers can find this friend through
        // ItemFriendInfo.
        ItemFriendInfo = friendInfo;

        // 포인트 보낸 시간 표시.
        timeTitleLb.text = MagiStringUtil.GetString(1109058);
    }

    public void SetRecommendFriendListItem(ClientDataManager.Recommend_Friend_Info friendInfo)
    {
        iconSp.spriteName = friendInfo.wszIconName;
        levelLb.text = friendInfo.nAccountRank.ToString();
        nameLb.text = friendInfo.wszName;
        // Recommended players never show the new marker and get only a friend-request button;
        // rejectBtn is not wired here.
        newSp.gameObject.SetActive(false);

        // 친구 요청
        actionBtn.onClick += LobbySceneScriptManager.Instance.m_FriendEvent.OnFriendRequestBtn;
        actionBtnLb.text = MagiStringUtil.GetString(1109016);

        ItemRecommendFriendInfo = friendInfo;
    }

    public void SetAcceptFriendListItem(ClientDataManager.Recommend_Friend_Info friendInfo)
    {
        iconSp.spriteName = friendInfo.wszIconName;
        levelLb.text = friendInfo.nAccountRank.ToString();
        nameLb.text = friendInfo.wszName;
        // Accept-wait rows show the new marker when the client data reports the request as new,
        // and keep their data in ItemRecommendFriendInfo rather than ItemFriendInfo.
        newSp.gameObject.SetActive(ClientDataManager.Instance.CheckAcceptWaitListNew(friendInfo));

        // 승락
        actionBtn.onClick += LobbySceneScriptManager.Instance.m_FriendEvent.OnSendFriendAcceptBtn;
        actionBtnLb.text = MagiStringUtil.GetString(1109017);

        // 거절
        rejectBtn.onClick += LobbySceneScriptManager.Instance.m_FriendEvent.OnSendFriendRejectBtn;
        rejectBtnLb.text = MagiStringUtil.GetString(1109036);

        ItemRecommendFriendInfo = friendInfo;
    }

    void OnDestroy()
    {
        // Clears references to the row's UI components when it is destroyed.
        iconSp = null;
        newSp = null;
        levelLb = null;
        nameLb = null;

        lastConnectTextLb = null;

        actionBtn = null;
        actionBtnLb = null;

        timeTitleLb = null;
        timeLb = null;

        rejectBtn = null;
        rejectBtnLb = null;
    }
}
