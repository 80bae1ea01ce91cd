using UnityEngine;

/// <summary>
/// Effect part that flies forward and hits the characters it meets, for the model that spawned it.
/// Model sets parent; the moving and hitting belong to the dungeon play.
/// </summary>
public class MoveObjectAndHitSphere : MonoBehaviour
{
	[HideInInspector]
	public Model parent = null;
}
