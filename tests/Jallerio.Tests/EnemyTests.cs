/*
 * Tests enemy and enemy-projectile behaviour by playing a one-row stage, stepping the engine frame
 * by frame and faking collider touches with Physics2D.Contact. Play builds the stage from a
 * comma-separated list of parts and waits until it has started. All, Collider and Wall find the
 * objects a test acts on, and Slash equips the player's slash and brings it out. Gravity is zeroed
 * for the whole test and put back in Dispose before the base teardown. Player, Body, Run and
 * Started come from the static StageTests and Game helpers, so each test acts on one live stage.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Jallerio.Tests.StageTests;

namespace Jallerio.Tests
{
	/// <summary>
	/// Each test gets a fresh engine, data folder and local server from Game.
	/// </summary>
	public class EnemyTests : Game
	{
		// The stand-in has no ground to stand on: without gravity everyone stays at the height the stage puts them.
		public EnemyTests() { Physics2D.gravity = Vector2.zero; }

		public override void Dispose()
		{
			// Puts the usual downward gravity back, so a later test class doesn't inherit the zero
			// set in the constructor.
			Physics2D.gravity = new Vector2(0f, -9.81f);
			base.Dispose();
		}

		/// <summary>A stage whose parts (enemies named by their class) stand on a floor of blocks from x = 0, the player starting at x = 2; played up to its start.</summary>
		static void Play(string parts)
		{
			// Builds one floor block for each part, so the floor is exactly as wide as the parts
			// row; "0,0,WallkingSmallEnemy" gives "1,1,1".
			string floor = string.Join(",", Enumerable.Repeat("1", parts.Split(',').Length));
			// The two stage rows are joined by an escaped newline inside the JSON string: parts on
			// top, the floor below them. The player starts at x = 2, y = 3.
			StageTests.Play(GameMode.PlayUser, world: "{\"id\":\"101\",\"name\":\"World\",\"StageDatas\":[{\"name\":\"1\",\"time\":300,\"start_x\":2,\"start_y\":3,\"data\":\""
				+ parts + "\\n" + floor + "\"}]}");
			Run(Started);
		}

		static T[] All<T>() where T : Component => Object.FindObjectsOfType<T>();
		/// <summary>
		/// With no child name the collider comes from the component's own object; otherwise it
		/// comes from the named child, such as "enemyBody" or "Head".
		/// </summary>
		static Collider2D Collider(Component c, string child = null) => (child == null ? c.transform : c.transform.Find(child)).GetComponent<Collider2D>();
		/// <summary>
		/// The first block of the floor, found by its path under the stage container, serves as the
		/// wall in the contact tests.
		/// </summary>
		static Collider2D Wall => Collider(GameObject.Find("StageContainer/1").transform);

		/// <summary>The slash of a character that slashes, as the attack key brings it out.</summary>
		static Zangeki Slash()
		{
			// The weapon must be granted before the key press, or attacking brings out no slash.
			Player.AttackItemGet(PlayerWeapon.Zangeki);
			Input.Press(KeyCode.LeftControl);
			// The slash appears on a later frame, so frames run until one exists (at most 600).
			Run(() => Object.FindObjectOfType<Zangeki>() != null);
			return Object.FindObjectOfType<Zangeki>();
		}

		[Fact]
		public void AWalkerWalksOnAndTurnsWhereItsBodyMeetsAWall()
		{
			Play("0,0,0,0,0,0,WallkingSmallEnemy");
			var walker = All<WallkingSmallEnemy>().Single();
			float x = walker.transform.position.x;
			Engine.Frames(15);
			// Over 15 frames the walker moves one unit left, checked to one decimal place.
			Assert.Equal(x - 1f, walker.transform.position.x, 1);

			// The wall touches the body collider. The 10 frames let the walker turn before its
			// position is measured again.
			Physics2D.Contact(Wall, Collider(walker, "enemyBody"));
			Engine.Frames(10);
			x = walker.transform.position.x;
			Engine.Frames(15);
			Assert.True(walker.IsFacingRight);
			// After turning it covers the same one unit in 15 frames, now towards larger x.
			Assert.Equal(x + 1f, walker.transform.position.x, 1);
		}

		[Fact]
		public void AGhostFollowsThePlayerOnlyFromBehind()
		{
			// The player starts at x = 2, between the ghost at x = 0 and the one at x = 5.
			Play("TrackingEnemy,0,0,0,0,TrackingEnemy");
			var ghosts = All<TrackingEnemy>().OrderBy(g => g.transform.position.x).ToArray();
			Engine.Frames(30);
			// The ghost behind has moved towards the player and shows at alpha 0.9. The ghost
			// ahead stays put at alpha 0.5, and both remain drawn.
			Assert.True(ghosts[0].transform.position.x > 0.5f);
			Assert.Equal(5f, ghosts[1].transform.position.x, 3);
			Assert.Equal(0.9f, ghosts[0].GetComponentInChildren<SpriteRenderer>().color.a, 3);
			Assert.Equal(0.5f, ghosts[1].GetComponentInChildren<SpriteRenderer>().color.a, 3);
			Assert.All(ghosts, g => Assert.True(g.GetComponentInChildren<SpriteRenderer>().enabled));
		}

		[Fact]
		public void AnArcherInRangeShootsArrowsAtThePlayer()
		{
			Play("0,0,0,0,0,Tobiyumibushi");
			Run(() => All<Arrow>().Any());
			var arrow = All<Arrow>().Single();
			// The shot comes while the archer plays its attacking animation.
			Assert.Equal("Attacking", All<Tobiyumibushi>().Single().ssPartsRoot.NameAnimation);
			float x = arrow.transform.position.x;
			Engine.Frames(5);
			// The arrow flies towards smaller x, where the player stands.
			Assert.True(arrow.transform.position.x < x);
		}

		[Fact]
		public void AThrownFireballBreaksOnAWallAndHurtsThePlayer()
		{
			Play("0,0,0,0,0,0,ThrowingAttackEnemy");
			Run(() => All<FireBall>().Any());
			var fireball = All<FireBall>().Single();
			float x = fireball.transform.position.x;
			Engine.Frame();
			Assert.True(fireball.transform.position.x < x);
			Physics2D.Contact(Wall, Collider(fireball));
			Engine.Frame();
			// A destroyed Unity object compares equal to null through the overloaded ==, so this
			// checks that the fireball was destroyed.
			Assert.True(fireball == null);

			// The first fireball is gone, so frames run until the player is no longer invincible
			// and a new fireball is out.
			Run(() => !Player.IsInvincible && All<FireBall>().Any());
			fireball = All<FireBall>().Single();
			Physics2D.Contact(Collider(fireball), Body);
			Engine.Frame();
			// A single fireball hit leaves the player at 1 HP, and the fireball is destroyed by
			// the same touch.
			Assert.Equal(1, Player.HP);
			Assert.True(fireball == null);
		}

		[Fact]
		public void AFireworkBreaksOnAWall()
		{
			Play("0,0,0,0,0,0,Hanabineko");
			Run(() => All<Fireworks>().Any());
			var firework = All<Fireworks>().Single();
			Physics2D.Contact(Wall, Collider(firework));
			Engine.Frame();
			Assert.True(firework == null);
		}

		[Fact]
		public void AFireCatBreathesForItsAttackTime()
		{
			Play("0,0,0,0,0,0,Kaenneko");
			var cat = All<Kaenneko>().Single();
			Run(() => cat.ssPartsRoot.NameAnimation == "AttackHorizontal");
			float start = Time.time;
			Run(() => cat.ssPartsRoot.NameAnimation != "AttackHorizontal");
			// The attack is timed from its animation starting to its animation ending. Any
			// duration from half to twice attackTime passes, because time only advances in whole
			// frames.
			Assert.InRange(Time.time - start, cat.attackTime / 2, 2 * cat.attackTime);
		}

		[Fact]
		public void AFireBreathingWalkerBreathesForItsAttackTimeLevelWithALevelPlayer()
		{
			Play("0,0,0,0,0,0,Zandorias");
			var walker = All<Zandorias>().Single();
			// The player is placed at x = 2 on the walker's height, so the flame must fly level,
			// within ±0.1 of vertical speed.
			Player.transform.position = new Vector3(2f, walker.transform.position.y, 0f);
			Run(() => All<Flame>().Any());
			float start = Time.time;
			Assert.InRange(All<Flame>().Single().GetComponent<Rigidbody2D>().velocity.y, -0.1f, 0.1f);
			// The attack counts as over once the head object is deactivated.
			Run(() => !walker.head.gameObject.activeSelf);
			Assert.InRange(Time.time - start, walker.attackTime / 2, 2 * walker.attackTime);
		}

		[Fact]
		public void AnExplosionStopsHurtingAtHalfASecondAndShowsToItsEnd()
		{
			Play("0");
			// The stage only needs to be running; the explosion is made straight from its
			// resource.
			var explosion = Object.Instantiate(Resources.Load<GameObject>("Enemies/EnemyExplosion"));
			// A single sprite is enough for the explosion to animate.
			explosion.GetComponent<EnemyExplosion>().sprites = new[] { new Sprite() };
			var damage = explosion.GetComponent<Collider2D>();
			Engine.Frames(20);
			Assert.True(explosion.activeSelf);
			// After 20 frames it still shows, but its damage collider is already off. By 35 frames
			// the whole object is destroyed.
			Assert.False(damage.enabled);
			Engine.Frames(15);
			Assert.True(explosion == null);
		}

		[Fact]
		public void ADivingBossGoesUnderAndComesBackAndBeatingItEndsTheStage()
		{
			Play("0,0,0,0,0,BossDive");
			var boss = All<BossDive>().Single();
			// The current animation name stands for the boss's phase.
			string Phase() => boss.ssPartsRoot.NameAnimation;
			Run(() => Phase() == "Entry");
			Run(() => Phase() == "Dive");
			Run(() => Phase() == "standby");
			// While the boss waits under ("standby") all its colliders are off; they come back on
			// when it enters again.
			Assert.All(boss.collider, c => Assert.False(c.enabled));
			Run(() => Phase() == "Entry");
			Assert.All(boss.collider, c => Assert.True(c.enabled));

			// The slash kills at once, with no frame in between. The kill is tallied under the
			// class name, and the stage then moves on to the WorldClear scene.
			Physics2D.Contact(Collider(Slash()), Collider(boss, "enemyBody"));
			Assert.True(boss.IsDead());
			Assert.Equal(1, GameManager.GetKillerEnemyDatas()["BossDive"]);
			Run(() => Application.loadedLevelName == "WorldClear");
		}

		[Fact]
		public void TouchingAnEnemyCostsHPWhileStompingOrSlashingOneKillsItAndIsCounted()
		{
			// Walkers stand at x = 3, 5 and 6, and the player starts at x = 2.
			Play("0,0,0,WallkingSmallEnemy,0,WallkingSmallEnemy,WallkingSmallEnemy");
			var walkers = All<WallkingSmallEnemy>();
			// The player's starting invincibility must run out first, or the touch would cost no
			// HP.
			Run(() => !Player.IsInvincible);
			Physics2D.Contact(Collider(Slash()), Collider(walkers[0], "enemyBody"));
			Assert.True(walkers[0].IsDead());

			Physics2D.Contact(Collider(walkers[1]), Body);
			Engine.Frame();
			Assert.Equal(1, Player.HP);

			// A stomp is the player's foot collider meeting the walker's "Head" child. The walker
			// is destroyed after one frame.
			Physics2D.Contact(Collider(walkers[2], "Head"), Player.playerBody.footCollider);
			Engine.Frame();
			Assert.True(walkers[2] == null);
			// The slashed walker and the stomped one are counted; the walker that only touched the
			// player is not.
			Assert.Equal(2, GameManager.GetKillerEnemyDatas()["WallkingSmallEnemy"]);
		}
	}
}
