/*
 * Builds the interstitial ad settings for three game moments. Each pairs an ad unit ID with the
 * PlayerPrefs key that stores its position in the pattern, and with the show/skip pattern read
 * from RemoteConfig when the method is called.
 */
using UnityEngine;

public static class AdConfig
{
	public static class Interstitial
	{
		public static InterstitialAdConfig GameClear()
		{
			return new InterstitialAdConfig(
				AdUnitIds.GameClear,
				"InterstitialAdConfig_GameClear",
				RemoteConfig.Interstitial.GameClearFrequency()
			);
		}

		public static InterstitialAdConfig EditEnd()
		{
			return new InterstitialAdConfig(
				AdUnitIds.EditEnd,
				"InterstitialAdConfig_EditEnd",
				RemoteConfig.Interstitial.EditEndFrequency()
			);
		}

		public static InterstitialAdConfig WorldUpload()
		{
			return new InterstitialAdConfig(
				AdUnitIds.WorldUpload,
				"InterstitialAdConfig_WorldUpload",
				RemoteConfig.Interstitial.WorldUploadFrequency()
			);
		}

		/// <summary>
		/// Ad unit IDs for each interstitial moment; the public properties return fixed strings.
		/// </summary>
		static class AdUnitIds
		{
			const string SAMPLE_AD_UNIT_ID = "ca-app-pub-3940256099942544/1033173712";
			public static string GameClear => "YOUR_GAME_CLEAR_AD_UNIT_ID";
			public static string EditEnd => "YOUR_EDIT_END_AD_UNIT_ID";
			public static string WorldUpload => "YOUR_WORLD_UPLOAD_AD_UNIT_ID";
		}
	}
}
