/*
 * Shows the selected team's slots, its total battle power and the chain-break set effect earned by
 * the team's group IDs. UpdateTeamGroup hides all slot icons, places each team monster in the icon
 * given by its 1-based slot number, and sums the group IDs and battle power. UIGameReadyChainBreak
 * then shows the matching set effect or a not-active state, or is hidden entirely in Arena and
 * Expedition mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class UIGameReadyChainBreak
{
    public GameObject obj;
    public UILabel titleLb;
    public GameObject enableGroup;
    public UILabel setEffectLb;
    public UILabel setNameLb;
    public GameObject disableGroup;
    public UILabel helpTextLb;

    public void Init()
    {
        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(1006012);
        }

        if (setEffectLb != null)
        {
            setEffectLb.text = MagiStringUtil.GetString(1006013);
        }

        if (helpTextLb != null)
        {
            helpTextLb.text = MagiStringUtil.GetString(1006014);
        }
    }

    /// <summary>
    /// isObjectSwitch shows the whole block and isSwitch chooses the enabled or disabled group.
    /// When isSwitch is true, table must not be null, because its skillID is looked up for the
    /// effect name.
    /// </summary>
    public void SetActive(bool isObjectSwitch, bool isSwitch, ChainBreakTableManager.STable table)
    {
        obj.SetActive(isObjectSwitch);
        enableGroup.SetActive(isSwitch);
        disableGroup.SetActive(!isSwitch);

        if (isSwitch)
        {
            ChainBreakSkillTableManager.STable getSkillTable = null;
            if (ChainBreakSkillTableManager.Instance.FindTable(table.skillID, out getSkillTable))
            {
                if (setNameLb != null)
                {
                    setNameLb.text = MagiStringUtil.GetString(getSkillTable.nNameString);
                }
            }
        }
    }

    ~UIGameReadyChainBreak()
    {
        obj = null;
        titleLb = null;
        enableGroup = null;
        setEffectLb = null;
        setNameLb = null;
        disableGroup = null;
        helpTextLb = null;
    }
}

public class GameReadyPanel_TeamSetup : MonoBehaviour
{
    public UILabel battlePowerLb;
    public UILabel helpTextLb;
    public UICharacterIcon[] teamGroup;

    [SerializeField]
    private GameObject setEffectObj;
    [SerializeField]
    public UIGameReadyChainBreak uiChainBreakGroup;

    /// <summary>
    /// Sum of GetBattlePower over the team from the last UpdateTeamGroup; GetTeamBattlePower
    /// returns this value.
    /// </summary>
    private int teamBattlePower = 0;

    public int GetTeamBattlePower
    {
        get
        {
            return teamBattlePower;
        }
    }

    private void Awake()
    {
        if (helpTextLb != null)
        {
            helpTextLb.text = MagiStringUtil.GetString(1103110);
        }

        uiChainBreakGroup.Init();   
    }

    public void UpdateTeamGroup()
    {
        for (int i = 0; i < teamGroup.Length; i++)
        {
            teamGroup[i].gameObject.SetActive(false);
        }

        int setTeamSlot = 0;
        int teamGroupID = 0;
        // Group IDs in team-list order, zero-padded up to TeamSlotMax. They are passed with their
        // sum to the chain-break lookup.
        int[] groupIDArray = new int[ClientDataManager.Instance.TeamSlotMax];
        teamBattlePower = 0;

        List<ClientDataManager.Mon_Info> iconList = new List<ClientDataManager.Mon_Info>();
        if (ClientDataManager.Instance.GetMonsterList_Team(ClientDataManager.Instance.Cur_Select_Team, ref iconList))
        {
            for (int i = 0; i < iconList.Count; i++)
            {
                setTeamSlot = iconList[i].teamSlot[ClientDataManager.Instance.Cur_Select_Team];
                // teamSlot holds a 1-based slot number, so slot 3 goes to teamGroup[2].
                teamGroup[setTeamSlot - 1].SetItem(iconList[i], ClientDataManager.Instance.SelectGameMode.Equals(ClientDataManager.GameMode.ExpeditionMode));
                teamGroup[setTeamSlot - 1].gameObject.SetActive(true);

                teamGroupID += iconList[i].nGroupID;
                groupIDArray[i] = iconList[i].nGroupID;
                teamBattlePower += iconList[i].GetBattlePower();
            }
        }

        switch (ClientDataManager.Instance.SelectGameMode)
        {
            case ClientDataManager.GameMode.ArenaMode:
            case ClientDataManager.GameMode.ExpeditionMode:
                // Arena and Expedition mode hide the chain-break block entirely.
                uiChainBreakGroup.SetActive(false, false, null);
                break;
            default:
                {
                    ChainBreakTableManager.STable getTable = null;
                    if (ChainBreakTableManager.Instance.FindTable(teamGroupID, groupIDArray, out getTable))
                    {
                        uiChainBreakGroup.SetActive(true, true, getTable);
                    }
                    else
                    {
                        uiChainBreakGroup.SetActive(true, false, null);
                    }
                }
                break;
        }

        // A team with power 0 shows no text. Otherwise the power gets group separators, e.g. 12345
        // becomes 12,345 under a culture that uses commas.
        battlePowerLb.text = teamBattlePower.Equals(0) ? string.Empty : MagiStringUtil.GetReplaceString(1103117, "#@Title@#", MagiStringUtil.GetString(1103405), "#@Value@#", string.Format("{0:n0}", teamBattlePower));
    }

    private void OnDestroy()
    {
        helpTextLb = null;
        teamGroup = null;
        setEffectObj = null;
        uiChainBreakGroup = null;
    }
}
