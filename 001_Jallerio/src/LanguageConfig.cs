/*
 * Reads and writes the display language in PlayerPrefs, defaulting by a locale check to Japanese
 * or English when nothing is stored.
 */
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// 表示言語("Japanese", "English", "Spanish", "Portuguese")。端末に保存する
/// </summary>
public static class LanguageConfig
{
    private const string LanguageKey = "Language";

    public static string CurrentLanguage
    {
        get { return PlayerPrefs.GetString(LanguageKey, Config.IsLocalJapane ? "Japanese" : "English"); }
        set { PlayerPrefs.SetString(LanguageKey, value); }
    }
}
