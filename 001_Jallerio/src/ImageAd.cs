/*
 * Wraps the Google Mobile Ads rewarded video singleton in UniRx observables. ObservableVideoAd
 * starts loading in its constructor and keeps the load outcome in a one-value replay subject. Its
 * ShowAsync observable waits for that outcome, shows the ad, forwards each reward and completes
 * when the ad closes. A static busy flag allows only one show subscription at a time across all
 * instances, and each instance can be shown once. The VideoAd extension adds a confirmation step,
 * a loading dialog, muted audio, an achievement update and a failure dialog.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using GoogleMobileAds.Api;

public class ObservableVideoAd : IDisposable
{
	/// <summary>
	/// ReplaySubject(1) keeps the load result, so a show subscribed after loading finished still
	/// receives it, or receives the load error, at once.
	/// </summary>
	readonly ReplaySubject<Unit> ready = new ReplaySubject<Unit>(1);
	readonly ShowObservable show;
	IDisposable adLoadedSubscription;
	IDisposable adFailedToLoadSubscription;
	bool disposed;

	/// <summary>
	/// Loading starts here, not on show. The handlers listen on the shared RewardBasedVideoAd
	/// singleton, so they react to whatever load completes on it.
	/// </summary>
	public ObservableVideoAd(string adUnitId)
	{
		show = new ShowObservable(this);

		var instance = RewardBasedVideoAd.Instance;
		adLoadedSubscription = instance
			.OnAdLoadedAsObservable()
			.SubscribeWithState(this, (_, self) => self.OnAdLoaded());
		adFailedToLoadSubscription = instance
			.OnAdFailedToLoadAsObservable()
			.SubscribeWithState(this, (x, self) => self.OnAdFailedToLoad(x));
		instance.LoadAd(new AdRequest.Builder().Build(), adUnitId);
	}

	public IObservable<Reward> ShowAsync()
	{
		return show;
	}

	public void Dispose()
	{
		// Repeat calls do nothing; the load subscriptions are released only here.
		if (disposed) return;
		disposed = true;

		ready.Dispose();
		adLoadedSubscription.Dispose();
		adFailedToLoadSubscription.Dispose();
	}

	void OnAdLoaded()
	{
		// Completing right after the value marks the ad as permanently ready for this instance.
		ready.OnNext(Unit.Default);
		ready.OnCompleted();
	}

	void OnAdFailedToLoad(EventPattern<AdFailedToLoadEventArgs> eventPattern)
	{
		// VideoAd.ShowAsync catches this exception type and shows a failure dialog instead of
		// passing the error on.
		ready.OnError(new VideoAdLoadFailureException(eventPattern.EventArgs.Message));
	}

	/// <summary>
	/// Static, so it is shared by every ObservableVideoAd: while one show subscription is active,
	/// any other is rejected.
	/// </summary>
	static bool busy = false;

	class ShowObservable : IObservable<Reward>
	{
		readonly ObservableVideoAd videoAd;
		bool used = false;

		public ShowObservable(ObservableVideoAd videoAd)
		{
			this.videoAd = videoAd;
		}

		/// <summary>
		/// The busy check comes first, so a rejected duplicate leaves the running show alone. When
		/// the used check then fails, busy is cleared again, because that subscription never took
		/// ownership.
		/// </summary>
		public IDisposable Subscribe(IObserver<Reward> observer)
		{
			if (busy)
			{
				observer.OnError(new InvalidOperationException("VideoAd is busy."));
				return Disposable.Empty;
			}
			busy = true;

			if (used)
			{
				busy = false;
				observer.OnError(new InvalidOperationException("This video ad instance has been used."));
				return Disposable.Empty;
			}
			used = true;

			// If ready has already failed, ReadyObserver disposes cancel during the Subscribe call
			// at the next line, before anything is assigned. SingleAssignmentDisposable then
			// disposes the composite as soon as it is assigned, which still runs BusyRestoration.
			var cancel = new SingleAssignmentDisposable();
			var readySubscription = videoAd.ready.Subscribe(new ReadyObserver(observer, cancel));
			var rewardSubscription = RewardBasedVideoAd.Instance
				.OnAdRewardedAsObservable()
				.SkipUntil(videoAd.ready)
				.Subscribe(new RewardObserver(observer, cancel));
			var closeSubscription = RewardBasedVideoAd.Instance
				.OnAdClosedAsObservable()
				.SkipUntil(videoAd.ready)
				.Subscribe(new CloseObserver(observer, cancel));

			// Disposing cancel, whether on close, on error or by the subscriber, releases busy and
			// detaches all three event subscriptions together.
			cancel.Disposable = StableCompositeDisposable.Create(
				new BusyRestoration(),
				readySubscription,
				rewardSubscription,
				closeSubscription
			);
			return cancel;
		}

		/// <summary>
		/// Once loaded, it shows the ad. A load error ends the show and frees busy.
		/// </summary>
		class ReadyObserver : IObserver<Unit>
		{
			readonly IObserver<Reward> observer;
			readonly ICancelable cancel;

			public ReadyObserver(IObserver<Reward> observer, ICancelable cancel)
			{
				this.observer = observer;
				this.cancel = cancel;
			}
			public void OnNext(Unit _)
			{
				RewardBasedVideoAd.Instance.Show();
			}

			public void OnError(Exception error)
			{
				try { observer.OnError(error); }
				finally { cancel.Dispose(); }
			}

			public void OnCompleted()
			{
			}
		}

		class RewardObserver : IObserver<EventPattern<Reward>>
		{
			readonly IObserver<Reward> observer;
			readonly ICancelable cancel;

			public RewardObserver(IObserver<Reward> observer, ICancelable cancel)
			{
				this.observer = observer;
				this.cancel = cancel;
			}

			public void OnNext(EventPattern<Reward> eventPattern)
			{
				observer.OnNext(eventPattern.EventArgs);
			}

			public void OnError(Exception error)
			{
				try { observer.OnError(error); }
				finally { cancel.Dispose(); }
			}

			public void OnCompleted()
			{
			}
		}

		class CloseObserver : IObserver<EventPattern<EventArgs>>
		{
			readonly IObserver<Reward> observer;
			readonly ICancelable cancel;

			public CloseObserver(IObserver<Reward> observer, ICancelable cancel)
			{
				this.observer = observer;
				this.cancel = cancel;
			}

			/// <summary>
			/// Closing the ad is the normal end of a show: the subscriber completes after receiving
			/// any rewards.
			/// </summary>
			public void OnNext(EventPattern<EventArgs> eventPattern)
			{
				try { observer.OnCompleted(); }
				finally { cancel.Dispose(); }
			}

			public void OnError(Exception error)
			{
				try { observer.OnError(error); }
				finally { cancel.Dispose(); }
			}

			public void OnCompleted()
			{
			}
		}

		/// <summary>
		/// Clears the static busy flag once, even if disposed repeatedly.
		/// </summary>
		class BusyRestoration : IDisposable
		{
			bool disposed = false;
			public BusyRestoration()
			{
			}

			public void Dispose()
			{
				if (disposed) return;
				disposed = true;

				busy = false;
			}
		}
	}
}

public class VideoAdLoadFailureException : Exception
{
	public VideoAdLoadFailureException(string message)
		: base(message)
	{
	}
}

public static class RewardBasedVideoAdObservableExtensions
{
	/// <summary>
	/// Each subscription adds an event handler to the ad, and disposing the subscription removes
	/// it.
	/// </summary>
	public static IObservable<EventPattern<EventArgs>> OnAdLoadedAsObservable(this RewardBasedVideoAd ad)
	{
		return Observable.FromEventPattern<EventHandler<EventArgs>, EventArgs>(
			h => new EventHandler<EventArgs>(h),
			h => ad.OnAdLoaded += h,
			h => ad.OnAdLoaded -= h
		);
	}

	public static IObservable<EventPattern<AdFailedToLoadEventArgs>> OnAdFailedToLoadAsObservable(this RewardBasedVideoAd ad)
	{
		return Observable.FromEventPattern<EventHandler<AdFailedToLoadEventArgs>, AdFailedToLoadEventArgs>(
			h => new EventHandler<AdFailedToLoadEventArgs>(h),
			h => ad.OnAdFailedToLoad += h,
			h => ad.OnAdFailedToLoad -= h
		);
	}

	public static IObservable<EventPattern<Reward>> OnAdRewardedAsObservable(this RewardBasedVideoAd ad)
	{
		return Observable.FromEventPattern<EventHandler<Reward>, Reward>(
			h => new EventHandler<Reward>(h),
			h => ad.OnAdRewarded += h,
			h => ad.OnAdRewarded -= h
		);
	}

	public static IObservable<EventPattern<EventArgs>> OnAdClosedAsObservable(this RewardBasedVideoAd ad)
	{
		return Observable.FromEventPattern<EventHandler<EventArgs>, EventArgs>(
			h => new EventHandler<EventArgs>(h),
			h => ad.OnAdClosed += h,
			h => ad.OnAdClosed -= h
		);
	}
}

public static class VideoAd
{
	/// <summary>
	/// The confirmation must approve before the video is shown. Passing ignoreAchievement as true
	/// skips the achievement update.
	/// </summary>
	public static IObservable<Reward> ShowAsync(
		this ObservableVideoAd videoAd,
		IVideoAdConfirmation confirmation,
		bool ignoreAchievement = false
	)
	{
		return new ShowVideoObseravable(videoAd, confirmation, ignoreAchievement);
	}

	class ShowVideoObseravable : IObservable<Reward>
	{
		readonly ObservableVideoAd videoAd;
		readonly IVideoAdConfirmation confirmation;
		readonly bool ignoreAchievement;

		public ShowVideoObseravable(ObservableVideoAd videoAd, IVideoAdConfirmation confirmation, bool ignoreAchievement)
		{
			this.videoAd = videoAd;
			this.confirmation = confirmation;
			this.ignoreAchievement = ignoreAchievement;
		}

		public IDisposable Subscribe(IObserver<Reward> observer)
		{
			// Decline completes with no value. Only VideoAdLoadFailureException is turned into the
			// failure dialog; busy, already-used and other errors reach the observer.
			return
				confirmation.Show()
					.ContinueWith(ok => ok ? ShowVideo() : Observable.Empty<Reward>())
					.Catch<Reward, VideoAdLoadFailureException>(e => ShowFailureDialog())
					.Subscribe(observer);
		}

		IObservable<Reward> ShowVideo()
		{
			// Audio is muted while the ad plays and set back to 1 when the show ends for any
			// reason.
			var showAsync =
				videoAd.ShowAsync()
					.ObserveOnMainThread()
					.DoOnSubscribe(() => AudioListener.volume = 0)
					.Finally(() => AudioListener.volume = 1);

			NowLoadingDialog dialog = null;

			// If the achievement call fails with ApiErrorException, the error is swallowed and the
			// sequence completes without passing the reward on.
			IObservable<Reward> updateAchievement(Reward reward)
			{
				if (ignoreAchievement)
				{
					return Observable.Return(reward);
				}

				return
					ObservableApis
						.UpdateAchievement(GameMaster.Instance, 4, 1)
						.CatchIgnore((ApiErrorException e) => { })
						.Select(_ => reward);
			}

			IObservable<Reward> dismiss(Reward reward)
			{
				// The Unity bool check is false when the dialog is null or destroyed; the dialog
				// is dismissed before the reward is emitted.
				if (dialog)
				{
					return Observable.Create<Reward>(observer =>
					{
						dialog.Dismiss();
						observer.OnNext(reward);
						observer.OnCompleted();
						return Disposable.Empty;
					});
				}
				return Observable.Return(reward);
			}

			return
				showAsync
					.DoOnSubscribe(() => dialog = NowLoadingDialog.Create())
					.ContinueWith(updateAchievement)
					.ContinueWith(dismiss)
					.ObserveOnMainThread()
					.Finally(() =>
					{
						if (dialog)
						{
							dialog.Dismiss();
							DialogManager.DestroyDialogAnime();
						}
					});
		}

		/// <summary>
		/// Waits for the OK button, then completes with no reward.
		/// </summary>
		static IObservable<Reward> ShowFailureDialog()
		{
			return
				DefaultDialog.ShowDialogAsync(Localization.Get("video_ad_failure", true), string.Empty, DialogButtons.OK)
					.ContinueWith(_ => Observable.Empty<Reward>());
		}
	}
}
