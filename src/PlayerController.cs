using UnityEngine;

/// <summary>
/// Drives the active hero in the dungeon (it is on for the active player only). By hand the hero
/// strikes what comes into its reach and casts the skills the HUD's icons ask for. With auto play
/// (ClientDataManager.Auto_Play) it fights by itself: it casts a ready skill on an enemy in reach,
/// otherwise attacks or walks to the nearest enemy, and with none in sight walks on to the
/// section's trigger or, once the section is clear, to its exit.
/// </summary>
public class PlayerController : MonoBehaviour
{
	// How near an enemy must be for auto play to cast a skill on it.
	private const float AUTO_SKILL_RANGE = 2.5f;

	private Character character_ = null;

	void Awake()
	{
		character_ = GetComponent<Character>();
	}

	void Update()
	{
		if( !character_.CanAct || CharacterManager.Instance.ActivePlayer != character_ )
		{
			return;
		}

		if( !ClientDataManager.Instance.Auto_Play )
		{
			character_.Fight( false );
			return;
		}

		Character target = character_.FindTarget();
		if( target == null )
		{
			Vector3 point;
			if( GameManager.Instance.GetAutoMovePoint( out point ) )
			{
				character_.MoveTo( point, 0.0f );
			}
			else
			{
				character_.Fight( true );
			}
			return;
		}

		if( character_.GetState( Character.State.Stay ) &&
			Vector3.Distance( transform.position, target.transform.position ) <= AUTO_SKILL_RANGE )
		{
			SkillTableManager.CTable skill = character_.FindReadySkill();
			if( skill != null )
			{
				CharacterManager.Instance.Auto_UseSkillActivePlayer( skill.id );
				if( character_.InstantlySkill( skill.id ) )
				{
					return;
				}
			}
		}

		character_.Fight( true );
	}

	void OnDestroy()
	{
		character_ = null;
	}
}
