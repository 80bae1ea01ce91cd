using UnityEngine;
using System;
using System.Collections;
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

    /// <summary>
    /// The event reply: event_id, start_time, end_time, reward_step, is_rewarded (1 when today's day
    /// is taken) and EventItem, a list of {day, reward_type, reward_value}. A missing key keeps 0.
    /// </summary>
    public void SetEventHash(Hashtable hashTable)
    {
        SpecialEventInfo info = new SpecialEventInfo();
        if (hashTable.ContainsKey("event_id"))
            int.TryParse(hashTable["event_id"].ToString(), out info.eventID);
        if (hashTable.ContainsKey("start_time"))
            DateTime.TryParse(hashTable["start_time"].ToString(), out info.startTime);
        if (hashTable.ContainsKey("end_time"))
            DateTime.TryParse(hashTable["end_time"].ToString(), out info.endTime);
        eventInfo = info;

        eventItemList.Clear();
        if (hashTable.ContainsKey("EventItem") && hashTable["EventItem"] != null)
        {
            ArrayList items = (ArrayList)hashTable["EventItem"];
            for (int i = 0; i < items.Count; i++)
            {
                Hashtable item = (Hashtable)items[i];
                SpecialEventItemInfo itemInfo = new SpecialEventItemInfo();
                if (item.ContainsKey("day"))
                    int.TryParse(item["day"].ToString(), out itemInfo.id);
                if (item.ContainsKey("reward_type"))
                    int.TryParse(item["reward_type"].ToString(), out itemInfo.rewardType);
                if (item.ContainsKey("reward_value"))
                    int.TryParse(item["reward_value"].ToString(), out itemInfo.rewardValue);
                eventItemList.Add(itemInfo);
            }
        }

        SetRewardHash(hashTable);
    }

    /// <summary>
    /// The claim reply (also part of the event reply): reward_step and is_rewarded.
    /// </summary>
    public void SetRewardHash(Hashtable hashTable)
    {
        int rewarded = 0;
        if (hashTable.ContainsKey("reward_step"))
            int.TryParse(hashTable["reward_step"].ToString(), out rewardStep);
        if (hashTable.ContainsKey("is_rewarded"))
            int.TryParse(hashTable["is_rewarded"].ToString(), out rewarded);
        isEventOnRewarded = rewarded > 0;
    }
}
