/*
 * Moves along a curve around startPos that is driven by the phase timeCount. The type picks the
 * curve. Each live update, calDistance compares the previous position with the current one to find
 * the direction of the last move and turns the enemy when that disagrees with its facing. It then
 * advances timeCount, and Move places the enemy directly on the curve. In Reversal mode the phase
 * direction follows facing, so each turn swings the enemy back along the same arc.
 */
using UnityEngine;

public class FlyingEnemy : EnemyBase
{
    public enum Type
    {
        Reversal,
        LoopLoop,
        Circle,
    }

    /// <summary>
    /// Tolerance used by Circle mode to treat x as being back at startPos.x.
    /// </summary>
    float TimeCountDiff = 0.001f;

    public Type type;

    public float moveDistance;

    /// <summary>
    /// Per-axis amplitude scale. In Reversal mode with testType set, it is overwritten with the
    /// absolute x and y distance to the player when an attack starts.
    /// </summary>
    public Vector2 force = Vector2.zero;

    public bool testType;

    public bool isTracking;

    public bool isAttacking = true;

    bool canReversal = true;

    /// <summary>
    /// Phase of the movement curves. Move turns it into the angle timeCount * moveSpeed * π.
    /// </summary>
    float timeCount;

    /// <summary>
    /// Position before the latest Move. calDistance compares it with the current position to see
    /// which way the enemy last moved.
    /// </summary>
    Vector2 savePos = Vector2.zero;

    void ReversalReset()
    {
        canReversal = true;
    }

    protected override void Start()
    {
        base.Start();
        savePos = startPos;
    }

    protected override bool StatusUpdate()
    {
        base.StatusUpdate();
        if (!isDead)
        {
            calDistance();

            // Must run after calDistance and before Move, so the next comparison covers exactly
            // one Move.
            savePos = transform.position;

            Move();
            return true;
        }
        return false;
    }

    void calDistance()
    {
        switch (type)
        {
            case Type.Reversal:
                if (testType)
                {
                    // The player counts as tracked when within 10 units horizontally. Only the
                    // first tracked frame with isAttacking false starts a new attack.
                    isTracking = Mathf.Abs(transform.position.x - playerObj.transform.position.x) < 10;
                    if (isTracking && !isAttacking)
                    {
                        isAttacking = true;
                        savePos = transform.position;
                        force.x = Mathf.Abs(transform.position.x - playerObj.transform.position.x);
                        force.y = Mathf.Abs(transform.position.y - playerObj.transform.position.y);
                    }
                }
                if (isAttacking)
                {
                    // The sign follows facing, so after a turn the phase runs backwards and the
                    // enemy retraces its arc.
                    timeCount -= Time.deltaTime / 10 * (IsFacingRight ? 1 : -1);

                    if (canReversal)
                    {
                        if (IsFacingRight)
                        {
                            if (savePos.x > transform.position.x)
                            {
                                Reversal();
                                canReversal = false;
                                // Only this mode blocks further turns, for 0.5 s, so small
                                // back-and-forth moves near the turning point cannot flip it again
                                // at once.
                                Invoke("ReversalReset", 0.5f);
                                if (testType)
                                {
                                    isAttacking = false;
                                }
                            }
                        }
                        else
                        {
                            if (savePos.x < transform.position.x)
                            {
                                Reversal();
                                canReversal = false;
                                Invoke("ReversalReset", 0.5f);
                                if (testType)
                                {
                                    isAttacking = false;
                                }
                            }
                        }
                    }
                }
                break;
            case Type.LoopLoop:
                timeCount -= Time.deltaTime / 10;
                if (IsFacingRight)
                {
                    if (savePos.x > transform.position.x)
                    {
                        Reversal();
                    }
                }
                else
                {
                    if (savePos.x < transform.position.x)
                    {
                        Reversal();
                    }

                }
                break;
            case Type.Circle:

                // Once x is back within TimeCountDiff of the start, the phase is reset to zero,
                // where the curve begins.
                if (startPos.x - TimeCountDiff <= transform.position.x)
                {
                    timeCount = 0;
                }

                if (IsFacingRight)
                {
                    if (savePos.x > transform.position.x)
                    {
                        Reversal();
                    }
                }
                else
                {
                    if (savePos.x < transform.position.x)
                    {
                        Reversal();
                    }

                }

                timeCount -= Time.deltaTime / 10;
                break;
        }
    }

    private void Move()
    {
        if (!isDead)
        {
            Vector3 pos = Vector3.zero;

            switch (type)
            {
                case Type.Circle:
                    // Because cos(θ - π) = -cos θ, pos.x is d·fx·(1 - cos θ). For example, with
                    // moveDistance 1 and force.x 2, x runs from startPos.x (θ = 0) to startPos.x -
                    // 4 (θ = π).
                    pos.x = Mathf.Cos(timeCount * moveSpeed * Mathf.PI - Mathf.PI) * moveDistance * force.x;
                    pos.x += moveDistance * force.x;
                    pos.y = Mathf.Sin(timeCount * moveSpeed * Mathf.PI) * moveDistance * force.y;
                    transform.position = startPos - pos;
                    break;
                case Type.Reversal:
                    // sin(θ - π/2) equals -cos θ, so x follows the same range as Circle. Only
                    // Circle's phase reset and the turn limit differ.
                    pos.x = Mathf.Sin(timeCount * moveSpeed * Mathf.PI - Mathf.PI / 2) * moveDistance * force.x;
                    pos.x += moveDistance * force.x;
                    pos.y = Mathf.Sin(timeCount * moveSpeed * Mathf.PI) * moveDistance * force.y;
                    transform.position = startPos - pos;
                    break;
                case Type.LoopLoop:
                    // Both axes share one sine, so the enemy slides back and forth on a straight
                    // segment through startPos.
                    pos.x = Mathf.Sin(timeCount * moveSpeed * Mathf.PI) * moveDistance * force.x;
                    pos.y = Mathf.Sin(timeCount * moveSpeed * Mathf.PI) * moveDistance * force.y;
                    transform.position = startPos + pos;
                    break;
            }
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
        }
    }
}
