/*
 * Builds the lobby screens for the two grade-raising actions on a character, evolution and
 * rebirth, plus the confirmation popup that sends them. UICharacterRebirthFrame receives a
 * Mon_Info in OpenFrame and fills UIRebirthFrame and, when the evolution table has an entry for
 * the character's table id, UIEvolutionFrame. It shows costs and before/after icons. Its buttons
 * check power-up, level and gold, then open the shared UICharacterRebirthConfirmFrame, which is
 * loaded from a prefab on first use and stored on the character manager event. The confirm frame's
 * isRebirth flag, set in OpenFrame, drives every text and branch there; OK either asks about
 * equipped gear, sends a rebirth request, or sends an evolution request. During one tutorial case,
 * evolution is applied to client data without a request.
 */
using UnityEngine;
using MagiRsc;
using Magi;
using System;

/// <summary>
/// Serializable so Unity fills its widget references from the inspector as part of the owning
/// MonoBehaviour; having no lifecycle of its own, the owner must call Init, UpdateInfo and
/// OnDestroy on it.
/// </summary>
[Serializable]
public class UIRebirthInfo
{
    public UICharacterIcon      uiCharacterIcon;
    public UICharacterIcon      rebirthToken;

    public UILabel              levelTitleLb;
    public UILabel              levelValueLb;
    public UISlider             levelSl;

    public UILabel              transTitleLb;
    /// <summary>
    /// One sprite per power-up slot, indexed from 0 to ClientDataManager.Instance.MaxPowerUp - 1,
    /// so the array needs at least that many entries; each sprite's parent object is the slot
    /// itself and the sprite is its filled mark.
    /// </summary>
    public UISprite[]           transSpGroup;

    public void Init()
    {
        levelTitleLb.text   = MagiStringUtil.GetString(1000103);
        transTitleLb.text   = MagiStringUtil.GetString(1000144);
    }

