using UnityEngine;

public enum ESkillType
{
    /// <summary>
    /// Values are implicit, from None = 0 to End = 25. Inserting a member renumbers every member
    /// after it, so add new ones just before End.
    /// </summary>
    None
    , Attack					//물리공격, 방어무시피격
    , BloodSucking				//흡혈
    , Heal						//치유(고정체력)
    , HealMaxRatio				//치유(최대체력비)
    , SummonTeam				//소환
    , SummonMinion				//소환
    , Metamorphosis				//변신

    //디버프
    , Debuff_Stun				//기절
    , Debuff_MinusAttackSpeed	//공속 감소
    , Debuff_MinusMoveSpeed		//이속 감소
    //물리
    , Debuff_MinusPhysicalAttack	//물리공격력 감소
    , Debuff_MinusPhysicalDefense	//물리방어력 감소
    //마법
    , Debuff_MinusMagicAttack		//마법공격력 감소
    , Debuff_MinusMagicDefense		//마법방어력 감소

    //버프
    , Buff_AddAttackSpeed			//공속 상승
    , Buff_AddMoveSpeed				//이속 상승
    //물리
    , Buff_AddPhysicalAttack		//물리공격력 증가
    , Buff_AddPhysicalDefense		//물리방어력 증가
    //마법
    , Buff_AddMagicAttack			//마법공격력 증가
    , Buff_AddMagicDefense			//마법방어력 증가

    , Buff_AddCritical				//크리티컬 증가
    , Buff_AddAvoidChance			//회피 수치 증가

    , Buff_SuperArmor			//슈퍼 아머 기간 동안 넉백, 넉다운 등 게임 플레이에 간섭하는 효과 무시

    , Buff_RewindSkillTime          //임의의 다른 스킬이 쿨다운중일때 쿨 타임을 감소시켜, 스킬윈도우를 회복한다.

    , End
}
