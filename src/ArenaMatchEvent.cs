/*
 * Runs the arena matchmaking screen. OpenFrame clears the lobby UI and starts the UpdateArenaMatch
 * coroutine, which fills in the opponent's rank, name, points and tier icon. It then loads the
 * opponent's team one character at a time through SetEnemyTeamCharacter and
 * LoadPrefabComplateCB_Char, which share isCreateComplete as a handshake and
 * createEnemyCharacterList as the result. Characters stay hidden until the whole team has loaded.
 * MatchStart does nothing until the coroutine has set isStartComplete; after that it switches to
 * the dungeon scene with the PvP stage selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaMatchEvent : MonoBehaviour
{
    /// <summary>
    /// Slot positions for the enemy team. Entry i is used for the i-th team member both when it is
    /// created and every frame in LateUpdate, so it needs at least as many entries as the team has
    /// members.
    /// </summary>
    public Vector3[] enemyPos;
    public UIArenaMatchInfo uiArenaMatchInfo;
    public UILabel progressLb;

    /// <summary>
    /// Yaw in degrees applied to each created character, turning it half a turn about the vertical
    /// axis.
    /// </summary>
    float m_EulerAngles = 180F;
    /// <summary>
    /// Set only at the very end of UpdateArenaMatch, and gates MatchStart.
    /// </summary>
    bool isStartComplete = false;
    /// <summary>
    /// Handshake flag: SetEnemyTeamCharacter clears it before each load and waits, and the load
    /// callback sets it again, including when the load fails.
    /// </summary>
    bool isCreateComplete = false;
    /// <summary>
    /// Created characters in load order, with one entry per load attempt; a failed load adds null
    /// so index i still matches enemyPos[i].
    /// </summary>
    List<GameObject> createEnemyCharacterList = new List<GameObject>();


    void LateUpdate()
    {
        if (createEnemyCharacterList.Equals(0))
            return;

        // Reasserts each character's local position every frame, after the other updates have run,
        // so each stays pinned to its slot; null entries from failed loads are skipped.
        for (int i = 0; i < createEnemyCharacterList.Count; i++)
        {
            if (createEnemyCharacterList[i] != null)
                createEnemyCharacterList[i].transform.localPosition = enemyPos[i];
        }
    }


    // Frame.
    public void OpenFrame()
    {
        // Closes whatever panel was open, and then the main bar, before this frame is shown.
        ClientDataManager.Instance.ClosePrevPanel(true);

        LobbySceneScriptManager.Instance.m_MainBarEvent.CloseMainBar();

        // The opponent info stays hidden until the team has loaded and UpdateArenaMatch turns it
        // back on.
        uiArenaMatchInfo.infoGroup.SetActive(false);
        gameObject.SetActive(true);

        // Started by name, so it can also be stopped by name with StopCoroutine.
        StartCoroutine("UpdateArenaMatch");

        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    public void MatchStart()
    {
        // Ignores the start request while the matching sequence is still running.
        if (!isStartComplete)
            return;
        ClientDataManager.Instance.SelectedStage = ClientDataManager.Instance.Select_PVP_StageID;
        ClientDataManager.Instance.SetNextScene("scene_Dungeon", ClientDataManager.Panel_Type.Panel_None);
      
    }


    IEnumerator UpdateArenaMatch()
    {

        progressLb.text = MagiStringUtil.GetString(1120061);
        // Keeps the first progress message on screen for one second before the opponent's data
        // appears.
        yield return new WaitForSeconds(1);
        // Match_Info.
        ClientDataManager.Match_Info enemyInfo = ClientDataManager.Instance.GetArenaEnamyInfo();
        uiArenaMatchInfo.levelLb.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", enemyInfo.nRank.ToString());
        uiArenaMatchInfo.nameLb.text = enemyInfo.szName;
        uiArenaMatchInfo.pointLb.text = MagiStringUtil.GetReplaceString(1112061, "#@Value@#", string.Format("{0:n0}", enemyInfo.nPoint));


        // Sprite Icon.
        PvpTierTableManager.STable pvpTier_Table;
        // The tier is looked up from the point value; if no tier matches, the icon keeps its
        // previous sprite.
        if (PvpTierTableManager.Instance.FindPvpTierTable_Point(enemyInfo.nPoint, out pvpTier_Table))
        {
            uiArenaMatchInfo.rankSp.spriteName = pvpTier_Table.szIconName;
        }

        // Create Team Character.
        List<ClientDataManager.Mon_Info> enemyTeamInfo_List = new List<ClientDataManager.Mon_Info>();
        ClientDataManager.Instance.GetEnemyTeamList(ref enemyTeamInfo_List);
        // An empty team skips loading and goes straight to the reveal.
        if (enemyTeamInfo_List.Count.Equals(0) == false)
        {
            // Holds the reveal until every character of the team has loaded.
            yield return StartCoroutine(SetEnemyTeamCharacter(enemyTeamInfo_List));
        }


        uiArenaMatchInfo.infoGroup.SetActive(true);
        // The load callback created these characters inactive, and they are revealed here together
        // with the info group.
        for (int i = 0; i < createEnemyCharacterList.Count; i++)
            if (createEnemyCharacterList[i] != null)
                createEnemyCharacterList[i].SetActive(true);

        progressLb.text = MagiStringUtil.GetString(1120065);
        yield return new WaitForSeconds(0.5F);
        progressLb.text = MagiStringUtil.GetString(1120062);
        isStartComplete = true;
    }

    IEnumerator SetEnemyTeamCharacter(List<ClientDataManager.Mon_Info> enemyList)
    {
        // Loads strictly one character at a time: the next load starts only after the callback has
        // fired, which keeps createEnemyCharacterList in the same order as enemyList and enemyPos.
        for (int i = 0; i < enemyList.Count; i++)
        {
            isCreateComplete = false;

            CharacterTableManager.CTable findTable;
            // A missing table entry ends the whole loop, so later team members are not loaded;
            // those already created are still revealed by UpdateArenaMatch.
            if (CharacterTableManager.Instance.FindTable(enemyList[i].nTableID, out findTable) == false)
            {
                MagiDebug.LogError(string.Format("character table not found. {0}", enemyList[i].nTableID));
                isCreateComplete = true;
                yield break;
            }

            Magi.LoadAssetbundle.LoadPrefabComplateCB complateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPrefabComplateCB_Char);
            CharacterManager.Instance.LoadFromTable(
                enemyList[i].nTableID,
                System.Guid.NewGuid(),
                string.Empty,
                complateCB,
                new object[] { enemyPos[i], findTable.scale });

            while (isCreateComplete == false)
                yield return null;
        }
    }

    /// <summary>
    /// 캐릭터 생성 완료 콜백
    /// </summary>
    /// <param name="tableName">테이블 이름</param>
    void LoadPrefabComplateCB_Char(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
    {
        // A failed load still records a slot and releases the waiting coroutine.
        if (go == null)
        {
            createEnemyCharacterList.Add(null);
            isCreateComplete = true;
            return;
        }

        GameObject obj_ = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, go, true);

        // Scale example: with a prefab local scale of 1 and a table scale of 1.0, the local scale
        // becomes 360 and modelData.scale becomes 1.0 × 360 × 0.38 = 136.8.
        obj_.transform.localScale *= 360;

        Character char_ = obj_.GetComponent<Character>();
        Model modelData = obj_.GetComponent<Model>();
        PlayerController playerController = obj_.GetComponent<PlayerController>();
        AICharacter aiCharacter = obj_.GetComponent<AICharacter>();
        NavMeshAgent navMeshAgent = obj_.GetComponent<NavMeshAgent>();
        CharacterController characterController = obj_.GetComponent<CharacterController>();



        float fScale = obj_.transform.localScale.x;
        modelData.scale = ((float)param[1] * fScale);	// 캐릭터의 크기 설정
        modelData.scale *= 0.38F;

        obj_.transform.localPosition = (Vector3)param[0];

        // 조작 제한.
        if (playerController != null)
            playerController.enabled = false;
        if (aiCharacter != null)
            aiCharacter.enabled = false;
        if (navMeshAgent != null)
            navMeshAgent.enabled = false;
        if (characterController != null)
            characterController.enabled = false;

        char_.UID = uid;
        char_.Name = name;
        // Convert.ToInt32 throws if tableName is not a numeric string.
        char_.tableID = System.Convert.ToInt32(tableName);
        char_.lobbyState = Character.LobbyState.Type_Stay;

        Quaternion rotation_ = Quaternion.identity;
        rotation_.eulerAngles = new Vector3(0.0f, m_EulerAngles, 0.0f);

        char_.transform.rotation = rotation_;
        // Kept inactive until UpdateArenaMatch reveals the whole team.
        obj_.SetActive(false);
        createEnemyCharacterList.Add(obj_);

        // Releases the wait loop in SetEnemyTeamCharacter.
        isCreateComplete = true;
    }

    void OnDestroy()
    {
        enemyPos = null;
        uiArenaMatchInfo = null;
        progressLb = null;
        createEnemyCharacterList = null;
    }
}
