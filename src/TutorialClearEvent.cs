/*
 * Shows the clear panel for a finished tutorial step, reports that step or unlock to the server of
 * the current scene, and closes once the reply arrives. SendClear must run first, and RespClear is
 * expected after the server answers. In the lobby, closing waits in a coroutine for a gear list
 * request and then a character list request. In the dungeon it closes at once. Both paths then
 * clear the current event sequence and hide the loading frame.
 */
using UnityEngine;
using System.Collections;

public class TutorialClearEvent : MonoBehaviour
{
    public UISprite bgSp;

    public void SendClear(EventSequenceTableManager.EventSequence currentEventSequence, TutorialTableManager.STable table, int step)
    {
        gameObject.SetActive(true);

        // An empty background name hides the sprite. Any other name shows it with that sprite.
        if (currentEventSequence.bgSpriteName.Equals(string.Empty))
        {
            bgSp.gameObject.SetActive(false);
        }
        else
        {
            bgSp.gameObject.SetActive(true);
            bgSp.spriteName = currentEventSequence.bgSpriteName;
        }

        // Scenario events report the step number. Every other event type is sent as a contents
        // unlock, with its enum value cast to int as the code. Any scene mode other than Lobby
        // goes to the dungeon server.
        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby))
        {
            if (table.eventType.Equals(TutorialTableManager.EventType.Type_Scenario))
            {
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendTutorialStepChange(step);
            }
            else
            {
                LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendContentsUnlock((int)table.eventType);
            }
        }
        else
        {
            if (table.eventType.Equals(TutorialTableManager.EventType.Type_Scenario))
            {
                DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendTutorialStepChange(step);
            }
            else
            {
                DungeonSceneScriptManager.Instance.m_WWW_Dungeon_Server.SendContentsUnlock((int)table.eventType);
            }
        }
    }

    public void RespClear()
    {
        // Scene modes other than Lobby and Dungeon do nothing here, so the panel stays open.
        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby))
        {
            StartCoroutine("WaitTutorialStep");
        }
        else if(ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
        {
            ClosePanel();
            TutorialManager.Instance.ClearEventSequence();

            DungeonSceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
        }
    }

    private IEnumerator WaitTutorialStep()
    {
        // 기어 업데이트 서버 요청
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendGearList();

        // Polls once per frame until the lobby server reports no request in flight, so the
        // character list request only starts after the gear request has finished.
        while (!LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWType.Equals(WWW_Lobby_Server.WWW_Lobby_Type.Type_None))
        {
            yield return null;
        }

        // 캐릭터 리스트 서버 요청
        LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.SendCharacterList(false);

        while (!LobbySceneScriptManager.Instance.m_WWW_Lobby_Server.GetWWWType.Equals(WWW_Lobby_Server.WWW_Lobby_Type.Type_None))
        {
            yield return null;
        }

        ClosePanel();
        TutorialManager.Instance.ClearEventSequence();

        LobbySceneScriptManager.Instance.m_WaitLoadingEvent.SetFrame(false);
    }

    private void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    // =================================== Unity 메세지 =================================== 

    void OnDestroy()
    {
        bgSp = null;
    }
}
