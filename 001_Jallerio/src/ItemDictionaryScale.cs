/*
 * Holds a per-prefab scale for the dictionary preview, defaulting to unchanged.
 */
using UnityEngine;

/// <summary>
/// 図鑑のプレビューでの大きさ(パーツのプレハブに付ける)
/// </summary>
public class ItemDictionaryScale : MonoBehaviour
{
    public Vector3 scale = Vector3.one;
}
