/*
 * Tests stage gimmicks on one shared stage, World, loaded through StageTests.Play. Parts are found
 * by their path under StageContainer, and Physics2D.Contact stands in for the player's foot or
 * body touching them. Some tests put an extra part into the top row with World.Replace. The number
 * of frames run between a contact and an assert is the timing each test checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Jallerio.Tests.StageTests;

namespace Jallerio.Tests
{
	/// <summary>
	/// Inherits from Game a fresh engine, data folder and local server for each test.
	/// </summary>
	public class GimmickTests : Game
	{
		// One stage: a coin, then the gimmicks in a row above the ground (part keys naming their class; the
		// one-sided block's part is OneSide), the goal, then an extruded bar.
		const string World = "{\"id\":\"101\",\"name\":\"World\",\"StageDatas\":[{\"name\":\"1\",\"time\":300,\"start_x\":1,\"start_y\":2,\"data\":\""
			+ "8,0,0,0,0,0,0,0,0\\n0,JumpBlock,MoveBlock,LittleFallBlock,OneSide,ChangeCoinGimmick,ChangeCoinBlock,ChangeCoinBlock,9,ExtrudedBar\\n1,1,1,1,1,1,1,1,1\"}]}";

		/// <summary>
		/// Nested paths such as "MoveBlock/Top" reach a part's children. Once a part is destroyed,
		/// Find returns null for its path.
		/// </summary>
		static GameObject Part(string path) => GameObject.Find("StageContainer/" + path);
		static Collider2D Foot => StageTests.Player.playerBody.footCollider;

		/// <summary>
		/// Passing off = true ends the contact instead of starting it.
		/// </summary>
		static void StepOn(string path, bool off = false) => Physics2D.Contact(Foot, Part(path).GetComponent<Collider2D>(), off);

		[Fact]
		public void AJumpBlockLaunchesThePlayerUpwardWhenSteppedOn()
		{
			StageTests.Play(GameMode.PlayUser, world: World);
			var rigid = StageTests.Player.rigid;
			// Before the step, the player has no upward speed.
			Assert.True(rigid.velocity.y <= 0f);
			StepOn("JumpBlock");
			// Within 60 frames the upward speed passes 5, and the block plays its "Tach"
			// animation.
			Run(() => rigid.velocity.y > 5f, 60);
			Assert.Equal("Tach", Part("JumpBlock").GetComponent<JumpBlock>().ssPartsRoot.NameAnimation);
		}

		[Fact]
		public void ASidewaysSpringSquashesForAPlayerAtItsSideButNotForOneStandingOnIt()
		{
			// "8,0," occurs only at the start of the top row, so the replace puts the spring at x
			// = 1, right after the coin.
			StageTests.Play(GameMode.PlayUser, world: World.Replace("8,0,", "8,JumpBlockX,"));
			var spring = Part("JumpBlockX").transform;
			var player = StageTests.Player;
			player.transform.position = spring.position + Vector3.up;
			player.rigid.velocity = Vector2.zero;
			// Standing on top only touches the spring's trigger collider, so five frames later its
			// width scale is still 1.
			Physics2D.Contact(Foot, spring.GetComponents<Collider2D>().Single(c => c.isTrigger));
			Engine.Frames(5);
			Assert.Equal(1f, spring.localScale.x);

			// Moved one unit left and one unit down, the player is at the spring's side, and
			// within two frames the spring squashes sideways.
			player.transform.position = spring.position + new Vector3(-1f, -1f);
			Engine.Frames(2);
			Assert.True(spring.localScale.x < 1f);
		}

		[Fact]
		public void AMovingBlockCarriesThePlayerWhileStoodOn()
		{
			StageTests.Play(GameMode.PlayUser, world: World);
			var block = Part("MoveBlock").GetComponent<MoveBlock>();
			// In play mode the body sprite shows, the editor sprite is hidden and the collider is
			// solid.
			Assert.False(block.editorSprite.activeSelf || !block.bodySprite.activeSelf || block.GetComponent<Collider2D>().isTrigger);
			// The type is set to LeftToRight, so the block moves along x.
			block.type = MoveBlock.Type.LeftToRight;
			var player = StageTests.Player.transform;
			StepOn("MoveBlock/Top");
			float blockX = block.transform.position.x, playerX = player.position.x;
			Engine.Frames(15);
			Assert.Same(block.transform, player.parent);
			Assert.NotEqual(blockX, block.transform.position.x);
			// The block carries the player by becoming its parent, so both move the same distance,
			// equal to three decimal places.
			Assert.Equal(block.transform.position.x - blockX, player.position.x - playerX, 3);

			StepOn("MoveBlock/Top", off: true);
			playerX = player.position.x;
			Engine.Frames(15);
			Assert.Null(player.parent);
			// Stepping off clears the parent, and the player no longer moves with the block.
			Assert.Equal(playerX, player.position.x, 3);
		}

		[Fact]
		public void ALittleFallBlockSinksOnlyWhileStoodOnAfterAShortWhile()
		{
			StageTests.Play(GameMode.PlayUser, world: World);
			var block = Part("LittleFallBlock").transform;
			StepOn("LittleFallBlock/Top");
			Engine.Frames(5);
			// After 5 frames the block still sits at its row height of 1. After 35 frames it is
			// below 0.
			Assert.Equal(1f, block.position.y);
			Engine.Frames(30);
			Assert.True(block.position.y < 0f);

			StepOn("LittleFallBlock/Top", off: true);
			float y = block.position.y;
			Engine.Frames(30);
			// Once the player steps off, the block stops sinking where it is.
			Assert.Equal(y, block.position.y);
		}

		[Fact]
		public void AOneSidedBlockClosesOnceWhenPassed()
		{
			StageTests.Play(GameMode.PlayUser, world: World);
			var part = Part("OneSide").transform;
			var block = Part("OneSide/OneSideBlock").GetComponent<Collider2D>();
			// The one-sided block starts as a trigger, so it can be passed.
			Assert.True(block.isTrigger);
			Physics2D.Contact(Body, block);
			Engine.Frame();
			Assert.Equal("Close", block.GetComponent<OneSideBlock>().ssPartsRoot.NameAnimation);
			// After the contact it plays "Close", and within 90 frames the part comes down to y =
			// 0.
			Run(() => part.position.y == 0f, 90);

			// Leaving and entering again must not move the part a second time.
			Physics2D.Contact(Body, block, true);
			Physics2D.Contact(Body, block);
			Engine.Frames(90);
			Assert.Equal(0f, part.position.y);
		}

		[Fact]
		public void ChangeCoinGimmickTurnsTheCoinBlocksIntoCoins()
		{
			StageTests.Play(GameMode.PlayUser, world: World);
			Physics2D.Contact(Body, Part("ChangeCoinGimmick").GetComponent<Collider2D>());
			Engine.Frames(20);
			Assert.Empty(Object.FindObjectsOfType<ChangeCoinBlock>());
			Assert.Null(Part("ChangeCoinGimmick"));
			var coins = Object.FindObjectsOfType<Coin>().Where(c => c.transform.position.y == 1f).ToList();
			// The two coin blocks at x = 6 and 7 become coins at height 1, and the gimmick itself
			// is destroyed.
			Assert.Equal(new[] { 6f, 7f }, coins.Select(c => c.transform.position.x).OrderBy(x => x));

			// a coin that was a block is no coin of the stage's own: taking it leaves the stage's coins to come back on a retry
			Physics2D.Contact(Body, coins[0].GetComponent<Collider2D>());
			// Taking one of those coins counts one coin for the stage, while StageCoinList stays
			// at a single 0.
			Assert.Equal(1, GameManager.StageGetCoin());
			Assert.Equal(new[] { 0 }, GameManager.InstanceReference.StageCoinList);
		}

		[Fact]
		public void AnExtrudedBarSlidesAwayFromThePlayerPressingItsBar()
		{
			StageTests.Play(GameMode.PlayUser, world: World);
			var bar = Part("ExtrudedBar").GetComponent<ExtrudedBar>().moveObject.transform;
			Physics2D.Contact(Body, bar.GetComponent<Collider2D>());
			Engine.Frames(10);
			// The sliding piece is moveObject. Pushed from its column at x = 9, it slides to
			// larger x.
			Assert.True(bar.position.x > 9f);
		}

		[Fact]
		public void TheDrunkCameraTwirlsTheViewForItsTimeOnly()
		{
			StageTests.Play(GameMode.PlayUser, world: World.Replace("8,0,", "8,DrunkCamera,"));
			Physics2D.Contact(Body, Part("DrunkCamera").GetComponent<Collider2D>());
			var twirl = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Twirl>();
			Assert.True(twirl.enabled);
			Engine.Frames(155);
			// The twirl is switched on by the contact itself and is off again 155 frames later.
			Assert.False(twirl.enabled);
		}

		[Fact]
		public void ABurnerLauncherFiresForItsFiringTimeOnly()
		{
			StageTests.Play(GameMode.PlayUser, world: World.Replace("8,0,", "8,LaunchBlock,"));
			var launcher = Part("LaunchBlock").GetComponent<LaunchBlock>();
			launcher.launch = LaunchBlock.LaunchType.Burner;
			launcher.launchWait = 1f;
			// The distance is raised so the launcher stays active wherever the falling player ends
			// up.
			launcher.enableDistance = 1000f; // the player falls through the stand-in's floor
			launcher.launchPref.AddComponent<ParticleSystem>();
			// The copy is made from the reconfigured launcher. Its last child is taken as the
			// flame.
			var flame = Object.Instantiate(launcher.gameObject).transform.Cast<Transform>().Last().gameObject;
			Run(() => flame.activeSelf, 90);
			Engine.Frames(35);
			// The flame comes on within 90 frames and is off again 35 frames later.
			Assert.False(flame.activeSelf);
		}

		[Fact]
		public void AWakeUpSoundWithAnAnimationNamePlaysWhenThatAnimationStarts()
		{
			StageTests.Play(GameMode.PlayUser, world: World.Replace("8,0,", "8,WakeUpAnimator,"));
			var animator = Part("WakeUpAnimator").GetComponent<Decorations.WakeUpAnimator>();
			animator.root.IndexGetAnimation("Wake");
			// "Open" is registered as one of the animator's wake-up animations, which is the name
			// the sound waits for.
			animator.wakeUpAnimations.Add(animator.root.IndexGetAnimation("Open"));
			var sound = animator.gameObject.AddComponent<Decorations.WakeUpSound>();
			sound.animator = animator;
			sound.sound = "Gimmick049";
			sound.animationName = "Open";
			Engine.Frame();
			Physics2D.Contact(Body, animator.collider);
			// The sound counts as playing when any AudioSource on GameMaster plays a clip named
			// se_gim049_01.
			System.Func<bool> playing = () => GameObject.Find("GameMaster").GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip.name == "se_gim049_01");
			Engine.Frames(5);
			// The sound is not playing 5 frames after the contact, and it starts within 40 more.
			Assert.False(playing());
			Run(playing, 40);
		}

		[Fact]
		public void InEditModeGimmicksShowTheirEditorSpriteAndOnlyTrigger()
		{
			StageTests.Play(GameMode.PlayEdit, world: World);
			var block = Part("MoveBlock").GetComponent<MoveBlock>();
			Assert.True(block.editorSprite.activeSelf && !block.bodySprite.activeSelf);
			// In edit mode every collider of the block, children included, is a trigger.
			Assert.All(block.GetComponentsInChildren<Collider2D>(), c => Assert.True(c.isTrigger));
		}
	}
}
