/*
 * Cycles through a persisted show/skip pattern to decide whether an interstitial may appear.
 */
using System;
using UnityEngine;

public class InterstitialAdConfig
{
	readonly string adUnitId;
	readonly string key;
	readonly bool[] frequency;

	public InterstitialAdConfig(string adUnitId, string key, bool[] frequency)
	{
		this.adUnitId = adUnitId;
		this.key = key;
		this.frequency = frequency;
	}

	public string AdUnitId => adUnitId;
	int Index
	{
		get
		{
			return PlayerPrefs.GetInt(key, 0);
		}
		set
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}
	}

	public bool CanShow()
	{
		if (frequency.Length <= 0) return false;
		// With frequency {false, true} and stored index 2, the index wraps to 0 and CanShow
		// returns false.
		if (Index >= frequency.Length) Index = 0;
		return frequency[Index];
	}
	/// <summary>
	/// Advances the stored index so the next CanShow reads the next pattern entry.
	/// </summary>
	public void Update()
	{
		++Index;
	}
}
