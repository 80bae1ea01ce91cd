// Small working replacement for NGUI's widgets (UIWidget, UISprite, UILabel): they keep their state;
// nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual void MakePixelPerfect()
	{
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public Color effectColor = Color.black;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
}

/// <summary>A sprite atlas: the art is a blank placeholder, so it lists only the sprite names it is given.</summary>
public class UIAtlas : MonoBehaviour
{
	public System.Collections.Generic.List<UISpriteData> spriteList = new System.Collections.Generic.List<UISpriteData>();
}

[System.Serializable]
public class UISpriteData
{
	public string name;
}

/// <summary>A panel: its alpha and depth apply to the widgets under it.</summary>
public class UIPanel : MonoBehaviour
{
	public int depth;
	public float alpha = 1f;
	public Vector2 viewSize = new Vector2(1280f, 720f);

	public Vector2 GetViewSize()
	{
		return viewSize;
	}
}
