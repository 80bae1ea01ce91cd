/*
 * Plays an intro movie, then shows each sprite in splashSpriteNames in turn with a fade in and a
 * fade out, and loads nextSceneName after the last sprite or on the first click. TweenPlay
 * advances the index and fades in. TweenAlphaComplete reads the sprite's alpha: back at the
 * tween's start value means the next sprite begins, otherwise the fade out is scheduled after
 * completeWaitTime.
 */
using UnityEngine;
using System.Collections;

public class SplashLoadScene : MonoBehaviour
{
	public UISprite		splashSp;
	private TweenAlpha	tweenSplashSp;
	public string[]		splashSpriteNames;
	
	public string		nextSceneName = string.Empty;
	public float		completeWaitTime = 1f;
	public float		waitTime = 0.1f;

	/// <summary>
	/// Starts at -1 so that the first increment in TweenPlay lands on 0.
	/// </summary>
	private int			splashSpIndex = -1;
	
	private bool		isOnClick;
	
	void Awake ()
	{
		tweenSplashSp = splashSp.GetComponent<TweenAlpha>();
		splashSpIndex = -1;
		
		tweenSplashSp.ResetToBeginning();
		
		if(tweenSplashSp != null)
		{
			tweenSplashSp.gameObject.SetActive(false);
		}
	
		ImmersiveMode.AddCurrentActivity(); 
		StartCoroutine("GoogleLogoPlay");
		
	}
		
	IEnumerator GoogleLogoPlay()
	{
		Handheld.PlayFullScreenMovie ("googleplay_logo.mp4", Color.white, FullScreenMovieControlMode.Hidden,FullScreenMovieScalingMode.AspectFit);
		yield return new WaitForSeconds(1.5f);
		StartCoroutine("TweenPlay");
	}
	
	IEnumerator TweenPlay ()
	{
		splashSpIndex ++;
		
		// Past the last sprite, the scene moves on.
		if(splashSpIndex.Equals(splashSpriteNames.Length))
		{
			OnNextScene();
		}
		else
		{
			// There is no delay before the first sprite; later sprites wait waitTime first.
			if(!splashSpIndex.Equals(0))
			{
				yield return new WaitForSeconds(waitTime);
			}
			
			splashSp.spriteName = splashSpriteNames[splashSpIndex];
			
			tweenSplashSp.gameObject.SetActive(true);
			tweenSplashSp.PlayForward();
		}
	}
	
	IEnumerator TweenReverse ()
	{
		yield return new WaitForSeconds(completeWaitTime);
		tweenSplashSp.PlayReverse();
	}
	
	public void TweenAlphaComplete (UISprite sprite)
	{
		// Compared as whole percentages, so small float drift is ignored: alpha 0.004 and a from
		// value of 0 both give 0, which counts as a finished fade out.
		if(Mathf.RoundToInt(sprite.alpha * 100f).Equals((int)(tweenSplashSp.from * 100)))
		{
			StartCoroutine("TweenPlay");
		}
		else
		{
			StartCoroutine("TweenReverse");
		}
	}

	public void OnSplashClick ()
	{
		// Keeps repeated clicks from starting several loads.
		if(isOnClick)
			return;
				
		OnNextScene();
		
		isOnClick = true;
	}
	
	private void OnNextScene ()
	{
		// Stops pending sprite and delay coroutines before the load begins.
		StopAllCoroutines();
		StartCoroutine("SceneLoad", nextSceneName);
	}
	
	IEnumerator SceneLoad (string strSceneName)
	{
		AsyncOperation async = Application.LoadLevelAsync(strSceneName);
		while (!async.isDone)
		{
			yield return true;
		}
	}
	
	void OnDestroy ()
	{
		splashSp = null;
		tweenSplashSp = null;
		splashSpriteNames = null;
	}
}
