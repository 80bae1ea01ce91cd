using UnityEngine;

/// <summary>
/// Stat rows of the character detail screen. The row title is string 1000171 + value, so the
/// numbers are fixed.
/// </summary>
public enum UICharacterOptionType
{
	Type_Stamina = 0,
	Type_PhysicalAttack = 1,
	Type_PhysicalDefence = 2,
	Type_MagicAttack = 3,
	Type_MagicDefence = 4,
	Type_Critical = 5,
	Type_Avoid = 6,
}
