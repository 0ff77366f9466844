/*
 * Switches a stage background shop item to its bought state by hiding the purchase buttons and
 * showing the select button.
 */
using UnityEngine;

namespace Jallerio.Remake.Shop
{
    /// <summary>
    /// ステージ背景の項目(オブジェクト名は"AreaType"+ステージ番号): 購入前は購入ボタン、購入後は選択ボタン
    /// </summary>
    public class StageItemUi : MonoBehaviour
    {
        public GameObject purchaseButtons;
        public GameObject selectButton;

        public void ShowSelectButton()
        {
            purchaseButtons.SetActive(false);
            selectButton.SetActive(true);
        }
    }
}
