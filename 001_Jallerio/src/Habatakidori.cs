/*
 * A flying enemy that always faces the player and moves in a loop around startPos. When the
 * player's "PlayerHead" trigger stays inside it while searching is allowed, it switches to Attack.
 * The first Attack frame starts ReleaseWind and attackTimer. ReleaseWind fires weaponObject
 * horizontally every AttackWaitTime seconds until the timer elapses and clears IsAttack.
 * ChangeWing then lasts one frame: it returns to Move and blocks searching for ResearchTime
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static CommonLib;

public class Habatakidori : EnemyBase
{
    public enum HabatakidoriState : int
    {
        Move,
        Attack,
        ChangeWing,
    }

    public HabatakidoriState state;
    [SerializeField]
    private SsAnimation attackAnimation;
    [SerializeField]
    private SsAnimation chargeOugiAnimation;
    [SerializeField]
    private SsAnimation chargeWingAnimation;
    [SerializeField]
    private SsAnimation standAnimation;
    [SerializeField]
    private float moveDistance;
    [SerializeField]
    private float moveForce;
    [SerializeField]
    private float attackTime;
    public bool isAttack;
    /// <summary>
    /// Phase of the Move path. It advances by moveSpeed per second and is kept across attacks.
    /// </summary>
    private float timeLine;
    [SerializeField]
    private GameObject waterSpawnPosition;
    [SerializeField]
    private GameObject weaponObject;
    [SerializeField]
    private float windSpeed;
    private bool onPlayersRight;
    [SerializeField]
    private float attackWaitTime;
    [SerializeField]
    private float windPressPower;

    public float ResearchTime = 1;
    /// <summary>
    /// Cleared on entering ChangeWing. Research sets it again ResearchTime seconds later.
    /// </summary>
    private bool canSearch = true;

    private PlayerControl playerControl;

    private Timer attackTimer;

    public HabatakidoriState State
    {
        get { return state; }
        set { state = value; }
    }

    public SsAnimation AttackAnimation
    {
        get
        {
            return attackAnimation;
        }

        set
        {
            attackAnimation = value;
        }
    }

    public SsAnimation ChargeOugiAnimation
    {
        get
        {
            return chargeOugiAnimation;
        }

        set
        {
            chargeOugiAnimation = value;
        }
    }

    public SsAnimation ChargeWingAnimation
    {
        get
        {
            return chargeWingAnimation;
        }

        set
        {
            chargeWingAnimation = value;
        }
    }

    public SsAnimation StandAnimation
    {
        get
        {
            return standAnimation;
        }

        set
        {
            standAnimation = value;
        }
    }

    public float MoveDistance
    {
        get
        {
            return moveDistance;
        }

        set
        {
            moveDistance = value;
        }
    }

    public float MoveForce
    {
        get
        {
            return moveForce;
        }

        set
        {
            moveForce = value;
        }
    }

    public float AttackTime
    {
        get
        {
            return attackTime;
        }

        set
        {
            attackTime = value;
        }
    }

    public bool IsAttack
    {
        get
        {
            return isAttack;
        }

        set
        {
            isAttack = value;
        }
    }

    public float TimeLine
    {
        get
        {
            return timeLine;
        }

        set
        {
            timeLine = value;
        }
    }

    public GameObject WaterSpawnPosition
    {
        get
        {
            return waterSpawnPosition;
        }

        set
        {
            waterSpawnPosition = value;
        }
    }

    public GameObject WeaponObject
    {
        get
        {
            return weaponObject;
        }

        set
        {
            weaponObject = value;
        }
    }

    public float WindSpeed
    {
        get
        {
            return windSpeed;
        }

        set
        {
            windSpeed = value;
        }
    }

    public bool OnPlayersRight
    {
        get
        {
            return onPlayersRight;
        }

        set
        {
            onPlayersRight = value;
        }
    }

    public float AttackWaitTime
    {
        get
        {
            return attackWaitTime;
        }

        set
        {
            attackWaitTime = value;
        }
    }

    public float WindPressPower
    {
        get
        {
            return windPressPower;
        }

        set
        {
            windPressPower = value;
        }
    }

    protected override void Start()
    {
        base.Start();

        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            playerControl = player.GetComponent<PlayerControl>();
        }

        // Re-captures the spawn position after base.Start, which serves as the centre of the Move
        // path.
        startPos = transform.position;

        attackTimer = new Timer();
        // In StatusUpdate, Update() returning true is taken as the attack period having ended.
        attackTimer.waitingTime = AttackTime;

        ChangeAnime("Walking", 0, false);
    }

    protected override bool StatusUpdate()
    {
        bool isAlive = base.StatusUpdate();
        if (isAlive)
        {
            CheckFacingRight();

            switch (State)
            {
                case HabatakidoriState.Move:

                    Vector3 pos = Vector3.zero;

                    TimeLine += Time.deltaTime * moveSpeed;

                    // x has amplitude 1 and frequency k = moveDistance * MoveForce, while y has
                    // amplitude k and frequency 1. For example, k = 2 gives x swinging ±1 twice
                    // for each ±2 swing of y.
                    pos.x = Mathf.Sin(TimeLine * moveDistance * MoveForce) * 1;
                    pos.y = Mathf.Sin(TimeLine) * 1 * moveDistance * MoveForce;
                    transform.position = startPos + pos;

                    break;

                case HabatakidoriState.Attack:

                    if (IsAttack)
                    {
                        if (attackTimer.Update())
                        {
                            State = HabatakidoriState.ChangeWing;
                            IsAttack = false;
                        }
                    }
                    else
                    {
                        // IsAttack is false only on the first Attack frame, so the wind starts
                        // once per attack.
                        AttackChargeEnd();
                    }
                    break;

                case HabatakidoriState.ChangeWing:
                    // Set before ChangeWingEnd starts Research, so searching stays off until that
                    // wait ends.
                    canSearch = false;
                    ChangeWingEnd();
                    break;
            }
        }
        return isAlive;
    }

    /// <summary>
    /// Has the SpriteStudio end-callback signature with defaults, so it can also be called
    /// directly, as here. It clears any pending end callback.
    /// </summary>
    bool AttackChargeEnd(Script_SpriteStudio_Root InstanceRoot = null,GameObject objectControll = null)
    {
        ssPartsRoot.FunctionPlayEnd = null;
        IsAttack = true;
        attackTimer.TimerReset();
        StartCoroutine(ReleaseWind());
        return true;
    }

    bool ChangeWingEnd(Script_SpriteStudio_Root InstanceRoot = null, GameObject objectControll = null)
    {
        ssPartsRoot.FunctionPlayEnd = null;
        State = HabatakidoriState.Move;
        ChangeAnime("Walking", 0, false);
        StartCoroutine(Research());
        return true;
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.IsPlaying() && canSearch)
        {
            switch (col.tag)
            {
                case "PlayerHead":

                    switch (State)
                    {
                        case HabatakidoriState.Move:
                            State = HabatakidoriState.Attack;
                            break;
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// プレイヤーキャラと自分の向きを、プレイヤーキャラの位置関係で自分の向きを調整する
    /// </summary>
    private void CheckFacingRight()
    {
        // True when the enemy is to the right of the player. It then turns to face left, and
        // otherwise to face right.
        OnPlayersRight = playerObj.transform.position.x < transform.position.x;
        if (OnPlayersRight)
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
    }

    IEnumerator Research()
    {
        yield return new WaitForSeconds(ResearchTime);
        canSearch = true;
        yield return null;
    }

    IEnumerator ReleaseWind()
    {
        float countDeltaTime = 0;
        int seCount = 0;
        ChangeAnime("AttackingAir", 0, false);
        // Ends as soon as the attack timer clears IsAttack or the enemy dies.
        while (!isDead && IsAttack)
        {
            // The counter starts at zero, so the first shot comes AttackWaitTime seconds after the
            // attack begins.
            if (countDeltaTime >= AttackWaitTime)
            {
                countDeltaTime = 0;
                Vector3 pos = WaterSpawnPosition.transform.position;
                GameObject weapon = Instantiate(weaponObject, pos, Quaternion.identity);
                // The shot flies at half of WindSpeed in the facing direction.
                weapon.GetComponent<Rigidbody2D>().velocity = new Vector2(WindSpeed * 0.5f * (IsFacingRight ? 1 : -1), 0);
				// seCount goes 0, 1, 2 over the shots, so the sound plays on every third shot,
				// starting with the third.
				if(seCount == 2)
				{
                    SoundManager.PlaySE("EnemyAttack001");
                    seCount = 0;
                }
				else
				{
                    seCount++;
				}
            }
            countDeltaTime += Time.deltaTime;
            yield return null;
        }
    }
}
