/*
 * Carries one hit's damage data: team, hit, attack and owner IDs, attacker direction and position,
 * damage amounts, push, rising and midair settings, pause settings and the skill row. Static
 * counters hand out hit and attack IDs, and the copy constructor duplicates an instance field by
 * field.
 */
using UnityEngine;

namespace Magi
{
	public class DamageParam 
	{
	public int						debugCode;

	public CharacterTeam			teamType;
	
	public ulong					hitID;
	public ulong					attackID;
	public System.Guid				ownerID;
	public Vector3					attackerDirection;
	public Vector3					attackerPosition;
	public float					damage;
	public float					magicDamage;
	public float					effectY;
		
	public float					damageWeight;
	public float					damageDist;
		
	public bool						push;
	
	public bool						rising;
	public float					risingDist;
	public float					risingAngle;
	public float					midairDist;
	public float					midairAngle;
	
	public bool						critical;
	
	public bool						pause;
	public bool						bigDamage;
	public float					pauseDuration;

	public int						addWeight;
	
	public SkillTableManager.CTable	skillTable;
	
	// 吸血効果のオン・オフ
	public bool						bloodSucking;

	private static ulong			currentHitID_ = 0UL;
	/// <summary>
	/// Returns the counter and then advances it, so IDs run 0, 1, 2 and so on from program start.
	/// The counter is static and shared by every caller, and GenerateAttackID uses its own separate
	/// counter.
	/// </summary>
	public static ulong GenerateHitID()
	{
		ulong id = currentHitID_;
		currentHitID_++;
		return id;
	}
	private static ulong			currectAttackID_ = 0UL;
	public static ulong GenerateAttackID()
	{
		ulong id = currectAttackID_;
		currectAttackID_++;
		return id;
	}
		
	public DamageParam() 
	{
	}
		
	/// <summary>
	/// Copies every instance field and leaves the static ID counters untouched. Vector3 and Guid
	/// are structs, so the copy gets its own values, while skillTable is assigned as is.
	/// </summary>
	public DamageParam(DamageParam damageParam)
	{
		debugCode 			= damageParam.debugCode;
		
		teamType			= damageParam.teamType;
	
		hitID				= damageParam.hitID;
		attackID			= damageParam.attackID;
		ownerID				= damageParam.ownerID;
		attackerDirection	= damageParam.attackerDirection;
		attackerPosition	= damageParam.attackerPosition;
		damage				= damageParam.damage;
		magicDamage			= damageParam.magicDamage;
		effectY				= damageParam.effectY;
		
		damageWeight		= damageParam.damageWeight;		
		damageDist			= damageParam.damageDist;
		
		push				= damageParam.push;
		
		rising				= damageParam.rising;
		risingDist			= damageParam.risingDist;
		risingAngle			= damageParam.risingAngle;
		midairDist			= damageParam.midairDist;
		midairAngle			= damageParam.midairAngle;
		
		critical			= damageParam.critical;
		
		skillTable			= damageParam.skillTable;
		
		pause				= damageParam.pause;
		bigDamage			= damageParam.bigDamage;
		pauseDuration		= damageParam.pauseDuration;
		addWeight			= damageParam.addWeight;
		
		bloodSucking		= damageParam.bloodSucking;
	}

	~DamageParam()
	{
		skillTable = null;
	}
}
}
