/*
 * One row of the world list. Setting WorldData fills the title, stage-count and modified-date
 * labels. The edit and play buttons both hand that world to WorldManager with stage 0 selected,
 * then call their own delegate. The three labels must be assigned before WorldData is set, because
 * the setter writes to them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Jallerio;

//-------------------------------------------------------------------------
// ワールド編集削除ボタン
//-------------------------------------------------------------------------
public class WorldEditItem : MonoBehaviour
{
	//=============================================
	/// <summary>
	/// タイトル
	/// </summary>
	//=============================================
	public UILabel lblTitle;

	//=============================================
	/// <summary>
	/// 該当ステージ数
	/// </summary>
	//=============================================
	public UILabel lblStageCount;

	//=============================================
	/// <summary>
	/// 更新日
	/// </summary>
	//=============================================
	public UILabel lblModified;

	//=============================================
	/// <summary>
	/// 編集押下通知
	/// </summary>
	//=============================================
	public VoidDelegate SelectEditDelegate;
	
	//=============================================
	/// <summary>
	/// プレイ押下通知
	/// </summary>
	//=============================================
	public VoidDelegate SelectPlayDelegate;
	
	//=============================================
	/// <summary>
	/// ワールドデータ
	/// </summary>
	//=============================================
	private WorldData worldData;
	public  WorldData WorldData
	{
		get
		{ 
			return worldData;
		}
		set
		{
			worldData = value;


			// ラベル更新
			lblTitle.text      = worldData.name;
			// The count is written as a plain integer followed by the localized suffix, for
			// example three stages give "3" plus the suffix.
			lblStageCount.text = (worldData.StageDatas.Count).ToString("D") + Localization.Get( "MainStageSuffix" );

			// updated is parsed with DateTime.Parse, which throws if the string is not a date. It
			// is shown as a two-digit year, month and day separated by dots.
			DateTime date      = DateTime.Parse( worldData.updated );
			lblModified.text = date.ToString( "yy.MM.dd" );
		}
	}

	//=============================================
	/// <summary>
	/// 編集ボタン押下処理
	/// </summary>
	//=============================================
	public void OnClickEdit()
	{
		// ワールドデータ通知
		WorldManager.SetWorldData( worldData );
		// The world and stage are set before the delegate runs, so the listener sees the new
		// selection.
		WorldManager.SelectStageData( 0 );	// ステージは 0 固定

		if( SelectEditDelegate != null )
			SelectEditDelegate();
	}
	
	//=============================================
	/// <summary>
	/// プレイボタン押下処理
	/// </summary>
	//=============================================
	public void OnClickPlay()
	{
		// ワールドデータ通知
		WorldManager.SetWorldData( worldData );
		
		// Play always starts from the world's first stage.
		WorldManager.SelectStageData( 0 );	// ステージは 0 固定
		
		if( SelectPlayDelegate != null )
			SelectPlayDelegate();
	}
}
