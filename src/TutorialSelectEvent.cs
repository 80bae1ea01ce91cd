/*
 * Shows a selection circle at the event's position. When the event names a prefab, it loads that
 * prefab and attaches it under this panel as guideObj, destroying any earlier guide first.
 * ClosePanel restores the time scale and unpauses the game in dungeon mode, destroys the guide and
 * hides the panel.
 */
using UnityEngine;

public class TutorialSelectEvent : MonoBehaviour
{
	public GameObject		selectCircle;
	
	private GameObject		guideObj;
	
	void Awake ()
	{
		selectCircle.SetActive(false);
	}
	
	public void OpenTutorialSelect (EventSequenceTableManager.EventSequence currentEventSequence)
	{
		selectCircle.transform.localPosition = currentEventSequence.position;
		
		// An empty prefabPath keeps whatever guide is already attached.
		if(!currentEventSequence.prefabPath.Equals(string.Empty))
		{
			if(guideObj != null)		Destroy(guideObj);
			
			Magi.LoadAssetbundle.LoadPrefabComplateCB LoadPrefabFinished = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadGuideFrameCompleteCB);
			PrefabManager.Instance.LoadPrefab(string.Empty, currentEventSequence.prefabPath.ToLower(), System.Guid.Empty, LoadPrefabFinished, new object[0]);
		}
		
		selectCircle.SetActive(true);
		gameObject.SetActive(true);
	}
	
	private void ClosePanel ()
	{
		if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
		{
			Time.timeScale = 1f;
			GameManager.Instance.GamePause = false;
		}
		
		if(guideObj != null)		Destroy(guideObj);
			
		selectCircle.SetActive(false);
		gameObject.SetActive(false);
	}
	
	void LoadGuideFrameCompleteCB (string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		// A failed load leaves guideObj as it was.
		if(go == null)
		{
			return;
		}
		
		// Attached as a child so that hiding this panel also hides the guide.
		guideObj = NGUITools.AddChild(gameObject, go, true, true);
	}

	void OnDestroy ()
	{
		selectCircle = null;
		guideObj = null;
	}
}
