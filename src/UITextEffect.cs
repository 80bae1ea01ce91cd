/*
 * Shows a localized label. When the label carries a TweenAlpha, it is hidden first, then after
 * tweenStartTime seconds it is shown and faded in; TweenComplete hides it again.
 */
using System.Collections;
using UnityEngine;

public class UITextEffect : MonoBehaviour
{

	public UILabel textLb;
	public int textStringID;
	public float tweenStartTime;

	private TweenAlpha tweenTextAlpha;

	private void Awake()
	{
		tweenTextAlpha = textLb.gameObject.GetComponent<TweenAlpha>();
		textLb.text = MagiStringUtil.GetString(textStringID);

		// Without a TweenAlpha the label simply stays visible with its text.
		if (tweenTextAlpha != null)
		{
			textLb.gameObject.SetActive(false);
			StartCoroutine("TweenStart");
		}
	}

	private IEnumerator TweenStart()
	{
		yield return new WaitForSeconds(tweenStartTime);
		textLb.gameObject.SetActive(true);
		tweenTextAlpha.PlayForward();
	}

	public void TweenComplete()
	{
		textLb.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		textLb = null;
		tweenTextAlpha = null;
	}
}
