using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the player's missions per category, as the mission list replies gave them, and the ids
/// of missions that dungeon replies reported as newly complete (for the lobby reminder and the
/// new markers).
/// </summary>
public class MissionManager
{
    private static MissionManager instance_ = null;
    public static MissionManager Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new MissionManager();
            }
            return instance_;
        }
    }

    private Dictionary<MissionTableManager.MissionCategory, MissionInfoGroup> missionGroupTable = new Dictionary<MissionTableManager.MissionCategory, MissionInfoGroup>();

    /// <summary>
    /// Mission ids in the order the replies reported them; cleared once the lobby has shown them.
    /// </summary>
    private List<int> completeMissionList = new List<int>();

    /// <summary>
    /// True when some mission waits for its reward claim, in any category.
    /// </summary>
    public bool CheckMissionNew
    {
        get
        {
            foreach (MissionTableManager.MissionCategory category in Enum.GetValues(typeof(MissionTableManager.MissionCategory)))
            {
                if (CheckCategoryNew(category))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool CheckMissionComplete()
    {
        return completeMissionList.Count > 0;
    }

    public void ClearCompleteMission()
    {
        completeMissionList.Clear();
    }

    /// <summary>
    /// Gives the first newly completed mission. A mission not in any received list is built from
    /// its table row.
    /// </summary>
    public bool CheckMissionCompleteEvent(out MissionInfo missionInfo)
    {
        missionInfo = null;

        for (int i = 0; i < completeMissionList.Count; ++i)
        {
            if (FindMissionInfo(completeMissionList[i], out missionInfo))
            {
                return true;
            }

            MissionTableManager.STable table = null;
            if (MissionTableManager.Instance.FindTable(completeMissionList[i], out table))
            {
                missionInfo = new MissionInfo();
                missionInfo.id = table.id;
                missionInfo.isComplete = true;
                missionInfo.missionTable = table;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The "mission" array of a dungeon reply: the ids of the missions that run completed.
    /// </summary>
    public void SetCompleteMissionList(ArrayList missionList)
    {
        if (missionList == null)
        {
            return;
        }

        int id = 0;
        MissionInfo info = null;
        foreach (object mission in missionList)
        {
            if (mission == null || !int.TryParse(mission.ToString(), out id))
            {
                continue;
            }

            if (!completeMissionList.Contains(id))
            {
                completeMissionList.Add(id);
            }

            if (FindMissionInfo(id, out info))
            {
                info.isComplete = true;
            }
        }
    }

    /// <summary>
    /// True when this category's list has been received since the last ClearMissionListCheck.
    /// </summary>
    public bool CheckRespMissionListComplete(MissionTableManager.MissionCategory category)
    {
        MissionInfoGroup group = null;
        if (missionGroupTable.TryGetValue(category, out group))
        {
            return group.isGetList;
        }
        return false;
    }

    /// <summary>
    /// Makes every category ask the server again the next time it is shown.
    /// </summary>
    public void ClearMissionListCheck()
    {
        foreach (MissionInfoGroup group in missionGroupTable.Values)
        {
            group.isGetList = false;
        }
    }

    /// <summary>
    /// newObjArray[i] is the new marker of category i.
    /// </summary>
    public void SetMissionListNew(GameObject[] newObjArray)
    {
        for (int i = 0; i < newObjArray.Length; ++i)
        {
            if (newObjArray[i] != null)
            {
                newObjArray[i].SetActive(CheckCategoryNew((MissionTableManager.MissionCategory)i));
            }
        }
    }

    /// <summary>
    /// A mission list reply: the category's missions as the server has them now.
    /// </summary>
    public void SetMissionList(MissionTableManager.MissionCategory category, List<MissionInfo> missionList)
    {
        MissionInfoGroup group = null;
        if (!missionGroupTable.TryGetValue(category, out group))
        {
            group = new MissionInfoGroup();
            missionGroupTable.Add(category, group);
        }

        group.infoList.Clear();
        group.infoList.AddRange(missionList);
        group.isGetList = true;
    }

    /// <summary>
    /// A new sign-in: the previous account's lists and completed missions are forgotten.
    /// </summary>
    public void Clear()
    {
        missionGroupTable.Clear();
        completeMissionList.Clear();
    }

    public bool GetMissionList(MissionTableManager.MissionCategory category, ref List<MissionInfo> missionList)
    {
        missionList.Clear();

        MissionInfoGroup group = null;
        if (missionGroupTable.TryGetValue(category, out group))
        {
            missionList.AddRange(group.infoList);
        }

        return missionList.Count > 0;
    }

    /// <summary>
    /// Replaces the stored mission of the same id (in its table category), or adds it.
    /// </summary>
    public void SetMissionInfo(MissionInfo missionInfo)
    {
        MissionInfoGroup group = null;
        if (!missionGroupTable.TryGetValue(missionInfo.missionTable.category, out group))
        {
            group = new MissionInfoGroup();
            missionGroupTable.Add(missionInfo.missionTable.category, group);
        }

        int index = group.infoList.FindIndex(a => { return a.id.Equals(missionInfo.id); });
        if (index > -1)
        {
            group.infoList[index] = missionInfo;
        }
        else
        {
            group.infoList.Add(missionInfo);
        }
    }

    /// <summary>
    /// Sticky missions run until the daily reset at local midnight. Shown as hours:minutes:seconds.
    /// </summary>
    public string StickyMissionRemainTime(MissionTableManager.STable table)
    {
        TimeSpan remainTime = DateTime.Today.AddDays(1) - DateTime.Now;

        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remainTime.TotalHours, remainTime.Minutes, remainTime.Seconds);
    }

    private bool FindMissionInfo(int id, out MissionInfo missionInfo)
    {
        missionInfo = null;
        foreach (MissionInfoGroup group in missionGroupTable.Values)
        {
            missionInfo = group.infoList.Find(a => { return a.id.Equals(id); });
            if (missionInfo != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A category is new when one of its missions is complete and not rewarded, or when a dungeon
    /// reply completed one of its missions.
    /// </summary>
    private bool CheckCategoryNew(MissionTableManager.MissionCategory category)
    {
        MissionInfoGroup group = null;
        if (missionGroupTable.TryGetValue(category, out group))
        {
            if (group.infoList.Exists(a => { return a.isComplete && !a.isRewarded; }))
            {
                return true;
            }
        }

        MissionTableManager.STable table = null;
        for (int i = 0; i < completeMissionList.Count; ++i)
        {
            if (MissionTableManager.Instance.FindTable(completeMissionList[i], out table) && table.category.Equals(category))
            {
                return true;
            }
        }

        return false;
    }
}
