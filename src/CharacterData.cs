public enum CharacterType
{
    /// <summary>
    /// 0 to 2 are real types, and END, 3, is their count.
    /// </summary>
    NONE = -1
    , POWER = 0
    , SPEED = 1
    , MAGIC = 2
    , END = 3
    // 근력, 민첩, 마력 순 정렬
}
public enum CharacterTeam
{
    Type_None = -1,

    Type_Player = 0, // 전투에서 유저측
    Type_MatchEnemy = 1, // 전투에서 매칭된 유저측 (PVP)
    Type_Enemy = 2,	// 전투에서 몬스터
    Type_Minion = 3, // 소환된 몬스터 (우리팀, 몬스터팀 상관 없이 쓰일 수 있음)

    Type_End,
}
