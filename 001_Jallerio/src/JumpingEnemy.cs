/*
 * Drives a ground enemy that sleeps until the player comes near and then hops in a loop.
 * StatusUpdate detects landing and, when canJump allows, calls JumpCharging, which either plays a
 * charge animation whose end callback JumpChargeEnd starts the Jumping coroutine, or starts that
 * coroutine directly. Jumping sets the launch velocity, waits the jump interval and only then sets
 * canJump again, so a new jump needs both ground contact and the elapsed interval. isJumping and
 * isFalling are shared across these steps to restore gravity on landing and to block turning in
 * the air.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ジャンプするノーマル敵
/// </summary>
public class JumpingEnemy : WallkingSmallEnemy {

	/// <summary>
	/// When false, MoveVertical clears any upward velocity whenever it runs, including the one
	/// Jumping sets.
	/// </summary>
	public bool vMove;                  // 垂直移動
	public float jumpForce;             // ジャンプ力
	public float jumpIntervalTime = 2f; // ジャンプ時間

	public float randomJumpMultiplyValue = 4f;
	public float randomJumpMultiplyForceMin = 1;
	public float randomJumpMultiplyForceMax = 4;
	public float randomJumpIntarvalMin = 1;
	public float randomJumpIntarvalMax = 4;
	public SsAnimation jump_anime;
	public SsAnimation jumpCharge_anime;
	public bool jumpCharge = true;
	public bool isRandomJumpMultiplyForce;
	public bool isRandomJumpIntarval;

	/// <summary>
	/// Cleared when a jump starts from the ground and set again only at the end of Jumping, after
	/// the wait.
	/// </summary>
	protected bool canJump = true;
	public bool isWalk;
	protected bool isJumping;

	// だんだん使われる値
	protected float randomTimeIntarvalTimer = 0;
	protected float randomTimer = 0;
	private bool isChanging = false; // 起きている最中かどうか

	public string jumpAnime = "jump";
	public string jumpChargeAnime = "jumpCharge";
	public string waitAnime = "wait";

	protected override bool StatusUpdate() {

		// 寝たときのSE
		if (!isPlayedSleeping && IsSleepingCharactor) {
			isPlayedSleeping = true;
			SoundManager.PlaySE("EnemySleeping001");
		}

		if (!isDead) {
			DeadCheck();
			if (IsSleepingCharactor && isSleep) {
				// Only x is zeroed, so a sleeping enemy can't slide but still falls under gravity.
				gameObject.GetComponent<Rigidbody2D> ().velocity = new Vector2(0, gameObject.GetComponent<Rigidbody2D>().velocity.y);

				if (!isAwaking) {
					float angle;
					if (CommonLib.InDistance (playerObj.transform.position, gameObject.transform.position, SleepAwakeDistance, out angle)) {
						SoundManager.PlaySE("EnemyAwake001");
						isAwaking = true;
					} else if (isForceUpdateSleepingAnime) {
						ChangeAnime (sleepingAnime, 0, true);

					}
				}




			} else {
				// Get、マリオの落ちてくる速度の再現
				if (enemyGround.OnGround ()) {
					// Landing counts only after the enemy has been seen moving down, so grounded
					// frames right after take-off don't end the jump; with a charge, gravity goes
					// back to saveGravity, undoing the 1 set while falling.
					if (isJumping && isFalling) {
						isJumping = false;
						if (jumpCharge)
							GetComponent<Rigidbody2D> ().gravityScale = saveGravity;
						
					}
					isFalling = false;

					if (canJump) {
						canJump = false;
						JumpCharging ();
					}
				} else if (GetComponent<Rigidbody2D> ().velocity.y < 0) {
					isFalling = true;
					if (isJumping) if (jumpCharge) 
						GetComponent<Rigidbody2D> ().gravityScale = 1f; // ちゃんと自由落下させるために１
				}


				if (hMove && !isWalk) {
					bool isPlayerLeft = playerObj.transform.position.x < transform.position.x;

					if (isPlayerLeft) {
						if (IsFacingRight) Reversal ();
					} else {
						if (!IsFacingRight) Reversal ();
					}
				}

			}
			return true;
		}

		return false;
	}

	protected override void MoveHorizonal()
	{
		if (isWalk) {
			base.MoveHorizonal();
		}
		else if (hMove) {
			// Horizontal speed is cleared only on the ground outside a jump, so the x velocity
			// from Jumping carries through the air.
			if (enemyGround.OnGround() && !isJumping)
				GetComponent<Rigidbody2D> ().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
				
		}
		else {
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, GetComponent<Rigidbody2D> ().velocity.y);
		}




	}


	protected override void MoveVertical()
	{
		if (!vMove) {
			if (GetComponent<Rigidbody2D> ().velocity.y > 0) {
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 0);
			}
		}
	}

	protected override void _Animation_Idling()
	{
		if (!isStarted) {
			return;
		}

		if (!isDead) {


            // 寝ているとき
			if (IsSleepingCharactor && isSleep) {
				// isChanging keeps the awake animation from restarting each update; SleepEnd runs
				// when it finishes.
				if (isAwaking && !isChanging) { // 起きるのが初めて
					isChanging = true;
					ssPartsRoot.FunctionPlayEnd = SleepEnd;
					ChangeAnime(awakeAnime, 1, true);
				} else if (!isChanging) {
					ChangeAnime(sleepingAnime, 0, false);
				}

			} else if (enemyGround.OnGround ()) {
				if (isWalk && hMove ) {
					ChangeAnime (walkAnime, 0, false);
				}

			}
		}

	}

	protected override void Reversal()
	{
		// Turning is ignored from launch until StatusUpdate detects the landing.
		if (!isJumping)	base.Reversal();
	}

    protected bool _Animation_JumpFinished(GameObject ObjectControl)
	{
		return true;
	}
	protected virtual IEnumerator Jumping()
	{
		isJumping = true;
		// Restores the idle hook that JumpCharging set to null for the charge.
		animationUpdate = _Animation_Idling;

		float velocityX = GetComponent<Rigidbody2D> ().velocity.x;
		// The sign comes from localScale.x, negated: scale 1 and moveSpeed 3 give -3; otherwise
		// the current x velocity is kept.
		if (!isWalk && hMove) {
			velocityX = transform.localScale.x * moveSpeed * -1f;
		}

		float force = jumpForce;
		if (isRandomJumpMultiplyForce) {
			// Float Random.Range can return its max, so with the defaults the floored step is 1 to
			// 3 and rarely 4; jumpForce 10 and a draw of 2.7 give 10 + 2 × 4 = 18.
			float randomJump = Mathf.Floor (UnityEngine.Random.Range (randomJumpMultiplyForceMin, randomJumpMultiplyForceMax));
			force += randomJump * randomJumpMultiplyValue;
		}

		GetComponent<Rigidbody2D> ().velocity = new Vector2 (velocityX, force);





		if (isRandomJumpIntarval) {
			// randomTimer grows by the interval waited since the last jump, so a new random
			// interval is drawn once the last one has been waited out.
			randomTimer += jumpIntervalTime;
			// From 0 and 0 with jumpIntervalTime 2: randomTimer becomes 2, 0 ≤ 2, so a value such
			// as 3.1 goes into both fields; next jump randomTimer becomes 3.1, equal again, so a
			// fresh interval is drawn on every jump.
			if (randomTimeIntarvalTimer <= randomTimer) {
				jumpIntervalTime = randomTimeIntarvalTimer = UnityEngine.Random.Range (randomJumpIntarvalMin, randomJumpIntarvalMax);
				randomTimer = 0;
			}
		}
		// The wait counts from take-off, not from landing.
		yield return new WaitForSeconds(jumpIntervalTime);

		if (!isDead)
			ChangeAnime (waitAnime, -1, false);
		
		canJump = true;
	}

	protected virtual void JumpCharging()
	{
		if (jumpCharge) {
			// animationUpdate is cleared so idle logic can't replace the charge, which plays once
			// before JumpChargeEnd fires.
			animationUpdate = null;
			ssPartsRoot.TimesPlay = 1;
			ssPartsRoot.FunctionPlayEnd = JumpChargeEnd;
			ChangeAnime (jumpChargeAnime, 1);
		} else {
			SoundManager.PlaySE ("EnemyJump");
			ChangeAnime (jumpAnime, 1);
			StartCoroutine (Jumping ());
		}
	}

	public bool JumpChargeEnd( Script_SpriteStudio_Root InstanceRoot, GameObject objectControll )
	{


		// A death during the charge cancels the jump, and canJump then stays false.
		if (!isDead) {
			SoundManager.PlaySE ("EnemyJump");
			ChangeAnime (jumpAnime, 1);
			StartCoroutine (Jumping ());
		}


		return true;
	}
}
