/*
 * Holds the scroll bar, view, grid and row prefab of an own-friend list, plus an update flag that
 * other code reads or sets through CheckUpdate. SetActive shows or hides the object and then
 * destroys every row under listGrid.
 */
using UnityEngine;
using System;

public class FriendPanel_MyFriend : MonoBehaviour
{
    public UIScrollBar listScrollbar;
    public UIScrollView listView;
    public UIGrid listGrid;
    public GameObject listItem;

    // 更新フラグ
    private bool isUpdate;
    public bool CheckUpdate
    { 
        get { return isUpdate; } 
        set { isUpdate = value; } 
    }

    /// <summary>
    /// アクトブ設定
    /// </summary>
    /// <param name="isSwitch"></param>
    public void SetActive(bool isSwitch)
    {
        if (gameObject.activeSelf.Equals(!isSwitch))
            gameObject.SetActive(isSwitch);

        // The grid is emptied on every call, whether the panel is being shown or hidden.
        DeleteGridList(listGrid.transform);
    }

    /// <summary>
    /// グループ削除
    /// </summary>
    private void DeleteGridList(Transform grid)
    {
        int grid_childCount = grid.childCount;
        if (grid_childCount <= 0) return;
        // Destroys from the last child down so the indices not yet visited stay valid.
        for (int trans = grid_childCount - 1; trans >= 0; trans--)
        {
            Transform grid_childObj = grid.GetChild(trans);
            if (grid_childObj == null) continue;
            NGUITools.Destroy(grid_childObj.gameObject);
        }
    }

    void OnDestroy()
    {
        listScrollbar = null;
        listView = null;
        listGrid = null;
        listItem = null;
    }
}
