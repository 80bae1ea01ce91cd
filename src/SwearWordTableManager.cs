/*
 * Loads the "swearword" table once patching finishes and masks its words in text with asterisks.
 * Start runs a coroutine that waits for PatchManager, then queues the table with TableManager. Its
 * callback fills the word list, signals LoadTableManager, drops TableManager's copy of the table
 * and sets the load flag. Until then the list is empty, so ReplaceWearWord returns text unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;


/// <summary>
/// Loads "swearword", the words that chat masks.
/// </summary>
public class SwearWordTableManager : MonoBehaviour
{
    private static SwearWordTableManager instance_ = null;
    public static SwearWordTableManager Instance { get { return instance_; } }


    private bool loadComplate_ = false;
    public bool IsLoadComplate
    {
        get { return loadComplate_; }
    }

    private List<string> wordList_ = new List<string>();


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
        while (!PatchManager.Instance.IsLoadComplate)
            yield return null;

        TableManager.LoadComplateCB cb = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("swearword", cb);
    }

    /// <summary>
    /// Replaces every listed word in text, whatever its case, with as many '*'.
    /// </summary>
    public string ReplaceWearWord(string text)
    {
        if (wordList_ == null)
            return text;

        for (int i = 0; i < wordList_.Count; i++)
        {
            // Regex.Escape makes each word match literally, so characters such as '.' or '+' act
            // as plain text. Words run in list order, so later words match text already partly
            // masked.
            text = Regex.Replace(text, Regex.Escape(wordList_[i]), new string('*', wordList_[i].Length), RegexOptions.IgnoreCase);
        }

        return text;
    }


    public void TableListLoadComplateCB(MagiTable.Table table)
    {
        string word;

        wordList_.Clear();
        foreach (int key in table.Line.Keys)
        {
            if (table.GetWString(out word, key, "wszWord", false))
                wordList_.Add(word);
        }

        if (LoadTableManager.Instance != null)
            LoadTableManager.Instance.ActiveComplete = true;

        TableManager.Instance.RemoveTable(table.Name);
        loadComplate_ = true;
    }

    void OnDestroy()
    {
        instance_ = null;
        wordList_ = null;
    }
}
