/*
 * Names the character-management screen modes, with -1 None and End as range sentinels.
 */
using UnityEngine;

//캐릭터 관리 모드
public enum CharacterManagerMode
{
	Type_None			= -1,

	Type_CharacterList,
	Type_CharacterInfo,
	Type_CharacterGrowthResult,
	Type_GearPromoteResult,

	Type_End,
}
