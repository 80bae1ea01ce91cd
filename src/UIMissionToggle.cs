/*
 * Holds one mission tab's toggle, title label and new marker.
 */
using UnityEngine;

[System.Serializable]
public class UIMissionToggle
{
	public UIToggle toggle;
	public UILabel titleLb;
	public GameObject newObj;

	~UIMissionToggle()
	{
		toggle = null;
		titleLb = null;
		newObj = null;
	}
}
