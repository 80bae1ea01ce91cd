/*
 * Loads the default_icon table once patching finishes and keeps its nCharacterID column as a list,
 * which GetDefaultIconIDList hands out as a copy. GetDefaultIconID returns a fixed constant that
 * doesn't depend on that table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 기본 아이콘 테이블을 관리하는 class
/// </summary>
public class DefaultIconTableManager : MonoBehaviour {
    private const int defaultIconID = 460001111;

    static DefaultIconTableManager instance_ = null;

    bool loadComplate_ = false;

    List<int> defaultIDList = new List<int>();

    public int GetDefaultIconID {
        get { return defaultIconID; }
    }

    /// <summary>
    /// Property
    /// </summary>
    public static DefaultIconTableManager Instance {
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

    IEnumerator LoadTable() {
        // 리소스 패치 대기
        while (PatchManager.Instance.IsLoadComplate == false) {
            yield return null;
        }

        TableManager.LoadComplateCB loadComplateCB = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("default_icon", loadComplateCB);
    }

    /// <summary>
    /// Event Handler
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table) {
        int nID = 0;

        // 테이블에 있는 항목만큼 반복하며 읽어 들인다
        foreach (int key in table.Line.Keys) {
            table.GetInt(out nID, key, "nCharacterID");
            // Appends without clearing, so a repeated load keeps earlier IDs and duplicates.
            defaultIDList.Add(nID);
        }

        if (LoadTableManager.Instance != null) {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        // Set only after ActiveComplete is raised and the table is released.
        loadComplate_ = true;
    }

    public List<int> GetDefaultIconIDList() {
        // Returns a new list on each call so callers can change it without touching the stored
        // IDs.
        List<int> idList = new List<int>();
        idList.AddRange(defaultIDList);

        return idList;
    }

    /// <summary>
    /// game object is destroyed
    /// </summary>
    void OnDestroy() {
        instance_ = null;
        defaultIDList = null;
    }
}
