using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The sounds of one model kind, per animator state: which clips play at which normalized time
/// of the state, and with what chance.
/// </summary>
public class SoundTable
{
	public class SSoundFile
	{
		/// <summary>
		/// Animator.StringToHash of the clip's file name, the key AudioClipManager keeps it under.
		/// </summary>
		public int soundFileHash;
		public float normalizedTime;
		/// <summary>
		/// Chance to play, 0 to 1.
		/// </summary>
		public float random;
	}

	public class CTable
	{
		public int stateNameHash;
		public SSoundFile[] soundFile;
	}

	private Dictionary<int, CTable> table_ = new Dictionary<int, CTable>();

	public void AddTable(int stateNameHash, CTable table)
	{
		table_[stateNameHash] = table;
	}

	public bool FindSound(int stateNameHash, out CTable table)
	{
		return table_.TryGetValue(stateNameHash, out table);
	}
}
