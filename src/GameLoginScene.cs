using UnityEngine;
using System.Collections;

/// <summary>
/// The login scene's script. For now it holds only what other scripts reach: the instance and
/// the flag that stops a second scene load.
/// </summary>
public class GameLoginScene : MonoBehaviour
{
	private bool isNextScene;

	private static GameLoginScene instance_ = null;
	public static GameLoginScene Instance
	{
		get { return instance_; }
	}

	public bool GoNextScene
	{
		get { return isNextScene; }
		set { isNextScene = value; }
	}

	void Awake()
	{
		instance_ = this;
	}

	void OnDestroy()
	{
		instance_ = null;
	}
}