    /// <summary>
    /// Shows the character as it is now: icon, level against max level, experience bar and power-up
    /// slots.
    /// </summary>
    public void UpdateInfo(ClientDataManager.Mon_Info characterInfo)
    {
        uiCharacterIcon.SetItem(characterInfo, false);

        levelValueLb.text = MagiStringUtil.GetReplaceString(1000102,
                                                            "#@Value01@#", characterInfo.nLevel.ToString(),
                                                            "#@Value02@#", characterInfo.nMaxLevel.ToString());

        // At max level the bar is drawn full and its label gets a fixed string instead of a
        // percentage.
        if (characterInfo.bIsMaxLevel == true)
        {
            levelSl.value = 1.0f;
        
            if (levelSl.valueWidget != null)
                levelSl.valueWidget.text = MagiStringUtil.GetString(1000146);
        }
        else
        {
            // Experience ratio for the current level, e.g. nCurExp 150 and nCurMaxExp 600 give
            // 0.25.
            levelSl.value = (float)characterInfo.nCurExp / (float)characterInfo.nCurMaxExp;

            // The int cast truncates, so a value of 0.257 shows as "25%".
            if (levelSl.valueWidget != null)
                levelSl.valueWidget.text = string.Format("{0}%", (int)(levelSl.value * 100.0f));
        }

        for (int i = 0; i < ClientDataManager.Instance.MaxPowerUp; ++i)
        {
            // A slot is visible when its index is below the character's max power-up count, e.g.
            // nMaxPowerUp 3 shows slots 0 to 2.
            transSpGroup[i].transform.parent.gameObject.SetActive(characterInfo.nMaxPowerUp > i);

            // Completed power-ups fill slots from the start, e.g. nPowerUp 2 fills slots 0 and 1.
            if (characterInfo.nPowerUp > i)
            {
                transSpGroup[i].gameObject.SetActive(true);
            }
            else
            {
                transSpGroup[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Previews the character after the action. For rebirth it swaps in the token icon set to level
    /// 1, the next grade and the same attribute. For evolution it shows the evolved table entry at
    /// the current level.
    /// </summary>
    public void UpdateInfo(ClientDataManager.Mon_Info characterInfo, bool isRebirth)
    {
        uiCharacterIcon.gameObject.SetActive(!isRebirth);
        rebirthToken.gameObject.SetActive(isRebirth);

        if (isRebirth == true)
        {
            rebirthToken.SetLevel(1);
            rebirthToken.SetGrade(characterInfo.nGrade + 1);
            rebirthToken.SetAttribute(characterInfo.type);

            // The level cap after rebirth is the next grade times CharacterLevelFactor, e.g. grade
            // 3 with factor 10 shows level 1 with cap 40.
            levelValueLb.text = MagiStringUtil.GetReplaceString(1000102,
                                                                "#@Value01@#", "1",
                                                                "#@Value02@#", ((characterInfo.nGrade + 1) * ClientDataManager.Instance.CharacterLevelFactor).ToString());
        }
        else
        {
            int evolutionId = 0;
            // If the character has no evolution id, the icon and level label keep whatever an
            // earlier call left in them.
            if (EvolutionTableManager.Instance.GetEvolutionID(characterInfo.nTableID, out evolutionId) == true)
            {
                CharacterTableManager.CTable evolutionInfo;
                if (CharacterTableManager.Instance.FindTable(evolutionId, out evolutionInfo) == true)
                {
                    uiCharacterIcon.SetItem(evolutionInfo, characterInfo.nLevel);
                }

                // The cap uses the evolved grade from the table, not the character's current
                // grade.
                levelValueLb.text = MagiStringUtil.GetReplaceString(1000102,
                                                                    "#@Value01@#", characterInfo.nLevel.ToString(),
                                                                    "#@Value02@#", (evolutionInfo.grade * ClientDataManager.Instance.CharacterLevelFactor).ToString());
            }
        }

        // The preview always starts with an empty bar labelled "0%".
        levelSl.value = 0.0f;
        
        if (levelSl.valueWidget != null)
            levelSl.valueWidget.text = string.Format("{0}%", (int)(levelSl.value * 100.0f));

        for (int i = 0; i < ClientDataManager.Instance.MaxPowerUp; ++i)
        {
            // Shows one more slot than the current maximum, e.g. nMaxPowerUp 3 shows slots 0 to 3,
            // all of them unfilled.
            transSpGroup[i].transform.parent.gameObject.SetActive(characterInfo.nMaxPowerUp + 1 > i);
            transSpGroup[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Drops the widget references; called from the owning frame's OnDestroy.
    /// </summary>
    public void OnDestroy()
    {
        uiCharacterIcon = null;
        rebirthToken    = null;

        levelTitleLb    = null;
        levelValueLb    = null;
        levelSl         = null;

        transTitleLb    = null;
        transSpGroup    = null;
    }
}

/// <summary>
/// Popup that confirms evolution or rebirth. It is created once from a prefab by
/// UICharacterRebirthFrame.LoadPanelComplateCB and then reopened through OpenFrame.
/// </summary>
public class UICharacterRebirthConfirmFrame : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject   tweenGroup;
    /// <summary>
    /// Read from tweenGroup in Awake. OpenFrame plays it forward and CloseFrame rewinds it, so each
    /// open replays the scale-in.
    /// </summary>
    TweenScale                      tweenScale;

    public UILabel                  titleLb;
    public UIRebirthInfo            uiCurrentCharacterInfo;
    public UIRebirthInfo            uiAfterCharacterInfo;
    public UILabel                  helpTextLb;
    public UILabel                  addTextLb;
    public UILabel                  okBtnLb;
    public UILabel                  cancelBtnLb;

    ClientDataManager.Mon_Info      characterInfo;

    /// <summary>
    /// True means rebirth and false means evolution; only OpenFrame sets it.
    /// </summary>
    private bool isRebirth = true;

    /// <summary>
    /// OpenFrame activates the object before using tweenScale, so Awake has run by then even if the
    /// prefab is stored inactive.
    /// </summary>
    private void Awake()
    {
        cancelBtnLb.text = MagiStringUtil.GetString(1000129);

        uiCurrentCharacterInfo.Init();
        uiAfterCharacterInfo.Init();

        tweenScale = tweenGroup.GetComponent<TweenScale>();
    }

    /// <summary>
    /// The flag and info are stored first because SetText and both UpdateInfo calls read them.
    /// </summary>
    public void OpenFrame(ClientDataManager.Mon_Info info, bool isSwitch)
    {
        gameObject.SetActive(true);

        isRebirth = isSwitch;
        characterInfo = info;
        
        SetText();
        uiCurrentCharacterInfo.UpdateInfo(characterInfo);
        uiAfterCharacterInfo.UpdateInfo(characterInfo, isRebirth);

        tweenScale.PlayForward();
    }

    public void CloseFrame()
    {
        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only while a tutorial is in progress, clearing the tutorial's event sequence.
    /// </summary>
    public void TweenComplete()
    {
        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }

    public void OnOk()
    {
        if (isRebirth == true)
        {
            int equipGearCnt = 0;
            // Counts equipped gear entries, treating 0 as an empty slot, e.g. a list of 12, 0, 7
            // gives 2.
            for (int i = 0; i < characterInfo.equipGearList.Count; ++i)
            {
                if (characterInfo.equipGearList[i].Equals(0) == false)
                {
                    ++equipGearCnt;
                }
            }

			// With any gear equipped, a Type_Rebirth_Check confirm box shows the count and
			// StartRebirth is not called on this path.
			if (equipGearCnt.Equals(0) == false)
			{
				LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(  MessageBoxEvent.Type.Type_Rebirth_Check,
				                                                                       MagiStringUtil.GetReplaceString(1001017, "#@Value@#", equipGearCnt.ToString()),
				                                                                       MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
			}
			else
			{
				StartRebirth();
			}
        }
        else
        {
            StartEvolution();
        }
    }

    public void OnCancel()
    {
        CloseFrame();
    }

    /// <summary>
    /// The title and the OK button use the same string id for the chosen action. The help text
    /// takes the gold cost from the rebirth table row for the character's current grade, formatted
    /// with group separators in the current culture, e.g. 1500000 becomes "1,500,000".
    /// </summary>
    private void SetText()
    {
        titleLb.text = MagiStringUtil.GetString(isRebirth == true ? 1000204 : 1000201);
        okBtnLb.text = MagiStringUtil.GetString(isRebirth == true ? 1000204 : 1000201);

        CharacterRebirthTableManager.STable rebirthData = CharacterRebirthTableManager.Instance.GetRebirthData(characterInfo.nGrade);
        helpTextLb.text = MagiStringUtil.GetReplaceString((isRebirth == true ? 1000304 : 1000305),
                                                        "#@Value@#", string.Format("{0:n0}", isRebirth == true ? rebirthData.rebGoldValue : rebirthData.evoGoldValue));

        addTextLb.text = MagiStringUtil.GetString(isRebirth == true ? 1001008 : 1001009);
    }

    /// <summary>
    /// Sends the rebirth request for this character by its mon id.
    /// </summary>
    public void StartRebirth()
    {
        // Returns while a lobby request is still in flight, so repeated presses do not send a
        // second request.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost == true)
            return;

        // Disables the tutorial's selection sequence before the request is sent.
        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
        {
            TutorialManager.Instance.SelectEventSequenceDisable();
        }

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterRebirth(characterInfo.nMonID);
    }

    /// <summary>
    /// Sends the evolution request, or, in one tutorial case, applies the evolution to client data
    /// and skips the request.
    /// </summary>
    public void StartEvolution()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost == true)
            return;

        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            bool isTutorialEvolution = true;

            // The local path runs only when the sequence check returns true and reports
            // isTutorialEvolution as false; when it reports true, the sequence is only disabled
            // and the request is sent below.
            if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialEvolution) == true)
            {
                if (isTutorialEvolution == false)
                {
                    TutorialManager.Instance.SelectEventSequenceDisable();

                    // 튜토리얼 성진화 - 1. 기존 캐릭터 삭제
                    ClientDataManager.Instance.DeleteMonsterList_Item(characterInfo.nMonID);

                    // 튜토리얼 성진화 - 2. 차감되는 재화 갱신
                    CharacterRebirthTableManager.STable rebirthData = CharacterRebirthTableManager.Instance.GetRebirthData(characterInfo.nGrade);
                    // Gold is deducted by adding the negative evolution cost for the current
                    // grade, and the main bar is refreshed so the shown gold matches.
                    GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -rebirthData.evoGoldValue);
                    LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

                    // 튜토리얼 성진화 - 3. 성진화 캐릭터 추가
                    int evolutionId = 0;
                    CharacterTableManager.CTable evolutionData;
                    // The new entry keeps the character's guid, mon id, gear, level, experience,
                    // enchant, power-up, HP and skill levels, and only the table id changes to the
                    // evolved one. If either lookup fails, nothing is added after the deletion
                    // above.
                    if (EvolutionTableManager.Instance.GetEvolutionID(characterInfo.nTableID, out evolutionId) == true &&
                        CharacterTableManager.Instance.FindTable(evolutionId, out evolutionData) == true)
                    {
                        ClientDataManager.Instance.Add_Monster_Info(characterInfo.guid,
                                                                    characterInfo.nMonID,
                                                                    evolutionData.id, 
                                                                    characterInfo.equipGearList,
                                                                    characterInfo.nPassiveSlot,
                                                                    characterInfo.nLevel,
                                                                    characterInfo.nAccrueExp,
                                                                    characterInfo.nEnchantLevel,
                                                                    characterInfo.nEnchantPoint,
                                                                    characterInfo.nPowerUp,
                                                                    characterInfo.nPowerUpExp,
                                                                    characterInfo.nBattleHP,
                                                                    characterInfo.skillLevelGroup,
                                                                    CharacterTeam.Type_Player);
                    }

                    // Opens the evolution result screen and returns, so the server request below
                    // is never sent on this path.
                    LobbySceneScriptManager.Instance.m_CharacterManagerEvent.OpenCharacterResultFrame(CharacterManagerResultType.Type_Evolution);
                    return;
                }
                else
                {
                    TutorialManager.Instance.SelectEventSequenceDisable();
                }
            }
        }
        
        // Sends the mon id together with the rebirth table row for the character's current grade.
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterEvolution(characterInfo.nMonID, CharacterRebirthTableManager.Instance.GetRebirthData(characterInfo.nGrade));
    }

    /// <summary>
    /// Also releases the two nested info panels, which cannot clean up on their own.
    /// </summary>
    private void OnDestroy()
    {
        tweenGroup  = null;
        tweenScale  = null;

        titleLb     = null;

        helpTextLb  = null;
        addTextLb   = null;

        okBtnLb     = null;
        cancelBtnLb = null;

        uiCurrentCharacterInfo.OnDestroy();
        uiCurrentCharacterInfo  = null;

        uiAfterCharacterInfo.OnDestroy();
        uiAfterCharacterInfo    = null;
    }
}

/// <summary>
/// Evolution panel of the rebirth frame. It shows both icons, the target grade, the gold cost and
/// the attribute-specific goods cost, and decides whether the OK button stays enabled.
/// </summary>
[Serializable]
public class UIEvolutionFrame
{
    /// <summary>
    /// Indexes textColor: Type_Enable is 0 and Type_Disable is 1, so textColor needs at least two
    /// entries.
    /// </summary>
    enum ColorIndex : int
    {
        Type_None = -1,
        Type_Enable,
        Type_Disable,
        Type_End
    }

    public UnityEngine.GameObject   obj;
    public UILabel                  titleLb;
    public UICharacterIcon          uiCharacterOriginalIcon;
    public UICharacterIcon          uiCharacterAfterIcon;
    public UILabel                  helpTextLb;
    public UILabel                  goodsTitleLb;
    public UISprite                 runeSp;
    public UILabel                  runeValueLb;
    public UILabel                  goldValueLb;
    public UnityEngine.GameObject   okBtn;
    public UILabel                  okBtnLb;

    public UnityEngine.Color[]      textColor;

    /// <summary>
    /// Both labels are null-checked, so a prefab may leave either one unassigned.
    /// </summary>
    public void Init()
    {
        if (titleLb != null)
        {
            titleLb.text        = MagiStringUtil.GetString(1000201);
        }

        if (goodsTitleLb != null)
        {
            goodsTitleLb.text   = MagiStringUtil.GetString(1001005);
        }
    }

    public void UpdateInfo(ClientDataManager.Mon_Info monInfo, int evolutionID)
    {
        uiCharacterOriginalIcon.SetItem(monInfo, false);

        CharacterTableManager.CTable afterInfo;
        if (CharacterTableManager.Instance.FindTable(evolutionID, out afterInfo) == true)
        {
            uiCharacterAfterIcon.SetItem(afterInfo, monInfo.nLevel);
        }

        // Uses afterInfo.grade, which is filled only when FindTable above succeeded.
        helpTextLb.text = MagiStringUtil.GetReplaceString(1000203,
                                                          "#@Grade@#", afterInfo.grade.ToString());

        CharacterRebirthTableManager.STable rebirthData = CharacterRebirthTableManager.Instance.GetRebirthData(monInfo.nGrade);

        // True when the player owns at least the evolution gold cost for the current grade.
        bool craftGoldFlag  = GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, rebirthData.evoGoldValue);
        goldValueLb.text    = string.Format("{0:n0}", rebirthData.evoGoldValue);
        goldValueLb.color   = (craftGoldFlag == true ? textColor[(int)ColorIndex.Type_Enable] : textColor[(int)ColorIndex.Type_Disable]);

        // 속성에 따라 성진화 재화를 찾는다
        ItemType goodsType  = (ItemType)rebirthData.evoGoodsGroup[(int)afterInfo.type];
        // The chosen goods item follows the evolved character's attribute, and its sprite name
        // also drives the tooltip lookup in OnGoodsTooltip.
        runeSp.spriteName   = GoodsManager.Instance.GetSpriteName(goodsType);

        bool craftGoodsFlag = GoodsManager.Instance.CheckGoodsValue(goodsType, rebirthData.evoGoodsValue);
        // Shows owned against required amounts, with a separate string id when the owned amount is
        // short.
        runeValueLb.text    = MagiStringUtil.GetReplaceString((craftGoodsFlag == true ? 1000306 : 1000307),
															  "#@Value01@#", string.Format("{0:n0}", GoodsManager.Instance.GetGoodsValue(goodsType)),
															  "#@Value02@#", string.Format("{0:n0}", rebirthData.evoGoodsValue));

        bool craftFlag = craftGoldFlag && craftGoodsFlag;
        // Both costs covered gives 1001012, gold covered but goods short gives 1001006, and gold
        // short gives 1001007.
        okBtnLb.text    = MagiStringUtil.GetString(craftFlag == true ? 1001012 : (craftGoldFlag == true ? 1001006 : 1001007));
        okBtnLb.color   = textColor[craftFlag == true ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];

        // The truth table works out as: both covered gives enabled, goods short with gold covered
        // gives disabled, gold short gives enabled. The button therefore still reaches
        // OnEvolution, which shows the gold shortage box.
        okBtn.GetComponent<UIButton>().enabled = craftFlag == true ? craftFlag : (craftGoldFlag == true ? craftFlag : true);       // 골드만 부족하면 성진화 버튼은 동작하게
    }

    public void OnDestroy()
    {
        obj                     = null;
        titleLb                 = null;
        uiCharacterOriginalIcon = null;
        uiCharacterAfterIcon    = null;
        helpTextLb              = null;
        goodsTitleLb            = null;
        runeSp                  = null;
        runeValueLb             = null;
        goldValueLb             = null;
        okBtn                   = null;
        okBtnLb                 = null;

        textColor               = null;
    }
}

/// <summary>
/// Rebirth panel of the rebirth frame; it has only a gold cost and never changes whether the OK
/// button is enabled.
/// </summary>
[Serializable]
public class UIRebirthFrame
{
    enum ColorIndex : int
    {
        Type_None = -1,
        Type_Enable,
        Type_Disable,
        Type_End
    }

