/*
 * Drives one serializable row in a skill list, in one of three states. InitInfo shows an unlocked
 * skill with its level, an upgrade button and the upgrade cost. InitLock shows a locked skill with
 * the grade that unlocks it. InitClose switches to the disabled group with a fixed message. The
 * first two store the skill table, hide the currency sprite through Reset and set the icon and
 * name through SetSkillIcon before filling their own labels, so the currency sprite stays hidden
 * unless the cost branch turns it on.
 */
using UnityEngine;

[System.Serializable]
public class UICharacterSkillListInfo
{
    public GameObject obj;              //¿ÀºêÁ§Æ®
    public GameObject enableGroup;      //È°¼ºÈ­ ±×·ì
    public GameObject iconObj;
    public UISprite iconSp;             //¾ÆÀÌÄÜ
    public GameObject lockObj;          //ÀáÄû
    public UILabel levelLb;             //½ºÅ³·¹º§
    public UILabel skillNameLb;         //½ºÅ³¸í
    public UILabel textLb;              //¼³¸íÇ¥½Ã
    public UISprite essenceSp;          //³»°øÇ¥½Ã
    public UILabel currentLevelLb;      //ÇöÀç½ºÅ³·¹º§
    public UIButton actionBtn;          //´ÙÀ½·¹º§ ¹öÆ°
    public GameObject disableGroup;     //ºñÈ°¼ºÈ­ ±×·ì
    public UILabel disableTextLb;       //ºñÈ°¼ºÈ­½Ã Ç¥½ÃÇÏ´Â Å×½ºÆ®

    [HideInInspector]
	public SkillTableManager.CTable table;
    [HideInInspector]
    public SkillPowerUpTableManager.STable levelTable;

    //½ºÅ³ Á¤º¸ ÃÊ±âÈ­
    public void InitInfo(ClientDataManager.Mon_Info characterInfo, int skillLevel, SkillTableManager.CTable skillTable)
    {
        // Switches to the enabled group first, because a previous InitClose may have hidden it.
        if(!enableGroup.activeSelf) enableGroup.SetActive(true);
        if(disableGroup.activeSelf) disableGroup.SetActive(false);

        table = skillTable;

        Reset();

        SetSkillIcon(skillTable, false);

        if (levelLb != null) levelLb.text = MagiStringUtil.GetReplaceString(1000111, "#@Value@#", skillLevel.ToString());
        if (currentLevelLb != null) currentLevelLb.text = MagiStringUtil.GetReplaceString(1000112, "#@Value01@#", skillLevel.ToString(), "#@Value02@#", characterInfo.nLevel.ToString());
        // The upgrade button is disabled when the skill level equals the character's level, e.g.
        // skill 10 on a level 10 character.
        if (actionBtn != null) { actionBtn.gameObject.SetActive(true); actionBtn.isEnabled = characterInfo.nLevel.Equals(skillLevel) == false; }

        if(textLb != null)
        {
            // When the skill level equals the character's max level, a fixed text replaces the
            // cost. Otherwise the cost row is looked up by skill level, and if none is found
            // textLb keeps its previous text.
            if(skillLevel.Equals(characterInfo.nMaxLevel))
            {
                textLb.text = MagiStringUtil.GetString(1000113);
            }
            else
            {
                if(SkillPowerUpTableManager.Instance.FindTable(skillLevel, out levelTable))
                {
                    if(levelTable.isUsingGold == true)
                    {
                        if (essenceSp != null)
                        {
                            essenceSp.gameObject.SetActive(true);
                            essenceSp.spriteName = GoodsManager.Instance.GetSpriteName(ItemType.Type_Gold);
                        }

                        // Chooses between two gold cost strings depending on whether current gold
                        // covers useValue, with the cost formatted with thousands separators.
                        bool isUse = GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, levelTable.useValue);
                        textLb.text = MagiStringUtil.GetReplaceString(isUse ? 1000183 : 1000184, "#@Value@#", string.Format("{0:n0}", levelTable.useValue));
                    }
                    else
                    {
                        // The non-gold currency depends on both the character's type and the cost
                        // row's type. The text shows both the amount owned and the amount needed.
                        ItemType essenceType = GoodsManager.Instance.GetEssenceType(characterInfo.type, levelTable.type);

                        if (essenceSp != null)
                        {
                            essenceSp.gameObject.SetActive(true);
                            essenceSp.spriteName = GoodsManager.Instance.GetSpriteName(essenceType);
                        }

                        bool isUse = GoodsManager.Instance.CheckGoodsValue(essenceType, levelTable.useValue);
                        textLb.text = MagiStringUtil.GetReplaceString(isUse ? 1000181 : 1000182,
                                                                      "#@Value@#",
                                                                      GoodsManager.Instance.GetGoodsValue(essenceType).ToString(),
                                                                      "#@NeedValue@#",
                                                                      levelTable.useValue.ToString());
                    }
                }
            }
        }
    }

    //½ºÅ³ ÀáÄû Ã¼Å©
    public void InitLock(int index, SkillTableManager.CTable skillTable)
    {
        // Same set-up as InitInfo, but the icon is drawn as locked and the level labels and action
        // button are cleared or hidden.
        if(!enableGroup.activeSelf) enableGroup.SetActive(true);
        if(disableGroup.activeSelf) disableGroup.SetActive(false);

        table = skillTable;

        Reset();

        SetSkillIcon(skillTable, true);

        if (levelLb != null) levelLb.text = string.Empty;
        if (currentLevelLb != null) currentLevelLb.text = string.Empty;
        if (actionBtn != null) actionBtn.gameObject.SetActive(false);

        // The grade shown is index + 2, e.g. the skill at index 1 reads as unlocked at grade 3.
        if (textLb != null) textLb.text = MagiStringUtil.GetReplaceString(1000145, "#@Grade@#", ((index + 2).ToString()));
    }

    //½ºÅ³ ÀáÄû ¹× ÄÝ Ã¼Å©
    public void InitClose()
    {
        // Hides the enabled group and shows the disabled group with a fixed message. It leaves
        // table and the other labels unchanged.
        if (enableGroup.activeSelf) enableGroup.SetActive(false);
        if (!disableGroup.activeSelf) disableGroup.SetActive(true);

        if (disableTextLb != null) disableTextLb.text = MagiStringUtil.GetString(1000142);
    }

    //Tableº°·Î ¾ÆÀÌÄÜ ¹× ÀáÄûÏß Ã¼Å©
    private void SetSkillIcon(SkillTableManager.CTable skillTable, bool isLock)
    {
        // A locked skill keeps its real icon but is tinted gray, and the lock object is shown only
        // when isLock is true.
        if (iconSp != null)
        {
            iconSp.spriteName = skillTable.skillIcon;
            iconSp.color = isLock ? Color.gray : Color.white;
        }

        if (lockObj != null) lockObj.SetActive(isLock);
        if (skillNameLb != null) skillNameLb.text = MagiStringUtil.GetString(skillTable.nNameString);
    }

    //ÃÊ±âÈ­
    private void Reset()
    {
        // Hides the currency sprite. InitInfo turns it on again only in the branches that show a
        // cost.
        if (essenceSp != null) essenceSp.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the widget and table references when the instance is finalized.
    /// </summary>
    ~UICharacterSkillListInfo()
    {
        obj = null;
        enableGroup = null;
        iconSp = null;
        lockObj = null;
        levelLb = null;
        skillNameLb = null;
        textLb = null;
        essenceSp = null;
        currentLevelLb = null;
        actionBtn = null;
        disableGroup = null;
        disableTextLb = null;
        table = null;
        levelTable = null;
    }
}
