using UnityEngine;

/// <summary>
/// Debug helper that may sit in a test dungeon scene; Instance stays null in normal play.
/// </summary>
public class DungeonTestManager : MonoBehaviour
{
	private static DungeonTestManager instance_ = null;

	public static DungeonTestManager Instance
	{
		get { return instance_; }
	}

	void Awake()
	{
		instance_ = this;
	}

	/// <summary>
	/// Prints the damage each character dealt during the fight.
	/// </summary>
	public void PrintCumulativeDamage()
	{
		throw new System.NotImplementedException("dungeon play");
	}

	void OnDestroy()
	{
		instance_ = null;
	}
}
