/*
 * Fills the ranking and reward column titles of the arena reward panel from string IDs on Awake,
 * and drops the label references on destroy.
 */
using UnityEngine;

public class ArenaPanel_RewardInfo : MonoBehaviour
{
    public UILabel rankingTitleLb;
    public UILabel rewardTitleLb;

    void Awake()
    {
        rankingTitleLb.text = MagiStringUtil.GetString(1112018);
        rewardTitleLb.text = MagiStringUtil.GetString(1112020);
    }

    void OnDestroy()
    {
        rankingTitleLb = null;
        rewardTitleLb = null;
    }
}
