// Small working replacement for NGUI's lists (UIGrid, UIScrollView, UIScrollBar, UISlider): they keep
// their state; nothing is drawn.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
}

public class UIScrollBar : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
	public float value;

	/// <summary>The label that shows the value (a member this game's NGUI copy adds).</summary>
	public UILabel valueWidget;
}
