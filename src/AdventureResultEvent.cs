/*
 * Runs the results panel shown when a dungeon run ends. It shows success or failure, counts the
 * play time, gold and experience up, fills team experience bars, then saves the new levels and
 * offers the navigation buttons. SetAdventureResultInfo and SetResultUserInfoHash store the reward
 * and the rank-up flag, and they must run before the values are read. OpenAdventureResult fills
 * the panel and starts UpdateInfo, which waits for TweenPositionComplete to raise isUpdateStart.
 * While that flag is up, FixedUpdate animates the counters for updateCloseTime seconds. UpdateInfo
 * then writes the exact values and saves progress, and TweenScaleComplete spawns effects, stars
 * and the optional auto-loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Awake dereferences the public references without null checks, except for teamGroup entries, so
/// every other reference must be assigned before Awake runs.
/// </summary>
public class AdventureResultEvent : MonoBehaviour
{
    /// <summary>
    /// Indexes into textColor. Success and Fail are read, so textColor needs at least two entries.
    /// </summary>
    private enum ColorIndex
    {
        Type_None	= -1,
        Type_Success	= 0,
        Type_Fail		= 1,
        Type_End		= 2
    }

    /// <summary>
    /// Indexes into effect. Success, fail and star prefabs are read, so effect needs at least three
    /// entries.
    /// </summary>
    private enum EffectIndex
    {
        Type_None				= -1,
        Type_SuccessEffect		= 0,
        Type_FailEffect			= 1,
        Type_StarEffect			= 2,
        Type_End				= 3
    }

    public UILabel titleLb = null;
    private	TweenScale	titleTweenScale = null;										//스테이지 클리어 및 실패 타이틀 스케일 트윈

    public UISprite bgSp = null;

    public GameObject leftGroup = null;
    private	TweenPosition	leftTweenPos = null;
    public UILabel areaTitleLb = null;
    /// <summary>
    /// Local position for each star. UpdateClearStar can read up to three entries.
    /// </summary>
    public Vector3[] starPos = null;

    /// <summary>
    /// Team slots. SetAdventurePanelInfo activates one slot per team member, and inactive slots are
    /// skipped by FixedUpdate and UpdateInfo through obj.activeSelf.
    /// </summary>
    public UIAdventureResultTeamIcon[] teamGroup = null;

    public GameObject rightGroup = null;
    private TweenPosition rightTweenPos = null;
    public GameObject timeNewRecordObj = null;
    public UILabel timeNewRecordLb = null;
    public GameObject timeNewRecordBackObj = null;
    public UILabel timeTitleLb = null;
    public UILabel timeValueLb = null;
    public UILabel expTitleLb = null;
    public UILabel expValueLb = null;
    public UILabel goldValueLb = null;

    public UIRewardBoxFrame uiRewardBoxFrame = null;
    public GameObject iconGroup = null;
    /// <summary>
    /// Buttons whose icon type SetButton reads and may rewrite. A rewritten type changes which case
    /// it matches on the next call.
    /// </summary>
    public UIMenuIcon[] menuIconGroup = null;

    public Color[] textColor = null;
    public GameObject[] effect = null;

    /// <summary>
    /// Filled by OpenAdventureResult. SetAdventurePanelInfo later reads nDest from it for the area
    /// title.
    /// </summary>
    private StageTableManager.CTable currentStageTable = null;

    /// <summary>
    /// Cleared and refilled with exactly one entry by each SetAdventureResultInfo call. It is
    /// handed to the reward box effect and the reward frame.
    /// </summary>
    private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();
    /// <summary>
    /// Holds the most recent reward. CheckEnterEnable reads its type to pick the inventory limit to
    /// check.
    /// </summary>
    private RewardKeyPair rewardKeyPair = new RewardKeyPair();

    private List<ClientDataManager.Mon_Info> teamInfo = new List<ClientDataManager.Mon_Info>();

    /// <summary>
    /// Whole seconds from the dungeon play time. The fractional part is dropped by the int cast in
    /// SetAdventureResultInfo.
    /// </summary>
    private int playTime = 0;
    private int rewardExp = 0;
    private int rewardGold = 0;

    /// <summary>
    /// Set after the first next or previous dungeon press, so the selected stage moves at most once
    /// even if a press repeats while a request is pending.
    /// </summary>
    private bool isSetNextDungeon = false;

    /// <summary>
    /// Length in seconds of the count-up. UpdateInfo waits this long before ending it, and star
    /// spacing is a third of it (1.5 × 0.33 = 0.495 s).
    /// </summary>
    private float updateCloseTime = 1.5f;
    /// <summary>
    /// Raised by TweenPositionComplete and lowered by UpdateInfo after updateCloseTime. FixedUpdate
    /// does nothing while it is false.
    /// </summary>
    private bool isUpdateStart = false;
    /// <summary>
    /// Seconds elapsed in the count-up. updateValue / updateCloseTime is the fraction of each
    /// target value shown so far.
    /// </summary>
    private float updateValue = 0.0f;

    // Use this for initialization

    void Awake()
    {
        // Every slot starts hidden with its level-up badge off. SetAdventurePanelInfo re-enables
        // only the slots that have a team member.
        for(int i=0; i<teamGroup.Length; i++)
        {
            if(teamGroup[i] != null)
            {
                teamGroup[i].levelUpLb.text = MagiStringUtil.GetString(1106019);
                teamGroup[i].levelUpGroup.SetActive(false);
                teamGroup[i].obj.SetActive(false);
            }
        }

        isSetNextDungeon = false;

        // Tween components are cached so UpdateInfo can play them without looking them up again.
        titleTweenScale = titleLb.gameObject.GetComponent<TweenScale>();
        leftTweenPos = leftGroup.GetComponent<TweenPosition>();
        rightTweenPos = rightGroup.GetComponent<TweenPosition>();

        titleLb.gameObject.SetActive(false);
        leftGroup.SetActive(false);
        rightGroup.SetActive(false);
        iconGroup.SetActive(false);
        timeNewRecordObj.SetActive(false);
        // The panel stays hidden until OpenAdventureResult reactivates it.
        this.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        // Counting happens only between TweenPositionComplete and the end of UpdateInfo's wait.
        if (!isUpdateStart)
            return;

        // Interpolated time, e.g. playTime 150 with updateValue 0.75 gives 150 × 0.75 / 1.5 = 75
        // s, shown as minutes "01" and seconds "15".
        float playTimeValue = playTime * updateValue / updateCloseTime;
        // From 3600 s onward the display is capped at 59 minutes 59 seconds instead of showing
        // hours.
        if(playTimeValue >= 3600.0f)
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101018, "#@Min@#", "59", "#@Sec@#", "59");
        }
        else if(playTimeValue > 59f)
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101018, "#@Min@#", string.Format("{0:D2}", (int)(playTimeValue / 60)), "#@Sec@#", string.Format("{0:D2}", (int)(playTimeValue % 60)));
        }
        else
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101017, "#@Value@#", string.Format("{0:D2}", (int)(playTimeValue % 60)));
        }

        // Gold and experience grow linearly with the same fraction. The int cast truncates, so the
        // last frame may fall short, which is why UpdateInfo writes exact totals afterwards.
        goldValueLb.text = string.Format("{0:n0}", (int)(rewardGold * updateValue / updateCloseTime));
        expValueLb.text = string.Format("{0:n0}", (int)(rewardExp * updateValue / updateCloseTime));

        // Each step adds rewardExp × deltaTime / updateCloseTime, so over the full window about
        // rewardExp is added to each bar. The bars are for display only; saved levels come from
        // UpdateInfo.
        for (int i=0; i<teamGroup.Length; i++)
        {
            if (!teamGroup[i].obj.activeSelf)
                continue;

            // Members already at max level keep a full bar and receive nothing.
            if (teamGroup[i].isMaxLevel)
                continue;

            teamGroup[i].curExp += (rewardExp * Time.deltaTime / updateCloseTime);

            // On overflow the level rises by one, experience restarts at 0 and the leftover is
            // dropped. For example, 90 of 100 plus a step of 15 gives 105, so the level rises and
            // the bar empties.
            if (teamGroup[i].curExp <= teamGroup[i].maxExp)
            {
                teamGroup[i].expSl.value = Mathf.Clamp(teamGroup[i].curExp / teamGroup[i].maxExp, 0.0f, 1.0f);
            }
            else
            {
                // isLevelUp is kept so UpdateInfo shows the level-up badge later.
                teamGroup[i].isLevelUp = true;
                teamGroup[i].curLevel += 1;
                // Once the new level equals nMaxLevel, later steps skip this member and the bar is
                // pinned full.
                teamGroup[i].isMaxLevel = teamGroup[i].curLevel.Equals(teamGroup[i].characterIcon.CharacterItemMonInfo.nMaxLevel);

                teamGroup[i].characterIcon.SetLevel(teamGroup[i].curLevel, !teamGroup[i].characterIcon.CharacterItemMonInfo.nEnchantLevel.Equals(0));
                teamGroup[i].curExp = 0;
                teamGroup[i].maxExp = ServerValueTableManager.Instance.Get_Level_MaxExp(teamGroup[i].curLevel);
                teamGroup[i].expSl.value = teamGroup[i].isMaxLevel ? 1.0f : 0.0f;
            }
        }

        // The increment comes after drawing, so the first counted frame shows zero.
        updateValue += Time.deltaTime;
    }

    public void OpenAdventureResult()
    {
        // The result panel becomes the top panel, and the values of earlier panels are reset.
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Adventure_Result;
        ClientDataManager.Instance.AllReset_PrevPanel_Value();

        // currentStageTable must be looked up before SetAdventurePanelInfo runs, because that
        // method reads nDest from it.
        if(StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out currentStageTable))
        {
            bgSp.spriteName = currentStageTable.backgroundImg;
        }

        bool isSuccess = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success;

        // On failure the reward-open state is passed as true, so the navigation buttons appear at
        // once. On success only the action button shows until OnAdventureOpenRewardBoxFrame calls
        // SetButton(true, ...).
        SetButton(!isSuccess, isSuccess);
        SetAdventurePanelInfo(isSuccess);

        this.gameObject.SetActive(true);
        // Started by name. The rest of the reveal sequence runs in this coroutine.
        StartCoroutine("UpdateInfo");
    }

    IEnumerator UpdateInfo()
    {
        leftGroup.SetActive(true);
        leftTweenPos.PlayForward();

        // The right group, with time, gold and experience, slides in only past the first step.
        // SetAdventurePanelInfo recenters the left group when failure happens at step 1.
        if (StageManager.Instance.StageCurStep > 1)
        {
            rightGroup.SetActive(true);
            rightTweenPos.PlayForward();
        }

        // Polls each frame until TweenPositionComplete raises the flag. If it is never raised, the
        // sequence stops here.
        while (!isUpdateStart)
        {
            yield return null;
        }

        // The title scale tween runs while FixedUpdate counts. Its completion triggers
        // TweenScaleComplete's effects.
        titleLb.gameObject.SetActive(true);
        titleTweenScale.PlayForward();

        // Waits the same duration the counters use, so the animation reaches roughly its target
        // before it is stopped.
        yield return new WaitForSeconds(updateCloseTime);
        
        iconGroup.SetActive(true);
        // The reward box becomes touchable only after counting ends. Touching it opens the rewards
        // through OnAdventureOpenRewardBoxFrame.
        uiRewardBoxFrame.iconObj.GetComponent<UIEventListener>().onTouch += OnAdventureOpenRewardBoxFrame;

        // Lowering the flag stops FixedUpdate. The exact final values then replace the truncated
        // interpolated text.
        isUpdateStart = false;

        if(playTime >= 3600)
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101018, "#@Min@#", "59", "#@Sec@#", "59");
        }
        else if (playTime > 59)
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101018, "#@Min@#", string.Format("{0:D2}", (int)(playTime / 60)), "#@Sec@#", string.Format("{0:D2}", (int)(playTime % 60)));
        }
        else
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101017, "#@Value@#", string.Format("{0:D2}", (int)(playTime % 60)));
        }

        goldValueLb.text = string.Format("{0:n0}", rewardGold);
        expValueLb.text = string.Format("{0:n0}", rewardExp);

        // The new-record badge pops in only when the dungeon reports a new record.
        if (DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_New_Record)
        {
            TweenScale tweenScale = timeNewRecordBackObj.gameObject.GetComponent<TweenScale>();
            timeNewRecordObj.SetActive(true);
            tweenScale.PlayForward();
        }

        // Saved progress is recomputed from accrued experience plus the reward through
        // Get_Level_Exp, so it does not depend on the animated bar values.
        for (int i=0; i<teamGroup.Length; i++)
        {
            if (!teamGroup[i].obj.activeSelf)
                continue;

            ClientDataManager.Mon_Info monInfo = teamGroup[i].characterIcon.CharacterItemMonInfo;

            int curLevel = 0;
            long curExp = 0;
            long curMaxExp = 0;
            ServerValueTableManager.Instance.Get_Level_Exp(monInfo.nAccrueExp + rewardExp, out curLevel, out curExp, out curMaxExp);            

            monInfo.nLevel = curLevel;
            monInfo.nCurExp = curExp;
            monInfo.nCurMaxExp = curMaxExp;
            // Accrued experience is increased after the lookup, which already used the summed
            // value.
            monInfo.nAccrueExp += rewardExp;
            // Only the displayed level is clamped to 1..nMaxLevel. monInfo.nLevel keeps the value
            // returned by the lookup.
            curLevel = Mathf.Clamp(curLevel, 1, monInfo.nMaxLevel);
            monInfo.bIsMaxLevel = curLevel.Equals(monInfo.nMaxLevel);
            teamGroup[i].characterIcon.SetLevel(curLevel, !teamGroup[i].characterIcon.CharacterItemMonInfo.nEnchantLevel.Equals(0));
            // The percent text truncates, e.g. 30 of 120 gives 0.25 and "25%". Max-level members
            // get a full bar and a fixed string instead.
            teamGroup[i].expSl.value = monInfo.bIsMaxLevel ? 1.0f : Mathf.Clamp((float)curExp / (float)curMaxExp, 0.0f, 1.0f);
            teamGroup[i].expSl.valueWidget.text = monInfo.bIsMaxLevel ? MagiStringUtil.GetString(1000146) : string.Format("{0}%", (int)(teamGroup[i].expSl.value * 100.0f));

            // The badge appears only if the FixedUpdate animation crossed a level boundary.
            if (teamGroup[i].isLevelUp)
            {
                TweenScale tweenScale = teamGroup[i].levelUpBackObj.GetComponent<TweenScale>();
                teamGroup[i].levelUpGroup.SetActive(true);
                tweenScale.PlayForward();
            }

            // The updated monster data is written back to ClientDataManager through
            // Add_Monster_Info with all its current fields.
            ClientDataManager.Instance.Add_Monster_Info(monInfo.guid, monInfo.nMonID, monInfo.nTableID, monInfo.equipGearList, monInfo.nPassiveSlot, monInfo.nLevel, monInfo.nAccrueExp, monInfo.nEnchantLevel, monInfo.nEnchantPoint, monInfo.nPowerUp, monInfo.nPowerUpExp, monInfo.nBattleHP, monInfo.skillLevelGroup, monInfo.team);
        }

        // A running tutorial takes priority. Otherwise rank-up is shown here only on failure; on
        // success it is left to RewardComplete after the reward box.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.CheckTutorial();
        }
        else
        {
            if (!DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success)
            {
                if (ClientDataManager.Instance.CheckRankUp)
                {
                    // The rank-up prefab is loaded once. LoadPanelComplateCB caches it in
                    // m_RankUpFrame, so later rank-ups reuse it.
                    if (DungeonSceneScriptManager.Instance.m_RankUpFrame == null)
                    {
                        Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
                        PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_rankup_panel/Panel_Rank_Up_UI".ToLower(), Guid.Empty, loadComplateCB);
                    }
                    else
                    {
                        DungeonSceneScriptManager.Instance.m_RankUpFrame.OpenRankUp();
                    }
                }
            }
        }
    }

    IEnumerator UpdateClearStar()
    {
        // Stars depend on clear time. Below nStarTime00 gives 3, from nStarTime00 through
        // nStarTime01 gives 2, and above that gives 1. For example, thresholds 60 and 120 with a
        // clear time of 90 give 2. Failure or a failed lookup leaves 0.
        int starCount = 0;
        ClientDataManager.Stage_Clear_Info stage_Info = new ClientDataManager.Stage_Clear_Info();
        StageRewardTableManager.SRewardTable stage_Reward = null;
        if (DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success)
        {
            if(ClientDataManager.Instance.FindStage_Info(StageManager.Instance.CurrentStageID, out stage_Info) && StageRewardTableManager.Instance.FindStageRewardTable(StageManager.Instance.CurrentStageID, out stage_Reward))
            {
                if(stage_Info.nClearTime < stage_Reward.nStarTime00)
                {
                    starCount = 3;
                }
                else if(stage_Info.nClearTime >= stage_Reward.nStarTime00 && stage_Info.nClearTime <= stage_Reward.nStarTime01)
                {
                    starCount = 2;
                }
                else
                {
                    starCount = 1;
                }
            }
        }

        // During a tutorial three stars are always shown, whatever the outcome.
        if (TutorialManager.Instance.CheckTutorialProgress)
            starCount = 3;

        float durationTime = updateCloseTime * 0.33f;

        for (int i = 0; i < starCount; i++)
        {
            // Each star effect is added under the scene root at its starPos slot, and the reveals
            // are spaced by durationTime.
            GameObject starEffectObj = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, effect[(int)EffectIndex.Type_StarEffect]);
            starEffectObj.transform.localPosition = starPos[i];

            yield return new WaitForSeconds(durationTime);
        }
    }

    public void SetAdventureResultInfo(int defaultExp, int defaultGold, string type, int code, int id, int count)
    {
        // Play time is read here, so this call must come before the count-up to show the right
        // time.
        playTime = (int)DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime;
        rewardGold = defaultGold;
        rewardExp = defaultExp;

        // Cleared first, so the list always ends with exactly this one reward.
        rewardList.Clear();
        rewardKeyPair = new RewardKeyPair();
        rewardKeyPair.type = type;
        rewardKeyPair.code = code;
        rewardKeyPair.count = count;

        // Only "Character" and "Item" are registered in client data right away. Other types exist
        // only in rewardList.
        switch(type)
        {
            case "Character":
                {
                    // id becomes the monster ID and code the table ID. The new character gets a
                    // fresh Guid, level 1, zero experience, battle HP 100 and the player team.
                    ClientDataManager.Instance.Add_Monster_Info(System.Guid.NewGuid(), id, code,  new List<int>() ,0, 1, 0, 0, 0, 0,0, 100, ClientDataManager.Instance.InitSkillLevelGroup(), CharacterTeam.Type_Player);
                }
                break;

            case "Item":
                ClientDataManager.Instance.Add_Gear_Info(id, code, 0, 0, 0, CharacterTeam.Type_Player);
                break;
        }

        rewardList.Add(rewardKeyPair);
    }

    public void SetResultUserInfoHash(Hashtable userHash)
    {
        // Rank-up is detected by comparing the rank level before and after the server hash is
        // applied. This must run before UpdateInfo, RewardComplete or InitAutoLoop read
        // CheckRankUp.
        int prevLevel = ClientDataManager.Instance.OwnRankLevel;
        ClientDataManager.Instance.SetUserHash(userHash);
        ClientDataManager.Instance.CheckRankUp = !prevLevel.Equals(ClientDataManager.Instance.OwnRankLevel);
    }
    
    public void TweenPositionComplete()
    {
        // Releases UpdateInfo's wait and starts the FixedUpdate counters.
        isUpdateStart = true;
    }

    public void TweenScaleComplete()
    {
        if(DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success)
        {
            // The spawned copy takes the prefab's own local position, because AddChild places it
            // under a different parent.
            GameObject effectObj = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, effect[(int)EffectIndex.Type_SuccessEffect]);
            effectObj.transform.localPosition = effect[(int)EffectIndex.Type_SuccessEffect].transform.localPosition;

            StartCoroutine("UpdateClearStar");
        }
        else
        {
            GameObject effectObj = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, effect[(int)EffectIndex.Type_FailEffect]);
            effectObj.transform.localPosition = effect[(int)EffectIndex.Type_FailEffect].transform.localPosition;
        }

        // With the auto-loop item active for the current game mode, the next run is scheduled
        // automatically. CancelAutoLoop can stop it by name.
        if(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Loop, ClientDataManager.Instance.SelectGameMode))
        {
            StartCoroutine("InitAutoLoop");
        }
    }

    private void SetAdventurePanelInfo(bool isSuccess)
    {
        titleLb.text = MagiStringUtil.GetString((isSuccess ? 1106002 : 1106003));
        titleLb.color = textColor[isSuccess ? (int)ColorIndex.Type_Success : (int)ColorIndex.Type_Fail];

        // On success only the stage name is shown. On failure the current and maximum step are
        // added.
        areaTitleLb.text = isSuccess ? MagiStringUtil.GetReplaceString(1106009, "#@Title@#", MagiStringUtil.GetString(currentStageTable.nDest)) : MagiStringUtil.GetReplaceString(1106010, "#@Title@#", MagiStringUtil.GetString(currentStageTable.nDest), "#@Value01@#", StageManager.Instance.StageCurStep.ToString(), "#@Value02@#", StageManager.Instance.StageMaxStep.ToString());
        areaTitleLb.color = isSuccess ? areaTitleLb.color : textColor[(int)ColorIndex.Type_Fail];

        if (!isSuccess)
        {
            // Failing at step 1 hides the right group (see UpdateInfo), so the left group is
            // centered. For example, (-200, 40) becomes (0, 40), and its tween rises from (0,
            // -630) to there.
            if (StageManager.Instance.StageCurStep.Equals(1))
            {
                leftGroup.transform.localPosition = Vector3.zero + (Vector3.up * leftGroup.transform.localPosition.y);
                leftTweenPos.from = Vector3.zero + (Vector3.up * -630.0f);
                leftTweenPos.to = leftGroup.transform.localPosition;
            }
        }

        // Slots beyond the team size stay hidden. If GetMyTeamList fails, no slot is shown.
        if(ClientDataManager.Instance.GetMyTeamList(ref teamInfo))
        {
            for(int i=0; i<teamGroup.Length; i++)
            {
                if (teamInfo.Count <= i)
                    continue;

                teamGroup[i].obj.SetActive(true);
                teamGroup[i].characterIcon.SetItem(teamInfo[i], false);
                teamGroup[i].isMaxLevel = teamInfo[i].bIsMaxLevel;
                teamGroup[i].curLevel = teamInfo[i].nLevel;
                teamGroup[i].curExp = teamInfo[i].nCurExp;
                teamGroup[i].maxExp = teamInfo[i].nCurMaxExp;
                // Bars start from stored experience. Percent text stays empty until UpdateInfo
                // writes final values.
                teamGroup[i].expSl.value = teamInfo[i].bIsMaxLevel ? 1.0f : Mathf.Clamp((float)teamInfo[i].nCurExp / (float)teamInfo[i].nCurMaxExp, 0.0f, 1.0f);
                teamGroup[i].expSl.valueWidget.text = string.Empty;
            }
        }

        timeNewRecordLb.text = MagiStringUtil.GetString(1106011);
        timeTitleLb.text = MagiStringUtil.GetString(1106004);
        timeTitleLb.color = isSuccess ? timeTitleLb.color : textColor[(int)ColorIndex.Type_Fail];
        expTitleLb.text = MagiStringUtil.GetString(1106005);
        expTitleLb.color = isSuccess ? expTitleLb.color : textColor[(int)ColorIndex.Type_Fail];

        // Emptied so nothing appears before FixedUpdate starts counting.
        timeValueLb.text = string.Empty;
        goldValueLb.text = string.Empty;
        expValueLb.text = string.Empty;

        uiRewardBoxFrame.InitFrame(isSuccess);
    }

    /// <summary>
    /// isRewardOpen false shows only the action button. True hides it and shows the navigation
    /// buttons. Icon types not listed are left untouched.
    /// </summary>
    private void SetButton(bool isRewardOpen, bool isSuccess)
    {
        int stageGroupType = ClientDataManager.Instance.SelectedStageGroup_Type;
        int stageGroupID = ClientDataManager.Instance.SelectedStageGroup_ID;
        int stageID = ClientDataManager.Instance.SelectedStage;

        bool isNextDungeon = true;

        for (int i=0; i<menuIconGroup.Length; i++)
        {
            switch (menuIconGroup[i].menuIcon.icon)
            {
                case EIcon.Type_Adventure_Action:
                    menuIconGroup[i].menuIcon.text.text = MagiStringUtil.GetString(1106001);
                    menuIconGroup[i].gameObject.SetActive(!isRewardOpen);
                    break;

                case EIcon.Type_Adventure_Add_Action:
                    {
                        if (isSuccess)
                        {
                            // With a following stage the slot becomes Next Dungeon, otherwise
                            // Retry. The rewritten type falls into the last case group on the next
                            // call, which only toggles visibility.
                            isNextDungeon =  StageSelectTableManager.Instance.FindNextStageTable(stageGroupType, stageGroupID, stageID);
                            menuIconGroup[i].menuIcon.text.text = MagiStringUtil.GetString(isNextDungeon ? 1119008 : 1106401);
                            menuIconGroup[i].menuIcon.icon = isNextDungeon ? EIcon.Type_Adveuture_NextDungeon : EIcon.Type_Adventure_Retry;
                        }
                        else
                        {
                            menuIconGroup[i].menuIcon.text.text = MagiStringUtil.GetString(1106401);
                            menuIconGroup[i].menuIcon.icon = EIcon.Type_Adventure_Retry;
                        }

                        menuIconGroup[i].gameObject.SetActive(isRewardOpen);
                        break;
                    }

                case EIcon.Type_InGame_Summon:
                    if(isSuccess)
                    {
                        // When a next stage exists, the summon slot becomes Retry, since the other
                        // slot now holds Next Dungeon.
                        isNextDungeon = StageSelectTableManager.Instance.FindNextStageTable(stageGroupType, stageGroupID, stageID);
                        menuIconGroup[i].menuIcon.text.text = MagiStringUtil.GetString(isNextDungeon ? 1106401 : 1000015);
                        menuIconGroup[i].menuIcon.icon = isNextDungeon ? EIcon.Type_Adventure_Retry : EIcon.Type_InGame_Summon;
                    }

                    menuIconGroup[i].gameObject.SetActive(isRewardOpen);
                    break;

                case EIcon.Type_InGame_Character:
                case EIcon.Type_InGame_Home:
                case EIcon.Type_InGame_Back:
                case EIcon.Type_Adveuture_NextDungeon:
                case EIcon.Type_Adventure_PrevDungeon:
                case EIcon.Type_Adventure_Retry:
                    menuIconGroup[i].gameObject.SetActive(isRewardOpen);
                    break;
            }
        }
    }

    public void OnAdventureOpenRewardBoxFrame()
    {
        // During a tutorial, a pending select-event step is disabled when the reward box is
        // opened.
        if(TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }

        DungeonSceneScriptManager.Instance.m_RewardBoxEffect.OpenFrame(rewardList, false);
        uiRewardBoxFrame.SetReward(rewardList);
        // Switches the buttons to the reward-open set after the rewards are shown.
        SetButton(true, DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success);
    }

    public void RewardComplete()
    {
        // Rank-up takes priority over clearing the tutorial event sequence. The mission toast runs
        // in either case when a clear event exists.
        if(ClientDataManager.Instance.CheckRankUp)
        {
            if (DungeonSceneScriptManager.Instance.m_RankUpFrame == null)
            {
                Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
                PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_rankup_panel/Panel_Rank_Up_UI".ToLower(), Guid.Empty, loadComplateCB);
            }
            else
            {
                DungeonSceneScriptManager.Instance.m_RankUpFrame.OpenRankUp();
            }
        }
        else
        {
            if(TutorialManager.Instance.CheckTutorialProgress)
            {
                TutorialManager.Instance.ClearEventSequence();
            }
        }

        if (DungeonSceneScriptManager.Instance.m_GameClearEvent != null)
            DungeonSceneScriptManager.Instance.m_GameClearEvent.InitMissionCompleteToast();
    }

    public void OnAdventureTryAgain()
    {
        // Ignored while a server request is already in flight, so repeated taps cannot send twice.
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                // When the tutorial step has no window, the handler skips the server, restores the
                // time scale to 1 and goes straight to the lobby with the return panels pushed.
                if (!isWindowEnable)
                {
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
                    TutorialManager.Instance.ClearSelectEventSequence();
                    Time.timeScale = 1.0f;
                    ClientDataManager.Instance.SetNextScene("scene_lobby");
                    return;
                }

                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        // Dungeon select is pushed before game ready, the order the panels are reopened in.
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);

        // The entry check runs when auto-loop is active, or otherwise only after a successful run.
        // A failed run without auto-loop always sends false.
        bool isSend = BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Loop, ClientDataManager.Instance.SelectGameMode) ? true : DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success;
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(isSend ? CheckEnterEnable() : false);
    }

    public void OnAdventurePrevDungeon()
    {
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        // Moves the selection to the previous stage once. If none is found the selection stays
        // unchanged but the flag is still set.
        if (!isSetNextDungeon)
        {
            int stageGroupType = ClientDataManager.Instance.SelectedStageGroup_Type;
            int stageGroupID = ClientDataManager.Instance.SelectedStageGroup_ID;
            int stageID = ClientDataManager.Instance.SelectedStage;
            int prevStageID = 0;
            int prevStageGroupID = 0;
            int prevStageGroupType = 0;
            if (StageSelectTableManager.Instance.FindPrevStageTable(stageGroupType, stageGroupID, stageID, out prevStageGroupID, out prevStageID, out prevStageGroupType))
            {
                ClientDataManager.Instance.SelectedStageGroup_ID = prevStageGroupID;
                ClientDataManager.Instance.SelectedStage = prevStageID;
                ClientDataManager.Instance.SelectedStageGroup_Type = prevStageGroupType;
            }

            isSetNextDungeon = true;
        }

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                if (!isWindowEnable)
                {
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
                    TutorialManager.Instance.ClearSelectEventSequence();
                    Time.timeScale = 1.0f;
                    ClientDataManager.Instance.SetNextScene("scene_lobby");
                    return;
                }

                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
        // Unlike retry, this always sends false.
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
    }

    public void OnAdventureNextDungeon()
    {
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        // Same one-time guard as the previous-dungeon handler, but it moves to the next stage.
        if (!isSetNextDungeon)
        {
            int stageGroupType = ClientDataManager.Instance.SelectedStageGroup_Type;
            int stageGroupID = ClientDataManager.Instance.SelectedStageGroup_ID;
            int stageID = ClientDataManager.Instance.SelectedStage;
            int nextStageID = 0;
            int nextStageGroupID = 0;
            int nextStageGroupType = 0;
            if (StageSelectTableManager.Instance.FindNextStageTable(stageGroupType, stageGroupID, stageID, out nextStageGroupID, out nextStageID, out nextStageGroupType))
            {
                ClientDataManager.Instance.SelectedStageGroup_ID = nextStageGroupID;
                ClientDataManager.Instance.SelectedStage = nextStageID;
                ClientDataManager.Instance.SelectedStageGroup_Type = nextStageGroupType;
            }
            
            isSetNextDungeon = true;
        }

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                if (!isWindowEnable)
                {
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
                    TutorialManager.Instance.ClearSelectEventSequence();
                    Time.timeScale = 1.0f;
                    ClientDataManager.Instance.SetNextScene("scene_lobby");
                    return;
                }

                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_GameReady);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
    }

    public void OnAdventureHome()
    {
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        // Same tutorial shortcut as the other handlers, but only the lobby panel is pushed.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                if (!isWindowEnable)
                {
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
                    TutorialManager.Instance.ClearSelectEventSequence();
                    Time.timeScale = 1.0f;
                    ClientDataManager.Instance.SetNextScene("scene_lobby");
                    return;
                }

                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
    }

    public void OnAdventureCharacterManage()
    {
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        // Returns to the character panel, with the same tutorial shortcut and in-flight guard.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                if (!isWindowEnable)
                {
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
                    TutorialManager.Instance.ClearSelectEventSequence();
                    Time.timeScale = 1.0f;
                    ClientDataManager.Instance.SetNextScene("scene_lobby");
                    return;
                }

                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
    }

    public void OnAdventureSummon()
    {
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        // Returns to the shop panel, with the same tutorial shortcut and in-flight guard.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                if (!isWindowEnable)
                {
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
                    TutorialManager.Instance.ClearSelectEventSequence();
                    Time.timeScale = 1.0f;
                    ClientDataManager.Instance.SetNextScene("scene_lobby");
                    return;
                }

                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
    }

    public void OnAdventureBack()
    {
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        // Returns only to dungeon select, without pushing game ready.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isWindowEnable = true;

            if(TutorialManager.Instance.CheckSelectEventSequence(out isWindowEnable))
            {
                if (!isWindowEnable)
                {
                    ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
                    TutorialManager.Instance.ClearSelectEventSequence();
                    Time.timeScale = 1.0f;
                    ClientDataManager.Instance.SetNextScene("scene_lobby");
                    return;
                }

                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Dungeon_Select);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendUserInfo(false);
    }

    private void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // The loaded prefab is parented to the popup anchor with its position and scale reset,
        // then cached in m_RankUpFrame and opened. The prefab must carry a RankUpEvent.
        GameObject obj = Instantiate(o) as GameObject;
        obj.transform.parent = DungeonSceneScriptManager.Instance.m_UIPopupAc.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        DungeonSceneScriptManager.Instance.m_RankUpFrame = obj.GetComponent<RankUpEvent>();
        DungeonSceneScriptManager.Instance.m_RankUpFrame.OpenRankUp();
    }

    public IEnumerator InitAutoLoop()
    {
        // On success the timeline is: 5 s, open the reward box, 5 s, close the token frame, then
        // either stop on rank-up or wait 5 s more and retry.
        yield return new WaitForSeconds(5.0f);

        if (DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success)
        {
            OnAdventureOpenRewardBoxFrame();
            yield return new WaitForSeconds(5.0f);

            DungeonSceneScriptManager.Instance.m_RewardTokenInfo.CloseFrame();
            if (ClientDataManager.Instance.CheckRankUp)
            {
                DungeonSceneScriptManager.Instance.m_AutoLoopFrame.ReleaseAutoLoop();
                yield break;
            }
            else
            {
                yield return new WaitForSeconds(5.0f);
                OnAdventureTryAgain();
            }
        }
        else
        {
            // On failure, after the first 5 s, a rank-up ends auto-loop. Otherwise it retries at
            // once.
            if (ClientDataManager.Instance.CheckRankUp)
            {
                DungeonSceneScriptManager.Instance.m_AutoLoopFrame.ReleaseAutoLoop();
                yield break;
            }
            else
            {
                OnAdventureTryAgain();
            }
        }
    }

    public void CancelAutoLoop()
    {
        // Stopping by name works because TweenScaleComplete started this coroutine by its string
        // name.
        StopCoroutine("InitAutoLoop");
    }

    private bool CheckEnterEnable()
    {
        //// 돈, 다이아가 충분치 않아서 자동 반복 중지
        bool isBuyEnable = (BattleItemManager.Instance.CheckGoldEnable(ClientDataManager.GameMode.NormalMode) &&
            GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Sword, 2)) ;

        // 보상 갯수가 초과하여서 자동 반복 중지.
        bool isBoxEnable = true;
        // Added to the current count, which must still fit the limit. For example, a limit of 50
        // with 48 owned gives 50 ≤ 50 and passes; 49 owned fails. Reward types other than
        // Character and Item leave isBoxEnable true.
        int rewardCount = 2;

        switch (rewardKeyPair.type)
        {
            case "Character":
                isBoxEnable = ClientDataManager.Instance.OwnPlayerMax >= (ClientDataManager.Instance.GetAllMonster_List_Count() + rewardCount);
                break;

            case "Item":
                isBoxEnable = ClientDataManager.Instance.OwnGearMax >= (ClientDataManager.Instance.GetGear_List_Count() + rewardCount);
                break;
        }

        // 위의 조건을 모두 만족하면 자동 반복 다시 할수 있도록 
        return isBuyEnable && isBoxEnable;
    }

    private void OnDestroy()
    {
        // All references are dropped when the object is destroyed.
        titleLb = null;
        titleTweenScale = null;
        bgSp = null;

        leftGroup = null;
        leftTweenPos = null;
        areaTitleLb = null;
        starPos = null;

        teamGroup = null;

        rightGroup = null;
        rightTweenPos = null;
        timeNewRecordObj = null;
        timeNewRecordLb = null ;
        timeNewRecordBackObj = null;
        timeTitleLb = null;
        timeValueLb = null;
        expTitleLb = null;
        expValueLb = null;
        goldValueLb = null;

        uiRewardBoxFrame = null;
        iconGroup = null;
        menuIconGroup = null;

        textColor = null;
        effect = null;

        currentStageTable = null;

        rewardList = null;
        teamInfo = null;
    }
}
