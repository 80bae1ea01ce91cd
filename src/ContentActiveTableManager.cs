/*
 * Loads the contents table once patching finishes and stores each row, an ID with lists of
 * unlocked and closed content IDs, keyed by that ID. ContentsTableInit must run after loading to
 * pick the row whose ID equals the player's OwnRankLevel. CheckCloseContents and
 * CheckUnlockContents then read only that chosen row. GetContentsInfo is a fixed mapping from
 * ActiveContents values to numeric IDs and doesn't use the table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 컨텐츠 개방 정보를 가지고 있는 테이블을 관리하는 class
/// </summary>
public class ContentActiveTableManager : MonoBehaviour {
    /// <summary>
    /// 테이블 구조체
    /// </summary>
    public class STable {
        public int nID;
        /// <summary>
        /// Default to empty lists so a row whose split column yields null still has usable lists.
        /// </summary>
        public List<int> unlockContentsList = new List<int>();
        public List<int> closeContentsList = new List<int>();

        ~STable() {
            unlockContentsList = null;
            closeContentsList = null;
        }
    }

    public enum ActiveContents {
        None = -1,

        Adventure,      // 모험
        Sleep,          // 수면
        Expedition,     // 원정
        Arena,          // 투기장
        Infinity,       // 무한강화
        Event,          // 이벤트


        End
    }

    static ContentActiveTableManager instance_ = null;

    bool loadComplate_ = false;

    Dictionary<int, STable> table_ = new Dictionary<int, STable>();
    /// <summary>
    /// Starts as an empty row so both Check methods report nothing before ContentsTableInit; a
    /// failed lookup there sets it to null.
    /// </summary>
    private STable currentCloseContents = new STable();

    /// <summary>
    /// Property
    /// </summary>
    public static ContentActiveTableManager Instance {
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
        // must stay in step.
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

        // 컨텐츠 테이블 로드를 요청한다
        TableManager.LoadComplateCB loadComplateCB = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("contents", loadComplateCB);
    }

    /// <summary>
    /// Event Handler
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table) {
        int[] intValues;

        // 테이블에 있는 항목만큼 반복하며 읽어 들인다
        foreach (int key in table.Line.Keys) {
            STable contentsTalbe = new STable();

            // nId
            table.GetInt(out contentsTalbe.nID, key, "nId");

            // szUnlockContents
            table.GetIntSplit(out intValues, key, "szUnlockContents", false, '#');
            // Only replaces the default empty list when the split produced an array.
            if (intValues != null) {
                contentsTalbe.unlockContentsList = intValues.ToList();
            }

            // szCloseContents
            table.GetIntSplit(out intValues, key, "szCloseContents", false, '#');
            if (intValues != null) {
                contentsTalbe.closeContentsList = intValues.ToList();
            }

            // A repeated nId throws ArgumentException here, leaving ActiveComplete and the
            // completion flag unset.
            table_.Add(contentsTalbe.nID, contentsTalbe);
        }

        if (LoadTableManager.Instance != null) {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    public bool ContentsTableInit() {
        // On a miss TryGetValue writes null into currentCloseContents, so both Check methods
        // return false until a later call finds a row.
        return table_.TryGetValue(ClientDataManager.Instance.OwnRankLevel, out currentCloseContents);
    }

    public bool CheckCloseContents(ActiveContents active) {
        if (currentCloseContents == null) {
            return false;
        }

        // Compares against the enum's integer value; e.g. Arena matches a stored 3, since None is
        // -1 and Adventure starts at 0.
        bool result = currentCloseContents.closeContentsList.Exists(a => { return a.Equals((int)active); });
        return result;
    }

    public bool CheckUnlockContents(ref List<int> unlockContents) {
        // Clears the caller's list first, so it comes back empty on every false result.
        unlockContents.Clear();
        if (currentCloseContents == null) {
            return false;
        }
        unlockContents.AddRange(currentCloseContents.unlockContentsList);
        return !(unlockContents.Count.Equals(0));
    }

    public int GetContentsInfo(int contentsID) {
        switch (contentsID) {
            case (int)ActiveContents.Adventure: 
                return 1000001;
            case (int)ActiveContents.Sleep:
                return 1140001;
            case (int)ActiveContents.Expedition:
                return 1112004;
            case (int)ActiveContents.Arena:
                return 1112003;
            case (int)ActiveContents.Infinity:
                return 1112002;
            case (int)ActiveContents.Event:
                return 2410014;
        }

        // None, End and any other value give 0.
        return 0;
    }


    /// <summary>
    /// game object is destroyed
    /// </summary>
    void OnDestroy() {
        instance_ = null;
        table_ = null;
    }
}
