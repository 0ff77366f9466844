using UnityEngine;

/// <summary>
/// 図鑑のプレビューで置く位置(パーツのプレハブに付ける)
/// </summary>
public class ItemDictionaryOffset : MonoBehaviour
{
    public Vector3 offset;
}
