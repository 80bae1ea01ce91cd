/*
 * Shows the result of a draw. A single code plays an effect sequence with the loaded character
 * model or the item icon, while several codes hand off to a bundle frame of cards. Both OpenFrame
 * overloads copy the codes and announce high-grade results to chat first. SetResult holds
 * isLoadComplete false during its sequence, so the OK and More buttons are ignored until it ends.
 * Effects and the character model are kept in fields so DestroyEffect can remove them before each
 * new result and on close, and DefaultInit or ShopInit set which buttons are shown.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UIResultFrame : MonoBehaviour
{
    /// <summary>
    /// Slots in commonEffectGroup. GetEffect also uses these values as slots in backEffectGroup.
    /// </summary>
    private enum TypeIndex
    {
        Type_None = -1,

        Type_Character = 0,
        Type_Gear = 1,
        Type_Title = 2,
        Type_Character_Back = 3,
        Type_Gear_Back = 4,
        Type_Character_Grade_High = 5,

        Type_End,
    }

    /// <summary>
    /// Slots in position: the character's spot, then the OK button's spot with More shown and its
    /// spot without More.
    /// </summary>
    private enum PositionIndex
    {
        Type_None = -1,

        Type_Character = 0,
        Type_OnMore = 1,
        Type_OffMore = 2,

        Type_End,
    }


    public GameObject tweenGroup;

    public UILabel titleLb;

    public GameObject gearInfoGroup;
    public UIGearIcon uiGearIcon;

    public GameObject characterInfoGroup;
    public UICharacterIcon uiCharacterIcon;

    public GameObject buttonGroup;

    public GameObject okBtn;
    public UILabel okBtnLb;

    public GameObject moreBtn;
    public UILabel moreBtnLb;

    public GameObject[] commonEffectGroup;
    public GameObject[] backEffectGroup;

    public GameObject resultBundleObj;

    private UIResultBundleFrame uiResultBundleFrame;

    public Vector3[] position;

    private CharacterTableManager.CTable resultCharacterTable = new CharacterTableManager.CTable();
    private Character character;

    private GameObject titleEffect;
    private GameObject bgEffect;
    private GameObject bombEffect;
    private GameObject backEffect;
    
    private bool isCharacterLoadComplete = false;
    /// <summary>
    /// Starts true so the buttons work until a SetResult sequence begins.
    /// </summary>
    private bool isLoadComplete = true;
    
    /// <summary>
    /// Copy of the codes being shown, which is also passed to the bundle frame.
    /// </summary>
    private List<int> codeList = new List<int>();

	private void Update()
	{
        if (character != null)
        {
            // Pins the model to the character slot every frame.
            character.gameObject.transform.localPosition = position[0];
        }
	}

    public void OpenFrame(List<int> resultCodeList)
    {
        gameObject.SetActive(true);

        codeList.Clear();
        codeList.AddRange(resultCodeList);

        SendMessage();

        // Anything other than exactly one code, an empty list included, goes to the bundle frame.
        if (resultCodeList.Count.Equals(1))
        {
            // 1개
            StartCoroutine("SetResult", resultCodeList[0]);
        }
        else
        {
            OpenResultBundleFrame();
        }

    }

    public void OpenFrame(int resultCode)
    {
        gameObject.SetActive(true);

        codeList.Clear();
        codeList.Add(resultCode);

        SendMessage();

        StartCoroutine("SetResult", resultCode);
    }

    public void CloseFrame()
    {
        DestroyEffect();

        if (uiResultBundleFrame != null)
        {
            uiResultBundleFrame.CloseFrame();
        }

        gameObject.SetActive(false);
    }

    private void SendMessage()
    {
        for (int i = 0; i < codeList.Count; i++)
        {
            CharacterTableManager.CTable characterTable;
            ItemTableManager.STable itemTable;

            if (CharacterTableManager.Instance.FindTable(codeList[i], out characterTable))
            {
                // Only results of grade 5 and above are announced; codes in neither table are
                // ignored.
                if (characterTable.grade >= 5)
                {
                    ChatManager.Instance.SendGetItem(characterTable.id);
                }
            }
            else if (ItemTableManager.Instance.FindTable(codeList[i], out itemTable))
            {
                if (itemTable.grade >= 5)
                {
                    ChatManager.Instance.SendGetItem(itemTable.id);
                }
            }
        }
    }

    IEnumerator SetResult(int resultCode)
    {
        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString(1118028);
        }

        DestroyEffect();

        // Blocks the OK and More buttons until the sequence below finishes.
        isLoadComplete = false;

        tweenGroup.SetActive(false);

        characterInfoGroup.SetActive(false);
        gearInfoGroup.SetActive(false);

        // The table found here is kept in the field, where the load callback reads its scale.
        if(CharacterTableManager.Instance.FindTable(resultCode, out resultCharacterTable))
        {
            if (LobbySceneScriptManager.Instance.m_ResultEvent != null)
            {
                LobbySceneScriptManager.Instance.m_ResultEvent.SetBotGroup(true, resultCharacterTable.type);
            }

            bgEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, commonEffectGroup[(int)TypeIndex.Type_Character_Back], true);
            bgEffect.transform.localPosition = commonEffectGroup[(int)TypeIndex.Type_Character_Back].transform.localPosition;

            isCharacterLoadComplete = false;

            Magi.LoadAssetbundle.LoadPrefabComplateCB loadCB = LoadCharacterCompleteCB;

            // The model loads through the callback, and the loop below polls its flag about once a
            // frame. A failed load also sets the flag, leaving character null.
            CharacterManager.Instance.LoadFromTable(resultCharacterTable.id, System.Guid.NewGuid(), string.Empty, loadCB);

            while (!isCharacterLoadComplete)
            {
                yield return new WaitForSeconds(Time.deltaTime);
            }

            characterInfoGroup.SetActive(true);

            uiCharacterIcon.SetItem(resultCharacterTable, 1);
            // Places the attribute sprite to the left of the name: a name 100 wide gives x = -(50
            // + 26) = -76.
            uiCharacterIcon.m_Attribute_Sp.transform.localPosition = new Vector3(-(uiCharacterIcon.m_Name_Lb.localSize.x * 0.5f + 26), uiCharacterIcon.m_Attribute_Sp.transform.localPosition.y, 0.0f);

            // Grades above 4 get the high-grade burst, so grade 5 gives effectIndex 5.
            int effectIndex = resultCharacterTable.grade > 4 ? (int)TypeIndex.Type_Character_Grade_High : (int)TypeIndex.Type_Character;

            bombEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, commonEffectGroup[effectIndex], true);
            bombEffect.transform.localPosition = commonEffectGroup[effectIndex].transform.localPosition;

            // The type-specific effect and the model appear 1.55 s after the burst.
            yield return new WaitForSeconds(1.55f);

            GameObject tempEffectObj = GetEffect(resultCharacterTable.type);

            backEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, tempEffectObj, true);
            backEffect.transform.localPosition = tempEffectObj.transform.localPosition;

            if (character != null)
            {
                character.SetActive(true);
                character.SetStateSummon();
            }
        }
        else
        {
            if (LobbySceneScriptManager.Instance.m_ResultEvent != null)
            {
                LobbySceneScriptManager.Instance.m_ResultEvent.SetBotGroup(false, CharacterType.MAGIC);
            }

            ItemTableManager.STable itemTable;

            // A code found in neither table skips to the end, showing only the panel and the title
            // effect.
            if(ItemTableManager.Instance.FindTable(resultCode, out itemTable))
            {
                bgEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, commonEffectGroup[(int)TypeIndex.Type_Gear_Back], true);
                bgEffect.transform.localPosition = commonEffectGroup[(int)TypeIndex.Type_Gear_Back].transform.localPosition;

                gearInfoGroup.SetActive(true);
                // The gear icon is hidden during the burst and shown once the delay ends.
                uiGearIcon.gameObject.SetActive(false);

                bombEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, commonEffectGroup[(int)TypeIndex.Type_Gear], true);
                bombEffect.transform.localPosition = commonEffectGroup[(int)TypeIndex.Type_Gear].transform.localPosition;

                yield return new WaitForSeconds(1.55f);

                GameObject tempEffectObj = GetEffect(itemTable.type);

                backEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, tempEffectObj, true);
                backEffect.transform.localPosition = tempEffectObj.transform.localPosition;

                uiGearIcon.gameObject.SetActive(true);
                
                uiGearIcon.SetItem(itemTable);
            }
        }

        tweenGroup.SetActive(true);

        titleEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, commonEffectGroup[(int)TypeIndex.Type_Title], true);
        titleEffect.transform.localPosition = commonEffectGroup[(int)TypeIndex.Type_Title].transform.localPosition;

        // The buttons accept input again only after the title effect is placed.
        isLoadComplete = true;
    }

    /// <summary>
    /// Hides the single-result groups and the buttons, then opens the bundle frame. The frame is
    /// created as a child from resultBundleObj on first use and reused after that; without that
    /// prefab no cards are shown.
    /// </summary>
    public void OpenResultBundleFrame()
    {
        DestroyEffect();

        if (LobbySceneScriptManager.Instance.m_ResultEvent != null)
        {
            LobbySceneScriptManager.Instance.m_ResultEvent.SetBotGroup(false, CharacterType.MAGIC);
        }

        gearInfoGroup.SetActive(false);
        characterInfoGroup.SetActive(false);
        buttonGroup.SetActive(false);

        // Bundle results use the gear background.
        bgEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, commonEffectGroup[(int)TypeIndex.Type_Gear_Back], true);
        bgEffect.transform.localPosition = commonEffectGroup[(int)TypeIndex.Type_Gear_Back].transform.localPosition;

        if (uiResultBundleFrame == null)
        {
            if (resultBundleObj != null)
            {
                GameObject bundleFrame = NGUITools.AddChild(gameObject, resultBundleObj);

                uiResultBundleFrame = bundleFrame.GetComponent<UIResultBundleFrame>();

                uiResultBundleFrame.OpenFrame(codeList);
            }
        }
        else
        {
            uiResultBundleFrame.OpenFrame(codeList);
        }

        titleEffect = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, commonEffectGroup[(int)TypeIndex.Type_Title], true);
        titleEffect.transform.localPosition = commonEffectGroup[(int)TypeIndex.Type_Title].transform.localPosition;
    }
    
    public void OnMoreBtn()
    {
        if (!isLoadComplete)
        {
            return;
        }

        DestroyEffect();

        // During the tutorial, a pending select event that is not marked ignore grants the
        // tutorial characters and shows them through the shop's buy response instead of buying. An
        // ignored event is only cleared.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            // This initial value is replaced by the out argument.
            bool isTutorialIgnore = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialIgnore))
            {
                if (!isTutorialIgnore)
                {
                    // 튜토리얼 종료처리
                    TutorialManager.Instance.ClearSelectEventSequence();

                    // 튜토리얼 캐릭터 지급
                    List<RewardKeyPair> charGainList = new List<RewardKeyPair>();
                    TutorialAddIn.Instance.TutorialGain(TutorialManager.Instance.GetCurrentEventSequence, out charGainList);

                    // 결과창 오픈 처리
                    List<int> resultCodeList = new List<int>();
                    for (int i = 0; i < charGainList.Count; i++)
                    {
                        resultCodeList.Add(charGainList[i].code);
                    }

                    // Returns early so no real purchase is sent.
                    LobbySceneScriptManager.Instance.m_ShopEvent.RespBuyCharacter(resultCodeList);

                    return;
                }
                else
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                }
            }
        }

        // Closes any open bundle before asking the shop to buy the current item again.
        if (uiResultBundleFrame != null)
        {
            uiResultBundleFrame.CloseFrame();
        }

        ShopManager.Instance.SendShopBuy(LobbySceneScriptManager.Instance.m_ShopEvent.GetCurrentShopInfo);
    }

    public void OnOkBtn()
    {
        if (!isLoadComplete)
        {
            return;
        }

        // Same tutorial check as OnMoreBtn; a pending event that is not ignored also removes the
        // model before the result closes.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isTutorialIgnore = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isTutorialIgnore))
            {
                if (!isTutorialIgnore)
                {
                    // 튜토리얼 종료처리
                    TutorialManager.Instance.ClearSelectEventSequence();

                    if (character != null)
                    {
                        Destroy(character.gameObject);
                    }

                    LobbySceneScriptManager.Instance.m_ResultEvent.CloseFrame();

                    return;
                }
                else
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                }
            }
        }

        LobbySceneScriptManager.Instance.m_ResultEvent.CloseFrame();
    }

    public void DefaultInit()
    {
        okBtnLb.text = MagiStringUtil.GetString(1118018);

        okBtn.SetActive(true);
        // Without More, OK sits at the Type_OffMore slot.
        okBtn.transform.localPosition = position[(int)PositionIndex.Type_OffMore];
        moreBtn.SetActive(false);

        buttonGroup.SetActive(true);
    }

    public void ShopInit()
    {
        okBtnLb.text = MagiStringUtil.GetString(1118018);
        moreBtnLb.text = MagiStringUtil.GetString(1102621);
        
        // More is shown only when the shop allows another purchase of the current item, and OK
        // moves to the slot for that layout.
        bool isShow = ShopManager.Instance.CheckMoreBuyPossible(LobbySceneScriptManager.Instance.m_ShopEvent.GetCurrentShopInfo);
        
        okBtn.SetActive(true);
        okBtn.transform.localPosition = position[(int)(isShow ? PositionIndex.Type_OnMore : PositionIndex.Type_OffMore)];
        moreBtn.SetActive(isShow);

        buttonGroup.SetActive(true);
    }

    /// <summary>
    /// Destroys every spawned effect and the model; Unity carries out these destructions at the end
    /// of the frame.
    /// </summary>
    private void DestroyEffect()
    {
        if (titleEffect != null)
        {
            Destroy(titleEffect);
        }

        if (bgEffect != null)
        {
            Destroy(bgEffect);
        }

        if (bombEffect != null)
        {
            Destroy(bombEffect);
        }

        if (backEffect != null)
        {
            Destroy(backEffect);
        }

        if (character != null)
        {
            Destroy(character.gameObject);
        }
    }

    private void LoadCharacterCompleteCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
    {
        // A failed load still sets the flag so SetResult stops waiting, with no model to show.
        if (go == null)
        {
            character = null;
            isCharacterLoadComplete = true;
            return;
        }

        GameObject characterObj = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, go, true);
        // Scale is multiplied by 360, and the model scale below builds on it: table scale 1 on a
        // prefab of scale 1 gives 1 × 360 × 0.38 = 136.8.
        characterObj.transform.localScale *= 360;
                
        character = characterObj.GetComponent<Character>();
        Model model = characterObj.GetComponent<Model>();
        PlayerController playerController = characterObj.GetComponent<PlayerController>();
        AICharacter aiCharacter = characterObj.GetComponent<AICharacter>();
        NavMeshAgent agent = characterObj.GetComponent<NavMeshAgent>();
        
        float localCharacterLocalScale = characterObj.transform.localScale.x;

        model.scale = resultCharacterTable.scale * localCharacterLocalScale * 0.38f;

        // Movement, AI and navigation components are turned off when present; each one is
        // optional.
        if (playerController != null)
        {
            playerController.enabled = false;
        }
        if (aiCharacter != null)
        {
            aiCharacter.enabled = false;
        }
        if (agent != null)
        {
            agent.enabled = false;
        }

        character.UID = uid;
        character.Name = name;
        // The table name is parsed as the table ID; Convert.ToInt32 throws on a non-numeric name.
        character.tableID = System.Convert.ToInt32(tableName);

        character.lobbyState = Character.LobbyState.Type_Summon;

        Quaternion qua = Quaternion.identity;
        qua.eulerAngles = new Vector3(0, 180, 0);
        character.transform.rotation = qua;

        // Kept hidden until SetResult activates it after the burst delay.
        character.SetActive(false);

        isCharacterLoadComplete = true;
    }

    /// <summary>
    /// Picks the background effect by character type, using TypeIndex values as slots: POWER gives
    /// 0, SPEED 1 and MAGIC 2, and other types return null.
    /// </summary>
    private GameObject GetEffect(CharacterType type)
    {
        switch (type)
        {
            case CharacterType.POWER:
                return backEffectGroup[(int)TypeIndex.Type_Character];

            case CharacterType.SPEED:
                return backEffectGroup[(int)TypeIndex.Type_Gear];
            
            case CharacterType.MAGIC:
                return backEffectGroup[(int)TypeIndex.Type_Title];

            default:
                return null;
        }
    }

    /// <summary>
    /// Same lookup for item types: Light gives 4, Fire 0, Wind 5, Dark 3, Earth 1 and Water 2, and
    /// other types return null.
    /// </summary>
    private GameObject GetEffect(ItemTableManager.ItemType type)
    {
        switch (type)
        {
            case ItemTableManager.ItemType.Type_Light:
                return backEffectGroup[(int)TypeIndex.Type_Gear_Back];

            case ItemTableManager.ItemType.Type_Fire:
                return backEffectGroup[(int)TypeIndex.Type_Character];
                
            case ItemTableManager.ItemType.Type_Wind:
                return backEffectGroup[(int)TypeIndex.Type_Character_Grade_High];

            case ItemTableManager.ItemType.Type_Dark:
                return backEffectGroup[(int)TypeIndex.Type_Character_Back];

            case ItemTableManager.ItemType.Type_Earth:
                return backEffectGroup[(int)TypeIndex.Type_Gear];

            case ItemTableManager.ItemType.Type_Water:
                return backEffectGroup[(int)TypeIndex.Type_Title];

            default:
                return null;
        }
    }



	void OnDestroy()
	{
        tweenGroup = null;
        titleLb = null;
        gearInfoGroup = null;
        uiGearIcon = null;
        characterInfoGroup = null;
        uiCharacterIcon = null;
        buttonGroup = null;
        okBtn = null;
        okBtnLb = null;
        moreBtn = null;
        moreBtnLb = null;
        commonEffectGroup = null;
        backEffectGroup = null;
        resultBundleObj = null;
        uiResultBundleFrame = null;
        position = null;
        resultCharacterTable = null;
        character = null;
        titleEffect = null;
        bgEffect = null;
        bombEffect = null;
        backEffect = null;
        codeList = null;

	}

}
