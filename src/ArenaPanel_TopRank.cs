/*
 * Drives the paged top-ranker list. Init resets to page 1 and requests it; the server's reply
 * arrives through RespArenaTopRankerList, which clears the shared grid and rebuilds it from
 * ClientDataManager's ranker list. Pages hold 25 entries and run from 1 to 4. The left and right
 * handlers change the page and request it again, and they do nothing while a request is pending.
 * The grid, its item prefab and its list group belong to the arena event object, not to this
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaPanel_TopRank : MonoBehaviour
{
    /// <summary>
    /// Entries per page; the page label, the request range and the row numbers are all derived from
    /// it.
    /// </summary>
    public const int ONCE_RANKER_MAX_COUNT = 25;

    public UILabel countTitleLb;
    public UILabel nameTitleLb;
    public UILabel levelTitleLb;
    public UILabel valueTitleLb;
    public UILabel infoTitleLb;

    public UILabel pageNumTitleLb;
    public UIButton leftBtn;
    public UIButton rightBtn;

    /// <summary>
    /// Set from the server reply; true disables the right button.
    /// </summary>
    bool isArenaRankerListComplete = false;
    int arenaRankerListCurrentPage = 1;
    /// <summary>
    /// Highest page number; with 25 entries per page this covers ranks 1 to 100.
    /// </summary>
    const int MAX_PAGE = 4;

    void Awake()
    {
        countTitleLb.text = MagiStringUtil.GetString(1112018);
        nameTitleLb.text = MagiStringUtil.GetString(1112012);
        levelTitleLb.text = MagiStringUtil.GetString(1000103);
        valueTitleLb.text = MagiStringUtil.GetString(1112026);
        infoTitleLb.text = MagiStringUtil.GetString(1112064);       
    }

    // Init.
    public void Init()
    {
        arenaRankerListCurrentPage = 1;
        SendArenaRankerList();
    }

    public void RespArenaTopRankerList(bool isComplete)
    {
        isArenaRankerListComplete = isComplete;

        LobbySceneScriptManager.Instance.m_ArenaEvent.DeleteGridList();

        UpdateRankerList();
    }

    void UpdateRankerList()
    {
        LobbySceneScriptManager.Instance.m_ArenaEvent.listGroup.SetActive(true);
        // Left is disabled on page 1, and right is disabled once the server reports the list
        // complete.
        leftBtn.isEnabled = !arenaRankerListCurrentPage.Equals(1);
        rightBtn.isEnabled = !isArenaRankerListComplete;

        // Range shown in the page label: page 2 gives 26 to 50.
        int fromIndex = (arenaRankerListCurrentPage - 1) * ONCE_RANKER_MAX_COUNT + 1;
        int toIndex = fromIndex + ONCE_RANKER_MAX_COUNT - 1;
        pageNumTitleLb.text = MagiStringUtil.GetReplaceString(1120007, "#@Value01@#", fromIndex.ToString(), "#@Value02@#", toIndex.ToString());

        List<ClientDataManager.Arena_Ranker_Info> curList = null;
        // If the list cannot be fetched, the grid stays empty after DeleteGridList, but the
        // buttons and label have already been updated.
        if (ClientDataManager.Instance.Get_Arena_Ranker_List(out curList) == false)
            return;

        GameObject obj_;
        ArenaListItem arena_Item;

        List<ArenaListItem> arenaItemList = new List<ArenaListItem>();
        for (int i = 0; i < curList.Count; i++)
        {
            obj_ = NGUITools.AddChild(
                LobbySceneScriptManager.Instance.m_ArenaEvent.listGrid,
                LobbySceneScriptManager.Instance.m_ArenaEvent.listTopRankItem);

            arena_Item = obj_.GetComponent<ArenaListItem>();
            // Row numbers continue across pages (the third row of page 2 is rank 28), and every
            // odd index is flagged for the alternating row style.
            arena_Item.TopRankerItemInit(curList[i], i + (arenaRankerListCurrentPage - 1) * ONCE_RANKER_MAX_COUNT + 1, (i % 2).Equals(1));
            arenaItemList.Add(arena_Item);

            obj_.SetActive(true);
        }

        LobbySceneScriptManager.Instance.m_ArenaEvent.ResetListPos();
    }

    // Left.
    public void OnLeftEnter()
    {
        // Ignores the click while another lobby request is in flight.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress &&
            TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();

        // Clamped to 1..MAX_PAGE, so pressing left on page 1 requests page 1 again.
        arenaRankerListCurrentPage = Mathf.Clamp(arenaRankerListCurrentPage - 1, 1, MAX_PAGE);
        SendArenaRankerList();
    }

    // Right.
    public void OnRightEnter()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress &&
            TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();

        // Clamped to at most MAX_PAGE, so pressing right on page 4 requests page 4 again.
        arenaRankerListCurrentPage = Mathf.Clamp(arenaRankerListCurrentPage + 1, 0, MAX_PAGE);
        SendArenaRankerList();
    }

    void SendArenaRankerList()
    {
        // Sends the range start and end: page 1 sends 0 and 25, and page 3 sends 50 and 75.
        int minValue = ONCE_RANKER_MAX_COUNT * arenaRankerListCurrentPage;
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendArenaRankerList(minValue - ONCE_RANKER_MAX_COUNT, minValue);
    }

    void OnDestroy()
    {
        countTitleLb = null;
        nameTitleLb = null;
        levelTitleLb = null;
        valueTitleLb = null;
        infoTitleLb = null;

        pageNumTitleLb = null;
        leftBtn = null;
        rightBtn = null;
    }
}
