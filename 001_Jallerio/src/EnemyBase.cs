/*
 * Shared enemy base: it caches components, runs per-frame logic only near the player, and handles
 * damage, turning, invincibility and death. Update works only while GameManager reports play. The
 * first playing frame restores the gravity Start zeroed, and later frames call StatusUpdate and
 * clamp fall speed once the enemy is started and in range. CheckOutSideScreen measures distance to
 * the player on a timer. ChangeOutSideScreen then freezes and hides a far enemy or restores a near
 * one, setting isStarted on first arrival. EnemyBody delegates wired in Start feed Damage and
 * Reversal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Utilities.Jallerio;

public class EnemyBase : MonoBehaviour
{
    /// <summary>
    /// Largest downward speed allowed; Update raises any lower y velocity to this, so -20 becomes
    /// -15.
    /// </summary>
    private const float FallSpeedLimiter = -15.00f;
    /// <summary>
    /// Base seconds between range checks, scaled by distance while the enemy is out of range.
    /// </summary>
    private const float DefaultInScreenCheckTime = 0.5f;
    /// <summary>
    /// Also the upper bound of the random death torque and the lower bound of the aim range in
    /// IsTargetIsForward.
    /// </summary>
    public const float DefaultDeathSpin = 50f;
    public const int DefaultMoveDirection = -1;
    ///// <summary>
    ///// 自分の画像
    ///// </summary>
    public GameObject editorSprite;
    public Script_SpriteStudio_Root ssPartsRoot;
    public UnityEngine.Vector3 InitPos;

    /// <summary>
    /// ダメージを食らった時点で無敵状態に入るか
    /// </summary>
    public bool canInvincible = false;

    public bool IsShurikenDamage = false;

    //-------------
    /// <summary>
    /// 敵の無敵時間
    /// </summary>
    public float invincibleInterval = 3f; // 無敵時間
    public int invincibleFlashing = 5; // パチパチ回数

    public int HP = 1;
    /// <summary>
    /// 手裏剣に当たって倒されるかどうか
    /// </summary>
    public bool canDamagingShuriken = true;
    /// <summary>
    /// 上に乗って倒されることができるかどうか
    /// </summary>
    public bool canDamagingStamp = true;
    public bool canBeReversedFromOutside = true;
    public bool isKillItIfOutOfStage = true;

    /// <summary>
    /// Starts true, so an enemy counts as hidden until a range check finds the player near.
    /// </summary>
    [SerializeField]
    private bool isOutSideScreen = true;

    protected GameObject playerObj;
    protected GameObject explosion;

    protected bool isInvincible = false;
    /// <summary>
    /// Cleared for the 0.2 s of a running _Reversal so overlapping turn requests are ignored.
    /// </summary>
    protected bool canRevarsal = true;
    /// <summary>
    /// Player distance within which the enemy counts as on screen.
    /// </summary>
    protected float awakeDistance = 26f;
    protected Vector3 startPos;
    protected bool isInitialized = false;
    protected bool isDead = false;
    /// <summary>
    /// Set only by ChangeOutSideScreen on first arrival in range; until then StatusUpdate and the
    /// movement hooks do not run.
    /// </summary>
    protected bool isStarted = false;
    protected bool isDamaging;
    public bool hMove = true;
    public float moveSpeed = 2f;

    public SsAnimation wait_anime;
    public SsAnimation dead_anime;
    public string deadAnime = "Dead";

    
    /// <summary>
    /// Per-frame animation hook run by Update while playing; Start sets it to _Animation_Idling and
    /// Death clears it.
    /// </summary>
    protected VoidDelegate animationUpdate;

    protected VoidDelegate damageDelegate;

    protected bool isRebuildAnimationObject = false;
    
    /// <summary>
    /// 重力の保管場所
    /// </summary>
    protected float saveGravity = 1f;
    /// <summary>
    /// Rigidbody state saved on leaving range and put back on returning.
    /// </summary>
    private bool forOutSideScreenKinematic;
    private Vector2 forOutSideScreenVelocity;

    [HideInInspector]
    private CommonLib.Timer checkScreenTimer = new CommonLib.Timer();

    protected VoidDelegate OutSideScreenCallBack, InScreenCallBack;

    protected List<Collider2D> collider2ds = new List<Collider2D>();
    protected List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();

    public bool IsOutSideScreen
    {
        get { return isOutSideScreen; }
        set { isOutSideScreen = value; }
    }

    public bool IsFacingRight { get; protected set; }

    protected Rigidbody2D rigidbody2d;

    protected virtual void Awake()
    {
        // Without the GameMaster singleton the component removes itself and skips the rest of
        // setup.
        if (!SingletonMonoBehaviour<GameMaster>.Instance)
        {
            Debug.LogWarning("GameMaster not found.", this);
            Destroy(this);
            return;
        }

        playerObj = GameObject.FindWithTag("Player");
        explosion = GameManager.Effect.Explosion;

        rigidbody2d = gameObject.GetComponent<Rigidbody2D>();

        foreach (var col in GetComponents<Collider2D>())
        {
            collider2ds.Add(col);
        }
        foreach (var child in GetComponentsInChildren<Collider2D>())
        {
            // GetComponentsInChildren also returns the object's own components, so root colliders
            // and sprites are listed twice; both entries always get the same state.
            collider2ds.Add(child);
        }

        foreach (var sprite in GetComponents<SpriteRenderer>())
        {
            spriteRenderers.Add(sprite);
        }

        foreach (var spriteChild in GetComponentsInChildren<SpriteRenderer>())
        {
            spriteRenderers.Add(spriteChild);
        }
    }

    // Use this for initialization
    protected virtual void Start()
    {
        startPos = transform.position;
        // Moves the enemy one unit back on z before recording the start position.
        startPos.z--;
        transform.position = startPos;
        animationUpdate = _Animation_Idling;
        InitPos = startPos;

        EnemyBody body = gameObject.GetComponentInChildren<EnemyBody>();
        // The body child forwards turn and damage events to this object's overridable Reversal and
        // Damage.
        if (body)
        {
            body.ReversalDelegate = Reversal;
            body.DamageDelegate = Damage;
        }

        // 重力をかけない処理
        if (!isDead)
        {
            // Gravity stays 0 until Update's first playing frame restores this saved value.
            saveGravity = rigidbody2d.gravityScale;
            rigidbody2d.gravityScale = 0f;
        }

        // 画面外で回っている時の処理です。
        if (rigidbody2d != null)
        {
            // Initial snapshot, so a restore before any save uses the rigidbody's own settings.
            forOutSideScreenKinematic = rigidbody2d.isKinematic;
            forOutSideScreenVelocity = rigidbody2d.velocity;
        }
        

        // 動かす時は消す処理
        if (FindObjectOfType<GameMaster>() != null)
        {
            // In PlayEdit mode colliders become triggers; in other modes the editor sprite is
            // destroyed.
            if (GameMaster.GetGameMode() == GameMode.PlayEdit)
            {
                // Collider2D isTrigger のバグのせいでここにいます
                foreach (var col in collider2ds)
                {
                    col.isTrigger = true;
                }
            }
            else if (editorSprite != null)
            {
                Destroy(editorSprite);
            }
        }
        // Outside PlayEdit a forced check runs at once, so the enemy is shown or hidden from the
        // start.
        if (GameMaster.GetGameMode() != GameMode.PlayEdit)
        {
            checkScreenTimer.waitingTime = DefaultInScreenCheckTime;
            CheckOutSideScreen(true);
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (GameManager.IsPlaying())
        {
            AnimationUpdate();

            // The first playing frame only restores gravity; StatusUpdate and range checks begin
            // on the next one.
            if (!isInitialized)
            {
                isInitialized = true;
                // 強制スタートの時用の保険
                if (!isDead)
                {
                    rigidbody2d.gravityScale = saveGravity;
                }
            }
            else
            {
                if (isStarted && !IsOutSideScreen)
                {
                    StatusUpdate();

                    if (rigidbody2d != null)
                    {
                        if (rigidbody2d.velocity.y < FallSpeedLimiter) rigidbody2d.velocity = new Vector2(rigidbody2d.velocity.x, FallSpeedLimiter);
                    }
                }
                // Runs even while hidden, so a far enemy can return when the player approaches.
                CheckOutSideScreen();
            }
        }
    }

    /// <summary>
    /// The base version only runs DeadCheck while alive and reports whether it did.
    /// </summary>
    protected virtual bool StatusUpdate()
    {
        if (!isDead)
        {
            DeadCheck();
            return true;
        }
        return false;
    }

    protected virtual void CheckOutSideScreen(bool forciblyOperate = false)
    {
        if (enabled && playerObj != null)
        {
            // Runs when the timer elapses or when forced from Start.
            if (checkScreenTimer.Update() || forciblyOperate)
            {
                float distance;
                var playerPos = playerObj.transform.position;
                // A forced check before play measures from GameManager's start position instead of
                // the player.
                if (forciblyOperate && !GameManager.IsPlaying())
                {
                    playerPos = GameManager.GetStartPosition();
                }
                // z is copied from the player so only x and y count toward the distance.
                var pos = transform.position; pos.z = playerPos.z;
                var inScreen = CommonLib.InDistance(playerPos, pos, awakeDistance, out distance);
                // Out of range, the wait grows with distance: at distance 40 the next check comes
                // after 0.5 × 40 = 20 s; in range it stays 0.5 s.
                if (!inScreen)
                {
                    // 画面外にいる場合、遠いほど更新時間を長くする
                    checkScreenTimer.waitingTime = DefaultInScreenCheckTime * distance;
                }
                else
                {
                    checkScreenTimer.waitingTime = DefaultInScreenCheckTime;
                }
                // Run as a coroutine because hiding waits 0.1 s first.
                StartCoroutine(ChangeOutSideScreen(inScreen, forciblyOperate));
            }
        }
    }

    private IEnumerator ChangeOutSideScreen(bool inScreen, bool forciblyOperate = false)
    {
        if (inScreen)
        {
            // Acts only on a change of state unless forced; dead enemies are left as they are.
            if (IsOutSideScreen || forciblyOperate)
            {
                if (!isDead)
                {
                    // リジッドボディの状態を復元
                    if (rigidbody2d != null)
                    {
                        // Restores the physics state saved when the enemy was hidden.
                        rigidbody2d.isKinematic = forOutSideScreenKinematic;
                        rigidbody2d.velocity = forOutSideScreenVelocity;
                    }
                    foreach (Collider2D col in collider2ds)
                    {
                        if (col != null) col.enabled = true;
                    }
                    foreach (SpriteRenderer sprite in spriteRenderers)
                    {
                        if (sprite != null) sprite.enabled = true;
                    }
                    if (ssPartsRoot != null)
                        ssPartsRoot.AnimationPause(false);

                    if (InScreenCallBack != null) InScreenCallBack();

                    // First arrival in range starts the enemy's logic.
                    isStarted = true;
                    IsOutSideScreen = false;
                    if (ssPartsRoot != null)
                        ssPartsRoot.transform.parent.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (!IsOutSideScreen || forciblyOperate)
            {
                if (!isDead)
                {
                    // Hiding takes effect 0.1 s after the out-of-range result.
                    yield return new WaitForSeconds(0.1f);

                    // リジッドボディの状態を保存して画面外の間は待機させる(オイラー角は操作されないため別で操作しておく)
                    if (rigidbody2d != null)
                    {
                        forOutSideScreenKinematic = rigidbody2d.isKinematic;
                        forOutSideScreenVelocity = rigidbody2d.velocity;
                        // Kinematic with zero velocity holds the enemy in place while hidden.
                        rigidbody2d.isKinematic = true;
                        rigidbody2d.velocity = new Vector2(0, 0);
                    }
                    foreach (Collider2D col in collider2ds)
                    {
                        if (col != null) col.enabled = false;
                    }
                    foreach (SpriteRenderer sprite in spriteRenderers)
                    {
                        if (sprite != null) sprite.enabled = false;
                    }
                    if (ssPartsRoot != null)
                        ssPartsRoot.AnimationPause(true);
                    
                    if (OutSideScreenCallBack != null) OutSideScreenCallBack();

                    IsOutSideScreen = true;
                    if (ssPartsRoot != null)
                        ssPartsRoot.transform.parent.gameObject.SetActive(false);
                }
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        // Movement hooks run only while playing and in range; otherwise velocity is zeroed every
        // step.
        if (GameManager.IsPlaying() && !IsOutSideScreen)
        {
            if (isStarted)
            {
                if (!isDead)
                {
                    MoveHorizonal();
                    MoveVertical();
                }
                else
                {
                    // A dead enemy keeps falling but loses horizontal speed.
                    rigidbody2d.velocity = new Vector2(0, rigidbody2d.velocity.y);
                }
            }
        }
        else
        {
            rigidbody2d.velocity = Vector2.zero;
        }
    }

    void AnimationUpdate()
    {
        if (animationUpdate != null)
        {
            animationUpdate();
        }
    }

    protected virtual void MoveVertical()
    {
    }

    protected virtual void MoveHorizonal()
    {
    }

    public bool IsDead()
    {
        return isDead;
    }

    protected virtual void Reversal()
    {
        // Turning needs play, life, hMove and no turn already in progress.
        if (GameManager.IsPlaying() && !isDead && hMove && canRevarsal) StartCoroutine(_Reversal());
    }

    public void ReversalFromOutside()
    {
        // Outside callers can turn the enemy only when canBeReversedFromOutside is set.
        if(canBeReversedFromOutside) Reversal();
    }

    protected IEnumerator _Reversal()
    {
        // A turn takes 0.2 s: facing and x scale flip after 0.1 s, and horizontal velocity is
        // mirrored after another 0.1 s, so (2, y) becomes (-2, y).
        canRevarsal = false;
        yield return new WaitForSeconds(0.1f);
        IsFacingRight = !IsFacingRight;
        var enemyScale = this.transform.localScale;
        enemyScale.x *= -1;
        this.transform.localScale = enemyScale;
        yield return new WaitForSeconds(0.1f);
        rigidbody2d.velocity = new Vector2(-rigidbody2d.velocity.x, rigidbody2d.velocity.y);
        canRevarsal = true;
        yield return null;
    }
   
    public virtual void Damage()
    {
        // While invincible no HP is lost and no new invincibility starts, but IsShurikenDamage is
        // still cleared below.
        if (!isInvincible)
        {
            if (!isDead)
            {
                HP--;

                // damageDelegate runs after HP drops and before DeadCheck, so it sees the reduced
                // HP.
                if (damageDelegate != null) damageDelegate();

                DeadCheck();
            }
            // Invincibility starts only if the hit did not kill.
            if (canInvincible && !isDead)
            {
                StartCoroutine(OnInvincibleState());
            }
        }
        IsShurikenDamage = false;
    }

    public virtual void ForceDead()
    {
        if (!isDead)
        {
            // HP 0 makes DeadCheck call Death.
            HP = 0;

            if (damageDelegate != null) damageDelegate();

            DeadCheck();
        }
    }

    protected virtual void OnExplode()
    {
        // The explosion gets a random z rotation between 0 and 359.
        Quaternion rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 359f));
        Instantiate(explosion, this.transform.position, rotation);
    }

    protected virtual void Death()
    {
        if (!isDead)
        {
            // isDead is set first so this body runs once; overrides still run their own code after
            // base.Death.
            isDead = true;

            // 殺した敵の情報をゲームマネージャーに送る
            if (GameMaster.GetGameMode() == GameMode.PlayUser ||
                GameMaster.GetGameMode() == GameMode.PlayStory ||
                GameMaster.GetGameMode() == GameMode.PlayEvent)
            {
                // Kills are reported by object name only in the user, story and event play modes.
                GameManager.KillingEnemy(gameObject.name);
            }

            // °゜.+(๑/Ⅲ＼๑)+.゜°
            rigidbody2d.gravityScale = 2f;
            rigidbody2d.fixedAngle = false;
            // With DefaultDeathSpin 50 the torque is random in -50..50; rotation is unlocked first
            // so it spins.
            rigidbody2d.AddTorque(UnityEngine.Random.Range(-50f, DefaultDeathSpin));
            // Every collider becomes a trigger, letting the body fall through the stage.
            foreach (var col in GetComponents<Collider2D>())
            {
                col.isTrigger = true;
            }
            foreach (var col in GetComponentsInChildren<Collider2D>())
            {
                col.isTrigger = true;
            }

            ChangeAnime(deadAnime, 1);

            animationUpdate = null;
        }
    }

    /// <summary>
    /// Call every frame, checks to see if unit is dead
    /// </summary>
    protected virtual void DeadCheck()
    {
        if (HP <= 0 && !isDead)
        {
            Death();
        }

        // Removal below x -2 does not depend on HP, so a living enemy past that line is destroyed
        // too.
        if (transform.position.x < -2 && isKillItIfOutOfStage)
        {
            Destroy(this.gameObject);
        }
    }
    
    protected virtual void _Animation_Idling()
    {

    }
    

    protected virtual bool ChangeAnime(string name, int timesPlay = 0, bool isForce = false)
    {
        // Returns false without restarting when the named animation is already current, unless
        // isForce is set; otherwise plays it timesPlay times and returns true.
        if (ssPartsRoot.IndexAnimation == ssPartsRoot.IndexGetAnimation(name) && !isForce) return false;
        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation(name), timesPlay,
                                    -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
        return true;
    }

    public bool IsTargetIsForward(Vector3 targetPosition)
    {
        bool result = false;

        float aim = CommonLib.GetAim(transform.position, targetPosition);
        // An aim magnitude from 50 (DefaultDeathSpin) to 130 counts as not forward regardless of
        // facing.
        if (Mathf.Abs(aim) >= DefaultDeathSpin && Mathf.Abs(aim) <= 130)
        {
            return false;
        }

        var directionCheck = CommonLib.GetDirectionForX(targetPosition, transform.position);

        // Forward means the target's x direction matches the facing; a direction of 0 gives false.
        if (IsFacingRight && directionCheck == 1)
        {
            result = true;
        }
        else if(!IsFacingRight && directionCheck == -1)
        {
            result = true;
        }

        return result;
    }

    public void TurnToTheObject(Vector3 targetPosition)
    {
        var directionCheck = CommonLib.GetDirectionForX(targetPosition, transform.position);

        // Turns only on a mismatch; direction 0 leaves facing as is. Reversal's 0.2 s guard keeps
        // calls made every frame from flipping twice.
        if (IsFacingRight && directionCheck == -1)
        {
            Reversal();
        }
        else if (!IsFacingRight && directionCheck == 1)
        {
            Reversal();
        }
    }

    public void TurnToThePlayer()
    {
        TurnToTheObject(playerObj.transform.position);
    }

    protected virtual IEnumerator OnInvincibleState()
    {
        isInvincible = true;
        float timeCounter = 0.0f;
        int invincibleCount = 0;


        // Duration is summed frame time against invincibleInterval, and the sprite root toggles
        // every invincibleFlashing frames. With 5 and 3, it blinks every 5 frames for about 3 s.
        while(timeCounter <= invincibleInterval)
        {
            timeCounter += Time.deltaTime;

            invincibleCount++;
            if (invincibleCount >= invincibleFlashing)
            {
                invincibleCount = 0;
                ssPartsRoot.gameObject.SetActive(!ssPartsRoot.gameObject.activeSelf);
            }

            yield return null;

        }
        isInvincible = false;
        // Ensures the sprite ends visible whatever state the last toggle left.
        ssPartsRoot.gameObject.SetActive(true);

        yield break;
    }
}
