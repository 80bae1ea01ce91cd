/*
 * Shows one mission row: its title, progress bar, reward icon and a single action button whose
 * role depends on the mission state. MissionEvent creates a row for each mission and calls
 * SetItem, which picks target and reward values, fills the labels, spawns a reward icon through
 * SetRewardItem and then sets up the button through SetRewardButton. Achievement missions scale
 * their target and reward by rank, while other missions use the table values as they stand. The
 * button either claims the reward, jumps to the content the mission needs, or is hidden with a
 * help text or remaining time in its place.
 */
using UnityEngine;

public class MissionListItem : MonoBehaviour
{
    public UILabel titleLb;
    public UISlider progressSl;
    public GameObject uiCharacterIcon;
    public GameObject uiGearIcon;
    public GameObject uiRandomIcon;
    public GameObject uiGoodsIcon;

    public UIEventListener rewardBtn;
    public UISprite rewardBtnSp;
    public UILabel rewardBtnLb;
    public UILabel rewardHelpTextLb;

    public GameObject remainTimeGroup;
    public UILabel remainTimeTitleLb;
    public UILabel remainTimeValueLb;

    /// <summary>
    /// The icon object spawned by SetRewardItem under this row.
    /// </summary>
    private GameObject rewardObj;
    private MissionInfo currentMissionInfo;
    /// <summary>
    /// MissionEvent.OnMissionAcceptBtn reads this to know which mission was claimed; SetItem sets
    /// it after the row is filled.
    /// </summary>
    public MissionInfo ItemMissionInfo
    {
        get
        {
            return currentMissionInfo;
        }

        set
        {
            currentMissionInfo = value;
        }
    }

    private void Awake()
    {
        // Each row starts with its button visible, the remaining-time group hidden and no help
        // text, and SetRewardButton changes these per mission.
        if (rewardBtn != null)
        {
            rewardBtn.gameObject.SetActive(true);
        }

        if (remainTimeGroup != null)
        {
            remainTimeGroup.SetActive(false);
        }

        rewardHelpTextLb.text = string.Empty;
    }

