/*
 * Shows one world as a row: SetWorldData copies the game_id, name, user_id and username entries
 * into a WorldData and its labels, and the play button hands that WorldData to SelectedDelegate.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ワールド選択アイテムの処理(検索結果の行、ワールド詳細のワールド表示)
/// </summary>
public class WorldSelectItem : MonoBehaviour
{
	public enum TypeEnum
	{
		Search
	}

	public delegate void SelectedDelegateEvent(WorldData worldData);

	[SerializeField]
	private UILabel _lblTitle;

	[SerializeField]
	private UILabel _lblId;

	[SerializeField]
	private UILabel _lblCreator;

	private WorldData _worldData;

	/// <summary>
	/// WorldPanel選択時のEvent用delegate
	/// </summary>
	public SelectedDelegateEvent SelectedDelegate;

	/// <summary>
	/// ワールド情報(/games/search、/games/detailの1件)を設定。詳細がまだない時(null)は何もしない
	/// </summary>
	public void SetWorldData(IDictionary detailData, TypeEnum type)
	{
		if (detailData == null) return;
		// Each entry is cast to string, so a value of another type throws here before any label
		// changes.
		this._worldData = new WorldData()
		{
			id = (string)detailData["game_id"],
			name = (string)detailData["name"],
			user_id = (string)detailData["user_id"],
			user_name = (string)detailData["username"],
		};
		_lblTitle.text = this._worldData.name;
		_lblId.text = "ID:" + this._worldData.id;
		_lblCreator.text = this._worldData.user_name;
	}

	/// <summary>
	/// 遊びにいくクリック
	/// </summary>
	public void OnClickPlayButton()
	{
		// Until SetWorldData gets non-null data, the delegate receives null.
		if (this.SelectedDelegate != null)
			SelectedDelegate(this._worldData);
	}
}
