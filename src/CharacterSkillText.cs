using UnityEngine;

/// <summary>
/// The skill name popup shown at the caster's icon. It is cloned from CharacterManager.uiSkillText
/// and removes itself after lifeTime seconds, or earlier through DestroyMe.
/// </summary>
public class CharacterSkillText : MonoBehaviour
{
	public UILabel skillNameLb;
	public float lifeTime = 1.5f;

	public void Init(string skillName, Transform parent, Vector3 localPosition)
	{
		transform.parent = parent;
		transform.localPosition = localPosition;
		transform.localScale = Vector3.one;

		skillNameLb.text = skillName;
		gameObject.SetActive(true);

		Invoke("DestroyMe", lifeTime);
	}

	public void DestroyMe()
	{
		CancelInvoke("DestroyMe");
		Destroy(gameObject);
	}
}
