using UnityEngine;

/// <summary>
/// One slot of the profile icon picker. CheckIconID is the icon number sent to the server;
/// CheckDefaultIcon marks icons from the default icon table rather than collected characters.
/// </summary>
public class CharacterIcon_Profile : MonoBehaviour {

	public AudioClip audioClip;
	public UISprite iconSp;
	public GameObject characterGroup;
	public GameObject selectObj;

	private int iconID;
	private bool isDefaultIcon;

	public int CheckIconID {
		get { return iconID; }
		set { iconID = value; }
	}

	public bool CheckDefaultIcon {
		get { return isDefaultIcon; }
		set { isDefaultIcon = value; }
	}

	/// <summary>
	/// Toggles the select marker. The picker calls it on the old slot and then on the new one.
	/// </summary>
	public void SetSelect() {
		if(null != selectObj) {
			selectObj.SetActive(!selectObj.activeSelf);
		}
	}

	private void OnDestroy() {
		audioClip = null;
		iconSp = null;
		characterGroup = null;
		selectObj = null;
	}
}
