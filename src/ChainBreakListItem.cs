/*
 * Fills one list row describing a chain-break set effect: the skill name, the short and long
 * descriptions, and the characters the set needs, all looked up from skill and character tables by
 * IDs in the row's table entry. The two-argument SetItem also checks which required character
 * groups the player owns in the current game mode, marks the icons of missing ones and enables the
 * team button only when none are missing. Pressing that button starts the SetTeam coroutine, which
 * reads the table entry saved by SetItem, so SetItem must run first. SetTeam empties the selected
 * team's slots and fills them with the owned set characters, waiting for a server response after
 * each change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ChainBreakListItem : MonoBehaviour {

	// Member
	public UICharacterIcon[] characterIconGroup;

	public UILabel	titleLb;
	public UILabel	textLb;
	public UILabel	needTitleLb;
	public UILabel	needCharacterLb;
	public UILabel	setTextTitleLb;
	public UILabel	setTextLb;
    public GameObject	teamSetBtn;
    public UILabel teamSetBtnLb;

    /// <summary>
    /// Indexed by ColorIndex: entry 0 colors the team button label when the set is usable and entry
    /// 1 when it is not, so the array needs at least two entries.
    /// </summary>
    public Color[] textColor;

    enum ColorIndex
    {
        Type_None = -1,
        Type_Enable = 0,
        Type_Disable,
        Type_End
    }

    /// <summary>
    /// Saved by either SetItem and read later by SetTeam to know which character groups to place in
    /// the team.
    /// </summary>
    private ChainBreakTableManager.STable characterSetEffectTable;

    public void SetItem(ChainBreakTableManager.STable table)
    {
        characterSetEffectTable = table;

        if (needTitleLb != null)
        {
            needTitleLb.text = MagiStringUtil.GetString(1006426);
        }

        if (setTextTitleLb != null)
        {
            setTextTitleLb.text = MagiStringUtil.GetString(1006427);
        }

		ChainBreakSkillTableManager.STable skillTable;
		// The labels and icons below are filled only when the skill entry is found; otherwise the
		// row is still activated with whatever text its labels already held.
		if (ChainBreakSkillTableManager.Instance.FindTable(table.skillID, out skillTable))
		{
			if(titleLb != null )
			{
				titleLb.text = MagiStringUtil.GetString(skillTable.nNameString);
			}

            if(textLb != null)
            {
                textLb.text = MagiStringUtil.GetString(characterSetEffectTable.shortDescStringID);
            }

            if(setTextLb != null)
            {
                setTextLb.text = MagiStringUtil.GetString(characterSetEffectTable.descStringID);
            }

			CharacterTableManager.CTable monInfoTable = null;
            StringBuilder name = new StringBuilder();
            // Icons are matched to set members by position, so member i fills
            // characterIconGroup[i]; a member whose character lookup fails leaves its icon
            // untouched and its name out.
            for (int i = 0; i < table.setEffectGroup.Count; i++)
            {
                if (CharacterTableManager.Instance.FindTable(table.setEffectGroup[i].characterID, out monInfoTable))
                {
                    characterIconGroup[i].SetItem(monInfoTable, 1);
                    
                    // The first name is appended bare and each later one with a leading comma, so
                    // three members give "A, B, C".
                    name.Append(i.Equals(0) ? MagiStringUtil.GetString(monInfoTable.destString) : string.Format(", {0}", MagiStringUtil.GetString(monInfoTable.destString)));
                }
            }

            if (needCharacterLb != null)
            {
                needCharacterLb.text = name.ToString();
            }
		}

        gameObject.SetActive(true);
	}

    /// <summary>
    /// Same display as the one-argument SetItem plus an ownership check and the team button;
    /// isSelect true hides the button, while ownership decides whether it can be pressed.
    /// </summary>
    public void SetItem(ChainBreakTableManager.STable table, bool isSelect)
    {
        characterSetEffectTable = table;

        if (needTitleLb != null)
        {
            needTitleLb.text = MagiStringUtil.GetString(1006426);
        }

        if (setTextTitleLb != null)
        {
            setTextTitleLb.text = MagiStringUtil.GetString(1006427);
        }

        ChainBreakSkillTableManager.STable skillTable;
        if (ChainBreakSkillTableManager.Instance.FindTable(table.skillID, out skillTable))
        {
            if (titleLb != null)
            {
                titleLb.text = MagiStringUtil.GetString(skillTable.nNameString);
            }

            if (textLb != null)
            {
                textLb.text = MagiStringUtil.GetString(characterSetEffectTable.shortDescStringID);
            }

            if (setTextLb != null)
            {
                setTextLb.text = MagiStringUtil.GetString(characterSetEffectTable.descStringID);
            }

            // 체인 파츠 가지고 있는지 판단
            bool isCanUse = true;
            // isCanUse starts true and turns false as soon as any set member's group is not owned
            // in the selected game mode.
            CharacterTableManager.CTable monInfoTable = null;
            StringBuilder name = new StringBuilder();
            for (int i = 0; i < table.setEffectGroup.Count; i++)
            {
                if (CharacterTableManager.Instance.FindTable(table.setEffectGroup[i].characterID, out monInfoTable))
                {
                    characterIconGroup[i].SetItem(monInfoTable, 1);

                    name.Append(i.Equals(0) ? MagiStringUtil.GetString(monInfoTable.destString) : string.Format(", {0}", MagiStringUtil.GetString(monInfoTable.destString)));

                    if (!ClientDataManager.Instance.FindMonsterInfoForGroupID(ClientDataManager.Instance.SelectGameMode, table.setEffectGroup[i].groupID))
                    {
                        isCanUse = false;
                        // SetSelectGroup(true) goes to members the player lacks and false to owned
                        // ones, so each icon's flag reflects ownership.
                        characterIconGroup[i].SetSelectGroup(true);
                    }
                    else
                    {
                        characterIconGroup[i].SetSelectGroup(false);
                    }
                }
            }

            if (needCharacterLb != null)
            {
                needCharacterLb.text = name.ToString();
            }


            if (teamSetBtn != null)
            {
                teamSetBtn.SetActive(!isSelect);
                UIButton button = teamSetBtn.GetComponent<UIButton>();
                button.isEnabled = isCanUse;
            }

            if (teamSetBtnLb != null)
            {
                teamSetBtnLb.text = MagiStringUtil.GetString(1103014);
                // Ownership also picks the label color: the enabled color when every found member
                // is owned, the disabled color otherwise.
                teamSetBtnLb.color = textColor[isCanUse ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
            }
        }

        gameObject.SetActive(true);
    }

    public void OnTeamSet()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            if (TutorialManager.Instance.CheckSelectEventSequence())
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }

        // The coroutine is started by its name as a string, so renaming SetTeam breaks this call
        // without a compile error.
        StartCoroutine("SetTeam");
    }

    IEnumerator SetTeam()
    {
        //보유중인 파츠 체크
        List<ClientDataManager.Mon_Info> monInfoList = new List<ClientDataManager.Mon_Info>();

        for (int i = 0; i < characterSetEffectTable.setEffectGroup.Count; ++i)
        {
            ClientDataManager.Mon_Info monInfo;
            // Collects the player's character for each set member's group; groups the player does
            // not hold are skipped, so the list can be shorter than the set.
            if (ClientDataManager.Instance.FindMonsterInfoForGroupID(characterSetEffectTable.setEffectGroup[i].groupID, out monInfo))
            {
                monInfoList.Add(monInfo);
            }
        }

        // 세팅된 캐릭터가 체인 숫자와 같지 않다면 mix를 풀지 않는다.
        if (!monInfoList.Count.Equals(ClientDataManager.Instance.TeamSlotMax))
        {
            // Stops before touching the team when the number of owned members differs from
            // TeamSlotMax, e.g. two owned members for three slots leaves the team unchanged.
            yield break;
        }

        //선택된 팀의 파츠 제거
        List<ClientDataManager.Mon_Info> teamList = new List<ClientDataManager.Mon_Info>();
        
        if (ClientDataManager.Instance.GetMonsterList_Team(ClientDataManager.Instance.Cur_Select_Team, ref teamList))
        {
            for (int i = 0; i < teamList.Count; ++i)
            {
                // Slots are numbered from 1, so team member i is cleared from slot i + 1; the
                // local team data is changed before the server request is sent.
                ClientDataManager.Instance.SetPlayerTeamSlot(teamList[i].nMonID, ClientDataManager.Instance.Cur_Select_Team, i + 1, false);

                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTeamSlotClear(teamList[i].nMonID, ClientDataManager.Instance.Cur_Select_Team, i + 1, true);
                // The flag is reset after each request so the loop below waits for this request's
                // response instead of passing on an earlier true value; it yields one frame at a
                // time until the flag turns true.
                ClientDataManager.Instance.Server_Send_Resp_Complate = false;
                while (!ClientDataManager.Instance.Server_Send_Resp_Complate)
                {
                    yield return null;
                }
            }
        }
        
        //체인 파츠 입력.
        for(int i = 0; i < monInfoList.Count; ++i)
        {
            // Owned set members go into slots 1 through TeamSlotMax in set order, with one request
            // and one wait per slot.
            ClientDataManager.Instance.SetPlayerTeamSlot(monInfoList[i].nMonID, ClientDataManager.Instance.Cur_Select_Team, i + 1, true);

            LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTeamSlotAdd(monInfoList[i].nMonID, ClientDataManager.Instance.Cur_Select_Team, i + 1,true);

            ClientDataManager.Instance.Server_Send_Resp_Complate = false;
            while (!ClientDataManager.Instance.Server_Send_Resp_Complate)
            {
                yield return null;
            }
        }

        // Only after every clear and add has been answered is the ready screen refreshed and the
        // chain-break list frame closed.
        LobbySceneScriptManager.Instance.m_GameReadyEvent.Refresh();
        LobbySceneScriptManager.Instance.m_GameReadyEvent.uiChainBreakListFrame.CloseFrame();
    }

    void OnDestroy()
    {
        // Drops references to scene objects and the saved table entry when the row is destroyed.
        characterIconGroup = null;

        titleLb = null;
        textLb = null;
        setTextLb = null;
        teamSetBtn = null;
        teamSetBtnLb = null;

        textColor = null;

        characterSetEffectTable = null;
    }
}
