using UnityEngine;

/// <summary>
/// Drives a character by itself (enemies, and heroes in auto play). Callers only switch it on and
/// off; its decisions belong to the dungeon play.
/// </summary>
public class AICharacter : MonoBehaviour
{
}
