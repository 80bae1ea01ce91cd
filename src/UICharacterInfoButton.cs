/*
 * Serializable holder for a button's root object, label and selection marker; SetActive and
 * OnSelect toggle the root or the marker and do nothing when that reference is unassigned.
 */
using UnityEngine;

[System.Serializable]
public class UICharacterInfoButton
{
	public GameObject obj;
	public UILabel textLb;
	public GameObject selectObj;
	
	#region Memory Info
	~UICharacterInfoButton()
	{
		obj = null;
		textLb = null;
		selectObj = null;
	}
	#endregion
	
	public void SetActive(bool isSwitch)
	{
		if(obj != null)
		{
			obj.SetActive(isSwitch);
		}
	}
	public void OnSelect(bool isSwitch)
	{
		if(selectObj != null)
		{
			selectObj.SetActive(isSwitch);
		}
	}
}
