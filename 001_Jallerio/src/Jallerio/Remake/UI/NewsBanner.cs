/*
 * Drives the scrolling news banner. Each Reload fetches the banner list from the server, rebuilds
 * the BannerInfo list and one indicator dot per banner, and shows the first banner. The left and
 * right arrows cycle through the list with wrap-around, and the selected dot follows the index.
 * Tapping a video-ad banner starts a rewarded video that grants coins, limited by a cooldown
 * timer. The timer is counted only when the video is watched and the coins are granted. Reload,
 * the arrow buttons and the banner tap all share bannerList and currentIndex.
 */
namespace Jallerio.Remake.UI
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using UniRx;
    using UniRxExtensions;

    using Utilities.Jallerio;

    public class NewsBanner : MonoBehaviour
    {
        public NewsBannerDot dotPrefab;
        public UITexture bannerTexture;

        public UIButton leftArrow;
        public UIButton rightArrow;

        public UIGrid dotGrid;

        List<BannerInfo> bannerList = new List<BannerInfo>();

        /// <summary>
        /// A replay buffer of one, so a Reload called before Start subscribes is still delivered
        /// and triggers the first fetch.
        /// </summary>
        ReplaySubject<Unit> reloadTrigger = new ReplaySubject<Unit>(1);

        SubjectEx<Unit, bool> videoSubject;

        VideoAdCooldownTimer cooldownTimer;

        /// <summary>
        /// The position of the shown banner in bannerList. It is reset to 0 only when a fetch
        /// returns at least one banner.
        /// </summary>
        int currentIndex = 0;

        public void Reload()
        {
            this.reloadTrigger.OnNext(Unit.Default);
        }

        /// <summary>
        /// Emits true only when the video reward was received, the coins were added and the
        /// confirmation dialog closed. Every other path emits false: the player is provisional, the
        /// cooldown forbids another view, the video gives no reward, or AddFreeCoinsAsync fails
        /// with ApiErrorException. The caller uses this value to decide whether to count a view
        /// against the cooldown.
        /// </summary>
        static IObservable<bool> ShowVideoAdAsync(VideoAdCooldownTimer cooldownTimer)
        {
            // When this check fails, no video is requested at all; only the failure dialog is
            // shown.
            if (! GameMaster.IsProvisional && cooldownTimer.CanWatch)
            {
                // The coin amount is read once and used for the reward dialog, the grant and the
                // result message, so all three show the same number.
                int coins = RemoteConfig.VideoBannerCoins();
                var videoRewardDialog = VideoRewardDialog.Create(GameMaster.FavoriteCharactedId, Localization.Format("ad_001_" + Utilities.Jallerio.Config.GetFavoriteCharaName(), coins),
                    okEventName: "video_kanban_ok",
                    cancelEventName: "video_kanban_cancel");

                return VideoAd.ShowAsync(VideoAdConfig.Ads.LoadBanner(), videoRewardDialog)
                    .SingleOrDefault() // 成功・失敗・キャンセル
                    .ContinueWith(reward =>
                    {
                        if (reward != null) // 成功
                        {
                            return SingletonMonoBehaviour<GameMaster>.Instance.AddFreeCoinsAsync(coins)
                                .ContinueWith(coinsResult => Observable.Return(true)) // 動画視聴＋コイン加算成功
                                .Catch((ApiErrorException e) => Observable.Return(false)); // 動画視聴成功＋コイン加算失敗
                        }
                        else // 失敗
                        {
                            return Observable.Return(false); // 動画視聴失敗
                        }
                    })
                    .ContinueWith(success =>
                    {
                        // The "ad_003" message is formatted with the same coin count that was
                        // granted.
                        if (success)
                        {
                            var message = string.Format(Localization.Get("ad_003"), coins);
                            return DefaultDialog.ShowDialogAsync(message, string.Empty, DialogButtons.OK)
                                .ContinueWith(dialogResult => Observable.Return(success));
                        }
                        else
                        {
                            return Observable.Return(false);
                        }
                    });
            }
            else
            {
                return DefaultDialog.ShowDialogAsync(Localization.Get("banner_video_failure"), string.Empty, DialogButtons.OK)
                    .ContinueWith(dialogResult => Observable.Return(false)); // 視聴条件を満たしていなかった
            }
        }

        void OnDestroy()
        {
            this.reloadTrigger.Dispose();
        }

        void Start()
        {
            this.cooldownTimer = new VideoAdCooldownTimer(
                "videocd_banner_count",
                "videocd_banner_time",
                TimeSpan.FromMinutes(RemoteConfig.VideoBannerCooldownMinutes()),
                RemoteConfig.VideoBannerAdsPerCooldown());

            // Each tap pushed into videoSubject runs ShowVideoAdAsync with the shared cooldown
            // timer.
            this.videoSubject =
                SubjectEx.SelectSwitchFirst<Unit, bool>(_ => ShowVideoAdAsync(cooldownTimer));

            this.videoSubject
                .TakeUntilDestroy(this.gameObject)
                .Subscribe(success =>
                {
                    // OnWatched runs only on true, so a reward lost to a failed coin grant does
                    // not use up a cooldown slot.
                    if (success)
                    {
                        cooldownTimer.OnWatched();
                    }
                });

            this.videoSubject.Connect();

            // Switch drops the result of an older banner request if a newer Reload arrives before
            // it returns.
            this.reloadTrigger
                .Select(_ => ObservableApis.Banners(SingletonMonoBehaviour<GameMaster>.Instance))
                .Switch()
                .TakeUntilDestroy(this.gameObject)
                .Subscribe(root =>
                {
                    var banners = MiniJsonUtils.GetObjectList(root, "banners", dict => dict);
                    RefreshBannerList(banners);
                    RefreshDots(banners.Count);
                    // With an empty response the lists are cleared but currentIndex is kept; the
                    // arrows and the tap handler check the count first.
                    if (banners.Count >= 1)
                    {
                        currentIndex = 0;
                        SelectBanner(0);
                    }
                });

            this.leftArrow
                .onClick
                .AsObservable()
                .TakeUntilDestroy(this.gameObject)
                .SubscribeWithState(this, (_, self) => self.MoveLeft());

            this.rightArrow
                .onClick
                .AsObservable()
                .TakeUntilDestroy(this.gameObject)
                .SubscribeWithState(this, (_, self) => self.MoveRight());

            this.bannerTexture
                .GetComponent<UIButton>()
                .onClick
                .AsObservable()
                .TakeUntilDestroy(this.gameObject)
                .Subscribe(_ =>
                {
                    // Before any banner has loaded the list is empty and a tap does nothing.
                    if (currentIndex < bannerList.Count && bannerList[currentIndex].IsVideoAd)
                    {
                        this.videoSubject.OnNext(Unit.Default);
                    }
                });
        }

        /// <summary>
        /// Copies "event_id" into ImageName and "type" into Type for each server entry, in server
        /// order, so the list order matches the dot order.
        /// </summary>
        void RefreshBannerList(List<Dictionary<string, object>> banners)
        {
            bannerList.Clear();

            if (banners.Count <= 0)
            {
                return;
            }

            foreach(var banner in banners)
            {
                var bannerInfo = new BannerInfo();
                bannerInfo.ImageName = MiniJsonUtils.GetString(banner, "event_id");
                bannerInfo.Type = MiniJsonUtils.GetString(banner, "type");

                bannerList.Add(bannerInfo);
            }
        }

        /// <summary>
        /// Destroys the existing dot children and adds count new dots, all switched off, then lays
        /// out the grid again.
        /// </summary>
        void RefreshDots(int count)
        {
            foreach (Transform dot in dotGrid.transform)
            {
                Destroy(dot.gameObject);
            }

            for (var i = 0; i < count; i++)
            {
                var dot = Instantiate(dotPrefab);
                dot.PointOff();
                // Passing false keeps the prefab's local position and scale under the grid rather
                // than its world placement.
                dot.transform.SetParent(dotGrid.transform, false);
            }
            dotGrid.Reposition();
        }

        /// <summary>
        /// Steps back with wrap-around; with 3 banners, index 0 goes to -1 and then wraps to 2.
        /// </summary>
        void MoveLeft()
        {
            if (bannerList.Count <= 0)
            {
                return;
            }
            --currentIndex;
            if (currentIndex < 0)
            {
                currentIndex = bannerList.Count - 1;
            }

            SelectBanner(currentIndex);
        }

        /// <summary>
        /// Steps forward with wrap-around; with 3 banners, index 2 goes to 3, which is more than 2,
        /// so it wraps to 0.
        /// </summary>
        void MoveRight()
        {
            if (bannerList.Count <= 0)
            {
                return;
            }
            ++currentIndex;
            if (currentIndex >  bannerList.Count - 1)
            {
                currentIndex = 0;
            }
            SelectBanner(currentIndex);
        }

        /// <summary>
        /// The index must be within bannerList; callers pass 0 only when the list is non-empty, or
        /// an index already wrapped into range.
        /// </summary>
        void SelectBanner(int index)
        {
            SelectDot(index);
            bannerTexture.LoadingBanner(bannerList[index].ImageName);
        }

        /// <summary>
        /// Walks the grid's children in order and lights only the child at position index.
        /// </summary>
        void SelectDot(int index)
        {
            int i = 0;

            foreach (Transform dot in dotGrid.transform)
            {
                if (i == index)
                {
                    dot.GetComponent<NewsBannerDot>().PointOn();
                }
                else
                {
                    dot.GetComponent<NewsBannerDot>().PointOff();
                }
                ++i;
            }
        }
    }
}
