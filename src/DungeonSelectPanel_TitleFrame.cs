/*
 * Plays a stage-group title banner: TitleInit fills the labels, shows the frame and fades the
 * background in, and each end of the alpha tween calls TweenAlphaComplete. The first call waits
 * waitTime and plays the fade in reverse; the second hides the frame and resets isTweenComplete
 * for the next show.
 */
using System.Collections;
using UnityEngine;

public class DungeonSelectPanel_TitleFrame : MonoBehaviour
{
    public GameObject bgObject;
    private TweenAlpha tweenBg;
    
    public UILabel titleLb;
    public UILabel subTitleLb;

    public float waitTime;
    /// <summary>
    /// True from the end of the fade-in until ClosePanel.
    /// </summary>
    private bool isTweenComplete = false;

    void Awake()
    {
        tweenBg = bgObject.GetComponent<TweenAlpha>();
        // The background stays hidden until the fade-in starts.
        bgObject.SetActive(false);

        gameObject.SetActive(false);
    }

    public void TitleInit( StageSelectTableManager.STable stageSelectTable )
    {
        titleLb.text = MagiStringUtil.GetReplaceString( 2100099, "#@Value@#", MagiStringUtil.GetString( stageSelectTable.nStageGroupName ) );
        subTitleLb.text = string.Format( "{0} {1}", MagiStringUtil.GetString( StageSelectTableManager.Instance.GetDungeonTypeStringID( stageSelectTable.nGroup ) ) , MagiStringUtil.GetString( 1150001 ) );
        
        gameObject.SetActive(true);

        StartCoroutine("StartTweenAlpha",true);
    }

    public void ClosePanel()
    {
        isTweenComplete = false;
        gameObject.SetActive(false);
    }

    IEnumerator StartTweenAlpha( bool isSwitch )
    {
        if( isSwitch )
        {
            tweenBg.gameObject.SetActive( true );
            tweenBg.PlayForward();
        }
        else
        {
            yield return new WaitForSeconds( waitTime );
            tweenBg.PlayReverse();
        }
    }   

    public void TweenAlphaComplete()
    {
        if( isTweenComplete == false )
        {
            isTweenComplete = true;
            StartCoroutine("StartTweenAlpha", false );    
        }
        else ClosePanel();
    }

    void OnDestroy()
    {
        tweenBg = null;
        titleLb = null;
        subTitleLb = null;
    }
}
