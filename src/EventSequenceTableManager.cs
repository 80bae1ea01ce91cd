/*
 * Loads the event table once patching finishes into one flat list of EventSequence steps. The text
 * columns for event type and trigger are converted into EventMethod and Panel_Type values. Both
 * GetEventList overloads scan that whole list for steps sharing an eventID and return them sorted
 * by id, as a list or as a queue in play order. OnDestroy clears the static instance and the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 이벤트 순서 테이블을 관리하는 class
/// </summary>
public class EventSequenceTableManager : MonoBehaviour {
    public class STable {
        public int nEventID;
        public List<EventSequence> eventSequenceList;

        ~STable() {
            eventSequenceList = null;
        }
    }

    /// <summary>
    /// One row of the event table; rows sharing an eventID form one sequence, and id sets their
    /// order within it.
    /// </summary>
    public class EventSequence {
        public int id;
        public int eventID;
        /// <summary>
        /// Stays NONE when szEventType holds none of the known names.
        /// </summary>
        public EventMethod method = EventMethod.NONE;
        /// <summary>
        /// Panel_None is used both for the Everywhere trigger and for unknown trigger names, so the
        /// two can't be told apart afterwards.
        /// </summary>
        public ClientDataManager.Panel_Type situation = ClientDataManager.Panel_Type.Panel_None;
        public float value;
        /// <summary>
        /// Parsed from szValue as '#'-separated integers.
        /// </summary>
        public int[] factorArray;
        public int stringID;
        public string prefabPath = string.Empty;
        public string bgSpriteName = string.Empty;
        public string bgmPath = string.Empty;
        /// <summary>
        /// Parsed from szPosition with '/' as the separator.
        /// </summary>
        public Vector3 position = Vector3.zero;
        public int skipID;

        ~EventSequence() {
            factorArray = null;
        }
    }

    /// <summary>
    /// Each member except NONE and END has a case in GetEventMethodFromString that matches its own
    /// name.
    /// </summary>
    public enum EventMethod {
        NONE = -1,
        
        INTRO = 0,
        OUTRO = 1,
        DIALOGUE = 2,
        SELECT = 3,
        GAIN = 4,
        DELAY = 5,
        TITLE = 6,
        MESSAGE = 7,
        SELECT_GUIDE = 8,
        CLEAR = 9,
        SKIP = 10,
        GUIDE = 11,
        IF = 12,
        INSERT = 13,
        FADEOUT = 14,
        FLASH = 15,
        END
    };
    
    static EventSequenceTableManager instance_ = null;

    bool loadComplate_ = false;

    List<EventSequence> eventSequenceList = new List<EventSequence>();

    /// <summary>
    /// Property
    /// </summary>
    public static EventSequenceTableManager Instance {
        get {
            return instance_;
        }
    }

    /// <summary>
    /// LoadComplate
    /// </summary>
    public bool IsLoadComplate {
        get {
            return loadComplate_;
        }
    }

    /// <summary>
    /// Unity Standard Method
    /// </summary>
    void Awake() {
        instance_ = this;
    }

    void Start() {
        // StartCoroutine with a string resolves LoadTable by name at run time, so renaming the
        // method breaks loading.
        StartCoroutine("LoadTable");
    }

    IEnumerator LoadTable() {
        // 리소스 패치 대기
        while (PatchManager.Instance.IsLoadComplate == false) {
            yield return null;
        }

        // 이벤트 시퀀스 테이블 로드를 요청한다
        TableManager.LoadComplateCB loadComplateCB = new TableManager.LoadComplateCB(TableListLoadComplateCB);
        TableManager.Instance.AddTable("event", loadComplateCB);
    }

    /// <summary>
    /// Event Handler
    /// </summary>
    public void TableListLoadComplateCB(MagiTable.Table table) {
        // Cleared first so a reload replaces the list rather than extending it.
        this.eventSequenceList.Clear();
        EventSequence eventSequence;

        // Reused for both string columns; each value is converted before the next read overwrites
        // it.
        string tempString = string.Empty;
        foreach (int key in table.Line.Keys) {
            eventSequence = new EventSequence();

            table.GetInt(out eventSequence.id, key, "nID");
            table.GetInt(out eventSequence.eventID, key, "nEventID");
            table.GetString(out tempString, key, "szEventType");
            eventSequence.method = this.GetEventMethodFromString(tempString);
            table.GetString(out tempString, key, "szTrigger");
            eventSequence.situation = this.GetEventSituation(tempString);
            table.GetFloat(out eventSequence.value, key, "fValue");
            table.GetIntSplit(out eventSequence.factorArray, key, "szValue", false, '#');
            table.GetInt(out eventSequence.stringID, key, "nString");
            table.GetString(out eventSequence.prefabPath, key, "szPrefab");
            table.GetString(out eventSequence.bgSpriteName, key, "szBgImg");
            table.GetString(out eventSequence.bgmPath, key, "szBGM");
            table.GetVectorSplit(out eventSequence.position, key, "szPosition", false, '/');
            table.GetInt(out eventSequence.skipID, key, "nSkipID");

            // Rows are stored in table key order; sorting by id happens only when a sequence is
            // requested.
            this.eventSequenceList.Add(eventSequence);
        }

        if (LoadTableManager.Instance != null) {
            LoadTableManager.Instance.ActiveComplete = true;
        }

        TableManager.Instance.RemoveTable(table.Name);
        // Set only after ActiveComplete is raised and the table is released.
        loadComplate_ = true;
    }

    private EventMethod GetEventMethodFromString(string eventType) {
        EventMethod method = EventMethod.NONE;

        // Matching is exact and case-sensitive, so "intro" gives NONE.
        switch (eventType) {
            case "INTRO":
                method = EventMethod.INTRO;
                break;
            case "OUTRO":
                method = EventMethod.OUTRO;
                break;
            case "DIALOGUE":
                method = EventMethod.DIALOGUE;
                break;
            case "SELECT":
                method = EventMethod.SELECT;
                break;
            case "GUIDE":
                method = EventMethod.GUIDE;
                break;
            case "GAIN":
                method = EventMethod.GAIN;
                break;
            case "IF":
                method = EventMethod.IF;
                break;
            case "INSERT":
                method = EventMethod.INSERT;
                break;
            case "CLEAR":
                method = EventMethod.CLEAR;
                break;
            case "DELAY":
                method = EventMethod.DELAY;
                break;
            case "FADEOUT":
                method = EventMethod.FADEOUT;
                break;
            case "FLASH":
                method = EventMethod.FLASH;
                break;
            case "TITLE":
                method = EventMethod.TITLE;
                break;
            case "MESSAGE":
                method = EventMethod.MESSAGE;
                break;
            case "SELECT_GUIDE":
                method = EventMethod.SELECT_GUIDE;
                break;
            case "SKIP":
                method = EventMethod.SKIP;
                break;
        }

        return method;
    }

    private ClientDataManager.Panel_Type GetEventSituation(string name) {
        ClientDataManager.Panel_Type situation = ClientDataManager.Panel_Type.Panel_None;

        // Same exact matching; Everywhere and any unlisted name both give Panel_None.
        switch (name) {
            case "Panel_Lobby":
                situation = ClientDataManager.Panel_Type.Panel_Lobby;
                break;
            case "Panel_Character":
                situation = ClientDataManager.Panel_Type.Panel_Character;
                break;
            case "Panel_Dungeon_Select":
                situation = ClientDataManager.Panel_Type.Panel_Dungeon_Select;
                break;
            case "Panel_GameReady":
                situation = ClientDataManager.Panel_Type.Panel_GameReady;
                break;
            case "Panel_Book":
                situation = ClientDataManager.Panel_Type.Panel_Book;
                break;
            case "Panel_Mission":
                situation = ClientDataManager.Panel_Type.Panel_Mission;
                break;
            case "Panel_Friend":
                situation = ClientDataManager.Panel_Type.Panel_Friend;
                break;
            case "Panel_Shop":
                situation = ClientDataManager.Panel_Type.Panel_Shop;
                break;
            case "Panel_Mail":
                situation = ClientDataManager.Panel_Type.Panel_Mail;
                break;
            case "Panel_Arena":
                situation = ClientDataManager.Panel_Type.Panel_Arena;
                break;
            case "Panel_Infinity":
                situation = ClientDataManager.Panel_Type.Panel_Infinity;
                break;
            case "Panel_Expedition":
                situation = ClientDataManager.Panel_Type.Panel_Expedition;
                break;
            case "Panel_Sleep":
                situation = ClientDataManager.Panel_Type.Panel_Sleep;
                break;
            case "Adventure_Start":
                situation = ClientDataManager.Panel_Type.Adventure_Start;
                break;
            case "Adventure_Boss_Appear":
                situation = ClientDataManager.Panel_Type.Adventure_Boss_Appear;
                break;
            case "Adventure_End":
                situation = ClientDataManager.Panel_Type.Adventure_End;
                break;
            case "Adventure_Map_Start":
                situation = ClientDataManager.Panel_Type.Adventure_Map_Start;
                break;
            case "Adventure_Enemy_Respawn":
                situation = ClientDataManager.Panel_Type.Adventure_Enemy_Respawn;
                break;
            case "Adventure_Enemy_Respawn_Clear":
                situation = ClientDataManager.Panel_Type.Adventure_Enemy_Respawn_Clear;
                break;
            case "Adventure_Map_End":
                situation = ClientDataManager.Panel_Type.Adventure_Map_End;
                break;
            case "Adventure_Result":
                situation = ClientDataManager.Panel_Type.Adventure_Result;
                break;
            case "Battle_Start":
                situation = ClientDataManager.Panel_Type.Battle_Start;
                break;
            case "Battle_End":
                situation = ClientDataManager.Panel_Type.Battle_End;
                break;
            case "Battle_Result":
                situation = ClientDataManager.Panel_Type.Battle_Result;
                break;
            case "Tutorial_Adventure_Intro":
                situation = ClientDataManager.Panel_Type.Tutorial_Adventure_Intro;
                break;
            case "Tutorial_Adventure_Outro":
                situation = ClientDataManager.Panel_Type.Tutorial_Adventure_Outro;
                break;
            case "Everywhere":
                situation = ClientDataManager.Panel_Type.Panel_None;
                break;
        }

        return situation;
    }

    /// <summary>
    /// 이벤트 시퀀스 리스트를 반환한다
    /// </summary>
    public bool GetEventList(int eventSequenceID, out List<EventSequence> eventList) {
        // Always a new list, even when nothing matches. Callers get the stored EventSequence
        // objects themselves, so edits to them change what later calls return.
        eventList = new List<EventSequence>();

        // Linear scan of every loaded step on each call.
        for (int i = 0; i < eventSequenceList.Count; i++) {
            if (eventSequenceList[i].eventID.Equals(eventSequenceID)) {
                eventList.Add(eventSequenceList[i]);
            }
        }

        // Ascending by id; List.Sort is not stable, so two steps with the same id can come back in
        // either order.
        eventList.Sort((a, b) => 
            { return a.id.CompareTo(b.id); });

        // False for an unknown eventID, with an empty list rather than null.
        return !(eventList.Count.Equals(0));
    }

    /// <summary>
    /// 이벤트 시퀀스 리스트를 큐오브젝트로 반환한다
    /// </summary>
    public bool GetEventList(int eventSequenceID, out Queue<EventSequence> eventQueue) {
        // Builds the same sorted selection as the list overload, then enqueues it so Dequeue
        // yields the lowest id first. Example: steps with ids 30, 10 and 20 for one eventID
        // dequeue as 10, 20, 30.
        eventQueue = new Queue<EventSequence>();

        List<EventSequence> eventList = new List<EventSequence>();

        for (int i = 0; i < eventSequenceList.Count; i++) {
            if (eventSequenceList[i].eventID.Equals(eventSequenceID)) {
                eventList.Add(eventSequenceList[i]);
            }
        }

        eventList.Sort((a, b) => 
            { return a.id.CompareTo(b.id); });

        for (int i = 0; i < eventList.Count; i++) {
            eventQueue.Enqueue(eventList[i]);
        }

        // False when no step matched, with an empty queue rather than null.
        return !(eventQueue.Count.Equals(0));
    }

    /// <summary>
    /// game object is destroyed
    /// </summary>
    void OnDestroy() {
        instance_ = null;
        eventSequenceList = null;
    }
}
