using UnityEngine;

/// <summary>
/// Drives a character from the player's taps in the dungeon. Callers only switch it on and off
/// (it is on for the active player); the taps and movement belong to the dungeon play.
/// </summary>
public class PlayerController : MonoBehaviour
{
}
