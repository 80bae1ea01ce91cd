/*
 * Pops up a list of all chain-break set effects, with those the current team meets sorted first.
 * OpenFrame records the team's group IDs and starts the scale tween. TweenComplete then runs the
 * Init coroutine, which fetches the effect table once, rebuilds the grid and resets the scroll
 * view. CloseFrame clears the grid and team data, rewinds the tween and hides the frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChainBreakListFrame : MonoBehaviour
{
    public GameObject tweenGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel helpTextLb;

    public UIScrollView view;
    public GameObject grid;
    public UIScrollBar scrollBar;
    public GameObject chainBreakListItem;

    private int currentTeamGroupID;
    private int[] currentGroupIDArray;

    /// <summary>
    /// isInitComplete remembers a successful table fetch; isLoadComplete gates CloseFrame and Init
    /// and is set in Awake.
    /// </summary>
    private bool isInitComplete;
    private bool isLoadComplete;
    private List<ChainBreakTableManager.STable> setEffectTableList = new List<ChainBreakTableManager.STable>();

    private void Awake()
    {
        tweenScale = tweenGroup.GetComponent<TweenScale>();

        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(1006422);
        }

        if (helpTextLb != null)
        {
            helpTextLb.text = MagiStringUtil.GetString(1006425);
        }

        isLoadComplete = true;
    }

    public void OpenFrame(bool isTeamCheck = true)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // If isTeamCheck is false, or the team list cannot be fetched, the group IDs from the
        // previous open are kept. CloseFrame resets them to 0 and null.
        if (isTeamCheck)
        {
            List<ClientDataManager.Mon_Info> iconList = new List<ClientDataManager.Mon_Info>();
            if (ClientDataManager.Instance.GetMonsterList_Team(ClientDataManager.Instance.Cur_Select_Team, ref iconList))
            {
                currentTeamGroupID = 0;
                currentGroupIDArray = new int[ClientDataManager.Instance.TeamSlotMax];

                for (int i = 0; i < iconList.Count; i++)
                {
                    currentTeamGroupID += iconList[i].nGroupID;
                    currentGroupIDArray[i] = iconList[i].nGroupID;
                }
            }
        }
        
        tweenScale.PlayForward();
    }

    public void CloseFrame()
    {
        if (!isLoadComplete)
        {
            return;
        }

        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        currentTeamGroupID = 0;
        currentGroupIDArray = null;

        DeleteGridList(grid.transform);
        scrollBar.value = 0.0f;

        tweenScale.ResetToBeginning();

        // Deactivating the object also stops the Init coroutine if it is still running.
        gameObject.SetActive(false);
    }

    public void TweenComplete()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }

        // The grid is built only when TweenComplete is called, not in OpenFrame.
        StartCoroutine("Init");
    }

    private System.Collections.IEnumerator Init()
    {
        while (!isLoadComplete)
        {
            yield return null;
        }

        if (!isInitComplete)
        {
            // A failed fetch leaves isInitComplete false, so the next run tries again.
            isInitComplete = ChainBreakTableManager.Instance.GetCharacterSetEffectList(ref setEffectTableList);
        }

        DeleteGridList(grid.transform);

        // Effects the team meets come first, then the rest, with ties ordered by id. For example,
        // ids 5 (met), 2 and 7 (met) end up as 5, 7, 2.
        setEffectTableList.Sort((a, b) =>
            {
                if (a.CheckGroupID(currentGroupIDArray) && !b.CheckGroupID(currentGroupIDArray))
                    return -1;

                if (!a.CheckGroupID(currentGroupIDArray) && b.CheckGroupID(currentGroupIDArray))
                    return 1;

                return a.id.CompareTo(b.id);
            }
        );

        GameObject createItem = null;
        ChainBreakListItem uiChainBreakListItem = null;

        for (int i = 0; i < setEffectTableList.Count; i++)
        {
            createItem = NGUITools.AddChild(grid, chainBreakListItem);
            uiChainBreakListItem = createItem.GetComponent<ChainBreakListItem>();
            // Each item is told whether the current team meets its effect.
            uiChainBreakListItem.SetItem(setEffectTableList[i], setEffectTableList[i].CheckGroupID(currentGroupIDArray));
        }

        ResetPositionView();
    }

    /// <summary>
    /// Walks backwards so the remaining indices stay valid even if a destroyed child leaves the
    /// grid at once.
    /// </summary>
    private void DeleteGridList(Transform grid)
    {
        int count = grid.childCount;
        if (count <= 0)
            return;

        for (int i = count - 1; i >= 0; i--)
        {
            Transform t = grid.GetChild(i);
            if (t == null)
                continue;

            NGUITools.Destroy(t.gameObject);
        }
    }

    private void ResetPositionView()
    {
        SpringPanel sp = view.GetComponent<SpringPanel>();
        if (sp)
        {
            Vector3 target = sp.target;
            target.Set(0.0f, 0.0f, 0.0f);
            sp.target = target;
        }

        scrollBar.value = 0.0f;
        grid.GetComponent<UIGrid>().Reposition();
        view.UpdatePosition();
    }

    private void OnDestroy()
    {
        tweenGroup = null;
        tweenScale = null;

        titleLb = null;
        helpTextLb = null;

        view = null;
        grid = null;
        scrollBar = null;
        chainBreakListItem = null;

        setEffectTableList = null;
        currentGroupIDArray = null;
    }
}
