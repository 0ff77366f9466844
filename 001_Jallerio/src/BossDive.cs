/*
 * Controls a boss that, once awake and with the player in range, loops through appearing, waiting,
 * diving out of reach and resurfacing facing the player. StatusUpdate handles sleeping and waking;
 * the first in-range check after waking sets DiveStart and runs Entry. When the "Entry" animation
 * ends, EntryEnd starts the endless Diving coroutine. Damage stops every coroutine and runs
 * damageDive, which resurfaces the boss and then starts Diving again. The jump methods form their
 * own chain: JumpCharging, then optionally JumpChargeEnd, then Jumping, which sets canJump again
 * after the interval. Death stops all coroutines so none of these sequences can continue.
 */
using System;
using UnityEngine;
using System.Collections;

public class BossDive : WallkingSmallEnemy
{
    #region field
    public bool vMove;

    /// <summary>
    /// ジャンプ力
    /// </summary>
    public float jumpForce;
    /// <summary>
    /// 次ジャンプするまでの時間（クールタイム
    /// </summary>
    public float jumpIntervalTime = 2f;
	
    /// <summary>
    /// ジャンプアニメーション
    /// </summary>
    public SsAnimation jumpCharge_anime;

    /// <summary>
    /// ジャンプ力を乱数で乗算させるか
    /// </summary>
    public bool isRandomJumpMultiplyForce;
    /// <summary>
    /// randomJumpMultiplyForceがTrueの時のジャンプ力の乗算値
    /// </summary>
    public float randomJumpMultiplyValue = 4f;
    public float randomJumpMultiplyForceMin = 1f;
    public float randomJumpMultiplyForceMax = 4f;

    /// <summary>
    /// ジャンプの間隔を乱数で変更させるか
    /// </summary>
    public bool isRandomJumpIntarval;
    public float randomJumpIntarvalMin = 1f;
    public float randomJumpIntarvalMax = 4f;
    public bool isWalk;

    public GameObject attackObject;

    public Transform spawnPosition;
	
    public WarpChecker checker;

    private bool isFindWarpPos = false;

    #endregion

    #region 使用状態の可否
    /// <summary>
    /// ジャンプチャージするか
    /// </summary>
    public bool jumpCharge = true;

    /// <summary>
    /// ジャンプ可能か
    /// </summary>
    protected bool canJump = true;

    /// <summary>
    /// ジャンプ中か
    /// </summary>
    protected bool isJumping;
    #endregion

    /// <summary>
    /// Support the random jump interval: randomTimeIntarvalTimer holds the last rolled interval and
    /// randomTimer adds up the intervals waited since that roll.
    /// </summary>
    protected float randomTimeIntarvalTimer;
    protected float randomTimer;

    public float warpDistanceX = 5f;
    public float warpDistanceY = 3f;

    /// <summary>
    /// ダイブの準備が完了したか
    /// </summary>
    public bool DiveStart;

    /// <summary>
    /// These colliders are turned off while the boss is submerged, so it cannot touch or be hit
    /// during that phase, and turned back on when it resurfaces.
    /// </summary>
    public BoxCollider2D []collider;

    bool isSearching;

    protected override void Start()
    {
        base.Start();

        var position = this.gameObject.transform.position;
        // Moves the boss to depth 30. The distance checks in StatusUpdate copy the player's z into
        // the compared position, so this depth does not affect the range tests.
        position.z = 30;
        transform.position = position;

        if (GameMaster.GetGameMode() == GameMode.PlayEdit)
        {
            ChangeAnime("Wait");
        }
    }

