/*
 * Shows the tutorial outro panel. OpenOutro fills the step and title labels, fades the title in
 * and spawns three copies of the effect prefab at fixed positions, 0.45 seconds apart. Awake loads
 * the UI effect camera prefab only when no object with that name exists. TweenComplete ends the
 * current tutorial event sequence, and ClosePanel hides the spawned effects and resets the title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialOutroEvent : MonoBehaviour
{
	public UILabel			tutorialTitleLb;
	public UILabel			titleLb;
	private TweenAlpha		titleTweenAlpha;
	public GameObject		effect;
	List<GameObject>		effectList = new List<GameObject>();
	
	void Awake ()
	{
		if(GameObject.Find("UI_Effect_Camera") == null)
		{
			Magi.LoadAssetbundle.LoadPrefabComplateCB LoadPrefabFinished = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadCameraComplateCB);
			PrefabManager.Instance.LoadPrefab(string.Empty, "Etc/Cameara/UI_Effect_Camera".ToLower(), System.Guid.Empty, LoadPrefabFinished, new object[0]);
		}
			
		titleTweenAlpha = titleLb.gameObject.GetComponent<TweenAlpha>();
		titleTweenAlpha.gameObject.SetActive(false);
	}
	
	public void OpenOutro()
	{
		if(!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(true);
		}
		
		// The #@Count@# token in the string is replaced with the current tutorial step number.
		tutorialTitleLb.text = MagiStringUtil.GetReplaceString(6000001, "#@Count@#", TutorialManager.Instance.GetCurrentTutorialStep.ToString());
		titleLb.text = MagiStringUtil.GetString(6001001);
		
		StartCoroutine("InstantiateEffect");
		titleTweenAlpha.gameObject.SetActive(true);
		titleTweenAlpha.PlayForward();
	}
	
	IEnumerator InstantiateEffect ()
	{
		GameObject effectObj = null;
		
		yield return new WaitForSeconds(0.45f);
		
		// Copies keep the prefab's rotation, and each one is tracked in effectList so that
		// ClosePanel can hide it.
		effectObj = Instantiate(effect, new Vector3(-0.565f, 0.442f, 0f), effect.transform.rotation) as GameObject;
		effectList.Add(effectObj);
		
		yield return new WaitForSeconds(0.45f);
		
		effectObj = Instantiate(effect, new Vector3(-1.089f, -0.456f, 0f), effect.transform.rotation) as GameObject;
		effectList.Add(effectObj);
		
		yield return new WaitForSeconds(0.45f);
		
		effectObj = Instantiate(effect, new Vector3(0.794f, -0.226f, 0f), effect.transform.rotation) as GameObject;
		effectList.Add(effectObj);
	}
	
	public void TweenComplete ()
	{
		TutorialManager.Instance.ClearEventSequence();
	}
	
	private void ClosePanel ()
	{
		for(int i = 0; i < effectList.Count; i++)
		{
			// Destroyed objects compare equal to null in Unity and are skipped.
			if(effectList[i] != null)
			{
				effectList[i].SetActive(false);
			}
		}
		
		titleTweenAlpha.gameObject.SetActive(false);
		titleTweenAlpha.ResetToBeginning();
		gameObject.SetActive(false);
	}
	
	void LoadCameraComplateCB (string tableName, GameObject o, System.Guid uid, string name, params object[] param)
	{
		GameObject viewChild = Instantiate(o) as GameObject;
		viewChild.transform.localPosition = Vector3.zero;
		viewChild.transform.localScale = Vector3.one;
		// Named so that the GameObject.Find check in Awake sees it and no second camera is loaded.
		viewChild.name = "UI_Effect_Camera";
	}
	
	void OnDestroy ()
	{
		tutorialTitleLb = null;
		titleLb = null;
		titleTweenAlpha = null;
		effect = null;
		effectList = null;
	}
}
