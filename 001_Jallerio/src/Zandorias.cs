/*
 * Walking enemy that, when the player is within awakeDistance and no attack is cooling down, stops
 * and sprays copies of weaponPref at the player for attackTime seconds. AttackCharging plays a
 * sign animation and starts ThrowingAttack. That coroutine faces the player every step and fires
 * every fireWaitCount steps. Afterwards it walks again, waits attackInterval and calls ChargeEnd,
 * which switches between the vertical and horizontal spawn points and allows the next attack.
 * While isAttacking is set, MoveHorizonal leaves velocity untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Zandorias : WallkingSmallEnemy
{
	//
	//
	//	Public Fields
	//
	//

	public float attackSpeed = 10;
	[Header ("攻撃時間")]
	public float attackTime = 1.8f;
	public GameObject HorizontalBomPosition;
	public GameObject VerticalBomPosition;
	public Script_SpriteStudio_Root head;
	//
	//
	//	Private Fields
	//
	//
	private Walk walkAI;
	bool isAttackUp;
	bool isAttacking;
	public GameObject weaponPref;
	SsAnimation animationName;
	public int fireWaitCount = 2;
	public float frameWaitTime = 0.1f;
	[Range (0, 50)]
	public float waveRange = 1;//上下移動の幅

	/// <summary>
	/// Cleared when an attack starts and set again only by ChargeEnd after the cooldown.
	/// </summary>
	private bool canAttack = true;
	public float attackInterval = 4;//連続で河童が攻撃しないような間隔
	//
	//
	//	UnityMethods
	//
	//
	protected override void Start ()
	{
		base.Start ();
		if (enemyGround) {
			enemyGround.reversalDelegate = Reversal;
		}

		walkAI = new Walk ();
		walkAI.Inside = true;
	}
	//
	//
	//	Private Methods
	//
	//
	protected override void MoveHorizonal ()
	{
		if (isAttacking) {
			return;
		}
		ChangeAnime ("Walking_now");
		if (hMove) {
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

	protected override bool StatusUpdate ()
	{
		var alive = base.StatusUpdate ();
		if (alive) {
			float distance = Vector2.Distance (playerObj.transform.position, transform.position);
			// canAttack is cleared before the coroutine starts, so each frame in range does not
			// start another attack.
			if (distance < awakeDistance && canAttack) {
				canAttack = false;
				AttackCharging ();
			}
			return true;
		} else {
			StopAllCoroutines ();
			return false;
		}
	}

	private IEnumerator ThrowingAttack ()
	{
		isAttacking = true;
		int attackCount = 0;
		float timeCounter = 0;

		head.gameObject.SetActive (true);
		head.transform.eulerAngles = Vector3.zero;

		ChangeAnime ("AttackSign", 1, false);
		yield return new WaitForSeconds (0.4f);
		if (isAttackUp) {
			ChangeAnime ("Attacking");
		} else {
			ChangeAnime ("Attacking");
		}

		int seCount = 0;
		//timeCounter <= attackTime 攻撃中ずっと呼ばれる
		Vector3 scale = transform.localScale;
		// Each step advances timeCounter by frameWaitTime and waits that long, so attackTime 1.8
		// with 0.1 gives about 18 steps.
		while (timeCounter <= attackTime) {
			int direction = CommonLib.GetDirectionForX (playerObj.transform.position, transform.position);

			// Flips the local scale copy and IsFacingRight whenever the player's side disagrees
			// with the facing.
			if (IsFacingRight && direction == -1) {
				scale.x *= -1;
				IsFacingRight = !IsFacingRight;
			} else if (!IsFacingRight && direction == 1) {
				scale.x *= -1;
				IsFacingRight = !IsFacingRight;
			}
			transform.localScale = scale;

			timeCounter += frameWaitTime;
			// With fireWaitCount 2, a shot goes out on the third step and then on every second
			// step.
			if (attackCount >= fireWaitCount) {
				//角度の取得
				//火炎放射の角度を確認して左右反転しても角度の取得が出来るようにする
				float euler;
				// The angle of the line to the player from the horizontal, 0 to 90 degrees.
				float closeAtan = Vector2.Angle (new Vector2 (playerObj.transform.position.x - transform.position.x, 0), playerObj.transform.position - transform.position);
				//自分よりもプレイヤーが下の位置にいたらマイナスにする
				if (playerObj.transform.position.y < transform.position.y) {
					closeAtan *= -1;
				}


				// The clamp limits only the head's tilt to ±5 degrees; the shot velocity below
				// uses the unclamped angle.
				euler = Mathf.Clamp (closeAtan, -5, 5);
				//自機との角度を計算。
				head.transform.eulerAngles = new Vector3 (0, 0, -euler);

				Vector3 BomPosition = isAttackUp ? VerticalBomPosition.transform.position : HorizontalBomPosition.transform.position;

				GameObject weapon = Instantiate (weaponPref, BomPosition, head.transform.rotation);
				float waveCount = Random.Range (-waveRange, waveRange);

				// x is half of attackSpeed toward the player; y grows with the angle. A player 45
				// degrees above gives 0.785 * 10 ≈ 7.85, plus up to ±0.1 jitter.
				Vector2 velocity = new Vector2 (
					              (playerObj.transform.position.x < transform.position.x ? -1 : 1) * attackSpeed * 0.5f,
					              Mathf.Deg2Rad * closeAtan * attackSpeed + waveCount * 0.1f);

				weapon.GetComponent<Rigidbody2D> ().velocity = velocity;

				attackCount = 0;

				// The sound plays on every second shot.
				if (seCount == 1) {
					SoundManager.PlaySE ("Bousou");
					seCount = 0;
				} else {
					seCount++;
				}
			}

			attackCount++;
			yield return new WaitForSeconds (frameWaitTime);
		}
		head.gameObject.SetActive (false);
		ChangeAnime ("Walking_now");
		isAttacking = false;
		// The cooldown starts after walking resumes, so the enemy walks for attackInterval seconds
		// before it can attack again.
		yield return new WaitForSeconds (attackInterval);
		ChargeEnd (null, null);
	}

	public bool ChargeEnd (Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		ssPartsRoot.FunctionPlayEnd = null;
		// Switches between the vertical and horizontal spawn point for the next attack.
		isAttackUp = !isAttackUp;
		canAttack = true;
		return true;
	}

	protected override void _Animation_Idling ()
	{

	}

	protected override void Death ()
	{
		base.Death ();
		head.gameObject.SetActive (false);
	}

	protected virtual void AttackCharging ()
	{
		if (!isDead) {

			if (isAttackUp) {
				ChangeAnime ("AttackSignVertical", 1, false);
			} else {
				ChangeAnime ("AttackSignHorizontal", 1, false);
			}
			StartCoroutine (ThrowingAttack ());
		}
	}
}
