/*
 * Loads each named sound table on demand and caches it by name. LoadSoundTable calls back at once
 * when the table is cached. When a load for that name is already running, it queues the callback;
 * otherwise it queues the callback and registers the table with TableManager.
 * TableListLoadComplateCB builds the SoundTable and caches it, then runs every queued callback for
 * that name in the order they were added. Reset clears both the cache and the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Loads the sound tables that models name, once per name, and hands the same SoundTable to every
/// model that asks. Reset forgets them (between scenes).
/// Columns: nID, szStateName, szSoundFile, szNormalizedTime, szRandom (the last three '#' lists,
/// one entry per clip).
/// </summary>
public class SoundTableManager : MonoBehaviour
{
    private static SoundTableManager instance_ = null;
    public static SoundTableManager Instance { get { return instance_; } }

    public delegate void LoadComplateCB(SoundTable soundTable);


    private Dictionary<string, SoundTable> table_ = new Dictionary<string, SoundTable>();
    // Callbacks waiting for a table that is loading, by table name.
    private Dictionary<string, List<LoadComplateCB>> loading_ = new Dictionary<string, List<LoadComplateCB>>();


    void Awake()
    {
        instance_ = this;
    }

    public void LoadSoundTable(string name, LoadComplateCB cb)
    {
        SoundTable soundTable;
        if (table_.TryGetValue(name, out soundTable))
        {
            // In this case the callback runs before LoadSoundTable returns, so callers must be
            // ready for it to run synchronously.
            cb(soundTable);
            return;
        }

        List<LoadComplateCB> cbList;
        if (loading_.TryGetValue(name, out cbList))
        {
            // Only the first request for a name calls TableManager.AddTable; later ones just wait
            // on the same load.
            cbList.Add(cb);
            return;
        }

        cbList = new List<LoadComplateCB>();
        cbList.Add(cb);
        loading_.Add(name, cbList);

        TableManager.LoadComplateCB tableCB = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable(name, tableCB);
    }

    public void Reset()
    {
        table_.Clear();
        // Clearing loading_ drops any waiting callbacks. A load still running finishes into table_
        // but calls nobody.
        loading_.Clear();
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        SoundTable soundTable = new SoundTable();
        string stateName;
        string[] soundFile;
        float[] normalizedTime;
        float[] random;

        foreach (int key in table.Line.Keys)
        {
            SoundTable.CTable ctable = new SoundTable.CTable();

            table.GetString(out stateName, key, "szStateName", false);
            // States are keyed by Animator.StringToHash of their name, so a lookup must hash the
            // same state name string.
            ctable.stateNameHash = Animator.StringToHash(stateName);

            table.GetStringSplit(out soundFile, key, "szSoundFile", false, '#');
            table.GetFloatSplit(out normalizedTime, key, "szNormalizedTime", false, '#');
            table.GetFloatSplit(out random, key, "szRandom", false, '#');

            ctable.soundFile = new SoundTable.SSoundFile[soundFile.Length];
            for (int i = 0; i < soundFile.Length; i++)
            {
                SoundTable.SSoundFile file = new SoundTable.SSoundFile();
                file.soundFileHash = Animator.StringToHash(soundFile[i]);
                // Missing entries get defaults. With three sound files, two normalized times and
                // one chance, the third file starts at time 0, and files two and three play with
                // chance 1, meaning always.
                file.normalizedTime = (i < normalizedTime.Length) ? normalizedTime[i] : 0f;
                file.random = (i < random.Length) ? random[i] : 1f;
                ctable.soundFile[i] = file;
            }

            // AddTable overwrites by state hash, so when two rows name the same state, the later
            // row wins.
            soundTable.AddTable(ctable.stateNameHash, ctable);
        }

        TableManager.Instance.RemoveTable(table.Name);

        // The table is cached before any callback runs, so a callback that asks for the same name
        // gets it straight from the cache.
        table_[table.Name] = soundTable;

        List<LoadComplateCB> cbList;
        if (loading_.TryGetValue(table.Name, out cbList))
        {
            // The waiting list is taken out before the callbacks are invoked, so later requests
            // for this name go to the cache instead of this list.
            loading_.Remove(table.Name);
            for (int i = 0; i < cbList.Count; i++)
            {
                cbList[i](soundTable);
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
