/*
 * Confirmation popup for spending gold on a gear. One OpenFrame overload sets up option change or
 * switch text; the other sets up awakening, with a gold cost and a list of gears to consume. Each
 * overload stores its data and starts a coroutine that waits for Awake, fills the labels and plays
 * the tween. The OK handlers require an idle lobby server and enough gold. During a tutorial
 * select step they apply the cost locally, and otherwise awakening sends a gear power-up request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGearSettingPopupFrame : MonoBehaviour
{
    public GameObject tweenGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel warningLb;
    public UILabel helpTextLb;

    public UILabel okBtnLb;
    public UILabel cancelBtnLb;

    private int slotNumber;
    private int addValue;
    private ClientDataManager.Gear_Info gearInfo;
    /// <summary>
    /// True selects the switch texts and false the option change texts in SetOptionChangeFrame.
    /// </summary>
    private bool isChange = true;
    private List<ClientDataManager.Gear_Info> awakeUseGearList = new List<ClientDataManager.Gear_Info>();

    /// <summary>
    /// Set in Awake. The init coroutines wait on it so the labels and tween are not touched before
    /// tweenScale is fetched.
    /// </summary>
    private bool isLoadComplete;

    //------------------------------------------------------------------------------
	void Awake()
    {
        tweenScale = tweenGroup.GetComponent<TweenScale>();

        isLoadComplete = true;
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 기어 옵션변경/스위치 OPEN
    /// </summary>
    public void OpenFrame(ClientDataManager.Gear_Info info, int slot, bool isSwitch)
    {
        gearInfo = info;
        slotNumber = slot;
        if (!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);

        isChange = isSwitch;
        // The coroutine waits for isLoadComplete, so OpenFrame can be called right after the
        // object is instantiated.
        StartCoroutine("OptionChangeInit");
    }
    /// <summary>
    /// 각성 OPEN
    /// </summary>
    public void OpenFrame(ClientDataManager.Gear_Info info, List<ClientDataManager.Gear_Info> gearList, int value)
    {
        gearInfo = info;
        // The list is stored by reference, and OnAwakeOk reads item IDs from it when OK is
        // pressed.
        awakeUseGearList = gearList;
        addValue = value;
        if (!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);

        StartCoroutine("AwakeInit");
    }
    //------------------------------------------------------------------------------
    public void CloseFrame()
    {
        tweenScale.ResetToBeginning();
		this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    public void TweenComplete()
    {
        // During a tutorial, finishing the open tween clears the current tutorial event step.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            TutorialManager.Instance.ClearEventSequence();
        }
    }
    //------------------------------------------------------------------------------
    IEnumerator OptionChangeInit()
    {
        while (!isLoadComplete) yield return null;

        SetOptionChangeFrame();

        tweenScale.PlayForward();
    }
    //------------------------------------------------------------------------------
    IEnumerator AwakeInit()
    {
        while (!isLoadComplete) yield return null;

        SetAwakeFrame();

        tweenScale.PlayForward();
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 기어 옵션 변경용 PopupFrame 내용 세팅
    /// </summary>
    private void SetOptionChangeFrame()
    {
        titleLb.text = MagiStringUtil.GetString((isChange) ? 1007072 : 1007071);
        // The gold cost is formatted with group separators before substitution. For example, 12500
        // becomes "12,500" in cultures that use commas.
        warningLb.text = MagiStringUtil.GetReplaceString((isChange) ? 1007070 : 1007068, "#@Value@#",
            string.Format("{0:n0}", ItemUpgradeTableManager.Instance.GetChangeValue()));
        helpTextLb.text = MagiStringUtil.GetString(1007069);

        cancelBtnLb.text = MagiStringUtil.GetString(1007016);
        okBtnLb.text = MagiStringUtil.GetString((isChange) ? 1007074 : 1007073);
    }
    /// <summary>
    /// 기어 각성용 PopupFrame 내용 세팅
    /// </summary>
    private void SetAwakeFrame()
    {
        titleLb.text = MagiStringUtil.GetString(1007052);
        warningLb.text = MagiStringUtil.GetReplaceString(1007063, "#@Value@#", string.Format("{0:n0}", addValue));
        helpTextLb.text = MagiStringUtil.GetString(1007064);

        cancelBtnLb.text = MagiStringUtil.GetString(1007016);
        okBtnLb.text = MagiStringUtil.GetString(1007058);
    }
    //------------------------------------------------------------------------------
    public void OnOptionChangeOk()
    {
        // Does nothing while a lobby server request is in flight. Without enough gold, the
        // gold-shortage message box is shown and the popup still closes at the end.
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        if (!GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, ItemUpgradeTableManager.Instance.GetChangeValue()))
        {
            // 골드 부족
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gold_Lack,
                MagiStringUtil.GetString(1102205), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
        }
        else
        {
            // 튜토리얼 체크
            if (TutorialManager.Instance.CheckTutorialProgress)
            {
                bool retVal = true;
                // If the tutorial select step returns false, the gold cost is deducted locally,
                // the main bar refreshed and the popup closed, returning early. If it returns
                // true, the step is only cleared and control falls through to closing.
                if (TutorialManager.Instance.CheckSelectEventSequence(out retVal))
                {
                    if (!retVal)
                    {
                        TutorialManager.Instance.ClearSelectEventSequence();
                        GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -ItemUpgradeTableManager.Instance.GetChangeValue());

                        LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

                        tweenScale.ResetToBeginning();
                        this.gameObject.SetActive(false);

                        return;
                    }
                    else
                    {
                        TutorialManager.Instance.ClearSelectEventSequence();
                    }
                }
            }
        }

		tweenScale.ResetToBeginning ();
        this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    public void OnAwakeOk()
    {
        if (LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWSendPost) return;

        if (!GoodsManager.Instance.CheckGoodsValue(ItemType.Type_Gold, addValue))
        {
            // 골드 부족
            LobbySceneScriptManager.Instance.m_MessageBoxEvent.SetConfirmMessage(MessageBoxEvent.Type.Type_Gold_Lack,
                MagiStringUtil.GetString(1102205), MessageBoxEvent.MessageBoxType.Type_Ok_Cancel);
        }
        else
        {
            // IDs of the gears to consume. They are used both for local deletion in the tutorial
            // path and for the server request.
            List<int> deleteList = new List<int>();
            for (int i = 0; i < awakeUseGearList.Count; i++)
            {
                deleteList.Add(awakeUseGearList[i].itemID);
            }

            // 튜토리얼 체크
            if (TutorialManager.Instance.CheckTutorialProgress)
            {
                bool retVal = true;
                if (TutorialManager.Instance.CheckSelectEventSequence(out retVal))
                {
                    if (!retVal)
                    {
                        TutorialManager.Instance.ClearSelectEventSequence();
                        GoodsManager.Instance.AddGoodsValue(ItemType.Type_Gold, -addValue);

                        LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

                        // awake trans set
                        int trans = 0;
                        long transExp = 0;
                        long requiredTransExp = 0;
                        // Only trans is taken from this result; transExp is raised by addValue
                        // directly.
                        ItemUpgradeTableManager.Instance.GetAwakeExp(gearInfo, addValue, out trans, out transExp, out requiredTransExp);

                        gearInfo.trans = trans;
                        gearInfo.transExp += addValue;

                        // gear info set
                        ClientDataManager.Instance.Set_Gear_Info(gearInfo.itemID, gearInfo);
                        // monster info set
                        ClientDataManager.Instance.Refresh_Monster_Info(gearInfo.equipMonID);
                        // delete items
                        for (int i = 0; i < deleteList.Count; i++)
                        {
                            ClientDataManager.Instance.DeleteGearList_Item(deleteList[i]);
                        }

                        tweenScale.ResetToBeginning();
                        this.gameObject.SetActive(false);

                        return;
                    }
                    else
                    {
                        TutorialManager.Instance.ClearSelectEventSequence();
                    }
                }
            }

            // Reached outside the tutorial shortcut. The request carries the gear ID and the IDs
            // of the consumed gears.
            LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearPowerUp(gearInfo.itemID, deleteList.ToArray());	                
        }

		tweenScale.ResetToBeginning ();
        this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
        tweenGroup = null;
        tweenScale = null;
        titleLb = null;
        warningLb = null;
        helpTextLb = null;
        okBtnLb = null;
        cancelBtnLb = null;

        awakeUseGearList = null;

        gearInfo = null;
    }
}
