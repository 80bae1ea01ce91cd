using UnityEngine;
using System;

/// <summary>
/// The running special attendance event: its id and the dates it runs between.
/// </summary>
public class SpecialEventInfo
{
    public int eventID;
    public DateTime startTime;
    public DateTime endTime;
}
