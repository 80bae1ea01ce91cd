// Small working replacement for NGUI's lists and bars (UIGrid, UIScrollView, UIScrollBar,
// UIDragScrollView, SpringPanel, UISlider): they keep their state; nothing is drawn.
using UnityEngine;

/// <summary>Lays its active children out in a row or column, ordered by name (same names keep their order), cellWidth/cellHeight apart.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;

	public Transform GetChild(int index)
	{
		return transform.GetChild(index);
	}

	public void Reposition()
	{
		System.Collections.Generic.List<Transform> list = new System.Collections.Generic.List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeSelf)
				list.Add(transform.GetChild(i));
		}
		list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(list, t => t.name, System.StringComparer.Ordinal));
		for (int i = 0; i < list.Count; i++)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int pos = maxPerLine > 0 ? i % maxPerLine : i;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(pos * cellWidth, -line * cellHeight, 0f)
				: new Vector3(line * cellWidth, -pos * cellHeight, 0f);
		}
	}
}

/// <summary>A scrolled list: there is no screen, so its position only resets.</summary>
public class UIScrollView : MonoBehaviour
{
	public bool isDragging;

	/// <summary>Whether the list may be dragged (a member this game's NGUI copy adds).</summary>
	public bool SetShouldMove = true;

	public void ResetPosition()
	{
		transform.localPosition = Vector3.zero;
	}

	public void UpdatePosition()
	{
	}
}

public class UIScrollBar : MonoBehaviour
{
	public float value;
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Springs a panel toward target; with no screen it is there at once.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
}

public class UISlider : MonoBehaviour
{
	public float value;
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;

	/// <summary>A second bar under the value (a member this game's NGUI copy adds).</summary>
	public UIWidget midgroundWidget;

	/// <summary>The label that shows the value (a member this game's NGUI copy adds).</summary>
	public UILabel valueWidget;
}
