/*
 * Serializable slot entry pairing a slot object, its lock overlay, a code-assigned gear icon and
 * the slot's item type.
 */
using UnityEngine;

[System.Serializable]
public class UIGearToken 
{
    public GameObject obj;
    public GameObject lockObj;
    [HideInInspector]
    public UIGearIcon uiGearIcon;
	
	public ItemTableManager.ItemType type;

    public UIGearToken()
    {
    }
    ~UIGearToken()
    {
        obj = null;
        lockObj = null;
        uiGearIcon = null;
    }
}
