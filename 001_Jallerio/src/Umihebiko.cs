/*
 * Drives a ground enemy that, whenever canJump allows, chooses between a jump and a strike aimed
 * at the player. StatusUpdate makes the choice. Near the GoalCaburin object it only strikes.
 * Elsewhere it jumps when the player is close or to its right, and otherwise strikes if the player
 * is within attackDistance. A jump runs JumpCharging, then the Jumping coroutine, which sets
 * canJump again after its wait. A strike plays "charge", after which chargeEnd and waitAttackAnime
 * show and aim attackObject, and attackAnimationEnd hides it. DamageDelegate pauses all of this
 * for 1.5 seconds through isDamaged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Umihebiko : WallkingSmallEnemy
{
	//
	//
	//	Public Fields
	//
	//
	public bool vMove;

	public float jumpForce;

	public float jumpIntervalTime = 2;

	public float randomJumpMultiplyValue = 4;

	public float randomJumpMultiplyForceMin = 1;

	public float randomJumpMultiplyForceMax = 4;

	public float randomJumpIntarvalMin = 1;

	public float randomJumpIntarvalMax = 4;

	public bool jumpCharge = true;
	public SsAnimation jump_anime;
	public SsAnimation jumpCharge_anime;
	public bool isRandomJumpMultiplyForce;
	public bool isRandomJumpIntarval;
	public bool isWalk;

	public Script_SpriteStudio_Root attackObject;

	public Transform spawnPosition;

	//
	//
	//	Protected Fields
	//
	//
	protected bool isJumping;
	/// <summary>
	/// Set when a strike begins and cleared only by attackAnimationEnd; while set, no new strike
	/// starts and a jump starts only when the player is to the right.
	/// </summary>
	bool isAttacking;
	protected float randomTimeIntarvalTimer = 0;
	protected float randomTimer;
	public float attackDistance = 5;
	public float jumpDistance = 2;
	public float attackInterval = 2;
	public bool canAttack = true;
	/// <summary>
	/// Starts at 100 so the first strike is not held back by attackInterval; each live frame adds
	/// its delta time, and a new strike resets it to 0.
	/// </summary>
	float lastAttackTime = 100;
	protected bool canJump = true;

	public float waitATtackTime = 1;

	public float offset = 135;
	/// <summary>
	/// While set, StatusUpdate returns before any ground, jump or strike logic and Reversal does
	/// nothing.
	/// </summary>
	bool isDamaged;

	//
	//
	//	Private Fields
	//
	//

	//
	//
	//	UnityMethods
	//
	//
	protected override void Start ()
	{
		base.Start ();

		goal = GameObject.Find ("GoalCaburin");

		damageDelegate = DamageDelegate;

	}

	private Script_SpriteStudio_ManagerDraw drawView;
	GameObject goal;

	protected override bool StatusUpdate ()
	{
		// The sleeping sound plays only once, guarded by isPlayedSleeping.
		if (!isPlayedSleeping && IsSleepingCharactor) {
			isPlayedSleeping = true;

			//音
			SoundManager.PlaySE ("EnemySleeping001");
		}
		if (isDead != true) {
			lastAttackTime += Time.deltaTime;
			DeadCheck ();
			if (IsSleepingCharactor && isSleep) {
				gameObject.GetComponent<Rigidbody2D> ().velocity = new Vector2 (
					0,
					gameObject.GetComponent<Rigidbody2D> ().velocity.y
				);
				if (isAwaking != true) {
					float distance;
					bool isSitu = CommonLib.InDistance (
						              playerObj.transform.position,
						              gameObject.transform.position,
						              SleepAwakeDistance,
						              out distance
					              );
					if (isSitu) {
						//音
						SoundManager.PlaySE ("EnemyAwake001");
						isAwaking = true;
					}
				}
			} else {
				if (isDamaged) {
					return true;
				}
				if (enemyGround.OnGround ()) {
					// Landing from a jump: the horizontal speed kept in the air is zeroed, and the
					// gravity forced to 1 during the fall is restored from saveGravity.
					if (isJumping && isFalling) {
						gameObject.GetComponent<Rigidbody2D> ().velocity = new Vector2 (
							0,
							gameObject.GetComponent<Rigidbody2D> ().velocity.y
						);
						isJumping = false;
						if (jumpCharge_anime != null) {
							GetComponent<Rigidbody2D> ().gravityScale = saveGravity;
						}
					}
					isFalling = false;

					if (canJump) {
						float distance;
						bool isVicinity = CommonLib.InDistance (
							                  playerObj.transform.position,
							                  gameObject.transform.position,
							                  jumpDistance,
							                  out distance
						                  );
						// The goal uses three times the jump radius; with jumpDistance 2, anything
						// within 6 units of GoalCaburin counts as near.
						bool isGrearVicinity = CommonLib.InDistance (
							                       goal.transform.position,
							                       gameObject.transform.position,
							                       jumpDistance * 3,
							                       out distance
						                       );

						// Near the goal no jump is started; a strike starts only once
						// attackInterval has passed and the player is within attackDistance.
						if (isGrearVicinity) {
							if (lastAttackTime >= attackInterval) {
								if (isAttacking != true) {
									isVicinity = CommonLib.InDistance (
										playerObj.transform.position,
										gameObject.transform.position,
										attackDistance,
										out distance
									);
									if (isVicinity) {
										isAttacking = true;
										lastAttackTime = 0;
										ChangeAnime ("charge", 1, false);
										ssPartsRoot.FunctionPlayEnd = chargeEnd;
										SoundManager.PlaySE ("EnemyAttack013");
									}
								}
							}
						} else {
							// && binds tighter than ||, so this jumps either when not attacking
							// with the player within jumpDistance, or whenever the player's x is
							// greater than its own.
							if (isAttacking != true && isVicinity || transform.position.x < playerObj.transform.position.x) {
								canJump = false;


								JumpCharging ();
							} else {
								if (lastAttackTime >= attackInterval) {
									if (isAttacking != true) {
										isVicinity = CommonLib.InDistance (
											playerObj.transform.position,
											gameObject.transform.position,
											attackDistance,
											out distance
										);
										if (isVicinity) {
											isAttacking = true;
											lastAttackTime = 0;
											SoundManager.PlaySE ("EnemyAttack013");
											ChangeAnime ("charge", 1, false);
											ssPartsRoot.FunctionPlayEnd = chargeEnd;
										}
									}
								}
							}
						}
					}
				} else {
					// Only the downward half of a jump counts as falling; with a charge animation,
					// gravity is set to 1 here and restored on landing.
					if (GetComponent<Rigidbody2D> ().velocity.y < 0) {
						isFalling = true;

						if (isJumping && jumpCharge_anime != null) {
							GetComponent<Rigidbody2D> ().gravityScale = 1;
						}
					}
				}

			}
			return true;
		} else {
			return false;
		}

	}

	protected override void MoveHorizonal ()
	{
		if (isWalk) {
			base.MoveHorizonal ();
		}
	}

	protected override void MoveVertical ()
	{
		// Unless vMove is set, any upward speed is cut to zero while downward speed is kept.
		if (vMove != true) {
			if (GetComponent<Rigidbody2D> ().velocity.y > 0) {
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 0);
			}
		}
	}

	/// <summary>
	/// Stops both strike sounds that may still be playing, then plays the closing one.
	/// </summary>
	protected override void Death ()
	{
		base.Death ();

		SoundManager.StopSE ("EnemyAttack013");
		SoundManager.StopSE ("EnemyAttack013_2");
		SoundManager.PlaySE ("EnemyAttack013_3");
	}


	/// <summary>
	/// Keeps the base idle animation choice from running, so animations here change only through
	/// this class's ChangeAnime calls.
	/// </summary>
	protected override void _Animation_Idling ()
	{
		return;
	}

	protected override void Reversal ()
	{
		if (isDamaged) {
			return;
		}
		base.Reversal ();
	}

	protected bool _Animation_JumpFinished (GameObject ObjectControl)
	{
		return true;
	}

	protected virtual IEnumerator Jumping ()
	{
		isJumping = true;
		float velocityX = GetComponent<Rigidbody2D> ().velocity.x;

		// A non-walking enemy with hMove jumps with x speed 2 * moveSpeed, positive whichever way
		// it faces; moveSpeed 1.5 gives 3.
		if ((!isWalk) && hMove) {

			velocityX = -2 * moveSpeed * -1;
		}

		float force = jumpForce;

		if (isRandomJumpMultiplyForce) {
			// The float draw is floored: with min 1 and max 4, a draw of 2.7 becomes 2 and adds 2
			// * 4 = 8 to jumpForce.
			float randomMult = Mathf.Floor (
				                   Random.Range (randomJumpMultiplyForceMin, randomJumpMultiplyForceMax)
			                   );
			force += randomMult * randomJumpMultiplyValue;
		}

		GetComponent<Rigidbody2D> ().velocity = new Vector2 (
				velocityX,
				force
		);

		if (isRandomJumpIntarval) {
			// The interval waited since the last jump is added, so a new random interval is drawn
			// once the last one has been waited out.
			randomTimer += jumpIntervalTime;
			// With the defaults, the first jump makes randomTimer 2, and 0 <= 2 draws a value such
			// as 3 that becomes both the wait and the threshold; the next jump adds 3, reaches it
			// and draws again.
			if (randomTimeIntarvalTimer <= randomTimer) {
				jumpIntervalTime = randomTimeIntarvalTimer = Random.Range (randomJumpIntarvalMin, randomJumpIntarvalMax);
				randomTimer = 0;
			}
		}

		// The wait is measured from takeoff, so it also sets the spacing between jumps.
		yield return new WaitForSeconds (jumpIntervalTime);

		canJump = true;
	}

	protected virtual void JumpCharging ()
	{
		if (jumpCharge) {
			// With a charge animation, idle updates stop and the playing animation runs once
			// more; its end starts the jump through JumpChargeEnd.
			animationUpdate = null;
			ssPartsRoot.TimesPlay = 1;
			ssPartsRoot.FunctionPlayEnd = JumpChargeEnd;
		} else {
			SoundManager.PlaySE ("EnemyJump");

			ChangeAnime ("moving", 1, false);

			StartCoroutine (Jumping ());
		}
	}

	public bool JumpChargeEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		// Once dead, no jump starts, so canJump stays false.
		if (!isDead) {
			SoundManager.PlaySE ("EnemyJump");

			StartCoroutine (Jumping ());

		}

		return true;
	}

	public bool attackEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		if (!isDead) {
			StartCoroutine (waitAttackAnime ());
		}
		return true;
	}

	public bool chargeEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		// At the end of "charge", switches to "attack" and starts the timed launch of
		// attackObject.
		if (!isDead) {
			ChangeAnime ("attack", 0, false);

			StartCoroutine (waitAttackAnime ());
		}

		return true;
	}

	IEnumerator waitAttackAnime ()
	{
		yield return new WaitForSeconds (waitATtackTime);

		// BGView's draw manager is looked up on the first launch and cached in drawView.
		if (drawView == null) {
			drawView = GameObject.Find ("BGView").GetComponent<Script_SpriteStudio_ManagerDraw> ();
		}
		attackObject.InstanceManagerDraw = drawView;

		attackObject.gameObject.transform.gameObject.SetActive (true);
		attackObject.FunctionPlayEnd = attackAnimationEnd;

		attackObject.transform.position = spawnPosition.position;

		// Aims 0.5 units below the player: a player at spawn + (3, 0.5) gives dir (3, 0), an Atan2
		// of 0 and, with offset 135, a rotation of 135 degrees.
		Vector3 dir = (
			playerObj.transform.position -
			attackObject.transform.position - new Vector3 (0, 0.5f)
		);
		float angle = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg + offset;
		// Slerp with t = 1 returns the target rotation, so the rotation is simply set.
		attackObject.transform.rotation = Quaternion.Slerp (
			attackObject.transform.rotation,
			Quaternion.AngleAxis (angle, Vector3.forward),
			1f
		);

		SoundManager.PlaySE ("EnemyAttack013_2");
			

		attackObject.AnimationPlay (
			attackObject.IndexGetAnimation ("Snack_Short"),
			1,
			-1,
			0.0f,
			Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
		);

	}

	/// <summary>
	/// Ends a strike: hides attackObject and clears the flags so StatusUpdate can choose again.
	/// </summary>
	public bool attackAnimationEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		attackObject.gameObject.transform.gameObject.SetActive (false);

		ChangeAnime ("moving");

		canJump = true;
		isAttacking = false;
		return true;
	}

	/// <summary>
	/// Horizontal speed stops on every hit, even during the pause, but the animation and timer
	/// start only on the first.
	/// </summary>
	public void DamageDelegate ()
	{
		gameObject.GetComponent<Rigidbody2D> ().velocity = new Vector2 (
			0,
			gameObject.GetComponent<Rigidbody2D> ().velocity.y
		);
		if (isDamaged) {
			return;
		}

		isDamaged = true;
		ChangeAnime ("damage", 1, true);
		// Clearing the end callback drops any pending chargeEnd or JumpChargeEnd, so an
		// interrupted charge does not fire after the hit.
		ssPartsRoot.FunctionPlayEnd = null;
		StartCoroutine (damageEnd (1.5f));
	}

	IEnumerator damageEnd (float time)
	{
		yield return new WaitForSeconds (time);

		ssPartsRoot.FunctionPlayEnd = null;
		isDamaged = false;

		ChangeAnime ("wait");
	}

	/// <summary>
	/// Callback-shaped counterpart of the reset that damageEnd performs after its wait.
	/// </summary>
	public bool DamageEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		ssPartsRoot.FunctionPlayEnd = null;
		isDamaged = false;

		ChangeAnime ("wait");
		return true;
	}
}