    public UnityEngine.GameObject   obj;
    public UILabel                  titleLb;
    public UICharacterIcon          uiCharacterOriginalIcon;
    public UICharacterIcon          uiCharacterAfterIcon;
    public UILabel                  helpTextLb;
    public UILabel                  goldValueLb;
    public UnityEngine.GameObject   okBtn;
    public UILabel                  okBtnLb;

    public UnityEngine.Color[]      textColor;

    public void Init()
    {
        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(1000204);
        }
    }

    /// <summary>
    /// The after icon is set to level 1, the next grade and the same attribute, matching the
    /// rebirth preview in the confirm popup.
    /// </summary>
    public void UpdateInfo(ClientDataManager.Mon_Info monInfo)
    {
        uiCharacterOriginalIcon.SetItem(monInfo, false);
        uiCharacterAfterIcon.SetLevel(1);
        uiCharacterAfterIcon.SetGrade(monInfo.nGrade + 1);
        uiCharacterAfterIcon.SetAttribute(monInfo.type);

        helpTextLb.text = MagiStringUtil.GetReplaceString(1000302,
                                                          "#@Grade@#", (monInfo.nGrade + 1).ToString());

        CharacterRebirthTableManager.STable rebirthData = CharacterRebirthTableManager.Instance.GetRebirthData(monInfo.nGrade);

        bool craftGoldFlag  = GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, rebirthData.rebGoldValue);
        goldValueLb.text    = string.Format("{0:n0}", rebirthData.rebGoldValue);
        goldValueLb.color   = (craftGoldFlag == true ? textColor[(int)ColorIndex.Type_Enable] : textColor[(int)ColorIndex.Type_Disable]);

