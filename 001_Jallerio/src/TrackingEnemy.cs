/*
 * Runs a chasing enemy that moves straight toward the player only while it is within
 * trackingDistance and behind the player's facing direction. Update decides facing and the
 * onTracking flag, and for the Ghost type it shows that flag through the sprite colour.
 * FixedUpdate performs the movement while onTracking is set.
 */
using Library_SpriteStudio;
using UnityEngine;

public class TrackingEnemy : EnemyBase
{
    public enum Type
    {
        Ghost,
        Flying
    }

    public Type type = Type.Ghost;

    private PlayerControl playerControl;

    /// <summary>
    /// Written in Update and read in FixedUpdate; it is true only while the enemy is behind the
    /// player within trackingDistance.
    /// </summary>
    private bool onTracking;

    private bool onPlayersRight = true;
    public float trackingDistance = 15;

    protected override void Awake()
    {
        base.Awake();
        if (playerObj)
        {
            playerControl = playerObj.GetComponent<PlayerControl>();
        }
    }
    protected override void Update()
    {
        base.Update();

        if(isInitialized)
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


            // Tracking needs the player to face away. Example: the player faces right and the
            // enemy is on the player's left (onPlayersRight false), so it tracks. If the enemy
            // were on the player's right, it would be seen and stop.
            if (distance <= trackingDistance)
            {
                if (playerControl.IsFacingRight)
                {
                    if (onPlayersRight)
                    {
                        onTracking = false;
                    }
                    else
                    {
                        if(!onTracking)
                        {
                            onTracking = true;
                        }
                    }
                }
                else
                {
                    if (onPlayersRight)
                    {
                        if (!onTracking)
                        {
                            onTracking = true;
                        }
                    }
                    else
                    {
                        onTracking = false;
                    }
                }
            }
            else 
            {
                onTracking = false;
            }

            Color color;
            switch (type)
            {
                case Type.Ghost:
                    // The colour read here is replaced on the next line, so the ghost's look
                    // depends only on onTracking.
                    color = GetComponentInChildren<SpriteRenderer>().color;

                    // Ghosts are drawn white at 0.9 alpha while chasing and gray at 0.5 alpha
                    // otherwise; the Flying type keeps its colours.
                    color = onTracking ? Color.white : Color.gray;
                    color.a = onTracking ? 0.9f : 0.5f;
                    GetComponentInChildren<SpriteRenderer>().color = color;
                    break;
                case Type.Flying:
                    break;
            }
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
                    if (onTracking)
                    {
                        // MoveTowards moves at most moveSpeed * deltaTime per step and stops
                        // exactly on the player without overshooting. The movement ignores physics
                        // because it sets the position directly.
                        transform.position = Vector3.MoveTowards(transform.position, playerObj.transform.position, moveSpeed * Time.deltaTime);
                    }
                }
            }
            else
            {
                // Before the enemy has started, it only checks whether it is outside the screen,
                // passing false.
                CheckOutSideScreen(false);
            }
        }
    }

    /// <summary>
    /// Replaces the base damage handling. Any hit on a living enemy calls OnExplode, and hits after
    /// death do nothing.
    /// </summary>
    public override void Damage()
    {
        if(!isDead)
        {
            OnExplode();
        }
    }
}
