/*
 * Holds game-wide settings as static members: locale choice, per-locale keys, URL schemes and host
 * names, web page URLs, stage and item limits, product and price tables, character names and
 * reward thresholds. Apart from the const web URLs, these are public static fields, so any code
 * can change them at runtime and every later reader sees the change. The WebURL properties rebuild
 * their strings on each read from Common.GetHostaddress or S3Urls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Utilities.Jallerio {
	public static class Config {
		// 国内言語と国外言語
		public static
		string

		LocaleJA = "JA",
		LocaleEN = "EN";

		//国判定
		public static string Locale = LocaleJA;

        public static bool IsLocalJapane{
            get
            {
				// Strings compare by value here, so this is true only while Locale equals "JA".
				// Assigning LocaleEN or any other text makes it false.
				return (Locale == LocaleJA);
            }
        }

		/// <summary>
		/// ハッシュタグ
		/// </summary>
		public static string HashTagJA = "#kaburin",
							HashTagEN = "#kaburin";

		/// <summary>
		/// 公開鍵
		/// </summary>
		public static string
		PublicKeyJA = @"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAn22bRE1meF9Xw5kPpluECwy1YUTZjMXFgaCd1dfsXlvRuTC2zbXHt3oj3q2PwuURAHERmXSNhCewLrvkHpw6OrB2F6s1P29A3N3eREL8/xv9JJTr+Aves4PMT//VdTp6nOi5ELio0qhGFZmj4l91WNMr1vq9p4EK8Pzh+kMTgd0vrNYL0XRUz+4UhMgokZ5bUnC0CyyyCOn7qSk4QgJeSk8g0hrkrTDwovx/8yZW7OvGGJvIa+Q0RUGp72pg0Z4OYBKlgaY53AoztEyyxuVdNbXBqPHudMpFFSt1YPh8Nq4OEG9djnwZ7apTEpur3Z7/qjIxrP1J7kPtTyxP/ClG9wIDAQAB";
		public static string
		PublicKeyEN = @"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAn22bRE1meF9Xw5kPpluECwy1YUTZjMXFgaCd1dfsXlvRuTC2zbXHt3oj3q2PwuURAHERmXSNhCewLrvkHpw6OrB2F6s1P29A3N3eREL8/xv9JJTr+Aves4PMT//VdTp6nOi5ELio0qhGFZmj4l91WNMr1vq9p4EK8Pzh+kMTgd0vrNYL0XRUz+4UhMgokZ5bUnC0CyyyCOn7qSk4QgJeSk8g0hrkrTDwovx/8yZW7OvGGJvIa+Q0RUGp72pg0Z4OYBKlgaY53AoztEyyxuVdNbXBqPHudMpFFSt1YPh8Nq4OEG9djnwZ7apTEpur3Z7/qjIxrP1J7kPtTyxP/ClG9wIDAQAB";

		/// <summary>
		/// URLスキームバージョン
		/// </summary>
		public static string UrlSchemeJA = "jallerio-ja";
		public static string UrlSchemeEN = "jallerio-en";

		//--------------------------
		// プロダクション国外・国内
		//--------------------------
		public static string HostaddressJA = "game-backend.example";
		public static string HostaddressEN = "game-backend.example";

		//--------------------------
		// ステージング国外・国内
		//--------------------------
		public static string
		HostaddressStagingJA = "game-backend.example",
		HostaddressStagingEN = "game-backend.example",

		//--------------------------
		// テスト国外・国内
		//--------------------------
		HostaddressDevelopmentJA = "game-backend.example",
		HostaddressDevelopmentEN = "game-backend.example",
		HostaddressDevelopment = "game-backend.example";

		//ウェブ
		/// <summary>
		/// ウェブ等
		/// </summary>
		public const string

		OfficialWebsiteURL = "http://official-site.example",
		OfficialWebsiteENURL = "http://official-site.example",
		OfficialTwitterURL = "",
		OfficialYouTubeURL = "";

		//WebURL類
		public static string WebURLAccounts{get {return "http://" + Common.GetHostaddress () + "/webview/accounts.html";}}
		public static string WebURLTokusyo{get {return "http://" + Common.GetHostaddress () + "/webview/tokusyo.html";}}
		public static string WebURLTerm{get {return "http://" + Common.GetHostaddress () + "/webview/terms.html";}}
		/// <summary>
		/// Unlike the three properties above, the credit page comes from the bucket chosen in
		/// S3Urls, not from the game host.
		/// </summary>
		public static string WebURLCredit{ get { return S3Urls.CreditUrl(); } }

		public static string WebURLContactUsEN = "";

		//最大エリア数の定義
		public static int MaxWorldCount = 3,
					MaxStoryWorldCount = 14,
					MaxStageCount = 5,
					CreateStageInitialMaximumValue = 5,
			RequiredCreateStageGem = 1,
					CreateStageIncreaseValue = 4,
					UnlockAreaMaxNo = 10;
		/// <summary>エンドラインボスのタイプ番号</summary>
		public static int BossAreaTypeNo = 1000;
		/// <summary>ボスのエリア番号</summary>
		public static int BossIndexNo = 4;
		/// <summary>ボスフラグ</summary>
		public static int BossFlag = 1;

		/// <summary>
		/// Twelve entries map string ids to counts. A duplicate key in this initializer would throw
		/// when the class is first used.
		/// </summary>
		public static Dictionary<string, int> InitialPartsList = new Dictionary<string, int>{
			{ "14", 10 },
			{ "13", 3 }, { "15", 3 }, { "16", 3 },
			{ "3", 10 },
			{ "91", 3 }, { "107", 3 },
			{ "90", 3 }, { "108", 3 },
			{ "93", 3 },
			{ "8", 20 },
			{ "1001", 1 },
		};

		//オブジェクトサイズの定義
		public static int
		StageItemWidth = 100,
			StageItemHeight = 100,
							PlayerDefaultPositionX = 1,
							PlayerDefaultPositionY = 3;
		public static float PlayerDefaultPositionYPlus = 0.43f;

		//オブジェクトサイズの定義
		public static int WorldItemWidth  = 800,
						WorldItemHeight = 70;

		//仕様による上限値の設定
		public static int StageCoinMaxCount = 50;// StageCoin
		public static int StageCoinBoxMaxCount = 3;
		public static int StageEnemyMaxCount = 100;

		// パーツボックスの初期上限数
		public static int PartsBoxInitialMaximumValue = int.MaxValue;
		// 解放数
		public static int PartsBoxIncreaseValue = 5;

		/// <summary>
		/// Both product lists start with no entries.
		/// </summary>
		public static string[] ProductListJA = new string[] {
		};

		public static string[] ProductListEN = new string[] {
		};

		//ゲーム設定
		public static int
		DefaultScreenWidth = 1136,
		DefaultScreenHeight = 640;

		public static int MaxStamina = 6;

		public static int RandomCount = 5;

		public static string
		TakeoverCodeInputTimes = "TakeoverCodeInputTimes",
							TakeoverCodeInputNextDateTime = "TakeoverCodeInputNextDateTime";

		//キャラ名の配列
		public static string[] CharaName = {
			"Agira",
			"Pigmon",
			"Mikuras",
			"Redking",
			"Eleking",
			"Gomora",
			"Windom",
			"Zton",
			"Zandrias",
		};

		//----- 課金項目ディクショナリ ------

		// アイテムのプロダクトIDと購入個数の Dictionary
		public static Dictionary<int, int> ProductKeyListJA = new Dictionary<int, int> {
			{ 1, 0 },
			{ 6, 1 },
			{ 12, 2 },
			{ 34, 3 },
			{ 50, 4 },
			{ 90, 5 },
			{ 180, 6 },
		};
		/// <summary>
		/// Both product dictionaries map the same seven keys to the values 0 through 6, the same
		/// count as each price array below.
		/// </summary>
		public static Dictionary<int, int> ProductKeyListEN = new Dictionary<int, int> {
			{ 1, 0 },
			{ 6, 1 },
			{ 12, 2 },
			{ 34, 3 },
			{ 50, 4 },
			{ 90, 5 },
			{ 180, 6 },
		};

		//国内課金価格
		public static double[] ProductPriceListJA = new double[] {
			100,
			500,
			900,
			2500,
			3500,
			5400,
			9800,
		};

		//国外課金価格
		public static double[] ProductPriceListEN = new double[] {
			0.99f,
			4.99f,
			8.99f,
			24.99f,
			34.99f,
			53.99f,
			97.99f,
		};
		//Canada CND
		public static double[] ProductPriceListCND = new double[] {
			1.19f,
			5.79f,
			9.99f,
			28.99f,
			39.99f,
			64.99f,
			119.99f
		};

		/// <summary>
		/// Holds the same seven figures as ProductPriceListJA.
		/// </summary>
		public static double[] ProductPriceListEN2JPY = new double[] {
			100,
			500,
			900,
			2500,
			3500,
			5400,
			9800,
		};

		/// <summary>
		/// Nine ascending play-count thresholds, from 10 to 10000.
		/// </summary>
		public static int[] RewardPlayCount = new int[] {
			10,
			50,
			100,
			250,
			500,
			1000,
			2000,
			5000,
			10000,
			};

		/// <summary>
		/// 適用キャラ名を取得する
		/// </summary>
		public static string GetFavoriteCharaName ()
		{
			// GameMaster.CharacterId must be from 0 to 8 for the nine names, or the index throws
			// IndexOutOfRangeException. For example, 3 returns "Redking".
			return CharaName [GameMaster.CharacterId];
		}
	}
}
