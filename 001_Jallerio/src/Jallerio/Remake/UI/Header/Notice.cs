/*
 * Keeps the last count so ReloadNotice can reapply it; the label always shows the number, while
 * the badge appears only for counts above zero.
 */
using UnityEngine;

namespace Jallerio.Remake.UI.Header
{
    /// <summary>
    /// ヘッダーのお知らせバッジ(件数が0以下なら隠す)
    /// </summary>
    public class Notice : MonoBehaviour
    {
        public GameObject badge;
        public UILabel lblCount;

        int count;

        public void SetNoticeBadge(int count)
        {
            this.count = count;
            lblCount.text = count.ToString("D");
            badge.SetActive(count > 0);
        }

        public void ReloadNotice()
        {
            SetNoticeBadge(count);
        }
    }
}
