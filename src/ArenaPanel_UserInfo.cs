/*
 * Fills the player's own arena summary from an Arene_Own_Info: tier name and icon, points,
 * win/loss record and rank percentage, with the tier found from the point value.
 */
using UnityEngine;

public class ArenaPanel_UserInfo : MonoBehaviour
{
    public UILabel rankNameLb;
    public UISprite rankIconSp;
    public UILabel rankValueLb;
    public UILabel rankRatioLb;
    public UILabel rankWinLoseLb;

    public void Init(ClientDataManager.Arene_Own_Info ownInfo)
    {
        PvpTierTableManager.STable pvpTable;
        // If no tier matches the points, Init returns before touching any label, so every label
        // keeps its previous text.
        if (PvpTierTableManager.Instance.FindPvpTierTable_Point(ownInfo.nArenaPoint, out pvpTable) == false)
            return;

        // Info.
        rankNameLb.text = MagiStringUtil.GetString(pvpTable.nStringID);
        rankIconSp.spriteName = pvpTable.szIconName;
        // n0 adds group separators and no decimals, e.g. 12345 shows as 12,345 in an English
        // culture.
        rankValueLb.text = MagiStringUtil.GetReplaceString(1112025, "#@Value@#", string.Format("{0:n0}", ownInfo.nArenaPoint));
        rankWinLoseLb.text = MagiStringUtil.GetReplaceString(1112019, "#@Win@#", ownInfo.nWin.ToString(), "#@Lose@#", ownInfo.nLose.ToString());
        // F1 keeps one decimal, e.g. 12.345 becomes 12.3.
        rankRatioLb.text = MagiStringUtil.GetReplaceString(1112023, "#@Percent@#", string.Format("{0:F1}", ownInfo.fRankPer));
    }

    void OnDestroy()
    {
        rankNameLb = null;
        rankIconSp = null;
        rankValueLb = null;
        rankRatioLb = null;
        rankWinLoseLb = null;
    }
}
