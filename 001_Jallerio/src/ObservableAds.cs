/*
 * Wraps a Google Mobile Ads interstitial as an observable that shows the ad once. Loading starts
 * in the constructor. The ready subject keeps the load outcome, so a subscriber that arrives late
 * still sees it. The first subscriber gets the ad shown once it loads, then one value when it
 * closes. Later subscribers complete at once. The editor version emits one value after a
 * one-second timer.
 */
using System;

using GoogleMobileAds.Api;

using UniRx;

#region observableInterstitialAd
public sealed class ObservableInterstitialAd : IObservableInterstitialAd {
	readonly InterstitialAd ad;
	/// <summary>
	/// A replay buffer of one, so a load that finishes before Subscribe still triggers Show.
	/// </summary>
	ReplaySubject<Unit> ready = new ReplaySubject<Unit>(1);
	/// <summary>
	/// Only the first Subscribe shows the ad; the flag is never cleared.
	/// </summary>
	bool shown = false;
	bool disposed = false;

	public ObservableInterstitialAd(string adUnitId) {
		this.ad = new InterstitialAd(adUnitId);
		this.ad.OnAdLoaded += (_, e) => {
			// Ad events that arrive after Dispose are ignored.
			if (this.disposed) return;
			this.ready.OnNext(Unit.Default);
			this.ready.OnCompleted();
		};

		this.ad.OnAdFailedToLoad += (_, e) => {
			if (this.disposed) return;
			this.ready.OnError(new Exception(e.Message));
		};

		this.ad.LoadAd(new AdRequest.Builder().Build());
	}

	public IDisposable Subscribe(IObserver<Unit> observer) {
		if (this.shown) {
			observer.OnCompleted();
			return Disposable.Empty;
		}

		this.shown = true;
		this.ad.OnAdClosed += (_, e) => {
			if (this.disposed) return;
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		};

		// A load failure is forwarded to the observer. The finally block makes sure the ad is
		// destroyed even if the observer's OnError throws.
		var subscription = this.ready.Subscribe(_ => this.ad.Show(), error => {
			try {
				observer.OnError(error);
			} finally {
				this.Dispose();
			}
		});

		// Disposing the returned handle destroys the ad and ends the ready subscription.
		return StableCompositeDisposable.Create(this, subscription);
	}

	public void Dispose() {
		if (this.disposed) return;

		this.disposed = true;
		this.ad.Destroy();
	}
}

public sealed class EditorObservableInterstitialAd : IObservableInterstitialAd {
	public EditorObservableInterstitialAd() {}

	public IDisposable Subscribe(IObserver<Unit> observer) {
		// Timer emits a single tick after one second and completes; the tick is converted to Unit.
		return Observable.Timer(TimeSpan.FromSeconds(1)).AsUnitObservable().Subscribe(observer);
	}

	public void Dispose() {}
}
#endregion
