/*
 * Caches loaded prefabs by a normalized lowercase name and merges concurrent requests for the same
 * prefab. LoadPrefab answers from the cache at once, queues the caller behind a pending load, or
 * records it as first waiter and asks PatchManager to load. Add runs every queued callback, clears
 * the pending entry and caches the prefab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Magi;

public class PrefabManager : MonoBehaviour
{
	public class SPrefab
	{
		public string tableName;
		public System.Guid uid;
		public string name;
		public Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB;
		public object[] param;

		~SPrefab()
		{
			loadComplateCB = null;
			param = null;
		}
	}
	
	private Dictionary<string, GameObject> prefab_ = new Dictionary<string, GameObject>();
	/// <summary>
	/// A key here means a load was requested and not yet delivered; its list holds every waiting
	/// caller, the first one included.
	/// </summary>
	private Dictionary<string, List<SPrefab>> addingPrefab_ = new Dictionary<string, List<SPrefab>>();
	
    /// <summary>
    /// Set in Awake, so Instance is null before this component wakes and after it is destroyed.
    /// </summary>
    private static PrefabManager instance_ = null;
    public static PrefabManager Instance
    {
        get { return instance_; }
    }

    private void Awake()
    {
        instance_ = this;
    }
	
	public void LoadPrefab(string tableName, string prefabName, System.Guid uid, Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB, params object[] param)
	{
        if (prefabName == String.Empty)
            return;

        if (prefabName.Contains("\\"))
        {
            prefabName = prefabName.Replace("\\", "/");
        }

		// Example: "UI\Hero" becomes "UI/Hero", then the key "ui/hero.prefab"; a name that already
		// contains ".prefab" is only lowercased.
		var loadName = prefabName.ToLower();
        string savePrefabName;
        if (prefabName.Contains(".prefab"))
        {
            savePrefabName = loadName;
        }
        else
        {
            savePrefabName = loadName + ".prefab";
        }

        GameObject value;
		if (prefab_.TryGetValue(savePrefabName, out value) == true)
		{
			// A cache hit calls back synchronously, passing this component's object name as the
			// name argument.
			if (loadComplateCB != null)
				loadComplateCB(tableName, value, uid, this.name, param);
			
			return;
		}
		
		if (addingPrefab_.ContainsKey(savePrefabName) == true)
		{
			SPrefab sp = new SPrefab();
			sp.tableName = tableName;
			sp.uid = uid;
			sp.name = this.name;
			sp.loadComplateCB = loadComplateCB;
			sp.param = param;
			
			addingPrefab_[savePrefabName].Add(sp);
			return;
		}
		
		SPrefab sp2 = new SPrefab();
		sp2.tableName = tableName;
		sp2.uid = uid;
		sp2.name = this.name;
		sp2.loadComplateCB = loadComplateCB;
		sp2.param = param;
		
		List<SPrefab> spList = new List<SPrefab>();
		spList.Add(sp2);
		
		addingPrefab_.Add(savePrefabName, spList);

        // Only the first request for a key reaches PatchManager; later ones wait in the list.
        PatchManager.Instance.LoadPrefab(tableName, savePrefabName, uid, OptionManager.Instance.pathType, loadComplateCB, param);
	}
	
	/// <summary>
	/// The lowercased name must have a pending entry, or the indexer throws KeyNotFoundException;
	/// every path that completes returns true.
	/// </summary>
	public bool Add (string prefabName, GameObject prefab)
	{
        var loadName = prefabName.ToLower();

		foreach(SPrefab sp in addingPrefab_[loadName])
		{
			if (sp.loadComplateCB != null)
				sp.loadComplateCB(sp.tableName, prefab, sp.uid, sp.name, sp.param);
		}
		
		addingPrefab_.Remove(loadName);
		
		// If the name is already cached, the earlier prefab stays and this one is not stored.
		if (prefab_.ContainsKey(loadName) == true)
			return true;
		
		prefab_.Add(loadName, prefab);
		
		return true;
	}
	
	/// <summary>
	/// Also drops pending waiters, so an Add that arrives later for one of them would throw.
	/// </summary>
	public void Reset()
	{
		prefab_.Clear();
		addingPrefab_.Clear();
	}
	
	void OnDestroy()
	{
		instance_ = null;
		
		prefab_ = null;
		addingPrefab_ = null;
	}
}