    public void SetItem(MissionInfo missionInfo)
    {
        // Achievement missions raise both target and reward with rank; all other categories use
        // the table values directly.
        bool isAchievement = missionInfo.missionTable.category.Equals(MissionTableManager.MissionCategory.Type_Achievement);

        if (isAchievement == true)
        {
            // Target grows with the square of rank: conditionValue 100, addValue 10, addFactor 1
            // and rank 2 give 100 + 10 × 4 × 1 = 140.
            int conditionValue  = missionInfo.missionTable.conditionValue                                           // 기본 권장치
                                + Mathf.RoundToInt(missionInfo.missionTable.addValue * (missionInfo.rank * missionInfo.rank * missionInfo.missionTable.addFactor));   // 추가 권장치

            // Reward grows linearly with rank: rewardValue 50, rank 2 and addFactor 1 give 50 + 50
            // × (2 + 1 × 2) = 250.
            int rewardValue     = missionInfo.missionTable.rewardValue + (int)(missionInfo.missionTable.rewardValue                 // 기본 보상치
                                                                                                    * (missionInfo.rank + missionInfo.missionTable.addFactor * missionInfo.rank));   // 증가 값

            titleLb.text = MagiStringUtil.GetReplaceString( missionInfo.missionTable.missionString, "#@Number@#", string.Format("{0:n0}", conditionValue) );

            // Progress is the float ratio of current value to target, e.g. 70 of 140 gives 0.5.
            progressSl.value = (float)missionInfo.value / (float)conditionValue;

            if (progressSl.valueWidget != null)
            {
                // Story missions show no count text; others show the current value and target with
                // thousands separators.
                progressSl.valueWidget.text = (missionInfo.missionTable.category.Equals(MissionTableManager.MissionCategory.Type_Story)) 
                                                   ? string.Empty : MagiStringUtil.GetReplaceString( 1110013,
                                                                                                     "#@Value01@#", string.Format("{0:n0}", missionInfo.value),
                                                                                                     "#@Value02@#", string.Format("{0:n0}", conditionValue));
            }

            SetRewardItem(missionInfo, rewardValue);
            SetRewardButton(missionInfo);
        }
        else
        {
            // 해당 미션에서 요구하는 결과값의 최대치
            titleLb.text = MagiStringUtil.GetReplaceString( missionInfo.missionTable.missionString, "#@Number@#", string.Format("{0:n0}", missionInfo.missionTable.conditionValue) );

            // The bar uses the table target, e.g. value 3 of conditionValue 5 gives 0.6.
            progressSl.value = (float)missionInfo.value / 
                               (float)missionInfo.missionTable.conditionValue;

            if (progressSl.valueWidget != null)
            {
                progressSl.valueWidget.text =  (missionInfo.missionTable.category.Equals(MissionTableManager.MissionCategory.Type_Story))
                                                   ? string.Empty : MagiStringUtil.GetReplaceString( 1110013,
                                                                                                     "#@Value01@#", string.Format("{0:n0}", missionInfo.value),
                                                                                                     "#@Value02@#", string.Format("{0:n0}", missionInfo.missionTable.conditionValue));
            }

            // 보상을 설정한다.
            SetRewardItem(missionInfo, missionInfo.missionTable.rewardValue);
            SetRewardButton(missionInfo);
        }

        // Stored after the row is built and the row is then activated.
        currentMissionInfo = missionInfo;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Picks the icon prefab by reward type. For types 21 and 22 rewardValue is the table key of
    /// the character or gear shown; if the lookup fails, the icon is added but left unfilled. Draw
    /// types show the table icon and reward string, and any other type is treated as goods with
    /// rewardValue shown as the amount.
    /// </summary>
    private void SetRewardItem(MissionInfo missionInfo, int rewardValue)
    {
        switch (missionInfo.missionTable.rewardType)
        {
            // 캐릭터
            case 21:
                rewardObj = NGUITools.AddChild(gameObject, uiCharacterIcon, true, true);
                UICharacterIcon characterIcon = rewardObj.GetComponent<UICharacterIcon>();
                CharacterTableManager.CTable characterTable;
                if (CharacterTableManager.Instance.FindTable(rewardValue, out characterTable) == true)
                {
                    characterIcon.SetItem(characterTable, 1);
                    characterIcon.m_Trans_Lb.text = string.Format("{0}", characterTable.grade.ToString());
                }
                break;

            // 장비
            case 22:
                rewardObj = NGUITools.AddChild(gameObject, uiGearIcon, true, true);
                UIGearIcon gearIcon = rewardObj.GetComponent<UIGearIcon>();
                ItemTableManager.STable gearTable;
                if (ItemTableManager.Instance.FindTable(rewardValue, out gearTable) == true)
                {
                    gearIcon.SetItem(gearTable);
                    gearIcon.transLb.text = string.Format("{0}", gearTable.grade.ToString());
                }
                break;

            // 랜덤 뽑기 - 캐릭터
            case 73:
            case 74:
            case 75:
            case 76:
            case 26:
            // 랜덤 뽑기 - 장비
            case 82:
            case 83:
            case 84:
            case 85:
            case 86:
            case 27:
                rewardObj = NGUITools.AddChild(gameObject, uiRandomIcon, true, true);
                UIGoodsIcon randomIcon = rewardObj.GetComponent<UIGoodsIcon>();
                randomIcon.SetItem( missionInfo.missionTable.iconName,
                                    MagiStringUtil.GetString(missionInfo.missionTable.rewardString),
                                    true );
                break;

            default:
                rewardObj = NGUITools.AddChild(gameObject, uiGoodsIcon, true, true);
                UIGoodsIcon goodsIcon = rewardObj.GetComponent<UIGoodsIcon>();
                goodsIcon.SetItem(GoodsManager.Instance.GetSpriteName((ItemType) missionInfo.missionTable.rewardType),
                                  string.Format("{0:n0}", rewardValue),
                                  false);
                break;
        }
    }

    /// <summary>
    /// A finished and already rewarded mission hides the button and shows a help text; a finished
    /// unclaimed one gets the claim style and the accept handler. An unfinished sticky mission
    /// shows its remaining time instead of a button. An unfinished normal mission gets a shortcut
    /// to its content, unless that content is closed or the mission code has no shortcut, in which
    /// case the button is hidden and a help text is shown.
    /// </summary>
    private void SetRewardButton(MissionInfo missionInfo)
    {
        if (missionInfo.isComplete == true)
        {
            if (missionInfo.isRewarded == true)
            {
                rewardBtn.gameObject.SetActive(false);

                rewardHelpTextLb.text = MagiStringUtil.GetString( 1110022 );
            }
            else
            {
                SetRewardButton(true);
                // Handlers are added to the row's UIEventListener onClick and route to
                // MissionEvent on the lobby manager.
                rewardBtn.onClick += LobbySceneScriptManager.Instance.m_MissionEvent.OnMissionAcceptBtn;
            }
        }
        else
        {
            if (missionInfo.missionTable.isSticky == true)
            {
                rewardBtn.gameObject.SetActive(false);

                remainTimeGroup.SetActive(true);
                remainTimeTitleLb.text = MagiStringUtil.GetString( 1110025 );
                remainTimeValueLb.text = MissionManager.Instance.StickyMissionRemainTime(missionInfo.missionTable);
            }
            else 
            {
                // Adventure, expedition, arena and explore codes each check whether their content
                // is closed before offering the shortcut; Send_Heart always gets the friend
                // shortcut.
                switch (missionInfo.missionTable.code)
                {
                    case MissionTableManager.MissionCode.Type_Adventure:
                    case MissionTableManager.MissionCode.Type_Clear_Stage:
                        if (ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Adventure) == true)
                        {
                            rewardBtn.gameObject.SetActive(false);
                            rewardHelpTextLb.text = MagiStringUtil.GetString((1110023));
                        }
                        else
                        {
                            SetRewardButton(false);
                            rewardBtn.onClick += LobbySceneScriptManager.Instance.m_MissionEvent.OnDungeonEnter;
                        }
                        break;
                    case MissionTableManager.MissionCode.Type_Expedition:
                    case MissionTableManager.MissionCode.Type_Clear_Conquest:
                        if (ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Expedition) == true)
                        {
                            rewardBtn.gameObject.SetActive(false);
                            rewardHelpTextLb.text = MagiStringUtil.GetString((1110023));
                        }
                        else
                        {
                            SetRewardButton(false);
                            rewardBtn.onClick += LobbySceneScriptManager.Instance.m_MissionEvent.OnExpeditionEnter;
                        }
                        break;
                    case MissionTableManager.MissionCode.Type_Arena:
                        if (ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Arena) == true)
                        {
                            rewardBtn.gameObject.SetActive(false);
                            rewardHelpTextLb.text = MagiStringUtil.GetString((1110023));
                        }
                        else
                        {
                            SetRewardButton(false);
                            rewardBtn.onClick += LobbySceneScriptManager.Instance.m_MissionEvent.OnArenaEnter;
                        }
                        break;
                    case MissionTableManager.MissionCode.Type_Explore:
                        if (ContentActiveTableManager.Instance.CheckCloseContents(ContentActiveTableManager.ActiveContents.Sleep) == true)
                        {
                            rewardBtn.gameObject.SetActive(false);
                            rewardHelpTextLb.text = MagiStringUtil.GetString((1110023));
                        }
                        else
                        {
                            SetRewardButton(false);
                            rewardBtn.onClick += LobbySceneScriptManager.Instance.m_MissionEvent.OnSleepEnter;
                        }
                        break;
                    case MissionTableManager.MissionCode.Type_Send_Heart:
                        SetRewardButton(false);
                        rewardBtn.onClick += LobbySceneScriptManager.Instance.m_MissionEvent.OnFriendEnter;
                        break;
                    default:
                        rewardBtn.gameObject.SetActive(false);
                        rewardHelpTextLb.text = MagiStringUtil.GetString((1110023));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// true gives the red claim style with string 1110007; false gives the shortcut style with
    /// string 1110021.
    /// </summary>
    private void SetRewardButton(bool isSwitch)
    {
        rewardBtnSp.spriteName = (isSwitch == true) ? "common_bt_noline_red" : "common_bt_noline_whitebrown";
        rewardBtnLb.text = MagiStringUtil.GetString( (isSwitch == true) ? 1110007 : 1110021 );
    }

    private void OnDestroy()
    {
        // Drops the references to labels, prefabs and the spawned icon when the row is destroyed.
        titleLb = null;
        progressSl = null;
        uiCharacterIcon = null;
        uiGearIcon = null;
        uiRandomIcon = null;
        uiGoodsIcon = null;

        rewardBtn = null;
        rewardBtnSp = null;
        rewardBtnLb = null;
        rewardHelpTextLb = null;

        remainTimeGroup = null;
        remainTimeTitleLb = null;
        remainTimeValueLb = null;

        rewardObj = null;
    }
}
