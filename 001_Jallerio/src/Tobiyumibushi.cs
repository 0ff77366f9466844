/*
 * Runs a hovering archer that bobs in place, keeps facing the player, and shoots one arrow per
 * attack cycle when the player comes within AttackDistance. The cycle is chained through
 * SpriteStudio play-end callbacks: "AttackSign" ends in chargeEnd, "Attacking" ends in attackEnd,
 * and "AttackFin" ends in changeMove. Attack sets canReleaseArrow, and FixedUpdate then spawns the
 * arrow and applies its force. isAttacking stays true from the charge until changeMove, which
 * blocks overlapping cycles.
 */
using Library_SpriteStudio;
using UnityEngine;

public class Tobiyumibushi : EnemyBase
{
    public SsAnimation chargeAnimation;
    public SsAnimation attackAnimation;
    public GameObject weaponObject;
    public GameObject arrowSpawnPosition;

    private Vector3 movePos;
    /// <summary>
    /// Set by AttackCharging and cleared only by changeMove, so StatusUpdate cannot start a second
    /// charge mid-cycle.
    /// </summary>
    private bool isAttacking = false;
    /// <summary>
    /// One-shot request set by Attack and consumed by FixedUpdate, so each attack cycle spawns a
    /// single arrow.
    /// </summary>
    private bool canReleaseArrow;
    private bool isLongTarget;

    private PlayerControl playerControl;

    private const float ReversalRotation = 180;

    public float arrowRotation = -20;
    public float arrowUpForce = 30;
    public float arrowSpeed = 100;
    public float arrowTorque = 5;
    public float longPosition = 20;
    public float addArrowLongSpeed = 200;
    public float PingPongForce = 1, PingPongDuration = 1, PingPongOffset = 1;
    public int PingPongDirection = 1;
    public float AttackDistance = 6;
    private bool onPlayersRight = true;

    protected override void Start()
    {
        base.Start();
        isRebuildAnimationObject = true;

        GameObject objPlayer = GameObject.FindWithTag("Player");
        if (objPlayer != null)
            playerControl = objPlayer.GetComponent<PlayerControl>();
    }

    protected override bool StatusUpdate()
    {
        bool isUpdate = base.StatusUpdate();
        if(!isUpdate)
        {
            StopAllCoroutines();
            return false;
        }

        // True when the player's x is less than this enemy's x; the enemy is turned to face left
        // in that case and to face right otherwise.
        onPlayersRight = playerObj.transform.position.x < transform.position.x;
        
        if(onPlayersRight)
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

        // Only y is set in movePos, so the archer bobs vertically around startPos and x stays
        // fixed.
        movePos.y = CommonLib.PingPong(PingPongForce, PingPongDuration, PingPongOffset, PingPongDirection);
        transform.position = startPos + movePos;

        float distance = Vector2.Distance(playerControl.transform.position, transform.position);
        // long
        isLongTarget = longPosition < distance;

        if (!isAttacking)
        {
            if(distance < AttackDistance)
            {
                AttackCharging();
                return true;
            }
        }

        return true;
    }

    protected override void MoveHorizonal()
    {
    }

    protected override void _Animation_Idling()
    {
        if (!isStarted)
        {
            ChangeAnime("Move");
            return;
        }

        if (isDead)
        {
            ChangeAnime("Dead");
            return;
        }
    }

    protected virtual void AttackCharging()
    {
        isAttacking = true;

        ssPartsRoot.FunctionPlayEnd = chargeEnd;
        ChangeAnime("AttackSign", 1,false);
    }

    /// <summary>
    /// Play-end callback for "AttackSign". It clears itself, then moves on to the shooting
    /// animation only if the archer is alive.
    /// </summary>
    public bool chargeEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = null;
        if (!isDead)
        {
            Attack();
        }
        return true;
    }
    private void Attack()
    {
        ssPartsRoot.FunctionPlayEnd = attackEnd;
        ChangeAnime("Attacking", 1, false);
        canReleaseArrow = true;
    }

    /// <summary>
    /// Play-end callback for "Attacking". It swaps in changeMove so the end of "AttackFin" finishes
    /// the cycle.
    /// </summary>
    public bool attackEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {

        ssPartsRoot.FunctionPlayEnd = changeMove;
        ChangeAnime("AttackFin", 1, false);

        return true;
    }
    /// <summary>
    /// Final step of the cycle: it clears the callback and isAttacking and returns to the "Move"
    /// animation, after which a new charge can start.
    /// </summary>
    public bool changeMove(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {

        ssPartsRoot.FunctionPlayEnd = null;
        isAttacking = false;
        ChangeAnime("Move");

        return true;
    }

    private void FixedUpdate()
    {
        if (!canReleaseArrow)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        // The flag is cleared before spawning, so a later physics step cannot release a second
        // arrow from the same request.
        canReleaseArrow = false;
        SoundManager.PlaySE("EnemyAttack006");


        GameObject arrow = Instantiate(weaponObject, arrowSpawnPosition.transform.position, Quaternion.identity, transform.parent);

        // When the player is to the left, the arrow goes left with a tilt of arrowRotation (-20 by
        // default); otherwise it goes right with a fixed 184-degree turn.
        int dir = onPlayersRight ? -1 : 1;
        float rotation = onPlayersRight ? arrowRotation : 184;

        // Example with defaults: speed is 100, or 300 with the long-target bonus, so the force is
        // (-300, 30) toward a distant player on the left.
        float speed = arrowSpeed;

        if (isLongTarget)
        {
            speed += addArrowLongSpeed;
        }

        arrow.transform.Rotate(0, 0, rotation);

        arrow.GetComponent<Rigidbody2D>().AddForce(new Vector2(speed * dir, arrowUpForce));
    }

    protected override void Death()
    {
        base.Death();
        // Switching the body to non-kinematic lets physics take over the dead archer.
        rigidbody2d.isKinematic = false;
    }
}
