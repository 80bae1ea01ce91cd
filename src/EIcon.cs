using UnityEngine;

/// <summary>
/// Values are explicit and run without gaps from 0 to 39, so Type_End is 40. A new icon needs the
/// next number, placed before Type_End.
/// </summary>
public enum EIcon
{
    Type_None = -1,
    Type_Adventure = 0  //모험
    , Type_Expedition = 1  //원정
    , Type_Arena = 2
    , Type_Raid = 3
    , Type_Infinity = 4 //무한의탑
    , Type_Sleep = 5 //수면모드
    , Type_Mission = 6 //임무
    , Type_Book = 7 // 도감
    , Type_Character = 8 // 캐릭터
    , Type_Friend = 9 //친구
    , Type_Shop = 10 //상점, 가방
    , Type_Summon = 11 // 소환
    , Type_Attendance = 12 // 어텐던스
    , Type_Option = 13 // 옵션
    , Type_Mail = 14 // 우편
    , Type_GameCenter = 15 // 게임센터

    , Type_InGame_Character = 16 //인게임내 캐릭터창
    , Type_InGame_Summon = 17 // 인게임내 소환창
    , Type_InGame_Home = 18 // 인게임내 홈버튼
    , Type_InGame_Back = 19 // 인게임내 백버튼

    , Type_Adventure_Action = 20 // 모험 - 모험하기
    , Type_Adventure_Add_Action = 21 // 모험 - 2배나 스킵을 사용하기
    , Type_Adveuture_NextDungeon = 22
    , Type_Adventure_PrevDungeon = 23 // 이 버튼은 모험에서 사용후에 미션클리어했을 때 보이는 버튼

    , Type_Adventure_Retry = 24 // 모험 - 다시하기

    , Type_Arena_Next = 25 // 투기장 - 다음
    , Type_Arena_Information = 26 // 투기

    , Type_Expedition_Action = 27 // 원정 - 원정하기
    , Type_Expedition_Next = 28 // 원정 다음

    , Type_Expedition_Retry = 29 // 원정 재도전

    , Type_Raid_Action = 30 // 레이드 - 레이드하기
    , Type_Raid_Ok = 31 // 레이드 - 결과창에서 확인버튼

    , Type_Raid_Retry = 32 // 레이드 - 다시하기

    , Type_Infinity_Next = 33 // 무한 - 다음
    , Type_Infinity_Retry = 34 // 무한 - 다시

    , Type_EventDungeonSelect = 35 

    , Type_TimeAttack = 36

    , Type_TimeAttack_Next = 37


    , Type_Special_Attendance = 38

    , Type_BossAttack_Retry = 39

	, Type_End
}
