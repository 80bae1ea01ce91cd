using UnityEngine;

/// <summary>
/// Drives a character by itself: an enemy, or a hero called beside the active one. Each frame it
/// attacks the nearest character of the other side in reach, or walks to it.
/// </summary>
public class AICharacter : MonoBehaviour
{
	private Character character_ = null;

	void Awake()
	{
		character_ = GetComponent<Character>();
	}

	void Update()
	{
		if( character_.CanAct )
		{
			character_.Fight( true );
		}
	}

	void OnDestroy()
	{
		character_ = null;
	}
}
