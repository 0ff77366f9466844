/*
 * Fills one official world entry from a data dictionary: the id comes from game_id, plus the name
 * and a sprite chosen by area. When its play button is clicked, it hands the world to WorldManager
 * with stage 0 selected, then notifies SelectedDelegate.
 */
using System.Collections;
using Jallerio.Remake.StageSelect;
using UnityEngine;

namespace Jallerio.Remake.StageSelect.Official
{
	/// <summary>
	/// 公式ワールド選択アイテムの処理
	/// </summary>
	public class OfficialSelectItem : MonoBehaviour
	{
		[SerializeField]
		private UILabel _lblTitle;
        public UISprite sprite;   // area用
        private WorldData _worldData;


		/// <summary>
		/// WorldPanel選択時のEvent用delegate
		/// </summary>
		public WorldSelectItem.SelectedDelegateEvent SelectedDelegate;

		/// <summary>
		/// ワールド情報を設定
		/// </summary>
		/// <param name="detailData"></param>
		public void SetWorldData(IDictionary detailData)
		{
			var data = new WorldData()
			{
				id = (string)detailData["game_id"],
				name = (string)detailData["name"],
			};
			this._worldData = data;
            // 公式のスプライトセット
            sprite.spriteName = "Btn_Word_" + (string)detailData["area"];
            // The title is a localized prefix followed by the world id.
            _lblTitle.text = Localization.Get("edit_preparation_world_tab_top_screen_2", true) + this._worldData.id;
		}

		/// <summary>
		/// 遊びにいくクリック
		/// </summary>
		public void OnClickPlayButton()
		{
			WorldManager.SetWorldData(this._worldData);
			WorldManager.SelectStageData(0);

			// With no delegate set, a click only updates WorldManager.
			if (this.SelectedDelegate != null)
				SelectedDelegate(this._worldData);
		}
	}
}
