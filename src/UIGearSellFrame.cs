/*
 * Confirms selling one gear for its grade times sellAddValue in gold. OpenFrame stores the gear
 * and starts Init, which waits for Awake, fills in the icon and price, and plays the tween. OnOk
 * sends the sale and hides the panel at once, without waiting for a reply. In a tutorial step
 * whose select event reports exist as false, the sale is done on the client instead.
 */
using UnityEngine;
using System.Collections;

public class UIGearSellFrame : MonoBehaviour
{
    public GameObject tweenGroup;                 // 트윈 그룹
    private TweenScale tweenScale;                  // 트윈 스케일

    public UILabel titleLb;                         // 타이틀 레이블
    public UIGearIcon uiGearIcon;                   // 기어 정보

    public UILabel sellTitleLb;                     // 판매금 타이틀 레이블
    public UILabel sellValueLb;                     // 판매금 레이블
    public UILabel sellTextLb;                      // 판매금 텍스트

    public UILabel warningLb;                       // 주의 레이블

    public UILabel okBtnLb;                         // 판매 승인 버튼 레이블
    public UILabel cancelBtnLb;                     // 판매 취소 버튼 레이블

    private ClientDataManager.Gear_Info gearInfo;   // 판매 기어 정보
    private bool isLoadComplete;

    /// <summary>
    /// Gold paid per grade; a grade 4 gear sells for 1,200.
    /// </summary>
    private int sellAddValue = 300;

    private void Awake()
    {
        titleLb.text = MagiStringUtil.GetString(1007012);
        sellTitleLb.text = MagiStringUtil.GetString(1007013);
        sellTextLb.text = MagiStringUtil.GetString(1007024);
        warningLb.text = MagiStringUtil.GetString(1007015);
        okBtnLb.text = MagiStringUtil.GetString(1007017);
        cancelBtnLb.text = MagiStringUtil.GetString(1007016);

        tweenScale = tweenGroup.GetComponent<TweenScale>();

        isLoadComplete = true;
    }

    public void OpenFrame(ClientDataManager.Gear_Info info)
    {
        gearInfo = info;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        StartCoroutine("Init");
    }

    public void CloseFrame()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // Closing is ignored until Awake has run.
        if (!isLoadComplete)
        {
            return;            
        }

        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    public void TweenComplete()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }
    
    private IEnumerator Init()
    {
        while (!isLoadComplete)
        {
            yield return null;
        }

        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(gearInfo);
        }

        if (sellValueLb != null)
        {
            // Price shown as grade times sellAddValue with thousands separators, the same amount
            // the tutorial path adds.
            sellValueLb.text = string.Format("{0:n0}", gearInfo.grade * sellAddValue);
        }

        tweenScale.PlayForward();
    }

    public void OnOk()
    {
        if(!isLoadComplete)
        {
            return;
        }

        // The panel closes right after SendGearSell returns, whether or not a request went out.
        SendGearSell();

        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    #region Server Connect

    private void SendGearSell()
    {
        // Does nothing while another lobby request is pending.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            return;
        }

        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool exist = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out exist))
            {
                // With exist false the gold is added and the gear deleted locally, with no request
                // sent; with exist true the step is cleared and the request still goes out.
                if (!exist)
                {
                    GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, gearInfo.grade * sellAddValue);

                    ClientDataManager.Instance.DeleteGearList_Item(gearInfo.itemID);
                    
                    TutorialManager.Instance.ClearSelectEventSequence();

                    return;
                }
                else
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                }
            }
        }

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearSell(gearInfo.itemID);
    }

    #endregion

    private void OnDestroy()
    {
        tweenGroup = null;
        tweenScale = null;

        titleLb = null;
        uiGearIcon = null;
        sellTitleLb = null;
        sellValueLb = null;
        sellTextLb = null;
        warningLb = null;
        okBtnLb = null;
        cancelBtnLb = null;

        gearInfo = null;
    }
}
