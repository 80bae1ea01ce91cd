using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Background music and model sounds. Audio is a blank placeholder in this build: nothing is
/// loaded or heard.
/// </summary>
public class AudioClipManager : MonoBehaviour
{
	/// <summary>
	/// Finishes an audio clip load that PatchManager.LoadAudioClip passes through.
	/// </summary>
	public delegate void LoadComplateCB( string name, AudioClip audioClip );

	private static AudioClipManager instance_ = null;
	public static AudioClipManager Instance
	{
		get { return instance_; }
	}

	// Model sound clips by Animator.StringToHash of their file name.
	private Dictionary<int, AudioClip> clipTable_ = new Dictionary<int, AudioClip>();

	void Awake()
	{
		instance_ = this;
	}

	void OnDestroy()
	{
		instance_ = null;
		clipTable_ = null;
	}

	// Asks for a screen's background music; nothing loads in this build.
	public void LoadSound( string soundPathName )
	{
	}

	// Resumes the background music (nothing is heard).
	public void PlayClip()
	{
	}

	// Pauses the background music.
	public void StopClip()
	{
	}

	/// <summary>
	/// Forgets every model sound clip.
	/// </summary>
	public void Reset()
	{
		clipTable_.Clear();
	}

	public bool TryGetValue( int soundFileHash, out AudioClip audioClip )
	{
		return clipTable_.TryGetValue( soundFileHash, out audioClip );
	}

	// A model's sound at the model (nothing is heard); localPlayer marks the player's character.
	public void PlayModel( int soundFileHash, Model model, AudioClip audioClip, bool localPlayer )
	{
	}
}
