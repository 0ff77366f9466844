/*
 * Controls an enemy that walks back and forth and periodically stops to blow a bubble that floats
 * away. Each status update in the Walk state sets the horizontal velocity, flips direction
 * whenever walkTimer fires, and switches to Bubble when bubbleTimer fires. In the Bubble state the
 * enemy is held still and Bubble() starts a chain of animation-end callbacks. Bubble plays
 * "AttackingGround" and hands over to BubbleStart, which launches the MakeBubble coroutine and
 * plays "AttackingAir". BubbleEnd then clears the callback and returns the enemy to Walk. Reversal
 * is registered with EnemyGround, so the ground probe can turn the enemy around between timer
 * flips.
 */
using Library_SpriteStudio;
using Utilities.Jallerio;
using UnityEngine;
using System.Collections;

/// <summary>
/// あわがに
/// </summary>
public class Awagani : EnemyBase
{
    /// <summary>
    /// Walk moves and turns on timers; Bubble keeps the enemy still while the two-part bubble
    /// animation runs, and BubbleEnd sets the state back to Walk.
    /// </summary>
    public enum AwaganiState
    {
        Walk,//移動
        Bubble,//あわ
    }

    /// <summary>
    /// 作成したオブジェクトを浮かせるための作成位置調整
    /// </summary>
    private const float MakedBubbleUpPosition = 1.2f;

    #region privateFields
    /// <summary>
    /// Both timers take their waiting times once, in Start, so changing WalkReverseTime or
    /// NextBubbleTime afterwards does not reach them. Reversal resets walkTimer, so after a ground
    /// turn the periodic turn starts counting again from that moment.
    /// </summary>
    private CommonLib.Timer walkTimer = new CommonLib.Timer();
    private CommonLib.Timer bubbleTimer = new CommonLib.Timer();

    public AwaganiState state;
    #endregion

    #region editorFields
    [SerializeField]
    private SsAnimation attackAnimation;
    [SerializeField]
    private SsAnimation bubbleAnimation;
    [SerializeField]
    private SsAnimation chargeAnimation;
    [SerializeField]
    private SsAnimation standAnimation;
    [SerializeField]
    private SsAnimation walkAnimation;

    [SerializeField]
    private float walkSpeed;
    [SerializeField]
    private float nextBubbleTime;
    [SerializeField]
    private float walkReverseTime;

    [SerializeField]
    private Vector3 addBubbleScale;
    /// <summary>
    /// Not serialized: Start derives it from AddBubbleScale, so the bubble rises a little with each
    /// growth step.
    /// </summary>
    private Vector3 addBubblePosition;
    [SerializeField]
    private GameObject bubbleObject;
    [SerializeField]
    private float bubbleUpSpeed;
    [SerializeField]
    private float bubbleDestroyTime;
    [SerializeField]
    private float makeBubbleTime;

    [SerializeField]
    private EnemyGround enemyGround;
    [SerializeField]
    private GameObject groundObject;
    #endregion

    #region prpperty
    public AwaganiState State
    {
        get { return this.state; }
        set { this.state = value; }
    }

    public SsAnimation AttackAnimation
    {
        get { return this.attackAnimation; }
        set { this.attackAnimation = value; }
    }

    public SsAnimation BubbleAnimation
    {
        get { return this.bubbleAnimation; }
        set { this.bubbleAnimation = value; }
    }

    public SsAnimation ChargeAnimation
    {
        get { return this.chargeAnimation; }
        set { this.chargeAnimation = value; }
    }

    public SsAnimation StandAnimation
    {
        get { return this.standAnimation; }
        set { this.standAnimation = value; }
    }

    public SsAnimation WalkAnimation
    {
        get { return this.walkAnimation; }
        set { this.walkAnimation = value; }
    }

    public float WalkSpeed
    {
        get { return this.walkSpeed; }
        set { this.walkSpeed = value; }
    }

