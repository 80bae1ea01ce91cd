// Small working replacement for NGUI's NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A copy of the prefab under the parent, its local transform reset and its layer the parent's.
	/// keepLayer, keepScale and keepPosition (arguments this game's NGUI copy adds) keep the
	/// prefab's own.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab, bool keepLayer = false, bool keepScale = false, bool keepPosition = false)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			if (!keepLayer)
				go.layer = parent.layer;
		}
		go.transform.localPosition = keepPosition ? prefab.transform.localPosition : Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		if (!keepScale)
			go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>There is no speaker: a sound plays nothing.</summary>
	public static void PlaySound(AudioClip clip)
	{
	}

	/// <summary>Destroys the object; a game object leaves its parent at once, as NGUI does.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		if (obj is Transform)
			obj = ((Transform)obj).gameObject;
		if (obj is GameObject)
			((GameObject)obj).transform.parent = null;
		Object.Destroy(obj);
	}
}
