using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// GameObjectの便利メソッド
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// 親を付け替える(nullで親なし)、ワールド座標はそのまま
    /// </summary>
    public static void SetParent(this GameObject self, GameObject parent)
    {
        // Assigning transform.parent keeps the world placement, so the local position, rotation
        // and scale change to match.
        self.transform.parent = parent == null ? null : parent.transform;
    }

    public static void ResetScale(this GameObject self)
    {
        self.transform.localScale = Vector3.one;
    }

    public static void ResetLocalPosition(this GameObject self)
    {
        self.transform.localPosition = Vector3.zero;
    }

    public static void ChangeLayer(this GameObject self, string layerName)
    {
        self.transform.ChangeLayersRecursively(layerName);
    }

    /// <summary>
    /// ログ用にJSONの\uXXXXを文字に戻す
    /// </summary>
    public static string CheckLog(string text)
    {
        return Regex.Replace(text, @"\\u([0-9a-fA-F]{4})", m => ((char)System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }
}
