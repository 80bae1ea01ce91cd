/*
 * Toast text line that can be animated during Init or later through Play, and that removes itself
 * once its panel tween completes.
 */
using UnityEngine;

public class UIToastText : MonoBehaviour
{
	public UILabel textLb;

	private TweenAlpha tweenAlpha;
	private TweenPosition tweenPosition;
	/// <summary>
	/// True while the tweens play; DestroyMe does nothing until PanelTweenComplete clears it.
	/// </summary>
	private bool isPlay;

	public void Init(string text, bool isPlay = false)
	{
		tweenAlpha = gameObject.GetComponent<TweenAlpha>();
		tweenPosition = gameObject.GetComponent<TweenPosition>();

		textLb.text = text;

		if (isPlay)
		{
			Play();
		}
	}

	public void Play()
	{
		if (tweenAlpha != null)
		{
			tweenAlpha.PlayForward();
		}

		if (tweenPosition != null)
		{
			tweenPosition.PlayForward();
		}

		isPlay = true;
	}

	public void DestroyMe()
	{
		if (isPlay)
		{
			return;
		}

		Destroy(this.gameObject);
	}

	public void PanelTweenComplete()
	{
		isPlay = false;
		DestroyMe();
	}

	private void OnDestroy()
	{
		textLb = null;
		tweenAlpha = null;
		tweenPosition = null;
	}
}
