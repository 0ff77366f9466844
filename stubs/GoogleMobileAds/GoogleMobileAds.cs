// Stand-in for the Google Mobile Ads Unity plugin (rewarded video and interstitial): there is no ad
// network here. A load succeeds on the next frame unless a test's own call made it fail; a shown ad is
// logged and closes on the next frame, without a reward unless a test's own call set one.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace GoogleMobileAds.Api
{
	public class Reward : EventArgs
	{
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		Reward nextReward;
		string nextLoadFailure;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		/// <summary>The next shown video pays this reward (a test's call; by default a video pays nothing).</summary>
		public void RewardNextShow(Reward reward) => nextReward = reward;

		/// <summary>The next load fails with this message (a test's call).</summary>
		public void FailNextLoad(string message) => nextLoadFailure = message;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			string failure = nextLoadFailure;
			nextLoadFailure = null;
			Engine.Post(() =>
			{
				if (failure != null) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = failure });
				else OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Show()
		{
			Debug.Log("RewardBasedVideoAd.Show");
			var reward = nextReward;
			nextReward = null;
			Engine.Post(() =>
			{
				if (reward != null) OnAdRewarded?.Invoke(this, reward);
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			});
		}
	}

	public class InterstitialAd
	{
		static string nextLoadFailure;
		readonly string adUnitId;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		/// <summary>The next load of an interstitial fails with this message (a test's call).</summary>
		public static void FailNextLoad(string message) => nextLoadFailure = message;

		public void LoadAd(AdRequest request)
		{
			string failure = nextLoadFailure;
			nextLoadFailure = null;
			Engine.Post(() =>
			{
				if (failure != null) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = failure });
				else OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Show()
		{
			Debug.Log("InterstitialAd.Show: " + adUnitId);
			Engine.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
		}

		public void Destroy()
		{
		}
	}
}
