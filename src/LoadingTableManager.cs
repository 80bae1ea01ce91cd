/*
 * Waits in a coroutine until PatchManager reports its load done, then asks TableManager for the
 * "loading" table with TableListLoadComplateCB as the callback. The callback copies each row's key
 * and nTipString id into table_, reports once to LoadTableManager, has TableManager drop the table
 * and sets the done flag. FindTable then hands out a random row of that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads "loading", the tips the loading screen shows.
/// </summary>
public class LoadingTableManager : MonoBehaviour
{
    private static LoadingTableManager instance_ = null;
    public static LoadingTableManager Instance { get { return instance_; } }


    public class STable
    {
        public int id;
        public int tipStringID;
    }


    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    private List<STable> table_ = new List<STable>();


    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private IEnumerator LoadTable()
    {
        // Polls once per frame; the table request is not made before the patch step ends.
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;

        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("loading", cb);
    }

    /// <summary>
    /// A tip picked at random; false when there is none.
    /// </summary>
    public bool FindTable(out STable table)
    {
        table = null;
        if (table_ == null || table_.Count.Equals(0))
            return false;

        // The int overload of Random.Range excludes its maximum, so with 3 rows the index is 0, 1
        // or 2.
        table = table_[UnityEngine.Random.Range(0, table_.Count)];
        return true;
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        // Clearing first keeps a repeated callback from adding every tip twice.
        table_.Clear();
        foreach (int key in table.Line.Keys)
        {
            STable stable = new STable();

            stable.id = key;
            // A row without an nTipString value keeps tipStringID at 0.
            table.GetInt(out stable.tipStringID, key, "nTipString", false);

            table_.Add(stable);
        }

        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        table_ = null;
    }
}
