using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The login scene: the SDK's guest sign-in, the game login (account id and session key, the
/// platform id kept in the settings database so that the next start signs into the same account),
/// the nickname of a new account, then the user info and the lobby.
/// </summary>
public class GameLoginScene : MonoBehaviour
{
	enum LoginType
	{
		Type_Login = 10001,
		Type_NickName = 10002,
		Type_User_Info = 20001,
		Type_Stage_Info = 40004,
	}

	/// <summary>The object the nickname frame is added under.</summary>
	public GameObject uiRoot;

	private UINickNameFrame nickNameFrame;
	private bool isNextScene;
	private bool isSendPost;

	private static GameLoginScene instance_ = null;
	public static GameLoginScene Instance
	{
		get { return instance_; }
	}

	public bool GoNextScene
	{
		get { return isNextScene; }
		set { isNextScene = value; }
	}

	void Awake()
	{
		instance_ = this;
		ClientDataManager.Instance.SelectSceneMode = ClientDataManager.SceneMode.Login;
	}

	IEnumerator Start()
	{
		while (FenvirioSDKManager.Instance == null)
			yield return null;

		FenvirioSDKManager.Instance.InitAuth();
	}

	/// <summary>From the SDK: without a signed-in account, the guest sign-in is shown.</summary>
	public void OnAuthInit(bool isSignedIn)
	{
		if (!isSignedIn)
			FenvirioSDKManager.Instance.ShowGuestLoginView();
	}

	/// <summary>From the SDK: signed in, so the game login follows.</summary>
	public void SendLogin(string sessionToken, int userType)
	{
		int platformID = 0;
		PatchManager.Instance.GetPlatformID(out platformID);

		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("PlatformID", platformID.ToString());
		post.Add("Token", sessionToken);
		post.Add("UserType", userType.ToString());
		StartCoroutine(Request(LoginType.Type_Login, "/login", post));
	}

	public void SendNickName(string nickName)
	{
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("AccID", ClientDataManager.Instance.account_ID.ToString());
		post.Add("SessionKey", ClientDataManager.Instance.SessionCode);
		post.Add("NickName", nickName);
		StartCoroutine(Request(LoginType.Type_NickName, "/login", post));
	}

	private void SendUserInfo()
	{
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("AccID", ClientDataManager.Instance.account_ID.ToString());
		post.Add("SessionKey", ClientDataManager.Instance.SessionCode);
		post.Add("AllInfo", "1");
		post.Add("NickName", ClientDataManager.Instance.OwnName);
		StartCoroutine(Request(LoginType.Type_User_Info, "/lobby", post));
	}

	/// <summary>The stages the account has cleared, with their clear times (the stage map's stars).</summary>
	private void SendStageInfo()
	{
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("AccID", ClientDataManager.Instance.account_ID.ToString());
		post.Add("SessionKey", ClientDataManager.Instance.SessionCode);
		StartCoroutine(Request(LoginType.Type_Stage_Info, "/dungeon", post));
	}

	/// <summary>
	/// One request at a time. The login server takes the message gzipped; the game server takes it
	/// encrypted with the version check's key as well.
	/// </summary>
	private IEnumerator Request(LoginType type, string path, Dictionary<string, string> post)
	{
		if (isSendPost)
			yield break;
		isSendPost = true;

		post.Add("pno", ((int)type).ToString());
		string json = post.toJson();
		WWWForm form = new WWWForm();
		form.AddField("Msg", MagiUtil.GzipCompression(path.Equals("/login") ? json : MagiUtil.AESEncrypt256(json)));

		WWW www = new WWW(OptionManager.Instance.GetGameServerPath() + path, form);
		yield return www;
		isSendPost = false;

		Hashtable result;
		if (!string.IsNullOrEmpty(www.error) || !WWW_Error.Instance.CheckWWWtext(www.text, out result, true))
		{
			MagiDebug.LogError(string.Format("login {0} failed: {1}{2}", (int)type, www.error, www.text));
			yield break;
		}

		// The stage list's message is a JSON array, which its parser reads from the reply itself.
		if (type == LoginType.Type_Stage_Info)
		{
			RespStageInfo(result);
			yield break;
		}

		Hashtable message = result["message"].ToString().hashtableFromJson();
		switch (type)
		{
			case LoginType.Type_Login: RespLogin(message); break;
			case LoginType.Type_NickName: RespNickName(message); break;
			case LoginType.Type_User_Info: RespUserInfo(message); break;
		}
	}

	private void RespLogin(Hashtable message)
	{
		int accountID;
		int platformID;
		int.TryParse(message["account_id"].ToString(), out accountID);
		int.TryParse(message["platform_id"].ToString(), out platformID);

		ClientDataManager.Instance.account_ID = accountID;
		ClientDataManager.Instance.OwnUserNo = accountID;
		ClientDataManager.Instance.SessionCode = message["session_key"].ToString();

		int storedID;
		if (!PatchManager.Instance.GetPlatformID(out storedID) || storedID != platformID)
		{
			PatchManager.Instance.DeletePlatformID();
			PatchManager.Instance.SetPlatformID(platformID);
		}

		string nickName = message["nickname"].ToString();
		if (nickName.Equals(string.Empty))
		{
			OpenNickNameFrame();
			return;
		}

		ClientDataManager.Instance.OwnName = nickName;
		SendUserInfo();
	}

	private void RespNickName(Hashtable message)
	{
		ClientDataManager.Instance.OwnName = message["nickname"].ToString();
		nickNameFrame.CloseFrame();
		SendUserInfo();
	}

	private void RespUserInfo(Hashtable message)
	{
		ClientDataManager.Instance.SetUserHash(message);
		ClientDataManager.Instance.SetDailyReward(message);
		// The missions finished away from the lobby since the last sign-in: the lobby reminds of them.
		MissionManager.Instance.Clear();
		if (message.ContainsKey("mission") && message["mission"] != null)
			MissionManager.Instance.SetCompleteMissionList((ArrayList)message["mission"]);
		SendStageInfo();
	}

	private void RespStageInfo(Hashtable result)
	{
		ClientDataManager.Instance.SetStageClearHash(result);
		ClientDataManager.Instance.Sort_Stage_Clear_Info();
		ClientDataManager.Instance.SetNextScene("scene_lobby", ClientDataManager.Panel_Type.Panel_Lobby);
	}

	/// <summary>A refused request's message: in the nickname frame's help line while it is open, the frame staying open to try again.</summary>
	public void ShowError(string message)
	{
		if (nickNameFrame != null && nickNameFrame.gameObject.activeSelf)
			nickNameFrame.helpTextLb.text = message;
	}

	private void OpenNickNameFrame()
	{
		if (nickNameFrame != null)
		{
			nickNameFrame.OpenFrame();
			return;
		}

		Magi.LoadAssetbundle.LoadPrefabComplateCB complate = LoadNickNameFrameCompleteCB;
		PrefabManager.Instance.LoadPrefab(string.Empty, "ui/ui_start/ui_start_join/NickNameFrame_UI".ToLower(), System.Guid.Empty, complate);
	}

	private void LoadNickNameFrameCompleteCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		nickNameFrame = NGUITools.AddChild(uiRoot, go).GetComponent<UINickNameFrame>();
		nickNameFrame.OpenFrame();
	}

	void OnDestroy()
	{
		instance_ = null;
		uiRoot = null;
		nickNameFrame = null;
	}
}