    /// <summary>
    /// あわを出す時間
    /// </summary>
    public float NextBubbleTime
    {
        get { return this.nextBubbleTime; }
        set { this.nextBubbleTime = value; }
    }

    public float WalkReverseTime
    {
        get { return this.walkReverseTime; }
        set { this.walkReverseTime = value; }
    }

    public Vector3 AddBubbleScale
    {
        get { return this.addBubbleScale; }
        set { this.addBubbleScale = value; }
    }

    public Vector3 AddBubblePosition
    {
        get { return this.addBubblePosition; }
        set { this.addBubblePosition = value; }
    }

    public GameObject BubbleObject
    {
        get { return this.bubbleObject; }
        set { this.bubbleObject = value; }
    }

    public float BubbleUpSpeed
    {
        get { return this.bubbleUpSpeed; }
        set { this.bubbleUpSpeed = value; }
    }

    public float BubbleDestroyTime
    {
        get { return this.bubbleDestroyTime; }
        set { this.bubbleDestroyTime = value; }
    }

    public float MakeBUbbleTime
    {
        get { return this.makeBubbleTime; }
        set { this.makeBubbleTime = value; }
    }

    public EnemyGround EnemyGround
    {
        get { return this.enemyGround; }
        private set { this.enemyGround = value; }
    }

    public GameObject GroundObject
    {
        get { return this.groundObject; }
        set { this.groundObject = value; }
    }

    /// <summary>
    /// Maps the facing flag to a sign: facing right gives 1 and facing left gives -1. The setter
    /// treats only exactly 1 as right, so any other value faces left. Multiplying by -1 therefore
    /// toggles the facing, for example 1 becomes -1, which sets IsFacingRight to false.
    /// </summary>
    public int WalkDirection
    {
        get { return this.IsFacingRight ? 1 : -1; }
        set { this.IsFacingRight = value == 1; }
    }
    #endregion

    #region setup

    protected override void Start ()
    {
        base.Start();

        walkTimer.waitingTime = this.WalkReverseTime;
        bubbleTimer.waitingTime = this.NextBubbleTime;

        this.WalkDirection = -1;
        this.State = AwaganiState.Walk;
        // The per-step rise is a fifth of the per-step vertical growth. For example, an
        // AddBubbleScale.y of 0.5 gives a rise of 0.1 on every 0.01 s tick in MakeBubble.
        this.AddBubblePosition = new Vector3(0, this.AddBubbleScale.y / 5, 0);

        // The delegate is registered only when an EnemyGround is assigned. Without one, only
        // walkTimer turns the enemy around.
        if (this.enemyGround)
            this.enemyGround.reversalDelegate = this.Reversal;
    }
    #endregion

    #region update
    protected override bool StatusUpdate()
    {
        bool isActive = base.StatusUpdate();

        if (isActive)
        {
            switch (this.State)
            {
                case AwaganiState.Walk:
                    {
                        // This is requested on every update while walking, including the first
                        // update after BubbleEnd switches the state back to Walk.
                        ChangeAnime("Walking");

                        if (walkTimer.Update())
                        {
                            WalkDirection *= -1;
                        }

                        // After the switch, the velocity assignment below still runs in this same
                        // update. The enemy therefore moves one more step before the Bubble branch
                        // stops it.
                        if (bubbleTimer.Update())
                        {
                            State = AwaganiState.Bubble;
                        }

                        // Only the x component is replaced; the current y velocity is kept so
                        // gravity and falling are not cancelled.
                        this.GetComponent<Rigidbody2D>().velocity = new Vector2(WalkSpeed * WalkDirection, GetComponent<Rigidbody2D>().velocity.y);

                        break;
                    }
                case AwaganiState.Bubble:
                    {
                        // Velocity is zeroed on every update of the Bubble state, not only when it
                        // is entered, so the enemy stays in place for the whole animation.
                        this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                        // isBubbling stays true until BubbleEnd, so the animation chain starts
                        // only once per Bubble state.
                        if (!isBubbling)
                        {
                            this.Bubble();
                        }
                        break;
                    }
            }
        }
        return isActive;
    }
#endregion

