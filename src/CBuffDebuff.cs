/*
 * Applies a repeating HP change to one character: StartBuffTime hooks Timer to the patch manager's
 * timer event, and each tick adds value to HP until time ticks pass or the target dies.
 */
using UnityEngine;

[ AddComponentMenu( "Magi/Character/Character" ) ]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(CharacterCustomization))]
[RequireComponent(typeof(Model))]
[RequireComponent(typeof(NavMeshAgent))]
public class CBuffDebuff {
	
	public ESkillType	type		= ESkillType.None;
	/// <summary>
	/// This is the number of ticks. Timer compares its int counter with it, so 3 gives three HP
	/// changes.
	/// </summary>
	public float		time		= 0f;
	public float		endTime		= 0f;
	public float		value		= 0f;
	public GameObject	effect		= null;
	public int			stringID	= 0;
	public Character	me			= null;
	public Character	attacker	= null;
	
	int					timer			= 0;
	bool				isOnBuffDebuff	= false;
	
	// Buff/Debuff効果中かどうか
	public bool CheckOnBuffDebuff {
		get{ return isOnBuffDebuff; }
	}
	
	// 時間経過Buff/Debuff効果開始
	public void StartBuffTime() {
		PatchManager.Instance.onTimer	+= new PatchManager.OnTimer( Timer );
		
		isOnBuffDebuff	= true;
	}
	
	// 時間経過Buff/Debuff効果終了
	public void StopBuffTime() {
		PatchManager.Instance.onTimer	-= new PatchManager.OnTimer( Timer );
		
		isOnBuffDebuff	= false;
	}
	
	void Timer() {
		// 対象がいなければ終了
		if( null == me || !me.CheckCharacterAlive )
		{
			StopBuffTime();
			
			return;
		}
		
		me.AddBuffDebuffHP( value, me );
		// The panel shows the magnitude, so a value of -5 displays 5.
		me.AddEffectPanel( type, stringID, 0, (int)Mathf.Abs( value ) );
		
		timer++;
		
		if( timer >= time )
		{
			StopBuffTime();
		}
	}
	
}// CLASS
