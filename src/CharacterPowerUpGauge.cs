using UnityEngine;

/// <summary>
/// The team power-up charge gauge that PowerUpFrame puts over the HUD.
/// </summary>
public class CharacterPowerUpGauge : MonoBehaviour
{
	public UISlider gaugeSl;

	private float drainTime_;
	private float drainEnd_;

	/// <summary>
	/// A count of 30 with a trigger of 100 fills the gauge to 0.3; counts past the trigger stay full.
	/// </summary>
	public void SetComboValue(int count, int maxCount)
	{
		drainEnd_ = 0f;
		gaugeSl.value = maxCount > 0 ? Mathf.Clamp01((float)count / (float)maxCount) : 0f;
	}

	/// <summary>
	/// While the power-up lasts, the full gauge empties over its duration (real time, as
	/// PowerUpFrame times the release).
	/// </summary>
	public void SetComboValue(float duration)
	{
		drainTime_ = duration;
		drainEnd_ = Time.realtimeSinceStartup + duration;
		gaugeSl.value = 1f;
	}

	void Update()
	{
		if (drainEnd_ <= 0f)
			return;
		float left = drainEnd_ - Time.realtimeSinceStartup;
		gaugeSl.value = drainTime_ > 0f ? Mathf.Clamp01(left / drainTime_) : 0f;
		if (left <= 0f)
			drainEnd_ = 0f;
	}
}
