/*
 * Shows one top ranker's team. OpenFrame fills the ranker's name, level, points and tier icon and
 * stores the character table codes and per-character IDs. It then loads the team models one at a
 * time through SetTeamCharacter and LoadCharacterCompleteCB and hooks click listeners on
 * characterSlots. The first click on a slot requests that character's details from the server and
 * remembers its ID in saveIdList; a later click opens the detail view with the ID's position in
 * that list. CloseFrame and SetActive(false) tear the models and listeners down, and
 * SetActive(true) rebuilds them from the stored arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaRankerTeamInfo : MonoBehaviour
{
    /// <summary>
    /// Slot positions; entry i places the i-th team model, so it needs at least as many entries as
    /// codeArray.
    /// </summary>
    public Vector3[] CharacterPosition;
    /// <summary>
    /// Click targets, matched to team members by index and by GameObject name in OnClickCharacter.
    /// </summary>
    public UIEventListener[] characterSlots;

    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel pointLabel;
    public UISprite rankSprite;

    public UIButton prevButton;
    public UIButton homeButton;

    public UILabel clickLabel;

    /// <summary>
    /// Character table codes, one per team member, in slot order.
    /// </summary>
    int[]	codeArray;
	/// <summary>
	/// Per-character IDs sent with the detail request; index i belongs to the same member as
	/// codeArray[i].
	/// </summary>
	int[]	idArray;
    ClientDataManager.Arena_Ranker_Info userInfo;

    /// <summary>
    /// IDs whose detail request has been sent, in request order; an ID's position here is the index
    /// passed to OpenTeamDetailInfo.
    /// </summary>
    List<int> saveIdList = new List<int>();
	/// <summary>
	/// Created models in load order; a failed load adds null so index i still matches slot i.
	/// </summary>
	List<GameObject>	CharacterObjectList = new List<GameObject>();

	float m_EulerAngles = 180F;
	/// <summary>
	/// Handshake flag: SetTeamCharacter clears it and waits on it, and LoadCharacterCompleteCB sets
	/// it.
	/// </summary>
	bool	isCreateComplete = false;


    void OnDestroy()
    {
        nameLabel = null;
        levelLabel = null;
        pointLabel = null;
        rankSprite = null;

        prevButton = null;
        homeButton = null;

        // Destroys the spawned models before dropping the list.
        if (CharacterObjectList != null)
        {
            DestroyCharacter();
            CharacterObjectList = null;
        }

        if (characterSlots != null)
        {
            for (int i = 0; i < characterSlots.Length; i++)
                characterSlots[i] = null;
            characterSlots = null;
        }

        saveIdList.Clear();
        saveIdList = null;
    }

	// Frame.
	public void OpenFrame(ClientDataManager.Arena_Ranker_Info userInfo, int[] codeArray, int[] idArray)
	{
		if (gameObject.activeSelf == false)
			gameObject.SetActive(true);



		LobbySceneScriptManager.Instance.m_MainBarEvent.CloseMainBar();

        EventDelegate.Add(prevButton.onClick, new EventDelegate.Callback(OnClickBackButton));
        EventDelegate.Add(homeButton.onClick, new EventDelegate.Callback(OnClickHomeButton));

        nameLabel.text = userInfo.wszNickName;
        levelLabel.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", userInfo.nAccountLevel.ToString());
        pointLabel.text = MagiStringUtil.GetReplaceString(1112061, "#@Value@#", string.Format("{0:n0}", userInfo.nArenaPoint));
        clickLabel.text = MagiStringUtil.GetString(1120074);


        // Sprite Icon.
        PvpTierTableManager.STable pvpTier_Table;
        if (PvpTierTableManager.Instance.FindPvpTierTable_Point(userInfo.nArenaPoint, out pvpTier_Table) == false)
            return;

        rankSprite.spriteName = pvpTier_Table.szIconName;

        this.userInfo = userInfo;
        this.codeArray = codeArray;
		this.idArray = idArray;

		CreateCharacters();
		InitListener();
        // Detail requests are remembered per ranker, so the cache is cleared each time a ranker is
        // opened.
        saveIdList.Clear();
	}

    // Close Frame.
	public void CloseFrame()
	{
        LobbySceneScriptManager.Instance.m_MainBarEvent.OpenMainBar(true, ItemType.Type_None);

		DestroyCharacter();
		ReleaseListener();
		gameObject.SetActive(false);
	}

    void OnClickBackButton()
    {
        if (TutorialManager.Instance.CheckTutorialProgress &&
            TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();

        CloseFrame();
        // Returns to the arena screen after this frame has closed.
        LobbySceneScriptManager.Instance.m_ArenaEvent.SetActive(true);
    }

    void OnClickHomeButton()
    {
        if (TutorialManager.Instance.CheckTutorialProgress &&
            TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();

        // The close, the lobby reopen and the panel reset run only when the camera fade calls this
        // delegate back.
        System.Action FadeEvnet_ = delegate ()
        {
            CloseFrame();
            LobbySceneScriptManager.Instance.OpenLobbyManager();

            ClientDataManager.Instance.AllReset_PrevPanel_Value();
        };

        LobbySceneScriptManager.Instance.SetCameraFade(FadeEvnet_);
    }

    // Character.
    void CreateCharacters()
	{
		// Models from an earlier open are removed first, so the list starts empty and its indexes
		// line up with the slots again.
		if (CharacterObjectList != null && CharacterObjectList.Count != 0)
			DestroyCharacter();

        // Table Search.
        CharacterTableManager.CTable[] characterTable = new CharacterTableManager.CTable[codeArray.Length];
		for (int i = 0; i < codeArray.Length; i++)
		{
			// A missing code is only logged.
			if (CharacterTableManager.Instance.FindTable(codeArray[i], out characterTable[i]) == false)
			{
				MagiDebug.Log("character not found.-" + codeArray[i]);
			}
		}
		
		StartCoroutine(SetTeamCharacter(characterTable));
	}

	IEnumerator SetTeamCharacter(CharacterTableManager.CTable[] characterTables)
	{
		// Loads one model at a time; the next load starts only after the callback has fired, which
		// keeps CharacterObjectList in slot order.
		for (int i = 0; i < characterTables.Length; i++)
		{
			Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadCharacterCompleteCB);
			isCreateComplete = false;

			CharacterManager.Instance.LoadFromTable(
				characterTables[i].id,
				System.Guid.NewGuid(),
				string.Empty,
				loadComplateCB,
				new object[] { CharacterPosition[i], characterTables[i].scale } );
			
			while (isCreateComplete == false)
				yield return null;
		}

		// Short pause before all models are revealed together.
		yield return new WaitForSeconds(0.1F);
		for (int i = 0; i < characterTables.Length; i++)
			if (CharacterObjectList[i] != null)
				CharacterObjectList[i].SetActive(true);
	}

	void DestroyCharacter()
	{
        if (CharacterObjectList == null)
            return;

		for (int i = 0; i < CharacterObjectList.Count; i++)
		{
			Destroy(CharacterObjectList[i]);
			CharacterObjectList[i] = null;
		}
		CharacterObjectList.Clear();
	}

	// Load Complet CB.
	void LoadCharacterCompleteCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		// A failed load records a null slot and still releases the waiting coroutine.
		if (go == null)
		{
			CharacterObjectList.Add(null);
			isCreateComplete = true;
			return;
		}

		GameObject obj_ = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, go, true);

		// Scale example: a prefab local scale of 1 and a table scale of 0.5 give a local scale of
		// 360 and a model scale of 0.5 × 360 × 0.38 = 68.4.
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
        // Half a turn about the vertical axis.
        rotation_.eulerAngles = new Vector3(0.0f, m_EulerAngles, 0.0f);

        char_.transform.rotation = rotation_;

        // Hidden until SetTeamCharacter reveals the whole team.
        obj_.SetActive(false);
		CharacterObjectList.Add(obj_);
		isCreateComplete = true;
	}


    // On / Off.
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
        // Turning on rebuilds the models from the stored codeArray and hooks the slot listeners
        // again; turning off destroys the models and unhooks the listeners.
        if (flag)
        {
            CreateCharacters();
            InitListener();
        }
        else
        {
            DestroyCharacter();
            ReleaseListener();
        }
    }

    void InitListener()
    {
        // Uses +=, so each call adds one more handler per slot; the -= in ReleaseListener removes
        // one.
        for (int i = 0; i < characterSlots.Length; i++)
            characterSlots[i].onClick += OnClickCharacter;
    }

    void ReleaseListener()
    {
        for (int i = 0; i < characterSlots.Length; i++)
            characterSlots[i].onClick -= OnClickCharacter;
    }

    void OnClickCharacter(GameObject obj)
    {
        // Loops up to the number of created models and acts on the slot whose GameObject name
        // matches the clicked object; slot i maps to idArray[i].
        for (int i = 0; i < CharacterObjectList.Count; i++)
        {
            if (obj.name != characterSlots[i].gameObject.name)
                continue;

            int saveIdIndex = GetSaveIdIndex(idArray[i]);
            if (saveIdIndex == -1)
            {
                // While another lobby request is pending, the click is dropped and the ID is not
                // recorded, so the next click tries again.
                if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
                    return;

                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendArenaRankerDetailInfo(userInfo.accID, idArray[i]);
                // The ID is recorded right after sending, so a second click opens the details
                // instead of requesting them again.
                saveIdList.Add(idArray[i]);
            }
            else                
                LobbySceneScriptManager.Instance.m_ArenaEvent.OpenTeamDetailInfo(saveIdIndex);
        }
    }

    /// <summary>
    /// Linear search over saveIdList; returns -1 when the ID has not been requested yet.
    /// </summary>
    int GetSaveIdIndex(int id)
    {
        for (int i = 0; i < saveIdList.Count; i++)
        {
            if (id == saveIdList[i])
                return i;
        }

        return -1;
    }
}
