using UnityEngine;
using System.Text;

/// <summary>
/// Texts from the string table of the chosen language, and the filling of their #@Key@# tokens.
/// </summary>
public static class MagiStringUtil
{
    /// <summary>String ids of the texts that the code names instead of numbering.</summary>
    public enum eStringIndexDefine
    {
        CommonString_Exit = 9000001,
        CommonString_GiveUp = 9000002,
        CommonString_Resume = 9000003,
        ExceptionString_NoExit = 9000004,
        GameString_OnePunch = 9000005,
        UIAutoLoopFrame_Auto = 9000006,
        UIAutoLoopFrame_Cancel = 9000007,
    }

    /// <summary>The text of the id, or an empty string when the table has none.</summary>
    public static string GetString(int id)
    {
        string text = string.Empty;
        if (StringTableManager.Instance != null)
            StringTableManager.Instance.GetString(id, out text);
        return text;
    }

    public static string GetString(uint id)
    {
        return GetString((int)id);
    }

    public static string GetReplaceString(int id, params object[] keyValues)
    {
        return GetReplaceString(GetString(id), keyValues);
    }

    /// <summary>Replaces each key (e.g. "#@Value@#") with the value that follows it.</summary>
    public static string GetReplaceString(string text, params object[] keyValues)
    {
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
            text = text.Replace(keyValues[i].ToString(), keyValues[i + 1] == null ? string.Empty : keyValues[i + 1].ToString());
        return text;
    }

    /// <summary>
    /// Cuts the text to at most byteCount bytes, a character past ASCII counting two, and adds
    /// attachString when it had to cut.
    /// </summary>
    public static string StringCutByte(string text, int byteCount, string attachString)
    {
        StringBuilder sb = new StringBuilder();
        int count = 0;
        foreach (char c in text)
        {
            count += c > 0x7F ? 2 : 1;
            if (count > byteCount)
                return sb.ToString() + attachString;
            sb.Append(c);
        }
        return text;
    }
}
