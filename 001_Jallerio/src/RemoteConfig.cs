/*
 * Reads tuning values such as ad rewards, cooldowns and coin prices from Firebase Remote Config
 * through static getters, and keeps them updated from a MonoBehaviour. Start runs the Firebase
 * dependency check and, once dependencies are available, schedules Init on the main thread. Init
 * registers defaults for every key, builds a fetch-and-activate pipeline, runs it once and marks
 * initialization done through initSubject. Each resume from pause waits on initSubject and then
 * requests another fetch. The getters return the defaults set in Init until fetched values are
 * activated.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Firebase.RemoteConfig;
using UniRxExtensions;

/// <summary>
/// Firebase の Remote Config から値を取得する
/// </summary>
public class RemoteConfig : MonoBehaviour
{
    public static double VideoWorldClearCoinRate()
    {
        // This is the only getter that reads DoubleValue, so a fractional rate such as 1.5 is
        // kept; the other numeric getters read LongValue.
        return FirebaseRemoteConfig.GetValue("video_worldclear_coinrate").DoubleValue;
    }

    public static int VideoKanbanKaburinCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_kanbankaburin_coins").LongValue;
    }

    public static double VideoKanbanKaburinCooldownMinutes()
    {
        // The value is read as a long, narrowed to int and widened to double, so the result is
        // always whole: the default 60 gives 60.0.
        return (int)FirebaseRemoteConfig.GetValue("video_kanbankaburin_cooldown").LongValue;
    }

    public static int VideoKanbanKaburinAdsPerCooldown()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_kanbankaburin_ads_per_cooldown").LongValue;
    }

    public static int VideoCoinShopCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_coinshop_coins").LongValue;
    }

    public static double VideoCoinShopCooldownMinutes()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_coinshop_cooldown").LongValue;
    }

    public static int VideoCoinShopAdsPerCooldown()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_coinshop_ads_per_cooldown").LongValue;
    }

    public static int VideoBannerCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_banner_coins").LongValue;
    }

    public static double VideoBannerCooldownMinutes()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_banner_cooldown").LongValue;
    }

    public static int VideoBannerAdsPerCooldown()
    {
        return (int)FirebaseRemoteConfig.GetValue("video_banner_ads_per_cooldown").LongValue;
    }

    public static int StaminaPriceCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("stamina_price_coins").LongValue;
    }

    public static int PlayerSkinPigumonCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_pigumon_coins").LongValue;
    }

    public static int PlayerSkinMikulasCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_mikulas_coins").LongValue;
    }

    public static int PlayerSkinRedKingCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_redking_coins").LongValue;
    }

    public static int PlayerSkinElekingCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_eleking_coins").LongValue;
    }

    public static int PlayerSkinGomoraCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_gomora_coins").LongValue;
    }

    public static int PlayerSkinWindumCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_windum_coins").LongValue;
    }

    public static int PlayerSkinZettonCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_zetton_coins").LongValue;
    }

    public static int PlayerSkinZandoriusCoins()
    {
        return (int)FirebaseRemoteConfig.GetValue("player_skin_zandorius_coins").LongValue;
    }

    /// <summary>
    /// Holds one replayed value and then completes, so a subscription made after Init fires at once
    /// and one made earlier waits for Init.
    /// </summary>
    private ReplaySubject<Unit> initSubject = new ReplaySubject<Unit>(1);
    /// <summary>
    /// Null until Init assigns it; each value pushed into it is mapped to fetchObservable by the
    /// selector given in Init.
    /// </summary>
    private SubjectEx<Unit, Unit>fetchSubject;

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Going through initSubject defers the request until Init has assigned fetchSubject;
            // without it, a resume before Init would call OnNext on null. TakeUntilDestroy drops
            // the wait if the object is destroyed first.
            initSubject.TakeUntilDestroy(gameObject).Subscribe(_ => fetchSubject.OnNext(Unit.Default));
        }
    }

    void OnDestroy()
    {
        // fetchSubject stays null if Init never ran, for example when Firebase dependencies were
        // unavailable.
        if (fetchSubject != null)
        {
            fetchSubject.Dispose();
        }
    }

    void Start()
    {
        // The scheduler is captured here on the main thread, because the continuation below may
        // run on another thread.
        var scheduler = Scheduler.MainThread;
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                if (task.Result == Firebase.DependencyStatus.Available)
                {
                    // Unity's overloaded bool conversion is false once the component is destroyed,
                    // so Init is not scheduled for a destroyed object.
                    if (!this)
                    {
                        return;
                    }
                    // Init touches Unity objects, so it is run on the captured main-thread
                    // scheduler; the empty Subscribe is what starts it.
                    Observable.Start(() =>
                        {
                            Init();
                        }, scheduler).
                        Subscribe();
                }
                else
                {
                    Debug.LogError(System.String.Format(
                                   "Could not resolve all Firebase dependencies: {0}", task.Result));
                }
            });
    }

    void Init()
    {
        // Keeps the object across scene loads so the fetch-on-resume hook stays alive for the
        // whole session.
        DontDestroyOnLoad(gameObject);

        var defaultValues = new Dictionary<string, object>();
        // Interstitial defaults are strings with one character per position, read by Interstitial
        // below: "FFT" gives false, false, true.
        defaultValues.Add("interstitial_gameclear", "FFT");
        defaultValues.Add("interstitial_editend", "T");
        defaultValues.Add("interstitial_worldupload", "T");
        defaultValues.Add("video_worldclear_coinrate", 2);
        defaultValues.Add("video_kanbankaburin_coins", 300);
        defaultValues.Add("video_kanbankaburin_cooldown", 60);
        defaultValues.Add("video_kanbankaburin_ads_per_cooldown", 3);
        defaultValues.Add("video_coinshop_coins", 300);
        defaultValues.Add("video_coinshop_cooldown", 60);
        defaultValues.Add("video_coinshop_ads_per_cooldown", 3);
        defaultValues.Add("video_banner_coins", 300);
        defaultValues.Add("video_banner_cooldown", 60);
        defaultValues.Add("video_banner_ads_per_cooldown", 3);
        defaultValues.Add("stamina_price_coins", 1000);
        defaultValues.Add("player_skin_pigumon_coins", 500);
        defaultValues.Add("player_skin_mikulas_coins", 500);
        defaultValues.Add("player_skin_redking_coins", 500);
        defaultValues.Add("player_skin_eleking_coins", 500);
        defaultValues.Add("player_skin_gomora_coins", 500);
        defaultValues.Add("player_skin_windum_coins", 500);
        defaultValues.Add("player_skin_zetton_coins", 500);
        defaultValues.Add("player_skin_zandorius_coins", 500);
        FirebaseRemoteConfig.SetDefaults(defaultValues);

        // FromMicroCoroutine runs Fetch on Unity's update loop; CatchIgnore logs a warning and
        // turns a failed run into an empty completed sequence.
        var fetchObservable = Observable.FromMicroCoroutine<Unit>(
                observer => Fetch(observer)).
            CatchIgnore((Exception e) => Debug.LogWarning("Remote config fetch failed: " + e));
        fetchSubject = SubjectEx.SelectSwitchFirst<Unit, Unit>(_ => fetchObservable);
        fetchSubject.Connect();
        fetchSubject.OnNext(Unit.Default);

        // Signalled only after fetchSubject exists, because subscribers waiting on initSubject
        // call fetchSubject.OnNext as soon as this value arrives.
        initSubject.OnNext(Unit.Default);
        initSubject.OnCompleted();
    }

    System.Collections.IEnumerator Fetch(IObserver<Unit> observer)
    {
        var fetchTask = FirebaseRemoteConfig.FetchAsync();
        while (true)
        {
            // Success needs a completed task that neither faulted nor was cancelled, and the
            // fetched values must then activate; a failed activation is reported as an error.
            if (fetchTask.IsCompleted && !fetchTask.IsFaulted && !fetchTask.IsCanceled)
            {
                if (FirebaseRemoteConfig.ActivateFetched())
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }
                else
                {
                    observer.OnError(new InvalidOperationException("ActivateFetched failed."));
                }
                // Every branch sends exactly one terminal signal and then ends the coroutine.
                yield break;
            }
            else if (fetchTask.IsFaulted)
            {
                // The task's Exception is an AggregateException wrapping whatever the fetch threw.
                observer.OnError(fetchTask.Exception);
                yield break;
            }
            else if (fetchTask.IsCanceled)
            {
                observer.OnError(new InvalidOperationException("Fetch is cancelled."));
                yield break;
            }
            // Nothing has finished yet, so the task is checked again on the next frame.
            yield return null;
        }
    }

    /// <summary>
    /// ゲーム中のインタースティシャル広告の表示頻度
    /// </summary>
    public static class Interstitial
    {
        /// <summary>
        /// Gives one bool per character, true only for 'T': "FFT" gives [false, false, true]. Any
        /// other character, including a lowercase 't', gives false, and a null string gives an
        /// empty array.
        /// </summary>
        private static bool[] GetInterstitialFrequency(string key)
        {
            var value = FirebaseRemoteConfig.GetValue(key);
            string frequency = value.StringValue;
            if (frequency != null)
            {
                var result = new bool[frequency.Length];
                for (int i = 0; i < result.Length; ++i)
                {
                    if (frequency[i] == 'T')
                    {
                        result[i] = true;
                    }
                }
                return result;
            }
            return new bool[0];
        }

        public static bool[] GameClearFrequency()
        {
            return GetInterstitialFrequency("interstitial_gameclear");
        }

        public static bool[] EditEndFrequency()
        {
            return GetInterstitialFrequency("interstitial_editend");
        }

        public static bool[] WorldUploadFrequency()
        {
            return GetInterstitialFrequency("interstitial_worldupload");
        }
    }
}
