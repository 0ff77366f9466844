using UnityEngine;

/// <summary>
/// イベントの詳細ポップアップ
/// </summary>
public class EventDetailPanel : MonoBehaviour
{
}
