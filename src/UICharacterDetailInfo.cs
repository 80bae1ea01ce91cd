/*
 * Fills in a character detail panel in the UI: level and experience slider, awakening slots, skill
 * icons and a stat list. Each public OpenFrame overload sets characterInfo and characterTable,
 * then runs the matching UpdateCharacterInfo and UpdateOptionInfo pair. One pair shows an owned
 * character's stats as a table base plus a bonus. One shows the compared character's values as the
 * base with the difference as the bonus. One previews a character from its table at a chosen level
 * and awakening point. The skill tooltip prefab is loaded asynchronously in Awake, and
 * OnSkillTooltip does nothing until the load callback has stored it. SetDetailInfo tracks whether
 * the extra stat rows are expanded.
 */
using UnityEngine;

public class UICharacterDetailInfo : MonoBehaviour
{
    public UILabel titleLb;                     //Ä³¸¯ÅÍ »ó¼¼Á¤º¸
    public UILabel levelLb;                     //·¹º§
    public UISlider levelSl;                    //·¹º§ °æÇèÄ¡ÇÔ¾÷ ½½¶óÀÌ´õ
    public UILabel powerUpLb;                   //°¢¼º Ã¼Å©
    public UISprite[] powerUpSpGroup;           //°¢¼º ÇÃ¸²

    /// <summary>
    /// Entries at index 4 and above are the rows that SetDetailInfo shows and hides, so the
    /// inspector order decides which stats are always visible.
    /// </summary>
    public UICharacterOptionInfo[] optionInfoGroup; //ÈûÀÇ Á¤ÀÇ : 0=Ã¼·Â, 1=¹°¸®°ø°Ý·Â, 2=¹°¸®¹æ¾î·Â, 3=¸¶¹ý°ø°Ý·Â, 4=¸¶¹ý¹æ¾î·Â
    public UISprite optionBgSp;                 //¹è°æ ½ºÇÁ¶óÀÌÆ®
    public GameObject optionMoreBtn;            //¿É¼Ç ÇÁ¸®Ä«¿îÆ® º¸±â
    public UILabel optionMoreBtnLb;             //¿É¼Ç ÇÁ¸®Ä«¿îÆ® º¸±â ¹öÆ°
    public UICharacterSkillIconInfo[] skillInfoGroup;   //½ºÅ³ ¾ÆÀÌÄÜ Á¤º¸
    
    /// <summary>
    /// Every Update method reads its values from this field. The preview OpenFrame replaces it with
    /// a freshly constructed instance, so the skill tooltip then reads that instance's
    /// skillLevelGroup.
    /// </summary>
    private ClientDataManager.Mon_Info characterInfo;   //ÁÖ½Ã½ºÅÝ
    private CharacterTableManager.CTable characterTable;//Ä³¸¯ÅÍ Å×ÀÌºí

    private UISkillTooltip uiSkillTooltip;              //½ºÅ³ ÅøÆÁ UI
    /// <summary>
    /// Lets SetDetailInfo ignore a request for the state it is already in, so its relative size and
    /// position offsets are applied only once per change.
    /// </summary>
    private bool onDetailInfo = false;                  //»ó¼¼Á¤º¸ºÎºÐ ¿ÀÇÂÀ¯¹«

