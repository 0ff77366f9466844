/*
 * A black cat enemy that walks randomly, keeps facing the player and, when the player is within
 * attackingDistance, fires bursts of fireballs. StatusUpdate starts an attack by clearing
 * canAttack and calling AttackCharging, which shows a warning animation and starts the
 * ThrowingAttack coroutine. That coroutine spawns copies of weaponPref for attackTime seconds and
 * ends in ChargeEnd, which sets canAttack again and flips isAttackUp, so attacks alternate between
 * horizontal and upward. canAttack also gates turning and idle animation changes, and isAttacking
 * holds the cat still during a burst.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ジャンプする火の玉飛ばす黒猫
/// </summary>
public class Kaenneko : NekoBase
{
    public SsAnimation attack_vertical_anime;
    public SsAnimation attack_charge_vertical_anime;

    public SsAnimation attack_horizontal_anime;
    public SsAnimation attack_charge_horizontal_anime;

    public SsAnimation lift_vertical_anime;
    public SsAnimation lift_horizontal_anime;

    public SsAnimation damage_animae;

    public GameObject HorizontalBomPosition;
    public GameObject VerticalBomPosition;

	private Walk walkAI;
    public int fireWaitCount = 2;
    public float frameWaitTime = .1f;
	[Range(0f,50f)]
    public float waveRange = 1f;
    [Header("攻撃時間")]
    public float attackTime = 1.8f;

    private bool isAttackUp = false;
    private SsAnimation animationName;


    protected override void Start()
    {
        base.Start();

        // 時に端に来ると障害物がなくてもめくれてしまうので。
        if (enemyGround)
        {
            enemyGround.reversalDelegate = Reversal;
        }
        if (enemyRearGround)
        {
            enemyRearGround.reversalDelegate = Reversal;
        }

        // walkAI supplies the velocity for ordinary walking in MoveHorizonal.
        walkAI = new Walk();
        walkAI.Inside = true;

	}

	protected override bool StatusUpdate ()
	{
		if (base.StatusUpdate()) {
			float distance = Vector2.Distance (playerObj.transform.position, transform.position);


			// True when the player's x is smaller, that is, when the player is to the cat's left.
			onPlayersRight = (playerObj.transform.position.x < transform.position.x);
			// 振り返り
			if (onPlayersRight && canAttack) {
				if (IsFacingRight) Reversal();
			} else {
				if (!IsFacingRight && canAttack) Reversal();
			}
			// Attack-Check
			if (distance < attackingDistance && canAttack) {
				// Set again only by ChargeEnd, so at most one burst runs at a time.
				canAttack = false;
				AttackCharging();
			}

			return true;
		}

		// base.StatusUpdate returns false once dead, so a running burst or jump coroutine is
		// stopped here.
		StopAllCoroutines ();

		return false;
	}

    protected override void MoveHorizonal()
    {
        if (hMove && !isAttacking)
        {
            // Inside this branch isAttacking is false, so moveDirection is always set to 1 here
            // and left unchanged otherwise.
            moveDirection = (isAttacking && !hMove) ? 0 : 1;
            // toTarget is always the negation of toSelf; with the player to the left and the cat
            // facing right, toSelf is -1 and toTarget is 1.
            int toSelf = onPlayersRight ? IsFacingRight ? -1 : 1 : IsFacingRight ? 1 : -1;
            int toTarget = onPlayersRight ? IsFacingRight ? 1 : -1 : IsFacingRight ? -1 : 1;

            if (isNearWarning)
            {
                // 逆に前進
                GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * moveSpeed * -1 * toTarget, GetComponent<Rigidbody2D>().velocity.y);
				if (walkAI != null) walkAI.ResetTime();

            }
            else if (!isJumping && !isFalling)
            {
				// Random walking is only updated on the ground; in the air the velocity from the
				// jump and physics is left alone.
				if (walkAI != null) {
					walkAI.RandomWalking (transform.localScale.x * moveSpeed, -1 * toSelf, -1 * toTarget
						, GetComponent<Rigidbody2D> ().velocity.y);
					GetComponent<Rigidbody2D>().velocity = walkAI.GetVelocity2D ();
				}
            }
        }
        else
        {
            // A burst, or hMove being off, holds the cat in place horizontally.
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
        }
    }

    private IEnumerator ThrowingAttack()
    {
        isAttacking = true;
		int attackCount = 0;
		float timeCounter = 0;
		// This delay leaves time for the sign animation started in AttackCharging before the
		// firing animation replaces it.
		yield return new WaitForSeconds(0.4f);
		// 火玉発射アニメ
		if (isAttackUp) {
			ChangeAnime("AttackVertical", 0, false);
		} else {
			ChangeAnime ("AttackHorizontal", 0, false);
		}

        // seCount starts at 0, so the sound plays on the second shot and then on every second one.
        int seCount = 0;
        // Each step adds frameWaitTime; a shot fires once attackCount reaches fireWaitCount, so
        // with fireWaitCount 2 shots come on the 3rd, 5th, 7th step and so on, one every 0.2 s at
        // the default frameWaitTime, until the counter passes attackTime.
        while (timeCounter <= attackTime)
        {
            timeCounter += frameWaitTime;
            if (attackCount >= fireWaitCount)
            {
                Vector3 spawnPosition = ((isAttackUp) ? VerticalBomPosition.transform.position : HorizontalBomPosition.transform.position);
                GameObject weapon = Instantiate(weaponPref, spawnPosition, Quaternion.identity);
                // wave is a random offset across the shot's path, within ±waveRange.
                float wave = Random.Range(-waveRange, waveRange);
                if (isAttackUp)
                {
                    // Shots use half of attackSpeed, so the default 10 gives 5.
                    weapon.GetComponent<Rigidbody2D>().velocity = new Vector2(wave, attackSpeed * .5f);
                }
                else
                {
                    weapon.GetComponent<Rigidbody2D>().velocity = new Vector2(attackSpeed * .5f * (IsFacingRight ? 1 : -1), wave);
                }
                attackCount = 0;

                if (seCount == 1) // play the SE every other shot, otherwise it plays too often when fireWaitCount is small
                {
                    SoundManager.PlaySE("EnemyAttack021");
                    seCount = 0;
                }
                else
                    seCount++;
            }
            attackCount++;
            yield return new WaitForSeconds(frameWaitTime);

        }
        ChangeAnime("Wait", 0, false);
		isAttacking = false;
        // ChargeEnd is called directly here, so its parameters go unused and null is passed.
        ChargeEnd(null,null);
    }

    public bool ChargeEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = null;

		isAttackUp = !isAttackUp;
		canAttack = true;
        return true;
    }

	protected override void _Animation_Idling()
	{
		if (!canAttack) return; // 攻撃中はアニメーションを切り替えない

		if (!isStarted) {
			ChangeAnime("Wait",0,false);
		}
		else if (!isDead) {
            // Stays Wait on the ground when moveDirection is 0; every walking or airborne case
            // picks walkAnime.
            string animationName = "Wait";
			if (enemyGround.OnGround()) {
                switch (moveDirection)
                {
                    // ジャンプしていないなら
                    case 1:
                        // move right
                        animationName = ((onPlayersRight) ? ((IsFacingRight) ? walkAnime : walkAnime) : ((IsFacingRight) ? walkAnime : walkAnime));
                        break;
                    case -1:
                        // move left
                        animationName = ((onPlayersRight) ? ((IsFacingRight) ? walkAnime : walkAnime) : ((IsFacingRight) ? walkAnime : walkAnime));
                        break;
                    default:
                        break;
                }

			} else {
                animationName = ((isFalling) ? walkAnime : walkAnime);
			}
            ChangeAnime(animationName, 0, false);
		}
        else if(damage_animae != null)
        {
            ChangeAnime(deadAnime, 0, false);
        }
    }

	protected virtual void AttackCharging()
	{
		if (!isDead) {
            //　攻撃予測
            if (isAttackUp)
            {
                ChangeAnime("AttackSignVertical", 1, false);
            }
            else
            {
                ChangeAnime("AttackSignHorizontal", 1, false);
            }
            StartCoroutine(ThrowingAttack());
		}
	}

}
