using System;
using System.Threading;
using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class SoundAdsTests : Game
	{
		/// <summary>The start, then frames until Remote Config has set its defaults (its SDK answers off the main thread).</summary>
		static void StartGame()
		{
			Program.Start();
			for (int i = 0; i < 200 && RemoteConfig.VideoKanbanKaburinAdsPerCooldown() == 0; i++)
			{
				Engine.Frame();
				Thread.Sleep(5);
			}
		}

		[Fact]
		public void PlayBGMPlaysTheClipOfTheLogicalNameAndFadesOverToAnother()
		{
			Program.Start();
			SoundManager.Loading(true);
			var bgm = GameObject.Find("GameMaster").GetComponents<AudioSource>()[0];

			SoundManager.PlayBGM("Home");
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm_out_002", bgm.clip.name);

			SoundManager.PlayBGM("Menu");
			SoundManager.PlayBGM("boss");
			Engine.Frames(5);
			Assert.Equal("bgm_out_002", bgm.clip.name);

			SoundManager.PlayBGM("Title");
			Engine.Frames(5);
			Assert.Equal("bgm_out_002", bgm.clip.name);
			Engine.Frames(30);
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm_out_001", bgm.clip.name);
		}
	
		[Fact]
		public void TheVideoCooldownRefusesAViewPastItsCountUntilItsTimePasses()
		{
			StartGame();
			VideoAdCooldownTimer Timer() => new VideoAdCooldownTimer("videocd_kanbankaburin_count", "videocd_kanbanKaburin_time",
				TimeSpan.FromMinutes(RemoteConfig.VideoKanbanKaburinCooldownMinutes()), RemoteConfig.VideoKanbanKaburinAdsPerCooldown());
			var timer = Timer();
			for (int i = 0; i < 4; i++) timer.OnWatched();
			Engine.Frames(3);
			Assert.False(timer.CanWatch);
			Assert.Equal(0, timer.AvailableCount);
			timer.Dispose();

			PlayerPrefsEx.SetNullableDateTime("videocd_kanbanKaburin_time", DateTime.UtcNow.AddMinutes(-59));
			timer = Timer();
			Engine.Frames(3);
			Assert.False(timer.CanWatch);
			timer.Dispose();

			PlayerPrefsEx.SetNullableDateTime("videocd_kanbanKaburin_time", DateTime.UtcNow.AddMinutes(-61));
			timer = Timer();
			Engine.Frames(3);
			Assert.Equal(3, timer.AvailableCount);
			Assert.True(timer.LastTime > DateTime.UtcNow.AddMinutes(-2));
			timer.Dispose();
		}
	}
}
