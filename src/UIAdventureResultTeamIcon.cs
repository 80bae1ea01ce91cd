/*
 * Serializable set of widgets for one team member's result icon, plus level and experience state
 * that is hidden from the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class UIAdventureResultTeamIcon
{
	public GameObject obj;
	public UICharacterIcon characterIcon;
	public UISlider expSl;
	public GameObject levelUpGroup;
	public UILabel levelUpLb;
	public GameObject levelUpBackObj;

	[HideInInspector]
	public bool isMaxLevel;
	[HideInInspector]
	public int curLevel;
	[HideInInspector]
	public float curExp;
	[HideInInspector]
	public float maxExp;
	[HideInInspector]
	public bool isLevelUp;

	/// <summary>
	/// The finalizer drops the widget references once the holder is collected.
	/// </summary>
	~UIAdventureResultTeamIcon()
	{
		obj = null;
		characterIcon = null;
		expSl = null;
		levelUpGroup = null;
		levelUpLb = null;
		levelUpBackObj = null;
	}
}
