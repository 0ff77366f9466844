/*
 * Walking enemy that, when canDash is set, plays a charge animation and then runs at three times
 * its walk speed while the player is level with it and on the side IsFacingRight points to. Once
 * the player is behind it, the dash and charge flags clear. Both ground sensors flip it through
 * Reversal, and its Weapon object is hidden after death.
 */
using UnityEngine;

public class WalkingDollEnemy : WallkingSmallEnemy
{
	//
	//
	//	Public Fields
	//
	//
	public SsAnimation dash_anime;

	public SsAnimation dashCharge_anime;

	public bool canDash;

	//
	//
	//	Protected Fields
	//
	//
	bool isCharge;
	bool isDash;
	public GameObject Weapon;

	public EnemyGround enemyRearGround;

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

		if (enemyGround) {
			// Either sensor, front or rear, can trigger a turn.
			enemyGround.reversalDelegate = Reversal;
		}

		if (enemyRearGround) {
			enemyRearGround.reversalDelegate = Reversal;
		}
	}

	protected override bool StatusUpdate ()
	{
		if (base.StatusUpdate ()) {

			if (canDash) {
				bool isForwardSameScale = (
					                          playerObj.transform.position.x < transform.position.x
				                          );

				// isForwardSameScale means the player is to the left, so a mismatch with
				// IsFacingRight puts the player in front.
				if (isForwardSameScale != IsFacingRight) {
					float playerYpos = playerObj.transform.position.y;
					// Level means within 0.5 units vertically; a player at y 3 matches an enemy
					// between 2.5 and 3.5, exclusive.
					if (playerYpos - 0.5f < transform.position.y && transform.position.y < playerYpos + 0.5f) {
						if (isCharge != true) {
							isCharge = true;

							animationUpdate = null;
							ChangeAnime ("dashCharge", 1, false);

							isDash = true;
							ssPartsRoot.FunctionPlayEnd = DashEnd;
						}
					}
				} else {
					isDash = false;
					isCharge = false;
				}
			}
			return true;

		} else {
			if (Weapon != null) {
				if (isDead) {
					Weapon.SetActive (false);
				}
			}
			return false;
		}

	}

	protected override void MoveHorizonal ()
	{
		if (hMove) {
			// The raw x scale is used, not its sign, so its size scales speed: scale 1.5,
			// moveSpeed 2 and a dash give -9.
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (
				transform.localScale.x * moveSpeed * (isDash ? 3 : 1) * -1,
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
			ChangeAnime ("idle");
		} else {
			if (isDead != true) {
				if (fall_anime != null && isFalling) {
					ChangeAnime ("Dead");
				} else {
					ChangeAnime (isDash ? "Run" : walkAnime);
				}
			}
		}
	}

	public bool DashEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		// After the charge animation, idle updates resume and pick "Run" while isDash holds.
		animationUpdate = _Animation_Idling;
		ssPartsRoot.FunctionPlayEnd = null;

		return true;
	}
}
