/*
 * Exposes the most recently awakened instance through the static current field.
 */
using UnityEngine;

/// <summary>
/// ステージ作成の追加アイテム管理(シーンをまたいで残るので、タイトルで破棄する)
/// </summary>
public class StageEditExtraItemManager : MonoBehaviour
{
    public static StageEditExtraItemManager current;

    void Awake()
    {
        current = this;
    }
}
