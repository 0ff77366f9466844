/*
 * Runs a floating enemy that bobs in place until the player comes within WakeDistance, turns
 * toward the player, then flies straight along the direction it ended up facing. StatusUpdate
 * drives a small state machine in the shared State field. CheckDistance moves Stand to Rotate.
 * Each Rotate frame registers rotateEnd as the SpriteStudio play-end callback, and when the
 * "AttackSign" animation finishes that callback moves the state to Fire. Damage and death are
 * routed through the EnemyBase overrides.
 */
using Library_SpriteStudio;
using UnityEngine;

public class Sumiika : EnemyBase
{
    private PlayerControl playerControl;

    //待機から動き始める距離設定
    [SerializeField]
    private float wakeDistance;
    /// <summary>
    /// Current behaviour state; StatusUpdate only acts on Stand, Rotate and Fire, so any other
    /// value leaves the enemy where it is.
    /// </summary>
    [SerializeField]
    private SumiikaState state;
    [SerializeField]
    private GameObject effectObject;
    [SerializeField]
    private float effectDestroyTime;
    [SerializeField]
    private float rotateSpeedRatio;
    [SerializeField]
    private SsAnimation standAnimation;

    [SerializeField]
    private float homingSpeed;
    private Vector3 findPlayerPosition;

    private Vector3 movePos;   
    /// <summary>
    /// Parameters passed straight to CommonLib.PingPong to get the vertical bob offset while
    /// standing.
    /// </summary>
    public float PingPongForce = 1, PingPongDuration = 1, PingPongOffset = 1;
    public int PingPongDirection = 1;
    /// <summary>
    /// Degrees subtracted from the aim angle in Rotating, so that the sprite's own forward
    /// direction lines up with the player.
    /// </summary>
    public float Offset = 45;

    public enum SumiikaState
    {
        Stand,
        Rotate,
        Fire,
        Bom,
        Damage,
        Die
    }

    #region Properties
    public float WakeDistance 
    {
        get { return wakeDistance; }
        set { wakeDistance = value; }
    }

    public SumiikaState State
    {
        get { return state; }
        set { state = value; }       
    }

    public GameObject EffectObject
    {
        get { return effectObject; }
        set { effectObject = value; }
    }

    public float EffectDestroyTime 
    {
        get { return effectDestroyTime; }
        set { effectDestroyTime = value; }
    }

    public float RotateSpeedRatio 
    {
        get { return rotateSpeedRatio; }
        set { rotateSpeedRatio = value; }
    }

    public SsAnimation StandAnimation
    {
        get { return standAnimation; }
        set { standAnimation = value; }
    }

    public float HomingSpeed
    {
        get { return homingSpeed; }
        set { homingSpeed = value; }        
    }
    #endregion

    protected override void Start()
    {
        base.Start();

        GameObject objPlayer = GameObject.FindWithTag("Player");
        if (objPlayer != null)
            playerControl = objPlayer.GetComponent<PlayerControl>();

        State = SumiikaState.Stand;
        ChangeAnime("Wait");
    }
    /// <summary>
    /// SpriteStudio play-end callback registered by the Rotate state. It clears itself first so it
    /// cannot fire again for a later animation. It switches to Fire only if the enemy is still
    /// alive, and it returns true in every case.
    /// </summary>
    public bool rotateEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = null;
        if (!isDead)
        {
            state = SumiikaState.Fire;
            SoundManager.PlaySE("EnemyMove001");
        }
        return true;
    }

    protected override bool StatusUpdate()
    {
        bool isUpdate = base.StatusUpdate();

        switch (State)
        {
            case SumiikaState.Stand:
                {
                    // Only y is ever written into movePos, so the bob is a vertical offset from
                    // startPos and x stays at the spawn position.
                    movePos.y = CommonLib.PingPong(PingPongForce, PingPongDuration, PingPongOffset, PingPongDirection);
                    transform.position = startPos + movePos;
                    CheckDistance();
                }
                break;
            case SumiikaState.Rotate:
                {
                    Rotating();
                    // Re-registered every Rotate frame, so the switch to Fire happens when the
                    // "AttackSign" animation ends and not when the rotation reaches the target.
                    ssPartsRoot.FunctionPlayEnd = rotateEnd;
                    ChangeAnime("AttackSign", 1);
                }
                break;
            case SumiikaState.Fire:
                {
                    // Fire has no exit here; the enemy keeps flying until Damage or death changes
                    // the state.
                    ChangeAnime("Attacking");
                    Firing();
                }
                break;
            default:
                break;
        }
        return isUpdate;
    }

    System.Collections.IEnumerator wait()
    {
        yield return new WaitForSeconds(0.5f);

        rotateEnd(null, null);
    }

    /// <summary>
    /// Eases the enemy's z rotation toward the player. Example: with the enemy at (0,0) and the
    /// player at (3,3.5), pos is (3,3), atan2 gives 45 degrees, and subtracting Offset 45 gives 0.
    /// With rotateSpeedRatio 5 at 60 fps, Slerp covers about 8% of the remaining turn each frame.
    /// </summary>
    void Rotating()
    {
        //目標の座標↓
        Vector3 pos = playerObj.transform.position - transform.position - new Vector3(0, 0.5f, 0);

        //向きたい方向のベクトルから、-180～180度で表した角度を求める
        float angle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg - Offset;
        // The Slerp factor is Time.deltaTime * rotateSpeedRatio, so the turn slows as it nears the
        // target and never quite snaps onto it.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.deltaTime * rotateSpeedRatio);
    }

    void Firing()
    {
        if (!isDead)
        {
            // Moves along the object's own left axis converted to world space, so the direction
            // comes from the rotation reached in Rotate, at HomingSpeed units per second.
            transform.position += transform.TransformDirection(Vector3.left) * HomingSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Uses the 2D distance, so any z difference is ignored. The player position is stored when the
    /// enemy wakes.
    /// </summary>
    void CheckDistance()
    {
        //待機から起動へ切替
        float distance = Vector2.Distance(playerControl.transform.position, transform.position);
        //Mathf.Abs()絶対値の意味
        if (Mathf.Abs(distance) < WakeDistance)
        {
            State = SumiikaState.Rotate;

            //発射時に判定される方向に向く
            findPlayerPosition = playerObj.transform.position;
        }
    }

    public override void Damage()
    {
        base.Damage();

        // Damage is not a case in StatusUpdate's switch, so after a hit the enemy stops bobbing
        // and moving.
        State = SumiikaState.Damage;
    }

    protected override void Death()
    {
        base.Death();
        // Making the Rigidbody2D non-kinematic hands the dead enemy over to the physics
        // simulation.
        GetComponent<Rigidbody2D>().isKinematic = false;
    }

}
