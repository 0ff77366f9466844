using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class SoundAdsTests : Game
	{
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
	}
}
