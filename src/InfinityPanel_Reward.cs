/*
 * Shows a floor's reward under a title whose text and colour tell whether it was already received.
 * SetReward hides both icons and then turns on exactly one. The random and treasure item types
 * listed in the switch go to the random icon; every other type goes to the goods icon. Each icon
 * receives the type and the value.
 */
using UnityEngine;

public class InfinityPanel_Reward : MonoBehaviour
{
    public UILabel                          titleLb             = null;
    public UIGoodsIcon                      randomIcon          = null;
    public UIGoodsIcon                      goodsIcon           = null;

    public Color                            normalColor;
    public Color                            rewardCompleteColor;

    void OnDestroy()
    {
        titleLb     = null;
        randomIcon  = null;
        goodsIcon   = null;
    }

    //--------내부호출 모듈
    public void SetReward(int rewardType, int rewardValue, bool isRewardComplete)
    {
        randomIcon.gameObject.SetActive(false);
        goodsIcon.gameObject.SetActive(false);

        // True selects the received title with rewardCompleteColor; false selects the other title
        // with normalColor.
        titleLb.text = isRewardComplete ? MagiStringUtil.GetString(StringTable.ID.STR_ID_1112065) : MagiStringUtil.GetString(StringTable.ID.STR_ID_1112067);
        titleLb.color = isRewardComplete ? rewardCompleteColor : normalColor;

        // rewardType is an int cast to ItemType, so any value without a named case falls through
        // to the goods icon.
        switch ((ItemType)rewardType)
        {
            case ItemType.Type_Random_Point2:
            case ItemType.Type_Random_Point5:
            case ItemType.Type_Random_Point10:
            case ItemType.Type_Point_Treasure:
            case ItemType.Type_Random_Body1:
            case ItemType.Type_Random_Body2:
            case ItemType.Type_Random_Body5:
            case ItemType.Type_Random_Body10:
            case ItemType.Type_Body_Treasure:
            case ItemType.Type_Random_Skill2:
            case ItemType.Type_Random_Skill5:
            case ItemType.Type_Random_Skill10:
            case ItemType.Type_Skill_Treasure:
                randomIcon.gameObject.SetActive(true);
                randomIcon.SetItem(rewardType, rewardValue, true);
                break;

            default:
                goodsIcon.gameObject.SetActive(true);
                goodsIcon.SetItem(rewardType, rewardValue, false);
                break;
        }
    }
}
