using UnityEngine;

/// <summary>
/// Which growth result the character result frame shows. It travels boxed in a prefab-load
/// param array and is unboxed as int, so it keeps the default int underlying type.
/// </summary>
public enum CharacterManagerResultType
{
	Type_None = -1,

	Type_PowerUp,
	Type_Enchant,
	Type_Evolution,
	Type_Rebirth,
}
