using UnityEngine;

/// <summary>
/// One mission of the player: its progress value, the achievement rank reached, whether it is
/// complete and rewarded, and its table row.
/// </summary>
public class MissionInfo
{
    public int id;
    /// <summary>
    /// Achievements only: each claim raises the rank until it reaches missionTable.limitRank.
    /// </summary>
    public int rank;
    public int value;
    public bool isComplete;
    public bool isRewarded;
    public MissionTableManager.STable missionTable;
}
