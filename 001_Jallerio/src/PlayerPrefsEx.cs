/*
 * Stores bool and nullable DateTime values in PlayerPrefs, which holds only ints, floats and
 * strings. A bool is saved as 1 or 0 and read back as true for any nonzero int. A DateTime is
 * saved as the decimal text of ToBinary, so its Kind is kept, and null is saved as the text
 * "null".
 */
using System;
using UnityEngine;

/// <summary>
/// PlayerPrefsの便利メソッド
/// </summary>
public static class PlayerPrefsEx
{
    /// <summary>
    /// 真偽値を取得
    /// </summary>
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt(key, Convert.ToInt32(defaultValue)));
    }

    /// <summary>
    /// 真偽値を設定
    /// </summary>
    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, Convert.ToInt32(value));
    }

    /// <summary>
    /// 日時を取得
    /// </summary>
    public static DateTime? GetNullableDateTime(string key, DateTime? defaultValue = null)
    {
        // A missing key returns the default already encoded in the same form, so one parse path
        // handles both stored and default values.
        var value = PlayerPrefs.GetString(key, ToString(defaultValue));
        return value == "null" ? (DateTime?)null : DateTime.FromBinary(long.Parse(value));
    }

    /// <summary>
    /// 日時を設定
    /// </summary>
    public static void SetNullableDateTime(string key, DateTime? value)
    {
        PlayerPrefs.SetString(key, ToString(value));
    }

    private static string ToString(DateTime? dateTime)
    {
        return dateTime == null ? "null" : dateTime.Value.ToBinary().ToString();
    }
}
