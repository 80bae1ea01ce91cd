/*
 * Fills one gear row. The first item of the list supplies the name, option text and set-effect
 * text, and each item is shown in a gear icon whose clicks go to the book's gear list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BookGearListItem : MonoBehaviour {
	public UILabel nameLb;
	public UILabel optionLb;
	public UILabel setEffectLb;
	public UIGearIcon[] gearIconGroup;

	public void SetItem(List<ItemTableManager.STable> itemList) {
		if (itemList != null) {
			// A non-null list must hold at least one item, since the first entry is read without a
			// check.
			ItemTableManager.STable basicItem = itemList[0];
			if (nameLb != null) {
				nameLb.text = MagiStringUtil.GetString(basicItem.descString);
			}
			SetOptionText(basicItem);
			SetGearSetEffectText(basicItem);

			UIEventListener iconListener = null;
			for (int i = 0; i < itemList.Count; i++) {
				// Indexes past the last icon are clamped to it: with three icons and five items,
				// items 2, 3 and 4 all land on icon 2, and the last one written stays.
				gearIconGroup[Mathf.Clamp(i, 0, gearIconGroup.Length - 1)].SetItem(itemList[i]);

				// A listener is added only when the icon has none, so calling SetItem again does
				// not stack click handlers.
				if (gearIconGroup[Mathf.Clamp(i, 0, gearIconGroup.Length - 1)].gameObject.GetComponent<UIEventListener>() == null) {
					iconListener = gearIconGroup[Mathf.Clamp(i, 0, gearIconGroup.Length - 1)].gameObject.AddComponent<UIEventListener>();
					iconListener.onClick += LobbySceneScriptManager.Instance.m_BookEvent.uiGearList.OnGearSelect;
				}
			}
		}
	}

	void SetOptionText(ItemTableManager.STable basicItem) {
		// Needs at least two options; with fewer, the label keeps its previous text.
		if (optionLb != null && basicItem.optionList.Count >= 2) {
			optionLb.text = MagiStringUtil.GetReplaceString(1006324, "#@Option01@#", MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(basicItem.optionList[0].option)),
															"#@Option02@#", MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(basicItem.optionList[1].option)));
		}
	}

	void SetGearSetEffectText(ItemTableManager.STable basicItem) {
		if (setEffectLb != null) {
			ItemSetEffectTableManager.STable table = null;
			// The set effect is looked up by the item's shape; if none is found, the label is left
			// unchanged.
			if (ItemSetEffectTableManager.Instance.FindTable((int)basicItem.shape, out table)) {
				setEffectLb.text = MagiStringUtil.GetReplaceString(1006325, "#@SetOption@#", MagiStringUtil.GetString(ItemTableManager.Instance.GetOptionNameString(table.setOption.option)));
			}
		}
	}

	void OnDestroy() {
		nameLb = null;
		optionLb = null;
		setEffectLb = null;
		gearIconGroup = null;
	}
}
