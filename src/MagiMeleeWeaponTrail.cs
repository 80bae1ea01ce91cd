using UnityEngine;

/// <summary>
/// Sword trail on an equipped weapon. Model turns it on for the time ranges of the weapon trail
/// table.
/// </summary>
public class MagiMeleeWeaponTrail : MonoBehaviour
{
	private bool emit_ = false;

	public bool Emit
	{
		get { return emit_; }
		set { emit_ = value; }
	}
}
