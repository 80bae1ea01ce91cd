/*
 * Sets the header labels of the arena rank panel from string IDs and opens the arena class help
 * popup on request. The popup prefab is loaded only the first time, and the cached
 * UIHelpExpedition is reused afterwards.
 */
using UnityEngine;

public class ArenaPanel_RankInfo : MonoBehaviour
{
    public UILabel valueTitleLb;
    public UILabel rankTitleLb;

    UIHelpExpedition arenaHelpPopup;


    void Awake()
    {
        valueTitleLb.text = MagiStringUtil.GetString(1120009);
        rankTitleLb.text = MagiStringUtil.GetString(1112011);
    }

    public void OnQuestionEnter()
    {
        // During a tutorial that is waiting on a selection event, this click counts as that
        // selection and clears it.
        if (TutorialManager.Instance.CheckTutorialProgress &&
            TutorialManager.Instance.CheckSelectEventSequence())
            TutorialManager.Instance.ClearSelectEventSequence();

        // The first click loads the popup asynchronously, and LoadPanelComplateCB then both caches
        // and opens it, so the help also shows on the first click.
        if (arenaHelpPopup == null)
        {
            Magi.LoadAssetbundle.LoadPrefabComplateCB complateCB = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPanelComplateCB);
            PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_lobby/ui_lobby_expedition/Panel_Help_Expedition_UI".ToLower(), System.Guid.Empty, complateCB, new object[] { });
        }
        else
        {
            sHelpExpeditionInfo helpInfo;
            helpInfo = new sHelpExpeditionInfo();
            helpInfo.Clear();
            // Both paths build the same request, of type HelpNeedArenaClass, after Clear has reset
            // the other fields.
            helpInfo.type = eHelpExpeditionType.HelpNeedArenaClass;
            arenaHelpPopup.OpenUIHelpExpedition(helpInfo);
        }
    }

    void LoadPanelComplateCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // The popup is parented under the popup anchor and reset to zero position and unit scale,
        // so it sits at the anchor's origin.
        GameObject obj_ = Instantiate(o) as GameObject;
        obj_.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        obj_.transform.localPosition = Vector3.zero;
        obj_.transform.localScale = Vector3.one;
        arenaHelpPopup = obj_.GetComponent<UIHelpExpedition>();

        sHelpExpeditionInfo helpInfo;
        helpInfo = new sHelpExpeditionInfo();
        helpInfo.Clear();
        helpInfo.type = eHelpExpeditionType.HelpNeedArenaClass;
        arenaHelpPopup.OpenUIHelpExpedition(helpInfo);
    }

    void OnDestroy()
    {
        valueTitleLb = null;
        rankTitleLb = null;
        arenaHelpPopup = null;
    }
}
