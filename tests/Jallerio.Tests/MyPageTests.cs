using System;
using System.Linq;
using Jallerio.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Jallerio.Tests
{
	public class MyPageTests : Game
	{
		public MyPageTests()
		{
			Program.Start();
			Engine.Frames(70);
		}

		[Fact]
		public void StaminaBelowTheMaximumRefillsOnePerPeriodAndTheCountdownSaysHowLong()
		{
			var gm = GameMaster.Instance;
			var header = GameMaster.Header;
			gm.Stamina = 3;
			gm.StaminaLastRecover = DateTime.Now.AddSeconds(-1200);
			Engine.Frames(31);
			Assert.Equal(3, gm.Stamina);
			Assert.InRange(gm.RecoverTime, 590, 600);
			Assert.Equal(GameManager.ExchangeTimeScore(gm.RecoverTime, false), header.lblTime.text);
			Assert.True(header.NextRecoverGameObject.activeSelf);

			// two periods behind: one point a tick, each moving the last recovery on by one period
			var last = DateTime.Now.AddSeconds(-3601);
			gm.StaminaLastRecover = last;
			Engine.Frames(30);
			Assert.Equal(4, gm.Stamina);
			Engine.Frames(30);
			Assert.Equal(5, gm.Stamina);
			Assert.Equal(last.AddSeconds(3600), gm.StaminaLastRecover);
			Assert.Equal(5, header.staminaUI.activeIconGrid.Cast<Transform>().Count(t => t.gameObject.activeSelf));
			Assert.Equal(1, header.staminaUI.inactiveIconGrid.Cast<Transform>().Count(t => t.gameObject.activeSelf));

			gm.StaminaLastRecover = DateTime.Now.AddSeconds(-1801);
			Engine.Frames(60);
			Assert.Equal(Utilities.Jallerio.Config.MaxStamina, gm.Stamina);
			Assert.Equal("", header.lblTime.text);
			Assert.False(header.NextRecoverGameObject.activeSelf);
		}
	}
}
