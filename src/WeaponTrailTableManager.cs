/*
 * Builds WeaponTrailTable objects from named data tables loaded through TableManager, caches each
 * by name and hands the same instance to every caller who asks for that name. The first request
 * for a name queues its callback and starts the load. Later requests either join that queue or get
 * the cached table at once. When TableManager reports the loaded table, each row becomes a trail
 * entry, the raw table is released and the queued callbacks run in order. Callers reach the
 * manager through the static Instance set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads the weapon trail tables that models name, once per name, and hands the same
/// WeaponTrailTable to every model that asks. Reset forgets them (between scenes).
/// Columns: nID, szStateName, szEquipName, fStartTime, fEndTime (normalized times of the state).
/// </summary>
public class WeaponTrailTableManager : MonoBehaviour
{
    private static WeaponTrailTableManager instance_ = null;
    public static WeaponTrailTableManager Instance { get { return instance_; } }

    public delegate void LoadComplateCB(WeaponTrailTable weaponTrailTable);


    private Dictionary<string, WeaponTrailTable> table_ = new Dictionary<string, WeaponTrailTable>();
    // Callbacks waiting for a table that is loading, by table name.
    private Dictionary<string, List<LoadComplateCB>> loading_ = new Dictionary<string, List<LoadComplateCB>>();


    void Awake()
    {
        instance_ = this;
    }

    public void LoadWeaponTrailTable(string name, LoadComplateCB cb)
    {
        WeaponTrailTable weaponTrailTable;
        // A cached table is handed to the callback synchronously, before this method returns.
        if (table_.TryGetValue(name, out weaponTrailTable))
        {
            cb(weaponTrailTable);
            return;
        }

        List<LoadComplateCB> cbList;
        // While a load for this name is pending, the caller just joins its listener list, so a
        // single load serves them all.
        if (loading_.TryGetValue(name, out cbList))
        {
            cbList.Add(cb);
            return;
        }

        cbList = new List<LoadComplateCB>();
        cbList.Add(cb);
        loading_.Add(name, cbList);

        // Only the first request for a name reaches TableManager; TableListLoadComplateCB finishes
        // the work when the load completes.
        TableManager.LoadComplateCB tableCB = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable(name, tableCB);
    }

    /// <summary>
    /// If a load is in flight during Reset, it still completes and fills table_, but the callbacks
    /// queued before Reset are no longer run.
    /// </summary>
    public void Reset()
    {
        table_.Clear();
        loading_.Clear();
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        WeaponTrailTable weaponTrailTable = new WeaponTrailTable();
        string stateName;
        string equipName;

        foreach (int key in table.Line.Keys)
        {
            WeaponTrailTable.CTable ctable = new WeaponTrailTable.CTable();

            table.GetString(out stateName, key, "szStateName", false);
            // Entries are keyed by Animator.StringToHash, so lookups can use an animator state's
            // hash directly.
            ctable.stateNameHash = Animator.StringToHash(stateName);
            table.GetString(out equipName, key, "szEquipName", false);
            table.GetFloat(out ctable.startNormalizedTime, key, "fStartTime", false);
            table.GetFloat(out ctable.endNormalizedTime, key, "fEndTime", false);

            // A later row with the same state and lowercased equip name replaces the earlier one.
            weaponTrailTable.AddTable(equipName.ToLower(), ctable);
        }

        TableManager.Instance.RemoveTable(table.Name);

        // table_ is filled before the callbacks run, so a callback that asks for the same name
        // again is answered from the cache.
        table_[table.Name] = weaponTrailTable;

        List<LoadComplateCB> cbList;
        if (loading_.TryGetValue(table.Name, out cbList))
        {
            loading_.Remove(table.Name);
            for (int i = 0; i < cbList.Count; i++)
            {
                cbList[i](weaponTrailTable);
            }
        }
    }

    void OnDestroy()
    {
        instance_ = null;
        table_ = null;
        loading_ = null;
    }
}
