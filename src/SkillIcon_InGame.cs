/*
 * Holds one in-game skill icon's table entry and cooldown flag, and plays a light effect when the
 * skill comes off cooldown. SetSkillCoolTime acts only on a real change; moving to not-on-cooldown
 * loads the effect prefab asynchronously, and the callback creates it as a child of the icon at
 * its center.
 */
using UnityEngine;

public class SkillIcon_InGame : MonoBehaviour {
	public UISprite skillIconSp;
	public UISprite skillCoolTimeSp;
	public UILabel skillCoolTimeLb;

	private SkillTableManager.CTable skill_;
	private bool isSkillCoolTime;
	private string effectPath = "effect/effect_ui_lobby_etc/UI_light_03";
	
	public SkillTableManager.CTable SkillInfo {
		get {
			return skill_;
		}
		set {
			skill_ = value;
		}
	}

	public bool SkillCoolTimeCheck {
		get {
			return isSkillCoolTime;
		}
	}

	public void SetSkillCoolTime(bool isSwitch) {
		// A repeated value does nothing, so the effect plays once per change; calling with false
		// before any cooldown also does nothing.
		if(isSkillCoolTime.Equals(isSwitch)) {
			return;
		}

		isSkillCoolTime = isSwitch;

		if(!isSkillCoolTime) {
			Magi.LoadAssetbundle.LoadPrefabComplateCB loadComplateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadEffectCompleteCB);
			PrefabManager.Instance.LoadPrefab(string.Empty, effectPath.ToLower(), System.Guid.Empty, loadComplateCB);
		}
	}

	private void LoadEffectCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param) {
		// Each load creates a new copy, keeping the prefab's scale.
		GameObject effect = Instantiate(o) as GameObject;
		effect.transform.parent = this.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = o.transform.localScale;
	}

	private void OnDestroy() {
		skillIconSp = null;
		skillCoolTimeSp = null;
		skillCoolTimeLb = null;
		skill_ = null;
	}
}
