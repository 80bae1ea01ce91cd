using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 일일 보상 정보를 가지고 있는 테이블을 관리하는 class
/// </summary>
public class DailyRewardTableManager : MonoBehaviour {
    /// <summary>
    /// 테이블 구조체
    /// </summary>
    public class STable {
        public int nDailyRewardID;     //순서
        /// <summary>
        /// Always 12 entries: index 0 holds column nRewardID_M01 and index 11 holds nRewardID_M12.
        /// </summary>
        public int[] nRewardIDList;    //보상지급 ID - DailyRewardID 레벨에 맞추어 세팅

        ~STable() {
            nRewardIDList = null;
        }
    }

    static DailyRewardTableManager instance_ = null;

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vDaily_List = new Dictionary<int, STable>();     //일일 보상 테이블

    /// <summary>
    /// Property
    /// </summary>
    public static DailyRewardTableManager Instance {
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
        StartCoroutine("LoadTable");
    }

    IEnumerator LoadTable() {
        // 리소스 패치 대기
        while (PatchManager.Instance.IsLoadComplate == false) {
            yield return null;
        }

        TableManager.LoadComplateCB loadComplateCB = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("daily_reward", loadComplateCB);
    }

    /// <summary>
    /// Daily Reward ID Table 찾기
    /// </summary>
    public bool FindDailyRewardTable(int nDaily_Count, out STable table) {
        // table is null whenever false is returned, including after OnDestroy.
        table = null;

        if (m_vDaily_List == null) {
            return false;
        }

        return m_vDaily_List.TryGetValue(nDaily_Count, out table);
    }



    /// <summary>
    /// Event Handler
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table) {
        // Cleared so a reload replaces the rows rather than adding to them.
        m_vDaily_List.Clear();

        int nRewardID = 0;
        string columnName = string.Empty;

        // 테이블에 있는 항목만큼 반복하며 읽어 들인다
        List<int> rewardList;
        foreach (int key in table.Line.Keys) {
            STable vItem = new STable();

            table.GetInt(out vItem.nDailyRewardID, key, "nDailyRewardID");

            rewardList = new List<int>();
            for (int i = 0; i < 12; ++i) {
                // D2 pads to two digits: i = 0 gives "nRewardID_M01", and i = 11 gives
                // "nRewardID_M12".
                columnName = string.Format("nRewardID_M{0:D2}", i + 1);

                table.GetInt(out nRewardID, key, columnName);
                rewardList.Add(nRewardID);
            }

            vItem.nRewardIDList = rewardList.ToArray();
            // A duplicate nDailyRewardID makes Add throw and stops the load.
            m_vDaily_List.Add(vItem.nDailyRewardID, vItem);
        }

        if (LoadTableManager.Instance != null) {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    /// <summary>
    /// game object is destroyed
    /// </summary>
    void OnDestroy() {
        instance_ = null;
        m_vDaily_List = null;
    }
}
