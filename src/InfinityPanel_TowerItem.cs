/*
 * Draws one tower floor row: its title, friend icons, and a locked, current or cleared state with
 * a reward icon. FloorInit stores the floor's table row, hooks the click to the lobby's tower
 * handler and then calls FloorRefresh. FloorRefresh rebuilds the friend icons and picks the state
 * by comparing the player's InfinityFloor with this row's floorID. It also hides the selection
 * highlight, which OnSelectItem turns back on. The tower panel calls FloorRefresh on the old row
 * before selecting a new one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 타워 층 정보
/// </summary>
public class InfinityPanel_TowerItem : MonoBehaviour
{
    // Infinity 배경
    public UISprite floorBg;
    // 층 정보 표시 부분입니다.
    public GameObject floorInfo;
    // ???층
    public UILabel titleLb;
    // 잠겨있음
    public GameObject lockSp;
    // 보상 완료
    public UILabel rewardCompleteLb;
    // 보상 아이템 또는 랜덤 아이콘
    public UIGoodsIcon randomIcon;
    public UIGoodsIcon goodsIcon;
    // 함께 플레이 하는 사람
    public GameObject friendGroup;
    // 친구 아이콘
    public UISprite friendIconSp;
    // 선택 된 상태인 경우
    public GameObject SelectGroup;
    // 터치하는 버튼
    public UIEventListener itemClick;

    // 인피니티 데이터
    private InfinityTableManager.STable infinityTable;
    // 인피니티 친구 데이터
    private List<ClientDataManager.Game_Friend_Info> infinityFriendList = new List<ClientDataManager.Game_Friend_Info>();
    // 생성된 친구 아이콘
    private List<GameObject> friendIconList = new List<GameObject>();

    /// <summary>
    /// Only FloorRefresh sets these flags. A cleared floor is reward complete but not enterable,
    /// the current floor is enterable, and a locked floor is neither.
    /// </summary>
    private bool isRewardComplete = false;
    private bool isEnterEnable = false;

    /// <summary>
    /// 해당 층 스테이지 정보 리턴
    /// </summary>
    public InfinityTableManager.STable GetInfinityTable
    {
        get
        {
            return infinityTable;
        }
    }

    /// <summary>
    /// 해당 층을 플레이 하고 있는 친구 리스트
    /// </summary>
    public List<ClientDataManager.Game_Friend_Info> GetInfintyFriendList
    {
        get
        {
            return infinityFriendList;
        }
    }

    /// <summary>
    /// 해당 층의 상태 리턴
    /// true = 보상을 모두 획득한 상태
    /// </summary>
    public bool CheckRewardComplete
    {
        get
        {
            return isRewardComplete;
        }
    }
    /// <summary>
    /// 해당 층을 진행할 수 있는 상태 리턴
    /// </summary>
    public bool CheckEnterEnable
    {
        get
        {
            return isEnterEnable;
        }
    }

    private void Awake()
    {
        // The label is set once here because its text does not depend on the floor.
        rewardCompleteLb.text = MagiStringUtil.GetString(1112068);
    }

    /// <summary>
    /// 테이블 정보를 표시
    /// </summary>
    public void FloorInit(InfinityTableManager.STable table, bool isDummy = false)
    {
        // 하단의 쓰레기통
        if (isDummy)
        {
            // Dummy rows hide everything and return early, so infinityTable stays null and no
            // click is bound. FloorRefresh reads infinityTable.floorID, so it needs a non-dummy
            // FloorInit first. The tower panel only keeps non-dummy rows in its refresh list.
            SelectGroup.SetActive(false);
            floorInfo.SetActive(false);
            friendGroup.SetActive(false);
            lockSp.SetActive(false);
            return;
        }

        infinityTable = table;

        // Each call adds another subscription, and a second call would fire the handler twice per
        // click. The tower panel calls FloorInit once per row, guarded by its isFirst flag.
        itemClick.onClick += LobbySceneScriptManager.Instance.m_InfinityEvent.OnTowerItemClick;

        FloorRefresh();
    }

    // 층 리프레시
    public void FloorRefresh()
    {
        // Both reward icons start hidden. SetReward turns exactly one back on, and only for the
        // current floor.
        randomIcon.gameObject.SetActive(false);
        goodsIcon.gameObject.SetActive(false);

        titleLb.text = MagiStringUtil.GetReplaceString(1112066, "#@Floor@#", infinityTable.floorID.ToString());

        // Destroys the clones from the previous refresh so repeated refreshes don't stack icons.
        // Null entries are skipped.
        for (int i = 0; i < friendIconList.Count; ++i)
        {
            if (friendIconList[i] != null)
            {
                Destroy(friendIconList[i]);
            }
        }
        friendIconList.Clear();

        // The out argument replaces infinityFriendList with the list the manager returns for this
        // floor.
        if (ClientDataManager.Instance.FIndGameFriend_InfinityFloor(infinityTable.floorID, out infinityFriendList) == true)
        {
            if (friendGroup.activeSelf == false)
            {
                friendGroup.SetActive(true);
            }

            // At most five icons are drawn, so 7 friends give 5 icons and 0 friends give none.
            int listCount = Mathf.Clamp(infinityFriendList.Count, 0, 5);

            GameObject friendGo = null;
            UISprite friendIcon = null;

            // 친구는 최대 5명까지만 표시
            for (int i = 0; i < listCount; ++i)
            {
                // The template's sprite name is set before cloning so that the clone carries this
                // friend's icon.
                friendIconSp.spriteName = infinityFriendList[i].wszIconName;
                friendGo = NGUITools.AddChild(friendGroup, friendIconSp.gameObject);
                friendIconList.Add(friendGo);
                friendIcon = friendGo.GetComponent<UISprite>();
                // Each clone shifts 10 units further left and its depth drops by i. For i = 2 that
                // is 20 left and depth − 2, so earlier friends draw on top.
                friendGo.transform.localPosition = friendIconSp.transform.localPosition + Vector3.left * (10 * i);
                friendIcon.depth -= i;

                friendGo.SetActive(true);
            }
        }
        else
        {
            friendGroup.SetActive(false);
        }

        // With InfinityFloor = 5, floors 1–4 take this cleared branch, floor 5 is current and
        // shows its reward, and floors 6 and up are locked.
        if (ClientDataManager.Instance.InfinityFloor > infinityTable.floorID)
        {
            isRewardComplete = true;
            isEnterEnable = false;

            if (floorInfo.activeSelf == false)
            {
                floorInfo.SetActive(true);
            }

            if (lockSp.activeSelf == true)
            {
                lockSp.SetActive(false);
            }

            if (rewardCompleteLb.gameObject.activeSelf == false)
            {
                rewardCompleteLb.gameObject.SetActive(true);
            }
        }
        else if (ClientDataManager.Instance.InfinityFloor.Equals(infinityTable.floorID))
        {
            isRewardComplete = false;
            isEnterEnable = true;

            if (floorInfo.activeSelf == false)
            {
                floorInfo.SetActive(true);
            }

            if (lockSp.activeSelf == true)
            {
                lockSp.SetActive(false);
            }

            if (rewardCompleteLb.gameObject.activeSelf == true)
            {
                rewardCompleteLb.gameObject.SetActive(false);
            }

            SetReward(infinityTable.itemType, infinityTable.itemValue);
        }
        else
        {
            isRewardComplete = false;
            isEnterEnable = false;

            if (floorInfo.activeSelf == true)
            {
                floorInfo.SetActive(false);
            }

            if (lockSp.activeSelf == false)
            {
                lockSp.SetActive(true);
            }

            if (rewardCompleteLb.gameObject.activeSelf == true)
            {
                rewardCompleteLb.gameObject.SetActive(false);
            }
        }

        // A refresh always clears the selection highlight; OnSelectItem restores it for the chosen
        // row.
        if (SelectGroup.activeSelf == true)
        {
            SelectGroup.SetActive(false);
        }
    }

    // 해당 층이 선택 된 경우
    public void OnSelectItem()
    {
        SelectGroup.SetActive(true);

        // Only a locked floor reaches this. FloorRefresh hid its floorInfo, so selecting it shows
        // the info again. Cleared and current floors already have it visible.
        if (isRewardComplete == false)
        {
            if (isEnterEnable == false)
            {
                if (floorInfo.activeSelf == false)
                {
                    floorInfo.SetActive(true);
                }
            }
        }
    }

    // 아이템 셋팅 (랜덤 박스류는 랜덤 아이콘, 나머지는 일반 아이콘)
    void SetReward(int rewardType, int rewardValue)
    {
        // The listed alchemy types show randomIcon, with a sprite and a grade string from
        // GoodsManager. Every other type shows goodsIcon built from the type and value.
        switch (rewardType)
        {
            case (int)ItemType.AlchemyIceWaterSmall:
            case (int)ItemType.AlchemyIceWaterMiddle:
            case (int)ItemType.AlchemyIceWaterLarge:
            case (int)ItemType.AlchemyIceWaterEX:
            case (int)ItemType.AlchemyAlcoholSmall:
            case (int)ItemType.AlchemyAlcoholMiddle:
            case (int)ItemType.AlchemyAlcoholLarge:
            case (int)ItemType.AlchemyAlcoholEX:
            case (int)ItemType.AlchemySpoonRandom:
            case (int)ItemType.AlchemyYuzuJuiceSmall:
            case (int)ItemType.AlchemyYuzuJuiceMiddle:
            case (int)ItemType.AlchemyYuzuJuiceLarge:
            case (int)ItemType.AlchemyYuzuJuiceEX:
                {
                    randomIcon.gameObject.SetActive(true);
                    randomIcon.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)rewardType),
                        GoodsManager.Instance.GetRandomItemsGrade((ItemType)rewardType).ToString(),
                        true);
                }
                break;
            default:
                {
                    goodsIcon.gameObject.SetActive(true);
                    goodsIcon.SetItem(rewardType, rewardValue, false);
                }
                break;
        }
    }

    // OnDestroy
    void OnDestroy()
    {
        floorBg = null;
        floorInfo= null;
        titleLb= null;
        lockSp= null;
        rewardCompleteLb= null;
        randomIcon= null;
        goodsIcon= null;
        friendGroup= null;
        friendIconSp= null;
        SelectGroup= null;
        itemClick = null;
        infinityTable = null;
        infinityFriendList = null;
    }
}
