using UnityEngine;
using System.IO;

/// <summary>
/// The client's settings: where assets come from (Develop reads the data folder directly, Live the
/// downloaded asset bundles), the patch and game server addresses, the client version, and the
/// game options read from the settings database.
/// </summary>
public class OptionManager : MonoBehaviour
{
    public enum EPathType
    {
        Develop,
        Live,
    }

    public enum EFileType
    {
        Text,
    }

    private static OptionManager instance_ = null;
    public static OptionManager Instance { get { return instance_; } }

    public EPathType pathType = EPathType.Develop;
    public string version = "1.0.0";
    public bool demoVersion = false;

    /// <summary>Host (and port) of the patch server, without the scheme.</summary>
    public string downloadPath = string.Empty;
    /// <summary>Address of the game server, with the scheme.</summary>
    public string gameServerPath = string.Empty;
    /// <summary>The data folder that the Develop path reads.</summary>
    public string dataPath = string.Empty;

    private PatchManager.OptionInfo gameOption_ = new PatchManager.OptionInfo();

    void Awake()
    {
        instance_ = this;
    }

    public string GetDownloadPath()
    {
        return downloadPath;
    }

    public string GetGameServerPath()
    {
        return gameServerPath;
    }

    /// <summary>Where an asset is read from: a file under the data folder (Develop) or its bundle's address (Live).</summary>
    public string GetUrl(string filename, int version)
    {
        if (pathType == EPathType.Develop)
            return Path.Combine(dataPath, filename);
        return string.Format("http://{0}/{1}/{2}", downloadPath, version, filename);
    }

    /// <summary>The language the game has texts for: Korean stays Korean, any other is English.</summary>
    public SystemLanguage GetSystemLanguage(SystemLanguage language)
    {
        return language == SystemLanguage.Korean ? SystemLanguage.Korean : SystemLanguage.English;
    }

    public SystemLanguage CurrentSystemLanguage
    {
        get { return gameOption_.systemLanguage; }
    }

    public void SetGameOption(PatchManager.OptionInfo optionInfo)
    {
        gameOption_ = optionInfo;
    }

    public void UpdateGameOption(PatchManager.OptionInfo optionInfo)
    {
        gameOption_ = optionInfo;
    }

    /// <summary>The string id of the language's name and its flag sprite.</summary>
    public void GetCountryIcon(SystemLanguage language, out int stringID, out string spriteName)
    {
        if (language == SystemLanguage.Korean)
        {
            stringID = 9000101;
            spriteName = "icon_flag_korea";
        }
        else
        {
            stringID = 9000102;
            spriteName = "icon_flag_english";
        }
    }

    void OnDestroy()
    {
        instance_ = null;
    }
}
