/*
 * Each class stands for one character state and answers through SetState whether a switch to the
 * requested Character.State is allowed from it. The base CState refuses every switch, and each
 * subclass lists the states it accepts.
 */
using UnityEngine;

public class CState
{
	public CState(){}
	
	public virtual bool SetState(Character.State State)
	{
		return false;
	}
}

public class CStateRespawn : CState
{
	public CStateRespawn(){}

	public override bool SetState(Character.State State)
	{
		switch(State)
		{
		case Character.State.Stay:
			return true;
		}
		return false;
	}
}


public class CStateStay : CState
{
	public CStateStay(){}
	
	public override bool SetState(Character.State State)
	{
		switch(State)
		{
		// Stay accepts every state except Respawn and Stay itself.
		case Character.State.Respawn:
		case Character.State.Stay:
			return false;
		default:
			return true;
		}
	}
}

public class CStateMove : CState
{
	public CStateMove(){}

	public override bool SetState(Character.State State)
	{
		switch(State)
		{
		case Character.State.Stay:
			return true;
		}
		return false;
	}
}

public class CStateDamage : CState
{
	public CStateDamage(){}
	
	public override bool SetState(Character.State State)
	{
		switch(State)
		{
		// Damage accepts every state except Death, including Damage again.
		case Character.State.Death:
			return false;
		}
		return true;
	}
}

public class CStateAttack : CState
{
	public CStateAttack(){}
	
	public override bool SetState(Character.State State)
	{
		switch(State)
		{
		// An attack may be followed by another Attack, by Damage, by Death or by Respawn.
		case Character.State.Respawn:
		case Character.State.Attack:
		case Character.State.Damage:
		case Character.State.Death:
			return true;
		}
		return false;
	}
}

public class CStateDeath : CState
{
	public CStateDeath(){}
	
	public override bool SetState(Character.State State)
	{
		switch(State)
		{
		case Character.State.Respawn:
			return true;
		}
		return false;
	}
}

public class CStateBackStep : CState
{
	public CStateBackStep(){}
	
	public override bool SetState(Character.State State)
	{
		switch(State)
		{
		case Character.State.Death:
			return true;
		}
		return false;
	}
}
