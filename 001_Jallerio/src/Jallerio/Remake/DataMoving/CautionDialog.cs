using UnityEngine;

namespace Jallerio.Remake.DataMoving
{
    /// <summary>
    /// データ引き継ぎの注意ダイアログ(TakeoverPanelのプレハブ)
    /// </summary>
    public class CautionDialog : MonoBehaviour
    {
    }
}