    protected override bool StatusUpdate()
    {
        if (!this.isPlayedSleeping && this.IsSleepingCharactor)
        {
            this.isPlayedSleeping = true;
            SoundManager.PlaySE("EnemySleeping001");
        }

        if (!isDead)
        {
            this.DeadCheck();

            // While asleep, horizontal motion is stopped. Once the player comes within
            // SleepAwakeDistance, the wake sound plays a single time because isAwaking blocks
            // repeats.
            if (this.IsSleepingCharactor && isSleep)
            {
                gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, gameObject.GetComponent<Rigidbody2D>().velocity.y);
                if (!isAwaking)//目覚めている状態は繰り返さない
                {
                    float _dummy;
                    Vector3 battlePosition = transform.position;
                    battlePosition.z = playerObj.transform.position.z;
                    bool inRange = CommonLib.InDistance(playerObj.transform.position, battlePosition, SleepAwakeDistance, out _dummy);
                    if (inRange)
                    {
                        SoundManager.PlaySE("EnemyAwake001");
                        isAwaking = true;
                    }
                }
            }
            else
            {//起きている状態
             //プレイヤーとの距離
				
				if(!DiveStart)
				{
					float _dummy;
					Vector3 battlePosition = transform.position;
					battlePosition.z = playerObj.transform.position.z;
					// DiveStart is set before Entry starts, so the dive loop is started only once,
					// not on every update while the player stays in range.
					bool inRange = CommonLib.InDistance(playerObj.transform.position, battlePosition, SleepAwakeDistance,out _dummy);
					if(inRange)
					{
						DiveStart = true;
						StartCoroutine(Entry());
                    }
                }

            }
            // Returns true whenever the boss is alive, whether asleep or awake; it returns false
            // once dead.
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void MoveHorizonal()
    {
        if(isWalk){
            base.MoveHorizonal();
        }
    }

    protected override void MoveVertical()
    {
        // Unless vMove is set, any upward velocity is cut to 0, so the boss cannot rise under
        // physics.
        if(!vMove){
            if (GetComponent<Rigidbody2D>().velocity.y > 0)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0);
            }
        }
    }

    protected override void _Animation_Idling()
    {
    }

    protected override void Death()
    {
        // Coroutines are stopped first, so Diving or damageDive cannot switch colliders or
        // animations back on after death. isKinematic is cleared so the body is simulated by
        // physics again.
        StopAllCoroutines();
        GetComponent<Rigidbody2D>().isKinematic = false;
        base.Death();
        SoundManager.PlaySE("EnemyAttack014_3");
        GameManager.BossCrushing(2f);
    }

    /// <summary>
    /// 歩行反転処理。
    /// </summary>
    protected override void Reversal()
    {
        // The base turn is skipped while isJumping is set.
        if (isJumping)
        {
            return;
        }

        base.Reversal();
    }

    protected bool _Animation_JumpFinished(GameObject ObjectControl)
    {
        return true;
    }

    /// <summary>
    /// ジャンプ処理
    /// </summary>
    protected virtual IEnumerator Jumping()
    {
        SoundManager.PlaySE("EnemyAttack014");

        isJumping = true;
        // By default the jump keeps the current horizontal velocity. When the boss is not walking
        // but hMove is set, it is replaced by a speed based on the gap between the absolute x
        // positions. Example: a positive scale x gives reversal 1; with player x 12, boss x 2 and
        // moveSpeed 1, distance is 10 and velocityX is 1 * 10 / 5 * 1 * -1 = -2.
        float velocityX = this.GetComponent<Rigidbody2D>().velocity.x;

        if (!isWalk && hMove)
        {
            float reversal = this.transform.localScale.x > 0 ? 1 : -1;
            float distance = Mathf.Abs( Mathf.Abs(playerObj.transform.position.x) - Mathf.Abs(transform.position.x));
            velocityX = reversal * distance / 5 *  moveSpeed * -1;
        }

        float force = jumpForce;

        //ジャンプ力を乱数で変動させる処理
        if (isRandomJumpMultiplyForce)
        {
            // Floor turns the float roll into a whole number, so with 1 to 4 it is 1, 2 or 3 (4
            // only on an exact maximum roll). The result is added, not multiplied: jumpForce 10,
            // multiplier 2 and value 4 give 18.
            float multiplier = Mathf.Floor(UnityEngine.Random.Range(randomJumpMultiplyForceMin,randomJumpMultiplyForceMax));
            force = force + (multiplier * randomJumpMultiplyValue);
        }
        
        //設定されたベクトルにてジャンプ処理
        this.GetComponent<Rigidbody2D>().velocity = new Vector2(velocityX, force) ;

        //ジャンプの時間を乱数で調整する処理
        if(isRandomJumpIntarval){
            // randomTimer gains the interval waited since the last jump, so the interval is
            // re-rolled once the last one has been waited out.
            randomTimer += jumpIntervalTime;
            // Example: starting from 0, the first jump adds 2 to randomTimer and rolls, say, 3,
            // then clears randomTimer. The next jump adds 3, so 3 <= 3 rolls again.
            if(randomTimeIntarvalTimer <= randomTimer){
                jumpIntervalTime = randomTimeIntarvalTimer = UnityEngine.Random.Range(randomJumpIntarvalMin,randomJumpIntarvalMax);
                randomTimer = 0;
            }
        }

        // Jumping is allowed again only after the interval, and the boss plays "wait" during the
        // pause.
        yield return new WaitForSeconds (jumpIntervalTime);
        ChangeAnime("wait");//攻撃はせずにじっとしているようにさせるアニメーション
        canJump = true;
    }

    /// <summary>
    /// ジャンプ前にチャージするかを判断し、チャージしないならジャンプ
    /// </summary>
    protected virtual void JumpCharging()
    {
        if (jumpCharge)
        {
            // With charging, the current animation is set to play once and JumpChargeEnd starts
            // the jump when it finishes; without charging, the jump starts immediately.
            animationUpdate = null;
            this.ssPartsRoot.TimesPlay = 1;
            this.ssPartsRoot.FunctionPlayEnd = this.JumpChargeEnd;
        }
        else
        {
            SoundManager.PlaySE("EnemyJump");
            ChangeAnime("jump", 1);
            StartCoroutine(Jumping());
        }
    }

    public override void Damage()
    {
        base.Damage();
        // The running dive loop is stopped and replaced by damageDive, which starts Diving again
        // itself at the end.
        StopAllCoroutines();
        StartCoroutine(damageDive());
    }

    IEnumerator damageDive()
    {
        SoundManager.PlaySE("EnemyDive");
        ChangeAnime("Dive", 1);
        yield return 0;
        // The boss stays under for 1 to 4 s, then resurfaces facing the player, and Diving
        // restarts 1.5 s after the "Entry" animation begins.
        float time = UnityEngine.Random.Range(1f, 4f);
        yield return new WaitForSeconds(time);
        foreach (var item in collider)
        {
            item.enabled = true;
        }
        TurnToThePlayer();
        ChangeAnime("Entry", 1);
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(Diving());
    }

    IEnumerator Entry()
    {
        isSearching = false;
        TurnToThePlayer();
        ChangeAnime("Entry", 1);
        // The callback set here starts Diving once the one-shot "Entry" animation ends.
        this.ssPartsRoot.FunctionPlayEnd = EntryEnd;

        foreach (var item in collider)
        {
            item.enabled = true;
        }
        yield return 0;
    }

    public bool EntryEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = null;
        if (!isDead)
        {
            StartCoroutine(Diving());
        }
        return true;
    }

    /// <summary>
    /// Never returns on its own: each pass waits 2 to 6 s and dives, then after 1.5 s turns the
    /// colliders off for 1 to 4 s. It then turns them back on and resurfaces facing the player.
    /// Only StopAllCoroutines, called from Damage or Death, ends it.
    /// </summary>
    public IEnumerator Diving()
    {
        // Gravity is removed so the boss holds its height during the loop.
        this.GetComponent<Rigidbody2D>().gravityScale = 0;
        while (true)
        {
            ChangeAnime("Wait");
            float time = UnityEngine.Random.Range(2f, 6f);
            yield return new WaitForSeconds(time);
            SoundManager.PlaySE("EnemyDive");
            ChangeAnime("Dive", 1);
            yield return new WaitForSeconds(1.5f);
            ChangeAnime("standby");
            foreach (var item in collider)
            {
                item.enabled = false;
            }
            time = UnityEngine.Random.Range(1f, 4f);
            yield return new WaitForSeconds(time);
            foreach (var item in collider)
            {
                item.enabled = true;
            }
            ChangeAnime("Entry", 1);
            TurnToThePlayer();
            yield return new WaitForSeconds(1.5f);
        }
    }

    public bool JumpChargeEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        if (!isDead)
        {
            SoundManager.PlaySE("EnemyJump");
            ChangeAnime("jump", 1);
            StartCoroutine(Jumping());
        }
        return true;
    }

    /// <summary>
    /// Clears the callback, and for a living boss returns to the "wait" animation and allows the
    /// next jump.
    /// </summary>
    public bool attackEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = null;
        if (!isDead)
        {
            ChangeAnime("wait");

            canJump = true;

        }

        return true;
    }
}
