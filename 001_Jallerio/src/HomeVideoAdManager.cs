/*
 * Limits the home screen's rewarded video ads with a cooldown timer whose window and allowance
 * come from remote config. ShowVideoAd pushes a character id into a subject. The subscription
 * built in Start turns each id into a dialog-and-ad observable, flattens the results with
 * SwitchFirst and ends when the game object is destroyed. A non-null reward uses up one slot in
 * the cooldown and shows a dialog whose callback grants the coins.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UniRxExtensions;
using UnityEngine;
using Utilities.Infrastructure;
using Utilities.Jallerio;

public class HomeVideoAdManager : MonoBehaviour
{
    public Camera rayCamera;
    public GameObject kaburin;

    /// <summary>
    /// Reads the timer created in Start, so it can only be used after Start has run.
    /// </summary>
    public bool CanVideoWatch => cooldownTimer.CanWatch;

    private VideoAdCooldownTimer cooldownTimer;
    private readonly Subject<int> trigger = new Subject<int>();

    public IObservable<int> AvailableCountChangedAsObservable()
    {
        return cooldownTimer.ObserveAvailableCountChanged();
    }

    public void ShowVideoAd(int characterId)
    {
        // A request goes through only if the game is not provisional, this component is enabled
        // and the timer allows another view.
        if (!GameMaster.IsProvisional && enabled && cooldownTimer.CanWatch)
        {
            trigger.OnNext(characterId);
        }
    }

    void OnDestroy()
    {
        // Guards the case where the object is destroyed before Start has created the timer.
        if (cooldownTimer == null)
        {
            return;
        }
        cooldownTimer.Dispose();
    }

    private void Start()
    {
        var coolDownMinutes = RemoteConfig.VideoKanbanKaburinCooldownMinutes();
        var adsPerCooldown = RemoteConfig.VideoKanbanKaburinAdsPerCooldown();

        // The two keys, the cooldown window in minutes and the ads-per-window count are all handed
        // to the timer.
        cooldownTimer = new VideoAdCooldownTimer("videocd_kanbankaburin_count",
                                                 "videocd_kanbanKaburin_time",
                                                 TimeSpan.FromMinutes(coolDownMinutes),
                                                 adsPerCooldown);

        // The cooldown is marked only when ShowResult returns true, that is, when a reward
        // arrived.
        trigger
            .Select(charaId => Utils.ShowVideoAd(charaId))
            .SwitchFirst()
            .TakeUntilDestroy(gameObject)
            .Subscribe(reward => {
                var watched = Utils.ShowResult(reward);
                if (watched) cooldownTimer.OnWatched();
            });
    }

    static class Utils
    {
        public static IObservable<Reward> ShowVideoAd(int characterId)
        {
            // The message key is "ad_001_" plus the character's name, formatted with the coin
            // amount from remote config.
            var videoAd = VideoRewardDialog.Create(
                characterId,
                Localization.Format(
                    "ad_001_" + Config.CharaName[characterId],
                    RemoteConfig.VideoKanbanKaburinCoins()),
                "video_kanban_ok",
                "video_kanban_cancel");
            // SingleOrDefault gives a null reward when the sequence completes empty, and
            // ShowResult treats null as a cancel.
            return VideoAd.ShowAsync(VideoAdConfig.Ads.LoadHome(), videoAd)
                .SingleOrDefault();
        }

        public static bool ShowResult(Reward reward)
        {
            if (reward == null)
            {
                Debug.Log("Video ad is canceled.");
                return false;
            }

            var kaburinCoin = RemoteConfig.VideoKanbanKaburinCoins();
            var wording = string.Format(Localization.Get("ad_003"), kaburinCoin);
            DefaultDialog.ShowDialog(wording, string.Empty, () =>
            {
                // Coins are granted only after the dialog callback runs; API errors are swallowed,
                // and on success the my-page achievements are refreshed if that page exists.
                GameMaster.Instance.AddFreeCoinsAsync(kaburinCoin)
                    .CatchIgnore((ApiErrorException _) => { })
                    .Subscribe(_ =>
                    {
                        var myPage = FindObjectOfType<MyPageLogic>();
                        if (myPage != null) myPage.GetAchievement();
                    });
            });
            // Returns true as soon as the dialog is shown, before the coin grant completes.
            return true;
        }
    }
}
