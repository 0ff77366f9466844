/*
 * Base for small walking enemies that may start asleep. While a sleeping character still has
 * isSleep set, FixedUpdate skips the EnemyBase update. StatusUpdate holds horizontal speed at zero
 * and sets isAwaking once the player is within SleepAwakeDistance. The idle animation step then
 * clears isSleep and plays awakeAnime once, and SleepEnd switches to walkAnime. Awake, it tracks
 * isFalling from enemyGround and walks at moveSpeed against the sign of its x scale.
 */
using UnityEngine;


public class WallkingSmallEnemy : EnemyBase
{
	//
	//
	//	Public Fields
	//
	//
	protected bool isAwaking;
	public EnemyGround enemyGround;

	public SsAnimation walk_anime;

	public SsAnimation fall_anime;

	protected bool isFalling;

	//
	//
	//	Protected Fields
	//
	//

	[Header ("Sleepキャラクターの場合")]
	public bool IsSleepingCharactor;

	public EnemyBody enemyBody;

	public bool isPlayedSleeping;

	protected bool isSleep = true;
	public string awakeAnime = "awake";
	public string walkAnime = "walk";
	public string sleepingAnime = "sleep";
	public bool isForceUpdateSleepingAnime;

	public float SleepAwakeDistance = 9;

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
		enemyBody = gameObject.GetComponentInChildren<EnemyBody> ();

		if (IsSleepingCharactor && enemyBody != null) {
			// Sleepers start without ReversalAfterHitEnemy; both wake steps turn it back on.
			enemyBody.ReversalAfterHitEnemy = false;
		}
	}

	protected override void FixedUpdate ()
	{
		if (IsSleepingCharactor && isSleep) {
			return;
		}
		base.FixedUpdate ();
	}

	protected override bool StatusUpdate ()
	{
		if (base.StatusUpdate ()) {

			// Marks the sleep as played, with no sound here.
			if (!isPlayedSleeping && IsSleepingCharactor) {
				isPlayedSleeping = true;
			}

			if (isSleep) {
				gameObject.GetComponent<Rigidbody2D> ().velocity = new Vector2 (
					0,
					gameObject.GetComponent<Rigidbody2D> ().velocity.y
				);
				if (!isAwaking) {
					float distance;
					bool isSitu = CommonLib.InDistance (
						              playerObj.transform.position,
						              gameObject.transform.position,
						              SleepAwakeDistance,
						              out distance
					              );
					if (isSitu) {
						if (IsSleepingCharactor) {
							SoundManager.StopSE ("EnemySleeping001");
							SoundManager.PlaySE ("EnemyAwake001");
						}
						isAwaking = true;
					} else {
						// Restarts the sleep animation on each update while the player stays out
						// of range.
						if (isForceUpdateSleepingAnime) {
							ChangeAnime (sleepingAnime, 0, true);
						}
					}
				}
			} else {
				// With no ground sensor, the enemy is treated as never falling.
				if (enemyGround == null) {
					isFalling = false;
					return true;
				}
				if (enemyGround.OnGround ()) {
					isFalling = false;
				} else {
					if (GetComponent<Rigidbody2D> ().velocity.y < 0) {
						isFalling = true;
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
		if (hMove) {

			// Only the sign of the scale matters: scale 2 gives velocity -moveSpeed.
			float direction = (transform.localScale.x > 0 ? 1 : -1);

			GetComponent<Rigidbody2D> ().velocity = new Vector2 (
				direction * moveSpeed * -1,
				GetComponent<Rigidbody2D> ().velocity.y
			);
		} else {
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (
				0,
				GetComponent<Rigidbody2D> ().velocity.y
			);
		}
	}

	protected override void _Animation_Idling ()
	{
		if (!isStarted) {
		} else {
			if (isDead != true) {
				if (fall_anime != null && isFalling) {
				} else {
					if (IsSleepingCharactor) {
						if (isSleep) {
							// Waking clears isSleep at once, so this branch is not entered again;
							// the awake animation plays once and SleepEnd runs at its end.
							if (isAwaking) {
								isSleep = false;

								enemyBody.ReversalAfterHitEnemy = true;
								ChangeAnime (awakeAnime, 1, false);
								ssPartsRoot.FunctionPlayEnd = SleepEnd;
							} else {
								ChangeAnime (sleepingAnime);
							}
						}
					} else {
						ChangeAnime (walkAnime);
					}
				}
			}
		}
	}

	public bool SleepEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		ssPartsRoot.FunctionPlayEnd = null;
		isSleep = false;

		enemyBody.ReversalAfterHitEnemy = true;
		ChangeAnime (walkAnime);
		return true;
	}
}
