/*
 * Shows a tutorial title frame. OpenTitleFrame sets the text and background and fades the group
 * in, TweenComplete starts a wait of waitTIme seconds, and Update then ends the current event
 * sequence once that wait expires.
 */
using UnityEngine;

public class TutorialTitleEvent : MonoBehaviour
{
	public float		waitTIme;
	
	public GameObject	titleGroup;

	private TweenAlpha	titleTweenAlpha;
	public UILabel		titleLb;
	public UISprite		bgSp;

	private float		delayValue;
	private bool		isWait;
	
	void Awake ()
	{
		titleLb.text = string.Empty;
		titleTweenAlpha = titleGroup.GetComponent<TweenAlpha>();
	}
	
	void Update ()
	{
		if(isWait)
		{
			// Uses real time, so the wait still expires while Time.timeScale is 0.
			if(Time.realtimeSinceStartup >= delayValue)
			{
				isWait = false;
				
				TutorialManager.Instance.ClearEventSequence();
			}
		}
	}
	
	public void OpenTitleFrame (EventSequenceTableManager.EventSequence currentEventSequence)
	{
		// Clears any pending wait left by an earlier open.
		isWait = false;
		
		if(!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(true);
		}
		
		titleLb.text = MagiStringUtil.GetString(currentEventSequence.stringID);
		// An empty bgSpriteName falls back to black_alpha_bg.
		bgSp.spriteName = currentEventSequence.bgSpriteName.Equals(string.Empty) ? "black_alpha_bg" : currentEventSequence.bgSpriteName;
		
		titleTweenAlpha.gameObject.SetActive(true);
		titleTweenAlpha.PlayForward();
	}
	
	public void TweenComplete ()
	{
		// For example, a completion at real time 10.0 with waitTIme 2 ends the wait at 12.0.
		delayValue = Time.realtimeSinceStartup + waitTIme;
		isWait = true;
	}
	
	private void ClosePanel ()
	{
		isWait = false;
		delayValue = 0f;
		
		if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
		{
			Time.timeScale = 1f;
			GameManager.Instance.GamePause = false;
		}
		
		titleTweenAlpha.ResetToBeginning();
		gameObject.SetActive(false);
	}
	
	void OnDestroy ()
	{
		titleGroup = null;
		titleTweenAlpha = null;
		titleLb = null;
		bgSp = null;
	}
}
