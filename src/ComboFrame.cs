using UnityEngine;

/// <summary>
/// The hit combo counter of the battle HUD. Each OnCombo adds one hit and shows the count; the
/// counter hides and starts again from 0 when no hit comes for comboKeepTime seconds.
/// </summary>
public class ComboFrame : MonoBehaviour
{
	public GameObject comboGroup;
	public UILabel comboLb;
	public TweenScale comboTween;
	public float comboKeepTime = 2.0f;

	private int comboCount;
	private float lastComboTime;

	void Awake()
	{
		comboGroup.SetActive(false);
	}

	void Update()
	{
		if(comboGroup.activeSelf && Time.time - lastComboTime > comboKeepTime)
		{
			comboCount = 0;
			comboGroup.SetActive(false);
		}
	}

	public void OnCombo()
	{
		comboCount++;
		lastComboTime = Time.time;

		comboLb.text = comboCount.ToString();
		comboGroup.SetActive(true);

		if(comboTween != null)
		{
			comboTween.ResetToBeginning();
			comboTween.PlayForward();
		}
	}
}
