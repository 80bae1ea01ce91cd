/*
 * Holds two scroll lists, an accept list and a recommend list, each with its own scroll bar, view,
 * grid and row prefab, plus a first-update flag exposed through CheckUpdate. SetActive shows or
 * hides the object and then empties both grids, skipping any grid left unassigned.
 */
using UnityEngine;
using System;

public class FriendPanel_Recommend : MonoBehaviour
{
	public UIScrollBar acceptScrollbar;
    public UIScrollView acceptView;
	public UIGrid acceptGrid;
	public GameObject acceptItem;

	public UIScrollBar recommendScrollbar;
    public UIScrollView recommendView;
    public UIGrid recommendGrid;
    public GameObject recommendItem;

    // 初回更新フラグ
    private bool isFirstUpdate;
    public bool CheckUpdate
    {
        get { return isFirstUpdate; }
        set { isFirstUpdate = value; }
    }

    /// <summary>
    /// アクトブ設定
    /// </summary>
    /// <param name="isSwitch"></param>
    public void SetActive(bool isSwitch)
    {
        if (gameObject.activeSelf.Equals(!isSwitch))
            gameObject.SetActive(isSwitch);
        // Each grid is cleared only when it is assigned, so the panel still works if either list
        // is missing; rows are destroyed from the last child down.
        if (recommendGrid != null)
            DeleteGridList(recommendGrid.transform);

        if (acceptGrid != null)
            DeleteGridList(acceptGrid.transform);
    }

    /// <summary>
    /// グループ削除
    /// </summary>
    private void DeleteGridList(Transform grid)
    {
        int grid_childCount = grid.childCount;
        if (grid_childCount <= 0) return;
        for (int trans = grid_childCount - 1; trans >= 0; trans--)
        {
            Transform grid_childObj = grid.GetChild(trans);
            if (grid_childObj == null) continue;
            NGUITools.Destroy(grid_childObj.gameObject);
        }
    }

    void OnDestroy()
    {
        acceptScrollbar = null;
        acceptView = null;
        acceptGrid = null;
        acceptItem = null;
        recommendScrollbar = null;
        recommendView = null;
        recommendGrid = null;
        recommendItem = null;
    }
}
