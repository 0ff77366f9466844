/*
 * Drives a boss that hops toward the player in repeated jumps and, when attackObject is set,
 * spawns it each time it lands. Each frame StatusUpdate either keeps a sleeping boss still until
 * the player comes close, or faces the player and watches enemyGround: a downward fall marks a
 * jump in progress, and touching down ends it. The canJump flag chains the cycle. Landing consumes
 * it and calls JumpCharging, which starts the Jumping coroutine at once or from the animation end
 * callback. Jumping sets the flag again after the jump interval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossJumping : WallkingSmallEnemy
{
    /// <summary>
    /// ジャンプの間隔の時間
    /// </summary>
    public float jumpIntervalTime = 2f;
    /// <summary>
    /// ランダムのジャンプの力の強さの倍率
    /// </summary>
    public float randomJumpMultiplyValue = 4;
    public float randomJumpMultiplyForceMin = 1f;
    public float randomJumpMultiplyForceMax = 4f;
    public float randomJumpIntarvalMin = 1f;
    public float randomJumpIntarvalMax = 4f;
    /// <summary>
    /// ジャンプ出来るかどうか
    /// </summary>
    public bool vMove = false;
    public float jumpForce;
    public SsAnimation jump_anime;
    public SsAnimation jumpCharge_anime;
    public bool isRandomJumpMultiplyForce;
    public bool isRandomJumpIntarval;
    public bool isWalk = false;
    public bool jumpCharge = true;
    public GameObject attackObject;
    public Transform spawnPosition;
    //-----------------------------------------
    protected bool isJumping;
    /// <summary>
    /// One-jump latch: cleared when a jump starts from the ground and set again by Jumping after
    /// its wait or by attackEnd. It starts true, so the first grounded frame begins a jump.
    /// </summary>
    protected bool canJump = true;
    /// <summary>
    /// The interval rolled last when isRandomJumpIntarval is on. It starts at 0, so the first jump
    /// always rolls a new one.
    /// </summary>
    protected float randomTimeIntarvalTimer;
    /// <summary>
    /// Sum of the intervals added since the last roll, compared with randomTimeIntarvalTimer in
    /// Jumping.
    /// </summary>
    protected float randomTimer;

    protected override bool StatusUpdate()
    {
        // The sleeping sound plays once per object, guarded by isPlayedSleeping.
        if (!isPlayedSleeping && IsSleepingCharactor)
        {
            isPlayedSleeping = true;
            SoundManager.PlaySE("EnemySleeping001");
        }

        if (!isDead)
        {
            DeadCheck();

            if (IsSleepingCharactor && isSleep)
            {
                // Horizontal speed is zeroed every frame while asleep; vertical speed is kept so
                // gravity still acts.
                gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, gameObject.GetComponent<Rigidbody2D>().velocity.y);

                if (!isAwaking)
                {
                    float distance;
                    // Wakes once the player is within SleepAwakeDistance; isAwaking then skips
                    // this range test on later frames.
                    bool inRange = CommonLib.InDistance(playerObj.transform.position, gameObject.transform.position, SleepAwakeDistance, out distance);
                    if (inRange)
                    {
                        SoundManager.PlaySE("EnemyAwake001");
                        isAwaking = true;
                    }
                }
            }
            else
            {
                TurnToThePlayer();

                // Grounded off Jump processing (GroundedがOFFの間はJUMP中として判別する)
                if (enemyGround.OnGround())
                {
                    // A landing counts only after a jump started and the body moved downward, so
                    // grounded frames right after launch do not end the jump.
                    if (isJumping && isFalling)
                    {
                        if (attackObject != null)
                        {
                            // The attack is parented to the boss's parent, and its x scale is ±1
                            // to match the boss's facing: localScale.x of 2 gives 1, of -2 gives
                            // -1.
                            GameObject attack = Instantiate(attackObject, spawnPosition.position, Quaternion.identity, transform.parent);
                            float sign = this.transform.localScale.x > 0 ? 1 : -1;
                            attack.transform.localScale = new Vector3(sign, 1f, 1f);
                            SoundManager.PlaySE("EnemyAttack014_2");
                        }
                        gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);

                        isJumping = false;
                        // Restores the gravity saved at Start; it was set to 1 while falling, and
                        // both changes depend on jumpCharge_anime being assigned.
                        if (jumpCharge_anime != null) GetComponent<Rigidbody2D>().gravityScale = saveGravity;
                    }
                    // Cleared on every grounded frame, so the next landing needs a fresh descent.
                    isFalling = false;
                    if (canJump)
                    {
                        // Cleared before charging so later grounded frames do not start a second
                        // jump while one is pending.
                        canJump = false;
                        JumpCharging();
                    }
                }
                else if (GetComponent<Rigidbody2D>().velocity.y < 0)
                {
                    // Airborne with downward speed marks the fall that the landing check requires.
                    isFalling = true;
                    if (isJumping)
                    {
                        if (jumpCharge_anime != null) GetComponent<Rigidbody2D>().gravityScale = 1f;
                    }
                }
            }
            return true;
        }
        return false;
    }

    protected override void MoveHorizonal()
    {
        // Base walking runs only when isWalk is set; otherwise horizontal speed comes from Jumping
        // alone.
        if (isWalk) base.MoveHorizonal();
    }

    protected override void MoveVertical()
    {
        // With vMove false, any upward speed is set to 0 on each physics step, including a launch
        // velocity set by Jumping.
        if (!vMove)
        {
            if (GetComponent<Rigidbody2D>().velocity.y > 0f)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0f);
            }
        }
    }

    /// <summary>
    /// Empty, so the per-frame idle hook that Start installs does nothing for this boss.
    /// </summary>
    protected override void _Animation_Idling()
    {
    }

    protected override void Death()
    {
        base.Death();
        SoundManager.PlaySE("EnemyAttack014_3");
        GameManager.BossCrushing(2f);
    }

    protected override void Reversal()
    {
        // Turning is blocked mid-jump so TurnToThePlayer cannot flip the boss in the air.
        if (!isJumping) base.Reversal();
    }

    /// <summary>
    /// ジャンプのアニメが終わった時のデリゲート
    /// </summary>
    /// <param name="ObjectControl">Object control.</param>
    protected bool _Animation_JumpFinished(GameObject ObjectControl)
    {
        return true;
    }

    protected virtual IEnumerator Jumping()
    {
        SoundManager.PlaySE("EnemyAttack014");

        isJumping = true;
        float velocityX = GetComponent<Rigidbody2D>().velocity.x;
        // The horizontal speed stays unchanged if isWalk is set or hMove is off; otherwise it is
        // recomputed from the gap to the player.
        if (!isWalk && hMove)
        {
            float sign = this.transform.localScale.x > 0 ? 1 : -1;
            // Horizontal speed grows with the X gap.
            // For example, player at x=12 and boss at x=17 gives distance 5, so speed is
            // ±1·moveSpeed. The sign is the opposite of localScale.x.
            float distance = Mathf.Abs(playerObj.transform.position.x - this.transform.position.x);
            velocityX = (sign * distance / 5f) * moveSpeed * -1;
        }
        float force = jumpForce;
        if (isRandomJumpMultiplyForce)
        {
            // ジャンプする高さをランダムの倍率で決める
            float multiplier = Mathf.Floor(UnityEngine.Random.Range(randomJumpMultiplyForceMin, randomJumpMultiplyForceMax));
            force += multiplier * randomJumpMultiplyValue;
        }
        GetComponent<Rigidbody2D>().velocity = new Vector2(velocityX, force);
        // ジャンプする時間をランダムで操作する
        if (isRandomJumpIntarval)
        {
            // randomTimer gains the interval waited since the last jump, so the interval is
            // re-rolled once the last one has been waited out.
            randomTimer += jumpIntervalTime;
            // With defaults, the first jump adds 2 to a timer of 0; 2 ≥ 0, so an interval such as
            // 3 is rolled and the timer reset. The next jump adds 3; 3 ≥ 3, so it rolls again.
            if (randomTimeIntarvalTimer <= randomTimer)
            {
                jumpIntervalTime = randomTimeIntarvalTimer = UnityEngine.Random.Range(randomJumpIntarvalMin, randomJumpIntarvalMax);
                randomTimer = 0;
            }
        }
        // The wait counts from launch, not landing. If it ends while airborne, the landing frame
        // finds canJump set and starts the next jump at once.
        yield return new WaitForSeconds(jumpIntervalTime);
        ChangeAnime("wait", 0);
        canJump = true;
    }

    protected virtual void JumpCharging()
    {
        // Jumping の飛び方に変更      
        if (jumpCharge)
        {
            // Clearing the idle hook and setting a single play with JumpChargeEnd as the end
            // callback makes the jump start when the current animation finishes its one play.
            animationUpdate = null;

            ssPartsRoot.TimesPlay = 1;
            ssPartsRoot.FunctionPlayEnd = JumpChargeEnd;
        }
        else
        {
            SoundManager.PlaySE("EnemyJump");
            ChangeAnime("jump", 1);
            StartCoroutine(Jumping());
        }
    }

    /// <summary>
    /// Called when the animation ends; a boss that died during the charge does not jump.
    /// </summary>
    public bool JumpChargeEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        if (!isDead)
        {
            SoundManager.PlaySE("EnemyJump");
            ChangeAnime("jump", 1);
            StartCoroutine(Jumping());
        }
        return true;
    }

    public bool attackEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        // Removes the end callback first so it runs only once, then reopens the jump latch if the
        // boss is alive.
        ssPartsRoot.FunctionPlayEnd = null;
        if (!isDead)
        {
            ChangeAnime("wait", 0);
            canJump = true;
        }
        return true;
    }
}
