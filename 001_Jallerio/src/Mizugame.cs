/*
 * A turtle that jumps in place and throws water after landing. It reuses JumpingEnemy's jump cycle
 * and forces horizontal velocity to zero in FixedUpdate. Its StatusUpdate watches isJumping: the
 * start of a jump sets isAttacking, and the first update after isJumping is cleared calls
 * WaterAttack. WaterAttack plays the landing animation and spawns weaponObject shortly after.
 * Death stops its coroutines.
 */
using UnityEngine;
/// <summary>
/// ジャンプとジャンプ後の水攻撃が行なわれる亀
/// </summary>
public class Mizugame : JumpingEnemy
{
	public GameObject weaponObject;
	public Vector3 spawnPosition;
	public SsAnimation chargeFirstAnimation;
	public SsAnimation chargeSecondAnimation;
	public SsAnimation damageFirstAnimation;
	public SsAnimation damageSecondAnimation;
	public SsAnimation jumpFirstAnimation;
	public SsAnimation jumpSecondAnimation;
	public SsAnimation standFirstAnimation;
	public SsAnimation standSecondAnimation;

	private bool isAttacking = false;
	private Vector2 calVec;
	/// <summary>
	/// The check jump status HP.
	/// </summary>
	private int checkJumpStatusHP = -1;

    protected override void Start()
	{
		base.Start();
	}

	protected override void FixedUpdate ()
	{
		base.FixedUpdate();
		// Rebuilding the velocity with x at zero after the base update stops any horizontal push
		// from the jump code from moving the turtle.
		calVec = Vector2.zero;
		calVec.y = GetComponent<Rigidbody2D>().velocity.y;
		transform.GetComponent<Rigidbody2D>().velocity = calVec;
	}

	protected override bool StatusUpdate ()
	{
		bool isSuperAlive = base.StatusUpdate();

		if (!isSuperAlive) {
			StopAllCoroutines();
			return false;
		} else if (!isAttacking && isJumping) { // ジャンプが始まったタイミングで攻撃
			AttackCharging();
			return true;
		} else if (isAttacking && !isJumping) { // ジャンプした後のタイミングで攻撃
			isAttacking = false;
			WaterAttack();
			return true;
		} else {
			return true;
		}
	
	}

	protected override void MoveHorizonal()
	{
		// 動かない。
	}

	private void JumpingAttack() {
		isAttacking = true;
	}

	#region 水なげ
	protected virtual void AttackCharging()
	{
		JumpingAttack();
	}
	#endregion


	private void UpdateJumpAnimation()
	{
		if (!isDead)
		{
			if (HP != checkJumpStatusHP)
			{
				if (HP <= 1)
				{
					jumpCharge_anime = chargeSecondAnimation;
					jump_anime = jumpSecondAnimation;
					wait_anime = standSecondAnimation;
				}
				else
				{
					jumpCharge_anime = chargeFirstAnimation;
					jump_anime = jumpFirstAnimation;
					wait_anime = standFirstAnimation;
				}
				checkJumpStatusHP = HP;
			}
		}
	}

	/// <summary>
	/// 投擲
	/// </summary>
	private void WaterAttack() {
		ChangeAnime ("JumpLanding", 1, false);
		CoroutineCommon.CallWaitForSeconds (0.041f, () => {
			// spawnPosition is an offset added to the turtle's position.
			Vector3 weaponPosition = transform.position + spawnPosition;
			var weapon = Instantiate(weaponObject, weaponPosition, Quaternion.identity);
			// Vector2.up gives the water a speed of 1 straight up.
			weapon.GetComponent<Rigidbody2D>().velocity = Vector2.up;

			SoundManager.PlaySE("EnemyAttack012", 0f);
		});
	}
}
