/*
 * Limits rewarded video views to a set count per cooldown window, keeping the count and the last
 * timer time in PlayerPrefs. The constructor starts the cooldown timer from the stored time, or
 * from now when none is stored. Each frame, UpdateTime advances the timer and saves its LastTime
 * whenever that changes. Whenever the timer emits, the count is reset to full. Dispose stops this
 * per-frame work.
 */
using System;
using UniRx;
using UnityEngine;

public class VideoAdCooldownTimer : IDisposable
{
	readonly string availableCountKey;
	readonly string lastTimeKey;
	readonly TimeSpan cooldown;
	readonly int availableAdsPerCooldown;
	CooldownTimer cooldownTimer;
	Subject<int> availableCountChanged;
	IDisposable restoreCountSubscription;
	IDisposable updateTimeSubscription;
	bool disposed;

	public VideoAdCooldownTimer(
		string availableCountKey,
		string lastTimeKey,
		TimeSpan cooldown,
		int availableAdsPerCooldown
	)
	{
		this.availableCountKey = availableCountKey;
		this.lastTimeKey = lastTimeKey;
		this.cooldown = cooldown;
		this.availableAdsPerCooldown = availableAdsPerCooldown;
		cooldownTimer = new CooldownTimer(cooldown, new DateTimeOffset(LastTime ?? DateTime.UtcNow));
		restoreCountSubscription =
			cooldownTimer.BatchFrame().SubscribeWithState(this, (_, self) => self.RestoreCount());
		updateTimeSubscription =
			Observable.EveryUpdate().SubscribeWithState(this, (_, self) => self.UpdateTime());
	}

	public bool CanWatch => AvailableCount >= 1;

	public int AvailableCount
	{
		get
		{
			// An unset key counts as the full allowance.
			return PlayerPrefs.GetInt(availableCountKey, availableAdsPerCooldown);
		}
		private set
		{
			PlayerPrefs.SetInt(availableCountKey, value);
			PlayerPrefs.Save();
		}
	}

	public DateTime? LastTime
	{
		get
		{
			return PlayerPrefsEx.GetNullableDateTime(lastTimeKey, null);
		}
		private set
		{
			PlayerPrefsEx.SetNullableDateTime(lastTimeKey, value);
			PlayerPrefs.Save();
		}
	}

	public IObservable<int> ObserveAvailableCountChanged()
	{
		// The subject is made on the first call; changes before that call go to no one.
		return availableCountChanged ?? (availableCountChanged = new Subject<int>());
	}

	public void OnWatched()
	{
		// The count never drops below zero.
		if (AvailableCount >= 1)
		{
			--AvailableCount;
			availableCountChanged?.OnNext(AvailableCount);
		}
	}

	public void Dispose()
	{
		if (disposed) return;
		disposed = true;

		cooldownTimer.Dispose();
		restoreCountSubscription.Dispose();
		updateTimeSubscription.Dispose();
	}

	void RestoreCount()
	{
		AvailableCount = availableAdsPerCooldown;
		availableCountChanged?.OnNext(AvailableCount);
	}

	/// <summary>
	/// Only changes are saved, so PlayerPrefs is not written every frame.
	/// </summary>
	void UpdateTime()
	{
		var beforeLastTime = cooldownTimer.LastTime;
		cooldownTimer.UpdateTime(DateTimeOffset.UtcNow);
		if (cooldownTimer.LastTime != beforeLastTime)
		{
			LastTime = cooldownTimer.LastTime.UtcDateTime;
		}
	}
}
