/*
 * Offers a rewarded video. Each click plays a sound and shows an ad with a reward dialog, and only
 * a non-null reward reaches the subscriber. For Zanki, the reward enables the video bonus once.
 * For other types it calls StageLogic.SetFavarite, and the button removes itself when the favorite
 * character name is "Agira".
 */
using GoogleMobileAds.Api;
using UniRx;
using UniRxExtensions;
using UnityEngine;

public class WorldDetailPanelVideoButton : MonoBehaviour
{
	public UIEventTrigger button;

	public VideoRewardType type;

	private bool isAlreadyWatched;

	private void Start()
	{
		if (type == VideoRewardType.Zanki)
		{
			// If the bonus is already on, the button is only grayed and no click handling is
			// attached.
			if (SingletonMonoBehaviour<GameManager>.Instance.IsVideoBonusEnabled)
			{
				DisableButton();
				return;
			}
			button.onClick.AsObservable().Do(delegate
			{
				SoundManager.PlaySE("ButtonPositive");
			}).Select((UniRx.Unit _) => VideoAd.ShowAsync(VideoAdConfig.Ads.LoadStageStart(), VideoRewardDialog.Create(GameMaster.FavoriteCharactedId, Localization.Get("ad_002_" + Utilities.Jallerio.Config.GetFavoriteCharaName()), "video_zanki_ok", "video_zanki_cancel")).SingleOrDefault().Where((Reward reward) => reward != null)).SwitchFirst().Take(1).TakeUntilDestroy(gameObject).Subscribe(delegate
			{
				// Take(1) ends the stream after the first reward, so later clicks on the grayed
				// button do nothing.
				DisableButton();
				SingletonMonoBehaviour<GameManager>.Instance.EnableVideoBonus();
				DefaultDialog.ShowDialogAsync(Localization.Get("ad_007"), string.Empty).Subscribe();
			});
		}
		else
		{
			if (Utilities.Jallerio.Config.GetFavoriteCharaName() == "Agira")
			{
				Object.Destroy(base.gameObject);
				return;
			}
			button.onClick.AsObservable().Do(delegate
			{
				SoundManager.PlaySE("ButtonPositive");
			}).Select((UniRx.Unit _) => VideoAd.ShowAsync(VideoAdConfig.Ads.LoadStageStart(), VideoRewardDialog.Create(GameMaster.FavoriteCharactedId, Localization.Get("ad_005_" + Utilities.Jallerio.Config.GetFavoriteCharaName()), "video_favarite_ok", "video_favarite_cancel")).SingleOrDefault().Where((Reward reward) => reward != null)).SwitchFirst().TakeUntilDestroy(gameObject).Subscribe(delegate
			{
				isAlreadyWatched = true;
				DisableButton();
				// Graying does not stop input, so this branch, which has no Take(1), turns off the
				// collider to block further clicks.
				base.gameObject.GetComponent<Collider>().enabled = false;
				Object.FindObjectOfType<StageLogic>().SetFavarite();
			});
		}
	}

	/// <summary>
	/// Only tints child sprites gray; the trigger and collider stay active.
	/// </summary>
	private void DisableButton()
	{
		UIBasicSprite[] sprites = button.GetComponentsInChildren<UIBasicSprite>();
		foreach (UIBasicSprite sprite in sprites)
		{
			sprite.color = Color.gray;
		}
	}
}
