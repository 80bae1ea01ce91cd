/*
 * Holds one day card of the boss-attack carousel and animates it between slots. Init fills the
 * card from a day's table entry and records the tweens' from values as its resting position and
 * scale. TweenPlay animates from that resting place to a target without changing it, Move snaps
 * there and makes it the new resting place, and TweenComplete adopts the tween target once an
 * animation ends. BossAttackDayEvent reads the resting values through GetTweenPosFrom and
 * GetTweenScaleFrom to send each card to its neighbour's place.
 */
using UnityEngine;

[System.Serializable]
public class UIBossAttackDay
{
    private const float REWARD_GROUP_X_POS = 25f;

    public GameObject obj;

    public UILabel titleLb;
    public UICharacterIcon[] iconGroup;

    public UILabel rewardLb;
    public GameObject rewardIconGroup;
    public UISprite[] rewardSp;

    public GameObject coverObj;

    private TweenPosition tweenPos;
    private TweenScale tweenScale;

    private Vector3 currentTweenPosFrom = Vector3.zero;
    private Vector3 currentTweenScaleFrom = Vector3.zero;

    private BossAttackTableManager.STable bossAttackTable;

    public void Init( BossAttackTableManager.STable table )
    {
        tweenPos = obj.GetComponent<TweenPosition>();
        tweenScale = obj.GetComponent<TweenScale>();

        currentTweenPosFrom = tweenPos.from;
        currentTweenScaleFrom = tweenScale.from;

        bossAttackTable = table;

        //박스 제목
        if( titleLb != null ) titleLb.text = MagiStringUtil.GetString( bossAttackTable.titleStringID );
        
        //등장 캐릭터
        CharacterTableManager.CTable characterTable = null;

        // iconGroup needs a slot for each boss ID; an ID missing from the character table leaves
        // its slot as it was.
        for( int i = 0; i < bossAttackTable.bossIDList.Count; ++i )
        {
            if( CharacterTableManager.Instance.FindTable( bossAttackTable.bossIDList[ i ], out characterTable ) )
            {
                iconGroup[ i ].SetItem( characterTable );
            }
        }

        //보상
        if( rewardLb != null ) rewardLb.text = MagiStringUtil.GetString( 2420018 );

        if( rewardSp != null )
        {
            // The card shows the reward types of the first level's stage.
            int[] rewardTypes = table.bossAttackStageGroup[ 0 ].rewardTypeGroup;

            if( rewardIconGroup != null )
            {
                // The icon row's x is 25 per reward after the first, so 1 reward gives x 0 and 3
                // rewards give 50.
                rewardIconGroup.transform.localPosition = new Vector3( REWARD_GROUP_X_POS * ( rewardTypes.Length - 1 ), rewardIconGroup.transform.localPosition.y, rewardIconGroup.transform.localPosition.z );
            }

            for( int i = 0; i < rewardSp.Length; ++i )
            {
                // Sprites beyond the reward count are hidden.
                if( rewardTypes.Length <= i )
                {
                    rewardSp[ i ].gameObject.SetActive( false );
                }
                else
                {
                    rewardSp[ i ].gameObject.SetActive( true );
                    rewardSp[ i ].spriteName = GoodsManager.Instance.GetSpriteName( (ItemType)rewardTypes[ i ] );
                    rewardSp[ i ].MakePixelPerfect();
                }
            }
        }

        if( coverObj != null )
        {
            // The cover is shown on every card except today's.
            coverObj.SetActive( !bossAttackTable.id.Equals( ClientDataManager.Instance.BossAttackDay ) );
        }
    }

    public void TweenPlay( Vector3 pos, Vector3 scale )
    {
        if( tweenPos == null || tweenScale == null ) return;

        tweenPos.from = currentTweenPosFrom;
        tweenPos.to = pos;

        tweenScale.from = currentTweenScaleFrom;
        tweenScale.to = scale;

        tweenPos.PlayForward();
        tweenScale.PlayForward();
    }

    public void Move( Vector3 pos, Vector3 scale )
    {
        if( tweenPos == null || tweenScale == null ) return;

        // Sets the transform, the resting values and both tween ends to the target, so a later
        // reset or TweenComplete cannot pull the card back.
        obj.transform.localPosition = currentTweenPosFrom = tweenPos.from = tweenPos.to = pos;
        obj.transform.localScale = currentTweenScaleFrom = tweenScale.from = tweenScale.to = scale;
    }

    public void TweenComplete()
    {
        // The tween ended at to, so from and the resting values take that place, and resetting to
        // the beginning causes no visible jump because from now equals to.
        currentTweenPosFrom = tweenPos.from = tweenPos.to;
        currentTweenScaleFrom = tweenScale.from = tweenScale.to;

        tweenPos.ResetToBeginning();
        tweenScale.ResetToBeginning();
    }
    
    public Vector3 GetTweenPosFrom{ get { return currentTweenPosFrom; } }
    public Vector3 GetTweenScaleFrom{ get { return currentTweenScaleFrom; } }

    /// <summary>
    /// Returns -1 before Init has set a table.
    /// </summary>
    public int GetDay { get { return ( bossAttackTable != null ) ? bossAttackTable.id : -1; } }

    ~UIBossAttackDay()
    {
        obj = null;
        tweenPos = null;
        tweenScale = null;
        titleLb = null;
        iconGroup = null;
        rewardLb = null;
        rewardIconGroup = null;
        rewardSp = null;
        coverObj = null;
        bossAttackTable = null;
    }
}
