/*
 * Homes in on the player. Each live update, if the player is within disTance, it turns to face the
 * player and moves straight toward them at moveSpeed units per second, playing a sound once per
 * approach. Outside that range it zeroes its horizontal velocity and re-arms the sound.
 */
using UnityEngine;

public class HormingEnemy : EnemyBase
{

    public float moveDistance;

    public Vector2 force = Vector2.zero;

    public SsAnimation moving_anime;

    public bool testType;

    public bool isTracking;

    public float disTance = 10;

    public bool isAttacking = true;

    bool canReversal = true;

    bool firstMove = false;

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
            savePos = transform.position;

            Move();
            return true;
        }
        return false;
    }


    private void Move()
    {
        if (!isDead)
        {
            float dis = (playerObj.transform.position - transform.position).magnitude;

            if (dis < disTance)
            {
                if (!firstMove)
                {
                    // firstMove stays set while the player is in range, so the sound plays once
                    // each time the player enters it.
                    firstMove = true;
                    SoundManager.PlaySE("EnemyMove001");
                }
                TurnToThePlayer();
                
                // The position is set directly, so the Rigidbody2D velocity plays no part in the
                // approach.
                transform.position = Vector3.MoveTowards(transform.position, playerObj.transform.position, Time.deltaTime * moveSpeed);
            }
            else
            {
                firstMove = false;
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
            }
        }
    }
}
