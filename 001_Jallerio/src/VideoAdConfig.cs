/// <summary>
/// Creates rewarded video ads for each place in the game that offers one. Each Load method builds a
/// new ObservableVideoAd for its ad unit ID, and that constructor starts loading right away. The
/// returned instance can be shown only once, so a fresh call is needed for every later view. The
/// caller owns the instance and should dispose it to release its load subscriptions.
/// </summary>
public static class VideoAdConfig
{
	public static class Ads
	{
		public static ObservableVideoAd LoadHome()
		{
			return new ObservableVideoAd(AdUnitIds.Home);
		}

		public static ObservableVideoAd LoadCoinShop()
		{
			return new ObservableVideoAd(AdUnitIds.CoinShop);
		}

		public static ObservableVideoAd LoadStageStart()
		{
			return new ObservableVideoAd(AdUnitIds.StageStart);
		}

		public static ObservableVideoAd LoadGameOver()
		{
			return new ObservableVideoAd(AdUnitIds.GameOver);
		}

		public static ObservableVideoAd LoadWorldClear()
		{
			return new ObservableVideoAd(AdUnitIds.WorldClear);
		}

		public static ObservableVideoAd LoadStamina()
		{
			return new ObservableVideoAd(AdUnitIds.Stamina);
		}

		public static ObservableVideoAd LoadExtraItem()
		{
			return new ObservableVideoAd(AdUnitIds.ExtraItem);
		}

		public static ObservableVideoAd LoadStagePickup()
		{
			return new ObservableVideoAd(AdUnitIds.StagePickup);
		}
		
		public static ObservableVideoAd LoadSpecialStagePurchase()
		{
			return new ObservableVideoAd(AdUnitIds.SpecialStagePurchase);
		}

		public static ObservableVideoAd LoadBanner()
		{
			return new ObservableVideoAd(AdUnitIds.Banner);
		}

		/// <summary>
		/// Ad unit IDs for each rewarded video placement; the public properties return fixed
		/// strings.
		/// </summary>
		static class AdUnitIds
		{
			const string SAMPLE_AD_UNIT_ID = "ca-app-pub-3940256099942544/5224354917";
			public static string Home => "YOUR_HOME_AD_UNIT_ID";
			public static string CoinShop => "YOUR_COIN_SHOP_AD_UNIT_ID";
			public static string StageStart => "YOUR_STAGE_START_AD_UNIT_ID";
			public static string GameOver => "YOUR_GAME_OVER_AD_UNIT_ID";
			public static string WorldClear => "YOUR_WORLD_CLEAR_AD_UNIT_ID";
			public static string Stamina => "YOUR_STAMINA_AD_UNIT_ID";
			public static string ExtraItem => "YOUR_EXTRA_ITEM_AD_UNIT_ID";
			public static string StagePickup => "YOUR_STAGE_PICKUP_AD_UNIT_ID";
			public static string SpecialStagePurchase => "YOUR_SPECIAL_STAGE_PURCHASE_AD_UNIT_ID";
			public static string Banner => "YOUR_BANNER_AD_UNIT_ID";
		}
	}
}