    bool isBubbling = false;
    /// <summary>
    /// Begins the bubble sequence. The end callback is set before the one-shot "AttackingGround"
    /// animation starts, so that BubbleStart runs when the animation finishes.
    /// </summary>
    private void Bubble()
    {

        isBubbling = true;

        this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        this.ssPartsRoot.FunctionPlayEnd = BubbleStart;
        this.ChangeAnime("AttackingGround", 1);
    }

    protected override void Reversal()
    {
        if (!isDead)
        {
            this.WalkDirection *= -1;
            // The GroundObject's local x is mirrored together with the direction, which keeps the
            // probe on the side the enemy now faces. For example, a local x of 0.8 becomes -0.8.
            var pos = this.GroundObject.transform.localPosition;
            pos.x *= -1;
            this.GroundObject.transform.localPosition = pos;
            this.walkTimer.TimerReset();
        }
    }


    /// <summary>
    /// Spawns the bubble under the "LevelView" object and grows it every 0.01 s until
    /// bubbleScalingTimer fires. It then hands the bubble to the Bubble component's Float with an
    /// upward speed and a destroy time. If the enemy dies while the bubble is still growing, the
    /// loop exits and the bubble is destroyed.
    /// </summary>
    IEnumerator MakeBubble()
    {
        SoundManager.PlaySE("EnemyAttack006");

        CommonLib.Timer bubbleScalingTimer = new CommonLib.Timer();
        bubbleScalingTimer.waitingTime = this.MakeBUbbleTime;

        Vector3 startPos = this.gameObject.transform.position;
        // Spawns the bubble MakedBubbleUpPosition (1.2) units above the enemy's position.
        startPos += new Vector3(0, MakedBubbleUpPosition, 0);
        var bubble = Instantiate(this.BubbleObject,
                                 startPos,
                                 Quaternion.identity,
                                 GameObject.Find("LevelView").transform) as GameObject;

        bool growing = true;
        while (growing && !isDead)
        {
            yield return new WaitForSeconds(0.01f);

            if (bubble != null)
            {
                // Each tick adds AddBubbleScale to the scale and AddBubblePosition to the
                // position, so the bubble swells upward while it stays attached.
                bubble.gameObject.transform.localScale += AddBubbleScale;
                bubble.gameObject.transform.position += AddBubblePosition;

                if (bubbleScalingTimer.Update())
                {
                    // Inside this class the name Bubble refers to the method, so global:: is
                    // needed to reach the Bubble component type.
                    global::Bubble b = bubble.GetComponent<global::Bubble>();
                    b.Float(new Vector3(0, this.BubbleUpSpeed, 0), BubbleDestroyTime);

                    growing = false;
                }
            }
            else
                growing = true;
        }

        if (isDead && bubble != null)
            Destroy(bubble);
    }

    /// <summary>
    /// Runs when "AttackingGround" ends. If the enemy is alive, it starts the bubble coroutine and
    /// chains to BubbleEnd through "AttackingAir". If the enemy is dead, it only clears the
    /// callback, so the chain stops.
    /// </summary>
    public bool BubbleStart(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {

        if (!isDead)
        {
            StartCoroutine(MakeBubble());
            this.ssPartsRoot.FunctionPlayEnd = this.BubbleEnd;
            this.ChangeAnime("AttackingAir", 1);
        }
        else {
            this.ssPartsRoot.FunctionPlayEnd = null;

        }
        return true;
    }
    /// <summary>
    /// Ends the sequence: clears the callback, allows a new bubble and returns to walking. On the
    /// next update bubbleTimer continues counting toward the next bubble.
    /// </summary>
    public bool BubbleEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        this.ssPartsRoot.FunctionPlayEnd = null;
        this.isBubbling = false;
        this.State = AwaganiState.Walk;
        return true;
    }

}
