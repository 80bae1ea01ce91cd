/*
 * Shows the detail popup for one gear table entry and lets the player step through neighboring
 * grades and power-up levels. OpenFrame starts the SetFrame coroutine, which waits for Awake to
 * finish, resets the power-up point to 0, fills the info display and plays the scale-in tween.
 * Each arrow callback computes a new table or point and passes it to Refresh, which redraws the
 * info without the tween. Both paths end in UpdateArrowGroup, which disables any arrow that would
 * step past its limit.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIBookGearDetail : MonoBehaviour
{
    private enum ButtonIndex
    {
        Type_None = -1,
        Type_Grade_Left_Btn = 0,
        Type_Grade_Right_Btn,
        Type_PowerUp_Left_Btn,
        Type_PowerUp_Right_Btn,
        Type_End
    }
    public GameObject tweenUIGroup;
    private TweenScale tweenScale;
    public UILabel gradeTitleLb;
    public UIGearBasicInfo basicOptionInfo;
    /// <summary>
    /// Indexed by ButtonIndex, so four buttons are expected in this order: grade left, grade right,
    /// power-up left, power-up right.
    /// </summary>
    public UIButton[] buttonGroup;//Left > Right

    private ItemTableManager.STable selectItemTable;
    /// <summary>
    /// Set at the end of Awake, and SetFrame waits on it before touching the display.
    /// </summary>
    private bool isLoadComplete = false;
    private int powerUpPoint = 0;

    private void Awake()
    {
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();
        if (basicOptionInfo != null) { basicOptionInfo.Init();}
        if (gradeTitleLb != null) { gradeTitleLb.text = MagiStringUtil.GetString(1007065); }
        // The panel starts hidden, and OpenFrame activates it again.
        gameObject.SetActive(false);
        isLoadComplete = true;
    }

    public void OpenFrame(ItemTableManager.STable itemTable)
    {
        gameObject.SetActive(true);
        // The coroutine is started by its name, so the method must keep the name SetFrame.
        StartCoroutine("SetFrame", itemTable);
    }

    private IEnumerator SetFrame(ItemTableManager.STable itemTable)
    {
        while (!isLoadComplete)
        {
            // Yields one frame at a time until Awake has set isLoadComplete.
            yield return null;
        }

        selectItemTable = itemTable;
        powerUpPoint = 0;
        if (basicOptionInfo != null)
        {
            basicOptionInfo.Init(itemTable, powerUpPoint);
            basicOptionInfo.uiGearIcon.SetTransValue(powerUpPoint, true);
        }
        UpdateArrowGroup();
        // The tween object is activated before PlayForward so the scale-in is visible.
        tweenScale.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }

    public void Refresh(ItemTableManager.STable itemTable, int powerUpValue)
    {
        selectItemTable = itemTable;
        powerUpPoint = powerUpValue;

        if (basicOptionInfo != null)
        {
            basicOptionInfo.Init(itemTable, powerUpPoint);
            basicOptionInfo.uiGearIcon.SetTransValue(powerUpPoint, true);
        }
        UpdateArrowGroup();
    }

    public void CloseFrame()
    {
        // Rewinds the tween so the next OpenFrame plays the scale-in from its start.
        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    private void UpdateArrowGroup()
    {
        // The left grade arrow is disabled at grade 1 and the right one at ItemMaxGrade. The
        // power-up arrows are disabled in the same way at 0 and at ItemAwakeMax.
        buttonGroup[(int)ButtonIndex.Type_Grade_Left_Btn].isEnabled = !selectItemTable.grade.Equals(1);
        buttonGroup[(int)ButtonIndex.Type_Grade_Right_Btn].isEnabled = !selectItemTable.grade.Equals(ClientDataManager.Instance.ItemMaxGrade);
        buttonGroup[(int)ButtonIndex.Type_PowerUp_Left_Btn].isEnabled = !powerUpPoint.Equals(0);
        buttonGroup[(int)ButtonIndex.Type_PowerUp_Right_Btn].isEnabled = !powerUpPoint.Equals(ClientDataManager.Instance.ItemAwakeMax);
    }

    #region Grade Arrow Group CB

    public void OnGradeLeft()
    {
        // While a tutorial runs, a pending select-event step is cleared by this press. The isClear
        // result is not read.
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isClear = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isClear))
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }
        ItemTableManager.STable findTable = null;
        // The neighboring entry is looked up at id minus 100000, so 300123 gives 200123. If no
        // such table exists, nothing changes. The current power-up point is kept.
        if (ItemTableManager.Instance.FindTable(selectItemTable.id - 100000, out findTable))
        {
            Refresh(findTable, powerUpPoint);
        }
    }

    public void OnGradeRight()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isClear = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isClear))
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }
        ItemTableManager.STable findTable = null;
        // The same lookup is done upward at id plus 100000, and the power-up point is again kept.
        if (ItemTableManager.Instance.FindTable(selectItemTable.id + 100000, out findTable))
        {
            Refresh(findTable, powerUpPoint);
        }
    }

    #endregion

    #region PowerUp Arrow Group CB

    public void OnPowerUpLeft()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isClear = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isClear))
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }
        // Clamped to the range 0 to ItemAwakeMax. At 0 the press computes -1, clamps it back to 0
        // and only redraws.
        int findValue = Mathf.Clamp(powerUpPoint - 1, (int)0, ClientDataManager.Instance.ItemAwakeMax);
        Refresh(selectItemTable, findValue);
    }

    public void OnPowerUpRight()
    {
        if (TutorialManager.Instance.CheckTutorialProgress)
        {
            bool isClear = true;
            if (TutorialManager.Instance.CheckSelectEventSequence(out isClear))
            {
                TutorialManager.Instance.ClearSelectEventSequence();
            }
        }
        // At ItemAwakeMax the increment clamps back to the same value, so the press only redraws.
        int findValue = Mathf.Clamp(powerUpPoint + 1, (int)0, ClientDataManager.Instance.ItemAwakeMax);
        Refresh(selectItemTable, findValue);
    }

    #endregion

    private void OnDestroy() 
    {
        tweenUIGroup = null;
        tweenScale = null;
        gradeTitleLb = null;
        basicOptionInfo = null;
        buttonGroup = null;
        selectItemTable = null;
    }
}