        // Gold covered gives 1001013, otherwise 1001007.
        okBtnLb.text    = MagiStringUtil.GetString(craftGoldFlag == true ? 1001013 : 1001007);
        okBtnLb.color   = textColor[craftGoldFlag == true ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
    }

    public void OnDestroy()
    {
        obj                     = null;
        titleLb                 = null;
        uiCharacterAfterIcon    = null;
        helpTextLb              = null;
        goldValueLb             = null;
        okBtn                   = null;
        okBtnLb                 = null;

        textColor               = null;
    }
}

/// <summary>
/// Lobby frame that hosts both panels, owns the goods tooltip and opens the shared confirm popup.
/// </summary>
public class UICharacterRebirthFrame : UnityEngine.MonoBehaviour
{
    public UIEvolutionFrame                 uiEvolutionFrame;
    public UIRebirthFrame                   uiRebirthFrame;

    /// <summary>
    /// Stays null until the tooltip prefab load completes, and OnGoodsTooltip ignores presses until
    /// then.
    /// </summary>
    UITextTooltip                           uiGoodsTooltip;
    ClientDataManager.Mon_Info              characterInfo;

    /// <summary>
    /// Tooltip setup runs only when runeSp is assigned. The frame hides itself at the end so it
    /// stays closed until OpenFrame.
    /// </summary>
    private void Awake()
    {
        uiEvolutionFrame.Init();
        uiRebirthFrame.Init();

        // 골드 결정석 터치 이벤트 등록
        if (uiEvolutionFrame.runeSp != null)
        {
            UIEventListener eventListener = uiEvolutionFrame.runeSp.gameObject.GetComponent<UIEventListener>();
            if (eventListener != null)
            {
                eventListener.onPress += OnGoodsTooltip;
            }

            if (uiGoodsTooltip == null)
            {
                // The tooltip prefab is requested through PrefabManager with a lowercased path and
                // attached in LoadGoodsTooltipCompleteCB.
                Magi.LoadAssetbundle.LoadPrefabComplateCB loadLocalCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadGoodsTooltipCompleteCB);

                PrefabManager.Instance.LoadPrefab(  string.Empty,
                                                    "ui/ui_common/ui_common_tooltip_panel/UIGoodsTooltip".ToLower(),
                                                    System.Guid.Empty,
                                                    loadLocalCB);
            }
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called before OnEvolution or OnRebirth, because both read characterInfo.
    /// </summary>
    public void OpenFrame(ClientDataManager.Mon_Info info)
    {
        gameObject.SetActive(true);

        characterInfo       = info;

        SetFrame();
    }

    /// <summary>
    /// Closes the confirm popup too, if it has been created.
    /// </summary>
    public void CloseFrame()
    {
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame != null)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame.CloseFrame();
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the confirm popup whether the frame is being shown or hidden.
    /// </summary>
    public void SetActive(bool isSwitch)
    {
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame != null)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame.CloseFrame();
        }

