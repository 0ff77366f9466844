/*
 * Starts the program with a stored non-provisional save and follows it through the Splash scene,
 * where the frame rate, vsync, time scale and login state are checked, on to MyPage.
 */
using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class StartTests : Game
	{
		[Fact]
		public void StartLoadsTheSaveAndGoesThroughSplashToMyPageKeepingGameMasterAndDefaultUI()
		{
			PlayerPrefs.SetString("SaveData", "{\"isProvisional\":false,\"device_id\":\"device-1\"}");
			Program.Start();
			// These are taken before any frame runs, so the identity checks after the scene loads
			// show that both objects outlive the loads and are not recreated.
			var gameMaster = GameObject.Find("GameMaster");
			var defaultUI = GameObject.Find("DefaultUI");

			Engine.Frames(20);
			Assert.Equal("Splash", Application.loadedLevelName);
			Assert.Equal(30, Application.targetFrameRate);
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(-1, GameMaster.IsDebugConnectMode);
			Assert.True(GameMaster.Instance.NewAPI);
			Assert.True(GameMaster.IsRegistedUser());

			Engine.Frames(40);
			Assert.Equal("MyPage", Application.loadedLevelName);
			Assert.Equal("Splash", GameMaster.Instance.fromSceneName);
			Assert.True(gameMaster == GameObject.Find("GameMaster"));
			Assert.True(defaultUI == GameObject.Find("DefaultUI"));
			Assert.Null(GameObject.Find("initLogic"));
		}
	}
}
