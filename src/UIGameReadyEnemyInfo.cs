/*
 * Fills the enemy-information area of the game-ready screen for the selected game mode. Each
 * serializable UIEnemy class holds the widgets for one mode and offers Init, Refresh and
 * SetActive. UIGameReadyEnemyInfo switches on its gameMode field to forward each call to the
 * matching section, and it also drives the attribute tooltip. Battle-power labels take their
 * string from GetBattlePowerStringID, which compares the enemy power with the player's team power,
 * so Refresh rebuilds the label from the power stored at Init when the team changes. Data comes
 * from the stage, character, infinity and boss-attack tables and from values held in
 * ClientDataManager.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

/// <summary>
/// Serializable so its widget references are set in the Inspector as a field of
/// UIGameReadyEnemyInfo; this section shows the selected stage's boss, its battle power and the
/// monster attribute types.
/// </summary>
[Serializable]
public class UIEnemyAdventure
{
    public GameObject                   obj                 = null;                     //모듈         
    public UILabel                      battlePowerLb       = null;                     //전투력

    public UILabel                      bossLb              = null;                     //일반보스
    public UICharacterIcon              bossInfo            = null;
    public UILabel                      attributeTitleLb    = null;                     //출몰할 몬스터

    public UIAttributePair[]            attributeGroup      = null;                     //속성 구분

    /// <summary>
    /// Init stores the enemy power here for Refresh; it stays 0 until a stage is found.
    /// </summary>
    int                                 battlePower         = 0;
    /// <summary>
    /// Makes sure SetText writes the fixed labels only once per instance.
    /// </summary>
    bool                                isTextSet           = false;

    public void Init()
    {
        SetText();

        StageTableManager.CTable table = null;
        CharacterTableManager.CTable monsterTable = null;

        // The boss icon is set only when both the stage selected in ClientDataManager and its boss
        // character are found.
        if (StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out table) && CharacterTableManager.Instance.FindTable(table.bossID, out monsterTable))
        {
            bossInfo.SetItem(monsterTable, table.level);
        }

        // Attributes and power depend only on the stage, so they are filled even when the boss
        // lookup fails.
        if (table != null)
        {
            SetAppearMonsterType(table);

            battlePower     = table.battlePower;
            // "{0:n0}" writes the power with group separators and no decimals, e.g. 12345 as
            // "12,345" under an English culture; GetBattlePowerStringID supplies the string it
            // goes into.
            battlePowerLb.text = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103404), "#@Value@#", string.Format("{0:n0}", battlePower));
        }

        SetActive(true);
    }

    public void SetActive(bool isSwitch)
    {
        // Calls SetActive only when the active state would change.
        if (!obj.activeSelf.Equals(isSwitch))
            obj.SetActive(isSwitch);
    }

    public void Refresh()
    {
        // Uses the power stored by Init, so calling it before Init shows 0.
        battlePowerLb.text = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103404), "#@Value@#", string.Format("{0:n0}", battlePower));
    }

    void SetText()
    {
        if (!isTextSet)
        {
            bossLb.text             = MagiStringUtil.GetString(1004003);
            attributeTitleLb.text   = MagiStringUtil.GetString(1006009);
            isTextSet               = true;
        }
    }

    void SetAppearMonsterType(StageTableManager.CTable stageTable)
    {
        // Gathers each attribute type that appears in any respawn pattern, each type once, however
        // many patterns use it.
        List<CharacterType> attributeTypeList = new List<CharacterType>();

        for (int loop = 0; loop < stageTable.respawnPatternsSet.Count; loop++)
        {
            if (stageTable.respawnPatternsSet[loop].isPowerType && !attributeTypeList.Contains(CharacterType.POWER))
                attributeTypeList.Add(CharacterType.POWER);
            if (stageTable.respawnPatternsSet[loop].isSpeedType && !attributeTypeList.Contains(CharacterType.SPEED))
                attributeTypeList.Add(CharacterType.SPEED);
            if (stageTable.respawnPatternsSet[loop].isMagicType && !attributeTypeList.Contains(CharacterType.MAGIC))
                attributeTypeList.Add(CharacterType.MAGIC);
        }

        // Sorting by CharacterType value makes the icon order independent of the order of the
        // respawn patterns.
        attributeTypeList.Sort((a, b) => a.CompareTo(b));

        // Each found type fills one slot and the remaining slots are hidden: with two types and
        // three slots, slots 0 and 1 are set and slot 2 is hidden; types beyond the slot count are
        // not shown.
        for (int loop = 0; loop < attributeGroup.Length; loop++)
        {
            if (attributeTypeList.Count <= loop)
                attributeGroup[loop].SetActive(false);
            else
                attributeGroup[loop].Init(attributeTypeList[loop]);
        }
    }

    ~UIEnemyAdventure()
    {
        obj                 = null;
        battlePowerLb       = null;
        bossLb              = null;
        bossInfo            = null;
        attributeTitleLb    = null;
        attributeGroup      = null;
    }
}

/// <summary>
/// Arena section: only fixed strings, with no stage lookup and no stored power, so Refresh has
/// nothing to do.
/// </summary>
[Serializable]
public class UIEnemyArena
{
    public GameObject                   obj                 = null;                     //모듈
    public UILabel                      battlePowerLb       = null;                     //전투력

    public void Init()
    {
        if (battlePowerLb != null)
            battlePowerLb.text = MagiStringUtil.GetReplaceString(StringTable.ID.STR_ID_1103114, "#@Title@#", MagiStringUtil.GetString(StringTable.ID.STR_ID_1103405), "#@Value@#", MagiStringUtil.GetString(StringTable.ID.STR_ID_1103406));

        SetActive(true);
    }

    public void Refresh()
    {

    }

    public void SetActive(bool isSwitch)
    {
        if (!obj.activeSelf.Equals(isSwitch))
            obj.SetActive(isSwitch);
    }

    ~UIEnemyArena()
    {
        obj                 = null;
    }
}

/// <summary>
/// Expedition section: one icon per monster in the current expedition match, and the sum of their
/// battle powers.
/// </summary>
[Serializable]
public class UIEnemyExpedition
{
    public GameObject                   obj                 = null;                     //모듈      
    public UILabel                      battlePowerLb       = null;                     //전투력
    public UICharacterIcon[]            expeditionTeams     = null;

    int                                 battlePower         = 0;

    public void Init()
    {
        ClientDataManager.Match_Info matchInfo  = ClientDataManager.Instance.Get_Expedition_Match_Info;
        // Last usable monster index: with 2 monsters and 3 icons, icons 0 and 1 are filled and
        // icon 2 is hidden; an empty list gives -1 and hides every assigned icon.
        int                         maxIdx      = matchInfo.vMon_Info.Count - 1;

        // Reset here so that repeated Init calls do not add onto the previous total.
        battlePower = 0;

        for (int loop = 0; loop < expeditionTeams.Length; loop++)
        {
            // Unassigned slots are skipped, and their monsters add nothing to the power.
            if (expeditionTeams[loop] != null)
            {
                if (maxIdx < loop)
                    expeditionTeams[loop].gameObject.SetActive(false);
                else
                {
                    // The second argument is true only when the selected game mode is
                    // ExpeditionMode.
                    expeditionTeams[loop].SetItem(matchInfo.vMon_Info[loop], ClientDataManager.Instance.SelectGameMode.Equals(ClientDataManager.GameMode.ExpeditionMode));
                    expeditionTeams[loop].gameObject.SetActive(true);
                    battlePower += matchInfo.vMon_Info[loop].GetBattlePower();
                }
            }
        }

        // The title string here differs from the one used by the adventure, infinity and
        // boss-attack sections.
        battlePowerLb.text = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103405), "#@Value@#", string.Format("{0:n0}", battlePower));

        SetActive(true);
    }

    public void Refresh()
    {
        battlePowerLb.text = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103405), "#@Value@#", string.Format("{0:n0}", battlePower));
    }

    public void SetActive(bool isSwitch)
    {
        if (!obj.activeSelf.Equals(isSwitch))
            obj.SetActive(isSwitch);
    }

    ~UIEnemyExpedition()
    {
        obj                 = null;
        battlePowerLb       = null;
        expeditionTeams     = null;
    }
}

/// <summary>
/// Infinity section: like the adventure section, but the stage comes from the infinity table row
/// for the player's current InfinityFloor.
/// </summary>
[Serializable]
public class UIEnemyInfinity
{
    public GameObject                   obj                 = null;                     //모듈     
    public UILabel                      battlePowerLb       = null;                     //전투력

    public UILabel                      bossLb              = null;                     //일반보스
    public UICharacterIcon              bossInfo            = null;
    public UILabel                      attributeTitleLb    = null;                     //출몰할 몬스터

    public UIAttributePair[]            attributeGroup      = null;                     //속성 구분

    int                                 battlePower         = 0;
    bool                                isTextSet           = false;

    public void Init()
    {
        SetText();

        StageTableManager.CTable table = null;
        CharacterTableManager.CTable monsterTable = null;
        InfinityTableManager.STable currTable = null;
        if (InfinityTableManager.Instance.FindTable(ClientDataManager.Instance.InfinityFloor, out currTable))
        {
            // Overwrites SelectedStage, so after Init the selected stage matches the current floor
            // whatever was selected before.
            ClientDataManager.Instance.SelectedStage = currTable.stageID;
            if (StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out table))
            {
                if (CharacterTableManager.Instance.FindTable(table.bossID, out monsterTable))
                {
                    bossInfo.SetItem(monsterTable, table.level);
                }

                // Unlike the adventure section, attributes and power are filled only when the
                // stage lookup succeeds; if either lookup fails, the previous values stay.
                SetAppearMonsterType(table);

                battlePower = table.battlePower;
                battlePowerLb.text = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103404), "#@Value@#", string.Format("{0:n0}", battlePower));
            }
        }

        SetActive(true);
    }

    public void Refresh()
    {
        battlePowerLb.text = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103404), "#@Value@#", string.Format("{0:n0}", battlePower));
    }

    public void SetActive(bool isSwitch)
    {
        if (!obj.activeSelf.Equals(isSwitch))
            obj.SetActive(isSwitch);
    }

    void SetText()
    {
        if (!isTextSet)
        {
            bossLb.text             = MagiStringUtil.GetString(1004003);
            attributeTitleLb.text   = MagiStringUtil.GetString(1006009);
            isTextSet               = true;
        }
    }

    void SetAppearMonsterType(StageTableManager.CTable stageTable)
    {
        List<CharacterType> attributeTypeList = new List<CharacterType>();

        for (int loop = 0; loop < stageTable.respawnPatternsSet.Count; loop++)
        {
            if (stageTable.respawnPatternsSet[loop].isPowerType && !attributeTypeList.Contains(CharacterType.POWER))
                attributeTypeList.Add(CharacterType.POWER);
            if (stageTable.respawnPatternsSet[loop].isSpeedType && !attributeTypeList.Contains(CharacterType.SPEED))
                attributeTypeList.Add(CharacterType.SPEED);
            if (stageTable.respawnPatternsSet[loop].isMagicType && !attributeTypeList.Contains(CharacterType.MAGIC))
                attributeTypeList.Add(CharacterType.MAGIC);
        }

        attributeTypeList.Sort((a, b) => a.CompareTo(b));

        for (int loop = 0; loop < attributeGroup.Length; loop++)
        {
            if (attributeTypeList.Count <= loop)
                attributeGroup[loop].SetActive(false);
            else
                attributeGroup[loop].Init(attributeTypeList[loop]);
        }
    }

    ~UIEnemyInfinity()
    {
        obj                 = null;
        battlePowerLb       = null;
        bossLb              = null;
        bossInfo            = null;
        attributeTitleLb    = null;
        attributeGroup      = null;
    }
}

/// <summary>
/// Time-attack section: two fixed text labels and no enemy data, so Refresh has nothing to do.
/// </summary>
[Serializable]
public class UIEnemyTimeAttack
{
    public GameObject                   obj                 = null;                     //모듈
    public UILabel                      titleLb             = null;                     //제목
    public UILabel                      subTextLb           = null;                     //설명

    bool                                isTextSet           = false;

    public void Init()
    {
        SetText();
        SetActive(true);
    }

    public void SetActive(bool isSwitch)
    {
        if (!obj.activeSelf.Equals(isSwitch))
            obj.SetActive(isSwitch);
    }

    void SetText()
    {
        if (!isTextSet)
        {
            titleLb.text    = MagiStringUtil.GetString(2410008);
            subTextLb.text  = MagiStringUtil.GetString(2410009);
            isTextSet       = true;
        }
    }

    public void Refresh()
    {

    }

    ~UIEnemyTimeAttack()
    {
        obj                 = null;
        titleLb             = null;
        subTextLb           = null;
    }
}

/// <summary>
/// Boss-attack section: shows each boss listed for the current BossAttackDay at the level of the
/// selected stage.
/// </summary>
[Serializable]
public class UIEnemyBossAttack
{
    public GameObject                   obj                 = null;                     //모듈     
    public UILabel                      battlePowerLb       = null;                     //전투력
    public UICharacterIcon[]            bossGroup           = null;                     //보스 그룹

    int                                 battlePower         = 0;

    public void Init()
    {
        StageTableManager.CTable stageTable = null;
        BossAttackTableManager.STable bossAttackTable = null;

        if (BossAttackTableManager.Instance.FindTable(ClientDataManager.Instance.BossAttackDay, out bossAttackTable) && StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out stageTable))
        {
            CharacterTableManager.CTable monsterTable = null;
            // Boss i goes into bossGroup slot i; a boss whose character is not found leaves its
            // slot unchanged, and slots past the list's count are not touched.
            for (int loop = 0; loop < bossAttackTable.bossIDList.Count; loop++)
            {
                if (CharacterTableManager.Instance.FindTable(bossAttackTable.bossIDList[loop], out monsterTable))
                {
                    bossGroup[loop].SetItem(monsterTable, stageTable.level);
                }
            }

            // The power comes from the selected stage, not from the bosses.
            battlePower         = stageTable.battlePower;
            battlePowerLb.text  = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103404), "#@Value@#", string.Format("{0:n0}", battlePower));
        }

        SetActive(true);
    }

    public void Refresh()
    {
        battlePowerLb.text = MagiStringUtil.GetReplaceString(UIGameReadyEnemyInfo.GetBattlePowerStringID(battlePower), "#@Title@#", MagiStringUtil.GetString(1103404), "#@Value@#", string.Format("{0:n0}", battlePower));
    }

    public void SetActive(bool isSwitch)
    {
        if (!obj.activeSelf.Equals(isSwitch))
            obj.SetActive(isSwitch);
    }

    ~UIEnemyBossAttack()
    {
        obj                 = null;
        battlePowerLb       = null;
        bossGroup           = null;
    }
}

/// <summary>
/// gameMode must be set before Init, Refresh or SetActive; a mode without a case, such as None,
/// reaches no section.
/// </summary>
public class UIGameReadyEnemyInfo : MonoBehaviour
{
    public UIEnemyAdventure                             uiEnemyAdventure        = null;
    public UIEnemyArena                                 uiEnemyArena            = null;
    public UIEnemyExpedition                            uiEnemyExpedition       = null;
    public UIEnemyInfinity                              uiEnemyInfinity         = null;
    public UIEnemyTimeAttack                            uiEnemyTimeAttack       = null;
    public UIEnemyBossAttack                            uiEnemyBossAttack       = null;

    public UIEnemyAttributeTooltip                      uiTooltip               = null;

    public ClientDataManager.GameMode                   gameMode                = ClientDataManager.GameMode.None;

    public void Init()
    {
        switch(gameMode)
        {
            case ClientDataManager.GameMode.NormalMode:
                uiEnemyAdventure.Init();
                break;
            case ClientDataManager.GameMode.ArenaMode:
                uiEnemyArena.Init();
                break;
            case ClientDataManager.GameMode.ExpeditionMode:
                uiEnemyExpedition.Init();
                break;
            case ClientDataManager.GameMode.InfinityMode:
                uiEnemyInfinity.Init();
                break;
            case ClientDataManager.GameMode.TimeAttackMode:
                uiEnemyTimeAttack.Init();
                break;
            case ClientDataManager.GameMode.BossAttackMode:
                uiEnemyBossAttack.Init();
                break;
        }

        // The tooltip is used only when its obj is assigned; the same check guards Open and Close
        // below.
        if (uiTooltip.obj != null)
            uiTooltip.Init();
    }

    public void Refresh()
    {
        switch (gameMode)
        {
            case ClientDataManager.GameMode.NormalMode:
                uiEnemyAdventure.Refresh();
                break;
            case ClientDataManager.GameMode.ArenaMode:
                uiEnemyArena.Refresh();
                break;
            case ClientDataManager.GameMode.ExpeditionMode:
                uiEnemyExpedition.Refresh();
                break;
            case ClientDataManager.GameMode.InfinityMode:
                uiEnemyInfinity.Refresh();
                break;
            case ClientDataManager.GameMode.TimeAttackMode:
                uiEnemyTimeAttack.Refresh();
                break;
            case ClientDataManager.GameMode.BossAttackMode:
                uiEnemyBossAttack.Refresh();
                break;
        }
    }

    public void SetActive(bool isSwitch)
    {
        // Only the current mode's section is toggled; the others keep their state.
        switch (gameMode)
        {
            case ClientDataManager.GameMode.NormalMode:
                uiEnemyAdventure.SetActive(isSwitch);
                break;
            case ClientDataManager.GameMode.ArenaMode:
                uiEnemyArena.SetActive(isSwitch);
                break;
            case ClientDataManager.GameMode.ExpeditionMode:
                uiEnemyExpedition.SetActive(isSwitch);
                break;
            case ClientDataManager.GameMode.InfinityMode:
                uiEnemyInfinity.SetActive(isSwitch);
                break;
            case ClientDataManager.GameMode.TimeAttackMode:
                uiEnemyTimeAttack.SetActive(isSwitch);
                break;
            case ClientDataManager.GameMode.BossAttackMode:
                uiEnemyBossAttack.SetActive(isSwitch);
                break;
        }

        // The tooltip is closed whether the section is being shown or hidden.
        if (uiTooltip.obj != null)
            uiTooltip.Close();
    }

    public void OnQustionButton()
    {
        if (uiTooltip.obj != null)
            uiTooltip.Open();
    }

    public void OnTooltipClick()
    {
        if (uiTooltip.obj != null)
            uiTooltip.Close();
    }

    /// <summary>
    /// Returns one of three string IDs by placing the team's power against a band of selectPower
    /// plus or minus 10 percent, edges included. With selectPower 1000 the band is 900 to 1100: a
    /// team power of 950 gives 1103114, 1200 gives 1103116 and 800 gives 1103115. Returns -1 when
    /// the game-ready manager has no team setup frame.
    /// </summary>
    public static int GetBattlePowerStringID(int selectPower)
    {
        if (LobbySceneScriptManager.Instance.m_GameReadyEvent.teamSetupFrame != null)
        {
            int     ownPower    = LobbySceneScriptManager.Instance.m_GameReadyEvent.teamSetupFrame.GetTeamBattlePower;
            // Mathf.RoundToInt rounds halves to even, so selectPower 25 gives 2.5, which rounds to
            // 2, and a band of 23 to 27.
            int     minPower    = selectPower - Mathf.RoundToInt((float)selectPower * 0.1f);
            int     maxPower    = selectPower + Mathf.RoundToInt((float)selectPower * 0.1f);

            if (ownPower <= maxPower && ownPower >= minPower)
                return 1103114;
            else if (ownPower > maxPower)
                return 1103116;
            else
                return 1103115;
        }
        else
            return -1;
    }

    void OnDestroy()
    {
        uiEnemyAdventure    = null;
        uiEnemyArena        = null;
        uiEnemyExpedition   = null;
        uiEnemyInfinity     = null;
        uiEnemyTimeAttack   = null;
        uiEnemyBossAttack   = null;
        uiTooltip           = null;
    }
}
