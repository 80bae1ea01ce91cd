using UnityEngine;

/// <summary>
/// Widgets of one menu icon, set in the inspector of UIMenuIcon. icon decides the label and the
/// click action.
/// </summary>
[System.Serializable]
public class MenuIcon
{
	public EIcon icon;
	public UILabel text;
	public GameObject lockObj;
	public GameObject newObj;
	public UILabel newText;

	public void OnDestroy()
	{
		text = null;
		lockObj = null;
		newObj = null;
		newText = null;
	}
}
