/*
 * Shows a move-target marker at a point snapped by the attached NavMeshAgent: MovePointInit places
 * and shows it, Update hides it once the active player is missing, dead or has movement targeting
 * turned off, and MovePointReset hides it and disables the agent.
 */
using UnityEngine;

public class PlayerMoveTargetEffect : MonoBehaviour
{
	public GameObject	moveTargetEffect;
	private NavMeshAgent agent;
	private bool isMoveTarget;
	
	void Awake()
	{
		agent = GetComponent< NavMeshAgent >();
		agent.enabled = false;
		moveTargetEffect.SetActive(false);
	}
	
	void Update ()
	{
		if(isMoveTarget)
		{
			if(null == CharacterManager.Instance.ActivePlayer || !CharacterManager.Instance.ActivePlayer.CheckCharacterAlive || !CharacterManager.Instance.ActivePlayer.MovementTargetEnable)
			{
				isMoveTarget = false;
				moveTargetEffect.SetActive(isMoveTarget);
			}
		}
	}

	public void MovePointReset()
	{
		agent.enabled = false;
		moveTargetEffect.SetActive(false);
	}
	
	public bool MovePointInit(Character moveCharacter, Vector3 point, out Vector3 movePoint)
	{
		transform.position = point;
		agent.enabled = true;
		agent.Resume();
		movePoint = agent.nextPosition;
		// This is a squared distance, so 0.05 means the snapped point must lie at least about 0.22
		// units from the character to count as a move.
		if(0.05f <= (movePoint - moveCharacter.transform.position).sqrMagnitude)
		{
			isMoveTarget = true;
			moveTargetEffect.SetActive(isMoveTarget);
			transform.position = movePoint;
			return isMoveTarget;
		}
		return false;
	}
	
	private void OnDestroy()
	{
		moveTargetEffect = null;
		agent = null;
	}
}
