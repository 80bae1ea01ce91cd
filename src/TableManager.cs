using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Loads the data tables that the table managers ask for, one after another, each through
/// PatchManager from "table/&lt;name&gt;.txt", and hands each parsed table to the callback that asked for
/// it. The table is kept until its manager calls RemoveTable.
/// </summary>
public class TableManager : MonoBehaviour
{
    public delegate void LoadComplateCB(MagiTable.Table table);

    private class SRequest
    {
        public string name;
        public LoadComplateCB loadComplateCB;
    }

    private static TableManager instance_ = null;
    public static TableManager Instance { get { return instance_; } }

    private Queue<SRequest> request_ = new Queue<SRequest>();
    private SRequest loading_ = null;
    private Dictionary<string, MagiTable.Table> table_ = new Dictionary<string, MagiTable.Table>();

    /// <summary>True when no table is waiting or loading.</summary>
    public bool IsLoadComplate
    {
        get { return loading_ == null && request_.Count == 0; }
    }

    void Awake()
    {
        instance_ = this;
    }

    public void AddTable(string name, LoadComplateCB loadComplateCB)
    {
        SRequest request = new SRequest();
        request.name = name;
        request.loadComplateCB = loadComplateCB;
        request_.Enqueue(request);

        if (loading_ == null)
            LoadNext();
    }

    public void RemoveTable(string name)
    {
        table_.Remove(name);
    }

    private void LoadNext()
    {
        while (loading_ == null && request_.Count > 0)
        {
            loading_ = request_.Dequeue();
            PatchManager.Instance.LoadTextAsset(loading_.name, string.Format("table/{0}.txt", loading_.name), OptionManager.Instance.pathType, OptionManager.EFileType.Text, TextAssetLoadComplateCB);
        }
    }

    private void TextAssetLoadComplateCB(string name, MemoryStream stream)
    {
        SRequest request = loading_;

        if (stream == null)
        {
            MagiDebug.LogError(string.Format("table not found {0}", name));
        }
        else
        {
            MagiTable.Table table = new MagiTable.Table(name, stream);
            table_[name] = table;
            if (request.loadComplateCB != null)
                request.loadComplateCB(table);
        }

        loading_ = null;
        LoadNext();
    }

    void OnDestroy()
    {
        instance_ = null;
        request_ = null;
        table_ = null;
    }
}
