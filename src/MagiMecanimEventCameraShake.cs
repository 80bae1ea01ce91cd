using UnityEngine;
using System;

/// <summary>
/// Camera shake settings carried by a mecanim event or a camera cue; copied into the main
/// camera's CameraRumble before it shakes.
/// </summary>
[Serializable]
public class MagiMecanimEventCameraShake
{
	public CameraRumble.ShakeType shakeType = CameraRumble.ShakeType.LocalPosition;
	public int numberOfShakes = 2;
	public Vector3 shakeAmount = Vector3.one;
	public Vector3 rotationAmount = Vector3.one;
	public float distance = 0.1f;
	public float speed = 50.0f;
	public float decay = 0.2f;
	public float guiShakeModifier = 1.0f;
	public bool multiplyByTimeScale = true;
}
