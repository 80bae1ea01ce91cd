/*
 * Shows the enemy-info panel of the game-ready screen for the selected game mode. Init hides every
 * panel built so far, sets the title for the mode, and then either re-initialises the cached panel
 * for that mode or loads its prefab. The load callback adds the new panel as a child, caches it in
 * uiEnemyInfoList and initialises it, so later Init calls for that mode reuse it instead of
 * loading again.
 */
using UnityEngine;
using System.Collections.Generic;
using Magi;

public class GameReadyPanel_EnemyGroup : MonoBehaviour
{
    private List<UIGameReadyEnemyInfo> uiEnemyInfoList = new List<UIGameReadyEnemyInfo>();
    public GameObject backSpObj;

    /// <summary>
    /// Indexed by the numeric GameMode value, so the order of these paths must follow the values of
    /// that enum.
    /// </summary>
    private string[] path = new string[]
    {
        "ui/ui_lobby/ui_lobby_gameready/Adventure_Group",
        "ui/ui_lobby/ui_lobby_gameready/Arena_Group",
        "ui/ui_lobby/ui_lobby_gameready/Infinity_Group",
        "ui/ui_lobby/ui_lobby_gameready/Expedition_Group",
        "ui/ui_lobby/ui_lobby_gameready/TimeAttack_Group",
        "ui/ui_lobby/ui_lobby_gameready/BossAttack_Group"
    };
    public UILabel m_Enemy_Title_Lb;

    public void Init()
    {
        #region UI State

        backSpObj.SetActive(true);

        for (int i = 0; i < uiEnemyInfoList.Count; i++)
        {
            if (uiEnemyInfoList[i] != null)
            {
                uiEnemyInfoList[i].SetActive(false);
            }
        }

        switch (ClientDataManager.Instance.SelectGameMode)
        {
        case ClientDataManager.GameMode.NormalMode:
            if (m_Enemy_Title_Lb != null)
                m_Enemy_Title_Lb.text = MagiStringUtil.GetString(1103105);
            break;
        case ClientDataManager.GameMode.ExpeditionMode:
            if (m_Enemy_Title_Lb != null)
                m_Enemy_Title_Lb.text = MagiStringUtil.GetString(1120036);
            break;
        case ClientDataManager.GameMode.ArenaMode:
            if (m_Enemy_Title_Lb != null)
                m_Enemy_Title_Lb.text = MagiStringUtil.GetString(1120036);
            break;
        case ClientDataManager.GameMode.InfinityMode:
            if (m_Enemy_Title_Lb != null)
                m_Enemy_Title_Lb.text = MagiStringUtil.GetString(1103105);
            break;
        case ClientDataManager.GameMode.TimeAttackMode:
            // TimeAttackMode hides the backing sprite and clears the title; the other listed modes
            // keep the sprite shown.
            backSpObj.SetActive(false);
            if (m_Enemy_Title_Lb != null)
                m_Enemy_Title_Lb.text = string.Empty;
            break;
        case ClientDataManager.GameMode.BossAttackMode:
            if (m_Enemy_Title_Lb != null)
                m_Enemy_Title_Lb.text = MagiStringUtil.GetString(2420007);
            break;
        }

        #endregion

        UIGameReadyEnemyInfo getUIInfo = null;

        getUIInfo = uiEnemyInfoList.Find(a => a.gameMode.Equals(ClientDataManager.Instance.SelectGameMode));

        if (getUIInfo != null)
        {
            getUIInfo.Init();
        }
        else
        {
            LoadAssetbundle.LoadPrefabComplateCB loadPrefabCB = new LoadAssetbundle.LoadPrefabComplateCB(LoadPanelCompleteCB);
            // The load completes through a callback, so the panel appears only when
            // LoadPanelCompleteCB runs. Calling Init again before that finds no cached panel and
            // requests the prefab again.
            PrefabManager.Instance.LoadPrefab(string.Empty, path[(int)ClientDataManager.Instance.SelectGameMode].ToLower(), System.Guid.Empty, loadPrefabCB);
        }
    }

    public void Refresh()
    {
        for (int i = 0; i < uiEnemyInfoList.Count; i++)
        {
            if (uiEnemyInfoList[i] != null)
            {
                uiEnemyInfoList[i].Refresh();
            }
        }
    }

    private void OnDestroy()
    {
        m_Enemy_Title_Lb = null;
        uiEnemyInfoList = null;
        path = null;
    }

    /// <summary>
    /// Instantiates the loaded prefab under this object and keeps the prefab's own local position.
    /// It then caches the prefab's UIGameReadyEnemyInfo so later Init calls reuse it.
    /// </summary>
    void LoadPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        GameObject getObj = NGUITools.AddChild(gameObject, o, true);
        getObj.transform.localPosition = o.transform.localPosition;
        UIGameReadyEnemyInfo getUIInfo = getObj.GetComponent<UIGameReadyEnemyInfo>();
        uiEnemyInfoList.Add(getUIInfo);
        getUIInfo.Init();
    }
}