    /// <summary>
    /// Sets the static texts, hooks every skill icon's press event to the tooltip handler and
    /// starts the tooltip load, before any OpenFrame runs.
    /// </summary>
    void Awake()
    {
        if(titleLb != null) titleLb.text = MagiStringUtil.GetString(1000120);
        if(optionMoreBtnLb != null) optionMoreBtnLb.text = MagiStringUtil.GetString(1000122);
        for(int i = 0; i < optionInfoGroup.Length; i++)
        {
            // The title string ID is offset from 1000171 by the row's enum value, e.g. a type
            // whose value is 2 uses 1000173, so the string table must follow the enum's order.
            optionInfoGroup[i].titleLb.text = MagiStringUtil.GetString(1000171 + (int)optionInfoGroup[i].type);
        }

        UIEventListener eventListener = null;

        for(int i = 0; i < skillInfoGroup.Length; i++)
        {
            eventListener = skillInfoGroup[i].obj.GetComponent<UIEventListener>();
            if(eventListener != null)
            {
                // Only icons that carry a UIEventListener get the handler. Pressing calls
                // OnSkillTooltip with true and releasing calls it with false.
                eventListener.onPress += OnSkillTooltip;
            }
        }

        //½ºÅ³ ÅøÆÁ ·ÎµùÀ» ¿äÃ»ÇÔ.
        if(uiSkillTooltip == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB loadPrefabComplateCB = LoadSkillTooltipCompleteCB;
            // The load completes later through LoadSkillTooltipCompleteCB. Until then
            // uiSkillTooltip stays null and presses on skill icons are ignored.
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_tooltip/UIDetailInfoSkillTooltip".ToLower(), System.Guid.Empty, loadPrefabComplateCB);
        }
    }

    public void OpenFrame(ClientDataManager.Mon_Info info)
    {
        if(!gameObject.activeSelf) gameObject.SetActive(true);

        characterInfo = info;

        // A failed lookup is only logged. The method still goes on to the Update calls with
        // whatever value the out parameter left in characterTable.
        if(!CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable))
            MagiDebug.LogError(string.Format("CharacterTable not found. {0}", info.nTableID));

