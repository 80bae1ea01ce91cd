/*
 * Lists, in a scrolling grid, the friends recorded on a given infinity floor. SetFriendList
 * destroys the old rows and asks ClientDataManager for the floor's friends. With none it shows the
 * help label; otherwise it spawns one InfinityFriendItem per friend and resets the scroll view
 * through Reposition. FixedUpdate then shows or hides the left and right arrows from the scroll
 * bar value while scrolling is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfinityPanel_Friend : MonoBehaviour
{
    public GameObject viewGroup;            //뷰 그룹
    public UIScrollView listView;           //스크롤 뷰
    public UIGrid listGrid;                 //리스트 그리드
    public UIScrollBar listScrollBar;       //스크롤 바
    public UILabel titleLb;                 //제목 라벨
    public UILabel helpLb;                  //도움말 라벨
    public GameObject leftArrow;            //왼쪽 화살
    public GameObject rightArrow;           //오른쪽 화살
    public GameObject friendItem;           //아이템 프리펩

    /// <summary>
    /// SetFriendList makes this true only when more than five friends are listed; FixedUpdate does
    /// nothing while it is false.
    /// </summary>
    bool isScrollEnable;                    //스크롤 가능 여부

    void Awake()
    {
        titleLb.text    = MagiStringUtil.GetString(StringTable.ID.STR_ID_1112086);      //격투가들
        helpLb.text     = MagiStringUtil.GetString(StringTable.ID.STR_ID_1112087);      //아직 이 층을 격투한 격투가가 없습니다.
    }

    void FixedUpdate()
    {
        if (!isScrollEnable)
            return;

        // Rounds to two decimals so values near an end count as that end: 0.996 becomes 1.00 and
        // hides the right arrow, and 0.004 becomes 0 and hides the left arrow.
        float currentValue = Mathf.Round(listScrollBar.value * 100f) / 100f;

        if (currentValue < 1f)
        {
            rightArrow.SetActive(true);
        }
        else
        {
            rightArrow.SetActive(false);
        }

        if (currentValue <= 0f)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }
    }

    //--------내부호출 모듈
    public void SetFriendList(int currentFloor)
    {
        // Old rows are removed before the lookup, so a floor with no friends leaves the grid
        // empty.
        DeleteItem();

        List<ClientDataManager.Game_Friend_Info> friendList;
        if (!ClientDataManager.Instance.FIndGameFriend_InfinityFloor(currentFloor, out friendList))
        {
            viewGroup.SetActive(false);
            helpLb.gameObject.SetActive(true);

            return;
        }
        else
        {
            if (!viewGroup.activeSelf)
                viewGroup.SetActive(true);

            if (helpLb.gameObject.activeSelf)
                helpLb.gameObject.SetActive(false);
        }

        GameObject instanceObj = null;
        InfinityFriendItem currRankItem = null;

        // With five or fewer friends the arrows stay hidden, as Reposition left them.
        isScrollEnable = friendList.Count > 5;

        for (int loop = 0; loop < friendList.Count; loop++)
        {
            instanceObj = NGUITools.AddChild(listGrid.gameObject, friendItem);
            currRankItem = instanceObj.GetComponent<InfinityFriendItem>();
            currRankItem.SetFriendItem(friendList[loop]);
        }
        Reposition();
    }

    void DeleteItem()
    {
        int childCount = listGrid.transform.childCount;

        if (childCount <= 0)
            return;

        // Walks the children from last to first so that removing one does not shift the indexes
        // still to be visited.
        for (int loop = childCount - 1; loop >= 0; loop--)
        {
            Transform item = listGrid.transform.GetChild(loop);

            if (item == null)
                continue;

            NGUITools.Destroy(item.gameObject);
        }
    }

    void Reposition()
    {
        SpringPanel springPanel = listView.GetComponent<SpringPanel>();
        // If the scroll view has a SpringPanel, its target is moved to the origin so a spring
        // still in motion ends at the start of the list.
        if ((bool)springPanel)
        {
            Vector3 target = springPanel.target;
            target.Set(0, 0, 0);
            springPanel.target = target;
        }

        listScrollBar.value = 0f;

        leftArrow.SetActive(false);
        rightArrow.SetActive(false);

        // The grid is laid out before ResetPosition so the view resets against the new rows.
        listGrid.Reposition();
        listView.ResetPosition();
    }

    void OnDestroy()
    {
        viewGroup       = null;
        listView        = null;
        listGrid        = null;
        listScrollBar   = null;
        titleLb         = null;
        helpLb          = null;
        leftArrow       = null;
        rightArrow      = null;
        friendItem      = null;
    }
}
