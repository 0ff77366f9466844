/*
 * Drives a boss that repeatedly vanishes, reappears near the player at random and fires a laser.
 * Once awake, the first frame the player is within SleepAwakeDistance starts the cycle. WarpSearch
 * plays the dive animation and hides the collider object, and its end callback WarpEntryEnd starts
 * Warping. Warping probes spots with the checker object, teleports, attacks, waits 1 to 3 seconds
 * and calls WarpSearch again. StartWarp keeps StatusUpdate from starting the cycle twice, and
 * isSearching keeps two Warping runs from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossWarp : WallkingSmallEnemy
{
    public float warpDistanceX = 5f;
    public float warpDistanceY = 3f;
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
    public SsAnimation jumpCharge_anime;
    public bool isRandomJumpMultiplyForce;
    public bool isRandomJumpIntarval;
    public bool isWalk = false;
    public bool jumpCharge = true;
    public GameObject attackObject;
    public Transform spawnPosition;
    /// <summary>
    /// Probe moved to each candidate spot; its isCollision flag is cleared before a move and read
    /// one frame later.
    /// </summary>
    public WarpChecker checker;
    /// <summary>
    /// Turned off during the dive and back on 0.3 s after the boss reappears.
    /// </summary>
    public GameObject collider;
    //-----------------------------------------

    private bool isFindWarpPos;
    protected bool isJumping;
    protected bool canJump = true;
    protected float randomTimeIntarvalTimer;
    protected float randomTimer;

    /// <summary>
    /// Set once when the cycle starts and never cleared here, so later range checks are skipped.
    /// </summary>
    public bool StartWarp;
    private bool isSearching;

    protected override bool StatusUpdate()
    {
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
                gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, gameObject.GetComponent<Rigidbody2D>().velocity.y);

                if (!isAwaking)
                {
                    float distance;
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
                // The wake distance doubles as the trigger range for the first warp.
                if(!StartWarp)
                {
                    float distance;
                    bool inRange = CommonLib.InDistance(playerObj.transform.position, gameObject.transform.position, SleepAwakeDistance, out distance);
                    if (inRange)
                    {
                        StartWarp = true;
                        StartCoroutine(WarpSearch());
                    }
                }
                    
                // Facing still follows the player every frame of the cycle, through the base
                // Reversal.
                TurnToThePlayer();
            }
            return true;
        }
        return false;
    }

    protected override void MoveHorizonal()
    {
        if (isWalk) base.MoveHorizonal();
    }

    protected override void MoveVertical()
    {
        if (!vMove)
        {
            if (GetComponent<Rigidbody2D>().velocity.y > 0f)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0f);
            }
        }
    }

    protected override void _Animation_Idling()
    {
    }

    protected override void Death()
    {
        base.Death();
        SoundManager.PlaySE("EnemyAttack014_3");
        GameManager.BossCrushing(2f);
    }

    private IEnumerator WarpSearch()
    {
        SoundManager.PlaySE("EnemyWorp");
        ChangeAnime("WorpDive", 1);
        // The dive plays once with WarpEntryEnd registered for its end; this coroutine itself
        // finishes after one frame.
        ssPartsRoot.FunctionPlayEnd = WarpEntryEnd;
        collider.SetActive(false);       

        yield return 0;
        
    }

    public bool WarpEntryEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        // Unregisters itself first so later animations do not restart the warp.
        ssPartsRoot.FunctionPlayEnd = null;
        if (!isDead)
        {
            StartCoroutine(Warping());
        }
        return true;
    }

    public IEnumerator Warping()
    {
        // A second start while a search is running returns at once.
        if (isSearching) yield break;
        isSearching = true;

        isFindWarpPos = false;
        while (!isFindWarpPos)
        {
            if (isDead) yield break;
            checker.isCollision = false;
            // With warpDistanceX 5 the roll is in -5..5; any x between -4 and 4 is pushed to ±4 by
            // its sign, so 2.5 becomes 4 and -1 becomes -4. The boss lands 4 to 5 units to one
            // side of the player, and a roll of exactly 0 becomes 4.
            float x = UnityEngine.Random.Range(-warpDistanceX, warpDistanceX);
            float y = UnityEngine.Random.Range(-warpDistanceY, warpDistanceY);
            if (x > -4 && x < 4)
            {
                x = (x < 0) ? -4 : 4;
            }
            checker.transform.position = new Vector3(playerObj.transform.position.x + x, playerObj.transform.position.y + y, 0);

            // Waits one frame so the checker's collision state can update at its new position
            // before it is read.
            yield return 0;
            if (checker.isCollision) continue;
            // Spots at world y ≤ 2 or x ≤ 0 are rejected too and the loop rolls again, with no
            // attempt limit.
            if (checker.transform.position.y <= 2) continue;
            if (checker.transform.position.x <= 0) continue;
            isFindWarpPos = true;
        }

        isSearching = false;

        transform.position = checker.transform.position;

        ChangeAnime("WorpEntry", 1);
        yield return new WaitForSeconds(0.3f);
        collider.SetActive(true);
        ChangeAnime("AttackSign", 1);
        yield return new WaitForSeconds(1f);
        ChangeAnime("Attacking", 1);
        // The weapon sits under the boss's parent for 0.5 s; the null check below skips ForceEnd
        // if it was destroyed meanwhile.
        GameObject weapon = Instantiate(attackObject, spawnPosition.position, Quaternion.identity, transform.parent);
        weapon.transform.eulerAngles = new Vector3(0,0,(IsFacingRight) ? 180 : 0);
        SoundManager.PlaySE("EnemyLaser");
        yield return new WaitForSeconds(0.5f);
        if(weapon != null)
        {
            weapon.GetComponent<Laser>().ForceEnd();
        }
        ChangeAnime("AttackFin", 1);
        ChangeAnime("Wait", 0);
        float time = UnityEngine.Random.Range(1f,3f);
        yield return new WaitForSeconds(time);

        // Starting a new WarpSearch keeps the cycle going; after death it stops at WarpEntryEnd or
        // inside the search loop.
        StartCoroutine(WarpSearch());
    }

    public bool attackEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        // Clears the end callback and, if alive, returns to the wait animation and sets canJump.
        ssPartsRoot.FunctionPlayEnd = null;
        if (!isDead)
        {
            ChangeAnime("wait", 0);
            canJump = true;
        }
        return true;
    }
}
