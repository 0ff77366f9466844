/*
 * Unlocks a stage in one of two ways: by spending coins after a Yes/No confirmation, or by
 * watching a rewarded video. On success it adds the stage's parts key, refreshes that stage's list
 * item and saves.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;
using Utilities.Jallerio;
using Jallerio.Remake.Shop;

/// <summary>
/// ステージアンロック購入の共通処理
/// </summary>
public static class StagePurchaseUtils
{


	//コインで購入
	public static IObservable<Unit> PurchaseByCoinAsync (int price, int stageNumber)
	{
		 
		// An ApiErrorException from the coin spend is swallowed and the sequence ends empty, so Do
		// never runs and no stage is granted.
		return DefaultDialog.ShowDialogAsync (Localization.Get ("stage_buy_1"), Localization.Get ("stage_buy_2"), DialogButtons.YesNo).OK ()
			.ContinueWith (_ => SingletonMonoBehaviour<GameMaster>.Instance.ConsumeCoinsAsync (price, "Buy StageBG").CatchIgnore ((ApiErrorException e) => {}))
			.Do (_ => {
				SavePurchasedStage (ToStagePartsKey (stageNumber), stageNumber);
				DefaultDialog.ShowDialogAsync (Localization.Get ("stage_buy_1"), Localization.Get ("stage_buy_4"), DialogButtons.OK).Subscribe ();
			})
			.AsUnitObservable ();

	}

	//ビデオを見て購入
	public static IObservable<Unit> PurchaseByVideoAsync (int stageNumber)
	{
		var dialog = VideoRewardDialog.Create (GameMaster.FavoriteCharactedId, Localization.Get ("ad_010"),
			             "video_stagepurchase_ok", "video_stagepurchase_cancel");
		// Only a non-null reward reaches Do; a cancelled or empty ad result completes without
		// unlocking anything.
		return VideoAd.ShowAsync (VideoAdConfig.Ads.LoadSpecialStagePurchase (), dialog).SingleOrDefault ().Where (reward => reward != null)
			.Do (_ => {
				SavePurchasedStage (ToStagePartsKey (stageNumber), stageNumber);
				DefaultDialog.ShowDialogAsync (Localization.Get ("stage_buy_1"), Localization.Get ("stage_buy_4"), DialogButtons.OK).Subscribe ();
			})
			.AsUnitObservable ();
	}

	/// <summary>
	/// コインが足りないダイアログ表示
	/// </summary>
	public static IObservable<Unit> ShowNotEnoughCoinsAsync ()
	{
		return DefaultDialog.ShowDialogAsync (Localization.Get ("stage_buy_1"), 
			       Localization.Get ("stage_buy_3"), 
			       DialogButtons.OK).AsUnitObservable ();
	}

	public static string ToStagePartsKey (int stageNumber)
	{
		// Stage numbers map onto consecutive keys starting at 923; for example, stage 1 gives
		// "923" and stage 3 gives "925".
		return (int.Parse ("923") + stageNumber - 1).ToString ();
	}

	private static void SavePurchasedStage (string partsKey, int stageNumber)
	{
		PartsManager.AddMyParts (partsKey, 1);
		// GameObject.Find needs an active object in the scene named AreaType plus the stage
		// number.
		GameObject.Find ("AreaType" + stageNumber).GetComponent<StageItemUi> ().ShowSelectButton ();
		GameMaster.SetSaveData ();
	}
}
