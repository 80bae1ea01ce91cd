// Stand-in for the CameraFade screen-fade plugin: nothing is drawn; a fade runs its time, then calls back.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	private bool isFadeIn_;
	private float fadeDuration_;
	private float elapsed_;
	private bool fading_;
	private System.Action onFadeFinish_;

	/// <summary>
	/// isFadeIn true fades the overlay colour in (the screen turns to it), false fades it out.
	/// OnFadeFinish, when given, is called once the duration has passed. A fade out that ends
	/// removes the fade object.
	/// </summary>
	public void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, System.Action OnFadeFinish)
	{
		isFadeIn_ = isFadeIn;
		fadeDuration_ = fadeDuration;
		elapsed_ = 0f;
		onFadeFinish_ = OnFadeFinish;
		fading_ = true;
	}

	private void Update()
	{
		if (!fading_)
			return;

		elapsed_ += Time.deltaTime;
		if (elapsed_ < fadeDuration_)
			return;

		fading_ = false;
		bool fadedIn = isFadeIn_;
		System.Action onFadeFinish = onFadeFinish_;
		onFadeFinish_ = null;

		if (onFadeFinish != null)
			onFadeFinish();

		// The callback may have started the next fade on this object.
		if (!fadedIn && !fading_)
			Destroy(gameObject);
	}
}
