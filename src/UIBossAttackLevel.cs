/*
 * Fills one level row of the boss-attack level frame from a stage pair: reward type sprites, the
 * reward amount and one star per level. BossAttackLevelEvent calls Init and SetLevelText on each
 * row when its frame opens.
 */
using UnityEngine;

[System.Serializable]
public class UIBossAttackLevel
{
    public GameObject obj;

    public GameObject gradeGroup;
    public UISprite[] grade;

    public UILabel battlePowerLb;

    public UISprite[] rewardSp;
    public UILabel valueLb;

    private BossAttackTableManager.BossAttackStagePair keyPair;

    public void Init( int level, BossAttackTableManager.BossAttackStagePair pair )
    {
        keyPair = pair;
        
        //reward
        if( rewardSp != null )
        {
            int[] rewardTypes = pair.rewardTypeGroup;

            for( int i = 0; i < rewardSp.Length; ++i )
            {
                if( rewardTypes.Length <= i )
                {
                    rewardSp[ i ].gameObject.SetActive( false );
                }
                else
                {
                    rewardSp[ i ].gameObject.SetActive( true );
                    rewardSp[ i ].spriteName = GoodsManager.Instance.GetSpriteName( (ItemType)rewardTypes[ i ] );
                }
            }
        }

        // Formats with thousands grouping, so 12000 becomes x12,000 under a culture that uses
        // commas.
        if( valueLb != null ) valueLb.text = string.Format( "x{0:n0}", pair.rewardCount );

        //Grade
        if( gradeGroup != null )
        {
            // Each star switched on moves the group left by 0.28 of the first star's width and
            // each star switched off moves it right; only stars whose state changes move it, so
            // repeating Init with the same level leaves it in place. Example: 40-wide stars, all
            // hidden, level 3: offset 11.2, group moves 33.6 left. grade needs six entries.
            Vector3 offset = Vector3.right * ( grade[ 0 ].localSize.x * 0.28f );
            for( int i = 0; i < 6; ++i )
            {
                if( level > i )
                {
                    if( !grade[ i ].gameObject.activeSelf )
                    {
                        grade[ i ].gameObject.SetActive( true );
                        gradeGroup.transform.localPosition -= offset;
                    }
                }
                else
                {
                    if( grade[ i ].gameObject.activeSelf )
                    {
                        grade[ i ].gameObject.SetActive( false );
                        gradeGroup.transform.localPosition += offset;
                    }
                }
            }
        }
    }

    public void SetLevelText( string text )
    {
        if( battlePowerLb != null ) battlePowerLb.text = text;
    }

    ~UIBossAttackLevel()
    {
        obj = null;
        gradeGroup = null;
        grade = null;
        battlePowerLb = null;
        rewardSp = null;
        valueLb = null;
    }
}
