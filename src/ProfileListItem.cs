/*
 * Builds one titled group of profile icons inside a grid. Each public Set method instantiates
 * enough row templates for its ids, fills the row slots in order and returns the group's height.
 * SetDefaultGroupItem takes a code-to-sprite-name table and marks its slots as default icons.
 * SetGroupItem takes character codes and looks up each sprite name in CharacterTableManager. Every
 * filled slot gets the parent ProfileEvent's click handler, so SetProfileFrame must be assigned
 * before either Set method runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileListItem : MonoBehaviour {
	private ProfileEvent parentProfileFrame;
	public ProfileEvent SetProfileFrame {
		set { parentProfileFrame = value; }
	}
	public UIGrid listGrid;
	public PlayerItemList itemGroup;

	/// <summary>
	/// Height of one row of icons and of the group title, in the units of the returned height.
	/// </summary>
	private int characterItemGroupHeight	= 90;
	private int titleGroupHeight			= 40;
	
	public int SetDefaultGroupItem(Dictionary<int, string> characterIconNameTable, out List<CharacterIcon_Profile> profileList) {
		profileList		= new List<CharacterIcon_Profile>();

		int lineCount	= GetLineCount(characterIconNameTable.Count);
		List<CharacterIcon_Profile> iconGroupList	= new List<CharacterIcon_Profile>();
		for(int i=0; i<lineCount; ++i) {
			GameObject gridItem			= NGUITools.AddChild(listGrid.gameObject, itemGroup.gameObject);
			PlayerItemList item			= gridItem.GetComponent<PlayerItemList>();
			iconGroupList.AddRange(item.GetProfileItemList);
		}
		SetCharacterItem(iconGroupList, characterIconNameTable);
		listGrid.Reposition();

		profileList		= iconGroupList;
		// For 7 icons GetLineCount gives 2, so the returned height is 2 * 90 + 40 = 220.
		return	(lineCount * characterItemGroupHeight + titleGroupHeight);
	}

	private void SetCharacterItem(List<CharacterIcon_Profile> iconList, Dictionary<int, string> characterIconNameTable) {
		int index	= 0;

		// Slots are filled in the dictionary's key enumeration order, one slot per entry.
		foreach(int monCode in characterIconNameTable.Keys) {
			iconList[index].iconSp.spriteName	= characterIconNameTable[monCode];
			iconList[index].CheckIconID			= monCode;
			iconList[index].CheckDefaultIcon	= true;

			iconList[index].gameObject.GetComponent<UIEventListener>().onClick	+= parentProfileFrame.OnCharacterIconClick;
			iconList[index].characterGroup.SetActive(true);

			++index;
		}
	}

	public int SetGroupItem(List<int> characterIDList, out List<CharacterIcon_Profile> profileList) {
		profileList		= new List<CharacterIcon_Profile>();

		int lineCount	= GetLineCount(characterIDList.Count);

		List<CharacterIcon_Profile> iconGroupList	= new List<CharacterIcon_Profile>();
		for(int i=0; i<lineCount; ++i) {
			GameObject gridItem			= NGUITools.AddChild(listGrid.gameObject, itemGroup.gameObject);
			PlayerItemList item			= gridItem.GetComponent<PlayerItemList>();
			iconGroupList.AddRange(item.GetProfileItemList);
		}
		SetCharacterItem(iconGroupList, characterIDList);
		listGrid.Reposition();

		profileList		= iconGroupList;
		return	(lineCount * characterItemGroupHeight + titleGroupHeight);
	}

	private void SetCharacterItem(List<CharacterIcon_Profile> iconList, List<int>  characterIDList) {
		CharacterTableManager.CTable characterTable	= null;
		for(int i=0; i<characterIDList.Count; ++i) {
			// A code missing from the character table leaves slot i empty rather than shifting
			// later codes down.
			if(false == CharacterTableManager.Instance.FindTable(characterIDList[i], out characterTable)) {
				continue;
			}
			iconList[i].iconSp.spriteName		= characterTable.IconName;
			iconList[i].CheckIconID				= characterIDList[i];

			iconList[i].gameObject.GetComponent<UIEventListener>().onClick	+= parentProfileFrame.OnCharacterIconClick;
			iconList[i].characterGroup.SetActive(true);
		}
	}

	/// <summary>
	/// Rounds up to whole rows of 5, with a minimum of one row: 0 or 5 give 1, 7 gives 2, 10 gives
	/// 2 and 11 gives 3.
	/// </summary>
	private int GetLineCount(int count) {
		int lineCount	= count / 5;
		if(0 < lineCount) {
			if(0 < count % 5) {
				return ++lineCount;
			}
			return lineCount;
		}
		return 1;
	}

	private void OnDestroy() {
		parentProfileFrame	= null;
		listGrid	= null;
		itemGroup	= null;
	}
}
