/*
 * Runs a ground enemy that keeps facing the player, wanders or backs away depending on distance,
 * and throws projectiles in bursts. StatusUpdate faces the player, starts the ThrowingAttack
 * coroutine when canAttack allows, and sets moveDirection and isNearWarning. MoveHorizonal then
 * turns those into Rigidbody2D velocity. The coroutine alone resets canAttack, and it counts
 * consecutive throws to choose between the short and the long pause.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Utilities;
using Utilities.Jallerio;

public class ThrowingAttackEnemy : NekoBase
{
    private Walk walkAI;
    /// <summary>
    /// Number of throws since the last long pause; it is reset once it reaches attackConsecutive.
    /// </summary>
    private int attackIntervalCount = 0;

    public string AttackMove = "attackMove";
    public string AttackJump = "attackjump";
    [Header("攻撃位置")]
    public Vector3 attackSpawnPosition = Vector3.zero;

    /// <summary>
    /// Returns the opposite sign of PreDirection for the same inputs. Example: with onPlayersRight
    /// true and IsFacingRight false, BackDirection is -1 and PreDirection is 1.
    /// </summary>
    private int BackDirection()
    {
        int direction;
        if (onPlayersRight)
        {
            direction = (IsFacingRight) ? 1 : -1;
        }
        else
        {
            direction = (IsFacingRight) ? -1 : 1;
        }

        return direction;
    }

    private int PreDirection()
    {
        int direction;
        if (onPlayersRight)
        {
            direction = (IsFacingRight) ? -1 : 1;
        }
        else
        {
            direction = (IsFacingRight) ? 1 : -1;
        }

        return direction;
    }

    protected override void Start()
    {
        base.Start();

        // The front and rear ground sensors are given Reversal as their callback, and only if they
        // are assigned.
        if (enemyGround)
        {
            enemyGround.reversalDelegate = Reversal;
        }
        if (enemyRearGround)
        {
            enemyRearGround.reversalDelegate = Reversal;
        }

        walkAI = new Walk();
        // The walk helper is created here, so MoveHorizonal checks it for null in case it runs
        // before Start.
        walkAI.Inside = true;
    }

    protected override bool StatusUpdate()
    {
        bool isUpdate = base.StatusUpdate();

        if (isUpdate)
        {
            float distance = Vector2.Distance(playerObj.transform.position, transform.position);

            //目標の座標との方向を取得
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

            // Inside attack range, a throw starts only if the previous throw's cooldown has
            // finished. Within nearWarningDistance the enemy retreats; otherwise it keeps its
            // normal direction.
            if (distance < attackingDistance)
            {
                if (canAttack)
                {
                    canAttack = false;
                    StartCoroutine(ThrowingAttack());
                }

                isNearWarning = distance < nearWarningDistance;

                if (isNearWarning)
                {
                    moveDirection = BackDirection();
                }
                else
                {
                    moveDirection = PreDirection();
                }
            }
            else
            {
                moveDirection = PreDirection();
            }

            return true;
        }

        // Stops the throw coroutine when the base class reports no update.
        StopAllCoroutines();

        return false;
    }

    protected override void MoveHorizonal()
    {
        if (hMove)
        {
            if (isNearWarning)
            {
                // Retreating sets the x velocity to localScale.x * moveSpeed * -BackDirection()
                // and keeps the current y velocity. Example: with scale 1, speed 2 and
                // BackDirection -1, the x velocity is 2. The wander timer is reset at the same
                // time.
                GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * moveSpeed * -1 * BackDirection(), GetComponent<Rigidbody2D>().velocity.y);
                if (walkAI != null)
                {
                    walkAI.ResetTime();
                }
            }
            else if (!isJumping && !isFalling)
            {
                if (walkAI != null)
                {
                    walkAI.RandomWalking(transform.localScale.x * moveSpeed, -1 * PreDirection(), -1 * BackDirection(), GetComponent<Rigidbody2D>().velocity.y);
                    GetComponent<Rigidbody2D>().velocity = walkAI.GetVelocity2D();
                }
            }
        }
        else
        {
            // With horizontal movement disabled, only the x velocity is zeroed, so gravity still
            // acts on y.
            GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, GetComponent<Rigidbody2D>().velocity.y);
        }
    }

    private IEnumerator ThrowingAttack()
    {
        // isAttacking is true only from here until the projectile is thrown, and it chooses the
        // attack animations in _Animation_Idling.
        isAttacking = true;

        yield return new WaitForSeconds(0.2f);

        Vector3 weaponPos = attackSpawnPosition;
        // The spawn offset is authored for one facing and mirrored on x when facing right.
        weaponPos.x *= (IsFacingRight) ? -1: 1;
        GameObject weapon = Instantiate(weaponPref, weaponPos, Quaternion.identity, this.transform.parent);

        // Parenting to this enemy first makes localPosition place the projectile relative to the
        // enemy. Moving it back to the enemy's parent keeps that spot but stops it following the
        // enemy afterwards.
        weapon.transform.SetParent(this.transform);
        weapon.transform.localPosition = weaponPos;
        weapon.transform.SetParent(this.transform.parent);
        weapon.GetComponent<Rigidbody2D>().velocity = Vector2.right * attackSpeed * ((IsFacingRight) ? 1 : -1);


        SoundManager.PlaySE("EnemyAttack007");

        isAttacking = false;

        // Cooldown after a throw is 0.7 seconds plus a pause. Example: with attackConsecutive 3,
        // throws 1 and 2 are each followed by attackInterval, and throw 3 by attackWaitInterval,
        // after which the count starts again at 0.
        yield return new WaitForSeconds(0.7f);
        attackIntervalCount++;
        if (attackIntervalCount >= attackConsecutive)
        {
            yield return new WaitForSeconds(attackWaitInterval);
            attackIntervalCount = 0;
        }
        else
        {
            yield return new WaitForSeconds(attackInterval);
        }

        canAttack = true;
    }
    /// <summary>
    /// Chooses between the attack and normal animations for ground and air from enemyGround. Attack
    /// animations play once; walk and jump loop. A dead enemy plays deadAnime once.
    /// </summary>
    protected override void _Animation_Idling()
    {
        if (!isDead)
        {
            if (enemyGround.OnGround())
            {
                if (isAttacking)
                {
                    ChangeAnime(AttackMove, 1,false);
                }
                else
                {
                    ChangeAnime(walkAnime, 0, false);
                }
            }
            else
            {
                if (isAttacking)
                {
                    ChangeAnime(AttackJump, 1, false);
                }
                else
                {
                    ChangeAnime(jumpAnime, 0, false);
                }
            }
        }
        else
        {
            ChangeAnime(deadAnime, 1, false);
        }
    }

}
