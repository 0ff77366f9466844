using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Utilities.Jallerio {
	public static class Common {
		static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// Basic認証
		const string AuthUser = "jallerio",
					AuthPassword = "jallerio";

		/// <summary>
		/// Unix時刻(秒)
		/// </summary>
		public static long GetUnixTime(DateTime dateTime) {
			return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}

		/// <summary>
		/// 接続先ホスト(-2:開発環境、0:起動中のデバッグ接続はステージング、それ以外は本番)
		/// </summary>
		public static string GetHostaddress() {
			switch (GameMaster.IsDebugConnectMode) {
			case -2:
				return Config.IsLocalJapane ? Config.HostaddressDevelopmentJA : Config.HostaddressDevelopmentEN;
			case 0:
				return Config.IsLocalJapane ? Config.HostaddressStagingJA : Config.HostaddressStagingEN;
			default:
				return Config.IsLocalJapane ? Config.HostaddressJA : Config.HostaddressEN;
			}
		}

		public static string GetHttpProtocol() {
			return "http://";
		}

		/// <summary>
		/// サービス状態確認のURL(キャッシュ避けに時刻を付ける)
		/// </summary>
		public static string GetServiceCheckURL(string timestamp) {
			return GetHttpProtocol() + GetHostaddress() + "/services/check?t=" + timestamp;
		}

		public static string GetAuthKey() {
			return Convert.ToBase64String(Encoding.ASCII.GetBytes(AuthUser + ":" + AuthPassword));
		}

		public static string GetPlatform() {
#if UNITY_IOS
			return "iOS";
#else
			return "Android";
#endif
		}

		/// <summary>
		/// アイテムIDからカテゴリID(アイテムマスタの category_id)
		/// </summary>
		public static string GetItemCategoryID(string itemId) {
			return GetItemValue(itemId, "category_id");
		}

		/// <summary>
		/// アイテムIDからパーツKEY(アイテムマスタの parts_key)
		/// </summary>
		public static string GetItemPartsKeyByItemID(string itemId) {
			return GetItemValue(itemId, "parts_key");
		}

		static string GetItemValue(string itemId, string key) {
			var item = SingletonMonoBehaviour<GameMaster>.Instance.ItemList[itemId] as Dictionary<string, object>;
			return item[key] as string;
		}

		/// <summary>
		/// 配置されたオブジェクト名からパーツKEY("12(Clone)" → "12")
		/// </summary>
		public static string GetGameObjectName(string name) {
			int index = name.IndexOf('(');
			return (index < 0 ? name : name.Substring(0, index)).Trim();
		}

		/// <summary>
		/// 時刻文字列("00:mm:ss.ff")の差(ミリ秒、a が遅ければ正)
		/// </summary>
		public static int TimeSpan(string a, string b) {
			return (int)(System.TimeSpan.Parse(a, CultureInfo.InvariantCulture) - System.TimeSpan.Parse(b, CultureInfo.InvariantCulture)).TotalMilliseconds;
		}

		/// <summary>
		/// お知らせの未読フラグ(1:未読 0:既読)
		/// </summary>
		public static int GetNewsFlag(string newsId) {
			return PlayerPrefs.GetInt("News_" + newsId, 1);
		}

		public static void SetNewsFlag(string newsId, int flag) {
			PlayerPrefs.SetInt("News_" + newsId, flag);
		}

		/// <summary>
		/// 引き継ぎ直後のフラグ
		/// </summary>
		public static int GetMigrate() {
			return PlayerPrefs.GetInt("Migrate", 0);
		}

		public static void SetMigrate(int flag) {
			PlayerPrefs.SetInt("Migrate", flag);
		}

		/// <summary>
		/// 宝玉の購入個数から価格
		/// </summary>
		public static double GetProductPrice(int count) {
			return Config.IsLocalJapane ? Config.ProductPriceListJA[Config.ProductKeyListJA[count]] : Config.ProductPriceListEN[Config.ProductKeyListEN[count]];
		}

		/// <summary>
		/// エリア番号からサムネイルのスプライト名(0はエリア1)
		/// </summary>
		public static string GetThumbnailAreaName(int areaTypeNo) {
			return "thumbnail_area_" + Mathf.Max(areaTypeNo, 1);
		}

		/// <summary>
		/// 遊んでいるワールドをハッシュタグ付きでツイートする画面を開く
		/// </summary>
		public static void ShareGame(string type = null) {
			string text = WorldManager.GetWorldData().name + " " + (Config.IsLocalJapane ? Config.HashTagJA : Config.HashTagEN);
			Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text));
		}

		/// <summary>
		/// エラーメッセージ(ローカライズのキー)をOKだけのダイアログで出す
		/// </summary>
		public static void ShowErrorDialog(string key) {
			DefaultDialog.ShowDialog(Localization.Get(key), string.Empty);
		}
	}
}
