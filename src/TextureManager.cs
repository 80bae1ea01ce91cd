/*
 * Caches loaded textures under the requested name plus ".png" and merges concurrent requests for
 * one texture. LoadTexture replies from the cache, queues the caller behind a pending load, or
 * records it as first waiter and asks PatchManager to load. Add runs every queued callback, clears
 * the pending entry and caches the texture.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Magi;

public class TextureManager : MonoBehaviour
{
	public class STexture
	{
		public string textureName;
		public System.Guid uid;
		public Magi.LoadAssetbundle.LoadTextureCB loadComplateCB;
		public object[] param;

		~STexture()
		{
			loadComplateCB = null;
			param = null;
		}
	}
	
	private Dictionary<string, Texture> texture_ = new Dictionary<string, Texture>();
	private Dictionary<string, List<STexture>> addingTexture_ = new Dictionary<string, List<STexture>>();
	
    private static TextureManager instance_ = null;
    public static TextureManager Instance
    {
        get { return instance_; }
    }
    
    private void Awake()
    {
        instance_ = this;
    }
	
	public void LoadTexture(string textureName, Magi.LoadAssetbundle.LoadTextureCB loadTextureCB, params object[] param)
	{
        if (textureName == String.Empty)
            return;

		// The key keeps its casing and always gets ".png" appended: "Icon" becomes "Icon.png".
		var loadName = textureName + ".png";
        Texture value;
		if (texture_.TryGetValue(loadName, out value) == true)
		{
			// A cache hit reports the key with ".png", while queued waiters get their name back
			// from Add without it.
			if ( loadTextureCB != null )
				loadTextureCB(loadName, value, param);
			
			return;
		}
		
		if (addingTexture_.ContainsKey(loadName) == true)
		{
			STexture sp = new STexture();
			sp.textureName = textureName;
			sp.loadComplateCB = loadTextureCB;
			sp.param = param;
			
			addingTexture_[loadName].Add(sp);
			return;
		}

		STexture sp2 = new STexture();
		sp2.textureName = textureName;
		sp2.loadComplateCB = loadTextureCB;
		sp2.param = param;
		
		List<STexture> spList = new List<STexture>();
		spList.Add(sp2);
		
		addingTexture_.Add(loadName, spList);

        // Only the first request for a key reaches PatchManager.
        PatchManager.Instance.LoadTexture(loadName, OptionManager.Instance.pathType, loadTextureCB, param);
	}
	
	/// <summary>
	/// textureName must equal a pending key exactly, including ".png" and casing, or the indexer
	/// throws KeyNotFoundException; every path that completes returns true.
	/// </summary>
	public bool Add (string textureName, Texture texture)
	{
		foreach(STexture sp in addingTexture_[textureName])
		{
			if (sp.loadComplateCB != null)
				sp.loadComplateCB(sp.textureName, texture, sp.param);
		}
		
		addingTexture_.Remove(textureName);
		
		// An already cached texture stays and the new one is not stored.
		if (texture_.ContainsKey(textureName) == true)
			return true;
		
		texture_.Add(textureName, texture);
		
		return true;
	}

	void OnDestroy()
	{
		instance_ = null;
		
		texture_ = null;
		addingTexture_ = null;
	}
}
