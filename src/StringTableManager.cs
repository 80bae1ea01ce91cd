/*
 * Loads a language-specific string table after patching and serves strings by integer ID from a
 * dictionary. Reset clears the dictionary and reloads it, so callers should recheck IsLoadComplate
 * before reading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class StringTableManager : MonoBehaviour
{
    private static StringTableManager instance_ = null;
    public static StringTableManager Instance { get { return instance_; } }


    public class STable
    {
        public int          nID;
        public string       wszString;
    }


    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    private Dictionary<int, STable>     m_vString   = new Dictionary<int, STable>();


    /// <summary>
    /// Drops the flag before clearing, so readers see the table as not loaded during the reload.
    /// </summary>
    public void Reset()
    {
        loadComplate_ = false;
        m_vString.Clear();
        StartCoroutine("LoadTable");
    }

    void Awake()
    {
        instance_ = this;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine("LoadTable");
    }

    private IEnumerator LoadTable()
    {
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;


        // The table name is string_ plus the system language, lowercased; a language from
        // PatchManager's options replaces it when GetOption succeeds.
        string stringTableName = string.Format("string_{0}", OptionManager.Instance.GetSystemLanguage(Application.systemLanguage)).ToLower();

        PatchManager.OptionInfo opt;

        if (PatchManager.Instance.GetOption(out opt))
            stringTableName = string.Format("string_{0}", opt.systemLanguage).ToLower();

        TableManager.LoadComplateCB cbLoadComplate = new TableManager.LoadComplateCB(TableListLoadComplateCB);

        TableManager.Instance.AddTable(stringTableName, cbLoadComplate);

    }

    /// <summary>
    /// Gives an empty string and false for an unknown key, or after OnDestroy has nulled the
    /// dictionary.
    /// </summary>
    public bool GetString(int key, out string wszString)
    {
        STable tempTable = null;

        if (m_vString == null)
        {
            wszString = string.Empty;
            return false;
        }

        bool ret = m_vString.TryGetValue(key, out tempTable);

        wszString = string.Empty;

        if (ret)
            wszString = tempTable.wszString;

        return ret;
    }
    


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        STable temp;

        m_vString.Clear();
        foreach(int key in table.Line.Keys)
        {
            temp = new STable();
            table.GetInt(out temp.nID, key, "nID", false);
            table.GetWString(out temp.wszString, key, "wszString", false);

            // Duplicate nIDs keep the first string and log the rest.
            try
            {
                m_vString.Add(temp.nID, temp);
            }
            catch
            {
                MagiDebug.LogError(string.Format("StringTable id key already {0}", temp.nID));
            }
        }


        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }
    void OnDestroy()
    {
        instance_ = null;
        m_vString = null;
    }
}
