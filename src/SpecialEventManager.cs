using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the special attendance event: its dates, its day rewards, how many days the player has
/// claimed, and whether today's reward has been taken.
/// </summary>
public class SpecialEventManager
{
    private static SpecialEventManager instance_ = null;
    public static SpecialEventManager Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new SpecialEventManager();
            }
            return instance_;
        }
    }

    private SpecialEventInfo eventInfo = new SpecialEventInfo();
    private List<SpecialEventItemInfo> eventItemList = new List<SpecialEventItemInfo>();

    /// <summary>
    /// Days claimed so far; day items with id up to this are covered.
    /// </summary>
    private int rewardStep = 0;
    private bool isEventOnRewarded = false;

    /// <summary>
    /// An event is set and today lies between its start and end.
    /// </summary>
    public bool CheckEventEnable
    {
        get
        {
            DateTime now = DateTime.Now;
            return eventInfo.eventID > 0 && now >= eventInfo.startTime && now <= eventInfo.endTime;
        }
    }

    public bool CheckEventOnRewarded
    {
        get
        {
            return isEventOnRewarded;
        }
    }

    public int GetRewardStep
    {
        get
        {
            return rewardStep;
        }
    }

    public bool GetInfo(out SpecialEventInfo info)
    {
        info = eventInfo;
        return eventInfo.eventID > 0;
    }

    public bool GetEventItemList(ref List<SpecialEventItemInfo> itemList)
    {
        itemList.Clear();
        itemList.AddRange(eventItemList);
        return itemList.Count > 0;
    }
}
