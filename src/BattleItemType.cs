/*
 * Lists battle item kinds, numbered from zero, between the None and End sentinels.
 */
using UnityEngine;

public enum BattleItemType
{
	Type_None			= -1,

	Type_Add_Damage,
	Type_Add_Defense,
	Type_Auto_Command,
	Type_Auto_Loop,

	Type_End,
}
