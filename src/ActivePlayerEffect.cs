/*
 * Each frame, hides the indicator effect when there is no living active player, otherwise shows it
 * and moves it onto that player's shadow.
 */
using UnityEngine;

public class ActivePlayerEffect : MonoBehaviour
{

	public GameObject targetEffect;

	void Update()
	{
		if (CharacterManager.Instance.ActivePlayer == null ||
			!CharacterManager.Instance.ActivePlayer.CheckCharacterAlive)
		{
			if (targetEffect.activeSelf)
			{
				targetEffect.SetActive(false);
			}
			return;
		}
		else
		{
			if (!targetEffect.activeSelf)
			{
				targetEffect.SetActive(true);
			}

			transform.position = CharacterManager.Instance.ActivePlayer.shadowTransform_.position;
			// A shadow scale of 1 gives an effect scale of 9.5.
			transform.localScale = CharacterManager.Instance.ActivePlayer.shadowTransform_.localScale * 9.5f;
		}
	}

	private void OnDestroy()
	{
		targetEffect = null;
	}
}
