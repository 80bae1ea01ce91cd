using UnityEngine;

/// <summary>
/// Tabs of the older mission panel (MissionEvent.cs). The values index its toggles in this order.
/// </summary>
public enum MissionType
{
    Daily = 0,
    Weekly = 1,
    Challenge = 2,
}
