/*
 * Shows the expedition result screen: a win or loss title, both players' rank info, the player's
 * team with remaining HP, play time, gold, and a reward box that, when opened, changes which
 * buttons are visible. Awake hides every part and the object itself. SetExpeditionResultInfo
 * stores time, gold and the item reward, and OpenExpeditionResult then fills the panel and starts
 * the group tweens. TweenPositionComplete and TweenScaleComplete continue the reveal with the
 * title, then the effect, buttons and reward-box touch handler. Each navigation handler pushes a
 * target panel and sends the same expedition check request.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class ExpeditionResultEvent : MonoBehaviour
{
    /// <summary>
    /// Indices into textColor: Success at 0, Fail at 1, so textColor needs at least two entries.
    /// </summary>
    private enum ColorIndex
    {
        Type_None = -1,
        Type_Success = 0,
        Type_Fail,

        Type_End,
    }
    /// <summary>
    /// Indices into effect: the success prefab at 0, the fail prefab at 1.
    /// </summary>
    private enum EffectIndex
    {
        Type_None = -1,
        Type_SuccessEffect = 0,
        Type_FailEffect,

        Type_End,
    }
    
    [SerializeField] public UILabel titleLb;
    /// <summary>
    /// Cached from the title label in Awake; played by TweenPositionComplete.
    /// </summary>
    private TweenScale titleTweenScale;
    [SerializeField] public GameObject leftGroup;
    private TweenPosition leftTweenPos;
    [SerializeField] public UILabel areaTitleLb;
    [SerializeField] public UIArenaMasterInfo myInfo;
    [SerializeField] public UIArenaMasterInfo enemyInfo;
    [SerializeField] public UICharacterIcon[] teamGroup;
    [SerializeField] public GameObject rightGroup;
    private TweenPosition rightTweenPos;
    
    [SerializeField] public UILabel timeTitleLb;
    [SerializeField] public UILabel timeValueLb;
    [SerializeField] public UILabel goldValueLb;
    [SerializeField] public UIRewardBoxFrame uiRewardBoxFrame;
    
    [SerializeField] public GameObject iconGroup;
    [SerializeField] public UIMenuIcon[] menuIconGroup;
    [SerializeField] public Color[] textColor;
    [SerializeField] public GameObject[] effect;

    private int playTime = 0;
    private int rewardGold = 0;
    /// <summary>
    /// Rewards shown when the box opens; SetExpeditionResultInfo leaves one item here on success
    /// and nothing on failure.
    /// </summary>
    private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();
    /// <summary>
    /// Replaced with a new instance before each add so list entries never share an object.
    /// </summary>
    RewardKeyPair rewardKeyPair = new RewardKeyPair();

    /// <summary>
    /// Caches the tweens and hides every part so the reveal starts from a blank screen; the object
    /// stays hidden until OpenExpeditionResult.
    /// </summary>
    private void Awake()
    {
        titleTweenScale = titleLb.gameObject.GetComponent<TweenScale>();
        leftTweenPos = leftGroup.GetComponent<TweenPosition>();

        rightTweenPos = rightGroup.GetComponent<TweenPosition>();

        myInfo.overBg.SetActive(false);
        enemyInfo.overBg.SetActive(false);

        for (int i = 0; i < teamGroup.Length; i++)
        {
            teamGroup[i].gameObject.SetActive(false);
        }

        titleLb.gameObject.SetActive(false);

        leftGroup.SetActive(false);
        rightGroup.SetActive(false);
        iconGroup.SetActive(false);

        gameObject.SetActive(false);
    }

    public void OpenExpeditionResult()
    {
        // base
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Battle_Result;
        ClientDataManager.Instance.AllReset_PrevPanel_Value();

        bool isSuccess = DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success;

        // On failure isRewardOpen is true, so the navigation buttons appear at once; on success
        // only the reward-action button shows until the box is opened.
        SetButton(!isSuccess, isSuccess);
        SetExpeditionPanelInfo(isSuccess);

        gameObject.SetActive(true);
    }
    public void SetExpeditionResultInfo(int defaultGold, int code, int id)
    {
        // Play time is truncated to whole seconds. Call this before OpenExpeditionResult, since
        // SetExpeditionPanelInfo reads playTime and rewardGold and the box later reads rewardList.
        playTime = (int)DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime;
        rewardGold = defaultGold;
        rewardList.Clear();
        if (DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success)
        {
            rewardKeyPair = new RewardKeyPair();
            rewardKeyPair.type = "Item";
            rewardKeyPair.code = code;
            rewardKeyPair.count = 1;
            rewardList.Add(rewardKeyPair);

            // The won item is also added to the client's gear data with its id, its code and the
            // player team.
            ClientDataManager.Instance.Add_Gear_Info(id, code, 0, 0, 0, CharacterTeam.Type_Player);
        }
    }

    private void SetExpeditionPanelInfo(bool isSuccess)
    {
        // check table
        ExpeditionTableManager.CTable tableInfo = null;
        // On a miss only an error is logged and the method carries on.
        if (!ExpeditionTableManager.Instance.FindTableByID(ClientDataManager.Instance.SelectedExpeditionStageLv, out tableInfo))
        {
            MagiDebug.LogError(string.Format("ExpeditionTable not found. {0}", ClientDataManager.Instance.SelectedExpeditionStageLv));
        }

        // for Title
        titleLb.text = MagiStringUtil.GetString(isSuccess ? 1010105 : 1010106);
        titleLb.color = textColor[isSuccess ? (int)ColorIndex.Type_Success : (int)ColorIndex.Type_Fail];

        // for areaTitle
        areaTitleLb.text = MagiStringUtil.GetReplaceString(isSuccess ? 1010111 : 1010112, "#@Value@#", tableInfo.nStageNo.ToString());
        // On success the label keeps its current color; on failure it takes the fail color.
        areaTitleLb.color = isSuccess ? areaTitleLb.color : textColor[(int)ColorIndex.Type_Fail];

        // left
        // my team info
        myInfo.iconSp.spriteName = ClientDataManager.Instance.OwnIcon;
        myInfo.nameLb.text = ClientDataManager.Instance.OwnName;
        myInfo.lvLb.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", ClientDataManager.Instance.OwnRankLevel.ToString());
        // The over background marks the losing side: the player's on failure, the enemy's on
        // success.
        myInfo.overBg.SetActive(!isSuccess);
        // enemy team info
        ClientDataManager.Match_Info _enemyInfo = ClientDataManager.Instance.Get_Expedition_Match_Info;
        enemyInfo.iconSp.spriteName = _enemyInfo.wszIconName;
        enemyInfo.nameLb.text = _enemyInfo.szName;
        enemyInfo.lvLb.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", _enemyInfo.nRank.ToString());
        enemyInfo.overBg.SetActive(isSuccess);

        // for my team icon group
        Character refCharacter;
        List<ClientDataManager.Mon_Info> myTeamList = new List<ClientDataManager.Mon_Info>();
        // Icons follow team list order, so teamGroup must be at least as long as the team. A
        // character still found by the character manager shows its live HP; one that isn't found
        // shows 0 of its stored max.
        if(ClientDataManager.Instance.GetMyTeamList(ref myTeamList))
        {
            for (int i = 0; i < myTeamList.Count; i++)
            {
                // refresh character status.
                if (CharacterManager.Instance.FindCharacter(myTeamList[i].guid, out refCharacter))
                    teamGroup[i].SetItem(myTeamList[i], refCharacter.HP, refCharacter.maxHP);
                else
                    teamGroup[i].SetItem(myTeamList[i], 0, myTeamList[i].nMaxHP);

                teamGroup[i].gameObject.SetActive(true);
            }
        }


        // middle
        timeTitleLb.text = MagiStringUtil.GetString(1106004);
        // Time is shown three ways: 3600 s or more is capped at 59:59; 60 to 3599 splits into
        // minutes and seconds, e.g. 125 gives "02" and "05"; below 60 only seconds are shown, e.g.
        // 42 gives "42".
        if (playTime >= 3600)
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101018, "#@Min@#", "59", "#@Sec@#", "59");
        }
        else if (playTime > 59)
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101018, "#@Min@#", string.Format("{0:D2}", playTime / 60), "#@Sec@#", string.Format("{0:D2}", playTime % 60));
        }
        else
        {
            timeValueLb.text = MagiStringUtil.GetReplaceString(1101017, "#@Value@#", string.Format("{0:D2}", playTime % 60));
        }
        // Thousands grouping, e.g. 12345 becomes "12,345" under a comma-grouping culture.
        goldValueLb.text = string.Format("{0:n0}", rewardGold); 

        // right
        uiRewardBoxFrame.InitFrame(isSuccess);
        
        // tweenposition
        if (!isSuccess)
        {
            // On failure the left group is moved to x and z 0, keeping its y, and slides from y
            // -630 to that point; rightGroup stays hidden.
            leftGroup.transform.localPosition = Vector3.zero + (Vector3.up * leftGroup.transform.localPosition.y);
            leftTweenPos.from = Vector3.zero + (Vector3.up * -630f);
            leftTweenPos.to = leftGroup.transform.localPosition;
            leftGroup.SetActive(true);
            leftTweenPos.PlayForward();
        }
        else
        {
            // On success both groups play their tweens as set up on their components.
            leftGroup.SetActive(true);
            leftTweenPos.PlayForward();
            
            rightGroup.SetActive(true);
            rightTweenPos.PlayForward();
        }
    }

    private void SetButton(bool isRewardOpen, bool isSuccess)
    {
        // The action taken depends on each button's current icon type.
        for (int i = 0; i < menuIconGroup.Length; i++)
        {
            switch (menuIconGroup[i].menuIcon.icon)
            {
                // reward type. if reward open than Close type 
                case EIcon.Type_Expedition_Action:
                    // The reward-action button shows only while the box is still closed.
                    menuIconGroup[i].menuIcon.text.text = MagiStringUtil.GetString(1106001);
                    menuIconGroup[i].gameObject.SetActive(!isRewardOpen);
                    break;
                    
                case EIcon.Type_None:
                    // The placeholder button is relabeled and retyped to Next on success or Retry
                    // on failure; on later calls it falls into the menu case below, which only
                    // sets visibility.
                    menuIconGroup[i].menuIcon.text.text = MagiStringUtil.GetString(isSuccess ? 1119008 : 1106401);
                    menuIconGroup[i].menuIcon.icon = isSuccess ? EIcon.Type_Expedition_Next : EIcon.Type_Expedition_Retry; 
                    menuIconGroup[i].gameObject.SetActive(isRewardOpen);
                    break;
                    
                // menu type
                case EIcon.Type_InGame_Character:
                case EIcon.Type_InGame_Summon:
                case EIcon.Type_InGame_Home:
                case EIcon.Type_InGame_Back:
                case EIcon.Type_Expedition_Next:
                case EIcon.Type_Expedition_Retry:
                    // Menu buttons show once rewards are open, or at once after a failure.
                    menuIconGroup[i].gameObject.SetActive(isRewardOpen);
                    break;
            }
        }
    }

    public void TweenPositionComplete()
    {
        // Shows the title hidden in Awake and plays its scale tween.
        titleLb.gameObject.SetActive(true);
        titleTweenScale.PlayForward();
    }
    public void TweenScaleComplete()
    {
        if (DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success)
        {
            // NGUITools.AddChild resets the copy's local position, so the prefab's position is
            // copied to keep its placement under the root.
            var success_ = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, effect[(int)EffectIndex.Type_SuccessEffect], true);
            success_.transform.localPosition = effect[(int)EffectIndex.Type_SuccessEffect].transform.localPosition;
        }
        else
        {
            var fail_ = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_Root, effect[(int)EffectIndex.Type_FailEffect], true);
            fail_.transform.localPosition = effect[(int)EffectIndex.Type_FailEffect].transform.localPosition;
        }

        // Buttons appear, and the reward box becomes touchable, only after the title animation.
        iconGroup.SetActive(true);

        // reward opne event add
        uiRewardBoxFrame.iconObj.GetComponent<UIEventListener>().onTouch += OnExpeditionOpenRewardBoxFrame;
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.CheckTutorial();
        }
    }

    /// <summary>
    /// Touch handler for the reward box: disables a pending tutorial select step, plays the box
    /// effect and fills the frame with rewardList (empty on failure), then calls SetButton(true,
    /// ...) to hide the reward-action button and show Next or Retry with the menu buttons.
    /// </summary>
    public void OnExpeditionOpenRewardBoxFrame()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool _alreadyCheck = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out _alreadyCheck))
            {
                TutorialManager.Instance.SelectEventSequenceDisable();
            }
        }

        // effect
        DungeonSceneScriptManager.Instance.m_RewardBoxEffect.OpenFrame(rewardList, false);
        
        // pair info
        uiRewardBoxFrame.SetReward(rewardList);

        // close, reset, next, home
        SetButton(true, DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.Game_Success);
    }
    
    /// <summary>
    /// Clears the tutorial's event sequence and, when a game-clear event exists, starts its
    /// mission-complete toast.
    /// </summary>
    public void RewardComplete()
    {
        if( TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }

        if (DungeonSceneScriptManager.Instance.m_GameClearEvent != null)
        {
            DungeonSceneScriptManager.Instance.m_GameClearEvent.InitMissionCompleteToast();
        }
    }

    /// <summary>
    /// Each navigation handler runs the same steps: ignore while a request is pending, clear a
    /// tutorial select step, push the panel to return to, then send the expedition check. Only the
    /// pushed panel differs.
    /// </summary>
    public void OnExpeditionTryAgain()
    {
        // 버튼 또는 ESC 중복으로 인한 행동방지
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
                TutorialManager.Instance.ClearSelectEventSequence();
        }

        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Expedition);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendExpeditionCheck();
    }

    public void OnExpeditionNext()
    {
        // 버튼 또는 ESC 중복으로 인한 행동방지
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
                TutorialManager.Instance.ClearSelectEventSequence();
        }
        // Next returns to the expedition panel, the same target as retry.
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Expedition);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendExpeditionCheck();
    }

    public void OnExpeditionHome()
    {
        // 버튼 또는 ESC 중복으로 인한 행동방지
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
                TutorialManager.Instance.ClearSelectEventSequence();
        }
        // Home returns to the lobby panel.
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Lobby);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendExpeditionCheck();
    }

    public void OnExpeditionCharacterManage()
    {
        // 버튼 또는 ESC 중복으로 인한 행동방지
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
                TutorialManager.Instance.ClearSelectEventSequence();
        }
        // Character management returns to the character panel.
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Character);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendExpeditionCheck();
    }

    public void OnExpeditionSummon()
    {
        // 버튼 또는 ESC 중복으로 인한 행동방지
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
                TutorialManager.Instance.ClearSelectEventSequence();
        }
        // Summon returns to the shop panel.
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Shop);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendExpeditionCheck();
    }

    public void OnExpeditionBack()
    {
        // 버튼 또는 ESC 중복으로 인한 행동방지
        if (DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.GetWWWSendPost)
            return;
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
                TutorialManager.Instance.ClearSelectEventSequence();
        }
        // Back returns to the expedition panel.
        ClientDataManager.Instance.SetPrevPanelPushStack(ClientDataManager.Panel_Type.Panel_Expedition);
        DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendExpeditionCheck();
    }

    void OnDestroy()
    {
        // Releases references held by serialized fields and the reward list.
        titleLb = null;
        titleTweenScale = null;

        leftGroup = null;
        leftTweenPos = null;

        areaTitleLb = null;
        myInfo = null;
        enemyInfo = null;
        teamGroup = null;

        rightGroup = null;
        rightTweenPos = null;

        timeTitleLb = null;
        timeValueLb = null;
        goldValueLb = null;
        uiRewardBoxFrame = null;

        iconGroup = null;
        menuIconGroup = null;
        textColor = null;
        effect = null;
        rewardList = null;
    }
}
