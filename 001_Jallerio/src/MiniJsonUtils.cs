/*
 * Reads typed values out of the Dictionary<string, object> and List<object> trees that
 * Json.Deserialize returns. A miss gives null rather than an exception, whether the key is absent
 * or the value has another type. Each Get method looks a key up and hands the raw object to the
 * matching To converter. The converters widen or narrow numbers: int and long feed the integer
 * getters, and double, float, long or int feed the floating-point getters. Only a null dictionary
 * makes a lookup throw.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// MiniJSONでデシリアライズした辞書の値を安全に取り出すユーティリティ
/// </summary>
public static class MiniJsonUtils
{
    /// <summary>
    /// 辞書型にデシリアライズする
    /// </summary>
    public static Dictionary<string, object> ParseToDictionary(string json)
    {
        // The as cast gives null when the JSON root is not an object, for example an array or a
        // bare number, instead of throwing.
        return Json.Deserialize(json) as Dictionary<string, object>;
    }

    /// <summary>
    /// リストにデシリアライズする
    /// </summary>
    public static List<object> ParseToList(string json)
    {
        // Likewise null when the root is not an array.
        return Json.Deserialize(json) as List<object>;
    }

    /// <summary>
    /// 辞書からキーを指定して辞書を取り出す
    /// </summary>
    public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dict, string key)
    {
        object obj;
        // A missing key and a value of another type both give null; a null dict throws, because
        // TryGetValue is called on it.
        return dict.TryGetValue(key, out obj) ? obj as Dictionary<string, object> : null;
    }

    /// <summary>
    /// 辞書からキーを指定してリストを取り出す
    /// </summary>
    public static List<object> GetList(this Dictionary<string, object> dict, string key)
    {
        object obj;
        return dict.TryGetValue(key, out obj) ? obj as List<object> : null;
    }

    /// <summary>
    /// 辞書からキーを指定して辞書のリストを取り出す
    /// </summary>
    public static List<T> GetObjectList<T>(Dictionary<string, object> dict, string key, Func<Dictionary<string, object>, T> selector)
    {
        var list = GetList(dict, key);
        // Null means the key is absent or its value is not an array; an empty array gives an empty
        // list.
        if (list == null) return null;

        var result = new List<T>(list.Count);
        foreach (var obj in list)
        {
            // Elements that are not objects, such as numbers or null entries, are skipped with no
            // placeholder, so the result can be shorter than the array: for [{...}, 5, {...}] the
            // selector runs twice.
            var dictionary = obj as Dictionary<string, object>;
            if (dictionary != null)
            {
                result.Add(selector(dictionary));
            }
        }
        return result;
    }

    /// <summary>
    /// 辞書からキーを指定して文字列を取り出す
    /// </summary>
    public static string GetString(this Dictionary<string, object> dict, string key)
    {
        object obj;
        return dict.TryGetValue(key, out obj) ? obj as string : null;
    }

    /// <summary>
    /// 辞書からキーを指定して64ビット整数を取り出す
    /// </summary>
    public static long? GetLong(Dictionary<string, object> dict, string key)
    {
        object obj;
        // When the key is absent obj stays null, which ToLong maps to null, so absence and a wrong
        // type look the same to the caller.
        dict.TryGetValue(key, out obj);
        return ToLong(obj);
    }

    /// <summary>
    /// 辞書からキーを指定して32ビット整数を取り出す
    /// </summary>
    public static int? GetInt(this Dictionary<string, object> dict, string key)
    {
        object obj;
        dict.TryGetValue(key, out obj);
        return ToInt(obj);
    }

    /// <summary>
    /// 辞書からキーを指定して64ビット浮動小数点数を取り出す
    /// </summary>
    public static double? GetDouble(Dictionary<string, object> dict, string key)
    {
        object obj;
        dict.TryGetValue(key, out obj);
        return ToDouble(obj);
    }

    /// <summary>
    /// 辞書からキーを指定して32ビット浮動小数点数を取り出す
    /// </summary>
    public static float? GetFloat(Dictionary<string, object> dict, string key)
    {
        object obj;
        dict.TryGetValue(key, out obj);
        return ToFloat(obj);
    }

    /// <summary>
    /// 辞書からキーを指定して真偽値を取り出す
    /// </summary>
    public static bool? GetBool(Dictionary<string, object> dict, string key)
    {
        object obj;
        dict.TryGetValue(key, out obj);
        return ToBool(obj);
    }

    public static long? ToLong(object obj)
    {
        if (obj is long)
        {
            return (long)obj;
        }
        else if (obj is int)
        {
            return (long)(int)obj;
        }
        else
        {
            return null;
        }
    }

    public static int? ToInt(object obj)
    {
        if (obj is long)
        {
            try
            {
                // checked makes an out-of-range long such as 3000000000 throw OverflowException,
                // which becomes null instead of a wrapped value.
                return checked((int)(long)obj);
            }
            catch (OverflowException)
            {
                return null;
            }
        }
        else if (obj is int)
        {
            return (int)obj;
        }
        else
        {
            return null;
        }
    }

    public static double? ToDouble(object obj)
    {
        // A numeric string such as "1.5" is not parsed and falls through to null.
        if (obj is double)
        {
            return (double)obj;
        }
        else if (obj is float)
        {
            return (double)(float)obj;
        }
        else if (obj is long)
        {
            return (double)(long)obj;
        }
        else if (obj is int)
        {
            return (double)(int)obj;
        }
        else
        {
            return null;
        }
    }

    public static float? ToFloat(object obj)
    {
        if (obj is double)
        {
            return (float)(double)obj;
        }
        else if (obj is float)
        {
            return (float)obj;
        }
        else if (obj is long)
        {
            // Large integers can round here: 16777217 becomes 16777216 as a float.
            return (float)(long)obj;
        }
        else if (obj is int)
        {
            return (float)(int)obj;
        }
        else
        {
            return null;
        }
    }

    public static bool? ToBool(object obj)
    {
        // Only a real bool counts; 0, 1 or the string "true" give null.
        if (obj is bool)
        {
            return (bool)obj;
        }
        else
        {
            return null;
        }
    }
}
