using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One part of a stage map. Its child RespawnPoints add themselves to respawnPoint in their Awake.
/// </summary>
public class Section : MonoBehaviour
{
	[HideInInspector]
	public List<RespawnPoint> respawnPoint = new List<RespawnPoint>();
}
