/*
 * Plays the reveal for a compose or promote result. OpenFrame hides the loading screen and the
 * main bar, posts a chat notice for grade 5 or higher, and starts SetResult. SetResult spawns a
 * burst effect, waits 1.55 seconds, spawns a background effect chosen by the new gear's element,
 * and then shows the new gear with its stats set against the old ones. Spawned effects are kept in
 * createEffectList so DestroyAll can remove them on the next result or on close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGearResultFrame : MonoBehaviour
{
    public GameObject tweenGroup;              // 트윈 그룹

    public UILabel titleLb;                    // 타이틀 레이블
    public UILabel okBtnLb;

    public UIGearIcon uiGearIcon;              // 기어 아이콘

    public UILabel infoTitleLb;                // 기어 정보 타이틀 레이블

    public UIGearBasicInfo uiBasicInfo;             // 기본 정보

    public GameObject bombEffect;              // 폭발 이팩트
    public GameObject[] backEffectGroup;       // 배경 이펙트 표시

    private List<GameObject> createEffectList;

    /// <summary>
    /// False while SetResult is between spawning the burst and showing the gear.
    /// </summary>
    private bool isLoadComplete = true;

    private void Awake()
    {
        if (okBtnLb != null)
        {
            okBtnLb.text = MagiStringUtil.GetString(1000128);
        }

        if (infoTitleLb != null)
        {
            infoTitleLb.text = MagiStringUtil.GetString(1007109);
        }

        if (uiBasicInfo != null)
        {
            uiBasicInfo.Init();
        }

        tweenGroup.SetActive(false);
    }

    public void OpenFrame(ClientDataManager.Gear_Info beforeGearInfo, ClientDataManager.Gear_Info afterGearInfo, GearManagerResultType type)
    {
        gameObject.SetActive(true);

        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
        LobbySceneScriptManager.Instance.m_MainBarEvent.CloseMainBar();

        if (afterGearInfo.grade >= 5)   // 5등급 이상의 아이템을 획득할 경우 채팅 방에 메세지 보내기
        {
            // The chat notice type differs between compose and other results.
            ChatManager.Instance.SendGetItem(type.Equals(GearManagerResultType.Type_Compose) ? 8 : 9, afterGearInfo.itemID);
        }

        StartCoroutine(SetResult(beforeGearInfo, afterGearInfo, type));
    }

    private IEnumerator SetResult(ClientDataManager.Gear_Info beforeGearInfo, ClientDataManager.Gear_Info afterGearInfo, GearManagerResultType type)
    {
        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(type.Equals(GearManagerResultType.Type_Compose) ? 1007191 : 1007192);
        }

        // Clears effects left over from a previous result before spawning new ones.
        DestroyAll();

        createEffectList = new List<GameObject>();

        isLoadComplete = false;

        tweenGroup.SetActive(false);

        uiGearIcon.gameObject.SetActive(false);

        GameObject createBombEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, bombEffect, true);
        createBombEffect.transform.localPosition = bombEffect.transform.localPosition;
        createEffectList.Add(createBombEffect);

        // The gear and its stats stay hidden until this wait ends.
        yield return new WaitForSeconds(1.55f);

        GameObject createBackEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, backEffectGroup[GetEffectIndex(afterGearInfo.itemType)], true);
        // The background effect is placed at the icon's world position.
        createBackEffect.transform.position = uiGearIcon.transform.position;
        createEffectList.Add(createBackEffect);

        uiGearIcon.gameObject.SetActive(true);

        uiGearIcon.SetItem(afterGearInfo);
        uiBasicInfo.Init(afterGearInfo, beforeGearInfo);        

        tweenGroup.SetActive(true);

        isLoadComplete = true;
    }

    public void OnCloseButton()
    {
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
        {
            TutorialManager.Instance.ClearSelectEventSequence();
        }

        CloseFrame();
    }

    public void CloseFrame()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        DestroyAll();

        tweenGroup.SetActive(false);

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool exist = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out exist))
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        // Brings back the main bar that OpenFrame closed.
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reopens the character info frame on the gear tab for the selected player's monster, but only
    /// if that monster is found.
    /// </summary>
    public void OnOk()
    {
        ClientDataManager.Mon_Info nowMonsterInfo;

        if (ClientDataManager.Instance.FindMonsterInfo(ClientDataManager.Instance.Cur_Select_Player_ID, out nowMonsterInfo))
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterInfoFrame(nowMonsterInfo, UICharacterInfoButtonIndex.Type_Gear_Info);
        }
    }

    /// <summary>
    /// Destroys each effect that still exists and drops the list; entries Unity already destroyed
    /// compare equal to null and are skipped.
    /// </summary>
    private void DestroyAll()
    {
        if (createEffectList == null)
        {
            return;
        }

        for (int i = 0; i < createEffectList.Count; i++)
        {
            if (createEffectList[i] != null)
            {
                Destroy(createEffectList[i]);
            }
        }

        createEffectList = null;
    }

    /// <summary>
    /// Maps the element type to a slot of backEffectGroup, for example Type_Fire to 0 and Type_Wind
    /// to 5, so backEffectGroup needs six entries; any other type gives -1.
    /// </summary>
    private int GetEffectIndex(ItemTableManager.ItemType type)
    {
        switch (type)
        {
            case ItemTableManager.ItemType.Type_Light:
                return 4;
            case ItemTableManager.ItemType.Type_Fire:
                return 0;
            case ItemTableManager.ItemType.Type_Wind:
                return 5;
            case ItemTableManager.ItemType.Type_Dark:
                return 3;
            case ItemTableManager.ItemType.Type_Earth:
                return 1;
            case ItemTableManager.ItemType.Type_Water:
                return 2;
        }

        return -1;
    }

    private void OnDestroy()
    {
        tweenGroup = null;
        titleLb = null;
        okBtnLb = null;
        uiGearIcon = null;
        infoTitleLb = null;

        uiBasicInfo = null;

        bombEffect = null;
        backEffectGroup = null;
        createEffectList = null;
    }
}
