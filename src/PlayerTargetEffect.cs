/*
 * Keeps a target marker under the active player's current enemy, following that enemy's shadow
 * position and scaling with its shadow (a shadow scale of 1 gives a marker scale of 9.5); the
 * marker is hidden while no player is active, the player is dead, or no enemy is present.
 */
using UnityEngine;

public class PlayerTargetEffect : MonoBehaviour
{
	
	public GameObject	targetEffect;
	
	void Update()
	{
		if( ( CharacterManager.Instance.ActivePlayer == null ) || (false == CharacterManager.Instance.ActivePlayer.CheckCharacterAlive ) ) //between loading or dead player
        {
            if( true == targetEffect.activeSelf )
            {
                targetEffect.SetActive( false );
            }

            return;
        }
		
		Character enemyPresent = CharacterManager.Instance.ActivePlayer.EnemyPresent; //get enemy present
		if( ( null != enemyPresent ) && (CharacterManager.Instance.ActivePlayer.CheckCharacterAlive) )
		{
			if( false == targetEffect.activeSelf ) //start player target effect
			{
				targetEffect.SetActive( true );
			}
			transform.position = enemyPresent.shadowTransform_.position; //player shadow position
			transform.localScale = ( enemyPresent.shadowTransform_.localScale * 9.5f ); //player scale
		}
		else
		{
			targetEffect.SetActive( false );
		}
	}
	
	private void OnDestroy()
	{
		targetEffect = null;
	}
}
