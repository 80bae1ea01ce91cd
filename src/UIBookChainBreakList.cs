/*
 * Shows the chain-break list. Each opening clears the grid, adds one list item per table entry and
 * resets the scroll view to its start, and closing clears the grid again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBookChainBreakList : MonoBehaviour {
	public UIScrollView chainBreakView;
	public UIGrid chainBreakGrid;
	public UIScrollBar chainBreakScroll;

	public GameObject listItem;

	// Open Frame
	public void OpenFrame() {
		gameObject.SetActive(true);
		UpdateList();
	}

	// Close Frame
	public void CloseFrame() {
		DeleteGridList(chainBreakGrid.transform);
		gameObject.SetActive(false);
	}

	void UpdateList() {
		DeleteGridList(chainBreakGrid.transform);
		List<ChainBreakTableManager.STable> stList = new List<ChainBreakTableManager.STable>();
		// If the table lookup fails, the grid stays empty but the view is still reset.
		if(ChainBreakTableManager.Instance.GetCharacterSetEffectList(ref stList))
		{
			GameObject obj = null;
			ChainBreakListItem item = null;

			for(int i = 0; i < stList.Count; i ++)
			{
				obj = NGUITools.AddChild(chainBreakGrid.gameObject, listItem);
				item = obj.GetComponent<ChainBreakListItem>();
				item.SetItem(stList[i]);
			}
		}
		ResetPositionView();
	}

	void DeleteGridList(Transform grid) {
		int childCount = grid.childCount;
		if (childCount <= 0) {
			return;
		}

		// Children are removed from last to first, so indexes not yet visited stay valid even if a
		// destroy detaches a child at once.
		for (int i = (childCount - 1); i >= 0; i--) {
			Transform t = grid.GetChild(i);
			if (t == null) {
				continue;
			}
			NGUITools.Destroy(t.gameObject);
		}
	}

	void ResetPositionView() {
		SpringPanel springPanel = chainBreakView.GetComponent<SpringPanel>();
		// Zeroing the spring target stops a running spring from pulling the view back to an old
		// offset.
		if (springPanel) {
			Vector3 pos = springPanel.target;
			pos.Set(0, 0, 0);
			springPanel.target = pos;
		}
		chainBreakScroll.value = 0;
		chainBreakGrid.Reposition();
		chainBreakView.UpdatePosition();
	}

	void OnDestroy() {
		chainBreakView = null;
		chainBreakGrid = null;
		chainBreakScroll = null;
		listItem = null;
	}
}
