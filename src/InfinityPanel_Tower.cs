using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrollable tower list. Scroll value 1 is the first floor and 0 the last; after a drag settles,
/// the list snaps to a neighbouring floor and opens its details.
/// </summary>
public class InfinityPanel_Tower : MonoBehaviour
{
    public UIScrollView listView;
    public GameObject listGrid;
    public UIScrollBar listScrollBar;

    public GameObject firstFloor;
    public GameObject floor;

    private float firstFloorGap = 200f;
    private float floorGap = 109f;

    private float[] floorScrollValue;

    private List<InfinityPanel_TowerItem> towerItemList = new List<InfinityPanel_TowerItem>();

    private bool isFirst = false;
    private InfinityPanel_TowerItem currentSelectItem;

    private float oldScrollValue;
    private bool isDrag = false;


    private void Awake()
    {
        // Starts on the first floor, whose scroll value is 1.
        listScrollBar.value = 1f;
    }

    private void FixedUpdate()
    {
        // 드래그 혹은 스크롤 한 경우
        if (listView.isDragging)
        {
            isDrag = true;
            // Floor details stay closed while dragging and reopen only when a snap completes.
            LobbySceneScriptManager.Instance.m_InfinityEvent.floorInfoFrame.ClosePanel();
        }
        else if (isDrag)
        {
            // 값의 변화가 있는지 체크
            // 변화의 양이 음수이면 스크롤이 위로 갔음을 의미하고 
            // 양수이면 스크롤이 아래로 갔음을 의미함. 
            float offset = oldScrollValue - listScrollBar.value;
            // ScrollBar의 변화가 없는 경우 테이블 체크
            if (Mathf.Abs(offset) <= 0.0001f)
            {
                // The drag counts as finished only when the scrollbar moved 0.0001 or less since
                // the previous fixed step, so scrolling momentum has settled before snapping.
                OnDrageFinished(offset < 0);
                isDrag = false;
            }
            // Updated every step after release, so each comparison is against the previous step.
            oldScrollValue = listScrollBar.value;
        }
    }
    /// <summary>
    /// 타워 층 데이터 셋
    /// </summary>
    public void SetInfinityTower()
    {
        // 아직 타워 리스트를 셋 한적이 없는 경우
        if (isFirst == false)
        {
            // The list is built only on the first call; later calls just refresh the existing
            // items.
            List<InfinityTableManager.STable> towerList = InfinityTableManager.Instance.GetInfinityTable;

            firstFloor.SetActive(true);

            GameObject floorGo = null;

            InfinityPanel_TowerItem towerItem = null;

            floorScrollValue = new float[towerList.Count];

            // Three placeholder items follow the real floors. They never enter towerItemList, so
            // selection and scroll values never point at them.
            int listCount = towerList.Count + 3;

            // Floor values are spread evenly from 1 down to 0. With 5 floors the gap is 0.25 and
            // the values are 1, 0.75, 0.5, 0.25, 0.
            float defaultScrollGap = 1 / (float)(towerList.Count - 1);
            for (int i = 0; i < listCount; ++i)
            {
                floorGo = NGUITools.AddChild(listGrid, floor);
                towerItem = floorGo.GetComponent<InfinityPanel_TowerItem>();
                // Item i sits 200 + 109*i units up, so floor 1 is at the bottom.
                floorGo.transform.localPosition = Vector3.up * (firstFloorGap + (floorGap * i));

                // 층 리스트
                if (i < towerList.Count)
                {
                    floorScrollValue[i] = (defaultScrollGap * (towerList.Count - (i + 1)));

                    towerItem.FloorInit(towerList[i]);
                    towerItemList.Add(towerItem);
                }
                else// 방어로직
                {
                    towerItem.FloorInit(null, true);
                }
            }

            isFirst = true;
        }
        else
        {
            for (int i = 0; i < towerItemList.Count; ++i)
            {
                towerItemList[i].FloorRefresh();
            }
        }

        // Selects the player's current floor. A value of 0 clamps to the first floor, and a value
        // past the table clamps to the last.
        SetSelectTowerItem(towerItemList[Mathf.Clamp(ClientDataManager.Instance.InfinityFloor - 1, 0, towerItemList.Count - 1)]);
    }

    /// <summary>
    /// Returns false without reselecting when the item is already selected.
    /// </summary>
    public bool CheckEqualsItem(InfinityPanel_TowerItem item)
    {
        // 지금 선택된 아이템과 같은 경우
        if (currentSelectItem != null && item.Equals(currentSelectItem))
        {
            return false;
        }

        SetSelectTowerItem(item);

        return true;
    }

