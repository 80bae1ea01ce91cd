/*
 * Drives the chat panel. It keeps up to 30 recent messages in a list and shows them as rows in a
 * scrolling grid. Each incoming message is queued for display and also stored in the list. Once
 * the open tween has finished, FixedUpdate draws one queued message per physics step, while
 * TweenComplete draws the whole backlog at once. On load the panel connects through ChatManager,
 * pulls stored messages into the queue and hides itself. On destroy it hands the list back to
 * ChatManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Magi;

public class ChatManagerEvent : MonoBehaviour
{
    /// <summary>
    /// Cap shared by the stored message list and the number of rows in the grid. Once either
    /// reaches it, the oldest entry or row is removed before a new one is added.
    /// </summary>
    private const int MAX_MESSAGE_COUNT = 30;

    public GameObject tweenUIGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel channelLb;

    public UIInput textInput;
    public UIScrollBar scrollbar;
    public UIScrollView listView;
    public UIGrid listGrid;

    public GameObject textItem;

    /// <summary>
    /// Recent messages kept for redisplay and handed back to ChatManager in OnDestroy. AddList
    /// keeps it at no more than MAX_MESSAGE_COUNT entries, dropping the oldest first.
    /// </summary>
    private List<UIMessage> uiMessageList = new List<UIMessage>();
    /// <summary>
    /// Messages waiting to be drawn as rows. It fills while the panel is hidden or tweening, and
    /// FixedUpdate or TweenComplete drains it.
    /// </summary>
    private Queue<UIMessage> messageQueue = new Queue<UIMessage>();

    private int channel;

    private UIChatChangeChannelFrame uiChangeChannelFrame;

    /// <summary>
    /// Gates FixedUpdate. It stays false until the open tween calls TweenComplete, and CloseFrame
    /// resets it so a closed panel stops drawing rows.
    /// </summary>
    private bool isTweenComplete;

    //------------------------------------------------------------------------------
    void Awake()
    {
        tweenScale = tweenUIGroup.GetComponent<TweenScale>();

        StartCoroutine("LoadObject");
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Resources Load
    /// </summary>
    IEnumerator LoadObject()
    {
        messageQueue.Clear();

        // Runs before the labels are set, since Reset empties the input value and scroll state.
        Reset();

        channelLb.text = MagiStringUtil.GetString(10005024);
        textInput.label.text = MagiStringUtil.GetString(10005023);

        // Waits about one frame's duration before touching ChatManager.
        yield return new WaitForSeconds(Time.deltaTime);

        if(ChatManager.Instance!=null)
            ChatManager.Instance.UserConnect();

        // GetMessageList fills uiMessageList by reference. Every returned message is queued so it
        // is drawn after the panel opens and its tween completes.
        if (ChatManager.Instance != null && ChatManager.Instance.GetMessageList(ref uiMessageList))
        {
            for (int i = 0; i < uiMessageList.Count; i++)
            {
                messageQueue.Enqueue(uiMessageList[i]);
            }
        }

        // The panel starts hidden until OpenFrame shows it. In the lobby, the scene manager is
        // then told this panel has finished loading.
        this.gameObject.SetActive(false);

        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby))
        {
            LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
        }
    }
    //------------------------------------------------------------------------------
    void FixedUpdate()
    {
        if (!isTweenComplete) return;
        // Draws at most one queued message per fixed step, so a burst of messages appears over
        // several steps instead of in one frame.
        if (!messageQueue.Count.Equals(0))
        {
            UpdateMessage(messageQueue.Dequeue());
        }
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 채널변경 시
    /// </summary>
    public void ChangeChannel(int currentChannel)
    {
        // Stores the channel and retitles the panel. It then posts a notice through AddMessage, so
        // the notice also reaches the lobby or dungeon chat view and the stored list.
        channel = currentChannel;
        titleLb.text = MagiStringUtil.GetReplaceString(10005001, "#@Channel@#", channel.ToString());

        UIMessage uiMessage = new UIMessage();
        uiMessage.type = SendMessageType.Type_ChangeChannel;
        uiMessage.message = MagiStringUtil.GetReplaceString(10005008, "#@Channel@#", channel.ToString());

        AddMessage(uiMessage);
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Open
    /// </summary>
    public void OpenFrame()
    {
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Chat;
        
        this.gameObject.SetActive(true);
        // The title takes the channel from ChatManager, not from the stored channel field.
        titleLb.text = MagiStringUtil.GetReplaceString(10005001, "#@Channel@#", ChatManager.Instance.GetChannel.ToString());

        tweenScale.gameObject.SetActive(true);
        tweenScale.PlayForward();
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Panel Close
    /// </summary>
    public void CloseFrame()
    {
        ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;
        // Also closes the channel-change popup if it was ever loaded.
        if (uiChangeChannelFrame != null)
            uiChangeChannelFrame.CloseFrame();

        Reset();

        // Clearing the flag before hiding stops FixedUpdate from drawing until the next open tween
        // completes. Rewinding the tween makes the next PlayForward start from the beginning.
        isTweenComplete = false;
        tweenScale.ResetToBeginning();
        this.gameObject.SetActive(false);
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// Tween Play 후 호출
    /// </summary>
    public void TweenComplete()
    {
        // Copies and clears the queue first so every pending message is drawn in order in one
        // pass, before FixedUpdate resumes drawing one at a time.
        UIMessage[] uiMessages = messageQueue.ToArray();
        messageQueue.Clear();
        
        for (int i = 0; i < uiMessages.Length; i++)
        {
            UpdateMessage(uiMessages[i]);
        }
        
        // Reconnects with InitSocket(true) when ChatManager reports no connection.
        if (ChatManager.Instance!=null && !ChatManager.Instance.CheckConnect)
        {
            ChatManager.Instance.InitSocket(true);
        }
            
        isTweenComplete = true;
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 메시지 추가
    /// </summary>
    public void AddMessage(UIMessage uiMessage)
    {
        // Forwards the message to the lobby menu chat or the dungeon in-game chat, depending on
        // scene mode, skipping a view that is not present. The message is then queued for this
        // panel and stored.
        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby) && LobbySceneScriptManager.Instance.m_LobbyEvent != null && LobbySceneScriptManager.Instance.m_LobbyEvent.GetLobbyMenuFrame != null)
        {
            LobbySceneScriptManager.Instance.m_LobbyEvent.GetLobbyMenuFrame.UpdateLobbyChat(uiMessage);
        }
        else if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon) && DungeonSceneScriptManager.Instance.m_DungeonPlayEvent!=null)
        {
            DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.UpdateInGameChat(uiMessage);
        }
        
        messageQueue.Enqueue(uiMessage);

        AddList(uiMessage);
    }
    //------------------------------------------------------------------------------
    public void AddUserMessage(UIMessage uiMessage)
    {
        // Same as AddMessage but without forwarding to the lobby or dungeon chat view.
        messageQueue.Enqueue(uiMessage);

        AddList(uiMessage);
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 입력 입력 시 send
    /// </summary>
    public void OnEnter()
    {
        // Empty input sends nothing. Text that passes the ignore check is sent with swear words
        // replaced. The input is cleared and the scrollbar set to 1 whether or not anything was
        // sent.
        if (textInput.value.Length < 1)
            return;

        if (!ChatManager.Instance.CheckIgnoreText(textInput.value) && ChatManager.Instance!=null)
            ChatManager.Instance.SendChatMessage(SwearWordTableManager.Instance.ReplaceWearWord(textInput.value));

        textInput.value = string.Empty;
        scrollbar.value = 1.0f;
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 입력 변경 버튼 클릭 시
    /// </summary>
    public void OnChangeChannel()
    {
        // Loads the popup prefab only on the first call, and later calls reopen the cached
        // instance. The load completes through LoadPanelCompleteCB, which opens the frame.
        if (uiChangeChannelFrame == null)
        {
            LoadAssetbundle.LoadPrefabComplateCB cb = LoadPanelCompleteCB;
            PrefabManager.Instance.LoadPrefab(
                string.Empty, // ab file
                "ui/ui_lobby/ui_lobby_chat/UIChangeChannelFrame".ToLower(),
                System.Guid.Empty,
                cb,
                new object[0]
                );
        }
        else
        {
            uiChangeChannelFrame.OpenFrame();
        }
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 메시지 목록에 추가
    /// </summary>
    private void UpdateMessage(UIMessage uiMessage)
    {
        // 최대 수 초과 시 delete
        DeleteFirstItem();

        // Room is made first, then a textItem row is instantiated under the grid and filled from
        // the message. The grid and scroll view are repositioned so the new row is laid out.
        GameObject o = NGUITools.AddChild(listGrid.gameObject, textItem);
        UITextItem uiTextItem = o.GetComponent<UITextItem>();

        uiTextItem.Init(uiMessage);

        listGrid.Reposition();
        listView.UpdatePosition();
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 최대 수 초과 시 첫번째 item 삭제
    /// </summary>
    private void DeleteFirstItem()
    {
        // Removes a row only when the grid already holds MAX_MESSAGE_COUNT or more children. With
        // 30 rows the first (oldest) is destroyed before the next is added, and with 29 nothing is
        // removed.
        int childCount = listGrid.transform.childCount;
        if (childCount < MAX_MESSAGE_COUNT)
            return;

        Transform item = listGrid.transform.GetChild(0);
        if (item != null)
        {
            NGUITools.Destroy(item.gameObject);
        }
    }
    //------------------------------------------------------------------------------
    private void AddList(UIMessage uiMessage)
    {
        // With 30 entries stored, index 0 is removed so the add leaves 30. Since entries are added
        // one at a time, the equality check is enough to hold the cap.
        if (uiMessageList.Count.Equals(MAX_MESSAGE_COUNT))
        {
            uiMessageList.RemoveAt(0);
        }

        uiMessageList.Add(uiMessage);
    }
    //------------------------------------------------------------------------------
    /// <summary>
    /// 메시지 불러오기
    /// </summary>
    public bool GetLastMessage(out UIMessage message)
    {
        // The out parameter is always assigned, so an empty list returns false with a new
        // UIMessage. Otherwise the newest entry, the last index, is returned.
        message = new UIMessage();

        if (uiMessageList.Count.Equals(0))
            return false;

        int count = uiMessageList.Count - 1;
        message = uiMessageList[count];

        return true;
    }
    //------------------------------------------------------------------------------
    private void Reset()
    {
        // Zeroes the spring panel target when one is attached, so the list is not pulled back to
        // an old scroll offset. The grid is then laid out, the scrollbar set to 1 and the input
        // emptied.
        SpringPanel panel = listView.GetComponent<SpringPanel>();
        if (panel)
        {
            Vector3 reset = panel.target;
            reset.Set(0, 0, 0);
            panel.target = reset;
        }

        listGrid.Reposition();
        scrollbar.value = 1.0f;
        textInput.value = string.Empty;
        listView.UpdatePosition();
    }
    //------------------------------------------------------------------------------
    #region ChangeChannel Load
    private void LoadPanelCompleteCB(string tableName, GameObject o, System.Guid uid, string name, params object[] param)
    {
        // The instance is parented under the lobby popup anchor, or under the dungeon one in any
        // other scene mode. Local position and scale are reset so the prefab transform does not
        // offset it, then the frame is cached and opened.
        GameObject instance = Object.Instantiate(o) as GameObject;

        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Lobby))
        {
            instance.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
        }
        else
        {
            instance.transform.parent = DungeonSceneScriptManager.Instance.m_UIPopupAc.transform;
        }

        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;

        uiChangeChannelFrame = instance.GetComponent<UIChatChangeChannelFrame>();

        uiChangeChannelFrame.OpenFrame();
    }
    #endregion
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
        // Hands the stored messages back so a later panel can reload them through GetMessageList
        // in LoadObject.
        if(ChatManager.Instance != null)
            ChatManager.Instance.AddMessageList(uiMessageList);

        tweenUIGroup = null;
        tweenScale = null;
        titleLb = null;
        channelLb = null;
        textInput = null;
        scrollbar = null;
        listView = null;
        listGrid = null;
        textItem = null;
        uiChangeChannelFrame = null;
        messageQueue = null;
    }
    //------------------------------------------------------------------------------
}
