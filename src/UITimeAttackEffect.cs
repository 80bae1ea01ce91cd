/*
 * Time attack banner that shows a gold amount. TitleInit fills the title and opens the panel; the
 * background fades in and the title follows after intervalTweenTitle. The first TweenAlphaComplete
 * schedules both fades in reverse after intervalClose, and the next one closes the panel and
 * clears the flag.
 */
using System.Collections;
using UnityEngine;

public class UITimeAttackEffect : MonoBehaviour
{

	public TweenAlpha tweenBg;
	private TweenAlpha tweenTitleGroup;

	public UILabel titleLb;

	public float intervalTweenTitle;
	public float intervalClose;

	private bool isTweenComplete = false;

	private void Awake()
	{
		tweenTitleGroup = titleLb.GetComponent<TweenAlpha>();
		titleLb.text = string.Empty;

		tweenBg.gameObject.SetActive(false);
		tweenTitleGroup.gameObject.SetActive(false);
	}

	public void TitleInit(int gold)
	{
		// The gold value is formatted with group separators and no decimals, so 12345 becomes
		// 12,345 in cultures that use commas.
		titleLb.text = MagiStringUtil.GetReplaceString(2410012, "#@Value@#", string.Format("{0:n0}", gold));

		OpenPanel();
	}

	private void OpenPanel()
	{
		this.gameObject.SetActive(true);
		StartCoroutine("StartTweenAlpha", true);
	}

	public void ClosePanel()
	{
		// Clearing the flag lets the next open run the full fade-in and fade-out cycle again.
		isTweenComplete = false;
		this.gameObject.SetActive(false);
	}

	private IEnumerator StartTweenAlpha(bool isSwitch)
	{
		if (isSwitch)
		{
			tweenBg.gameObject.SetActive(true);
			tweenBg.PlayForward();
			yield return new WaitForSeconds(intervalTweenTitle);
			tweenTitleGroup.gameObject.SetActive(true);
			tweenTitleGroup.PlayForward();
		}
		else
		{
			yield return new WaitForSeconds(intervalClose);
			tweenTitleGroup.PlayReverse();
			tweenBg.PlayReverse();
		}
	}

	public void TweenAlphaComplete()
	{
		if (!isTweenComplete)
		{
			isTweenComplete = true;
			StartCoroutine("StartTweenAlpha", false);
		}
		else
		{
			ClosePanel();
		}
	}

	private void OnDestroy()
	{
		tweenBg = null;
		tweenTitleGroup = null;
		titleLb = null;
	}

}
