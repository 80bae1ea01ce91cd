using UnityEngine;

/// <summary>
/// One day of the special attendance event. id is the day number (1 and up); rewardType is an
/// ItemTableManager.ItemType or goods ItemType value, and rewardValue the code or amount.
/// </summary>
public class SpecialEventItemInfo
{
    public int id;
    public int rewardType;
    public int rewardValue;
}
