/*
 * Three serializable view groups edited in the inspector and shown by SideMenuFrame:
 * adventure/infinity, arena/expedition and sleep. Each keeps a root object toggled by SetActive
 * and fills its labels and sprites from ClientDataManager and the table managers. A lookup that
 * fails leaves the previous contents on screen. SetInfinityMenu and SetExpeditionMenu report
 * success so SideMenuFrame can hide the panel, and the sleep group also switches LobbyEvent's side
 * sleep effect.
 */
using UnityEngine;
using System;

[Serializable]
public class UISideAdventure
{
	public GameObject obj;
	public UILabel titleLb;
	public UILabel areaLb;
	public UILabel bossLb;
	public UISprite bossIconSp;
	
	public void SetActive(bool isSwitch)
	{
		obj.SetActive(isSwitch);
	}
	
	public void SetAdventureMenu()
	{
		// Recomputes the selected stage for the current dungeon group before it is read below.
		ClientDataManager.Instance.Set_Find_DungeonGroup_Next_Stage();

		StageTableManager.CTable stageTable;
		if(StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out stageTable) == false)
		{
			return;
		}
		
		// The title template's placeholder is replaced with the name string of the selected
		// dungeon group type.
		titleLb.text = MagiStringUtil.GetReplaceString(1004002, "#@Title@#", MagiStringUtil.GetString(StageSelectTableManager.Instance.GetDungeonTypeStringID(ClientDataManager.Instance.SelectedStageGroup_Type)));
		areaLb.text = MagiStringUtil.GetString(stageTable.nDest);
		
		bossLb.text = MagiStringUtil.GetString(1004003);
		CharacterTableManager.CTable characterTable;
		// The boss icon changes only when the boss character is found; otherwise the previous
		// sprite stays.
		if(CharacterTableManager.Instance.FindTable(stageTable.bossID, out characterTable))
		{
			bossIconSp.spriteName = characterTable.IconName;
		}
	}
	
	/// <summary>
	/// Returns false, leaving labels untouched, when either the floor or its stage has no table
	/// entry.
	/// </summary>
	public bool SetInfinityMenu()
	{
		InfinityTableManager.STable infinityTable;
		if(InfinityTableManager.Instance.FindTable(ClientDataManager.Instance.InfinityFloor, out infinityTable) == false)
		{
			return false;
		}
		
		StageTableManager.CTable stageTable;
		if(StageTableManager.Instance.FindStageIDTable(infinityTable.stageID, out stageTable) == false)
		{
			return false;
		}
		
		titleLb.text = string.Empty;
		areaLb.text = MagiStringUtil.GetReplaceString(1112083, "#@Floor@#", infinityTable.floorID.ToString());
		
		bossLb.text = MagiStringUtil.GetString(1004005);
		CharacterTableManager.CTable characterTable;
		if(CharacterTableManager.Instance.FindTable(stageTable.bossID, out characterTable))
		{
			bossIconSp.spriteName = characterTable.IconName;
		}
		return true;
	}
	
	public void OnDestroy()
	{
		obj = null;
		titleLb = null;
		areaLb = null;
		bossLb = null;
		bossIconSp = null;
	}
}

[Serializable]
public class UISideArena
{
	public GameObject obj;
	public UISprite rankSp;
	public UILabel ranktitleLb;
	public UILabel rankValueLb;
	public UISprite rankValueBgSp;
	
	public void SetActive(bool isSwitch)
	{
		obj.SetActive(isSwitch);
	}
	
	public void SetArenaMenu()
	{
		ClientDataManager.Arene_Own_Info own = ClientDataManager.Instance.GetArenaOwnInfo();
		PvpTierTableManager.STable stable;
		// Tier is looked up by arena points; with no matching tier the group keeps its previous
		// contents.
		if(PvpTierTableManager.Instance.FindPvpTierTable_Point(own.nArenaPoint, out stable) == true)
		{
			rankSp.spriteName = stable.szIconName;
			rankSp.width = rankSp.height = 130;
			ranktitleLb.text = MagiStringUtil.GetString(stable.nStringID);
			// The n0 format adds group separators using the current culture, for example 12345 as
			// "12,345" under an English culture.
			rankValueLb.text = string.Format("{0:n0}", own.nArenaPoint);
			// The backing sprite follows the label's width with 30 units of padding.
			rankValueBgSp.width = rankValueLb.width + 30;
		}
	}
	
