/*
 * Holds one sleep option set up in the inspector. SetMenu stores a sleep table row and writes its
 * name, sword cost, duration and reward count into whichever labels are assigned, and Refresh
 * shows either the cover or the timer depending on which sleep is running.
 */
using UnityEngine;
using System;

[Serializable]
public class UISleepMenu
{
	public GameObject obj;
	
	public UILabel titleLb;
	public UILabel timeCountLb;
	public UILabel timerLb;
	public UILabel ticketLb;
	public UILabel rewardCountLb;

	public GameObject coverObj;
	
	private SleepTableManager.STable table;
	
	public UISleepMenu() {}

	public SleepTableManager.STable GetTable {
		get { return table; }
	}
	
	public void SetMenu(SleepTableManager.STable sleepTable)
	{
		table = sleepTable;

		if (titleLb != null)
		{
			titleLb.text = MagiStringUtil.GetString(sleepTable.nNameStringID);
		}

		if (ticketLb != null)
		{
			ticketLb.text = sleepTable.nPlayCount.ToString();
		}

		if (timeCountLb != null)
		{
			timeCountLb.text = MagiStringUtil.GetReplaceString(1140012, "#@Time@#", sleepTable.nLeadTime.ToString());	
		}

		if (rewardCountLb != null)
		{
			rewardCountLb.text = MagiStringUtil.GetReplaceString(1140003, "#@Value@#", sleepTable.nRewardCount.ToString());
		}
		
		if (timerLb != null)
		{
			timerLb.text = MagiStringUtil.GetReplaceString(1140020, "#@Hour@#", "00", "#@Min@#", "00", "#@Sec@#", "00");	
		}
		
        // Unlike the labels, coverObj is not null-checked, so it must be assigned.
        coverObj.SetActive(false);
	}

	public void Refresh()
	{
		bool isEmpty = ClientDataManager.Instance.OwnSleepEnter.Equals(0);

		// With sleep 2 running, the entry for 2 shows its timer and no cover while every other
		// entry is covered, and with no sleep running (0) all covers and timers are hidden.
		coverObj.SetActive(isEmpty ? false : !ClientDataManager.Instance.OwnSleepEnter.Equals(table.nSleepID));
		timerLb.gameObject.SetActive(isEmpty ? false : ClientDataManager.Instance.OwnSleepEnter.Equals(table.nSleepID));
		// The timer text goes back to zeros, and SleepEvent.SetTimeText fills in the active entry
		// on later ticks.
		timerLb.text = MagiStringUtil.GetReplaceString(1140020, "#@Hour@#", "00", "#@Min@#", "00", "#@Sec@#", "00");
		
	}

	~UISleepMenu()
	{
		obj = null;
		titleLb = null;
		timeCountLb = null;
		timerLb = null;
		ticketLb = null;
		rewardCountLb = null;
		coverObj = null;
		table = null;
	}
}
