/*
 * Lays out one stage marker on the dungeon map. Init places it, labels it, scores it with 0 to 3
 * stars from the player's clear time and decides whether it reacts to clicks. Cleared stages, the
 * stage in progress, and a stage that CheckPrevStageInfo accepts all get the click handler; the
 * last two also get a fire effect that is loaded once and then reused. SetSprite turns the star
 * count into a flag, a star sprite and a text colour.
 */
using UnityEngine;

using System;

using Magi;

public class UIDungeonSelectIcon : MonoBehaviour
{
	public UISprite flagSp;
	public UILabel numberLb;
	public UISprite starSp;
    public GameObject bossArt;
    /// <summary>
    /// Created by LoadEffectCompleteCB on first use and only toggled active afterwards.
    /// </summary>
    GameObject currentSelectEffect;

    [HideInInspector]
    public int levelItemIndex;

	public Color[] textColor;

    enum ColorIndex
    {
        Type_None = -1,

        Type_Enable,
        Type_Disable,

        Type_End
    }

    UIEventListener eventListener;

    void Awake()
    {
        eventListener = GetComponent<UIEventListener>();
    }

    public void Reset()
    {
        transform.localPosition = Vector3.zero;
        // Removing the handler before Init adds it again keeps a reused icon from being subscribed
        // twice; removing a handler that is not subscribed does nothing.
        eventListener.onClick -= LobbySceneScriptManager.Instance.m_DungeonSelectEvent.OnDungeonStageClick;
        if(currentSelectEffect != null)
            currentSelectEffect.SetActive(false);
        gameObject.SetActive(false);
    }

    public void Init(StageTableManager.CTable m_Stage_Table, Vector3 pos, out int starCount, bool isLastStage = false)
    {
        // Every Init starts from the reset state, so no handler or effect from an earlier stage
        // carries over.
        Reset();

        starCount = 0;

        gameObject.SetActive(true);
        transform.localPosition = pos;
        numberLb.text = MagiStringUtil.GetString(m_Stage_Table.nStageDest);

        if (bossArt != null)
            bossArt.SetActive(isLastStage);

        ClientDataManager.Stage_Clear_Info clearInfo;
        if (ClientDataManager.Instance.FindStage_Info(m_Stage_Table.id, out clearInfo))
        {
            eventListener.onClick += LobbySceneScriptManager.Instance.m_DungeonSelectEvent.OnDungeonStageClick;

            StageRewardTableManager.SRewardTable rewardTable;
            if (StageRewardTableManager.Instance.FindStageRewardTable(m_Stage_Table.id, out rewardTable))
            {
                // Three stars at or under nStarTime00, two at or under nStarTime01, otherwise one;
                // with limits of 60 and 120, a clear time of 90 gives 2. A cleared stage with no
                // reward table keeps 0 stars.
                starCount = clearInfo.nClearTime <= rewardTable.nStarTime00 ? 3 : clearInfo.nClearTime <= rewardTable.nStarTime01 ? 2 : 1;
            }

        }
        else
        {
            //진행중인 스테이지 표시하기 가장 마지막 Clear 정보
            if (StageTableManager.Instance.GetDivisingStageID.Equals(m_Stage_Table.id))
            {
                
                if (currentSelectEffect != null)
                {
                    currentSelectEffect.SetActive(true);    
                }
                else
                {
                    // The effect prefab loads asynchronously; the callback instantiates and shows
                    // it, while later Init calls just reactivate the cached copy.
                    Magi.LoadAssetbundle.LoadPrefabComplateCB loadCompleteCB = LoadEffectCompleteCB;
                    PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_stage/UI_stage_fire".ToLower(), Guid.Empty, loadCompleteCB);
                }

                eventListener.onClick += LobbySceneScriptManager.Instance.m_DungeonSelectEvent.OnDungeonStageClick;
            }
            //다음 스테이지가 열려 있는지 체크
            else if (LobbySceneScriptManager.Instance.m_DungeonSelectEvent.CheckPrevStageInfo(m_Stage_Table))
            {
                if (currentSelectEffect != null)
                {
                    currentSelectEffect.SetActive(true);    
                }
                else
                {
                    Magi.LoadAssetbundle.LoadPrefabComplateCB loadCompleteCB = LoadEffectCompleteCB;
                    PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_stage/UI_stage_fire".ToLower(), Guid.Empty, loadCompleteCB);
                }

                eventListener.onClick += LobbySceneScriptManager.Instance.m_DungeonSelectEvent.OnDungeonStageClick;
            }
        }

        SetSprite(starCount);
    }

    void SetSprite(int starCount)
    {
        // A star count of 0 hides the star sprite and uses the disabled text colour.
        starSp.gameObject.SetActive(!starCount.Equals(0));

		string[] flagNames = { "map_icon_flag_redA", "map_icon_flag_brown_A", "map_icon_flag_silver_A", "map_icon_flag_gold_A" };
		string[] starNames = { string.Empty, "map_icon_star1", "map_icon_star2", "map_icon_star3" };

        numberLb.color = textColor[(starCount.Equals(0) ? (int)ColorIndex.Type_Disable : (int)ColorIndex.Type_Enable)];
		// starCount indexes both arrays directly, so it must lie in the range 0 to 3.
		flagSp.spriteName = flagNames[starCount];
		starSp.spriteName = starNames[starCount];
    }

    void LoadEffectCompleteCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        currentSelectEffect = Instantiate(o) as GameObject;
        currentSelectEffect.transform.parent = transform;
        // Position and scale are copied from the prefab so the effect keeps its authored offset
        // under this icon.
        currentSelectEffect.transform.localPosition = o.transform.localPosition;
        currentSelectEffect.transform.localScale = o.transform.localScale;
        currentSelectEffect.SetActive(true);
    }

    void OnDestroy()
    {
        flagSp = null;
        numberLb = null;
        starSp = null;
        bossArt = null;

        currentSelectEffect = null;

        textColor = null;
        eventListener = null;
    }
}
