/*
 * Drives a character's skill panel, where each slot in skillInfoGroup is filled from the
 * character's table entry and per-slot skill levels and shown as unlocked, locked or closed.
 * OpenFrame stores the character and resolves its table before SetFrame walks every slot; Refresh
 * and RefreshSkillLevelUp re-render from new character data against that same table. The skill
 * tooltip, goods tooltip and skill help popup are prefabs loaded asynchronously, so their fields
 * stay null until the load callbacks run, and the press handlers do nothing before then. A skill
 * upgrade press goes to the server, asks for confirmation through the lobby message box, or during
 * the tutorial is applied locally. UIGearListToggle pairs a toggle with its title label for the
 * gear list's sort toggles.
 */
using System;
using UnityEngine;
using LitJson;

public class UICharacterSkillInfo : MonoBehaviour
{
    public UILabel titleLb;

    /// <summary>
    /// One entry per skill slot; the array index is the slot index used against
    /// characterTable.skillID and characterInfo.skillLevelGroup.
    /// </summary>
    public UICharacterSkillListInfo[] skillInfoGroup;

    /// <summary>
    /// Prefab instantiated over the upgraded slot's icon by RefreshSkillLevelUp; when null no
    /// effect is shown.
    /// </summary>
    public GameObject skillUpgradeEffect;

    private ClientDataManager.Mon_Info characterInfo;

    /// <summary>
    /// Set by OpenFrame from info.nTableID and reused by every later Refresh and
    /// RefreshSkillLevelUp.
    /// </summary>
    private CharacterTableManager.CTable characterTable;

    /// <summary>
    /// Loaded on the first OnSkillQestion call and reopened on later calls; CloseFrame closes it
    /// along with this panel.
    /// </summary>
    private UICommonTextPopup uiHelpSkillInfo;

    /// <summary>
    /// Assigned by LoadSkillTooltipCompleteCB; null until that load finishes.
    /// </summary>
    private UISkillTooltip uiSkillTooltip;

    /// <summary>
    /// Assigned by LoadGoodsTooltipCompleteCB; null until that load finishes.
    /// </summary>
    private UITextTooltip uiGoodsTooltip;


    private void Awake()
    {
        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(1000133);
        }

        UIEventListener listener = null;
        // Press listeners are attached only to icons and essence sprites that already carry a
        // UIEventListener; none is added here.
        for (int i = 0; i < skillInfoGroup.Length; i++)
        {
            if (skillInfoGroup[i].iconObj != null)
            {
                listener = skillInfoGroup[i].iconObj.GetComponent<UIEventListener>();

                if (listener != null)
                {
                    listener.onPress += OnSkillTooltip;
                }
            }

            if (skillInfoGroup[i].essenceSp != null)
            {
                listener = skillInfoGroup[i].essenceSp.gameObject.GetComponent<UIEventListener>();

                if (listener != null)
                {
                    listener.onPress += OnGoodsTooltip;
                }
            }
        }

        // Both tooltip loads start once, here; the callbacks parent the instances under this
        // object and hide them.
        if (uiSkillTooltip == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadSkillTooltipCompleteCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_tooltip/UISkillTooltip".ToLower(), Guid.Empty, callback);
        }

