/*
 * Fills a gear detail panel with an icon, power-up progress, battle power text, option lines and
 * set-effect lines. It handles four cases: a gear on its own, a gear against the one the current
 * character already wears in the same item type, a gear against a second given gear, and a table
 * preview at a chosen power-up count. UIGearBasicInfo drives the work: its Init overloads scale
 * option values through ItemUpgradeTableManager and work out battle power for the current
 * character from LobbySceneScriptManager. Each line then goes to a UIGearOptionInfo, which picks a
 * string template and formats the number. SetEffect fills the set-effect lines last, and
 * UIGearInfoButton is a separate small holder that labels and toggles a button.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UIGearBasicInfo
{
    public UIGearIcon uiGearIcon;

    public UILabel gearStateLb;
    public UILabel gearPowerUpCountLb;
    public UISlider gearPowerUpSl;
    public UILabel battlePowerTitleLb;
    public UILabel battlePowerValueLb;

    /// <summary>
    /// Holds one entry per base option. The Init overloads read baseOptionList[i] or optionList[i]
    /// for every entry here, so the gear's list must be at least this long.
    /// </summary>
    public UIGearOptionInfo[] basicOptionGroup;
    /// <summary>
    /// Slots for options that the compared gear has and the shown gear lacks; slots beyond the
    /// number of options found are hidden.
    /// </summary>
    public UIGearOptionInfo[] dropOptionGroup;

    public UILabel addOptionTitleLb;
    /// <summary>
    /// Shows baseOptionList[2] in the gear overloads, so those need at least three base options.
    /// </summary>
    public UIGearOptionInfo addOptionGroup;

    public UILabel setEffectTitleLb;
    /// <summary>
    /// Indexed in step with the three set-table keys built in SetEffect, so it needs three entries
    /// when all three keys have tables.
    /// </summary>
    public UIGearOptionInfo[] setOptionGroup;
    /// <summary>
    /// Indexed by ColorIndex: entry 0 colors set effects that are active and entry 1 those that are
    /// not, so at least two colors are needed.
    /// </summary>
    public Color[] textColor;
    /// <summary>
    /// Type_None is -1, so the two used members land on 0 and 1 and Type_End equals 2, the number
    /// of colors.
    /// </summary>
    private enum ColorIndex
    {
        Type_None = -1,
        Type_SetEffect_Enable,
        Type_SetEffect_Disable,

        Type_End
    }
    /// <summary>
    /// Sets only the two fixed section titles; the other Init overloads never touch these labels.
    /// </summary>
    public void Init()
    {
        if (addOptionTitleLb != null)
        {
            addOptionTitleLb.text = MagiStringUtil.GetString(1007127);
        }

        if (setEffectTitleLb != null)
        {
            setEffectTitleLb.text = MagiStringUtil.GetString(1007128);
        }
    }

    /// <summary>
    /// Fills the panel for one owned gear. With isEquip the values are shown as they are. Otherwise
    /// each number is shown against the worn gear of the same itemType, or as a pure gain when none
    /// is worn, and set effects are refreshed at the end either way.
    /// </summary>
    public void Init(ClientDataManager.Gear_Info gearInfo, bool isEquip)
    {
        // Reused for every scaled option value below: the base value times the upgrade multiplier
        // for the gear's trans count.
        float value = 0.0f;

        if (gearStateLb != null)
        {
            // Text appears only in the equipped case; the empty string clears text left from an
            // earlier call.
            gearStateLb.text = isEquip ? MagiStringUtil.GetString(1007110) : string.Empty;
        }

        if (battlePowerTitleLb != null)
        {
            battlePowerTitleLb.text = MagiStringUtil.GetString(isEquip ? 1007098 : 1007099);
        }

        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(gearInfo);
        }

        if (gearPowerUpCountLb != null)
        {
            // Fills the Count and MaxCount placeholders with the gear's trans and the global
            // ItemAwakeMax.
            gearPowerUpCountLb.text = MagiStringUtil.GetReplaceString(1007116,
                                                                      "#@Count@#", gearInfo.trans.ToString(),
                                                                      "#@MaxCount@#", ClientDataManager.Instance.ItemAwakeMax.ToString());
        }

        if (gearPowerUpSl != null)
        {
            int nLevel = 0;
            long nNowValue = 0, nNextValue = 0;
            // At max trans the bar is forced full and the ratio from GetAwakeExp is skipped.
            bool isMaxTrans = gearInfo.trans.Equals(ClientDataManager.Instance.ItemAwakeMax);
            ItemUpgradeTableManager.Instance.GetAwakeExp(gearInfo, 0, out nLevel, out nNowValue, out nNextValue);
            // Example: nNowValue 30 and nNextValue 120 give 0.25, and the text below becomes "25%"
            // after 0.25 * 100 is cast to an int.
            gearPowerUpSl.value = isMaxTrans ? 1f : (float)nNowValue / (float)nNextValue;

            if (gearPowerUpSl.valueWidget != null)
            {
                gearPowerUpSl.valueWidget.text = isMaxTrans ? MagiStringUtil.GetString(1000146) : string.Format("{0}%", (int)(gearPowerUpSl.value * 100));
            }
        }

        if (isEquip)
        {
            if (battlePowerValueLb != null)
            {
                // The character's current battle power is shown as it is, with no difference
                // computed.
                battlePowerValueLb.text = MagiStringUtil.GetReplaceString(1007111,
                                                                          "#@Value@#",
                                                                          string.Format("{0:n0}", LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo.nBattlePower));
            }

            for (int i = 0; i < basicOptionGroup.Length; i++)
            {
                value = gearInfo.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[i].option, gearInfo.trans);
                basicOptionGroup[i].SetValue(gearInfo.baseOptionList[i].option, value);
            }

            // Nothing is dropped when viewing the worn gear, so every drop slot is hidden.
            for (int i = 0; i < dropOptionGroup.Length; i++)
            {
                dropOptionGroup[i].SetActive(false);
            }

            // The third base option always goes to the separate add-option line, scaled like the
            // others.
            value = gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, gearInfo.trans);
            addOptionGroup.SetValue(gearInfo.baseOptionList[2].option, value);
        }
        else
        {
            // Battle power the character would have with this gear in place of the worn gear of
            // the same type; see GetBattlePower.
            int battlePower = GetBattlePower(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, gearInfo);

            float costValue = 0.0f;
            bool isEqualsType = false;

            List<ItemTableManager.Option> dropOptionList = new List<ItemTableManager.Option>();

            ClientDataManager.Gear_Info originalGearInfo = null;
            // originalGearInfo is the worn gear of the same itemType when this returns true.
            bool isEquils = CheckGearEquipEqualsType(gearInfo.itemType, out originalGearInfo);

            if (isEquils)
            {
                // Positive when the shown gear would raise battle power over the worn one, and
                // negative when it would lower it.
                int addValue = GetCompareBattlePower(originalGearInfo, gearInfo);
                if (battlePowerValueLb != null)
                {
                    // A zero difference falls back to the character's current battle power with
                    // the plain value template.
                    if (addValue.Equals(0))
                    {
                        battlePowerValueLb.text = MagiStringUtil.GetReplaceString(1007111,
                                                                                  "#@Value@#", string.Format("{0:n0}", LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo.nBattlePower));
                    }
                    else
                    {
                        // The sign picks the template and the difference is shown as an absolute
                        // value; for example, -350 shows 350 with 1007113.
                        battlePowerValueLb.text = MagiStringUtil.GetReplaceString((addValue > 0) ? 1007112 : 1007113,
                                                                                        "#@Value@#", string.Format("{0:n0}", battlePower),
                                                                                        "#@AddValue@#", string.Format("{0:n0}", Mathf.Abs(addValue)));
                    }
                }

                for (int i = 0; i < basicOptionGroup.Length; i++)
                {
                    value = gearInfo.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[i].option, gearInfo.trans);

                    // costValue is the scaled value of the same option type among the worn gear's
                    // first two options. isEqualsType is false when there is no such option, and
                    // CompareValue then shows the whole value as a gain.
                    isEqualsType = GetEqualsTypeValue(gearInfo.baseOptionList[i].option, originalGearInfo, out costValue);
                    basicOptionGroup[i].CompareValue(gearInfo.baseOptionList[i].option, value, costValue, isEqualsType);
                }

                // Collects options among the worn gear's first two that the shown gear lacks
                // entirely.
                GetEqualsTypeList(originalGearInfo, gearInfo, out dropOptionList);
                for (int i = 0; i < dropOptionGroup.Length; i++)
                {
                    if (dropOptionList.Count <= i)
                    {
                        dropOptionGroup[i].SetActive(false);
                    }
                    else
                    {
                        // Dropped values are scaled by the worn gear's trans because they come
                        // from that gear.
                        dropOptionGroup[i].DropValue(dropOptionList[i].option, dropOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(dropOptionList[i].option, originalGearInfo.trans));
                    }
                }
            }
            else
            {
                // With no gear of this type worn, the change always uses the gain template and
                // shows battlePower minus the character's current battle power.
                if (battlePowerValueLb != null)
                {
                    battlePowerValueLb.text = MagiStringUtil.GetReplaceString(1007112,
                                                                              "#@Value@#", string.Format("{0:n0}", battlePower),
                                                                              "#@AddValue@#", string.Format("{0:n0}", battlePower - LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo.nBattlePower));
                }

                for (int i = 0; i < basicOptionGroup.Length; i++)
                {
                    value = gearInfo.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[i].option, gearInfo.trans);
                    // Every option counts as a gain because there is nothing to compare against.
                    basicOptionGroup[i].AddValue(gearInfo.baseOptionList[i].option, value);
                }

                for (int i = 0; i < dropOptionGroup.Length; i++)
                {
                    dropOptionGroup[i].SetActive(false);
                }
            }

            value = gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, gearInfo.trans);
            addOptionGroup.SetValue(gearInfo.baseOptionList[2].option, value);
        }

        // Uses the current character, not the gear's owner, to decide which set effects would be
        // active.
        SetEffect(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, gearInfo);
    }

    /// <summary>
    /// Compares two given gears directly instead of using the worn one. Battle power here comes
    /// from GetGearBattlePower, which rates each gear alone against the character's base stats.
    /// Both the shown number and the difference therefore leave out the other worn gear.
    /// </summary>
    public void Init(ClientDataManager.Gear_Info gearInfo, ClientDataManager.Gear_Info compareGearInfo)
    {
        float value = 0.0f;

        if (gearStateLb != null)
        {
            // An equipMonID of 0 leaves the state text empty; any other value shows the equipped
            // text.
            gearStateLb.text = gearInfo.equipMonID.Equals(0) ? string.Empty : MagiStringUtil.GetString(1007110);
        }

        if (battlePowerTitleLb != null)
        {
            battlePowerTitleLb.text = MagiStringUtil.GetString(1007193);
        }

        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(gearInfo);
        }

        if (gearPowerUpCountLb != null)
        {
            gearPowerUpCountLb.text = MagiStringUtil.GetReplaceString(1007116,
                                                                        "#@Count@#", gearInfo.trans.ToString(),
                                                                        "#@MaxCount@#", ClientDataManager.Instance.ItemAwakeMax.ToString());
        }

        if (gearPowerUpSl != null)
        {
            int nLevel = 0;
            long nNowValue = 0, nNextValue = 0;
            bool isMaxTrans = gearInfo.trans.Equals(ClientDataManager.Instance.ItemAwakeMax);
            ItemUpgradeTableManager.Instance.GetAwakeExp(gearInfo, 0, out nLevel, out nNowValue, out nNextValue);
            gearPowerUpSl.value = isMaxTrans ? 1f : (float)nNowValue / (float)nNextValue;

            if (gearPowerUpSl.valueWidget != null)
            {
                gearPowerUpSl.valueWidget.text = isMaxTrans ? MagiStringUtil.GetString(1000146) : string.Format("{0}%", (int)(gearPowerUpSl.value * 100));
            }
        }

        int battlePower = GetGearBattlePower(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, gearInfo);
        // compareGearInfo is the baseline, so a positive result means gearInfo rates higher.
        int addValue = GetCompareGearBattlePower(compareGearInfo, gearInfo);

        float costValue = 0.0f;
        bool isEqualsType = false;
        List<ItemTableManager.Option> dropOptionList = new List<ItemTableManager.Option>();

        if (battlePowerValueLb != null)
        {
            if (addValue.Equals(0))
            {
                battlePowerValueLb.text = MagiStringUtil.GetReplaceString(1007111,
                                                                            "#@Value@#", string.Format("{0:n0}", battlePower));
            }
            else
            {
                battlePowerValueLb.text = MagiStringUtil.GetReplaceString((addValue > 0) ? 1007112 : 1007113,
                                                                                "#@Value@#", string.Format("{0:n0}", battlePower),
                                                                                "#@AddValue@#", string.Format("{0:n0}", Mathf.Abs(addValue)));
            }
        }

        for (int i = 0; i < basicOptionGroup.Length; i++)
        {
            value = gearInfo.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[i].option, gearInfo.trans);

            isEqualsType = GetEqualsTypeValue(gearInfo.baseOptionList[i].option, compareGearInfo, out costValue);
            basicOptionGroup[i].CompareValue(gearInfo.baseOptionList[i].option, value, costValue, isEqualsType);
        }

        // Options among compareGearInfo's first two that gearInfo lacks are listed as dropped and
        // scaled below by compareGearInfo's trans.
        GetEqualsTypeList(compareGearInfo, gearInfo, out dropOptionList);

        for (int i = 0; i < dropOptionGroup.Length; i++)
        {
            if (dropOptionList.Count <= i)
            {
                dropOptionGroup[i].SetActive(false);
            }
            else
            {
                dropOptionGroup[i].DropValue(dropOptionList[i].option, dropOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(dropOptionList[i].option, compareGearInfo.trans));
            }
        }

        value = gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, gearInfo.trans);
        addOptionGroup.SetValue(gearInfo.baseOptionList[2].option, value);

        SetEffect(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, gearInfo);
    }

    /// <summary>
    /// Previews a gear from its table row at powerUpValue power-ups. Each base option is shown with
    /// its gain over the unupgraded value, and set effects are drawn in the inactive color.
    /// </summary>
    public void Init(ItemTableManager.STable itemTable, int powerUpValue = 0)
    {
        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(itemTable);
        }


        float value = 0.0f;
        float addValue = 0.0f;

        for (int i = 0; i < basicOptionGroup.Length; i++)
        {
            // Example: a base value of 100 with a returned multiplier of 1.2 gives value 120 and
            // addValue 20. A multiplier of 1 gives addValue 0, and PowerUpValue then shows the
            // plain value.
            value = itemTable.optionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(itemTable.optionList[i].option, powerUpValue);
            addValue = value - itemTable.optionList[i].value;
            basicOptionGroup[i].PowerUpValue(itemTable.optionList[i].option, value, addValue);
        }

        SetEffect(itemTable);
    }
    /// <summary>
    /// Fills up to three set-effect lines for gearInfo. Each line is colored by whether its set
    /// would be active for info's equipment with gearInfo swapped in for the worn gear of its type.
    /// </summary>
    private void SetEffect(ClientDataManager.Mon_Info info, ClientDataManager.Gear_Info gearInfo)
    {
        ItemSetEffectTableManager.STable setInfo = null;
        // Three candidate set-table keys derived from the gear shape; shape 7 gives 7, 107 and
        // 1007, and key i goes to setOptionGroup[i].
        int[] gearShap = new int[]
        {
            (int)gearInfo.itemShape,
            (int)gearInfo.itemShape + 100,
            (int)gearInfo.itemShape + 1000
        };

        // Starts with the shown gear and then adds the worn gear of every other itemType, so the
        // set check sees a loadout with the shown gear in its slot.
        List<ClientDataManager.Gear_Info> equipGearList = new List<ClientDataManager.Gear_Info>();
        equipGearList.Add(gearInfo);

        ClientDataManager.Gear_Info equipGear = null;
        for (int i = 0; i < info.equipGearList.Count; i++)
        {
            if (ClientDataManager.Instance.FindGearInfo(info.equipGearList[i], out equipGear, CharacterTeam.Type_Player))
            {
                if (!equipGear.itemType.Equals(gearInfo.itemType))
                {
                    equipGearList.Add(equipGear);
                }
            }
        }

        List<ItemSetEffectTableManager.STable> setEffect = new List<ItemSetEffectTableManager.STable>();

        // When GetSetEffect returns true, setEffect holds the active set tables, and a line is
        // colored active only if its table is in that list.
        if (ItemSetEffectTableManager.Instance.GetSetEffect(equipGearList, out setEffect))
        {
            for (int i = 0; i < gearShap.Length; i++)
            {
                // A key with no table leaves that line unchanged rather than hidden.
                if (ItemSetEffectTableManager.Instance.FindTable(gearShap[i], out setInfo))
                {
                    setOptionGroup[i].SetValue(setInfo.setOption.option, setInfo.setOption.value, textColor[setEffect.Contains(setInfo) ? (int)UIGearBasicInfo.ColorIndex.Type_SetEffect_Enable : (int)UIGearBasicInfo.ColorIndex.Type_SetEffect_Disable]);
                }
            }
        }
        else
        {
            // With no active set, every line that is found is drawn in the inactive color.
            for (int i = 0; i < gearShap.Length; i++)
            {
                if (ItemSetEffectTableManager.Instance.FindTable(gearShap[i], out setInfo))
                {
                    setOptionGroup[i].SetValue(setInfo.setOption.option, setInfo.setOption.value, textColor[(int)UIGearBasicInfo.ColorIndex.Type_SetEffect_Disable]);
                }
            }
        }
    }

    /// <summary>
    /// Preview version that builds the same three keys from the table's shape and draws every line
    /// inactive, because no loadout is checked.
    /// </summary>
    private void SetEffect(ItemTableManager.STable itemTable)
    {
        ItemSetEffectTableManager.STable setInfo = null;
        int[] gearShap = new int[]
        {
            (int)itemTable.shape,
            (int)itemTable.shape + 100,
            (int)itemTable.shape + 1000
        };

        for (int i = 0; i < gearShap.Length; i++)
        {
            if (ItemSetEffectTableManager.Instance.FindTable(gearShap[i], out setInfo))
            {
                setOptionGroup[i].SetValue(setInfo.setOption.option, setInfo.setOption.value, textColor[(int)UIGearBasicInfo.ColorIndex.Type_SetEffect_Disable]);
            }
        }
    }

    /// <summary>
    /// Scans the current character's worn gear in list order and returns true at the first gear
    /// whose itemType matches, leaving it in originalGearInfo. When nothing matches,
    /// originalGearInfo keeps whatever the last lookup wrote, and the callers here read it only on
    /// true.
    /// </summary>
    private bool CheckGearEquipEqualsType(ItemTableManager.ItemType type, out ClientDataManager.Gear_Info originalGearInfo)
    {
        ClientDataManager.Mon_Info mon_Info = LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo;

        originalGearInfo = null;
        for (int i = 0; i < mon_Info.equipGearList.Count; i++)
        {
            if (ClientDataManager.Instance.FindGearInfo(mon_Info.equipGearList[i], out originalGearInfo, CharacterTeam.Type_Player))
            {
                if (originalGearInfo.itemType.Equals(type))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the scaled value of the first of info's first two options that matches type, or 0
    /// when neither matches.
    /// </summary>
    private float GetEqualsTypeValue(ItemOptionType type, ClientDataManager.Gear_Info info)
    {
        for (int i = 0; i < 2; i++)
        {
            if (info.baseOptionList[i].option.Equals(type))
            {
                return info.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(info.baseOptionList[i].option, info.trans);
            }
        }

        return 0;
    }

    /// <summary>
    /// Same search, but the bool tells a missing option apart from a real value of 0.
    /// </summary>
    private bool GetEqualsTypeValue(ItemOptionType type, ClientDataManager.Gear_Info info, out float compareValue)
    {
        compareValue = 0.0f;

        for (int i = 0; i < 2; i++)
        {
            if (info.baseOptionList[i].option.Equals(type))
            {
                compareValue = info.baseOptionList[i].value * ItemUpgradeTableManager.Instance.GetAddValue(info.baseOptionList[i].option, info.trans);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// list gets each of baseInfo's first two options whose type appears nowhere in
    /// compareInfo.baseOptionList. For example, base options Attack and Hp against compare options
    /// Attack and Defence give only Hp. The values are left unscaled.
    /// </summary>
    private void GetEqualsTypeList(ClientDataManager.Gear_Info baseInfo, ClientDataManager.Gear_Info compareInfo, out List<ItemTableManager.Option> list)
    {
        list = new List<ItemTableManager.Option>();

        bool isExistTypeOption = false;

        for (int i = 0; i < 2; i++)
        {
            isExistTypeOption = compareInfo.baseOptionList.Exists(a => a.option.Equals(baseInfo.baseOptionList[i].option));

            if (isExistTypeOption == false)
            {
                list.Add(baseInfo.baseOptionList[i]);
            }
        }
    }

    /// <summary>
    /// Difference of the standalone gear ratings from GetGearBattlePower; positive when newGearInfo
    /// rates higher.
    /// </summary>
    private int GetCompareGearBattlePower(ClientDataManager.Gear_Info oldGearInfo, ClientDataManager.Gear_Info newGearInfo)
    {
        int newBattlePower = GetGearBattlePower(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, newGearInfo);
        int oldBattlePower = GetGearBattlePower(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, oldGearInfo);

        return newBattlePower - oldBattlePower;
    }

    /// <summary>
    /// Rates one gear alone. The character's base stats at nLevel plus nPowerUpAddLevel are
    /// computed with no bonuses, and then this gear's flat adds and rates are applied. Returns 0
    /// when the character table is not found.
    /// </summary>
    private int GetGearBattlePower(ClientDataManager.Mon_Info info, ClientDataManager.Gear_Info gearInfo)
    {
        int battlepower = 0;

        CharacterTableManager.CTable characterTable;
        if(CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable))
        {
            int add_HP = 0; int add_Attack = 0; int add_Magic = 0; int add_Def = 0; int add_Wis = 0;
            float rate_HP = 0.0f; float rate_Attack = 0.0f; float rate_Magic = 0.0f; float rate_Def = 0.0f; float rate_Wis = 0.0f;
            float add_critical = 0.0f;
            float set_Rate = 0.0f;
            // Fills the flat adds and rate multipliers from this single gear; add_critical and
            // set_Rate are not used after this call.
            ClientDataManager.Instance.SetEquipGearAddValue(
                gearInfo,
                out add_HP, out add_Attack, out add_Magic, out add_Def, out add_Wis,
                out rate_HP, out rate_Attack, out rate_Magic, out rate_Def, out rate_Wis,
                out add_critical, out set_Rate,
                CharacterTeam.Type_Player);

            // Each base stat from Content is XORed with ClientDataManager.Instance.Encryption
            // before it is used.
            int CalcHP = (int)(Content.GetMaxHP(info.nLevel + info.nPowerUpAddLevel, characterTable, 0, 0) ^ ClientDataManager.Instance.Encryption);
            int CalcAttack = (int)(Content.GetPhysicalAttack(info.nLevel + info.nPowerUpAddLevel, characterTable, 0 , 0) ^ ClientDataManager.Instance.Encryption);
            int CalcMagic = (int)(Content.GetMagicAttack(info.nLevel + info.nPowerUpAddLevel, characterTable, 0, 0) ^ ClientDataManager.Instance.Encryption);
            int CalcDef = (int)(Content.GetPhysicalDefense(info.nLevel + info.nPowerUpAddLevel, characterTable, 0, 0) ^ ClientDataManager.Instance.Encryption);
            int CalcWis = (int)(Content.GetMagicDefense(info.nLevel + info.nPowerUpAddLevel, characterTable, 0, 0) ^ ClientDataManager.Instance.Encryption);
            float fCritical = characterTable.critical;
            float fAvoid = characterTable.avoid;
            // Each stat passed in is add plus base times rate, in the order attack, magic,
            // physical defence, magic defence, HP; for example, add 50, base 1000 and rate 0.1
            // give 150.
            battlepower = Content.GetBattlePower(
                (add_Attack + (int)((CalcAttack) * rate_Attack)),
                (add_Magic + (int)((CalcMagic) * rate_Magic)),
                (add_Def + (int)((CalcDef) * rate_Def)),
                (add_Wis + (int)((CalcWis) * rate_Wis)),
                (add_HP + (int)((CalcHP) * rate_HP)),                
				fCritical, fAvoid);
        }
        return battlepower;
    }

    /// <summary>
    /// Difference in full-loadout battle power between wearing newGearInfo and wearing oldGearInfo
    /// in the same slot.
    /// </summary>
    private int GetCompareBattlePower(ClientDataManager.Gear_Info oldGearInfo, ClientDataManager.Gear_Info newGearInfo)
    {
        int newBattlePower = GetBattlePower(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, newGearInfo);
        int oldBattlePower = GetBattlePower(LobbySceneScriptManager.Instance.m_CharacterManagerEvent.GetCurrentCharacterInfo, oldGearInfo);

        return newBattlePower - oldBattlePower;
    }

    /// <summary>
    /// Battle power of the character if gearInfo replaced the worn gear of its itemType. gearInfo
    /// and every worn gear of another type feed SetEquipGearAddValue, and the summed adds and rates
    /// go into Content's stat formulas.
    /// </summary>
    private int GetBattlePower(ClientDataManager.Mon_Info info, ClientDataManager.Gear_Info gearInfo)
    {
        int battlepower = 0;

        List<ClientDataManager.Gear_Info> gearList = new List<ClientDataManager.Gear_Info>();
        gearList.Add(gearInfo);
        ClientDataManager.Gear_Info gear = null;
        for (int i = 0; i < info.equipGearList.Count; i++)
        {
            if (ClientDataManager.Instance.FindGearInfo(info.equipGearList[i], out gear, CharacterTeam.Type_Player))
            {
                // Skipping the same type keeps two pieces for one slot from being counted
                // together.
                if (gear.itemType.Equals(gearInfo.itemType) == false)
                {
                    gearList.Add(gear);
                }
            }
        }

        CharacterTableManager.CTable characterTable;
        if (CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable))
        {
            int add_HP = 0; int add_Attack = 0; int add_Magic = 0; int add_Def = 0; int add_Wis = 0;
            float rate_HP = 0.0f; float rate_Attack = 0.0f; float rate_Magic = 0.0f; float rate_Def = 0.0f; float rate_Wis = 0.0f;
            float add_critical = 0.0f;
            float set_Rate = 0.0f;
            ClientDataManager.Instance.SetEquipGearAddValue(gearList,
                out add_HP, out add_Attack, out add_Magic, out add_Def, out add_Wis,
                out rate_HP, out rate_Attack, out rate_Magic, out rate_Def, out rate_Wis,
                out add_critical, out set_Rate,
                CharacterTeam.Type_Player
                );
            // Unlike GetGearBattlePower, the rates and adds go into the stat formulas here, so
            // each Calc value is the full stat.
            int CalcHP = (int)(Content.GetMaxHP(info.nLevel + info.nPowerUpAddLevel, characterTable, rate_HP, add_HP) ^ ClientDataManager.Instance.Encryption);
            int CalcAttack = (int)(Content.GetPhysicalAttack(info.nLevel + info.nPowerUpAddLevel, characterTable, rate_Attack, add_Attack) ^ ClientDataManager.Instance.Encryption);
            int CalcMagic = (int)(Content.GetMagicAttack(info.nLevel + info.nPowerUpAddLevel, characterTable, rate_Magic, add_Magic) ^ ClientDataManager.Instance.Encryption);
            int CalcDef = (int)(Content.GetPhysicalDefense(info.nLevel + info.nPowerUpAddLevel, characterTable, rate_Def, add_Def) ^ ClientDataManager.Instance.Encryption);
            int CalcWis = (int)(Content.GetMagicDefense(info.nLevel + info.nPowerUpAddLevel, characterTable, rate_Wis, add_Wis) ^ ClientDataManager.Instance.Encryption);
            float fCritical = characterTable.critical;
            float fAvoid = characterTable.avoid;
            battlepower = Content.GetBattlePower(CalcAttack, CalcMagic, CalcDef, CalcWis, CalcHP, fCritical, fAvoid);
        }
        return battlepower;
    }

    /// <summary>
    /// The finalizer only drops references; it runs when the garbage collector runs it, not when
    /// the panel closes.
    /// </summary>
    ~UIGearBasicInfo()
    {
        uiGearIcon = null;
        gearStateLb = null;
        gearPowerUpCountLb = null;
        gearPowerUpSl = null;
        battlePowerTitleLb = null;
        battlePowerValueLb = null;
        basicOptionGroup = null;
        dropOptionGroup = null;
        addOptionTitleLb = null;
        addOptionGroup = null;
        setEffectTitleLb = null;
        setOptionGroup = null;
    }
}

/// <summary>
/// One option line: obj toggles the whole row, and each display method picks a string template and
/// formats the number as an integer for flat stats or as a percentage for the rest.
/// </summary>
[System.Serializable]
public class UIGearOptionInfo
{
    public GameObject obj;
    public UILabel optionTitleLb;
    public UILabel optionValueLb;

    /// <summary>
    /// Plain value with template 1007111; a value of 0 clears the value text but leaves the row
    /// shown.
    /// </summary>
    public void SetValue(ItemOptionType type, float value)
    {
        SetActive(true);

        if (optionTitleLb != null)
        {

            optionTitleLb.text = MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(type));
        }
        if (optionValueLb != null)
        {
            // Percent path: 0.12345 becomes RoundToInt(123.45) = 123, then 0.123, then 12.3, shown
            // as "12.3%". The flat path rounds to an int with thousands separators, so 1234.6
            // gives "1,235".
            optionValueLb.text = value.Equals(0f) ? string.Empty : MagiStringUtil.GetReplaceString(1007111,
                                                                                                        "#@Value@#", CheckAbsoluteValueType(type) ? string.Format("{0:n0}", Mathf.RoundToInt(value)) :
                                                                                                        string.Format("{0}%", (Mathf.RoundToInt(value * 1000) * 0.001f * 100).ToString("f1")));
        }
    }

    /// <summary>
    /// Set-effect variant: the number is shown without any template, and both labels take the given
    /// color.
    /// </summary>
    public void SetValue(ItemOptionType type, float value, Color color)
    {
        SetActive(true);

        if (optionTitleLb != null)
        {
            optionTitleLb.text = MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(type));
            optionTitleLb.color = color;
        }
        if (optionValueLb != null)
        {
            optionValueLb.text = value.Equals(0f) ? string.Empty : CheckAbsoluteValueType(type) ? string.Format("{0:n0}", Mathf.RoundToInt(value)) :
                                                                                                            string.Format("{0}%", (Mathf.RoundToInt(value * 1000) * 0.001f * 100).ToString("f1"));
            optionValueLb.color = color;
        }
    }
    /// <summary>
    /// When isEquals is false, the compared gear lacks this option and the whole value is shown as
    /// a gain. Otherwise an exact match shows the plain value, and any difference picks the gain or
    /// loss template by its sign with its absolute size; for example, 150 against 120 shows 150
    /// with 30.
    /// </summary>
    public void CompareValue(ItemOptionType type, float value, float compareValue, bool isEquals)
    {
        SetActive(true);

        if (isEquals == false)
        {
            AddValue(type, value);
        }
        else
        {
            if (optionTitleLb != null)
            {
                optionTitleLb.text = MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(type));
            }

            // Exact float comparison, so even a tiny difference counts as a change.
            float addValue = value - compareValue;
            if (addValue.Equals(0))
            {
                SetValue(type, value);
            }
            else
            {
                bool isPositiveValue = addValue > 0;
                bool isAbsoluteValueType = CheckAbsoluteValueType(type);

                if (optionValueLb != null)
                {
                    // A zero value still clears the text even when the difference is not zero.
                    optionValueLb.text = value.Equals(0f) ? string.Empty : MagiStringUtil.GetReplaceString(isPositiveValue ? 1007112 : 1007113,
                                                                                                    "#@Value@#", isAbsoluteValueType ? string.Format("{0:n0}", Mathf.RoundToInt(value)) :
                                                                                                    string.Format("{0}%", (Mathf.RoundToInt(value * 1000) * 0.001f * 100).ToString("f1")),
                                                                                                    "#@AddValue@#", isAbsoluteValueType ? string.Format("{0:n0}", Mathf.RoundToInt(Mathf.Abs(addValue))) :
                                                                                                    string.Format("{0}%", (Mathf.RoundToInt(Mathf.Abs(addValue) * 1000) * 0.001f * 100).ToString("f1")));
                }
            }
        }
    }

    /// <summary>
    /// Gain template with both placeholders set to the same value, because the whole value is new.
    /// </summary>
    public void AddValue(ItemOptionType type, float value)
    {
        SetActive(true);

        if (optionTitleLb != null)
        {
            optionTitleLb.text = MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(type));
        }
        if (optionValueLb != null)
        {
            optionValueLb.text = value.Equals(0f) ? string.Empty : MagiStringUtil.GetReplaceString(1007112,
                                                                                                        "#@Value@#", CheckAbsoluteValueType(type) ? string.Format("{0:n0}", Mathf.RoundToInt(value)) :
                                                                                                        string.Format("{0}%", (Mathf.RoundToInt(value * 1000) * 0.001f * 100).ToString("f1")),
                                                                                                        "#@AddValue@#", CheckAbsoluteValueType(type) ? string.Format("{0:n0}", Mathf.RoundToInt(value)) :
                                                                                                        string.Format("{0}%", (Mathf.RoundToInt(value * 1000) * 0.001f * 100).ToString("f1")));
        }
    }

    /// <summary>
    /// Fills only the AddValue placeholder of template 1007114 with the value taken from the
    /// compared gear.
    /// </summary>
    public void DropValue(ItemOptionType type, float value)
    {
        SetActive(true);

        if (optionTitleLb != null)
        {
            optionTitleLb.text = MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(type));
        }

        if (optionValueLb != null)
        {
            optionValueLb.text = value.Equals(0f) ? string.Empty : MagiStringUtil.GetReplaceString(1007114,
                                                                                                "#@AddValue@#", CheckAbsoluteValueType(type) ? string.Format("{0:n0}", Mathf.RoundToInt(value)) :
                                                                                                string.Format("{0}%", (Mathf.RoundToInt(value * 1000) * 0.001f * 100).ToString("f1")));
        }
    }

    /// <summary>
    /// basicValue is the upgraded value and addValue its gain over the base; with no gain the plain
    /// value is shown.
    /// </summary>
    public void PowerUpValue(ItemOptionType type, float basicValue, float addValue)
    {
        SetActive(true);

        if (addValue.Equals(0))
        {
            SetValue(type, basicValue);
        }
        else
        {
            if (optionTitleLb != null)
            {
                optionTitleLb.text = MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(type));
            }

            if (optionValueLb != null)
            {
                // The text is cleared when basicValue is 0, even if addValue is not.
                optionValueLb.text = basicValue.Equals(0) ? string.Empty : MagiStringUtil.GetReplaceString(1007112,
                                                                                                    "#@Value@#", CheckAbsoluteValueType(type) ? string.Format("{0:n0}", Mathf.RoundToInt(basicValue)) :
                                                                                                    string.Format("{0}%", (Mathf.RoundToInt(basicValue * 1000) * 0.001f * 100).ToString("f1")),
                                                                                                    "#@AddValue@#", CheckAbsoluteValueType(type) ? string.Format("{0:n0}", Mathf.RoundToInt(addValue)) :
                                                                                                    string.Format("{0}%", (Mathf.RoundToInt(addValue * 1000) * 0.001f * 100).ToString("f1")));
            }
        }
    }

    /// <summary>
    /// A null obj makes this do nothing, while the labels still update.
    /// </summary>
    public void SetActive(bool isSwitch)
    {
        if (obj != null)
        {
            obj.SetActive(isSwitch);
        }
    }

    /// <summary>
    /// Only these five flat-value option types display as integers; every other type displays as a
    /// percentage.
    /// </summary>
    private bool CheckAbsoluteValueType(ItemOptionType optionType)
    {
        switch (optionType)
        {
            case ItemOptionType.Type_Hp_Value:
            case ItemOptionType.Type_Physical_Attack_Value:
            case ItemOptionType.Type_Physical_Defence_Value:
            case ItemOptionType.Type_Magic_Attack_Value:
            case ItemOptionType.Type_Magic_Defence_Value:
                return true;
        }

        return false;
    }

    ~UIGearOptionInfo()
    {
        obj = null;
        optionTitleLb = null;
        optionValueLb = null;
    }
}

/// <summary>
/// Small button holder that sets a localized label by string ID and toggles its GameObject,
/// skipping each step when its reference is null.
/// </summary>
[System.Serializable]
public class UIGearInfoButton
{
    public GameObject obj;
    public UILabel textLb;

    public void SetText(int stringID)
    {
        if (textLb != null)
        {
            textLb.text = MagiStringUtil.GetString(stringID);
        }
    }

    public void SetActive(bool isSwitch)
    {
        if (obj != null)
        {
            obj.SetActive(isSwitch);
        }
    }

    ~UIGearInfoButton()
    {
        obj = null;
        textLb = null;
    }
}