        UpdateCharacterInfo();
        UpdateOptionInfo();
    }

    /// <summary>
    /// Same as the single-argument overload, but the stat rows are drawn relative to compareInfo
    /// instead of the table base values.
    /// </summary>
    public void OpenFrame(ClientDataManager.Mon_Info info, ClientDataManager.Mon_Info compareInfo)
    {
        if(!gameObject.activeSelf) gameObject.SetActive(true);

        characterInfo = info;

        if(!CharacterTableManager.Instance.FindTable(info.nTableID, out characterTable))
            MagiDebug.LogError(string.Format("CharacterTable not found. {0}", info.nTableID));

        UpdateCharacterInfo();
        UpdateOptionInfo(compareInfo);
    }

    /// <summary>
    /// Preview mode clears characterInfo, and the level slider and awakening sprites keep their
    /// previous state.
    /// </summary>
    public void OpenFrame(CharacterTableManager.CTable selectTable, int level, int awakePoint)
    {
        if(!gameObject.activeSelf) gameObject.SetActive(true);

        characterInfo = new ClientDataManager.Mon_Info();
        characterTable = selectTable;

        UpdateCharacterInfo(level, awakePoint);
        UpdateOptionInfo(level, awakePoint);
    }

    public void SetActive(bool isSwitch)
    {
        gameObject.SetActive(isSwitch);
    }

    public void CloseFrame()
    {
        // Collapses the detail rows before hiding the panel, so the background, button and label
        // are back at their collapsed layout when the panel opens again.
        SetDetailInfo(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Does not look up characterTable again, so info must have the same nTableID as the character
    /// passed to the last OpenFrame.
    /// </summary>
    public void Refresh(ClientDataManager.Mon_Info info)
    {
        characterInfo = info;

        UpdateCharacterInfo();
        UpdateOptionInfo();
    }

    /// <summary>
    /// Ä³¸¯ÅÍ ±âº» Á¤º¸ °»½Å
    /// </summary>
    private void UpdateCharacterInfo()
    {
        //°¢¼º ÅØ½ºÆ®
        if(levelLb != null) levelLb.text = characterInfo.nEnchantLevel.Equals(0) ? MagiStringUtil.GetReplaceString(1000108, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString()) :
                                                                                   MagiStringUtil.GetReplaceString(1000110, "#@Value01@#", characterInfo.nLevel.ToString(), "#@Value02@#", characterInfo.nMaxLevel.ToString());
        //°¢¼º ½½¶óÀÌ´õ
        if (levelSl != null)
        {
            // At max level the slider is shown full with a fixed text instead of an experience
            // ratio.
            if (characterInfo.bIsMaxLevel == true)
            {
                levelSl.value = 1.0f;
                if (levelSl.valueWidget != null) levelSl.valueWidget.text = MagiStringUtil.GetString(1000146);
            }
            else
            {
                // Float ratio of current to needed experience. The label truncates it, e.g. 45 /
                // 120 = 0.375 shows as "37%".
                levelSl.value = (float)characterInfo.nCurExp / (float)characterInfo.nCurMaxExp;
                if (levelSl.valueWidget != null) levelSl.valueWidget.text = string.Format("{0}%", (int)(levelSl.value * 100));
            }
        }

        //°¢¼º Ã¼Á¤º¸
        if (powerUpLb != null) powerUpLb.text = MagiStringUtil.GetReplaceString(1000109, "#@Value01@#", characterInfo.nPowerUp.ToString(), "#@Value02@#", characterInfo.nMaxPowerUp.ToString());

        // The loop below indexes powerUpSpGroup up to MaxPowerUp, so a non-empty array must hold
        // at least that many entries.
        if(!powerUpSpGroup.Length.Equals(0))
        {
            for(int i = 0; i < ClientDataManager.Instance.MaxPowerUp; i++)
            {
                // A slot's parent is shown when i < nMaxPowerUp and its fill sprite when i <
                // nPowerUp, e.g. max 3 with 1 current shows slots 0 to 2 with only slot 0 filled.
                powerUpSpGroup[i].transform.parent.gameObject.SetActive(characterInfo.nMaxPowerUp > i);

                if(characterInfo.nPowerUp > i)
                    powerUpSpGroup[i].gameObject.SetActive(true);
                else
                    powerUpSpGroup[i].gameObject.SetActive(false);
            }
        }
   
        //½ºÅ³ Á¤º¸
        if(!skillInfoGroup.Length.Equals(0))
        {
            SkillTableManager.CTable skillTable;

            for(int i = 0; i < skillInfoGroup.Length; i++)
            {
                // A skill icon is shown only when the table has a skill ID at that index, the
                // skill exists for the character's grade at that index and the skill table is
                // found. Otherwise the icon is hidden.
                if(characterTable.skillID.Length > i)
                {
                    if(SkillTableManager.Instance.CheckSkillExist(characterTable.grade, i))
                    {
                        if (SkillTableManager.Instance.FindSkillTable(characterTable.skillID[i], out skillTable))
                        {
                            // The level comes from skillLevelGroup at the same index, so that
                            // array must be at least as long as the skills shown.
                            skillInfoGroup[i].Init(skillTable, characterInfo.skillLevelGroup[i]);
                        }
                        else
                        {
                            skillInfoGroup[i].SetActive(false);
                        }
                    }
                    else
                    {
                        skillInfoGroup[i].SetActive(false);
                    }

                }
                else
                {
                    skillInfoGroup[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Preview version: the label's maximum level is grade times CharacterLevelFactor, e.g. grade 3
    /// with a factor of 10 gives 30. The awakening label shows only the given point count.
    /// </summary>
    private void UpdateCharacterInfo(int level, int awakePoint)
    {
        //°¢¼º ÅØ½ºÆ®
        if(levelLb != null) levelLb.text = MagiStringUtil.GetReplaceString(1006104, "#@Value01@#", level.ToString(), "#@Value02@#", (characterTable.grade * ClientDataManager.Instance.CharacterLevelFactor).ToString());

        //°¢¼º Ã¼Á¤º¸
        if (powerUpLb != null) powerUpLb.text = MagiStringUtil.GetReplaceString(1006106, "#@Value@#", awakePoint.ToString());

        //½ºÅ³ Á¤º¸
        if(!skillInfoGroup.Length.Equals(0))
        {
            SkillTableManager.CTable skillTable;

            for(int i = 0; i < skillInfoGroup.Length; i++)
            {
                if(characterTable.skillID.Length > i)
                {
                    if(SkillTableManager.Instance.CheckSkillExist(characterTable.grade, i))
                    {
                        if (SkillTableManager.Instance.FindSkillTable(characterTable.skillID[i], out skillTable))
                        {
                            // Preview skills have no owner data, so each icon is initialised at
                            // skill level 0.
                            skillInfoGroup[i].Init(skillTable , 0);
                        }
                        else
                        {
                            skillInfoGroup[i].SetActive(false);
                        }
                    }
                    else
                    {
                        skillInfoGroup[i].SetActive(false);
                    }

                }
                else
                {
                    skillInfoGroup[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Ä³¸¯ÅÍ »ó¼¼ Á¤º¸ °»½Å
    /// </summary>
    private void UpdateOptionInfo()
    {
        // For each stat, img is the bonus over the level-based base value, and the label shows the
        // base plus "+bonus" when the bonus is non-zero.
        int img = 0;
        float flt = 0.0f;

        for (int i = 0; i < optionInfoGroup.Length; i++)
        {
            switch (optionInfoGroup[i].type)
            {
                case UICharacterOptionType.Type_Stamina:
                    // The base is the formula value for the character's level, XORed with
                    // ClientDataManager.Instance.Encryption and then cast to int. Subtracting it
                    // from the stored nHP gives the bonus, and nHP - img gives the base back.
                    img = characterInfo.nHP - (int)(Content.GetMaxHP(characterInfo.nLevel, characterTable) ^ ClientDataManager.Instance.Encryption);
                    // e.g. nHP 1,500 with a computed base of 1,200 gives img 300 and the text with
                    // 1,200 and "  +300". An img of 0 leaves the add part empty.
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nHP - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_PhysicalAttack:
                    img = characterInfo.nPhysicalAttack - (int)(Content.GetPhysicalAttack(characterInfo.nLevel, characterTable, 0.0f) ^ ClientDataManager.Instance.Encryption);
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nPhysicalAttack - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_PhysicalDefence:
                    img = characterInfo.nPhysicalDefence - (int)(Content.GetPhysicalDefense(characterInfo.nLevel, characterTable) ^ ClientDataManager.Instance.Encryption);
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nPhysicalDefence - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_MagicAttack:
                    img = characterInfo.nMagicAttack - (int)(Content.GetMagicAttack(characterInfo.nLevel, characterTable) ^ ClientDataManager.Instance.Encryption);
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nMagicAttack- img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_MagicDefence:
                    img = characterInfo.nMagicDefence - (int)(Content.GetMagicDefense(characterInfo.nLevel, characterTable) ^ ClientDataManager.Instance.Encryption);
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nMagicDefence - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;
                    
                case UICharacterOptionType.Type_Critical:
                    // Critical has no level formula here: the table's critical value is the base
                    // and anything the character has above it is the bonus.
                    flt = characterInfo.fCritical - characterTable.critical;
                    // fCritical - flt equals the table value. Both parts are rounded to three
                    // decimals and then scaled to a percentage, e.g. 0.0514 gives Round(51.4) =
                    // 51, so about 5.1%.
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0}%", Mathf.Round((characterInfo.fCritical - flt) * 1000.0f) * 0.001f * 100.0f),
                        "#@AddValue@#", flt.Equals(0.0f) ? string.Empty : string.Format("  +{0}%", Mathf.Round(flt * 1000.0f) * 0.001f * 100.0f));
                    break;
                case UICharacterOptionType.Type_Avoid:
                    flt = characterInfo.fAvoid - characterTable.avoid;
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0}%", Mathf.Round((characterInfo.fAvoid - flt) * 1000.0f) * 0.001f * 100.0f),
                        "#@AddValue@#", flt.Equals(0.0f) ? string.Empty : string.Format("  +{0}%", Mathf.Round(flt * 1000.0f) * 0.001f * 100.0f));
                    break;
            }
        }
    }

    /// <summary>
    /// ½ºÅÝÀÇ Â÷À× ÇÊ¿ä
    /// </summary>
    private void UpdateOptionInfo(ClientDataManager.Mon_Info compareInfo)
    {
        int img = 0;

        for (int i = 0; i < optionInfoGroup.Length; i++)
        {
            switch (optionInfoGroup[i].type)
            {
                case UICharacterOptionType.Type_Stamina:
                    // img is the difference from compareInfo, so the base shown (nHP - img) is
                    // compareInfo.nHP and the added part is what characterInfo gains over it.
                    img = characterInfo.nHP - compareInfo.nHP;
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nHP - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_PhysicalAttack:
                    img = characterInfo.nPhysicalAttack - compareInfo.nPhysicalAttack;
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nPhysicalAttack - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_PhysicalDefence:
                    img = characterInfo.nPhysicalDefence - compareInfo.nPhysicalDefence;
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nPhysicalDefence - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_MagicAttack:
                    img = characterInfo.nMagicAttack - compareInfo.nMagicAttack;
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nMagicAttack - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;

                case UICharacterOptionType.Type_MagicDefence:
                    img = characterInfo.nMagicDefence - compareInfo.nMagicDefence;
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", characterInfo.nMagicDefence - img),
                        "#@AddValue@#", img.Equals(0) ? string.Empty : string.Format("  +{0:n0}", img));
                    break;
                    
                case UICharacterOptionType.Type_Critical:
                    // Critical and avoid rows show only characterInfo's own value as a percentage,
                    // without rounding and with no difference.
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0}%", characterInfo.fCritical * 100.0f),
                        "#@AddValue@#", string.Empty);
                    break;
                case UICharacterOptionType.Type_Avoid:
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0}%", characterInfo.fAvoid * 100.0f),
                        "#@AddValue@#", string.Empty);
                    break;
            }
        }
    }

    /// <summary>
    /// ½ºÅÝÀÇ ¿øÅ©¼³°è¿¡ µû¸¥ ÁÖ½ÃÄ³¸¯ÅÍÀÇ ½ºÅÝÀÇ Â÷À× 
    /// </summary>
    private void UpdateOptionInfo(int level, int powerUp)
    {
        // Preview stats are computed straight from characterTable. The awakening point adds extra
        // levels through GetPowerUpAddLevelValue before each formula runs.
        for (int i = 0; i < optionInfoGroup.Length; i++)
        {
            switch (optionInfoGroup[i].type)
            {
                case UICharacterOptionType.Type_Stamina:
                    // The formula result is XORed with ClientDataManager.Instance.Encryption and
                    // cast to int, as in the owned-character version, and no bonus text is shown.
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", (int)(Content.GetMaxHP(level + CharacterPowerUpTableManager.Instance.GetPowerUpAddLevelValue(powerUp), characterTable) ^ ClientDataManager.Instance.Encryption)),
                        "#@AddValue@#", string.Empty);
                    break;

                case UICharacterOptionType.Type_PhysicalAttack:
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", (int)(Content.GetPhysicalAttack(level + CharacterPowerUpTableManager.Instance.GetPowerUpAddLevelValue(powerUp), characterTable, 0.0f) ^ ClientDataManager.Instance.Encryption)),
                        "#@AddValue@#", string.Empty);
                    break;

                case UICharacterOptionType.Type_PhysicalDefence:
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", (int)(Content.GetPhysicalDefense(level + CharacterPowerUpTableManager.Instance.GetPowerUpAddLevelValue(powerUp), characterTable) ^ ClientDataManager.Instance.Encryption)),
                        "#@AddValue@#", string.Empty);
                    break;

                case UICharacterOptionType.Type_MagicAttack:
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", (int)(Content.GetMagicAttack(level + CharacterPowerUpTableManager.Instance.GetPowerUpAddLevelValue(powerUp), characterTable) ^ ClientDataManager.Instance.Encryption)),
                        "#@AddValue@#", string.Empty);
                    break;

                case UICharacterOptionType.Type_MagicDefence:
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0:n0}", (int)(Content.GetMagicDefense(level + CharacterPowerUpTableManager.Instance.GetPowerUpAddLevelValue(powerUp), characterTable) ^ ClientDataManager.Instance.Encryption)),
                        "#@AddValue@#", string.Empty);
                    break;
                    
                case UICharacterOptionType.Type_Critical:
                    // In preview the critical and avoid rows show the table values as percentages,
                    // without the three-decimal rounding used for owned characters.
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0}%", characterTable.critical * 100.0f),
                        "#@AddValue@#", string.Empty);
                    break;
                case UICharacterOptionType.Type_Avoid:
                    optionInfoGroup[i].valueLb.text = MagiStringUtil.GetReplaceString(1000115,
                        "#@Value@#", string.Format("{0}%", characterTable.avoid * 100.0f),
                        "#@AddValue@#", string.Empty);
                    break;
            }
        }
    }

    //»ó¼¼ Á¤º¸ Ã¼Å©
    public void OnDetailInfo()
    {
        // Toggles the expanded state of the stat list.
        SetDetailInfo(onDetailInfo.Equals(false));
    }

    private void SetDetailInfo(bool isSwitch)
    {
        // Without this guard a repeated call would apply the 100-unit size and position shifts
        // again, and the layout would drift.
        if(onDetailInfo.Equals(isSwitch)) return;

        // The background grows by 100 units when expanding and shrinks by the same amount when
        // collapsing, so the two states stay symmetric.
        optionBgSp.height += isSwitch ? +100 : -100;

        // Only rows from index 4 up are toggled. Rows 0 to 3 stay visible in both states.
        for(int i = 4; i < optionInfoGroup.Length; i++)
        {
            optionInfoGroup[i].obj.SetActive(isSwitch);
        }

        optionMoreBtn.transform.localPosition += isSwitch ? Vector3.down * 100.0f : Vector3.up * 100.0f;
        // The button is turned 180 degrees around the z axis while expanded and reset to no
        // rotation when collapsed.
        optionMoreBtn.transform.rotation = Quaternion.Euler(isSwitch ? Vector3.forward * 180.0f : Vector3.zero);

        // The button label is empty while expanded and shows the "more" text again when collapsed.
        optionMoreBtnLb.text = isSwitch ? string.Empty : MagiStringUtil.GetString(1000122);

        onDetailInfo = isSwitch;
    }

    //½ºÅ³ ÅøÆÁ
    private void OnSkillTooltip(GameObject obj, bool isSwitch)
    {
        // Finds which skill icon raised the press by comparing GameObjects. A press from an object
        // that is not in skillInfoGroup leaves index at -1.
        int index = -1;

        for(int i = 0; i < skillInfoGroup.Length; i++)
        {
            if(skillInfoGroup[i].obj.gameObject.Equals(obj))
            {
                index = i;
                break;
            }
        }

        if(index < 0) return;

        // The tooltip prefab may still be loading, and presses before it arrives are ignored.
        if(uiSkillTooltip == null) return;

        if(isSwitch)
        {
            // The tooltip opens at the icon's world position. If characterInfo has no
            // skillLevelGroup, level 1 is used.
            uiSkillTooltip.OpenFrame(skillInfoGroup[index].table, characterInfo.skillLevelGroup != null ? characterInfo.skillLevelGroup[index] : 1, skillInfoGroup[index].obj.transform.position);
        }
        else
        {
            uiSkillTooltip.CloseFrame();
        }
    }    

    //½ºÅ³ ÅøÆÁ ·ÎµùÄÝ¹é
	private void LoadSkillTooltipCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // Adds the loaded prefab as a child of this panel, so it is destroyed together with the
        // panel.
        GameObject resultObj = NGUITools.AddChild(gameObject, o, true, true);

        uiSkillTooltip = resultObj.GetComponent<UISkillTooltip>();
        // Starts hidden, and only opens when a skill icon is pressed.
        uiSkillTooltip.CloseFrame();
	}

    /// <summary>
    /// Drops references to the widgets, tables and tooltip when the panel is destroyed.
    /// </summary>
    void OnDestroy()
    {
        uiSkillTooltip = null;

        levelLb = null;
        levelSl = null;
        powerUpLb = null;
        powerUpSpGroup = null;

        optionInfoGroup = null;
        optionBgSp = null;
        optionMoreBtn = null;
        optionMoreBtnLb = null;

        skillInfoGroup = null;
        characterTable = null;
    }
}
