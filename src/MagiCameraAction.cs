/*
 * Plays a scripted camera move followed by a shake. Awake places an empty marker object at each
 * node of itweenPath, parented to the path object. Start then sends the markers' positions to the
 * main camera's MagiCameraGame, which follows them while looking at the active player. After
 * waiting delayTime real seconds, Start copies cameraShake's settings into the main camera's
 * CameraRumble and calls Shake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagiCameraAction : MonoBehaviour
{
	public float delayTime;
	
	public MagiMecanimEventCameraShake cameraShake;
	public iTweenPath itweenPath;
	public float tweenSpeed = 0.0f;
	public iTween.EaseType nodeType = iTween.EaseType.linear;
	private bool isLoadComplete = false;
	private List<GameObject> posFlagList = new List<GameObject>();
	
	private void Awake()
	{
		posFlagList.Clear();
		
		if(itweenPath != null)
		{
			GameObject posObj = null;
			
			for(int i=0; i < itweenPath.nodes.Count; i++)
			{
				// Markers are named 1_Pos, 2_Pos and so on, numbered from one in node order.
				posObj = new GameObject(string.Format("{0}_Pos", (i+1).ToString()));
				posObj.transform.parent = itweenPath.gameObject.transform;
				posObj.transform.position = itweenPath.nodes[i];
				
				posFlagList.Add(posObj);
			}
		}
		
		isLoadComplete = true;
	}
	
	private IEnumerator Start()
	{
		while(!isLoadComplete)
		{
			yield return null;
		}
		
		CameraMove();
		
		// Real time is used so that slow motion does not stretch the delay. With delayTime 1.5 and
		// a start at 10.0 s, the shake fires on the first frame after 11.5 s.
		float timer = (delayTime + Time.realtimeSinceStartup);
		while(timer >= Time.realtimeSinceStartup)
		{
			yield return null;
		}
		CameraRumble();
	}
	public void SetObject(Vector3 position, Vector3 scale, Quaternion rotate)
	{
		gameObject.transform.position = position;
		gameObject.transform.localScale = scale;
		gameObject.transform.rotation = rotate;
	}
	private void CameraRumble()
	{
		CameraRumble rumble = Camera.main.GetComponent<CameraRumble>();
		
		if(rumble == null)
			return;
				
		rumble.shakeType			 = cameraShake.shakeType;
		rumble.numberOfShakes 		 = cameraShake.numberOfShakes;
		rumble.shakeAmount 			 = cameraShake.shakeAmount;
		rumble.rotationAmount		 = cameraShake.rotationAmount;
		rumble.distance 			 = cameraShake.distance;
		rumble.speed 				 = cameraShake.speed;
		rumble.decay 				 = cameraShake.decay;
		rumble.guiShakeModifier 	 = cameraShake.guiShakeModifier;
		rumble.multiplyByTimeScale 	 = cameraShake.multiplyByTimeScale;
		
		rumble.Shake();
	}
	
	private void CameraMove()
	{
		MagiCameraGame script = Camera.main.GetComponent<MagiCameraGame>();
		
		GameObject characterObj = null;
		if(CharacterManager.Instance != null && CharacterManager.Instance.ActivePlayer != null)
		{
			characterObj = CharacterManager.Instance.ActivePlayer.gameObject;
		}
		
		List<Vector3> targetPos = new List<Vector3>();
		
		// With no itweenPath the list is empty, and MagiCameraGame.CameraMove then only stops
		// tweens. When there is no active player it also stops tweens and returns.
		if(posFlagList != null)
		{
			for(int i=0; i < posFlagList.Count; i++)
			{
				if(posFlagList[i] != null)
				{
					targetPos.Add(posFlagList[i].transform.position);
				}
			}
			
			if(script != null)
			{
				script.CameraMove(characterObj, targetPos, tweenSpeed, nodeType);
			}
		}
			
	}
	
	private void OnDestroy()
	{
		cameraShake = null;
	}
}
