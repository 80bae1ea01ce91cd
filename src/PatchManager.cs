/*
 * Keeps a game's downloadable asset bundles current and stores small client settings in a local
 * SQLite database. On the Live path, LoadPatchRevisionInfo fetches a revision text file and parses
 * it into patchInfo entries (key, version, crc). It compares the file's version code with the one
 * stored locally. Once that list is loaded, StartFileDownLoad runs downloadAssetBundle, which
 * caches or downloads each bundle, reports progress and keeps the bundles by key. Awake sets the
 * singleton and a one-second timer, and Start opens the database and loads or seeds the options.
 * The Load* methods use patchInfo versions to build URLs for LoadAssetbundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Magi;
using MagiTable;

/// <summary>
/// Instance is set in Awake and cleared in OnDestroy, so callers see null before this component
/// wakes or after it is destroyed.
/// </summary>
public class PatchManager : MonoBehaviour
{
    /// <summary>
    /// Guards Start so the database open and option setup run once. The flag becomes true only
    /// after both calls return.
    /// </summary>
    private bool isLoadStartComplete = false;
    public bool CheckLoadStartComplete { get { return isLoadStartComplete; } }

    /// <summary>
    /// Field-for-field mirror of the game_option table columns; systemLanguage is stored there as
    /// its integer enum value.
    /// </summary>
    public class OptionInfo
    {
        public Int32 grapicLv;
        public Int32 bgmOnOff;
        public Int32 soundOnOff;
        public Int32 vibrationOnOff;
        public Int32 pushOnOff;
        public SystemLanguage systemLanguage;
    }
    
#region client data version

    /// <summary>
    /// Entries appear in the same order as the data lines of the revision file, and
    /// downloadAssetBundle uses their list index as its resume position.
    /// </summary>
    private List<ePatchInfo> patchInfo = new List<ePatchInfo>();
    /// <summary>
    /// Filled only by downloadAssetBundle; Dictionary.Add throws if the same key is added twice.
    /// </summary>
    private Dictionary<string, AssetBundle> assetBundle_ = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Receives the zero-based index of the current file, the total file count and that file's
	/// progress from 0 to 1.
	/// </summary>
	public delegate void DownloadAssetBundleCB(int currentFile, int totalFile, float progress);
	private DownloadAssetBundleCB downloadAssetBundleCB_;
	
    private static PatchManager instance_ = null;
    public static PatchManager Instance
    {
        get { return instance_; }
        set { instance_ = value; }
    }

    public delegate void OnTimer();
    public OnTimer onTimer;

    /// <summary>
    /// Runs once a second through InvokeRepeating and forwards to any onTimer subscribers.
    /// </summary>
    private void OnSecondTimer()
    {
        if (onTimer != null)
            onTimer();
    }
    
    private void Awake()
    {
        instance_ = this;
        
        isLoadStartComplete = false;

        sqlConnection_ = null;

        // The method is named by string, and CancelInvoke in OnDestroy must use that same string
        // to stop it.
        InvokeRepeating("OnSecondTimer", 0.0f, 1.0f);
    }

    private void Start()
    {
        if (isLoadStartComplete == true)
            return;
        
        // The database must be open before SetOption, because GetOption returns false on a null
        // connection and defaults would then be inserted.
        OpenSQLite();
        
        SetOption();
        
        isLoadStartComplete = true;       
    }

    void OnDestroy()
    {
        // Bundles are unloaded before the dictionary reference is dropped; once assetBundle_ is
        // null they could no longer be reached.
        CancelInvoke("OnSecondTimer");

        instance_ = null;

        patchInfo = null;
        UnloadAssetBundle();
        assetBundle_ = null;

        CloseSQLite();
    }

    public bool FindAssetBundle(string key, out AssetBundle value)
    {
        return assetBundle_.TryGetValue(key, out value);
    }

    /// <summary>
    /// Unload(true) also destroys objects already loaded from each bundle; the dictionary entries
    /// themselves are left in place.
    /// </summary>
    public void UnloadAssetBundle()
    {
        foreach(AssetBundle bundle in assetBundle_.Values)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
            }
        }
    }
    
    bool isDone_downloadAssetBundle_ = false;
    public bool isDone_downloadAssetBundle
    {
        get
        {
            return isDone_downloadAssetBundle_;
        }
    }

    /// <summary>
    /// Develop sets both completion flags at once, so IsLoadComplate is true without any download.
    /// Live starts fetching the revision file. Any other path type does nothing.
    /// </summary>
    public void LoadPatchInfo()
    {
        switch (OptionManager.Instance.pathType)
        {
            case OptionManager.EPathType.Develop:
                isDone_downloadAssetBundle_ = true;
                loadComplate_ = true;

                if (GameResourceUpdateScene.Instance != null)
                    GameResourceUpdateScene.Instance.SetNextLoadFileState(GameResourceUpdateScene.eLoadFileState.LoadFileStart);
                break;
            case OptionManager.EPathType.Live:
                StartCoroutine(LoadPatchRevisionInfo());
                break;
        }
    }    

    public IEnumerator downloadAssetBundle(Int32 downLoadCount = 0)
    {
        isDone_downloadAssetBundle_ = false;

        string url = string.Empty;
        bool isCaching = false;
        int step = 0;
        float stepFactor = 0.25f;

        for (int i = downLoadCount; i < patchInfo.Count; ++i)
        {
            url = string.Format("http://{0}/{1}/{2}.assetbundle", OptionManager.Instance.GetDownloadPath(), patchInfo[i].version.ToString(), patchInfo[i].key);

            // Checked before LoadFromCacheOrDownload so the UI can show whether this file is being
            // read from cache or downloaded.
            isCaching = Caching.IsVersionCached(url, patchInfo[i].version);

            if (GameResourceUpdateScene.Instance != null)
                GameResourceUpdateScene.Instance.SetAssetBundleMessageText(isCaching);

            WWW cachedDownload = WWW.LoadFromCacheOrDownload(url, patchInfo[i].version, patchInfo[i].crc);

            // Progress is polled only for files that are not cached; cached ones just wait on the
            // yield below.
            if (!isCaching)
            {
                while(!cachedDownload.isDone)
                {
                    // An error stops the whole coroutine. isDone_downloadAssetBundle_ stays false,
                    // and index i goes to the retry dialog so the download can resume from this
                    // file.
                    if (!string.IsNullOrEmpty(cachedDownload.error))
                    {
                        MagiDebug.Log(string.Format("{0} Download Error : {1}", patchInfo[i].key, cachedDownload.error));

                        GameResourceUpdateScene.Instance.UpdateMessageBox(UIUpdateMessageBox.eStringType.RetryUpdateDateFile, false, i);
                        yield break;
                    }

                    if (downloadAssetBundleCB_ != null)
                        downloadAssetBundleCB_(i, patchInfo.Count, cachedDownload.progress);

                    // Waits about one frame's duration between progress reports.
                    yield return new WaitForSeconds(Time.deltaTime);
                }

            }

            yield return cachedDownload;

            if (downloadAssetBundleCB_ != null)
                downloadAssetBundleCB_(i, patchInfo.Count, 1.0f);

            if (!string.IsNullOrEmpty(cachedDownload.error))
            {
                MagiDebug.Log(string.Format("{0} Download Error : {1}", patchInfo[i].key, cachedDownload.error));

                GameResourceUpdateScene.Instance.UpdateMessageBox(UIUpdateMessageBox.eStringType.RetryUpdateDateFile, false, i);
                yield break;
			}

            // stepFactor 0.25 sends a log at roughly each quarter of the file list, and at most
            // once per file. With 4 files: i=0 gives 1/400=0.0025 > 0 (step 1); i=1 gives 0.2525 >
            // 0.25 (step 2); and so on to step 4. A resumed run restarts step at 0.
            if (step * stepFactor < Mathf.Clamp((i * 100 + 1.0f) / (patchInfo.Count * 100), 0.0f, 1.0f))
            {
                ++step;

                if (GameResourceUpdateScene.Instance != null)
                    GameResourceUpdateScene.Instance.SendDownLoadLog(step);
            }

            // A null bundle is skipped without any error.
            AssetBundle bundle = cachedDownload.assetBundle;
			if (bundle != null)
			{
				assetBundle_.Add(patchInfo[i].key, bundle);
            }

            cachedDownload.Dispose();
            cachedDownload = null;
        }

        // Reached only when every file succeeds; the error paths end the coroutine before this
        // point.
        if (GameResourceUpdateScene.Instance != null)
            GameResourceUpdateScene.Instance.LoadFromDownloadComplete();

        isDone_downloadAssetBundle_ = true;
    }

    /// <summary>
    /// Waits for Caching.ready and reads the stored version code (0 if there is none). The file's
    /// first line is the new version code, its second line is skipped, and the remaining lines are
    /// "key,version,crc". For example, "ui,3,123" gives key "ui", version 3, crc 123.
    /// </summary>
    public IEnumerator LoadPatchRevisionInfo()
    {
        while (Caching.ready != true)
        {
            MagiDebug.Log("Caching.ready");
            yield return null;
        }
        int currentPatchVersionCode = 0;
        if( !GetVersionCode(out currentPatchVersionCode) )
            currentPatchVersionCode = 0;
        
        // 패치 리비전 다운로드(기본적인 정보들)
        string url = string.Format("http://{0}/patchRevisionInfo.txt", OptionManager.Instance.GetDownloadPath());
        // The download host comes from OptionManager; the revision file sits at its root.
        WWW www = new WWW(url);
		yield return www;

        // 파일 다운로드 체크
        if (!string.IsNullOrEmpty(www.error))
        {
            GameResourceUpdateScene.Instance.UpdateMessageBox(UIUpdateMessageBox.eStringType.RetryUpdatePatchInfo, false);

            www.Dispose();
            yield break;
        }

        string[] separators = {"\r", "\n"};
        // RemoveEmptyEntries drops the blank pieces left by "\r\n" pairs, so the indexes count
        // only non-empty lines.
        string[] fileinfo = www.text.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);

        www.Dispose();

        // With two or fewer lines there are no entries. loadComplate_ stays false, so
        // StartFileDownLoad keeps waiting.
        if (fileinfo.Length <= 2)
            yield break;

        // Cleared only after a successful fetch with data lines, so a failed fetch keeps the
        // previous list.
        patchInfo.Clear();

        for (int i = 2; i < fileinfo.Length; ++i)
        {
            string[] szAssetBundleInfo = fileinfo[i].Split(",".ToCharArray());

            // Lines with fewer than three fields are skipped. A non-numeric version or crc makes
            // Parse throw, which ends the coroutine.
            if (szAssetBundleInfo.Length < 3)
                continue;

		    ePatchInfo ai = new ePatchInfo();
            ai.key = szAssetBundleInfo[0];
            ai.version = Int32.Parse(szAssetBundleInfo[1]);
            ai.crc = uint.Parse(szAssetBundleInfo[2]);

            patchInfo.Add(ai);
        }

        int newPatchVersionCode = 0;
        // The version code is saved only if the first line parses; otherwise newPatchVersionCode
        // stays 0.
        if ( Int32.TryParse( fileinfo[0], out newPatchVersionCode ) )
            SetVersionCode( newPatchVersionCode );

        loadComplate_ = true;

        if(GameResourceUpdateScene.Instance != null)
            GameResourceUpdateScene.Instance.CheckWifiConnect(!currentPatchVersionCode.Equals(newPatchVersionCode));
    }
    

    /// <summary>
    /// Fetches a PEM certificate over HTTPS from the same host and hands its text to the plugin; a
    /// failure is only logged.
    /// </summary>
    public IEnumerator LoadCert()
    {
        string certUrl = string.Format("https://{0}/cert.pem", OptionManager.Instance.GetDownloadPath());
        WWW www = new WWW(certUrl);
        
		yield return www;

        if ( !string.IsNullOrEmpty(www.error) )
        {
			MagiDebug.Log(www.error + "- www.error -" + certUrl);
            yield break;
        }
        
        MagiPlugin.AddCertificate(string.Format(www.text));
    }

    /// <summary>
    /// Returns the first path segment, so "ui/atlas/main" gives "ui". A path with no "/" returns
    /// the whole string.
    /// </summary>
    private  string GetAssetBundleKey(string filename)
    {
        string[] test = filename.Split("/".ToCharArray());

        if (test.Length == 0)
        {
            return string.Empty;
        }
        else
        {
            return test[0];
        }
    }

    /// <summary>
    /// The key is lowercased here but the original filename goes to GetUrl. Under Develop, or when
    /// the key is absent from patchInfo, version stays 1; the error is logged and loading
    /// continues.
    /// </summary>
    public void LoadTextAsset(string name, string filename, OptionManager.EPathType pathType, OptionManager.EFileType fileType, LoadAssetbundle.LoadTextAssetComplateCB loadComplateCB)
    {
        Int32 version = 1;

        string key = GetAssetBundleKey(filename.ToLower());
        if (pathType == OptionManager.EPathType.Live)
        {
            // Equals is case-sensitive, so the key must match the revision file's key exactly.
            ePatchInfo ai = patchInfo.Find(a => a.key.Equals(key));
            if (ai == null)
            {
                MagiDebug.LogError(string.Format("versionInfo_ error. {0}", key));
            }
            else
            {
                version = ai.version;
            }
        }

        string pathName = OptionManager.Instance.GetUrl(filename, version);

        LoadAssetbundle assetBundleLoader = new LoadAssetbundle();
        assetBundleLoader.LoadTextAsset(name, key, pathName, pathType, version, loadComplateCB);
    }

    /// <summary>
    /// Same lookup as LoadTextAsset, except the prefab name is not lowercased before the key is
    /// taken.
    /// </summary>
    public void LoadPrefab(string tableName, string prefabName, System.Guid uid, OptionManager.EPathType pathType, LoadAssetbundle.LoadPrefabComplateCB loadComplateCB, params object[] param)
    {
        Int32 version = 1;

        string key = GetAssetBundleKey(prefabName);
        if (pathType == OptionManager.EPathType.Live)
        {
            ePatchInfo ai = patchInfo.Find(a => a.key.Equals(key));
            if (ai == null)
            {
                MagiDebug.LogError(string.Format("versionInfo_ error. {0}", key));
            }
            else
            {
                version = ai.version;
            }
        }

        string pathName = OptionManager.Instance.GetUrl(prefabName, version);

        LoadAssetbundle assetBundleLoader = new LoadAssetbundle();
        assetBundleLoader.LoadPrefab(tableName, key, pathName, prefabName, uid, pathType, version, loadComplateCB, param);
    }

    /// <summary>
    /// Same version lookup, but the key comes from pathName with its case unchanged.
    /// </summary>
    public void LoadAudioClip(string pathName, OptionManager.EPathType pathType, LoadAssetbundle.LoadAudioClipCB loadAudioClipCB, AudioClipManager.LoadComplateCB loadComplateCB, params object[] param)
    {
        Int32 version = 1;
        
        string key = GetAssetBundleKey(pathName);
        if (pathType == OptionManager.EPathType.Live)
        {
            ePatchInfo ai = patchInfo.Find(a => a.key.Equals(key));
            if (ai == null)
            {
                MagiDebug.LogError(string.Format("versionInfo_ error. {0}", key));
            }
            else
            {
                version = ai.version;
            }
        }

        string url = OptionManager.Instance.GetUrl(pathName, version);

        LoadAssetbundle assetBundleLoader = new LoadAssetbundle();
        assetBundleLoader.LoadAudioClip(pathName, key, url, pathType, version, loadAudioClipCB, loadComplateCB, param);
    }

    /// <summary>
    /// Same version lookup; as in LoadTextAsset, the key is lowercased but the URL uses the
    /// original pathName.
    /// </summary>
    public void LoadUIAtlas(string pathName, OptionManager.EPathType pathType, LoadAssetbundle.LoadUIAtlasCB loadUIAtlasCB, params object[] param)
    {
        Int32 version = 1;
        
        string key = GetAssetBundleKey(pathName.ToLower());
        if (pathType == OptionManager.EPathType.Live)
        {
            ePatchInfo ai = patchInfo.Find(a => a.key.Equals(key));
            if (ai == null)
            {
                MagiDebug.LogError(string.Format("versionInfo_ error. {0}", key));
            }
            else
            {
                version = ai.version;
            }
        }

        string url = OptionManager.Instance.GetUrl(pathName, version);

        LoadAssetbundle assetBundleLoader = new LoadAssetbundle();
        assetBundleLoader.LoadUIAtlas(pathName, key, url, pathType, version, loadUIAtlasCB, param);
    }

    /// <summary>
    /// Same version lookup as LoadUIAtlas, with a lowercased key and the unchanged pathName.
    /// </summary>
    public void LoadUIFont(string pathName, OptionManager.EPathType pathType, LoadAssetbundle.LoadUIFontCB loadUIFontCB, params object[] param)
    {
        Int32 version = 1;
        
        string key = GetAssetBundleKey(pathName.ToLower());
        if (pathType == OptionManager.EPathType.Live)
        {
            ePatchInfo ai = patchInfo.Find(a => a.key.Equals(key));
            if (ai == null)
            {
                MagiDebug.LogError(string.Format("versionInfo_ error. {0}", key));
            }
            else
            {
                version = ai.version;
            }
        }

        string url = OptionManager.Instance.GetUrl(pathName, version);

        LoadAssetbundle assetBundleLoader = new LoadAssetbundle();
        assetBundleLoader.LoadUIFont(pathName, key, url, pathType, version, loadUIFontCB, param);
    }

    /// <summary>
    /// Same version lookup; the key keeps pathName's case, as in LoadPrefab and LoadAudioClip.
    /// </summary>
    public void LoadTexture(string pathName, OptionManager.EPathType pathType, LoadAssetbundle.LoadTextureCB loadTextureCB, params object[] param)
    {
        Int32 version = 1;
        
        string key = GetAssetBundleKey(pathName);
        if (pathType == OptionManager.EPathType.Live)
        {
            ePatchInfo ai = patchInfo.Find(a => a.key.Equals(key));
            if (ai == null)
            {
                MagiDebug.LogError(string.Format("versionInfo_ error. {0}", key));
            }
            else
            {
                version = ai.version;
            }
        }
        

        string url = OptionManager.Instance.GetUrl(pathName, version);
 
        LoadAssetbundle assetBundleLoader = new LoadAssetbundle();
        assetBundleLoader.LoadTexture(pathName, key, url, pathType, version, loadTextureCB, param);
    }

    private bool loadComplate_ = false;
    /// <summary>
    /// True only when the patch list is loaded and the bundle download has finished; Develop sets
    /// both in LoadPatchInfo.
    /// </summary>
    public bool IsLoadComplate { get {
        return (loadComplate_ && isDone_downloadAssetBundle_);
    } }

#endregion

#region SQL
        
    SQLiteDB sqlConnection_;
    private string sqlLog_;

    /// <summary>
    /// Returns at once if already connected. Otherwise it opens the file under persistentDataPath
    /// and creates the four tables if they are missing. Any exception is caught and logged as a
    /// warning.
    /// </summary>
    public void OpenSQLite()
    {
        try
        {
            // db 연결되어 있으면 패싱.
            if (sqlConnection_ != null)
                return;

            // DB 경로.
            string filename = Application.persistentDataPath + "/rustyhearts.db";
            MagiDebug.Log(filename);

            sqlConnection_ = new SQLiteDB();
            sqlConnection_.Open(filename);

            sqlLog_ += "Database created! filename:" + filename;

            // 어플리케이션 버전을 담는 테이블.
            SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "CREATE TABLE IF NOT EXISTS [version_table] (version_code INT);");
            qry.Step();
            qry.Release();

            // Platform ID(계정) 담는 테이블.
            SQLiteQuery pid = new SQLiteQuery(sqlConnection_, "CREATE TABLE IF NOT EXISTS [id_table] (platform_id INT);");
            pid.Step();
            pid.Release();

            // 에러로그를 담는 테이블.
            SQLiteQuery errorLog = new SQLiteQuery(sqlConnection_, "CREATE TABLE IF NOT EXISTS [log_error_table] (message varchar2(256));");
            errorLog.Step();
            errorLog.Release();


            SQLiteQuery option = new SQLiteQuery(sqlConnection_, "CREATE TABLE IF NOT EXISTS [game_option] (graphic_level_set INT, bgm_set INT, sound_set INT, vibration_set INT, push_set INT, language_set INT);");
            option.Step();
            option.Release();
            
            // The error log is emptied each time the database opens, so its rows last only until
            // the next launch.
            DeleteLogError();
        }
        catch(Exception ex)
        {
            sqlLog_ += "\nTest Fail with Exception " + ex.ToString();
            sqlLog_ += "\n on WebPlayer it must give an exception, it's normal.";

            MagiDebug.LogWarning(sqlLog_);
        }
    }

    public void CloseSQLite()
    {
        if (sqlConnection_ != null)
        {
            sqlConnection_.Close();
            sqlConnection_ = null;
        }
    }

    /// <summary>
    /// 어플리케이션 버전 가져오기.
    /// </summary>
    public bool GetVersionCode(out int versionCode)
    {
        // Set before the null check so the out value is 0 on every false return.
        versionCode = 0;

        if (sqlConnection_ == null)
            return false;
        
        string sqlCode = string.Format("select * from [version_table];");
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, sqlCode);

        // Only the first row is read; the loop returns during its first pass.
        while(qry.Step())
        {
            versionCode = qry.GetInteger("version_code");

            qry.Release();

            return true;
        }

        qry.Release();
        return false;
    }

    /// <summary>
    /// 어플리케이션 버전 설정.
    /// </summary>
    public void SetVersionCode(int code)
    {
        // Deleting first keeps at most one row, which is the row GetVersionCode reads.
        SQLiteQuery del = new SQLiteQuery(sqlConnection_, "delete from [version_table];");
        del.Step();
        del.Release();

        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "insert into [version_table] (version_code) values (?);");

        qry.Bind(code);

        qry.Step();
        qry.Release();        
    }
    
    /// <summary>
    /// platform ID 정보가 있는지 체크.
    /// </summary>
    public bool CheckPlatformID()
    {
        if(sqlConnection_ == null)
            return false;
            
        string sqlCode = string.Format("select * from [id_table];");
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, sqlCode);

        // True when id_table has at least one row.
        bool ret = qry.Step();
        
        qry.Release();

        return ret;
    }

    /// <summary>
    /// platform ID(구글 계정 등) 가져오기.
    /// </summary>
    public bool GetPlatformID(out int id)
    {
        id = 0;
        if(sqlConnection_ == null)
            return false;
            
        string sqlCode = string.Format("select * from [id_table];");
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, sqlCode);

        // Returns the first row's id; with no rows it returns false and id stays 0.
        while(qry.Step())
        {
            id = qry.GetInteger("platform_id");

            qry.Release();

            return true;
        }

        qry.Release();
        return false;
    }

    /// <summary>
    /// 서버에서 할당된 플랫폼 아이디 넣어주기.
    /// </summary>
    public void SetPlatformID(int id)
    {
        // Inserts without deleting first, so repeated calls add rows, while GetPlatformID reads
        // only the first.
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "insert into [id_table] (platform_id) values (?);");

        qry.Bind(id);

        qry.Step();
        qry.Release();
    }

    /// <summary>
    /// 플랫폼 아이디 리셋.
    /// </summary>
    public void DeletePlatformID()
    {
        // Removes every row, after which CheckPlatformID returns false.
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "delete from [id_table];");
        qry.Step();
        qry.Release();
    }

    /// <summary>
    /// When no option row exists it inserts defaults: graphics 2, every toggle 1, and the language
    /// mapped from the device language. Either way, the values go to OptionManager.
    /// </summary>
    private void SetOption()
    {
        OptionInfo optionInfo = new OptionInfo();
        bool result = GetOption(out optionInfo);

        if (result == false)
        {
            // 디비에 정보가 없으므로 인서트 한다.
            optionInfo.grapicLv = 2;
            optionInfo.bgmOnOff = 1;
            optionInfo.soundOnOff = 1;
            optionInfo.vibrationOnOff = 1;
            optionInfo.pushOnOff = 1;
            optionInfo.systemLanguage = OptionManager.Instance.GetSystemLanguage(Application.systemLanguage);

            // The values are all integers, so they are formatted straight into the SQL text
            // instead of being bound.
            string str = string.Format("insert into [game_option] (graphic_level_set, bgm_set, sound_set, vibration_set, push_set, language_set) values ({0}, {1}, {2}, {3}, {4}, {5});",
                optionInfo.grapicLv, optionInfo.bgmOnOff, optionInfo.soundOnOff, optionInfo.vibrationOnOff, optionInfo.pushOnOff, (int)optionInfo.systemLanguage);
            SQLiteQuery sql = new SQLiteQuery(sqlConnection_, str);
            sql.Step();
            sql.Release();
        }

        // 디비 정보 세팅하기
        OptionManager.Instance.SetGameOption(optionInfo);
    }

    public bool GetOption(out OptionInfo info)
    {
        // info is never null, even when false is returned, so SetOption can fill in defaults on
        // it.
        info = new OptionInfo();

        if (sqlConnection_ == null)
            return false;

        string str = String.Format("select * from [game_option];");
        SQLiteQuery sql = new SQLiteQuery(sqlConnection_, str);

        while (sql.Step())
        {
            info.grapicLv = sql.GetInteger("graphic_level_set");
            info.bgmOnOff =  sql.GetInteger("bgm_set");
            info.soundOnOff = sql.GetInteger("sound_set");
            info.vibrationOnOff = sql.GetInteger("vibration_set");
            info.pushOnOff = sql.GetInteger("push_set");
            // The stored integer is cast back to SystemLanguage, matching the cast used when it
            // was written.
            info.systemLanguage = (SystemLanguage)sql.GetInteger("language_set");

            sql.Release();

            return true;
        }

        sql.Release();
        return false;
    }

    public void UpdateOption(OptionInfo info)
    {
        // The update has no WHERE clause, so it changes every row. With no row nothing changes,
        // which is why SetOption inserts one at startup.
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "update [game_option] set graphic_level_set = ?, bgm_set = ?, sound_set = ?, vibration_set = ?, push_set = ?, language_set = ?;");
        // Bind order must match the placeholders in the statement: graphics, bgm, sound,
        // vibration, push, language.
        qry.Bind(info.grapicLv);
        qry.Bind(info.bgmOnOff);
        qry.Bind(info.soundOnOff);
        qry.Bind(info.vibrationOnOff);
        qry.Bind(info.pushOnOff);
        qry.Bind((int)info.systemLanguage);

        qry.Step();
        qry.Release();
    }

    //
    // 에러로그.
    //

    /// <summary>
    /// 에러로그 입력.
    /// </summary>
    public void InsertLogError(string message)
    {
        // The message is bound as a parameter, so quotes in it need no escaping.
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "insert into [log_error_table] (message) values (?);");

        qry.Bind(message);

        qry.Step();
        qry.Release();        
    }

    private void DeleteLogError()
    {
        SQLiteQuery qry = new SQLiteQuery(sqlConnection_, "delete from [log_error_table];");
        qry.Step();
        qry.Release();        
    }
#endregion
    
    /// <summary>
    /// Replaces any earlier callback; passing null stops progress reports.
    /// </summary>
    public void SetDownloadAssetBundleCB(DownloadAssetBundleCB downloadAssetBundleCB)
    {
        downloadAssetBundleCB_ = downloadAssetBundleCB;
    }

    public void StartDownload()
    {
        // Only Live starts a download; Develop has already marked it done in LoadPatchInfo.
        if(OptionManager.Instance.pathType.Equals(OptionManager.EPathType.Live))
            StartCoroutine("StartFileDownLoad");
    }

    /// <summary>
    /// Checks each frame until LoadPatchRevisionInfo sets loadComplate_, then downloads from index
    /// 0.
    /// </summary>
    private IEnumerator StartFileDownLoad()
    {
        while(!loadComplate_)
        {
            yield return null;
        }

        StartCoroutine(downloadAssetBundle());
    }
}
