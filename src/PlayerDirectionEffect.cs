using UnityEngine;

/// <summary>
/// Each frame, moves to the active player and shows an arrow ahead of it. The arrow is hidden while
/// there is no player or the player is dead.
/// </summary>
public class PlayerDirectionEffect : MonoBehaviour
{
    // Direction Effect
    public GameObject	directionEffect;
	
	void Update()
	{
        if( ( CharacterManager.Instance.ActivePlayer == null ) || (false == CharacterManager.Instance.ActivePlayer.CheckCharacterAlive) ) //between loading or dead player
        {
            if( true == directionEffect.activeSelf )
            {
                directionEffect.SetActive( false );
            }

            return;
        }

        if( false == directionEffect.activeSelf ) //start player out of effect
        {
            directionEffect.SetActive( true );
        }
		transform.position = CharacterManager.Instance.ActivePlayer.shadowTransform_.position; //player shadow position
		transform.rotation = CharacterManager.Instance.ActivePlayer.transform.rotation; //player forward playing position
		// The offset is along local forward because this transform copies the player's rotation.
		// At scale 2 the arrow sits 2.3 units ahead.
		directionEffect.transform.localPosition = ( Vector3.forward * CharacterManager.Instance.ActivePlayer.Scale * 1.15f ); //direction effect position offset by player scale
	}
	
	private void OnDestroy()
	{
		directionEffect = null;
	}
}
