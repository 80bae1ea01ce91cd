using UnityEngine;

public enum ChatGetItemFrom
{
    Type_None = -1,

    Type_Summon = 0,	//소환
    Type_SleepMode,		//수면
    Type_Adventure,		//모험
    Type_Expedition,	//원정
    /// <summary>
    /// The explicit 5 leaves 4 unnamed. Later members follow on from it, so Type_End is 10, not the
    /// count.
    /// </summary>
    Type_Infinity = 5,	//무한의 탑
    Type_Rebirth,		//환생
    Type_Evolution,		//진화		
    Type_Gear_Compose,	//장비 합성(가공)
    Type_Gear_Promote,	//장비 진화

    Type_End,
}
