/*
 * Self-destroying toast: Init fetches the tweens, sets the text, then slides and fades it in.
 * TextTweenComplete waits waitTime before fading the panel, and PanelTweenComplete destroys the
 * object.
 */
using System.Collections;
using UnityEngine;

public class UIToastMessage : MonoBehaviour
{
	public UILabel textLb;
	public float waitTime;

	private TweenAlpha panelTweenAlpha;
	private TweenAlpha textTweenAlpha;
	private TweenPosition textTweenPosition;

	private void Awake()
	{
		textLb.gameObject.SetActive(false);
	}

	public void Init(string text)
	{
		// The tweens are looked up here rather than in Awake, so Init must run before either
		// completion handler.
		panelTweenAlpha = gameObject.GetComponent<TweenAlpha>();
		textTweenAlpha = textLb.gameObject.GetComponent<TweenAlpha>();
		textTweenPosition = textLb.gameObject.GetComponent<TweenPosition>();

		textLb.text = text;
		textLb.gameObject.SetActive(true);

		textTweenPosition.PlayForward();
		textTweenAlpha.PlayForward();
	}

	public void TextTweenComplete()
	{
		StartCoroutine("StartPanelTween");
	}

	private IEnumerator StartPanelTween()
	{
		yield return new WaitForSeconds(waitTime);
		panelTweenAlpha.PlayForward();
	}

	public void PanelTweenComplete()
	{
		Destroy(this.gameObject);
	}

	private void OnDestroy()
	{
		textLb = null;
		panelTweenAlpha = null;
		textTweenAlpha = null;
		textTweenPosition = null;
	}
}
