using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the "pointshop" table: each row is one line-up of the expedition medal shop, its slots
/// given by the '#'-separated columns szType, szCode, szValue and szPrice (slot i reads entry i of
/// each). The server names the line-up on display by its nID.
/// </summary>
public class PointShopTableManager : MonoBehaviour
{
    public class STable
    {
        public int id;
        public List<PointShopInfo> pointShopList;
    }

    bool loadComplate_ = false;
    Dictionary<int, STable> m_vPointShop_List = new Dictionary<int, STable>();

    private static PointShopTableManager instance_ = null;
    public static PointShopTableManager Instance
    {
        get
        {
            return instance_;
        }
    }
    public bool IsLoadComplate
    {
        get
        {
            return loadComplate_;
        }
    }

    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    IEnumerator LoadTable()
    {
        while (!PatchManager.Instance.IsLoadComplate)
        {
            yield return null;
        }
        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("pointshop", cb);
    }

    public bool FindTable(int id, out STable table)
    {
        table = null;
        if (m_vPointShop_List == null)
        {
            return false;
        }

        return m_vPointShop_List.TryGetValue(id, out table);
    }

    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        m_vPointShop_List.Clear();

        int[] types;
        int[] codes;
        int[] values;
        int[] prices;

        foreach (int onekey in table.Line.Keys)
        {
            STable tbl = new STable();

            table.GetInt(out tbl.id, onekey, "nID", false);

            table.GetIntSplit(out types, onekey, "szType", false, '#');
            table.GetIntSplit(out codes, onekey, "szCode", false, '#');
            table.GetIntSplit(out values, onekey, "szValue", false, '#');
            table.GetIntSplit(out prices, onekey, "szPrice", false, '#');

            // A slot is read only when all four columns have an entry for it.
            int count = Mathf.Min(Mathf.Min(types.Length, codes.Length), Mathf.Min(values.Length, prices.Length));

            tbl.pointShopList = new List<PointShopInfo>();
            for (int i = 0; i < count; i++)
            {
                tbl.pointShopList.Add(new PointShopInfo((PointShopType)types[i], codes[i], values[i], prices[i], false));
            }

            m_vPointShop_List.Add(tbl.id, tbl);
        }

        if (LoadTableManager.Instance != null)
        {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        m_vPointShop_List = null;
    }
}
