// Small working replacement for NGUI's click receivers (UIButton, UIEventListener, UIToggle): each
// answers the OnClick message that a tap sends to its object.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tapped objects get OnClick: a button runs its list as current, a listener forwards clicks and
/// presses, a toggle switches within its group.
/// </summary>
public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;
	/// <summary>
	/// Sprite names are stored only; NGUI swaps them by state.
	/// </summary>
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	void OnClick()
	{
		if (!isEnabled)
			return;
		UIButton before = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = before;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void TouchDelegate();

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	/// <summary>Raised when a touch goes down on the object (a member this game's NGUI copy adds).</summary>
	public TouchDelegate onTouch;

	void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null)
			onPress(gameObject, isPressed);
		if (isPressed && onTouch != null)
			onTouch();
	}

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] private bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value)
				return;
			mValue = value;
			if (value && group != 0)
			{
				foreach (UIToggle other in transform.root.GetComponentsInChildren<UIToggle>(true))
				{
					if (other != this && other.group == group)
						other.value = false;
				}
			}
			UIToggle before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}

	void OnClick()
	{
		value = group != 0 || !value;
	}
}
