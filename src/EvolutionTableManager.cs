/*
 * Loads the character_evolution table once patching finishes into a map from each nEvolutionID
 * value to its nEvolution01 value, which CheckEvolutionID and GetEvolutionID query. IsLoadComplate
 * turns true only after the whole table has been read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 진화 정보를 가지고 있는 테이블을 관리하는 class
/// </summary>
public class EvolutionTableManager : MonoBehaviour {
    static EvolutionTableManager instance_ = null;

    bool loadComplate_ = false;
    Dictionary<int, int> table_ = new Dictionary<int, int>();

    /// <summary>
    /// Property
    /// </summary>
    public static EvolutionTableManager Instance {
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
        // StartCoroutine with a string resolves LoadTable by name at run time, so the two names
        // must match.
        StartCoroutine("LoadTable");
    }

    /// <summary>
    /// 테이블 로드
    /// </summary>
    IEnumerator LoadTable() {
        // 리소스 패치 대기
        while (PatchManager.Instance.IsLoadComplate == false) {
            yield return null;
        }

        TableManager.LoadComplateCB loadComplateCB = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("character_evolution", loadComplateCB);
    }
    
    /// <summary>
    /// Event Handler
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table) {
        // Cleared so a reload replaces earlier entries.
        table_.Clear();
        int currentCharacterID = 0;
        int evolutionID = 0;

        // 테이블에 있는 항목만큼 반복하며 읽어 들인다
        foreach (int key in table.Line.Keys) {
            table.GetInt(out currentCharacterID, key, "nEvolutionID");
            table.GetInt(out evolutionID, key, "nEvolution01");

            // A repeated nEvolutionID throws ArgumentException, stopping the load before the
            // completion flags are set.
            table_.Add(currentCharacterID, evolutionID);
        }

        if (LoadTableManager.Instance != null) {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    public bool CheckEvolutionID(int characterID) {
        return (table_.ContainsKey(characterID));
    }

    public bool GetEvolutionID(int currentCharacterID, out int evolutionID) {
        // On a miss this returns false and sets evolutionID to 0.
        return (table_.TryGetValue(currentCharacterID, out evolutionID));
    }

    /// <summary>
    /// game object is destroyed
    /// </summary>
    void OnDestroy() {
        instance_ = null;
        table_ = null;
    }
}
