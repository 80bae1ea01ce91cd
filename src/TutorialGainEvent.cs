/*
 * Shows tutorial rewards one at a time in a popup with a character, gear or goods icon. OpenFrame
 * runs as a coroutine: it waits for Awake, copies the reward list and shows the first entry. Each
 * CloseFrame call then shows the next reward with a fresh effect until the list is used up. After
 * that it clears the event sequence, refreshes the character panel if that panel is on top, and
 * hides the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialGainEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public GameObject tweenGroup;
    private TweenScale tweenScale;

    public UISprite bgSp;

    public UILabel titleLb;

    public UILabel confirmBtnLb;

    public UICharacterIcon uiCharacterIcon;
    public UIGearIcon uiGearIcon;
    public UIGoodsIcon uiGoodsIcon;

    public GameObject rewardEffect;
    private GameObject createEffect;

    // ======================================= 내부 변수 ======================================= 

    private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();

    /// <summary>
    /// Index of the next reward to show. SetRewardIcon increments it after each display.
    /// </summary>
    int rewardCount;

    private bool isLoadComplete;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        tweenScale = tweenGroup.GetComponent<TweenScale>();

        titleLb.text = MagiStringUtil.GetString(10003003);
        confirmBtnLb.text = MagiStringUtil.GetString(1000128);

        uiCharacterIcon.gameObject.SetActive(false);
        uiGearIcon.gameObject.SetActive(false);
        uiGoodsIcon.gameObject.SetActive(false);

        isLoadComplete = true;
    }

    public IEnumerator OpenFrame(EventSequenceTableManager.EventSequence currentEventSequence, List<RewardKeyPair> list)
    {
        gameObject.SetActive(true);

        while (!isLoadComplete)
        {
            yield return null;
        }

        // The entries are copied into this object's own list. The incoming list must hold at least
        // one reward, because list[0] is read next.
        rewardList.Clear();
        rewardList.AddRange(list);

        rewardCount = 0;
        SetRewardIcon(list[rewardCount]);

        tweenScale.PlayForward();
    }

    void SetRewardIcon(RewardKeyPair pair)
    {
        uiCharacterIcon.gameObject.SetActive(false);
        uiGearIcon.gameObject.SetActive(false);
        uiGoodsIcon.gameObject.SetActive(false);

        // An unknown type leaves all three icons hidden, but it still counts as shown.
        switch (pair.type)
        {
            case "Character":
                uiCharacterIcon.gameObject.SetActive(true);
                CharacterTableManager.CTable table;
                // If the code has no table row, the icon is shown without being filled.
                if (CharacterTableManager.Instance.FindTable(pair.code, out table))
                {
                    uiCharacterIcon.SetItem(table, 1);
                }
                break;

            case "Item":
                uiGearIcon.gameObject.SetActive(true);
                ItemTableManager.STable tableItem;
                if (ItemTableManager.Instance.FindTable(pair.code, out tableItem))
                {
                    uiGearIcon.SetItem(tableItem);
                }
                break;

            case "Goods":
                uiGoodsIcon.gameObject.SetActive(true);
                // For goods, the reward code is cast to ItemType to pick the sprite and the value
                // text.
                uiGoodsIcon.SetItem(GoodsManager.Instance.GetSpriteName((ItemType)pair.code), GoodsManager.Instance.GetRewardGoodsValueText((ItemType)pair.code, pair.count), false);
                break;

            default:
                break;
        }

        rewardCount++;
    }

    public void CloseFrame()
    {
        // With three rewards, the first call shows index 1, the second shows index 2, and the
        // third finds rewardCount at 3 and finishes.
        if (rewardCount < rewardList.Count)
        {
            // Any previous effect is destroyed before a new one is parented to the lobby or
            // dungeon root, chosen by scene mode.
            if (createEffect != null)
            {
                Destroy(createEffect);
            }
            createEffect = NGUITools.AddChild(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby) ? LobbySceneScriptManager.Instance.m_Root : DungeonSceneScriptManager.Instance.m_Root, rewardEffect, true);
            SetRewardIcon(rewardList[rewardCount]);
            return;
        }

        TutorialManager.Instance.ClearEventSequence();

        if (createEffect != null)
        {
            Destroy(createEffect);
        }

        // 캐릭터의 보상에는 x2 증가 연출이 없다. 그러므로 이곳에서 캐릭터 갱신
        switch (ClientDataManager.Instance.CurrentTopPanel)
        {
            case ClientDataManager.Panel_Type.Panel_Character:
                LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();
                break;
        }

        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 인스펙터에서 연결이 가능한 TweenAlpha 함수.
    /// </summary>
    public void TweenComplete()
    {
        // Runs when the open tween finishes, and spawns the effect only if a prefab is assigned.
        if (rewardEffect != null)
        {
            createEffect = NGUITools.AddChild(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby) ? LobbySceneScriptManager.Instance.m_Root : DungeonSceneScriptManager.Instance.m_Root, rewardEffect, true);
        }
    }

    void OnDestroy()
    {
        tweenGroup = null;
        tweenScale = null;
        bgSp = null;
        titleLb = null;
        confirmBtnLb = null;
        uiCharacterIcon = null;
        uiGearIcon = null;
        uiGoodsIcon = null;
        rewardEffect = null;
        createEffect = null;
        rewardList = null;
    }
}
