/*
 * Fills a character's gear panel: one icon slot per gear type, a count of equipped gear against a
 * level-based limit, lock marks on empty slots, an animated battle-power figure and set-effect
 * option rows. SetFrame is the entry point; SetEquipGearInfo clears every slot, fills slots from
 * the character's equipped gear list, and then calls SetBattlePower and SetEffect in that order.
 * Set-effect glow objects come from a prefab that is loaded asynchronously from Awake and indexed
 * by child name in setEffectGroup, so pairs found before that load finishes light nothing. The
 * equip-limit help popup is also loaded on first use and then reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGearInfo : MonoBehaviour
{
    public GameObject gearSelectGlow;
    /// <summary>
    /// Each token pairs a slot object with a gear type, an icon created under it in Awake and a
    /// lock object; every other method finds a slot by scanning this array for a matching type or
    /// object.
    /// </summary>
    public UIGearToken[] gearTokenGroup;

    public UILabel equipLimitTextLb;
    public GameObject gearIcon;
    public GameObject gearEquipEffect;

    public UILabel battlePowerValueLb;
    public UILabel setEffectTitleLb;
    public UILabel setEffectDisableLb;
    public UIGearOptionInfo[] setEffectOptionGroup;

    private GameObject setEffectObj;
    /// <summary>
    /// Keys are the child names of the loaded set-effect prefab; SetEffect looks them up by the sum
    /// of two item type values, and ClearGearTokenGroup hides every entry.
    /// </summary>
    private Dictionary<string, GameObject> setEffectGroup = new Dictionary<string, GameObject>();

    /// <summary>
    /// Holds the last computed value so the next refresh can animate from it.
    /// </summary>
    private int battlePower;

    void Awake()
    {
        // Title Text 설정.
        if (setEffectTitleLb != null)
        {
            setEffectTitleLb.text = MagiStringUtil.GetString((int)MagiCentralString.SetEffect_Title_Desc);
        }

        if (setEffectDisableLb != null)
        {
            setEffectDisableLb.text = MagiStringUtil.GetString((int)MagiCentralString.SetEffect_Disable_Desc_1);
        }

        // Gear Icon 생성.
        GameObject createIconObj = null;
        // Every slot gets its own icon instance and starts with both icon and lock hidden; later
        // code shows a slot only by filling its icon.
        for (int i = 0; i < gearTokenGroup.Length; ++i)
        {
            createIconObj = NGUITools.AddChild(gearTokenGroup[i].obj, gearIcon);
            gearTokenGroup[i].uiGearIcon = createIconObj.GetComponent<UIGearIcon>();
            gearTokenGroup[i].uiGearIcon.gameObject.SetActive(false);
            gearTokenGroup[i].lockObj.SetActive(false);
        }

        // Set effect Group
        // load되지 않았을 경우에만 load
        if (setEffectObj == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB cb = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadSetEffectGroupCompleteCB);
            // The group arrives later in LoadSetEffectGroupCompleteCB; until then setEffectObj
            // stays null and SetEffectActive does nothing.
            PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_etc/SetEffect_Group".ToLower(), System.Guid.Empty, cb);
        }

        SetSelectGlow(false);
    }

    /// <summary>
    /// info에 해당하는 데이터 셋팅
    /// </summary>
    /// <param name="info"></param>
    /// <param name="isRefresh"></param>
    public void SetFrame(ClientDataManager.Mon_Info info, bool isRefresh = false)
    {
        // gears 셋팅
        SetEquipGearInfo(info, isRefresh);
    }

    /// <summary>
    /// 프레임 닫기
    /// </summary>
    public void CloseFrame()
    {
        // Hides icons, locks and set glows but leaves battlePower, so the next refresh still
        // animates from the last shown value.
        ClearGearTokenGroup();
        SetSelectGlow(false);
    }

    /// <summary>
    /// Set effect 애니메이션 set effect 폴더 전체를 on off
    /// </summary>
    /// <param name="isSwitch"></param>
    public void SetEffectActive(bool isSwitch)
    {
        if (setEffectObj != null)
        {
            setEffectObj.SetActive(isSwitch);
        }
    }

    /// <summary>
    /// Gear Icon 클릭
    /// </summary>
    /// <param name="obj"></param>
    public void OnItemClick(GameObject obj)
    {
        // If no token's object equals obj, groupIndex stays 0 and the checks below run against the
        // first slot.
        int groupIndex = 0;
        for (int i = 0; i < gearTokenGroup.Length; ++i)
        {
            if (gearTokenGroup[i].obj.Equals(obj))
            {
                groupIndex = i;
                break;
            }
        }

        if (gearTokenGroup[groupIndex].uiGearIcon.gameObject.activeSelf == false)
        {
            return;
        }

        // An item ID of 0 marks an empty gear record, so no detail frame opens.
        if (gearTokenGroup[groupIndex].uiGearIcon.GearItemInfo.itemID.Equals(0))
        {
            return;
        }

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiCharacterInfoFrame
                            .uiGearManageInfo.OpenGearDetailFrame(
                            gearTokenGroup[groupIndex].uiGearIcon.GearItemInfo, UIGearManageFrame.DetailFrameIndex.Type_EquipGear);
    }

    /// <summary>
    /// 장착 기어 제한 물음표 버튼 클릭
    /// </summary>
    public void OnEquipLimitQestion()
    {
        // The popup is created once by the load callback and stored on the character manager;
        // later clicks only reopen it.
        if (LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB cb = new Magi.LoadAssetbundle.LoadPrefabComplateCB(this.LoadTextPopupPanelCompleteCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_character_gear/Gear_Equip_Limit_Frame".ToLower(), System.Guid.Empty, cb);
        }
        else
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame.OpenFrame();
        }
    }

    /// <summary>
    /// 기어 선택 glow를 해당 기어 아이템으로 이동
    /// </summary>
    /// <param name="isSwitch"></param>
    /// <param name="type"></param>
    public void SetSelectGlow(bool isSwitch, ItemTableManager.ItemType type)
    {
        // When no slot has the given type, the glow keeps its previous position but is still
        // switched on or off.
        for (int i = 0; i < gearTokenGroup.Length; ++i)
        {
            if (gearTokenGroup[i].type.Equals(type))
            {
                gearSelectGlow.transform.localPosition =
                                        gearTokenGroup[i].obj.transform.localPosition;
                break;
            }
        }

        gearSelectGlow.SetActive(isSwitch);
    }

    /// <summary>
    /// 기어 선택 glow 만 on off 역할
    /// </summary>
    /// <param name="isSwitch"></param>
    public void SetSelectGlow(bool isSwitch)
    {
        gearSelectGlow.SetActive(isSwitch);
    }

    /// <summary>
    /// Gear를 장착 할 경우에 특정 기어 아이템을 흔들어 주는 역할
    /// </summary>
    /// <param name="info"></param>
    public void StartGearSlotTween(ClientDataManager.Gear_Info info)
    {
        for (int i = 0; i < gearTokenGroup.Length; ++i)
        {
            if (gearTokenGroup[i].type.Equals(info.itemType))
            {
                gearTokenGroup[i].uiGearIcon.SetItem(info);
                // Started by name, so StopCoroutine("StartTween") can stop it.
                StartCoroutine("StartTween", gearTokenGroup[i].obj);
                break;
            }
        }
    }

    /// <summary>
    /// 기어 변경 지연 작업
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    IEnumerator StartTween(GameObject obj)
    {
        TweenScale tweenScale = obj.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();

        // The effect is parented to the scene root rather than the slot, with the template's scale
        // and the slot's world position.
        GameObject createEffect = Instantiate(gearEquipEffect) as GameObject;
        createEffect.transform.parent = LobbySceneScriptManager.Instance.m_Root.transform;
        createEffect.transform.localScale = gearEquipEffect.transform.localScale;
        createEffect.transform.position = obj.transform.position;

        // local position에 문제가 생겨서 수동으로 Tween 조정
        yield return null;
        tweenScale.PlayForward();
    }

    /// <summary>
    /// 기어 변경 작업이 source에 의해 끊어졌을 수도 있으니 하나더 refresh 함수 호출
    /// </summary>
    public void GearTweenComplete()
    {
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();
    }

    /// <summary>
    /// 배틀 파워 셋팅
    /// </summary>
    /// <param name="info"></param>
    /// <param name="isRefresh"></param>
    private void SetBattlePower(ClientDataManager.Mon_Info info, bool isRefresh)
    {
        // An inactive panel keeps its old battlePower, so the next refresh animates from that
        // value.
        if (this.gameObject.activeSelf == false)
        {
            return;
        }

        CharacterTableManager.CTable tableInfo;
        if (CharacterTableManager.Instance.FindTable(info.nTableID, out tableInfo) == false)
        {
            return;
        }

        // Taken before battlePower is overwritten, so UpdateBattlePowerPoint can count from it.
        int oldBattlePower = battlePower;

        int equipHp, equipAttack, equipMAttack, equipDefense;
        int equipMDefense = 0;
        float option0Value, option1Value, option2Value, option3Value, option4Value, option5Value;
        float equipAvoidRate = 0.0f;

        // 기어 추가 스탯
        ClientDataManager.Instance.SetEquipGearAddValue(info.equipGearList,
                                                        out equipHp, out equipAttack,
                                                        out equipMAttack, out equipDefense, out equipMDefense,
                                                        out option0Value, out option1Value,
                                                        out option2Value, out option3Value, out option4Value, out option5Value,
                                                        out equipAvoidRate,
                                                        CharacterTeam.Type_Player);
        // 기본 스탯
        int hpValue = (int)(Content.GetMaxHP(info.nLevel + info.nPowerUpAddLevel, tableInfo, 0f, 0) ^ ClientDataManager.Instance.Encryption);
        int physicsAttackValue = (int)(Content.GetPhysicalAttack(info.nLevel + info.nPowerUpAddLevel, tableInfo, 0f, 0f) ^ ClientDataManager.Instance.Encryption);
        int magicAttackValue = (int)(Content.GetMagicAttack(info.nLevel + info.nPowerUpAddLevel, tableInfo, 0f, 0f) ^ ClientDataManager.Instance.Encryption);
        int physicsDefenseValue = (int)(Content.GetPhysicalDefense(info.nLevel + info.nPowerUpAddLevel, tableInfo, 0f, 0f) ^ ClientDataManager.Instance.Encryption);
        int magicDefenseValue = (int)(Content.GetMagicDefense(info.nLevel + info.nPowerUpAddLevel, tableInfo, 0f, 0f) ^ ClientDataManager.Instance.Encryption);
        float criticalRate = tableInfo.critical;
        float avoidRate = tableInfo.avoid;

        // Each stat is the gear's flat bonus plus the base stat times its option multiplier; for
        // example a physical attack of 200 with option1Value 0.1 and equipAttack 30 passes 30 + 20
        // = 50. Critical and avoid rates come from the character table alone.
        battlePower = Content.GetBattlePower(
                                equipAttack + (int)(physicsAttackValue * option1Value),
                                equipMAttack + (int)(magicAttackValue * option2Value),
                                equipDefense + (int)(physicsDefenseValue * option3Value),
                                equipMDefense + (int)(magicDefenseValue * option4Value),
                                equipHp + (int)(hpValue * option0Value),
                                criticalRate, avoidRate);

        // Only a refresh on an active panel animates; a first open writes the final number
        // straight away.
        if (isRefresh == true && gameObject.activeSelf == true)
        {
            StartCoroutine("UpdateBattlePowerPoint", oldBattlePower);
        }
        else
        {
            if (battlePowerValueLb != null)
            {
                battlePowerValueLb.text = MagiStringUtil.GetReplaceString(
                                                        (int)MagiCentralString.Battle_Power_Title, "#@Value@#",
                                                        string.Format("{0:n0}", battlePower));
            }
        }
    }

    /// <summary>
    /// 배틀 파워 수치 업데이트
    /// </summary>
    /// <param name="oldBattlePower"></param>
    /// <returns></returns>
    IEnumerator UpdateBattlePowerPoint(int oldBattlePower)
    {
        if ((battlePower - oldBattlePower).Equals(0))
        {
            if (battlePowerValueLb != null)
            {
                battlePowerValueLb.text = MagiStringUtil.GetReplaceString(
                                                        (int)MagiCentralString.Battle_Power_Title, "#@Value@#",
                                                        string.Format("{0:n0}", battlePower));
            }

            yield break;
        }

        // The count runs for about updateCloseTime seconds. For example, going from 1000 to 1200
        // adds 200 × deltaTime / 0.25 each frame, so at 60 fps each step is about 13.
        float currentValue = (float)oldBattlePower;
        int addValue = battlePower - oldBattlePower;
        float updateValue = 0.0f;
        float updateCloseTime = 0.25f;

        while (updateValue <= updateCloseTime)
        {
            currentValue += (addValue * Time.deltaTime) / updateCloseTime;

            if (battlePowerValueLb != null)
            {
                battlePowerValueLb.text = MagiStringUtil.GetReplaceString(
                                                        (int)MagiCentralString.Battle_Power_Title, "#@Value@#",
                                                        // float형으로 하면 수치가 조정되지 않았을 경우에 반짝임 버그가 발생함
                                                        // 이로 인하여 int로 캐스팅 한 후에 hp를 clamp
                                                        string.Format("{0:n0}", addValue < 0 ?
                                                                                Mathf.Clamp((int)currentValue, battlePower, currentValue) :
                                                                                Mathf.Clamp((int)currentValue, 0, battlePower)));
            }

            updateValue += Time.deltaTime;
            // Waits about one frame's time per step; the loop ends once the summed deltaTime
            // passes 0.25 seconds.
            yield return new WaitForSeconds(Time.deltaTime);
        }

        // Writes the exact total at the end, since the per-frame sums can stop short of or pass
        // the target.
        if (battlePowerValueLb != null)
        {
            battlePowerValueLb.text = MagiStringUtil.GetReplaceString(
                                                    (int)MagiCentralString.Battle_Power_Title, "#@Value@#",
                                                    string.Format("{0:n0}", battlePower));
        }
    }

    /// <summary>
    /// 세트 효과 셋팅
    /// </summary>
    /// <param name="info"></param>
    /// <param name="gearList"></param>
    /// <param name="isRefresh"></param>
    private void SetEffect(ClientDataManager.Mon_Info info, List<ClientDataManager.Gear_Info> gearList, bool isRefresh = false)
    {
        List<ItemSetEffectTableManager.STable> setValueList = null;
        // Rows are filled only when a set effect exists; option rows beyond the list's length, or
        // all rows when there is none, are hidden.
        bool isHaveSetEffect = ItemSetEffectTableManager.Instance.GetSetEffect(info, out setValueList);

        for (int i = 0; i < setEffectOptionGroup.Length; ++i)
        {
            if (isHaveSetEffect == true && setValueList.Count > i)
            {
                setEffectOptionGroup[i].SetValue(setValueList[i].setOption.option, setValueList[i].setOption.value);
            }
            else
            {
                setEffectOptionGroup[i].SetActive(false);
            }
        }

        // 세트부족 문구
        if (setEffectDisableLb != null)
        {
            setEffectDisableLb.gameObject.SetActive(!isHaveSetEffect);
        }

        // 세트 효과 별빛 애니메이션
        if (isRefresh == true && isHaveSetEffect == true)
        {
            // The extra glow is spawned only on a refresh, so opening the frame alone does not
            // play it.
            Magi.LoadAssetbundle.LoadPrefabComplateCB cb = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadSetEffectCompleteCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "effect/effect_ui_etc/sentence_01".ToLower(), System.Guid.Empty, cb);
        }

        string indexName = string.Empty;
        // Every unordered pair of equipped gear is checked once; a pair with the same itemShape
        // whose types CheckMatchSet accepts lights the child named after their type sum. For
        // example, types 2 and 5 give "7".
        for (int i = 0; i < gearList.Count; ++i)
        {
            for (int j = i + 1; j < gearList.Count; ++j)
            {
                if (gearList[i].itemShape.Equals(gearList[j].itemShape) &&
                    ItemSetEffectTableManager.Instance.CheckMatchSet(gearList[i].itemType, gearList[j].itemType))
                {
                    indexName = ((int)gearList[i].itemType + (int)gearList[j].itemType).ToString();

                    // 세트효과 모션 Set NULL 체크 시 인덱스 오버 및 지연작업 문제점 발생
                    if (this.setEffectGroup.ContainsKey(indexName) == true &&
                        this.setEffectGroup[indexName] != null)
                    {
                        this.setEffectGroup[indexName].SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// ui 마스터
    /// </summary>
    /// <param name="info"></param>
    /// <param name="isRefresh"></param>
    private void SetEquipGearInfo(ClientDataManager.Mon_Info info, bool isRefresh)
    {
        // 기어 초기화
        ClearGearTokenGroup();

        // 장착하는 기어 갯수
        int gearEquipLimit = Mathf.Clamp((1 + info.nLevel / 10), 1, ClientDataManager.Instance.ItemEquipMax);
        int equipCount = 0;

        // 기어 아이템 셋팅
        ClientDataManager.Gear_Info createGearInfo = null;
        UIGearIcon createIcon = null;

        List<ClientDataManager.Gear_Info> gearList = new List<ClientDataManager.Gear_Info>();
        for (int i = 0; i < info.equipGearList.Count; ++i)
        {
            // 해당하는 gear info를 가져옴
            if (ClientDataManager.Instance.FindGearInfo(info.equipGearList[i], out createGearInfo, info.team))
            {
                createIcon = GetGearIcon(createGearInfo.itemType);

                if (createIcon != null)
                {
                    createIcon.SetItem(createGearInfo);
                }

                gearList.Add(createGearInfo);
                ++equipCount;
            }
        }

        // 장착 기어 텍스트 (ex. 1/2 > 장착 기어 갯수 / 해당 레벨에서 장착 가능한 기어 갯수)
        if (equipLimitTextLb != null)
        {
            equipLimitTextLb.text = MagiStringUtil.GetReplaceString((int)MagiCentralString.Gear_Equip_Limit,
                                                                                "#@Value01@#", equipCount.ToString(),
                                                                                "#@Value02@#", gearEquipLimit.ToString());
        }

        // 장착 가능한 기어 갯수와 장착 되어있는 기어 갯수가 같을 경우 locked 표시
        if (equipCount.Equals(gearEquipLimit))
        {
            SetEquipMaxLock();
        }

        // 배틀 파워 셋팅
        SetBattlePower(info, isRefresh);

        // 세트 효과 셋팅
        SetEffect(info, gearList, isRefresh);
    }

    private void ClearGearTokenGroup()
    {
        for (int i = 0; i < gearTokenGroup.Length; ++i)
        {
            gearTokenGroup[i].uiGearIcon.gameObject.SetActive(false);
            gearTokenGroup[i].lockObj.SetActive(false);
        }

        // Entries can be null once their objects are destroyed, so each one is checked before it
        // is hidden.
        foreach (GameObject obj in setEffectGroup.Values)
        {
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 기어 장착이 최대 치인곳 까지 빈칸에 lock을 걸어 주는 역할
    /// </summary>
    private void SetEquipMaxLock()
    {
        for (int i = 0; i < gearTokenGroup.Length; ++i)
        {
            if (gearTokenGroup[i].uiGearIcon.gameObject.activeSelf == false)
            {
                gearTokenGroup[i].lockObj.SetActive(true);
            }
        }
    }

    private UIGearIcon GetGearIcon(ItemTableManager.ItemType type)
    {
        for (int i = 0; i < gearTokenGroup.Length; ++i)
        {
            if (gearTokenGroup[i].type.Equals(type))
            {
                return gearTokenGroup[i].uiGearIcon;
            }
        }

        return null;
    }

    #region Loda_Complate_CB
    /// <summary>
    /// 장착 제한 해금 Frame
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="o"></param>
    /// <param name="uid"></param>
    /// <param name="name"></param>
    /// <param name="param"></param>
    void LoadTextPopupPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        GameObject obj = Instantiate(o) as GameObject;
        obj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame = obj.GetComponent<UICommonTextPopup>();
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame.titleLb.text =
                                MagiStringUtil.GetString((int)MagiCentralString.Gear_Limit_Title);
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame.helpTextLb.text =
                                MagiStringUtil.GetString((int)MagiCentralString.Gear_Limit_Desc);
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame.okBtnLb.text =
                                MagiStringUtil.GetString((int)MagiCentralString.Msg_CloseButton);

        // i indexes textLbGroup across both loops, which together write 12 labels (indices 0 to
        // 11), so the popup needs at least that many.
        int i = 0;
        const int LEVEL_VALUE = 10;
        const int LEVEL_50 = 50;
        const int IN_ROW_VALUE = 9;
        const int MAX_GEAR_VALUE = 6;

        // 1~9, 10~19, 20~29, 30~39, 40~49, 50~나는 특수처리
        for (int j = 0; j < LEVEL_50 + LEVEL_VALUE; j += LEVEL_VALUE)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame.textLbGroup[i].text =
                                         j.Equals(LEVEL_50) ?
                                         // 50 이상.
                                         MagiStringUtil.GetReplaceString((int)MagiCentralString.Gear_Limit_Desc_Type_04,
                                                                                   "#@Value@#", j.ToString()) :
                                         // 시작 Level (1) 보정
                                         MagiStringUtil.GetReplaceString((int)MagiCentralString.Gear_Limit_Desc_Type_03,
                                                                                   "#@Value01@#", j.Equals(0) ? (j + 1).ToString() : j.ToString(),
                                                                                   "#@Value02@#", (j + IN_ROW_VALUE).ToString());
            ++i;
        }

        // 기어 장착 제한은 6개까지만 보여줌
        for (int j = 1; j < MAX_GEAR_VALUE + 1; ++j)
        {
            LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame.textLbGroup[i].text =
                                                     MagiStringUtil.GetReplaceString((int)MagiCentralString.Gear_Limit_Desc_Type_02,
                                                     "#@Value@#", j.ToString());
            ++i;
        }

        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.uiGearEquipLimitFrame.OpenFrame();
    }

    void LoadSetEffectGroupCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // The group is parented under the scene root with its prefab local position, so it does
        // not follow this panel's transform.
        setEffectObj = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, o, true);
        // local position은 유지
        setEffectObj.transform.localPosition = o.transform.localPosition;

        // Each child starts hidden; Dictionary.Add throws on a repeated name, so the prefab's
        // children need unique names.
        this.setEffectGroup.Clear();
        Transform child = null;
        for (int i = 0; i < setEffectObj.transform.childCount; ++i)
        {
            child = setEffectObj.transform.GetChild(i);
            if (child != null)
            {
                child.gameObject.SetActive(false);
                this.setEffectGroup.Add(child.name, child.gameObject);
            }
        }
    }

    void LoadSetEffectCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // Added under the set-effect group, so SetEffectActive switches it along with the set
        // glows.
        GameObject obj = NGUITools.AddChild(this.setEffectObj, o, true, true);
        obj.transform.localPosition = o.transform.localPosition;
    }
    #endregion

    /// <summary>
    /// Drops every reference so the destroyed component holds no scene objects.
    /// </summary>
    void OnDestroy()
    {
        gearSelectGlow = null;
        gearTokenGroup = null;
        equipLimitTextLb = null;
        gearIcon = null;
        gearEquipEffect = null;
        battlePowerValueLb = null;
        setEffectTitleLb = null;
        setEffectDisableLb = null;
        setEffectOptionGroup = null;
        setEffectObj = null;
        setEffectGroup = null;
    }
}
