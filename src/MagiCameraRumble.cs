/*
 * Waits delayTime seconds of real time from Start, then copies cameraShake's settings into the
 * main camera's CameraRumble and calls Shake. Nothing happens if that component is missing.
 */
using UnityEngine;
using System.Collections;

public class MagiCameraRumble : MonoBehaviour
{
	public float delayTime;
	
	public MagiMecanimEventCameraShake cameraShake;
	
	private IEnumerator Start()
	{
		// realtimeSinceStartup ignores timeScale, so slow motion does not lengthen the delay. The
		// shake fires on the first frame after the timer has passed.
		float timer = (delayTime + Time.realtimeSinceStartup);
		while(timer >= Time.realtimeSinceStartup)
		{
			yield return null;
		}
		CameraRumble();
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
	
	private void OnDestroy()
	{
		cameraShake = null;
	}
}
