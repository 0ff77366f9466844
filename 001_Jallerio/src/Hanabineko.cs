/*
 * A ground enemy that always faces the player and throws a projectile upward when close.
 * StatusUpdate starts a charge animation once the player is within attackingDistance and canAttack
 * is set. The end callbacks then chain ChargeEnd to ThrowingAttack to ThrowingAttackEnd, which
 * spawns weaponPref and restores canAttack two seconds later. While canAttack is false, horizontal
 * movement stops and the idle animation is left alone. Both ground sensors call Reversal when the
 * ground ends under them.
 */
using UnityEngine;

public class Hanabineko : NekoBase
{
	public GameObject bomPosition;

    public SsAnimation attack_anime;
    public SsAnimation attack_jump_anime;
    public SsAnimation attack_charge_jump_anime;
    public SsAnimation attack_charge_anime;
    public SsAnimation damage_animae;

    private Walk walkAI;

    private SsAnimation animationName;

    protected override void Start()
	{
		base.Start();
		canJump = false;
        if (enemyGround)
		    enemyGround.reversalDelegate = Reversal;
		if (enemyRearGround)
			enemyRearGround.reversalDelegate = Reversal;

		walkAI = new Walk();
		walkAI.Inside = true;
	}

    protected override bool StatusUpdate()
    {
        if (base.StatusUpdate())
        {
            float distance = Vector2.Distance(playerObj.transform.position, transform.position);

            onPlayersRight = playerObj.transform.position.x < transform.position.x;
            if (onPlayersRight)
            {
                if (IsFacingRight)
                {
                    Reversal();
                }
            }
            else
            {
                if (!IsFacingRight)
                {
                    Reversal();
                }
            }

            if (distance < attackingDistance && canAttack)
            {
                // Cleared here and restored only by the delayed call in ThrowingAttackEnd, so one
                // attack runs at a time.
                canAttack = false;
                AttackCharging();
            }
            return true;
        }
        else
        {
            // A dead or inactive enemy stops its coroutines.
            StopAllCoroutines();
            return false;
        }
    }

    protected override void MoveHorizonal()
    {
        // moveDirection is 0 only while attacking without horizontal movement, and 1 otherwise.
        moveDirection = isAttacking && !hMove ? 0 : 1;

        if (hMove && canAttack)
        {
            int backward = onPlayersRight ?
                IsFacingRight ? -1 : 1 :
                IsFacingRight ? 1 : -1;

            int forward = onPlayersRight ?
                IsFacingRight ? 1 : -1 :
                IsFacingRight ? -1 : 1;

            // Near a warning, a fixed velocity of localScale.x * moveSpeed * -forward replaces the
            // random walk, and the walk AI's timer restarts.
            if (isNearWarning)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * moveSpeed * -1 * forward, GetComponent<Rigidbody2D>().velocity.y);
                if (walkAI != null)
                {
                    walkAI.ResetTime();
                }
            }
            else if (!isJumping && !isFalling)
            {
                if (walkAI != null)
                {
                    walkAI.RandomWalking(transform.localScale.x * moveSpeed, -1 * backward, -1 * forward, GetComponent<Rigidbody2D>().velocity.y);
                    GetComponent<Rigidbody2D>().velocity = walkAI.GetVelocity2D();
                }
            }
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
        }
    }

    /// <summary>
    /// 攻撃エンド
    /// </summary>
    public bool ThrowingAttackEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        // The projectile is parented to this enemy's parent, not the enemy, and launched straight
        // up at attackSpeed.
        var bom = Instantiate(weaponPref, bomPosition.transform.position, Quaternion.identity, transform.parent);
        bom.GetComponent<Rigidbody2D>().velocity = Vector2.up * attackSpeed;
        SoundManager.PlaySE("EnemyFireDrop");
        // Until this runs, StatusUpdate starts no new charge, MoveHorizonal holds x velocity at
        // zero and _Animation_Idling returns early.
        CoroutineCommon.CallWaitForSeconds(2f, () =>
        {
            canAttack = true;
        });
        isAttacking = false;
        ChangeAnime(walkAnime, 1, false);
        ssPartsRoot.FunctionPlayEnd = null;
        return true;
    }


    /// <summary>
    /// 攻撃
    /// </summary>
    private void ThrowingAttack()
    {
        isAttacking = true;

        if (isJumping)
        {
            ChangeAnime("AttackingAir", 1, false);
        }
        else
        {
            ChangeAnime("AttackingGround", 1, false);
        }
        // The throw completes when the attack animation's end callback fires.
        ssPartsRoot.FunctionPlayEnd = ThrowingAttackEnd;
    }

    protected override void _Animation_Idling()
    {
        // Returning while an attack is in progress keeps the charge and throw animations from
        // being replaced.
        if (!canAttack)
        {
            return;
        }

        if (!isStarted)
        {
            ChangeAnime("Wait", 0, false);
        }
        else if (!isDead)
        {


            string animName = "Wait";

            // On the ground with moveDirection 1, every branch yields walkAnime. With
            // moveDirection 0, "Wait" stays. In the air, falling shows "Dead" and rising shows
            // "Jumping".
            if (enemyGround.OnGround())
            {
                switch (moveDirection)
                {
                    case 1:
                        animName = onPlayersRight ?
                         IsFacingRight ? walkAnime : walkAnime :
                         IsFacingRight ? walkAnime : walkAnime;

                        break;
                    case -1:

                        animName = onPlayersRight ?
                          IsFacingRight ? walkAnime : walkAnime :
                          IsFacingRight ? walkAnime : walkAnime;

                        break;
                }
            }
            else
            {
                animName = isFalling ? "Dead" : "Jumping";
            }

            ChangeAnime(animName, 0, false);
        }
        else
        {
            ChangeAnime("Dead", 0, false);
        }
    }

    /// <summary>
    /// 攻撃
    /// </summary>
    protected virtual void AttackCharging()
    {
        if (!isDead)
        {
            if (isJumping)
            {
                //空中でタメ開始
                ChangeAnime("attackCharge", 1, false);
            }
            else
            {
                //地面でタメ開始
                ChangeAnime("attackCharge", 1, false);
            }

            // The throw begins only when the charge animation ends, and only if the enemy is still
            // alive then.
            ssPartsRoot.FunctionPlayEnd = ChargeEnd;
        }
    }

    /// <summary>
    /// アニメーション終了時に攻撃判定発生
    /// </summary>
    public bool ChargeEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        if (!isDead)
        {
            ThrowingAttack();
        }
        return true;
    }
}
