/// <summary>
/// Numbers button slots from 0; Type_None is -1, and Type_End equals 10, the count of real slots.
/// </summary>
public enum UICharacterInfoButtonIndex
{
	Type_None = -1,
	Type_Character_Info,
	Type_Skill_Info,
	Type_Gear_Info,
	Type_Goods_Info,
	Type_Sell,
	Type_Power_Up,
	Type_Enchant,
	Type_Rebirth,
	Type_Left,
	Type_Right,
	Type_End
}
