/*
 * Shows the details of one tower floor taken from an infinity table row: title, boss icon, reward,
 * the friends listed for that floor and an enter button. OpenPanel activates the panel and calls
 * SetFloorInfo, which caches the row and fills each child using ClientDataManager's InfinityFloor
 * and OwnRankLevel. OnEnter later reads that cached row to pick the stage and fade into the
 * game-ready screen, so OpenPanel must run before OnEnter.
 */
using UnityEngine;

public class InfinityPanel_FloorInfo : MonoBehaviour
{
    public UILabel titleLb;                     //타이틀 라벨
    public UILabel bossTitleLb;                 //보스 타이틀
    public UICharacterIcon bossIcon;            //보스 아이콘
    public InfinityPanel_Reward rewardFrame;    //보상 정보
    public InfinityPanel_Friend friendFrame;    //친구 정보
    public UIButton enterBtn;                   //입장 버튼
    public UILabel enterBtnLb;                  //입장 버튼 라벨

    InfinityTableManager.STable currentInfinityTable;

    void Awake()
    {
        if (bossTitleLb != null)
            bossTitleLb.text = MagiStringUtil.GetString(1006008);        //보스
    }

    //--------내부호출 모듈
    public void OpenPanel(InfinityTableManager.STable infinityTable)
    {
        //활성화 하기
        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        //층 정보 세팅
        SetFloorInfo(infinityTable);
    }

    /// <summary>
    /// Skips all work when the new row Equals the cached one, so reopening the same floor keeps the
    /// reward and enter state computed last time, even if InfinityFloor or the rank level has
    /// changed since.
    /// </summary>
    void SetFloorInfo(InfinityTableManager.STable infinityTable)
    {
        //동일한 테이블일 경우
        if (currentInfinityTable != null && currentInfinityTable.Equals(infinityTable))
            return;

        //새로 선택된 테이블일 경우
        currentInfinityTable = infinityTable;

        //타이틀
        titleLb.text = MagiStringUtil.GetReplaceString(StringTable.ID.STR_ID_1112083, "#@Floor@#", infinityTable.floorID.ToString());

        //보스
        {
            StageTableManager.CTable stageTable = null;
            CharacterTableManager.CTable characterTable = null;
            // The boss icon is updated only when both the stage and its boss character are found;
            // otherwise it keeps what it showed before.
            if (StageTableManager.Instance.FindStageIDTable(infinityTable.stageID, out stageTable) && CharacterTableManager.Instance.FindTable(stageTable.bossID, out characterTable))
                bossIcon.SetItem(characterTable, stageTable.level);
        }

        //보상(보상 받았나 확인)
        bool isRewardComplete = ClientDataManager.Instance.InfinityFloor > infinityTable.floorID;
        // Floors below the player's current InfinityFloor count as rewarded: with InfinityFloor
        // 12, floor 11 is complete and floor 12 is not.
        rewardFrame.SetReward(infinityTable.itemType, infinityTable.itemValue, isRewardComplete);

        //친구
        friendFrame.SetFriendList(infinityTable.floorID);

        //입장
        bool isOpenLevel = infinityTable.openLevel <= ClientDataManager.Instance.OwnRankLevel;

        if (enterBtn != null)
        {
            // The button is shown only on the player's current floor (InfinityFloor 12 shows it
            // for floor 12 only), and it is clickable only when openLevel is at most OwnRankLevel.
            enterBtn.gameObject.SetActive(ClientDataManager.Instance.InfinityFloor.Equals(infinityTable.floorID));
            enterBtn.isEnabled = isOpenLevel;
        }

        if (enterBtnLb != null)
        {
            enterBtnLb.text = infinityTable.openLevel <= ClientDataManager.Instance.OwnRankLevel ?
                MagiStringUtil.GetString(StringTable.ID.STR_ID_1111006) :
                    MagiStringUtil.GetReplaceString(StringTable.ID.STR_ID_1112098, "#@Value@#", infinityTable.openLevel.ToString());

            // textColor needs at least two entries: index 0 colours the enabled label and index 1
            // the disabled one.
            enterBtnLb.color = textColor[isOpenLevel ? (int)ColorIndex.Type_Enable : (int)ColorIndex.Type_Disable];
        }
    }

    public void ClosePanel()
    {
        if (!gameObject.activeInHierarchy)
            return;

        gameObject.SetActive(false);
    }
    #region Event
    public void OnEnter()
    {
        // Repeats the button's visibility rule, so entering works only for the player's current
        // floor.
        if (!ClientDataManager.Instance.InfinityFloor.Equals(currentInfinityTable.floorID))
            return;

        // SelectedStage is set before the fade so the game-ready screen opened in the callback
        // uses this floor's stage.
        ClientDataManager.Instance.SelectedStage = currentInfinityTable.stageID;

        #region Tutorial
        if (TutorialManager.Instance.CheckTutorialProgress && TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();
        #endregion Tutorial

        System.Action cb = () =>
            {
                LobbySceneScriptManager.Instance.OpenGameReady(false);
            };

        LobbySceneScriptManager.Instance.SetCameraFade(cb);
    }
    #endregion Event

    void OnDestroy()
    {
        titleLb                 = null;
        bossTitleLb             = null;
        bossIcon                = null;
        rewardFrame             = null;
        friendFrame             = null;
        enterBtn                = null;
        enterBtnLb              = null;
        currentInfinityTable    = null;
    }

    #region Inspector Value
    /// <summary>
    /// Only Type_Enable and Type_Disable are used here, as indexes into textColor.
    /// </summary>
    private enum ColorIndex
    {
        Type_None       = -1,

        Type_Enable     = 0,
        Type_Disable    = 1,

        Type_End        = 2,
    }

    public Color[] textColor;
    #endregion Inspector Value
}
