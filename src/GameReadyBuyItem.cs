/*
 * Shows the battle-item toggles on the game-ready screen and keeps each toggle in step with the
 * on/off state that BattleItemManager stores per item type and per selected game mode.
 * UIGameReadyBuyItem.Init has every UIBattleItemIcon hide itself if the mode forbids its item, or
 * otherwise show its stored state, and then picks the help text. A click is matched to an icon by
 * its GameObject and flips that item's stored state. If the item was switched on, that item's help
 * text is shown; if it was switched off, Init runs again to rebuild the help text from the items
 * still on.
 */
using UnityEngine;
using System;

[Serializable]
public class UIBattleItemIcon
{
    public GameObject obj;
	public UILabel valueLb;
    public GameObject selectObj;

    /// <summary>
    /// Type_None matches no case below, so an icon of that type always reads and shows as off.
    /// </summary>
    public BattleItemType type = BattleItemType.Type_None;

    /// <summary>
    /// Returns true only when the item is allowed in the current mode and stored as on. A
    /// disallowed item returns false before its selection mark is touched.
    /// </summary>
    public bool Init()
    {
        bool isSwitch = false;

        // CheckDisable must run first because it also shows or hides the whole icon for the
        // current mode.
        if (CheckDisable())
            return false;

        switch (type)
        {
            case BattleItemType.Type_Add_Damage:
                isSwitch = BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Damage, ClientDataManager.Instance.SelectGameMode);
                break;

            case BattleItemType.Type_Add_Defense:
                isSwitch = BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Defense, ClientDataManager.Instance.SelectGameMode);
                break;

            case BattleItemType.Type_Auto_Command:
                isSwitch = BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Command, ClientDataManager.Instance.SelectGameMode);
                break;

            case BattleItemType.Type_Auto_Loop:
                isSwitch = BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Loop, ClientDataManager.Instance.SelectGameMode);
                break;
        }

        if (selectObj != null)
        {
            selectObj.SetActive(isSwitch);
        }

        return isSwitch;
    }

    /// <summary>
    /// Flips the stored state for this item in the current game mode, writes it back and mirrors
    /// the new state on the selection mark. It returns the new state, so true means the item was
    /// just switched on. It does not call CheckDisable itself.
    /// </summary>
    public bool OnSelect()
    {
        bool isSwitch = false;

        switch (type)
        {
            case BattleItemType.Type_Add_Damage:
                isSwitch = !BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Damage, ClientDataManager.Instance.SelectGameMode);
                BattleItemManager.Instance.SetBattleItemState(isSwitch, BattleItemType.Type_Add_Damage, ClientDataManager.Instance.SelectGameMode);
                break;

            case BattleItemType.Type_Add_Defense:
                isSwitch = !BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Defense, ClientDataManager.Instance.SelectGameMode);
                BattleItemManager.Instance.SetBattleItemState(isSwitch, BattleItemType.Type_Add_Defense, ClientDataManager.Instance.SelectGameMode);
                break;

            case BattleItemType.Type_Auto_Command:
                isSwitch = !BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Command, ClientDataManager.Instance.SelectGameMode);
                BattleItemManager.Instance.SetBattleItemState(isSwitch, BattleItemType.Type_Auto_Command, ClientDataManager.Instance.SelectGameMode);
                break;

            case BattleItemType.Type_Auto_Loop:
                isSwitch = !BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Loop, ClientDataManager.Instance.SelectGameMode);
                BattleItemManager.Instance.SetBattleItemState(isSwitch, BattleItemType.Type_Auto_Loop, ClientDataManager.Instance.SelectGameMode);
                break;
        }

        if (selectObj != null)
        {
            selectObj.SetActive(isSwitch);
        }

        return isSwitch;
    }

    /// <summary>
    /// Auto_Command is blocked in Arena, Expedition and BossAttack mode, and Auto_Loop in every
    /// mode except NormalMode; the other types are never blocked. The icon object is hidden when
    /// blocked and shown otherwise.
    /// </summary>
    private bool CheckDisable()
    {
        bool isDisable = false;

        switch (type)
        {
            case BattleItemType.Type_Auto_Command:
                {
                    switch (ClientDataManager.Instance.SelectGameMode)
                    {
                        case ClientDataManager.GameMode.NormalMode:
                        case ClientDataManager.GameMode.InfinityMode:
                        case ClientDataManager.GameMode.TimeAttackMode:
                            isDisable = false;
                            break;
                        case ClientDataManager.GameMode.ArenaMode:
                        case ClientDataManager.GameMode.ExpeditionMode:
                        case ClientDataManager.GameMode.BossAttackMode:
                            isDisable = true;
                            break;
                    }
                }
                break;

            case BattleItemType.Type_Auto_Loop:
                {
                    isDisable = !ClientDataManager.Instance.SelectGameMode.Equals(ClientDataManager.GameMode.NormalMode);
                }
                break;
        }

        if (obj != null)
        {
            obj.SetActive(!isDisable);
        }

        return isDisable;
    }

    ~UIBattleItemIcon()
    {
        obj = null;
        valueLb = null;
        selectObj = null;
    }
}

