/*
 * Shows a tabbed book list of characters, with one toggle per CharacterType and a scroll view that
 * holds one list item per non-empty collection group of the selected type. OpenFrame activates the
 * panel and calls SetFrame. SetFrame records the type, repaints the toggles and rebuilds the list.
 * A toggle press goes through OnSortToggle into the same SetFrame path. Rebuilding destroys the
 * old items first and ends by scrolling the view back to the top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBookCharacterList : MonoBehaviour
{
    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable = 0,
        Type_EnableEdge,
        Type_Disable,
        Type_DisableEdge,
        Type_End
    }

    public UIBookListToggle[] toggleGroup;
    public UIScrollView characterView;
    public GameObject listItem;
    public UIScrollBar characterScroll;
    /// <summary>
    /// Indexed by ColorIndex, so it needs at least four entries in this order: enabled text,
    /// enabled outline, disabled text, disabled outline.
    /// </summary>
    public Color[] textColor;

    private CharacterType sortType = CharacterType.POWER;
        
    private void Awake()
    {
        for(int i = 0; i < toggleGroup.Length; ++i)
        {
            // Toggle i is titled with string id 1006101 + i. SetFrame also selects toggle i by
            // comparing i with the numeric CharacterType, so the toggle order must follow the
            // CharacterType values.
            toggleGroup[i].titleLb.text = MagiStringUtil.GetString((uint)(1006101 + i));
        }
    }

    public void OpenFrame(CharacterType type = CharacterType.POWER)
    {
        gameObject.SetActive(true);
        SetFrame(type);
    }
    
    public void CloseFrame()
    {
        DeleteGridList(characterView.transform);
        gameObject.SetActive(false);
    }

    private void SetFrame(CharacterType type)
    {
        sortType = type;
        List<int> listNew = ClientDataManager.Instance.CheckBookGroupTypeNew();
        for (int i = 0; i < toggleGroup.Length; ++i )
        {
            // Toggle i is on only when i equals the numeric value of sortType. Its New marker
            // shows when i is in the list returned by CheckBookGroupTypeNew.
            SetToggleButton(toggleGroup[i], i.Equals((int)sortType));
            toggleGroup[i].SetNewObj(listNew.Contains(i));
        }
        UpdateList();
    }

    public void OnSortToggle(GameObject obj)
    {
        for (int i = 0; i < toggleGroup.Length; ++i)
        {
            if (SetToggleButton(toggleGroup[i], toggleGroup[i].toggle.gameObject.Equals(obj)))
            {
                // Pressing the type that is already selected returns here without rebuilding the
                // list.
                if (sortType.Equals((CharacterType)i)) return;
                sortType = (CharacterType)i;
            }
        }
        SetFrame(sortType);
    }

    private bool SetToggleButton(UIBookListToggle toggle, bool isSwitch)
    {
        toggle.toggle.value = isSwitch;
        toggle.titleLb.color = textColor[isSwitch ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        toggle.titleLb.effectColor = textColor[isSwitch ? (int)ColorIndex.Type_EnableEdge : (int)ColorIndex.Type_DisableEdge];
        return isSwitch;
    }
    
    private void UpdateList()
    {
        DeleteGridList(characterView.transform);
        GameObject newObj = null;
        BookCharacterListItem listItemCs = null;
        float height = 0.0f;
        float allHeight = 0.0f;

        List<CollectionListTableManager.CharacterCollectionTable> modelList = null;
        // Groups 0 through 5 are requested. A failed lookup, a null list or an empty list adds no
        // item.
        for (int i = 0; i < 6; ++i)
        {
            if (CollectionListTableManager.Instance.GetCharacterCollectionList(sortType, i, out modelList) && null != modelList)
            {
                if (modelList.Count.Equals(0)) continue;
                newObj = NGUITools.AddChild(characterView.gameObject, listItem);
                listItemCs = newObj.GetComponent<BookCharacterListItem>();
                height = listItemCs.SetFrame(i, modelList);

                // Items stack downward by the heights their SetFrame returns. With heights 200 and
                // 150, the first item sits at y 0 and the second at y -200, and a third would
                // start at -350.
                newObj.transform.localPosition = Vector3.down * allHeight;
                allHeight += height;
            }
        }

        ResetPositionView();
    }

    private void DeleteGridList(Transform grid)
    {
        int childCount = grid.childCount;
        if (childCount <= 0) return;

        // Walks from the last child down so the indices still to visit stay valid if a destroyed
        // child leaves the hierarchy at once.
        for (int i = childCount - 1; i >= 0; --i)
        {
            Transform childs = grid.GetChild(i);
            if (childs == null) continue;
            NGUITools.Destroy(childs.gameObject);
        }
    }

    private void ResetPositionView()
    {
        SpringPanel panel = characterView.GetComponent<SpringPanel>();
        if ((bool)panel)
        {
            Vector3 vec = panel.target;
            // Zeroes the spring target so a running spring does not pull the view away from the
            // top position set below.
            vec.Set(0.0f, 0.0f, 0.0f);
            panel.target = vec;
        }
        characterScroll.value = 0.0f;
        characterView.UpdatePosition();
    }

    private void OnDestroy()
    {
        toggleGroup = null;
        characterView = null;
        listItem = null;
        characterScroll = null;
        textColor = null;
    }
}
