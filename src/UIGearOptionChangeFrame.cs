/*
 * Shows a popup for rerolling the third base option of one gear item for a jewel cost. OpenFrame
 * stores the gear and starts SetFrame, which waits for Awake's setup and then shows the current
 * option and the cost. OnOptionChange checks for a pending server post, the jewel balance and
 * tutorial state before sending the request. RespOptionChange applies the server's new code
 * locally and calls UpdateFrame, which shows the before and after option values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIGearOptionChangeFrame : MonoBehaviour
{
    /// <summary>
    /// The cost is grade × 20 jewels; for example, a grade 3 gear costs 60.
    /// </summary>
    public const int USE_OPTION_CHANGE_VALUE = 20;
    /// <summary>
    /// Indexes textColor: Enable when the player has enough jewels, Disable when not.
    /// </summary>
    enum ColorIndex
    {
        Type_None = -1,

        Type_Enable = 0,
        Type_Disable,
        Type_End,
    }

    public GameObject tweenGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UIGearIcon uiGearIcon;
    public UILabel beforeOptionTitleLb;
    public UIGearOptionInfo beforeOptionInfo;
    public UILabel afterOptionTitleLb;
    public UIGearOptionInfo afterOptionInfo;
    public UILabel helpTextLb;
    public UILabel useTitleLb;
    public UILabel useValueLb;
    public UILabel changeBtnLb;

    public Color[] textColor;
    public GameObject gearUpgradeEffect;

    private ClientDataManager.Gear_Info gearInfo;

    /// <summary>
    /// Set at the end of Awake; SetFrame waits on it so the cached tween and titles are ready
    /// before drawing.
    /// </summary>
    private bool isLoadComplete = false;

    public ClientDataManager.Gear_Info GetCurrentGearInfo
    {
        get
        {
            return gearInfo;
        }
    }

    void Awake()
    {
        // Title Text 셋팅
        if (titleLb != null)
        {
            titleLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Title);
        }
        if (afterOptionTitleLb != null)
        {
            afterOptionTitleLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Desc_01);
        }
        if (helpTextLb != null)
        {
            helpTextLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Desc_03);
        }
        if (useTitleLb != null)
        {
            useTitleLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Desc_04);
        }
        if (changeBtnLb != null)
        {
            changeBtnLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Desc_05);
        }

        tweenScale = tweenGroup.GetComponent<TweenScale>();
        // The frame hides itself after setup and is shown again only by OpenFrame.
        this.gameObject.SetActive(false);
        isLoadComplete = true;
    }

    /// <summary>
    /// 기어 정보를 가져와서 초기화
    /// </summary>
    /// <param name="info"></param>
    public void OpenFrame(ClientDataManager.Gear_Info info)
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        this.gearInfo = info;
        StartCoroutine("SetFrame");
    }

    IEnumerator SetFrame()
    {
        while (!isLoadComplete)
        {
            yield return null;
        }

        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(gearInfo);
        }
        // The option at index 2 is the one this frame changes, shown scaled by the upgrade table's
        // factor for the gear's trans level; baseOptionList needs at least three entries.
        beforeOptionInfo.SetValue(gearInfo.baseOptionList[2].option,
                                        gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, gearInfo.trans));

        if (beforeOptionTitleLb != null)
        {
            beforeOptionTitleLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Desc_02);
        }
        afterOptionInfo.SetActive(false);

        if (helpTextLb != null)
        {
            helpTextLb.gameObject.SetActive(true);
        }

        // 기어 등급에 비례한 젬 소모
        if (useValueLb != null)
        {
            int useValue = gearInfo.grade * USE_OPTION_CHANGE_VALUE;
            useValueLb.text = string.Format("{0:n0}", useValue);
            // The cost turns to the Disable color when the balance falls short, before any click.
            useValueLb.color = textColor[GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Jewel, useValue) ?
                                                                            (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        }

        tweenGroup.SetActive(true);
        // The frame scales in from its start state; CloseFrame resets the tween for the next open.
        tweenScale.PlayForward();
    }

    public void TweenComplete()
    {
        // tutorial 관련 추가분
        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }

    /// <summary>
    /// Redraws the same content as SetFrame without the tween and skips an inactive frame.
    /// </summary>
    public void Refresh()
    {
        if (this.gameObject.activeSelf == false)
        {
            return;
        }

        if (uiGearIcon != null)
        {
            uiGearIcon.SetItem(this.gearInfo);
        }
        beforeOptionInfo.SetValue(gearInfo.baseOptionList[2].option,
                                  gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, gearInfo.trans));

        if (beforeOptionTitleLb != null)
        {
            beforeOptionTitleLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Desc_02);
        }
        afterOptionInfo.SetActive(false);

        if (helpTextLb != null)
        {
            helpTextLb.gameObject.SetActive(true);
        }

		// 기어 등급에 비례한 젬 소모
		if (useValueLb != null)
		{
			int useValue = gearInfo.grade * USE_OPTION_CHANGE_VALUE;
			useValueLb.text = string.Format("{0:n0}", useValue);
			useValueLb.color = textColor[GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Jewel, useValue) ?
				(int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
		}      
    }

    void UpdateFrame()
    {
        // The character manager's refresh redraws this frame too (UIGearManageFrame.Refresh), back
        // to the option alone, so it runs before the before and after rows are drawn.
        LobbySceneScriptManager.Instance.m_CharacterManagerEvent.Refresh();

        // Drawn from the gearInfo object held before the lookup below, so this row shows the value
        // from before the change.
        beforeOptionInfo.SetValue(gearInfo.baseOptionList[2].option,
                                        gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, gearInfo.trans));

        if (beforeOptionTitleLb != null)
        {
            beforeOptionTitleLb.text = MagiStringUtil.GetString((int)MagiCentralString.Gear_Option_Change_Desc_06);
        }

        // The out argument replaces the stored gearInfo with the updated record; the after row and
        // later cost checks use it, and if the lookup fails the help text stays visible.
        if (ClientDataManager.Instance.FindGearInfo(gearInfo.itemID, out gearInfo, CharacterTeam.Type_Player) == true)
        {
            afterOptionInfo.SetValue(gearInfo.baseOptionList[2].option,
                                            gearInfo.baseOptionList[2].value * ItemUpgradeTableManager.Instance.GetAddValue(gearInfo.baseOptionList[2].option, gearInfo.trans));

            if (helpTextLb != null)
            {
                helpTextLb.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 창 닫기
    /// </summary>
    public void OnCloseButton()
    {
        if (TutorialManager.Instance.CheckTutorialProgress == true)
		{
			if (TutorialManager.Instance.CheckSelectEventSequence() == true)
			{
				TutorialManager.Instance.ClearSelectEventSequence();
			}
		}

        CloseFrame();
    }

    public void CloseFrame()
    {
        if (this.gameObject.activeSelf == false)
        {
            return;
        }

        tweenScale.ResetToBeginning();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 옵션 변경 버튼 클릭
    /// </summary>
    public void OnOptionChange()
    {
        // A pending post blocks a second request, so repeated clicks cannot send two changes.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost)
        {
            return;
        }

        if (GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Jewel, gearInfo.grade * USE_OPTION_CHANGE_VALUE) == false)
        {
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Cash_Lack,
                                                                                 MagiStringUtil.GetString((int)MagiCentralMessage.Hint_Message_08),
                                                                                 MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
            return;
        }

        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            bool haveReward = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out haveReward) == true)
            {
                // A tutorial step with no reward is cleared and the request is not sent.
                if (haveReward == false)
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                    return;
                }
                else
                {
                    TutorialManager.Instance.ClearSelectEventSequence();
                }
            }
        }

        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearOptionChange(this.gearInfo.itemID);
    }

    public void RespOptionChange(int newCode)
    {
        // The stored gearInfo.grade is used here, so the deducted amount matches the cost checked
        // before sending.
        GoodsManager.Instance.AddGoodsValue(ItemType.Type_Jewel,
                                            -(gearInfo.grade * USE_OPTION_CHANGE_VALUE));
        LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();
        // Re-registers the gear with the server's new code, keeping its trans level, experience
        // and owner.
        ClientDataManager.Instance.Add_Gear_Info(gearInfo.itemID, newCode, gearInfo.trans,
                                                 gearInfo.transExp, gearInfo.equipMonID, CharacterTeam.Type_Player);

        // An equipMonID of 0 means the gear is unequipped, so no character stats need rebuilding.
        if (gearInfo.equipMonID.Equals(0) == false)
        {
            ClientDataManager.Instance.Refresh_Monster_Info(gearInfo.equipMonID);
        }

        if (gearUpgradeEffect != null)
        {
            GameObject obj = Instantiate(gearUpgradeEffect) as GameObject;
            obj.transform.parent = LobbySceneScriptManager.Instance.m_Root.transform;
            obj.transform.localPosition = gearUpgradeEffect.transform.localPosition;
            obj.transform.localScale = gearUpgradeEffect.transform.localScale;
        }

        // tutorial 관련 추가분
        if (TutorialManager.Instance.CheckTutorialProgress == true)
        {
            TutorialManager.Instance.ClearEventSequence();
        }

        // Runs last, after the local data has been updated, so UpdateFrame can read the new option
        // back.
        this.UpdateFrame();
    }

    void OnDestroy()
    {
        // Object
        tweenGroup = null;
        tweenScale = null;

        // UI
        titleLb = null;
        uiGearIcon = null;
        beforeOptionTitleLb = null;
        beforeOptionInfo = null;
        afterOptionTitleLb = null;
        afterOptionInfo = null;
        helpTextLb = null;
        useTitleLb = null;
        useValueLb = null;
        changeBtnLb = null;

        // Array
        textColor = null;
        gearUpgradeEffect = null;

        // Class
        gearInfo = null;
    }
}
