/*
 * Tooltip that appears at a given world position with a scale tween. CloseFrame hides it again and
 * rewinds the tween for the next open.
 */
using UnityEngine;

public class UITextTooltip : MonoBehaviour
{

	public GameObject tweenGroup;
	private TweenScale tweenScale;

	public UISprite bgSp;
	public UILabel titleLb;
	public UILabel textLb;

	/// <summary>
	/// Horizontal padding added to the text width when the background is sized.
	/// </summary>
	private int addWidth = 30;

	private void Awake()
	{
		tweenScale = tweenGroup.GetComponent<TweenScale>();

		textLb.text = string.Empty;

		tweenScale.ResetToBeginning();
		this.gameObject.SetActive(false);
	}

	public void OpenFrame(string text, Vector3 position)
	{
		this.gameObject.transform.position = position;
		this.gameObject.SetActive(true);
		SetFrame(text);
		tweenScale.PlayForward();
	}

	/// <summary>
	/// Title-and-text variant: sets both labels but leaves the background width unchanged.
	/// </summary>
	public void OpenFrame(string title, string text, Vector3 position)
	{
		this.gameObject.transform.position = position;
		this.gameObject.SetActive(true);

		if (titleLb != null)
		{
			titleLb.text = title;
		}

		if (textLb != null)
		{
			textLb.text = text;
		}

		tweenScale.PlayForward();
	}

	public void CloseFrame()
	{
		tweenScale.ResetToBeginning();
		this.gameObject.SetActive(false);
	}

	public void TweenComplete()
	{

	}

	private void SetFrame(string text)
	{
		if (textLb != null)
		{
			textLb.text = text;
		}

		if (bgSp != null)
		{
			// The width is the text width plus 30, kept within 96 to 512: a label 40 wide gives
			// 96, 300 gives 330 and 600 gives 512.
			bgSp.width = Mathf.Clamp(textLb.width + addWidth, 96, 512);
		}
	}

	private void OnDestroy()
	{
		tweenGroup = null;
		tweenScale = null;
		bgSp = null;
		titleLb = null;
		textLb = null;
	}
}
