using UnityEngine;

namespace Jallerio.Remake.PlayPreTop
{
    /// <summary>
    /// プレイ準備画面の上部(ワールド詳細パネルの飾り)
    /// </summary>
    public class PlayPreTopItem : MonoBehaviour
    {
    }
}
