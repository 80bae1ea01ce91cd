using UnityEngine;

/// <summary>
/// Effect part that hits the characters around it after a delay, for the model that spawned it.
/// Model sets parent and turns it on when the event allows hits; the hitting belongs to the
/// dungeon play.
/// </summary>
public class HitSphereAfterTime : MonoBehaviour
{
	[HideInInspector]
	public Model parent = null;
}
