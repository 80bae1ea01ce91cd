/*
 * Queues posts to the game server's login endpoint and sends them one at a time from Update. The
 * Send methods build key-value pairs, POST gzips them into a WWWForm and enqueues it, and Update
 * peeks the head and starts WaitForRequest, which races a ServerTimeOut coroutine. A version-check
 * reply is parsed by SetVersionCheck and passed to GameResourceUpdateScene. On error or timeout
 * the queue is cleared, and only a version check brings up a retry box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WWW_Update_Server : MonoBehaviour
{
    #region WWWPostBox
    public struct WWWPOST
    {
        public WWW_Update_Server.WWW_Update_Type type_;
        public string url_;
        public WWWForm form_;
        public object[] param_;
    }
    #endregion //WWWPostBox

    public enum WWW_Update_Type
    {
        Type_None = -1,
        //=========================================================
		Type_Version_Check = 10005,
		Type_Download_Log = 10006,
        Type_End
    };

    private WWW_Update_Type m_WWW_Update_Type = WWW_Update_Type.Type_None;
    /// <summary>
    /// Starts true so the first queued post goes out on the next frame. It is cleared while a
    /// request is in flight and set again when the request finishes, fails or times out.
    /// </summary>
    private bool m_bIs_WWW_Request = true;
    private Queue<WWWPOST> wwwPostQueue_ = new Queue<WWWPOST>();


    public WWW_Update_Type GetWWWType
    {
        get { return m_WWW_Update_Type; }
    }

    void Update()
    {
        if (m_bIs_WWW_Request && wwwPostQueue_.Count != 0)
        {
            // Peek, not Dequeue: the post stays at the head until WaitForRequest or ServerTimeOut
            // removes it.
            WWWPOST post = wwwPostQueue_.Peek();
            WWW www = new WWW(post.url_, post.form_);

            m_WWW_Update_Type = post.type_;

            StartCoroutine("WaitForRequest", www);
            m_bIs_WWW_Request = false;
        }
    }


    #region WWW

    //요청큐에 추가
    public void AddPostQueue(WWWPOST postBox)
    {
        wwwPostQueue_.Enqueue(postBox);
        m_bIs_WWW_Request = true;
    }

    /// <summary>
    /// Re-sends according to the last tracked type. A download log is not resent and only resets
    /// the type, and any other type, including None, falls back to a version check.
    /// </summary>
    public void SendPrev()
    {
        switch (m_WWW_Update_Type)
        {
            case WWW_Update_Type.Type_Version_Check: SendVersionCheck(); break;
			case WWW_Update_Type.Type_Download_Log: m_WWW_Update_Type = WWW_Update_Type.Type_None; break;
            default:
                SendVersionCheck();
                break;
        }
    }

    public void SendVersionCheck()
    {
        MagiDebug.Log("SendVersionCheck");
        m_WWW_Update_Type = WWW_Update_Type.Type_Version_Check;
        // pno carries the enum's numeric value, for example 10005 for a version check.
        string pno = ((int)m_WWW_Update_Type).ToString();

		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("pno", pno);
		post.Add("version_name", OptionManager.Instance.version);
        POST(string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/login"), post
            , new object[] { });
    }

	public void SendDownLoadLog(int step)
	{
		MagiDebug.Log("SendDownLoadLog");
		m_WWW_Update_Type = WWW_Update_Type.Type_Download_Log;
		string pno = ((int)m_WWW_Update_Type).ToString();

        string deviceID = MagiPlugin.GetDeviceID();

		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("pno", pno);
        post.Add("DeviceID", deviceID);
		post.Add("Step", step.ToString());
		POST(string.Format("{0}{1}", OptionManager.Instance.GetGameServerPath(), "/login"), post
			, new object[] { });
	}


    private void POST(string url, Dictionary<string, string> post, params object[] param)
    {
        WWWForm form = new WWWForm();

        // The pairs are serialized to JSON, gzip-compressed and sent as the single Msg field.
        string str = MagiUtil.GzipCompression(post.toJson());
        form.AddField("Msg", str);
        form.AddField("vc", "1");

        WWWPOST postBox = new WWWPOST();
        // Tags the post with the current tracked type, which each Send method sets just before
        // calling.
        postBox.type_ = m_WWW_Update_Type;
        postBox.url_ = url;
        postBox.form_ = form;
        postBox.param_ = param;

        wwwPostQueue_.Enqueue(postBox);
    }

    IEnumerator WaitForRequest(WWW www)
    {
        //타이머 시작
        StartCoroutine("ServerTimeOut");

        yield return www;
        //타이머 종료
        StopCoroutine("ServerTimeOut");

        //Queue 적용될때마다 Dequeue
        WWWPOST post = wwwPostQueue_.Dequeue();

        object[] param = post.param_;

        m_bIs_WWW_Request = true;

        if (www.error == null)
        {
            // 오류 체크
            Hashtable hashTable_;
            // Only replies that pass CheckWWWtext reach the switch, and only version-check replies
            // have a handler there, so a download-log reply is not processed further.
            if (WWW_Error.Instance.CheckWWWtext(www.text, out hashTable_, false))
            {
                // The switch dispatches on the finished post's own type.
                m_WWW_Update_Type = WWW_Update_Type.Type_None;
                switch (post.type_)
                {
                    case WWW_Update_Type.Type_Version_Check:    SetVersionCheck(hashTable_); break;
                }
            }
        }
        else
        {
            //서버 연결에 실패하면 재시도를 안내한다.
            RetryServerConnect(post);
        }

        www.Dispose();
    }

    IEnumerator ServerTimeOut()
    {
        yield return new WaitForSeconds(ClientDataManager.Instance.ServerTimeOut);
        StopCoroutine("WaitForRequest");
        WWWPOST postBox = wwwPostQueue_.Dequeue();
        m_bIs_WWW_Request = true;
        RetryServerConnect(postBox);
    }

    private void RetryServerConnect(WWWPOST post)
    {
        // Clearing drops any posts queued behind the failed one.
        wwwPostQueue_.Clear();

        switch (post.type_)
        {
			case WWW_Update_Type.Type_Download_Log: break;
			case WWW_Update_Type.Type_Version_Check: GameResourceUpdateScene.Instance.UpdateMessageBox(
				UIUpdateMessageBox.eStringType.RetryServerConnect, false, new object[] { post }); break;
        }

        m_WWW_Update_Type = WWW_Update_Type.Type_None;
    }
    #endregion //WWW

    #region SetFunction
    private void SetVersionCheck(Hashtable result)
    {
        MagiDebug.Log("SetVersionCheck");

        bool success = false;

        if (result.ContainsKey("success"))
        {
            // success stays false when the key is missing or cannot be parsed.
            bool.TryParse(result["success"].ToString(), out success);
        }

        // message is a JSON string nested inside the reply and is parsed into its own table.
        string json = result["message"].ToString();
        Hashtable htResult = json.hashtableFromJson();

        //gamedata 업데이트 여부
        string isUpdate = "N";

        // 점검 시간 정보
        ClientDataManager.Server_ShutDown_Info shutDownInfo = new ClientDataManager.Server_ShutDown_Info();

        // 클라이언트 업데이트
        if (htResult.ContainsKey("update"))
        {
            // isUpdate defaults to N. RespVersionCheck receives true only when the value equals N
            // exactly, so any other value, such as Y, is passed as false.
            isUpdate = htResult["update"].ToString();
        }

        if (htResult.ContainsKey("shutdown_info"))
        {
            Hashtable shutDownInfoTable = (Hashtable)htResult["shutdown_info"];

            int isShutDown = 0;
            if (shutDownInfoTable.ContainsKey("is_shutdown"))
            {
                int.TryParse(shutDownInfoTable["is_shutdown"].ToString(), out isShutDown);
            }

            // Only the value 1 marks a shutdown; a missing or unparsable is_shutdown gives 0 and
            // therefore false.
            shutDownInfo.isShutDown = isShutDown.Equals(1);

            if (shutDownInfo.isShutDown)
            {
                // Start and end times are parsed only during a shutdown, and on a parse failure
                // TryParse leaves them at DateTime.MinValue.
                if (shutDownInfoTable.ContainsKey("start_dt") && shutDownInfoTable["start_dt"] != null)
                    System.DateTime.TryParse(shutDownInfoTable["start_dt"].ToString(), out shutDownInfo.startTime);
                if (shutDownInfoTable.ContainsKey("end_dt") && shutDownInfoTable["end_dt"] != null)
                    System.DateTime.TryParse(shutDownInfoTable["end_dt"].ToString(), out shutDownInfo.endTime);
            }
        }

        // Crypto Key
        if (htResult.ContainsKey("crypto_info"))
        {
            Hashtable cryptoInfoTable = (Hashtable)htResult["crypto_info"];

            string cryptoKey = string.Empty;
            string iv = string.Empty;

            if (cryptoInfoTable.ContainsKey("cryptkey"))
            {
                cryptoKey = cryptoInfoTable["cryptkey"].ToString();
            }
            if (cryptoInfoTable.ContainsKey("iv"))
            {
                iv = cryptoInfoTable["iv"].ToString();
            }

            // The key and IV are set whenever crypto_info is present, even if one of the two
            // entries is missing.
            ClientManager.Instance.SetAESKeyPair(cryptoKey, iv);
        }

		GameResourceUpdateScene.Instance.RespVersionCheck(isUpdate.Equals("N"), shutDownInfo);
    }

    #endregion //SetFunction

    void OnDestroy()
    {
        wwwPostQueue_ = null;
    }
}