    public bool SetExpeditionMenu()
    {
        if (ExpeditionTableManager.Instance.CheckExistStep(ClientDataManager.Instance.SelectedExpeditionStageLv) == false)
        {
            return false;
        }

        ExpeditionTableManager.CTable table;
		// The class icon is chosen from the arena info's nMaxPoint and then resized to the
		// sprite's native pixel size.
		if(ExpeditionTableManager.Instance.FindExpeditionClass(ClientDataManager.Instance.GetArenaOwnInfo().nMaxPoint, out table) == true)
		{
            rankSp.spriteName = table.szIconName;
			rankSp.MakePixelPerfect();
		}
        if (ExpeditionTableManager.Instance.FindTableByID(ClientDataManager.Instance.SelectedExpeditionStageLv, out table) == true)
        {
            rankValueLb.text = MagiStringUtil.GetReplaceString(1004019, "#@Value@#", table.nStageNo.ToString());
            rankValueBgSp.width = rankValueLb.width + 30;
        }

        // The reset-count text is shown only when at least one reset is recorded.
        ranktitleLb.text = ClientDataManager.Instance.OwnExpeditionResetCount.Equals(0) ? string.Empty : MagiStringUtil.GetString(1004020);
        return true;
    }

	public void OnDestroy()
	{
		obj = null;
		rankSp = null;
		ranktitleLb = null;
		rankValueLb = null;
		rankValueBgSp = null;
	}
}

[Serializable]
public class UISideSleep
{
    public GameObject obj;
    public UILabel titleLb;
    public GameObject rewardGroup;
    public GameObject startGroup;
    public GameObject progressGroup;

    public void SetActive(bool isSwitch)
    {
        obj.SetActive(isSwitch);
    }

    /// <summary>
    /// Sets the menu.
    /// </summary>
    public void SetMenu()
    {
        // Three states. No entry (zero or less) shows the start group. An entry still running
        // shows progress. An entry whose end time has passed shows the reward group. The side
        // sleep effect is turned off only while sleep is running.
        if (ClientDataManager.Instance.OwnSleepEnter > 0)
        {
            if (ClientDataManager.Instance.OwnSleepTime > DateTime.Now)
            {
                SleepTableManager.STable table;
                // If the entry has no table row, the running state leaves the groups and title
                // unchanged.
                if (SleepTableManager.Instance.FindTable(ClientDataManager.Instance.OwnSleepEnter, out table))
                {
                    rewardGroup.SetActive(false);
                    progressGroup.SetActive(true);
                    startGroup.SetActive(false);

                    TimeSpan timeSpan = ClientDataManager.Instance.OwnSleepTime - DateTime.Now;
                    // nLeadTime is multiplied by 3600 to get seconds. For example, nLeadTime 8
                    // gives 28800 seconds; with 7200 left, (1 - 0.25) * 100 shows 75.
                    titleLb.text = MagiStringUtil.GetReplaceString(1140021, "#@Value@#", string.Format("{0}", Mathf.RoundToInt((1.0f - (float)timeSpan.TotalSeconds / (table.nLeadTime * 60 * 60)) * 100.0f)));

					if(LobbySceneScriptManager.Instance.m_LobbyEvent.SideSleepEffectObject != null)
					{
						LobbySceneScriptManager.Instance.m_LobbyEvent.SideSleepEffectObject.SetActive(false);
					}
                }
            }
            else
            {
                rewardGroup.SetActive(true);
                progressGroup.SetActive(false);
                startGroup.SetActive(false);
                titleLb.text = MagiStringUtil.GetString(1004012);

				if(LobbySceneScriptManager.Instance.m_LobbyEvent.SideSleepEffectObject != null)
				{
					LobbySceneScriptManager.Instance.m_LobbyEvent.SideSleepEffectObject.SetActive(true);
				}
            }
        }
        else
        {
            rewardGroup.SetActive(false);
            progressGroup.SetActive(false);
            startGroup.SetActive(true);
            titleLb.text = MagiStringUtil.GetString(1140013);

			if(LobbySceneScriptManager.Instance.m_LobbyEvent.SideSleepEffectObject != null)
			{
				LobbySceneScriptManager.Instance.m_LobbyEvent.SideSleepEffectObject.SetActive(true);
			}
        }
    }

    public void OnDestroy()
    {
        obj = null;
        titleLb = null;
        rewardGroup = null;
        startGroup = null;
        progressGroup = null;
    }
}
