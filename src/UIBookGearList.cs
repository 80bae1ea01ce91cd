/*
 * Fills a grid with one list item per gear shape from the collection tables and opens a shared
 * detail popup when a gear icon is chosen. UpdateList clears the grid, adds an item for each shape
 * key whose item-list lookup succeeds, then resets the scroll and layout. The detail panel is
 * loaded from an asset bundle on the first selection and kept in uiBookGearDetail. Later
 * selections only call its OpenFrame.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBookGearList : MonoBehaviour
{
    public UIScrollView gearView;
    public UIGrid gearGrid;
    public UIScrollBar gearScroll;
    public GameObject listItem;

    /// <summary>
    /// Stays null until the first load callback runs.
    /// </summary>
    private UIBookGearDetail uiBookGearDetail = null;
    
    public void OpenFrame()
    {
        gameObject.SetActive(true);
        UpdateList();
    }
    
    public void CloseFrame()
    {
        DeleteGridList(gearGrid.transform);
        gameObject.SetActive(false);
    }
    
    private void UpdateList()
    {
        DeleteGridList(gearGrid.transform);

        List<ItemTableManager.ItemShape> shapeKeyList = null;
        // If the key-list lookup fails, the grid stays empty, but the view is still reset.
        if (CollectionListTableManager.Instance.GetGearKeyList(out shapeKeyList))
        {
            List<ItemTableManager.STable> itemModelList = null;
            GameObject newObj = null;
            BookGearListItem listItemCs = null;

            for (int i = 0; i < shapeKeyList.Count; ++i)
            {
                if (CollectionListTableManager.Instance.GetGearShapeList(shapeKeyList[i], out itemModelList))
                {
                    newObj = NGUITools.AddChild(gearGrid.gameObject, listItem);
                    listItemCs = newObj.GetComponent<BookGearListItem>();
                    listItemCs.SetItem(itemModelList);
                }
            }
        }
        ResetPositionView();
    }

    private void DeleteGridList(Transform grid)
    {
        int childCount = grid.childCount;
        if (childCount <= 0) return;

        for (int i = childCount - 1; i >= 0; --i)
        {
            Transform childs = grid.GetChild(i);
            if (childs == null) continue;
            NGUITools.Destroy(childs.gameObject);
        }
    }

    private void ResetPositionView()
    {
        SpringPanel panel = gearView.GetComponent<SpringPanel>();
        if ((bool)panel)
        {
            Vector3 vec = panel.target;
            vec.Set(0.0f, 0.0f, 0.0f);
            panel.target = vec;
        }
        gearScroll.value = 0.0f;
        // Lays out the newly added children before the scroll view recomputes its position.
        gearGrid.Reposition();
        gearView.UpdatePosition();
    }

    #region Gear Select

    public void OnGearSelect(GameObject obj)
    {
        UIGearIcon iconCs = obj.GetComponent<UIGearIcon>();
        ItemTableManager.STable itemTable = iconCs.GetGearTable;
        if (uiBookGearDetail == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB cb = LoadPanelComplateCB;
            // The selected table travels as the extra load parameter and comes back as param[0] in
            // the callback.
            PrefabManager.Instance.LoadPrefab(System.String.Empty, ("ui/ui_lobby/ui_lobby_book/UIBook_Gear_Detail_Frame").ToLower(), System.Guid.Empty, cb, itemTable);
        }
        else
        {
            uiBookGearDetail.OpenFrame(itemTable);
        }
    }

    private void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    { 
        //loading 완료후 ui setting
        GameObject newObj = GameObject.Instantiate(o) as GameObject;
        // Assigning the parent keeps the world transform, so the next two lines reset local
        // position and scale under the popup root.
        newObj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localScale = Vector3.one;
        uiBookGearDetail = newObj.GetComponent<UIBookGearDetail>();
        uiBookGearDetail.OpenFrame((ItemTableManager.STable)param[0]);
    }

    #endregion

    private void OnDestroy()
    {
        gearView = null;
        gearGrid = null;
        gearScroll = null;
        listItem = null;
        uiBookGearDetail = null;
    }
}
