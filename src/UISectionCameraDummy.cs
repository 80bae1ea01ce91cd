using UnityEngine;

/// <summary>
/// The camera's local pose under a section's camera dummy; rotation is in Euler angles.
/// </summary>
[System.Serializable]
public class UISectionCameraDummy
{
	public Vector3 position;
	public Vector3 rotation;
}
