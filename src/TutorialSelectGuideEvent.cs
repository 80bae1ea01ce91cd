/*
 * Places a selection circle at the event's position and, if the event names a prefab, loads it
 * asynchronously and parents it here as guideObj, replacing any earlier guide. A click on the
 * select target ends the current tutorial event sequence. ClosePanel unpauses the game in dungeon
 * mode, drops the guide and hides the panel.
 */
using UnityEngine;

public class TutorialSelectGuideEvent : MonoBehaviour
{
	public GameObject		selectCircle;

	private GameObject		guideObj;
	
	void Awake ()
	{
		selectCircle.SetActive(false);
	}
	
	public void OpenTutorialSelectGuide (EventSequenceTableManager.EventSequence currentEventSequence)
	{
		selectCircle.transform.localPosition = currentEventSequence.position;
		
		// The previous guide is destroyed only when a new prefab is requested.
		if(!currentEventSequence.prefabPath.Equals(string.Empty))
		{
			if(guideObj != null)		Destroy(guideObj);
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB LoadPrefabFinished = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadGuideFrameCompleteCB);
			PrefabManager.Instance.LoadPrefab(string.Empty, currentEventSequence.prefabPath.ToLower(), System.Guid.Empty, LoadPrefabFinished, new object[0]);
		}
		
		selectCircle.SetActive(true);
		gameObject.SetActive(true);
	}
	
	public void OnSelectClick ()
	{
		TutorialManager.Instance.ClearEventSequence();
	}
	
	private void ClosePanel ()
	{
		if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
		{
			// Undoes a dungeon pause: time scale returns to 1 and the pause flag clears.
			Time.timeScale = 1f;
			GameManager.Instance.GamePause = false;
		}
		
		if(guideObj != null)		Destroy(guideObj);
			
		selectCircle.SetActive(false);
		gameObject.SetActive(false);
	}
	
	void LoadGuideFrameCompleteCB (string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		if(go == null)
		{
			return;
		}
		
		guideObj = NGUITools.AddChild(gameObject, go, true, true);
	}

	void OnDestroy ()
	{
		selectCircle = null;
		guideObj = null;
	}
}
