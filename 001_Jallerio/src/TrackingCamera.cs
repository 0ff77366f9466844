/*
 * Each LateUpdate moves the camera to the player's position, clamped so it never goes below the
 * minimum x and y, while keeping its own z. The player is looked up by tag until one is found.
 * Awake sets a horizontal margin from the screen aspect, and Earthquake adds vertical jitter.
 */
using UnityEngine;

/// <summary>
/// ステージのメインカメラ。プレイヤーを追いかける(ステージの左下より外は映さない)
/// </summary>
public class TrackingCamera : MonoBehaviour
{
    private const float MinPositionX = 9f;
    private const float MinPositionY = 3.95f;
    private const float DefaultScreenHeight = 640f;
    private const float DefaultScreenWidth = 1138f;
    private const float DefaultAspect = 1.78f;
    private const float DefaultDiffalence = 89f;
    private const float EarthquakeWidth = 0.1f;

    /// <summary>
    /// 基準(1138x640)より横幅が狭い画面で左に寄せる量
    /// </summary>
    public float AspectMargineX;

    /// <summary>
    /// 地震中は上下に揺らす
    /// </summary>
    public bool Earthquake;

    private Transform target;

    void Awake()
    {
        float currentAspect = Screen.width / (float)Screen.height;
        if (Mathf.Abs(currentAspect - DefaultAspect) >= 0.01f)
        {
            // For a 960x720 screen: 960 * 640 / 720 = 853.3, and (1138 - 853.3) / 89 = 3.2, so the
            // minimum x drops to 5.8. Screens wider than the reference give a negative margin,
            // which raises it.
            AspectMargineX = (DefaultScreenWidth - Screen.width * DefaultScreenHeight / Screen.height) / DefaultDiffalence;
        }
    }

    void LateUpdate()
    {
        // Also true after the player object is destroyed, so a new player is found again by tag.
        if (target == null)
        {
            var player = GameObject.FindWithTag("Player");
            if (player == null) return;
            target = player.transform;
        }
        var pos = transform.position;
        pos.x = Mathf.Max(target.position.x, MinPositionX - AspectMargineX);
        pos.y = Mathf.Max(target.position.y, MinPositionY);
        if (Earthquake)
        {
            // Jitter is added to the freshly clamped position every frame, so it never
            // accumulates.
            pos.y += Random.Range(-EarthquakeWidth, EarthquakeWidth);
        }
        transform.position = pos;
    }
}