        if (uiGoodsTooltip == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadGoodsTooltipCompleteCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_common/ui_common_tooltip_panel/UIGoodsTooltip".ToLower(), Guid.Empty, callback);
        }
    }

    public void OpenFrame(ClientDataManager.Mon_Info info)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        characterInfo = info;
        // A missing table entry is logged, and SetFrame runs either way.
        if(!CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable))
        {
            MagiDebug.LogError(string.Format ("CharacterTable not found. {0}", info.nTableID));
        }

        SetFrame();
    }

    public void SetActive(bool isSwitch)
    {
        gameObject.SetActive(isSwitch);
    }

    public void CloseFrame()
    {
        if (uiHelpSkillInfo != null)
        {
            uiHelpSkillInfo.CloseFrame();
        }

        gameObject.SetActive(false);
    }

    private void SetFrame()
    {
        // Every slot is re-initialised, so a slot that became locked or closed is reset as well.
        for (int i = 0; i < skillInfoGroup.Length; i++)
        {
            InitSkillListInfo(i);
        }
    }

    private void InitSkillListInfo(int index)
    {
        // Slots beyond the table's skill list are closed. For example, a table with three skill
        // IDs and four slots leaves slot 3 closed.
        if (characterTable.skillID.Length <= index)
        {
            skillInfoGroup[index].InitClose();
            return;
        }

        SkillTableManager.CTable skillTable;
        if (SkillTableManager.Instance.FindSkillTable(characterTable.skillID[index], out skillTable))
        {
            // Whether a skill is unlocked depends on the character's grade and the slot index, not
            // on the stored level.
            if (SkillTableManager.Instance.CheckSkillExist(characterTable.grade, index))
            {
                skillInfoGroup[index].InitInfo(characterInfo, characterInfo.skillLevelGroup[index], skillTable);
            }
            else
            {
                skillInfoGroup[index].InitLock(index, skillTable);
            }
        }
        else
        {
            skillInfoGroup[index].InitClose();
        }
    }

    /// <summary>
    /// Button handler for a slot's upgrade button. It ignores presses while a web request is in
    /// flight or from an unknown button, then reads the slot's current level table to decide
    /// between gold and essence cost.
    /// </summary>
    public void OnSkillUp(GameObject obj)
    {
        SkillPowerUpTableManager.STable skillLevelTable = null;
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)    //웹 전송 처리중이라면 버튼 막음
        {
            return;
        }

        int index = -1;
        // The pressed button is mapped back to its slot by comparing it with each slot's action
        // button.
        for (int i = 0; i < skillInfoGroup.Length; i++)
        {
            if (skillInfoGroup[i].actionBtn.gameObject.Equals(obj))
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            return;
        }

        // The tutorial handles the upgrade here and returns only when the current select-event
        // step is active and not terminating; a terminating step is cleared and the normal path
        // below runs.
        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            bool IsTutorialTerminate = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out IsTutorialTerminate) == true)
            {
                if (IsTutorialTerminate == false)
                {
                    if (SkillPowerUpTableManager.Instance.FindTable(characterInfo.skillLevelGroup[index], out skillLevelTable) == false)
                    {
                        MagiDebug.LogError(string.Format("SkillLevelTable not found. {0}", characterInfo.skillLevelGroup[index]));
                    }

                    //골드 소비인 경우
                    if (skillLevelTable.isUsingGold)
                    {
                        // In the tutorial the gold is deducted locally and RespSkillUp is called
                        // directly with the next level, with no server request; slot 0 at level 3
                        // becomes RespSkillUp(4, 0). If gold is short, nothing happens.
                        TutorialManager.Instance.ClearSelectEventSequence();

                        if (GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, skillLevelTable.useValue))
                        {
                            GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -skillLevelTable.useValue);

                            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.RespSkillUp(characterInfo.skillLevelGroup[index] + 1, index);
                            LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
                        }
                    }
                    else //정수 소비인 경우
                    {
                        // Essence cost still goes through the confirmation box as in the normal
                        // path, but nothing is shown when the essence is short.
                        TutorialManager.Instance.SelectEventSequenceDisable();

                        ItemType type = GoodsManager.Instance.GetEssenceType(characterInfo.type, skillLevelTable.type);
                        if (GoodsManager.Instance.CheckGoodsValue(type, skillLevelTable.useValue))
                        {
                            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Skill_Up_Need_Essence, MagiStringUtil.GetReplaceString(1000185, "#@Label@#", GoodsManager.Instance.GetRewardGoodsValueText(type, skillLevelTable.useValue)), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel, new object[] { characterInfo.nMonID, index + 1 });
                        }
                    }

                    return;
                }
                else
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                }
            }
        }

        if (SkillPowerUpTableManager.Instance.FindTable(characterInfo.skillLevelGroup[index], out skillLevelTable) == false)
        {
            MagiDebug.LogError(string.Format("SkillLevelTable not found. {0}", characterInfo.skillLevelGroup[index]));
        }

        //골드 소비인 경우
        if (skillLevelTable.isUsingGold)
        {
            // The server takes a 1-based slot number, so slot index 0 is sent as 1.
            if (GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, skillLevelTable.useValue))
            {
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterSkillUp(characterInfo.nMonID, index + 1);
            }
            else
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gold_Lack,
                                                                                     MagiStringUtil.GetString(1102205),
                                                                                     MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
            }
        }
        else //정수 소비인 경우
        {
            // The essence item type depends on both the character's type and the level table's
            // type; the confirm box carries the monster id and 1-based slot for its handler.
            ItemType type = GoodsManager.Instance.GetEssenceType(characterInfo.type, skillLevelTable.type);
            if (GoodsManager.Instance.CheckGoodsValue(type, skillLevelTable.useValue))
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Skill_Up_Need_Essence, MagiStringUtil.GetReplaceString(1000185, "#@Label@#", GoodsManager.Instance.GetRewardGoodsValueText(type, skillLevelTable.useValue)), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel, new object[] { characterInfo.nMonID, index + 1 });
            }
            else
            {
                LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage(MagiStringUtil.GetString(1000186));
            }
        }
    }

    /// <summary>
    /// Lazily loads the help popup on the first call; the load callback opens it, and later calls
    /// reopen the cached instance.
    /// </summary>
    public void OnSkillQestion()
    {
        if (uiHelpSkillInfo == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB callback = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadTextPopupPanelCompleteCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_tooltip/UIHelpSkillGuideFrame".ToLower(), Guid.Empty, callback);
        }
        else
        {
            uiHelpSkillInfo.OpenFrame();
        }
    }

    /// <summary>
    /// Keeps characterTable from the last OpenFrame, so info is expected to belong to a character
    /// with the same table id.
    /// </summary>
    public void Refresh(ClientDataManager.Mon_Info info)
    {
        characterInfo = info;
        SetFrame();
    }

    /// <summary>
    /// Re-renders every slot and then plays the upgrade effect on the slot given by index.
    /// </summary>
    public void RefreshSkillLevelUp(ClientDataManager.Mon_Info info, int index)
    {
        characterInfo = info;
        SetFrame();

        if(skillUpgradeEffect != null)
        {
            GameObject effectObj = Instantiate(skillUpgradeEffect) as GameObject;
            // The effect is parented under the lobby root rather than this panel, placed at the
            // slot icon's world position, then given the prefab's own local scale.
            effectObj.transform.parent = LobbySceneScriptManager.Instance.m_Root.transform;
            effectObj.transform.position = skillInfoGroup[index].iconObj.transform.position;
            effectObj.transform.localScale = skillUpgradeEffect.transform.localScale;
        }
    }

    /// <summary>
    /// Bound to onPress: isSwitch is true on press down and false on release, so the tooltip shows
    /// only while the icon is held.
    /// </summary>
    void OnSkillTooltip(GameObject obj, bool isSwitch)
    {
        if (uiSkillTooltip == null)
        {
            return;
        }

        int index = -1;
        for (int i = 0; i < skillInfoGroup.Length; i++)
        {
            if (skillInfoGroup[i].iconObj.gameObject.Equals(obj))
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            return;
        }

        if (isSwitch)
        {
            // Uses the skill table stored on the slot by its last init and the character's current
            // level for that slot.
            uiSkillTooltip.OpenFrame(skillInfoGroup[index].table, characterInfo.skillLevelGroup[index], skillInfoGroup[index].iconObj.transform.position);
        }
        else
        {
            uiSkillTooltip.CloseFrame();
        }
    }

    /// <summary>
    /// Press handler for essence sprites; the sprite's name is the key GoodsManager uses to supply
    /// the tooltip image and text.
    /// </summary>
    void OnGoodsTooltip(GameObject obj, bool isSwitch)
    {
        if (uiGoodsTooltip == null)
        {
            return;
        }

        UISprite sprite = null;
        if ((sprite = obj.GetComponent<UISprite>()) == null)
        {
            return;
        }

        string imageName = string.Empty;
        string text = string.Empty;
        // Sprite names with no tooltip entry return here on both press and release.
        if (!GoodsManager.Instance.GetTooltipText(sprite.spriteName, out imageName, out text))
        {
            return;
        }

        if (isSwitch)
        {
            uiGoodsTooltip.OpenFrame(imageName, text, obj.transform.position);
        }
        else
        {
            uiGoodsTooltip.CloseFrame();
        }
    }

    /// <summary>
    /// Added as a child of this panel and hidden at once, so it only appears through
    /// OnSkillTooltip.
    /// </summary>
    void LoadSkillTooltipCompleteCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        GameObject go = NGUITools.AddChild(gameObject, o, true, true);
        uiSkillTooltip = go.GetComponent<UISkillTooltip>();
        uiSkillTooltip.CloseFrame();
    }

    /// <summary>
    /// Same as the skill tooltip: added under this panel and hidden until OnGoodsTooltip opens it.
    /// </summary>
    void LoadGoodsTooltipCompleteCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        GameObject go = NGUITools.AddChild(gameObject, o, true, true);
        uiGoodsTooltip = go.GetComponent<UITextTooltip>();
        uiGoodsTooltip.CloseFrame();
    }

    /// <summary>
    /// Unlike the tooltips, the help popup goes under the lobby popup anchor with local position
    /// and scale reset, has its title, body and button labels filled from localized strings, and
    /// opens at once because a press requested it.
    /// </summary>
    void LoadTextPopupPanelCompleteCB(string tableName, GameObject o, Guid uid, string name, params object[] param)
    {
        GameObject go = Instantiate(o) as GameObject;
        go.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        uiHelpSkillInfo = go.GetComponent<UICommonTextPopup>();
        uiHelpSkillInfo.titleLb.text = MagiStringUtil.GetString(1000134);
        uiHelpSkillInfo.helpTextLb.text = MagiStringUtil.GetString(1000114);
        uiHelpSkillInfo.okBtnLb.text = MagiStringUtil.GetString(1007084);
        uiHelpSkillInfo.OpenFrame();
    }

    /// <summary>
    /// Drops the references this component holds when it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        titleLb = null;
        skillInfoGroup = null;
        uiHelpSkillInfo = null;
        skillUpgradeEffect = null;
        uiGoodsTooltip = null;
        uiSkillTooltip = null;
    }
}

/// <summary>
/// Serializable pair of a toggle and its title label; UIGearManageFrame holds one per sort type.
/// </summary>
[System.Serializable]
public class UIGearListToggle
{
    public UIToggle toggle;

    public UILabel titleLb;

    /// <summary>
    /// Shows or hides only the toggle's own GameObject, and does nothing when no toggle is
    /// assigned.
    /// </summary>
    public void SetActive(bool isSwitch)
    {
        if (toggle != null)
        {
            toggle.gameObject.SetActive(isSwitch);
        }
    }

    /// <summary>
    /// Finalizer that clears both references when the instance is collected.
    /// </summary>
    ~UIGearListToggle()
    {
        toggle = null;
        titleLb = null;
    }
}
