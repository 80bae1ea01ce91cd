// Small working replacement for NGUI's NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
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
