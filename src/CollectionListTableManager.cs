/*
 * Loads two collection tables through TableManager once resource patching finishes. The character
 * list becomes a dictionary keyed by character ID plus a plain ID list, and the gear list becomes
 * a flat list of item IDs. SetCollectionList must then be called to build the lookup views:
 * characters go into a [type, tier] grid of lists using CharacterTableManager data, and gear
 * tables are grouped by ItemTableManager shape. Only the character callback sets IsLoadComplate,
 * so that flag says nothing about the gear list. OnDestroy nulls the static instance and every
 * collection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 도감 정보를 가지고 있는 테이블을 관리하는 class
/// </summary>
public class CollectionListTableManager : MonoBehaviour {
    #region Classes
    /// <summary>
    /// Pairs one row of the character collection table with the matching CharacterTableManager
    /// entry; rows read by the load callback leave table null, and only the copies made in
    /// SetCharacterCollectionList carry it.
    /// </summary>
    public class CharacterCollectionTable {
        public int characterID;                                                 // 캐릭터 ID
        public int tierGrade;                                                   // 등급
        public int evolutionGroupID;                                            // 진화 그룹 ID
        public CharacterTableManager.CTable table;

        public CharacterCollectionTable() {
        }

        public CharacterCollectionTable(int characterID, int tierGrade, int evolutionGroupID, CharacterTableManager.CTable table) {
            this.characterID = characterID;
            this.tierGrade = tierGrade;
            this.evolutionGroupID = evolutionGroupID;
            this.table = table;
        }

        ~CharacterCollectionTable() {
            table = null;
        }
    }
    #endregion

    /// <summary>
    /// Size of the second dimension of characterCollectionListArray, so tierGrade values must lie
    /// in 0..5; the first dimension is fixed at 3 for the character type.
    /// </summary>
    public const int TIER_GRADE = 6;

    bool loadComplate_ = false;

    static CollectionListTableManager instance_ = null;

    //캐릭터 리스트
    List<int> characterIDList = new List<int>();
    /// <summary>
    /// Raw rows keyed by characterID; SetCharacterCollectionList reads these and builds new copies
    /// with table filled in, so these entries keep table null.
    /// </summary>
    Dictionary<int, CharacterCollectionTable> characterCollectionTable = new Dictionary<int, CharacterCollectionTable>();
    /// <summary>
    /// Null until SetCharacterCollectionList runs; cells stay null for any type and tier pair that
    /// no row filled.
    /// </summary>
    List<CharacterCollectionTable>[,] characterCollectionListArray = null;

    //장비 리스트
    List<int> gearIDList = new List<int>();
    /// <summary>
    /// Filled only by SetGearCollectionList, so it is empty until SetCollectionList has run.
    /// </summary>
    Dictionary<ItemTableManager.ItemShape, List<ItemTableManager.STable>> gearCollectionGroup = new Dictionary<ItemTableManager.ItemShape, List<ItemTableManager.STable>>();



    /// <summary>
    /// Property
    /// </summary>
    public static CollectionListTableManager Instance {
        get {
            return instance_;
        }
    }

    /// <summary>
    /// LoadComplate
    /// </summary>
    public bool IsLoadComplate {
        get {
            return loadComplate_;
        }
    }
    
    /// <summary>
    /// Unity Standard Method
    /// </summary>
    void Awake() {
        instance_ = this;
    }

    void Start() {
        // StartCoroutine with a string looks LoadTable up by name at run time, so renaming that
        // method without changing this string stops the load.
        StartCoroutine("LoadTable");
    }

    /// <summary>
    /// Polls once per frame until PatchManager reports patching done, then queues both tables, each
    /// with its own completion callback.
    /// </summary>
    IEnumerator LoadTable() {
        // 리소스 패치 대기
        while (PatchManager.Instance.IsLoadComplate == false) {
            yield return null;
        }

        TableManager.LoadComplateCB loadGearTableComplateCB = new TableManager.LoadComplateCB(GearCollectionTableListLoadComplateCB);
        TableManager.Instance.AddTable("collection_item_list", loadGearTableComplateCB);

        TableManager.LoadComplateCB loadCharacterComplateCB = new TableManager.LoadComplateCB(CharacterCollectionTableListLoadComplateCB);
        TableManager.Instance.AddTable("collection_list", loadCharacterComplateCB);
    }

    /// <summary>
    /// Character
    /// </summary>
    public bool FindCollectionTable(int nID) {
        // Null only after OnDestroy; this returns false then instead of throwing.
        if (characterIDList == null) {
            return false;
        }

        return characterIDList.Contains(nID);
    }

    public bool FindCollectionTable(int characterID, out CharacterCollectionTable table) {
        return characterCollectionTable.TryGetValue(characterID, out table);
    }

    public bool GetCharacterCollectionList(CharacterType type, int tier, out List<CharacterCollectionTable> tableList) {
        tableList = null;

        if (characterCollectionListArray == null) {
            return false;
        }

        // No bounds check: type must be 0..2 and tier 0..5, or the access throws
        // IndexOutOfRangeException. The method returns true even when the cell is null, so callers
        // must null-check tableList. Example: a type value of 1 and tier 3 reads cell [1,3].
        tableList = characterCollectionListArray[(int)type, tier];
        return true;
    }

    /// <summary>
    /// 아이템
    /// </summary>
    public bool GetGearKeyList(out List<ItemTableManager.ItemShape> keyList) {
        keyList = null;

        if (gearCollectionGroup == null) {
            return false;
        }

        // Copies the keys so the caller's list is independent of the dictionary; returns false
        // when no gear has been grouped, e.g. before SetCollectionList.
        keyList = new List<ItemTableManager.ItemShape>(gearCollectionGroup.Keys);
        return !keyList.Count.Equals(0);
    }

    public bool GetGearShapeList(ItemTableManager.ItemShape shape, out List<ItemTableManager.STable> list) {
        return gearCollectionGroup.TryGetValue(shape, out list);
    }



    /// <summary>
    /// Call after both load callbacks and once CharacterTableManager and ItemTableManager can
    /// answer FindTable, since rows those managers don't know are dropped.
    /// </summary>
    public void SetCollectionList() {
        SetCharacterCollectionList();
        SetGearCollectionList();
    }

    void SetCharacterCollectionList() {
        // Rebuilt from scratch on each call, so repeated calls don't duplicate entries.
        characterCollectionListArray = new List<CharacterCollectionTable>[3, TIER_GRADE];

        CharacterTableManager.CTable characterTable = null;
        foreach (CharacterCollectionTable table in characterCollectionTable.Values) {
            // 도감리스트에 있는 캐릭터인지 체크후 추가
            if (CharacterTableManager.Instance.FindTable(table.characterID, out characterTable)) {
                if (characterCollectionListArray[(int)characterTable.type, table.tierGrade] == null) {
                    characterCollectionListArray[(int)characterTable.type, table.tierGrade] = new List<CharacterCollectionTable>();
                }

                characterCollectionListArray[(int)characterTable.type, table.tierGrade].Add(new CharacterCollectionTable(
                    table.characterID, table.tierGrade, table.evolutionGroupID, characterTable));
            }
        }
    }

    void SetGearCollectionList() {
        // Cleared first so a second call regroups rather than appending the same items again.
        gearCollectionGroup.Clear();

        ItemTableManager.STable itemTable = null;
        for (int i = 0; i < gearIDList.Count; i++) {
            if (ItemTableManager.Instance.FindTable(gearIDList[i], out itemTable)) {
                // Keeps gearIDList order within each shape; IDs unknown to ItemTableManager are
                // skipped and a repeated ID is added twice.
                if (gearCollectionGroup.ContainsKey(itemTable.shape)) {
                    gearCollectionGroup[itemTable.shape].Add(itemTable);
                } else {
                    gearCollectionGroup.Add(itemTable.shape, new List<ItemTableManager.STable>());
                    gearCollectionGroup[itemTable.shape].Add(itemTable);
                }
            }
        }
    }

    /// <summary>
    /// Event Handler
    /// </summary>
    public void GearCollectionTableListLoadComplateCB(MagiTable.Table table) {
        int nID = 0;

        // 테이블에 있는 항목만큼 반복하며 읽어 들인다
        foreach (int key in table.Line.Keys) {
            table.GetInt(out nID, key, "nItemID");
            // Appends without clearing, so a second load keeps the earlier IDs too.
            gearIDList.Add(nID);
        }

        TableManager.Instance.RemoveTable(table.Name);
    }

    public void CharacterCollectionTableListLoadComplateCB(MagiTable.Table table) {
        foreach (int key in table.Line.Keys) {
            CharacterCollectionTable characterIDs = new CharacterCollectionTable();

            table.GetInt(out characterIDs.characterID, key, "nCharacterID");
            table.GetInt(out characterIDs.tierGrade, key, "nTierGrade");
            table.GetInt(out characterIDs.evolutionGroupID, key, "nEvolutionGroup");

            // Dictionary.Add throws ArgumentException on a repeated nCharacterID, which stops the
            // callback before the ID list, ActiveComplete and the completion flag are updated.
            characterCollectionTable.Add(characterIDs.characterID, characterIDs);
            characterIDList.Add(characterIDs.characterID);
        }

        if (LoadTableManager.Instance != null) {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        // Set last, after the table has been released.
        loadComplate_ = true;
    }

    /// <summary>
    /// game object is destroyed
    /// </summary>
    void OnDestroy() {
        instance_ = null;
        characterIDList = null;
        characterCollectionTable = null;
        characterCollectionListArray = null;
        gearIDList = null;
        gearCollectionGroup = null;
    }
}
