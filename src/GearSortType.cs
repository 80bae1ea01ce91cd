using UnityEngine;

/// <summary>
/// Gear list sort; the value is the index of its toggle in the gear manage frame.
/// </summary>
public enum GearSortType
{
    Type_Grade = 0,
    Type_Attribute = 1,
}