public class UIGameReadyBuyItem : MonoBehaviour
{
    public UIBattleItemIcon[] battleItemIconGroup;
    public UILabel helpTextLb;
    /// <summary>
    /// Help label colours indexed by ColorIndex: entry 0 when an item is on and entry 1 when none
    /// is, so at least two entries are needed.
    /// </summary>
    public Color[] textColor;

    private enum ColorIndex
    {
        Type_None = -1,
        Type_Enable,
        Type_Disable,
        Type_End
    }

    /// <summary>
    /// Keeps the type of the last icon in array order that reports on. With Add_Damage and
    /// Auto_Loop both on, the help text follows whichever comes later in battleItemIconGroup; with
    /// none on, Type_None is used.
    /// </summary>
    public void Init()
    {
        BattleItemType type = BattleItemType.Type_None;
        for (int i = 0; i < battleItemIconGroup.Length; i++)
        {
            if (battleItemIconGroup[i].Init())
            {
                type = battleItemIconGroup[i].type;
            }
        }

        SetHelpText(type);
    }

    /// <summary>
    /// Only the first icon whose obj equals the clicked object is toggled; an object matching no
    /// icon is ignored.
    /// </summary>
    public void OnItemClick(GameObject obj)
    {
        for (int i = 0; i < battleItemIconGroup.Length; i++)
        {
            if (battleItemIconGroup[i].obj.Equals(obj))
            {
                if (battleItemIconGroup[i].OnSelect())
                {
                    SetHelpText(battleItemIconGroup[i].type);
                }
                else
                {
                    // Switching an item off reruns Init, so the help text falls back to another
                    // item still on, or to the default text.
                    Init();
                }

                break;
            }
        }
    }

    private void SetHelpText(BattleItemType type)
    {
        if (helpTextLb != null)
        {
            // Type_None picks the disabled colour; any real type picks the enabled colour.
            helpTextLb.color = textColor[type.Equals(BattleItemType.Type_None) ? (int)ColorIndex.Type_Disable : (int)ColorIndex.Type_Enable];

            switch (type)
            {
                case BattleItemType.Type_Add_Damage:
                    helpTextLb.text = MagiStringUtil.GetString(1103119);
                    break;
                case BattleItemType.Type_Add_Defense:
                    helpTextLb.text = MagiStringUtil.GetString(1103120);
                    break;
                case BattleItemType.Type_Auto_Command:
                    helpTextLb.text = MagiStringUtil.GetString(1103121);
                    break;
                case BattleItemType.Type_Auto_Loop:
                    helpTextLb.text = MagiStringUtil.GetString(1103122);
                    break;
                default:
                    helpTextLb.text = MagiStringUtil.GetString(1103118);
                    break;
            }
        }
    }

    private void OnDestroy()
    {
        battleItemIconGroup = null;
        helpTextLb = null;
        textColor = null;
    }
}
