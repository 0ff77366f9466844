/*
 * Checks persistence and data helpers without driving scenes: save data across restarts and
 * deletion, MyAES round trips, JSON parsing of a world into WorldManager, host address choice and
 * item master lookups. StartHost starts the program and runs 20 frames before any assertion. Tests
 * that restart call Program.Stop, Engine.Reset and StartHost in that order. The host address test
 * overwrites shared Config and GameMaster fields and restores them in finally, so later code sees
 * the restored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Utilities.Encryption;
using Utilities.Jallerio;
using Xunit;

namespace Jallerio.Tests
{
	public class DataTests : Game
	{
		static void StartHost()
		{
			Program.Start();
			Engine.Frames(20);
		}

		[Fact]
		public void CoinsAndPartsSurviveARestartAndDeleteSaveDataEmptiesThem()
		{
			StartHost();
			// Coins are added to the existing balance, and part 14 is added twice, 3 and then 2,
			// to show that counts accumulate.
			GameMaster.Coin += 500;
			PartsManager.AddMyParts("14", 3);
			PartsManager.AddMyParts("14", 2);
			GameMaster.Instance.CreatorName = "たろう";
			GameMaster.Instance.Stamina = 4;
			// The save is written before Stop and the memory values are then zeroed, so the values
			// after the restart can only come from storage.
			GameMaster.SetSaveData();
			Program.Stop();
			GameMaster.Coin = 0;
			PartsManager.GetMyParts("14").count = 0;

			Engine.Reset();
			StartHost();
			Assert.Equal(500, GameMaster.Coin);
			// 15 is the starting 10 of part 14 (seen after deletion below) plus 3 plus 2.
			Assert.Equal(15, PartsManager.GetMyParts("14").count);
			// Added parts keep their new mark across the restart.
			Assert.True(PartsManager.GetMyParts("14").isNew);
			Assert.Equal("たろう", GameMaster.Instance.CreatorName);
			Assert.Equal(4, GameMaster.Instance.Stamina);

			// After deletion a restart gives a fresh player: no coins, the starting 10 of part 14,
			// a provisional account and full stamina.
			GameMaster.DeleteSaveData();
			Engine.Reset();
			StartHost();
			Assert.Equal(0, GameMaster.Coin);
			Assert.Equal(10, PartsManager.GetMyParts("14").count);
			Assert.True(GameMaster.IsProvisional);
			Assert.Equal(Config.MaxStamina, GameMaster.Instance.Stamina);
		}

		[Fact]
		public void MyAESDecryptGivesBackWhatEncryptGave()
		{
			// Multibyte text checks that the string overload round-trips non-ASCII characters.
			string text = "{\"nickname\":\"かぶりん\",\"coin\":100}";
			Assert.NotEqual(text, MyAES.Encrypt(text));
			Assert.Equal(text, MyAES.Decrypt(MyAES.Encrypt(text)));

			// バイト列はゼロ埋めのブロック(32バイト)単位
			byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("0123456789abcdef", 4)));
			// The input is 64 ASCII bytes, exactly two of the 32-byte blocks, so no padding is
			// added and the decrypted array must equal the input.
			Assert.NotEqual(data, MyAES.Encrypt(data));
			Assert.Equal(data, MyAES.Decrypt(MyAES.Encrypt(data)));
		}

		[Fact]
		public void JsonMapperGivesBackADateTimeOffsetWithItsOffset()
		{
			// A non-zero offset is used on purpose: DateTimeOffset equality compares only
			// instants, so the Offset is asserted separately to catch a value converted to another
			// offset.
			var time = new DateTimeOffset(2017, 4, 1, 12, 30, 0, TimeSpan.FromHours(9));
			var back = JsonMapper.ToObject<DateTimeOffset[]>(JsonMapper.ToJson(new[] { time }))[0];
			Assert.Equal(time, back);
			Assert.Equal(time.Offset, back.Offset);
		}

		[Fact]
		public void AWorldFromGamesDetailAnswersItsStages()
		{
			// The world name carries escaped quotes and is itself embedded as a string in the
			// outer JSON, so two levels of escaping are tested; the second stage is the boss
			// stage.
			string games = "{\"id\":\"\",\"name\":\"はじまりの\\\"森\\\"\",\"area_type_no\":2,\"StageDatas\":["
				+ "{\"name\":\"s1\",\"area_type_no\":2,\"time\":120,\"start_x\":1.5,\"start_y\":3.25,\"is_boss\":0,\"data\":\"[]\"},"
				+ "{\"name\":\"boss\",\"area_type_no\":5,\"time\":300,\"start_x\":2.0,\"start_y\":4.0,\"is_boss\":1,\"data\":\"[]\"}]}";
			// games is stored as a JSON string value inside the response, so it is parsed a second
			// time below.
			string response = Json.Serialize(new Dictionary<string, object> { { "games", games }, { "game_id", "42" }, { "access_token", "t" } });

			var dictionary = (Dictionary<string, object>)Json.Deserialize(response);
			WorldManager.SetWorldData(JsonMapper.ToObject<WorldData>((string)dictionary["games"]));
			// The id is taken from game_id, replacing the empty id inside the games JSON.
			WorldManager.GetWorldData().id = (string)dictionary["game_id"];
			WorldManager.SelectStageData(0);

			Assert.Equal("はじまりの\"森\"", WorldManager.GetWorldName());
			Assert.Equal(0, WorldManager.GetStageIndex());
			Assert.Equal(120, WorldManager.GetStageData().time);
			Assert.Equal(1.5f, WorldManager.GetStageData().start_x);
			Assert.Equal(3.25f, WorldManager.GetStageData().start_y);
			Assert.False(WorldManager.IsBossStage());
			// With two stages, stage 0 has a next stage; after StageNext, index 1 has none.
			Assert.True(WorldManager.HasNextStage());

			WorldManager.StageNext();
			Assert.Equal(1, WorldManager.GetStageIndex());
			Assert.Equal("boss", WorldManager.GetStageName());
			Assert.Equal(5, WorldManager.GetStageData().area_type_no);
			Assert.True(WorldManager.IsBossStage());
			Assert.False(WorldManager.HasNextStage());
		}

		[Fact]
		public void HostAddressFollowsLocaleConnectModeAndTheHostSettingAndItemIdsGiveCategoryAndPartsKey()
		{
			// Saved so that finally can restore every host field, even those this test only reads.
			var hosts = new[] { Config.HostaddressJA, Config.HostaddressEN, Config.HostaddressStagingJA, Config.HostaddressStagingEN,
				Config.HostaddressDevelopmentJA, Config.HostaddressDevelopmentEN, Config.HostaddressDevelopment };
			try
			{
				Config.HostaddressJA = "ja"; Config.HostaddressEN = "en";
				Config.HostaddressStagingJA = "staging-ja"; Config.HostaddressDevelopmentEN = "development-en";
				// Under the starting locale and connect mode, the JA release host is chosen.
				Assert.Equal("ja", Common.GetHostaddress());
				Config.Locale = Config.LocaleEN;
				Assert.Equal("en", Common.GetHostaddress());
				// Mode -2 picks the development host and 0 the staging host, each by locale.
				GameMaster.IsDebugConnectMode = -2;
				Assert.Equal("development-en", Common.GetHostaddress());
				Config.Locale = Config.LocaleJA;
				GameMaster.IsDebugConnectMode = 0;
				Assert.Equal("staging-ja", Common.GetHostaddress());

				// PointAt overrides everything: modes -2, 0 and -1 all return the same address,
				// and the terms URL is built on it.
				Program.PointAt("127.0.0.1:5123");
				foreach (int mode in new[] { -2, 0, -1 })
				{
					GameMaster.IsDebugConnectMode = mode;
					Assert.Equal("127.0.0.1:5123", Common.GetHostaddress());
				}
				Assert.Equal("http://127.0.0.1:5123/webview/terms.html", Config.WebURLTerm);
			}
			finally
			{
				// Restoring in finally keeps the changed hosts, locale and mode from reaching
				// other tests even when an assert fails.
				Config.HostaddressJA = hosts[0]; Config.HostaddressEN = hosts[1]; Config.HostaddressStagingJA = hosts[2]; Config.HostaddressStagingEN = hosts[3];
				Config.HostaddressDevelopmentJA = hosts[4]; Config.HostaddressDevelopmentEN = hosts[5]; Config.HostaddressDevelopment = hosts[6];
				Config.Locale = Config.LocaleJA;
				GameMaster.IsDebugConnectMode = -1;
			}

			StartHost();
			// The master values are strings keyed by item id: 147 has an empty parts key and
			// is_show 0, while 150 has parts key 91, is_show 1 and part_extra_count 3.
			var items = (Dictionary<string, object>)Json.Deserialize("{"
				+ "\"147\":{\"id\":\"147\",\"item_id\":\"147\",\"category_id\":\"9\",\"parts_key\":\"\",\"cost_coin\":\"0\",\"buy_coin\":\"100\",\"buy_dia\":\"0\",\"sort\":\"1\",\"max_size\":\"0\",\"is_show\":\"0\"},"
				+ "\"150\":{\"id\":\"150\",\"item_id\":\"150\",\"category_id\":\"3\",\"parts_key\":\"91\",\"cost_coin\":\"0\",\"buy_coin\":\"0\",\"buy_dia\":\"0\",\"sort\":\"2\",\"max_size\":\"0\",\"is_show\":\"1\",\"part_extra_count\":3}}");
			GameMaster.Instance.ItemList = items;
			Assert.Equal("9", Common.GetItemCategoryID("147"));
			Assert.Equal("3", Common.GetItemCategoryID("150"));
			Assert.Equal("91", Common.GetItemPartsKeyByItemID("150"));
			// Goes from item id 150 to parts key 91 and back to that key's master entry.
			Assert.Equal(3, PartsManager.ItemMasterByPartsKey(Common.GetItemPartsKeyByItemID("150")).PartExtraCount);
			Assert.Equal("3", PartsManager.FindPartsFromCache("91").category);
			// Only item 150 has is_show 1, so ShowableItems yields parts key 91 alone.
			Assert.Equal(new[] { 91 }, PartsManager.ShowableItems().Select(m => m.PartsKey));
		}
	}
}
