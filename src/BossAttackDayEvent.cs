/*
 * Runs the boss-attack day carousel, a row of day cards that slides until today's card sits in the
 * centre slot, and opens level selection from it. Awake fills each card from the boss-attack table
 * list and hides the frame. OpenFrame shows the frame and starts SetFrame, which shifts the cards
 * one slot at a time until bossDayList[MIDDLE_GROUP_VALUE] holds ClientDataManager's
 * BossAttackDay. The arrow buttons run the same one-slot shift once. bossDayList is re-sorted by x
 * after every shift, while bossDayGroup keeps the inspector order, and the level frame prefab is
 * loaded on first use and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Magi;

public class BossAttackDayEvent : MonoBehaviour
{
    private const float MAX_TWEEN_DURATION = 0.3f;
    /// <summary>
    /// Index into bossDayList of the card treated as the centre slot; both the centring loop and
    /// the enter button compare its day with today's.
    /// </summary>
    private const int MIDDLE_GROUP_VALUE = 3;

    public UIBossAttackDay[] bossDayGroup;
    /// <summary>
    /// Working copy of bossDayGroup that is re-sorted by x position after each shift, so list index
    /// equals slot from left to right.
    /// </summary>
    private List<UIBossAttackDay> bossDayList;

    public GameObject buttonGroup;
    public GameObject enterBtn;

    public UILabel enterBtnLb;

    private BossAttackLevelEvent uiBossAttackLevel;

    void Awake()
    {
        List<BossAttackTableManager.STable> bossAttackTableList = null;
        // The table list is read by card position, so card i shows entry i and the list needs at
        // least as many entries as bossDayGroup.
        if( BossAttackTableManager.Instance.GetTableList( out bossAttackTableList ) )
        {
            for( int i = 0; i < bossDayGroup.Length; ++i )
            {
                if( bossDayGroup[ i ] != null ) bossDayGroup[ i ].Init( bossAttackTableList[ i ] );
            }
        }
        
        bossDayList = bossDayGroup.ToList();

        if( enterBtnLb != null ) enterBtnLb.text = MagiStringUtil.GetString( 2410011 );

        // Starts hidden; OpenFrame is what shows it.
        gameObject.SetActive( false );
    }
    
    public void OpenFrame( bool isOpenLevelFrame = false )
    {
        // Hides the event dungeon select tweens while this frame is open; CloseFrame turns them
        // back on.
        if( LobbySceneScriptManager.Instance.m_EventDungeonSelectEvent != null )
            LobbySceneScriptManager.Instance.m_EventDungeonSelectEvent.SetActiveTweenGroup( false );

        gameObject.SetActive( true );
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        StartCoroutine( "SetFrame", isOpenLevelFrame );
    }

    public void CloseFrame()
    {
        if( LobbySceneScriptManager.Instance.m_EventDungeonSelectEvent != null )
            LobbySceneScriptManager.Instance.m_EventDungeonSelectEvent.SetActiveTweenGroup( true );

        // Closing the day frame also closes an open level frame.
        if( uiBossAttackLevel != null ) uiBossAttackLevel.CloseFrame();

        gameObject.SetActive( false );
    }

    IEnumerator SetFrame( bool isOpenLevelFrame )
    {
        // Lets a caller jump straight to level selection while the carousel still centres behind
        // it.
        if( isOpenLevelFrame ) OnBossLevelSelect();

        // The arrow buttons stay hidden until the cards stop moving, so no second shift can start
        // mid-tween.
        buttonGroup.SetActive( false );

        if( !ClientDataManager.Instance.BossAttackDay.Equals( bossDayList[ MIDDLE_GROUP_VALUE ].GetDay ) ) //중앙까지 움직인다
        {
            // value is the centre day minus today, and isSwitch picks the direction: a positive
            // gap above 3 or a negative gap of at most 3 shifts left, and other gaps shift right.
            // Example: centre 5 and today 1 give 4, so left; centre 2 and today 5 give -3, also
            // left; centre 4 and today 2 give 2, so right.
            int value = bossDayList[ MIDDLE_GROUP_VALUE ].GetDay - ClientDataManager.Instance.BossAttackDay;
            bool isSwitch = ( value > 0 ) ? ( value > MIDDLE_GROUP_VALUE ) ? true : false : ( Mathf.Abs( value ) > MIDDLE_GROUP_VALUE ) ? false : true;

            bool isOutRange = false;
            int index = 0;

            // Each pass shifts one slot, waits for the tweens and re-sorts before the centre day
            // is checked again.
            while( !ClientDataManager.Instance.BossAttackDay.Equals( bossDayList[ MIDDLE_GROUP_VALUE ].GetDay ) )
            {
                if( isSwitch ) //왼쪽으로 밀어야함
                {
                	// Left shift: card i tweens to card i-1's resting place and card 0 jumps
                	// without a tween to the rightmost card's place. Going from the last index
                	// down matters because only Move changes a resting position, and card 0 is
                	// moved last, after card 1 has read its old one.
                	for( int i = bossDayList.Count - 1; i >= 0; --i )
                    {
                        isOutRange = ( ( i - 1 ) < 0 );
                        index = ( isOutRange ) ? bossDayList.Count - 1 : i - 1;

                        if( isOutRange )
                        {
                            bossDayList[ i ].Move( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                        }
                        else
                        {
                            bossDayList[ i ].TweenPlay( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                        }
                    }
                }
                else
                {
                    // Right shift mirrors it: card i tweens to card i+1's resting place and the
                    // last card jumps to card 0's. Card 0 only gets TweenPlay, which keeps its
                    // resting position, so the last card still reads the old value.
                    for( int i = 0; i < bossDayList.Count; ++i )
                    {
                        isOutRange = ( ( i + 1 ) >= bossDayList.Count );
                        index = ( isOutRange ) ? 0 : i + 1;                    

                        if( isOutRange )
                        {
                            bossDayList[ i ].Move( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                        }
                        else
                        {
                            bossDayList[ i ].TweenPlay( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                        }
                    }
                }

                // Gives the tweens time to finish before positions are read; the wait assumes they
                // take no longer than MAX_TWEEN_DURATION.
                yield return new WaitForSeconds( MAX_TWEEN_DURATION );
                // Sorting by local x restores left-to-right order, so the wrapped card moves to
                // the opposite end of the list and index MIDDLE_GROUP_VALUE is the new centre.
                bossDayList.Sort( (UIBossAttackDay a, UIBossAttackDay b) => { return a.obj.transform.localPosition.x.CompareTo( b.obj.transform.localPosition.x ); } );
            }
        }

        buttonGroup.SetActive( true );
        if( enterBtn != null ) enterBtn.SetActive( true );

        // With no tickets left the button shows a different string than the normal entry text.
        if( enterBtnLb != null ) enterBtnLb.text = MagiStringUtil.GetString( ( ClientDataManager.Instance.BossAttackTicket.Equals( 0 ) ) ? 2420001 : 2410011 );
    }

    //Tween
    public void OnLeftMove()
    {
        // Passes false, so every card moves one slot right; OnRightMove passes true and moves them
        // one slot left.
        StartCoroutine( "UIDayTweenMove", false );
    }

    public void OnRightMove()
    {
        StartCoroutine( "UIDayTweenMove", true );
    }

    /// <summary>
    /// A single shift without the centring loop; the loop orders follow the same reasoning as in
    /// SetFrame.
    /// </summary>
    IEnumerator UIDayTweenMove( bool isSwitch )
    {
        bool isOutRange = false;
        int index = 0; 

        buttonGroup.SetActive( false );

        if( isSwitch ) //왼쪽으로 밀어야함
        {
        	for( int i = bossDayList.Count - 1; i >= 0; --i )
            {
                isOutRange = ( ( i - 1 ) < 0 );
                index = ( isOutRange ) ? bossDayList.Count - 1 : i - 1;

                if( isOutRange )
                {
                    bossDayList[ i ].Move( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                }
                else
                {
                    bossDayList[ i ].TweenPlay( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                }
            }
        }
        else
        {
            for( int i = 0; i < bossDayList.Count; ++i )
            {
                isOutRange = ( ( i + 1 ) >= bossDayList.Count );
                index = ( isOutRange ) ? 0 : i + 1;                    

                if( isOutRange )
                {
                    bossDayList[ i ].Move( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                }
                else
                {
                    bossDayList[ i ].TweenPlay( bossDayList[ index ].GetTweenPosFrom, bossDayList[ index ].GetTweenScaleFrom );
                }
            }
        }

        yield return new WaitForSeconds( MAX_TWEEN_DURATION );
        bossDayList.Sort( (UIBossAttackDay a, UIBossAttackDay b) => { return a.obj.transform.localPosition.x.CompareTo( b.obj.transform.localPosition.x ); } );
        
        buttonGroup.SetActive( true );
        // After a manual shift the enter button only shows when today's card is in the centre.
        if( enterBtn != null ) enterBtn.SetActive( bossDayList[ MIDDLE_GROUP_VALUE ].GetDay.Equals( ClientDataManager.Instance.BossAttackDay ) );
    }

    /// <summary>
    /// Finds the card whose obj matches and lets it adopt its tween target as its resting place.
    /// The search uses bossDayGroup, whose order never changes here, and a repeat call for the same
    /// card leaves the same state because from already equals to.
    /// </summary>
    public void UIDayTweenComplete( GameObject obj )
    {
        for( int i = 0; i < bossDayGroup.Length; ++i )
        {
            if( bossDayGroup[ i ].obj.Equals( obj ) ) bossDayGroup[ i ].TweenComplete();
        }
    }

    public void OnBossLevelSelect()
    {
        // Without tickets, level selection is refused with a warning.
        if( ClientDataManager.Instance.BossAttackTicket.Equals( 0 ) )
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetWarningMessage( MagiStringUtil.GetString( 2420008 ) );
        }
        else
        {
            // The level frame prefab is loaded only on first use; later calls reopen the cached
            // instance.
            if( uiBossAttackLevel == null )
            {
                LoadAssetbundle.LoadPrefabComplateCB cb = LoadBossAttackPanelComplateCB;
                PrefabManager.Instance.LoadPrefab( string.Empty, "ui/ui_lobby/ui_lobby_eventselect/UIBossAttackLevelFrame".ToLower(), System.Guid.Empty, cb );
            }
            else
            {
                uiBossAttackLevel.OpenFrame();
            }
        }
    }

    void LoadBossAttackPanelComplateCB( string tableName, GameObject o, System.Guid uid, string name, params object[] param )
    {
        // Instantiates the loaded prefab under the popup anchor with zero position and unit scale,
        // caches its BossAttackLevelEvent for later opens and opens it.
        GameObject obj = UnityEngine.Object.Instantiate( o ) as GameObject;
        
        obj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
            
        uiBossAttackLevel = obj.GetComponent<BossAttackLevelEvent>();
        uiBossAttackLevel.OpenFrame();
    }

    void OnDestroy()
    {
        bossDayGroup = null;
        bossDayList = null;
        buttonGroup = null;
        enterBtn = null;
        enterBtnLb = null;
    }
}
