/*
 * Gives each item kind a fixed numeric ID, so an int cast to ItemType maps to a member by its
 * value, not by its position in the list. The members are not in numeric order:
 * Type_Expedition_Medal = 35 sits before Type_Gold = 2. Rune and essence tiers step by 100, so the
 * LOW Power rune is 31, the MID one 131 and the HIGH one 231.
 */
using UnityEngine;

/// <summary>
/// CTA and GEAR reuse the values 21 and 22, so (ItemType)21 equals both CTA and
/// Type_Character_Reward. A switch cannot list both as separate cases, and ToString on such a value
/// may print either name.
/// </summary>
public enum ItemType
{
    /// <summary>
    /// Zero means None here, not -1 as in the other enums, so a default ItemType field reads as
    /// None. There is no End member to bound a loop over the values.
    /// </summary>
    Type_None = 0

    ,Type_Friend_Point = 1
    ,Type_Expedition_Medal = 35		// 원정 메달 ID
    
    ,Type_Gold = 2
    ,Type_Sword = 3
    ,Type_Jewel = 4

	// 룬
    ,Type_LOW_Power_Rune = 31
    ,Type_LOW_Agility_Rune = 32
    ,Type_LOW_Magica_Rune  = 33
    ,Type_MID_Power_Rune   = 131
    ,Type_MID_Agility_Rune = 132
    ,Type_MID_Magica_Rune  = 133
    ,Type_HIGH_Power_Rune  = 231
    ,Type_HIGH_Agility_Rune = 232
    ,Type_HIGH_Magica_Rune = 233

	// 엣센스
    ,Type_LOW_Power_Essence = 36
    ,Type_LOW_Agility_Essence = 37
    ,Type_LOW_Magica_Essence  = 38
    ,Type_MID_Power_Essence   = 136
    ,Type_MID_Agility_Essence = 137
    ,Type_MID_Magica_Essence  = 138
    ,Type_HIGH_Power_Essence  = 236
    ,Type_HIGH_Agility_Essence = 237
    ,Type_HIGH_Magica_Essence = 238

    ,Type_Gold_Rune = 51

    ,Type_Character_Reward = 21
    ,Type_Gear_Reward = 22    

    ,Type_Random_Character = 26
    ,Type_Random_Gear = 27

    ,Type_Random_Character_Grade_3 = 73
    ,Type_Random_Character_Grade_4 = 74
    ,Type_Random_Character_Grade_5 = 75
    ,Type_Random_Character_Grade_6 = 76

    ,Type_Random_Item_Grade_2 = 82
    ,Type_Random_Item_Grade_3 = 83
    ,Type_Random_Item_Grade_4 = 84
    ,Type_Random_Item_Grade_5 = 85
    ,Type_Random_Item_Grade_6 = 86
    
    ,Type_Random_Special_Character_Grade_3 = 93
    ,Type_Random_Special_Character_Grade_4 = 94
    ,Type_Random_Special_Character_Grade_5 = 95
    ,Type_Random_Special_Character_Grade_6 = 96

    // 우편 보상: 캐릭터/장비 상자와 뽑기권
    ,CTA = Type_Character_Reward
    ,GEAR = Type_Gear_Reward
    ,CTABoxLowGrade = 61
    ,CTABoxMidGrade = 62
    ,CTABoxHighGrade = 63
    ,CTABoxNonEvo = 64
    ,GearBoxLowGrade = 65
    ,GearBoxMidGrade = 66
    ,GearBoxHighGrade = 67
    ,GearBoxNonEvo = 68
    ,GearBoxSpecial = 69
    ,WeaponGachaTicket = 71
    ,ArmorGachaTicket = 72
    ,WeaponGradeRandom = 77
    ,RaceGradeRandom = 78
    ,ArmorGradeRandom = 79
    ,AccessaryGradeRandom = 80

    // 무한의 탑 보상 상자
    ,Type_Random_Point2 = 301
    ,Type_Random_Point5 = 302
    ,Type_Random_Point10 = 303
    ,Type_Point_Treasure = 304
    ,Type_Random_Body1 = 305
    ,Type_Random_Body2 = 306
    ,Type_Random_Body5 = 307
    ,Type_Random_Body10 = 308
    ,Type_Body_Treasure = 309
    ,Type_Random_Skill2 = 310
    ,Type_Random_Skill5 = 311
    ,Type_Random_Skill10 = 312
    ,Type_Skill_Treasure = 313

    // 연금 재료 상자
    ,AlchemyIceWaterSmall = 401
    ,AlchemyIceWaterMiddle = 402
    ,AlchemyIceWaterLarge = 403
    ,AlchemyIceWaterEX = 404
    ,AlchemyAlcoholSmall = 405
    ,AlchemyAlcoholMiddle = 406
    ,AlchemyAlcoholLarge = 407
    ,AlchemyAlcoholEX = 408
    ,AlchemySpoonRandom = 409
    ,AlchemyYuzuJuiceSmall = 410
    ,AlchemyYuzuJuiceMiddle = 411
    ,AlchemyYuzuJuiceLarge = 412
    ,AlchemyYuzuJuiceEX = 413

    ,Type_Cash = 1000

}