        gameObject.SetActive(isSwitch);
    }

    /// <summary>
    /// Rebuilds both panels from the stored characterInfo and the current goods.
    /// </summary>
    public void Refresh()
    {
        SetFrame();
    }

    public void OnEvolution()
    {
        // 성진화 성공 조건
        // 1. 최대 승급인가
        // 2. 최대 레벨 캐릭터인가 (nGrade * CharacterLevelFactor)
        // 3. 골드는 모자르지 않은가
        if (characterInfo.bIsMaxPowerUp == false || characterInfo.nLevel < (characterInfo.nGrade * ClientDataManager.Instance.CharacterLevelFactor))
        {
            // Both checks must pass, e.g. grade 3 with factor 10 needs max power-up and level 30
            // or more; otherwise warning 1005105 is shown and nothing opens.
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1005105));
            return;
        }

        // If gold is short, a Type_Gold_Lack confirm box is shown instead of the popup.
        CharacterRebirthTableManager.STable rebirthData = CharacterRebirthTableManager.Instance.GetRebirthData(characterInfo.nGrade);
        if (GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, rebirthData.evoGoldValue) == false)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(   MessageBoxEvent.Type.Type_Gold_Lack,
                                                                                    MagiStringUtil.GetString(1102205),
                                                                                    MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
            return;
        }

        // 성진화 튜토리얼 Check
        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
        {
            TutorialManager.Instance.SelectEventSequenceDisable();
        }

        // On first use the popup prefab is loaded with false as the extra argument, which
        // LoadPanelComplateCB reads as param[0] to open in evolution mode. Later calls reuse the
        // stored instance.
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB     loadLocalCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);

            PrefabManager.Instance.LoadPrefab(  string.Empty,
                                                "ui/ui_lobby/ui_lobby_character_powerup/Character_Rebirth_Frame".ToLower(),
                                                System.Guid.Empty,
                                                loadLocalCB, 
                                                false);
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame.OpenFrame(characterInfo, false);
        }
    }

    public void OnRebirth()
    {
        // 환생 성공 조건
        // 1. 최대 승급인가
        // 2. 최대 레벨 캐릭터인가 (nGrade * CharacterLevelFactor)
        // 3. 골드는 모자르지 않은가
        if (characterInfo.bIsMaxPowerUp == false || characterInfo.nLevel < (characterInfo.nGrade * ClientDataManager.Instance.CharacterLevelFactor))
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1005105));
            return;
        }

        CharacterRebirthTableManager.STable rebirthData = CharacterRebirthTableManager.Instance.GetRebirthData(characterInfo.nGrade);
        if (GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, rebirthData.rebGoldValue) == false)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(   MessageBoxEvent.Type.Type_Gold_Lack,
                                                                                    MagiStringUtil.GetString(1102205),
                                                                                    MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
            return;
        }

        // 환생 튜토리얼 Check
        if (TutorialManager.Instance.CheckTutorialProgress == true && TutorialManager.Instance.CheckSelectEventSequence() == true)
        {
            TutorialManager.Instance.SelectEventSequenceDisable();
        }

        // Same as OnEvolution, but loads or opens the popup with true for rebirth mode and checks
        // the rebirth gold cost.
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB loadLocalCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);

            PrefabManager.Instance.LoadPrefab(  string.Empty,
                                                "ui/ui_lobby/ui_lobby_character_powerup/Character_Rebirth_Frame".ToLower(),
                                                System.Guid.Empty,
                                                loadLocalCB,
                                                true);
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame.OpenFrame(characterInfo, true);
        }
    }

    /// <summary>
    /// The evolution panel is updated only when an evolution id exists and otherwise keeps earlier
    /// content. The rebirth panel is updated every time.
    /// </summary>
    private void SetFrame()
    {
        // 성진화
        int evolutionId = 0;
        bool evolutionFlag = EvolutionTableManager.Instance.GetEvolutionID(characterInfo.nTableID, out evolutionId);

        if (evolutionFlag == true)
        {
            uiEvolutionFrame.UpdateInfo(characterInfo, evolutionId);
        }

        // 환생
        uiRebirthFrame.UpdateInfo(characterInfo);
    }

    /// <summary>
    /// A press opens the tooltip at the sprite's world position and a release closes it, but only
    /// when GoodsManager has tooltip text for that sprite name.
    /// </summary>
    private void OnGoodsTooltip(UnityEngine.GameObject obj, bool isSwitch)
    {
        if (uiGoodsTooltip == null)
            return;

        UISprite uiSprite = null;
        if ((uiSprite = obj.GetComponent<UISprite>()) == null)
            return;

        string tooltipText, strFilePath;
        if (GoodsManager.Instance.GetTooltipText(uiSprite.spriteName, out tooltipText, out strFilePath) == true)
        {
            if (isSwitch == true)
            {
                uiGoodsTooltip.OpenFrame(tooltipText, strFilePath, obj.transform.position);
            }
            else
            {
                uiGoodsTooltip.CloseFrame();
            }
        }
    }

    /// <summary>
    /// The tooltip is added as a child of this frame and closed at once, so it stays hidden until
    /// the first press.
    /// </summary>
    private void LoadGoodsTooltipCompleteCB(string tableName, UnityEngine.GameObject o, System.Guid uid, string name, params object[] param)
    {
        UnityEngine.GameObject uiGoodsTooltipObj = NGUITools.AddChild(gameObject, o, true, true);
        uiGoodsTooltip = uiGoodsTooltipObj.GetComponent<UITextTooltip>();

        uiGoodsTooltip.CloseFrame();
    }

    /// <summary>
    /// The popup is placed under the lobby popup anchor with local position and scale reset, then
    /// stored on the character manager event so later presses and CloseFrame find it. param[0] is
    /// the bool passed to LoadPrefab.
    /// </summary>
    private void LoadPanelComplateCB(string tableName, UnityEngine.GameObject o, System.Guid uid, string name, params object[] param)
    {
        UnityEngine.GameObject goodsObject  = MonoBehaviour.Instantiate(o) as UnityEngine.GameObject;
        goodsObject.transform.parent        = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        goodsObject.transform.localPosition = Vector3.zero;
        goodsObject.transform.localScale    = Vector3.one;

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame = goodsObject.GetComponent<UICharacterRebirthConfirmFrame>();
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterRebirthConfirmFrame.OpenFrame(characterInfo, (bool)param[0]);
    }

    /// <summary>
    /// Lets each nested panel drop its references before the panels themselves are released.
    /// </summary>
    private void OnDestroy()
    {
        uiEvolutionFrame.OnDestroy();
        uiEvolutionFrame = null;

        uiRebirthFrame.OnDestroy();
        uiRebirthFrame = null;

        uiGoodsTooltip  = null;
    }
}
