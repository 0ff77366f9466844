/*
 * Runs a stationary enemy that keeps facing the player and, at a fixed interval, charges and then
 * sprays a stream of water shots toward it. StatusUpdate counts idle time. AttackCharging
 * registers chargeEnd as the SpriteStudio play-end callback. When the "charge" animation finishes,
 * chargeEnd starts the ReleaseWater coroutine. That coroutine owns the isAttacking flag until the
 * burst ends, and the idle timer does not advance while the flag is set.
 */
using Library_SpriteStudio;
using UnityEngine;

public class Teponabe : EnemyBase
{
    public SsAnimation chargeAnimation;
    public SsAnimation attackFirstAnimation;
    public SsAnimation attackSecondAnimation;
    //攻撃時の追加オブジェクト（攻撃射出したいもの）設定場所
    public GameObject weaponObject;
    public GameObject waterSpawnPosition;
    /// <summary>
    /// True from the start of the charge until ReleaseWater finishes; while it is set, no new
    /// charge can start.
    /// </summary>
    public bool isAttacking;

    private PlayerControl playerControl;

    private const float ReversalRotation = 180;

    public float waterSpeed = 200;
    public float attackTime = 3;
    public float attackWaitSpeedTime = 0.2f;
    private bool onPlayersRight = true;
    private float time = 0;
    /// <summary>
    /// Idle seconds counted in StatusUpdate before a new charge starts; this is the interval
    /// StatusUpdate actually checks.
    /// </summary>
    public float ATtackInterval = 1f;
    [Header("攻撃間隔")]
    public float attackInterval = 1;


    protected override void Start()
    {
        base.Start();

        GameObject objPlayer = GameObject.FindWithTag("Player");
        if (objPlayer != null)
            playerControl = objPlayer.GetComponent<PlayerControl>();
    }

    protected override bool StatusUpdate()
    {
        bool isUpdate = base.StatusUpdate();
        if (!isUpdate)
        {
            // Stops any running water burst when the base class reports no update.
            StopAllCoroutines();
            return false;
        }

        // True when the player's x is less than this enemy's x; the enemy is then turned to face
        // left, and otherwise to face right.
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
        // 常時攻撃
        if (!isAttacking)
        {
            time += Time.deltaTime;
            if (time >= ATtackInterval)
            {
                time = 0;
                AttackCharging();
            }
            return true;
        }

        return true;
    }

    /// <summary>
    /// Empty override, so this enemy applies no horizontal movement of its own.
    /// </summary>
    protected override void MoveHorizonal()
    {
    }
    /// <summary>
    /// Each branch returns without changing the animation, so idling leaves whatever animation is
    /// already playing.
    /// </summary>
    protected override void _Animation_Idling()
    {
        if (!isStarted)
        {
            return;
        }

        if (isDead)
        {
            return;
        }
    }

    /// <summary>
    /// Starts the charge-up. The chain continues only through the play-end callback once "charge"
    /// finishes.
    /// </summary>
    protected virtual void AttackCharging()
    {
        isAttacking = true;
        ssPartsRoot.FunctionPlayEnd = chargeEnd;
        ChangeAnime("charge",1,false);
    }

    private void Attack()
    {
        // Started by name, which lets the StopAllCoroutines call in StatusUpdate end it.
        StartCoroutine("ReleaseWater");
    }

    /// <summary>
    /// トリガーから水を出す
    /// </summary>
    System.Collections.IEnumerator ReleaseWater()
    {
        float sinceLastShot = 0;
        float attackTimeCounter = 0;

        //追加した効果音の全体制御に使うカウンター3回に1回SE鳴らしたいのでカウンタ初期化
        int seCount = 0;

        // After the wait, the loop emits shots until attackTime seconds have passed, then clears
        // isAttacking so the idle timer can run again.
        yield return new WaitForSeconds(attackInterval);
        // 発射状態
        ChangeAnime("attackFirst");
        // Emits for attackTime seconds; with defaults of 3 and 0.2 that is about 15 shots. The
        // first shot waits one full gap because sinceLastShot starts at 0.
        while(attackTimeCounter <= attackTime)
        {
            attackTimeCounter += Time.deltaTime;
            if(sinceLastShot >= attackWaitSpeedTime)
            {
                GameObject weapon = Instantiate(weaponObject, waterSpawnPosition.transform.position, Quaternion.identity, transform.parent);
                NabeWater nabeWater = weapon.GetComponentInChildren<NabeWater>();
                // The shot direction follows facing at the moment of firing. With the default
                // waterSpeed of 200, the velocity is (200,0) when facing right and (-200,0) when
                // facing left.
                int dir = IsFacingRight ? 1 : -1;
                nabeWater.Direction(dir);
                weapon.GetComponent<Rigidbody2D>().velocity = new Vector2(waterSpeed * dir, 0);

                sinceLastShot = 0;
                //追加で鍋の効果音がいっぱい鳴るのを調整３回に１回ならす
                if (seCount == 2)
                {
                    SoundManager.PlaySE("EnemyAttack005");
                    seCount = 0;
                }
                else
                {
                    seCount++;
                }
            }
            sinceLastShot += Time.deltaTime;
            yield return null;
        }

        isAttacking = false;
        ChangeAnime("wait");
    }
    /// <summary>
    /// Play-end callback for the charge animation. It unregisters itself before starting the burst
    /// so the next animation's end does not fire another one.
    /// </summary>
    public bool chargeEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = null;

        Attack();
        return true;
    }
}
