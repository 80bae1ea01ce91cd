/*
 * Holds serializable inspector references for the character info screen. One class pairs stat name
 * and value labels with an option type. The other shows a skill icon and level and keeps the skill
 * table row it was built from. SetActive on both ignores a missing object.
 */
using UnityEngine;

[System.Serializable]
public class UICharacterOptionInfo
{
    public GameObject obj;              // 오브젝트
    public UICharacterOptionType type;  // 타입

    public UILabel titleLb;             // 스텟명
    public UILabel valueLb;             // 스텟 수치.

    public void SetActive(bool isSwitch)
    {
        if (obj != null)
        {
            obj.SetActive(isSwitch);
        }
    }

    ~UICharacterOptionInfo()
    {
        obj = null;
        titleLb = null;
        valueLb = null;
    }
}

/// <summary>
/// 캐릭터 스킬 아이콘 정보.
/// </summary>
[System.Serializable]
public class UICharacterSkillIconInfo
{
    public GameObject obj;              // 오브젝트
    public UISprite skillSp;            // 스킬 스프라이트
    public UILabel skillLevelLb;        // 스킬레벨 라벨.

    [HideInInspector]
    public SkillTableManager.CTable table;

    public void SetActive(bool isSwitch)
    {
        if (obj != null)
        {
            obj.SetActive(isSwitch);
        }
    }

    public void Init(SkillTableManager.CTable skillTable, int skillLevel)
    {
        if (skillSp != null)
        {
            skillSp.spriteName = skillTable.skillIcon;
        }

        if (skillLevelLb != null)
        {
            // A level of 0 leaves the label blank; any other level fills string 1000111 with the
            // number in place of #@Value@#.
            skillLevelLb.text = skillLevel.Equals(0) ? string.Empty : MagiStringUtil.GetReplaceString(1000111, "#@Value@#", skillLevel.ToString());
        }

        table = skillTable;
        obj.SetActive(true);
    }

    ~UICharacterSkillIconInfo()
    {
        obj = null;
        skillSp = null;
        skillLevelLb = null;
    }
}
