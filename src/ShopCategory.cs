using UnityEngine;

/// <summary>
/// Shop tabs. The values index the shop toggles (title string 1102001 + value) and the row
/// prefabs, so the order must stay.
/// </summary>
public enum ShopCategory
{
    Type_Term_Cash = 0,     // 기간제 캐시
    Type_Cash = 1,          // 캐시
    Type_Gold = 2,          // 골드
    Type_Sword = 3,         // 검(입장권)
    Type_Character = 4,     // 캐릭터 뽑기
    Type_Item = 5,          // 장비 뽑기
}
