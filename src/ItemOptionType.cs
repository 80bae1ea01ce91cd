using UnityEngine;

/// <summary>
/// A gear option. Tables store the number. The *_Value types add a flat amount, the *_Ratio types
/// a fraction (0.1 = 10%).
/// </summary>
public enum ItemOptionType
{
    Type_Hp_Value = 1,
    Type_Physical_Attack_Value = 2,
    Type_Magic_Attack_Value = 3,
    Type_Physical_Defence_Value = 4,
    Type_Magic_Defence_Value = 5,

    Type_Hp_Ratio = 6,
    Type_Physical_Attack_Ratio = 7,
    Type_Magic_Attack_Ratio = 8,
    Type_Physical_Defence_Ratio = 9,
    Type_Magic_Defence_Ratio = 10,
    Type_Critical_Ratio = 11,
    Type_Avoid_Ratio = 12,
}
