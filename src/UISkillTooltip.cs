/*
 * Floating tooltip that shows a skill's name and a description filled from its first three
 * properties at a given skill level, growing in with a TweenScale. Awake caches the tween and
 * hides the frame; OpenFrame moves it, fills the text and plays forward; CloseFrame rewinds it and
 * hides it.
 */
using UnityEngine;

public class UISkillTooltip : MonoBehaviour
{
	public GameObject tweenGroup;
	
	private TweenScale tweenScale = null;
	public UILabel titleLb;
	public UILabel textLb;
	
	void Awake()
	{
		tweenScale = tweenGroup.GetComponent<TweenScale>();
		titleLb.text = string.Empty;
		textLb.text = string.Empty;
		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);
	}
	
	public void OpenFrame(SkillTableManager.CTable skillTable, int skillLevel, Vector3 position)
	{
		gameObject.transform.position = position;
		gameObject.SetActive(true);
		
		SetSkillString(skillTable, skillLevel);
		
		tweenScale.PlayForward();
	}
	public void CloseFrame()
	{
		tweenScale.ResetToBeginning();
		gameObject.SetActive(false);
	}
	public void TweenComplete()
	{
	}
	private void SetSkillString(SkillTableManager.CTable skillTable, int skillLevel)
	{
		SkillPowerUpTableManager.STable levelTable = null;
		// An unknown level leaves the labels with their previous text.
		if(SkillPowerUpTableManager.Instance.FindTable(skillLevel, out levelTable) == false)
		{
			MagiDebug.LogError(string.Format("SkillLevelTable not found. {0}", skillLevel));
			return;
		}
		
		//스킬 해설 설정. ex) "100%의 근접공격력으로 [00f0ff]"물리"[ffffff]피해, [00f0ff]받는피해[ffffff]감소, [00f0ff]범위[ffffff]확장 [00e442](1.5m,1m,0)[ffffff], 추가 [00e442](0.1m,0m,0.1m)[ffffff] 증가"
		if(titleLb != null)
		{
			titleLb.text = MagiStringUtil.GetString(skillTable.nNameString);
		}
		// Targets pair with replacements by position: three base values, then three add values
		// scaled by the level's nPlusLevel; skillPropertyList must hold at least three entries.
		string[] target = { "#@Value01@#", "#@Value02@#", "#@Value03@#", "#@AddValue01@#", "#@AddValue02@#", "#@AddValue03@#" };
		string[] replace = { EditString(skillTable.skillPropertyList[0].value, true), EditString(skillTable.skillPropertyList[1].value, true) 
            , EditString(skillTable.skillPropertyList[2].value, true), EditString(skillTable.skillPropertyList[0].addValue * levelTable.nPlusLevel, false)
            , EditString(skillTable.skillPropertyList[1].addValue * levelTable.nPlusLevel, false), EditString(skillTable.skillPropertyList[2].addValue * levelTable.nPlusLevel, false) };
		if(textLb != null)
		{
			textLb.text = MagiStringUtil.GetReplaceString(skillTable.nDescString, target, replace);
		}
	}
	
	private string EditString(float value, bool isSwitch)
	{
		if (isSwitch)
		{
			// Turns a fraction into a percent with one decimal: 0.1234 × 1000 rounds to 123, × 0.1
			// gives "12.3%"; isSwitch only picks the colour tag.
			return string.Format("[20C4C6]{0}%[-]", ((Mathf.RoundToInt(value * 1000) * 0.1f).ToString("f1")));
		}
		else
		{
			return string.Format("[00FF8A]{0}%[-]", ((Mathf.RoundToInt(value * 1000) * 0.1f).ToString("f1")));
		}
	}
	
	#region Memory Info
	
	void OnDestroy()
	{
		tweenGroup = null;
		tweenScale = null;
		titleLb = null;
		textLb = null;
	}
	#endregion
}
