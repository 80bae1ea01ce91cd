/*
 * Shows the detail view for one character of a top ranker's team. OpenFrame fills the ranker's
 * name and level and the character's icon and battle power, then hands the character to the detail
 * and gear widgets. A cover panel prefab is loaded under the UI anchor on the first open and only
 * reactivated after that. CloseFrame closes both widgets and hides the cover. Back returns to the
 * ranker team view, which rebuilds its models, and Home fades the camera before returning to the
 * lobby.
 */
using UnityEngine;

public class ArenaRankerTeamInfo_Detail : MonoBehaviour
{
    public UILabel nameLb;
    public UILabel levelLb;
    public UICharacterIcon uiCharacterShortInfo;
    public UILabel battlePowerLb;
    public UICharacterDetailInfo uiCharacterDetailInfo;
    public UIGearInfo uiGearInfo;

    ClientDataManager.Mon_Info characterInfo;
    CharacterTableManager.CTable characterTable;
    GameObject coverUIObj;

    public void OpenFrame(ClientDataManager.Mon_Info info, ClientDataManager.Arena_Ranker_Info userInfo)
    {
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);
        characterInfo = info;

        nameLb.text = MagiStringUtil.GetReplaceString(1120072, "#@Name@#", userInfo.wszNickName);
        levelLb.text = MagiStringUtil.GetReplaceString(1004007, "#@Value@#", userInfo.nAccountLevel.ToString());
        uiCharacterShortInfo.SetItem(characterInfo, false);
        // Battle power is formatted with group separators, e.g. 98765 shows as 98,765.
        battlePowerLb.text = MagiStringUtil.GetReplaceString(1000117, "#@Value@#", string.Format("{0:n0}", characterInfo.GetBattlePower()));

        // The cover loads asynchronously on the first open, so it can appear after the rest of the
        // frame has been filled.
        if (coverUIObj == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB evnet_ = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadCoverPanelCompleteCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_arena/UIArena_RankerTeamInfo_Cover".ToLower(), System.Guid.Empty, evnet_, new object[] { });
        }
        else
            coverUIObj.SetActive(true);
        uiCharacterDetailInfo.OpenFrame(characterInfo);
        uiGearInfo.SetFrame(characterInfo, false);
    }

    public void CloseFrame()
    {
        uiCharacterDetailInfo.CloseFrame();
        uiGearInfo.CloseFrame();

        // The cover is parented to the UI anchor rather than to this object, so it has to be
        // hidden separately.
        if (coverUIObj != null)
            coverUIObj.SetActive(false);
        gameObject.SetActive(false);
    }

    // Back.
    public void OnBack()
    {
        if (TutorialManager.Instance.CheckTutorialProgress &&
            TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();

        CloseFrame();
        // SetActive(true) on the team view recreates its models and hooks its slot listeners
        // again.
        LobbySceneScriptManager.Instance.m_ArenaEvent.rankerTeamInfo.SetActive(true);
    }

    // Home.
    public void OnHome()
    {
        if (TutorialManager.Instance.CheckTutorialProgress &&
            TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();

        // The close and the lobby switch run only when the camera fade invokes this callback.
        System.Action FadeEvnet_ = delegate ()
        {
            CloseFrame();
            LobbySceneScriptManager.Instance.OpenLobbyManager();

            ClientDataManager.Instance.AllReset_PrevPanel_Value();
        };

        LobbySceneScriptManager.Instance.SetCameraFade(FadeEvnet_);
    }

    void LoadCoverPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // The instance is cached, so later opens only reactivate it.
        coverUIObj = Instantiate(o) as GameObject;
        coverUIObj.transform.parent = LobbySceneScriptManager.Instance.m_UIAc.transform;
        coverUIObj.transform.localPosition = Vector3.zero;
        coverUIObj.transform.localScale = Vector3.one;
    }

    void OnDestroy()
    {
        nameLb = null;
        levelLb = null;        
        characterTable = null;
        uiCharacterShortInfo = null;
        battlePowerLb = null;
        uiCharacterDetailInfo = null;
        uiGearInfo = null;
        coverUIObj = null;
    }
}
