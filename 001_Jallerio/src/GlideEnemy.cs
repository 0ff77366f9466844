/*
 * Waits until the player comes within findDistance to its left, then swoops repeatedly. It
 * snapshots the player's position and moves straight to it. It then moves to a point mirrored to
 * the player's other side at the same horizontal distance and at startPos height, and snapshots
 * the player again. Update makes the mode changes, and FixedUpdate moves the enemy toward the
 * current target. Turns are limited to one per WaitingReversalTime.
 */
using UnityEngine;

public class GlideEnemy : EnemyBase
{

    public enum Mode
    {
        Wait,
        FirstAttack,
        ReturnAttack,
        Died,
    }
    Mode mode;

    public SsAnimation moving_anime;
    public SsAnimation turn_anime;

    Vector3 playerPosition;

    Vector3 returnPosition;
    Vector2 playerDistance;
    PlayerControl playerControl;

    public float findDistance = 5f;

    public float WaitingReversalTime = 1f;

    public float homingSpeed = 8f;

    bool canReversal = true;

    void ReversalReset()
    {
        canReversal = true;
    }

    protected override void Start()
    {
        base.Start();
        mode = Mode.Wait;

        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            playerControl = player.GetComponent<PlayerControl>();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (isStarted)
        {
            switch (mode)
            {
                case Mode.Wait:
                    // playerControl is used without a null check, so a "Player"-tagged object must
                    // exist at Start.
                    if (playerControl.transform.position.x > transform.position.x - findDistance)
                    {
                        playerPosition = playerControl.transform.position;
                        mode = Mode.FirstAttack;
                        playerDistance = transform.position - playerPosition;
                    }
                    break;
                case Mode.FirstAttack:
                    // Exact equality works because MoveTowards returns the target itself once it
                    // is within one step.
                    if (playerPosition == transform.position)
                    {
                        int side = playerControl.transform.position.x > transform.position.x ? 1 : -1;
                        // Example: the enemy started 6 to the right of the snapshot at x 4, and
                        // the player is now left of it (side -1), so returnPosition.x = 4 - 6 =
                        // -2.
                        returnPosition.x = playerPosition.x + Mathf.Abs(playerDistance.x) * side;
                        returnPosition.y = startPos.y;
                        mode = Mode.ReturnAttack;

                        // ReversalCheck is true when the next target lies behind the current
                        // facing.
                        if (ReversalCheck(transform.position.x, returnPosition.x))
                        {
                            Reversal();
                        }
                    }
                    break;
                case Mode.ReturnAttack:
                    if (returnPosition == transform.position)
                    {
                        mode = Mode.FirstAttack;
                        playerPosition = playerControl.transform.position;

                        playerDistance = transform.position - playerPosition;

                        if (ReversalCheck(transform.position.x, playerPosition.x))
                        {
                            Reversal();
                        }
                    }
                    break;
            }
        }
    }

    bool ReversalCheck(float nowPosition, float nextPosition)
    {
        if (IsFacingRight)
        {
            if (nowPosition > nextPosition)
            {
                return true;
            }
        }
        else
        {
            if (nowPosition < nextPosition)
            {
                return true;
            }
        }
        return false;
    }

    void Reversal()
    {
        if (canReversal)
        {
            // Turning is blocked until ReversalReset runs WaitingReversalTime seconds later.
            // Requests made meanwhile are dropped, not queued.
            base.Reversal();
            canReversal = false;
            Invoke("ReversalReset",WaitingReversalTime);
        }
    }

    protected override void FixedUpdate()
    {
        if (GameManager.IsPlaying())
        {
            if (isStarted)
            {
                if (!isDead)
                {
                    switch (mode)
                    {
                        case Mode.FirstAttack:
                            firstAttackMotion();
                            break;
                        case Mode.ReturnAttack:
                            returnAttackMotion();
                            break;
                    }
                }
                else
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
                }
            }
        }
        else
        {
            // While the game is not playing, all velocity is cleared.
            gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }

    void firstAttackMotion()
    {
        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so homingSpeed is in units per
        // second.
        transform.position = Vector3.MoveTowards(transform.position, playerPosition, Time.deltaTime * homingSpeed);
    }

    void returnAttackMotion()
    {
        transform.position = Vector3.MoveTowards(transform.position, returnPosition, Time.deltaTime * homingSpeed);
    }

}
