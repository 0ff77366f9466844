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

	/// <summary>What both kinds of ad share: a load answered on the next frame, and closing on the next frame.</summary>
	public abstract class Ad
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		protected void Load(string failure)
		{
			Engine.Post(() =>
			{
				if (failure != null) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = failure });
				else OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		protected void Close() => Engine.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
	}

	public class RewardBasedVideoAd : Ad
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		Reward nextReward;
		string nextLoadFailure;

		public event EventHandler<Reward> OnAdRewarded;

		/// <summary>The next shown video pays this reward (a test's call; by default a video pays nothing).</summary>
		public void RewardNextShow(Reward reward) => nextReward = reward;

		/// <summary>The next load fails with this message (a test's call).</summary>
		public void FailNextLoad(string message) => nextLoadFailure = message;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			Load(nextLoadFailure);
			nextLoadFailure = null;
		}

		public void Show()
		{
			Debug.Log("RewardBasedVideoAd.Show");
			var reward = nextReward;
			nextReward = null;
			if (reward != null) Engine.Post(() => OnAdRewarded?.Invoke(this, reward));
			Close();
		}
	}

	public class InterstitialAd : Ad
	{
		static string nextLoadFailure;
		readonly string adUnitId;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		/// <summary>The next load of an interstitial fails with this message (a test's call).</summary>
		public static void FailNextLoad(string message) => nextLoadFailure = message;

		public void LoadAd(AdRequest request)
		{
			Load(nextLoadFailure);
			nextLoadFailure = null;
		}

		public void Show()
		{
			Debug.Log("InterstitialAd.Show: " + adUnitId);
			Close();
		}

		public void Destroy()
		{
		}
	}
}
