/// <summary>
/// What a RespawnPoint marks: a player or enemy start, an entrance or exit, a trigger that starts
/// its nearby enemy groups, or the rank of the enemy it spawns.
/// </summary>
public enum RespawnType
{
	Type_Entrance,
	Type_Exit,
	Type_Player,
	Type_Enemy,
	Type_Respawn_Trigger,
	Type_Normal,
	Type_Special,
	Type_Epic,
	Type_Boss,
	Type_Middle_Boss,
	Type_TimeAttack_Hub,
	Type_TimeAttack_Normal,
	Type_TimeAttack_Elit,
}
