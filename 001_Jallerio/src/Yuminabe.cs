/*
 * Stationary enemy that turns to face the player and, at intervals, fires a copy of weaponObject
 * sideways toward them. StatusUpdate turns it and counts time, then starts AttackCharging. After
 * attackWaitTime, waitAttack calls Attack, which sets canReleaseArrow. The next FixedUpdate spawns
 * and pushes the shot, and blocks turning for one second. Death stops any pending waitAttack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Yuminabe : EnemyBase
{
	//
	//
	//	Private Fields
	//
	//
	public SsAnimation chargeAnimation;
	public SsAnimation attackAnimation;
	public GameObject weaponObject;
	public GameObject arrowSpawnPosition;
	bool isAttacking;
	bool canReleaseArrow = false;
	bool isLongTarget;
	PlayerControl playerControl;
	/// <summary>
	/// True when this enemy is to the right of the player, so the shot goes left.
	/// </summary>
	bool onPlayersRight = true;
	bool isTurnable = true;
	//
	//
	//	Private Fields
	//
	//
	const float ReversalRotation = 180f;
	float time = 0;
	GameObject arrow;
	//
	//
	//	Public Fields
	//
	//
	public float arrowRotation = -20;
	public float arrowUpForce = 30;

	public float arrowSpeed = 100;
	public float arrowTorque = 5;
	[Header ("攻撃タイミング")]
	public float attackWaitTime = 0.8f;
	public float longPosition = 20;

	public float addArrowLongSpeed = 200;
	[Header ("攻撃感覚(秒)")]
	public float attackInterval = 1f;


	//
	//
	//	UnityMethods
	//
	//
	protected override void Start ()
	{
		base.Start ();
		isRebuildAnimationObject = true;
		GameObject playerObj = GameObject.FindWithTag ("Player");
		if (playerObj != null) {
			playerControl = playerObj.GetComponent<PlayerControl> ();
		}
	}

	protected override bool StatusUpdate ()
	{
		var alive = base.StatusUpdate ();
		if (!alive) {
			StopAllCoroutines ();
			return false;
		}
		if (isTurnable) {
			// Turning pauses for a second after each shot, so a player crossing over right after a
			// shot is not followed at once.
			onPlayersRight = (playerObj.transform.position.x < transform.position.x);

			if (onPlayersRight) {
				if (IsFacingRight) {
					Reversal ();
				}
			} else {
				if (!IsFacingRight) {
					Reversal ();
				}
			}
		}

		var distanceValue = Vector2.Distance (playerControl.transform.position, transform.position);
		// Beyond longPosition the shot gets extra force; with the defaults that means more than 20
		// units.
		isLongTarget = longPosition < Mathf.Abs (distanceValue);

		time += Time.deltaTime;
		// time keeps counting during the wait, so the cycle is the longer of the two: with
		// interval 1 and wait 0.8, shots start at 1, 2, 3 seconds.
		if (!isAttacking && time >= attackInterval) {
			time = 0;
			AttackCharging ();
		}
		return true;
	}

	protected override void MoveHorizonal ()
	{
	}

	protected override void _Animation_Idling ()
	{
		if (!isStarted) {

		} else {
			if (isDead) {
				ChangeAnime ("Dead");
			}
		}
	}

	protected virtual void AttackCharging ()
	{
		ChangeAnime ("AttackingGround", 1, false);
		isAttacking = true;
		StartCoroutine (waitAttack ());
	}

	IEnumerator waitAttack ()
	{
		yield return new WaitForSeconds (attackWaitTime);
		Attack ();
		canReleaseArrow = true;
		isAttacking = false;
	}

	public bool AttackEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		if (!isDead) {

			ssPartsRoot.FunctionPlayEnd = null;
			canReleaseArrow = true;
			isAttacking = false;
		}

		return true;
	}

	void Attack ()
	{
		ChangeAnime ("Wait", 0, false);
		canReleaseArrow = true;
	}

	void FixedUpdate ()
	{
		if (canReleaseArrow) {
			if (!isDead) {
				canReleaseArrow = false;
				SoundManager.PlaySE ("EnemyLaser");

				// The shot is parented to this enemy's parent, so it does not move or turn with
				// the enemy.
				arrow = Instantiate (weaponObject, arrowSpawnPosition.transform.position, Quaternion.identity, transform.parent);
				isTurnable = false;
				CoroutineCommon.CallWaitForSeconds (1, () => {
					isTurnable = true;
				});
				int rotationSign = onPlayersRight ? -1 : 1;
				float arrowForce = arrowSpeed;
				// A far target adds addArrowLongSpeed: 100 + 200 = 300, applied as -300 along x
				// when the player is on the left.
				arrowForce = (isLongTarget) ? arrowForce += addArrowLongSpeed : arrowForce;

				arrow.GetComponent<Rigidbody2D> ().AddForce (Vector2.right * arrowForce * rotationSign);

				isAttacking = false;
				ChangeAnime ("Wait", 0, false);
			}
		}
	}
}
