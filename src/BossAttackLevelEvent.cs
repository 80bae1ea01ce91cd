/*
 * Shows the six difficulty levels of today's boss attack and starts a stage when one is picked.
 * OpenFrame marks this as the top panel and runs SetFrame, which fills the rows from the table for
 * ClientDataManager's BossAttackDay and plays the scale tween. Picking a row stores the level and
 * its stage ID, then fades the camera into the game-ready screen.
 */
using System;
using System.Collections;
using UnityEngine;

public class BossAttackLevelEvent : MonoBehaviour
{
    /// <summary>
    /// Base string ID for the level labels; row i uses LEVEL_STRING_ID + i.
    /// </summary>
    private const int LEVEL_STRING_ID = 2420022;
    
    public GameObject tweenGroup;
    private TweenScale tweenScale;

    public UILabel titleLb, areaLb, closeBtnLb;

    public UIBossAttackLevel[] bossAttackLevelGroup;
    private BossAttackTableManager.STable bossAttackTable;

    private bool isLoadComplete = false;

    void Awake()
    {
        tweenScale = tweenGroup.GetComponent<TweenScale>();

        if( titleLb != null ) titleLb.text = MagiStringUtil.GetString( 2420002 );
        if( closeBtnLb != null ) closeBtnLb.text = MagiStringUtil.GetString( 1000129 );

        gameObject.SetActive( false );

        isLoadComplete = true;
    }

    public void OpenFrame()
    {
        ClientDataManager.Instance.CurrentTopPanel = ClientDataManager.Panel_Type.Panel_EventDungeon_BossAttack_LevelSelect;

        gameObject.SetActive( true );
        StartCoroutine( "SetFrame" );
    }

    /// <summary>
    /// Waits until Awake has run, because tweenScale is cached there.
    /// </summary>
    IEnumerator SetFrame()
    {
        while( !isLoadComplete ) yield return null;
        
        if( BossAttackTableManager.Instance.FindTable( ClientDataManager.Instance.BossAttackDay, out bossAttackTable ) )
        {
            // Rows are filled for exactly six levels, numbered 1 to 6, so bossAttackLevelGroup and
            // the table's stage group need at least six entries.
            for( int i = 0; i < 6; ++i )
            {
                if( bossAttackLevelGroup[ i ] != null )
                {
                    bossAttackLevelGroup[ i ].Init( i + 1, bossAttackTable.bossAttackStageGroup[ i ] );
                    bossAttackLevelGroup[ i ].SetLevelText( MagiStringUtil.GetString( LEVEL_STRING_ID + i ) );
                }
            }
        }

        if( areaLb != null && bossAttackTable != null ) areaLb.text = MagiStringUtil.GetString( bossAttackTable.titleStringID );
        
        tweenScale.gameObject.SetActive( true ); 
        tweenScale.PlayForward();
    }

    public void CloseFrame()
    {
        // Rewinds the tween so the next open scales in from the start.
        tweenScale.ResetToBeginning();
        gameObject.SetActive( false );
    }

    public void OnSelectLevel( GameObject obj )
    {    
        // If obj matches no row, index stays 0 and the first level is chosen.
        int index = 0;    
        for( int i = 0; i < bossAttackLevelGroup.Length; ++i )
        {
            if( bossAttackLevelGroup[ i ].obj.Equals( obj ) ) 
            {
                index = i;
                break;
            }
        }

        // The level is stored 1-based while the stage group is read 0-based.
        ClientDataManager.Instance.BossAttackLevel = index + 1;
        ClientDataManager.Instance.SelectedStage = bossAttackTable.bossAttackStageGroup[ index ].stageID; 

        Action cb = () => 
        {
            LobbySceneScriptManager.Instance.OpenGameReady();
        };
        
        LobbySceneScriptManager.Instance.SetCameraFade( cb );
    }

    void OnDestroy()
    {
        tweenGroup = null;
        tweenScale = null;

        titleLb = null; 
        areaLb = null; 
        closeBtnLb = null;

        bossAttackLevelGroup = null;
        bossAttackTable = null;
    }
}