    // 스크롤링이 끝난 경우 함수 실행, true = 내려갔음, false = 올라갔음
    private void OnDrageFinished(bool isUp)
    {
        // The direction picks which neighbour to snap to. With 5 floors and value 0.6, the scan
        // from index 0 meets 0.5 at index 2 and selects index 1. The scan from the end meets 0.75
        // at index 1 and selects index 2.
        int selectIndex = 0;

        if (isUp == false)
        {
            for (int i = 0; i < floorScrollValue.Length; ++i)
            {
                // 값에 따라 체크
                if (listScrollBar.value >= floorScrollValue[i])
                {
                    listView.SetShouldMove = false;
                    selectIndex = Mathf.Clamp(i - 1, 0, towerItemList.Count - 1);
                    SetSelectTowerItem(towerItemList[selectIndex]);
                    break;
                }
            }
        }
        else
        {
            for (int i = floorScrollValue.Length - 1; i >= 0; --i)
            {
                // 값에 따라 체크
                if (listScrollBar.value <= floorScrollValue[i])
                {
                    listView.SetShouldMove = false;
                    selectIndex = Mathf.Clamp(i + 1, 0, towerItemList.Count - 1);
                    SetSelectTowerItem(towerItemList[selectIndex]);
                    break;
                }
            }
        }
    }

    private void SetSelectTowerItem(InfinityPanel_TowerItem item)
    {
        // StopCoroutine by name only stops coroutines started by name, so both calls must use the
        // string. A new selection cancels any scroll still in progress.
        StopCoroutine("SelectTowerItem");
        StartCoroutine("SelectTowerItem", item);
    }

    // 해당 층수로 이동하는 함수
    IEnumerator SelectTowerItem(InfinityPanel_TowerItem item)
    {
        LobbySceneScriptManager.Instance.m_InfinityEvent.floorInfoFrame.ClosePanel();

        // 선택한 것이 이전 선택한 것이 아니면 초기화
        if (currentSelectItem != null && item.Equals(currentSelectItem) == false)
        {
            // Refreshing clears the previous item's selection highlight.
            currentSelectItem.FloorRefresh();
        }

        // 지금 선택한 아이템의 스크롤바 값 찾기
        float nextScrollBarValue = floorScrollValue[item.GetInfinityTable.floorID - 1];
        // The target value is looked up by floorID - 1, so floor IDs must start at 1 and follow
        // table order.
        float absValue = nextScrollBarValue - listScrollBar.value;

        // 차이가 미세한 경우 해당 값을 직접 셋
        if (Mathf.Abs(absValue) <= 0.0001f)
        {
            listScrollBar.value = nextScrollBarValue;
        }

        // The step is fixed for the whole move: fixedDeltaTime times 2 times the distance. With a
        // 0.02 step and a distance of 0.5, each frame moves 0.02, which takes about 25 frames.
        float moveValue = Time.fixedDeltaTime * 2f * Mathf.Abs(listScrollBar.value - nextScrollBarValue);

        // 스크롤바 값을 증가시킨 경우 (아래로 내려감)
        if (nextScrollBarValue > listScrollBar.value)
        {
            // 지정한 값에 도달할때까지 반복
            while (nextScrollBarValue > listScrollBar.value)
            {
                // Clamping to the target prevents overshoot, so the loop ends exactly on it.
                listScrollBar.value = Mathf.Clamp(listScrollBar.value + moveValue, 0f, nextScrollBarValue);
                // Advances once per rendered frame, not once per fixed step.
                yield return null;
            }
        }
        // 스크롤바 값을 감소시킨 경우 (위로 올라감)
        else if (nextScrollBarValue < listScrollBar.value)
        {
            // 지정한 값에 도달할때까지 반복
            while (nextScrollBarValue < listScrollBar.value)
            {
                listScrollBar.value = Mathf.Clamp(listScrollBar.value - moveValue, nextScrollBarValue, 1f);
                yield return null;
            }
        }
        // 스크롤바 값 변화가 필요 없는 경우 한 프레임 쉬고 종료
        else
        {
            yield return null;
        }

        // 타겟 층 스크롤바 값 셋
        listScrollBar.value = nextScrollBarValue;
        // 서버나 다른 Client에서 스크롤바의 값을 조정하여 점진적 이동이 발생했을 수 있으니 강제로 스크롤바의 값 셋
        listView.SetShouldMove = false;

        // The selection is recorded only after the scroll finishes, so a cancelled move leaves the
        // previous item as current.
        currentSelectItem = item;
        currentSelectItem.OnSelectItem();
        LobbySceneScriptManager.Instance.m_InfinityEvent.floorInfoFrame.OpenPanel(currentSelectItem.GetInfinityTable);
    }

    /// <summary>
    /// 스크롤뷰 하위 모든 아이템 삭제
    /// </summary>
    void DeleteItem()
    {
        // 아이템 갯수
        int itemCount = listGrid.transform.childCount;

        // 하나도 없으면 무시
        if (itemCount <= 0)
        {
            return;
        }

        // 0 ~ n-1 까지 오브젝트 제거
        for (int i = itemCount - 1; i >= 0; --i)
        {
            // Runs from the last child so indices stay valid even if a destroyed child is detached
            // at once.
            Transform trans = listGrid.transform.GetChild(i);
            
            // 타겟이 Null인 경우 무시
            if (trans == null)
            {
                continue;
            }

            NGUITools.Destroy(trans.gameObject);
        }
    }


    // OnDestroy
    void OnDestroy()
    {
        listView = null;
        listGrid = null;
        listScrollBar = null;
        firstFloor = null;
        floor = null;
        floorScrollValue = null;
        currentSelectItem = null;
        towerItemList = null;
    }
}
