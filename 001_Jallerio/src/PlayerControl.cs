/*
 * Moves and animates the playable character on a Rigidbody2D. Update reads keyboard, gamepad or
 * touch input into direction and jump and attack flags. StateUpdate turns sensor results into
 * ground, dash, braking and wall-slide state, and FixedUpdate converts that state into velocity
 * and forces. For a new state, ChangeState stops every coroutine and runs ChangeAnimation, which
 * swaps sprite roots and ends with UpdateStatus applying per-character stats and weapons. Damage,
 * death, braking, wall jumps and the goal sequence run as coroutines sharing the same flags. Awake
 * and then init must run before play, since they fill rigid, stageLogic and inputController.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Common;
using System;
using System.Collections.Generic;
using Utilities.Jallerio;

/// <summary>
/// Each member is a separate power of two, including the four UserState bits from 0x1000 to 0x8000,
/// so values can be combined with | and tested with HasFlag; the type field starts as Nindo alone.
/// </summary>
[Flags]
public enum PlayerType
{
    Nindo    = 0x0001,
    Super   = 0x0002,
    Enemy   = 0x0004,
    Warp    = 0x0008,
    UserState1  = 0x1000,
    UserState2  = 0x2000,
    UserState3  = 0x4000,
    UserState4  = 0x8000
}


public class PlayerControl : MonoBehaviour {

    /// <summary>
    /// The integer values are used directly: ChangeState copies them into currentCharacter, and
    /// Config.CharaName is indexed with (int)state to build every voice clip name, so reordering
    /// members changes which name each character uses.
    /// </summary>
    public enum PlayerState : int
    {
        AGIRA = 0,
        PIGUMON = 1,
        MIKULAS = 2,
        REDKING = 3,
        ELEKING = 4,
        GOMORA = 5,
        WINDUM = 6,
        ZETTON = 7,
        ZANDORIUS = 8,
    }

    /// <summary>
    /// Names the character whose stats are active. UpdateStatus writes it last, so during
    /// ChangeAnimation it still names the outgoing character, which the first hand-over voice
    /// depends on.
    /// </summary>
    public PlayerControl.PlayerState state;
    /// <summary>
    /// 初期HP
    /// </summary>
    private const int DefaultHP = 2;

    /// <summary>
    /// 無敵時間の既定値.
    /// </summary>
    private const float DefaultInvincibleInterval = 1.5f;

    /// <summary>
    ///  プレイアイテム取得時の無敵時間
    /// </summary>
    private const float PlayItemInvincibleInterval = 10f;

    /// <summary>
    /// 移動速度既定値. グラップ等で変動する
    /// </summary>
    public float DefaultMaxSpeed = 6f;
    /// <summary>
    /// ダッシュ時の最大速度
    /// </summary>
    public float DefaultMaxMoveSpeed = 10f;
    /// <summary>
    /// ダッシュ速度が最速に到達するまでの時間
    /// </summary>
    public float DefaultTopSpeedInterval = 1f;
    /// <summary>
    /// 既定ジャンプ力
    /// </summary>
    public float DefaultJumpForce = 600f;

    /// <summary>
    /// ザンダリアス用ジャンプ力
    /// </summary>
    private float HighJumpForce = 970f;
        
    /// <summary>
    /// 現在のジャンプ力
    /// </summary>
    public float CurrentJumpForce;

    /// <summary>
    /// 最速落下速度制限
    /// </summary>
    private const float FallSpeedLimiter = -15f;

    /// <summary>
    /// 見えないは当たり判定
    /// </summary>
    private GameObject Dummy;

    public PlayerType type = PlayerType.Nindo;
    /// <summary>
    /// Found and wired in init. ChangeAnimation, PressJumpButton, AttackItemGet and AttackItemLost
    /// use it directly, so init must have found an InputController before any of them run.
    /// </summary>
    public InputController inputController;
    /// <summary>
    /// HP
    /// </summary>
    public 
        int HP;

    /// <summary>
    /// Sprite root currently drawn; _ChangeAnime, the invincibility blink and the goal sequence all
    /// act on it. UpdateStatus points it at the new state's root, and ChangeAnimationRoot then
    /// hides every character root's parent and shows only this one's.
    /// </summary>
    public Script_SpriteStudio_Root ssPartsRoot;

    /// <summary>
    /// One sprite root per PlayerState. RootForState and UpdateStatus map states to these fields,
    /// ChangeAnimationRoot dereferences all nine, and visibility is switched on each root's parent
    /// object rather than on the root itself.
    /// </summary>
    [Header("ノーマル系")]
    public Script_SpriteStudio_Root Agira;
    public Script_SpriteStudio_Root Pigumon;

    [Header("ダッシュ系")]
    public Script_SpriteStudio_Root Mikulas;
    public Script_SpriteStudio_Root Redking;

    [Header("近接攻撃系")]
    public Script_SpriteStudio_Root Eleking;
    public Script_SpriteStudio_Root Gomora;

    [Header("遠距離攻撃系")]
    public Script_SpriteStudio_Root Windum;
    public Script_SpriteStudio_Root Zetton;

    [Header("ジャンプ系")]
    public Script_SpriteStudio_Root Zandurius;

    /// <summary>
    /// プレイ放置時間.
    /// </summary>
    public float idleTime = 10f;
    /// <summary>
    /// Seconds without a mouse press while the world runs. After the idle voice plays it is set to
    /// float.MinValue, so adding frame times can never bring it past idleTime again until a press
    /// resets it to zero.
    /// </summary>
    private float currentIdeleTime = 0f;

    /// <summary>
    /// 操作できるプレイヤーか判断する
    /// </summary>
    public bool CheckPlayerInput = true;

    /// <summary>
    /// 現在キャラのインデックス
    /// </summary>
    public int currentCharacter = 0;
    /// <summary>
    /// ■ ゲームエディットで使用しよう猫のポジション
    /// </summary>
    public GameObject nekoSpawnPosition;

    /// <summary>
    /// Per-frame animation picker called from Update. _Animation_Dead sets it to null so nothing
    /// replaces the GameOver clip, and _Animation_AttackFinished puts _Animation_ back.
    /// </summary>
    private VoidDelegate animationUpdate;

    /// <summary>
    /// プレイヤー側ex_Body
    /// </summary>
    public 
        PlayerBody playerBody;

    /// <summary>
    /// 頭の当たり判定ex_Head
    /// </summary>
    public GameObject playerHead;
    /// <summary>
    /// 足の当たり判定ex_Foot
    /// </summary>
    public GameObject playerFoot;
    /// <summary>
    /// プレイヤーの足元判定
    /// </summary>
    public
        PlayerGround playerGround;

    /// <summary>
    /// Invoked by PressAttackButton with isFacingRight on each accepted attack press.
    /// </summary>
    public
        BoolDelegate ShurikenDelegate;
    
    /// <summary>
    /// プレイヤーの攻撃当たり判定
    /// </summary>
    public 
        PlayerAttack playerAttack;

    /// <summary>
    /// Set by the touch attack button delegate wired in init. CheckInput forwards only a true value
    /// to PressAttackButton, because keyboard and gamepad presses already reach it directly.
    /// </summary>
    private bool isPressAttack = false;
    /// <summary>
    /// Gate for attacks. AttackItemGet acts only while this is false, so a second weapon pickup is
    /// ignored until AttackItemLost clears it; UpdateStatus clears it on every call.
    /// </summary>
    private bool isAttackItemAcquired = false;

    public float nekoVelocityRight = 300;
    public float nekoAddForceUp = 100;

    public PlayerFront playerFront;

    /// <summary>
    /// Playerの向きを判定する
    /// </summary>
    private bool isFacingRight = true;

    public bool IsFacingRight
    {
        get { return this.isFacingRight; }
    }
    /// <summary>
    /// 画面の壁に反射する、飛び壁ジャンプ
    /// </summary>
    private WallJumpState wallJumpState;
    /// <summary>
    /// Handle of the running OnWallJumpingWait. Jumping stops it only while wallJumpState is not
    /// Nothing, which holds exactly while that coroutine is still running, since both its end and
    /// ChangeState reset the state to Nothing.
    /// </summary>
    Coroutine wallJumpCoroutine;

    /// <summary>
    /// Dashエフェクトprefab
    /// </summary>
    public GameObject dashEffectPref;
    /// <summary>
    /// Dashエフェクトが入ります (ParticleSystem)
    /// </summary>
    private ParticleSystem effectContainer;
    /// <summary>
    /// 壁滑りエフェクト
    /// </summary>
    public GameObject kabeEffect;

    /// <summary>
    /// Dashエフェクト状態
    /// </summary>
    private bool onDashEffect = false;
    /// <summary>
    /// 壁滑りエフェクト状態
    /// </summary>
    private bool onSlipOffEffect = false;

    /// <summary>
    /// FALSE = ユーザー側の操作入る TRUE = ユーザー側の操作入らない
    /// </summary>
    private bool isForcedRemoval = false;
    /// <summary>
    /// Set by OnInvincibleState and SetForciblyInvincible; TakeDamage returns at once while this or
    /// isFeaver is true.
    /// </summary>
    private bool isInvincible = false;

    public bool IsInvincible
    {
        get { return this.isInvincible; }
        set { this.isInvincible = value; }
    }
    
    private bool isFeaver = false;
    public GameObject feaverEffect;

    public bool IsFeaver
    {
        get { return this.isFeaver; }
        // The setter also toggles feaverEffect, so feaverEffect must be assigned before IsFeaver
        // is set.
        set { this.isFeaver = value; feaverEffect.SetActive(this.isFeaver); }
    }
    public bool isPressJump = false;
    private bool isJumping = false;
    private bool isFalling = false;
    /// <summary>
    /// Counts the extra upward pushes of 35 added while jump is held in the air. Landing and each
    /// Jumping call reset it, and FixedUpdate stops boosting at 8, so a held jump adds at most 280
    /// upward force.
    /// </summary>
    private int jumpUPCount = 0;

    /// <summary>
    /// While true, _Animation_ and _ChangeAnime do nothing. The goal sequence sets it so automatic
    /// clip choice cannot override the goal animations.
    /// </summary>
    private bool isAnimationLocked = false;
    /// <summary>
    /// Slope a jump started from. FixedUpdate scales horizontal speed by 0.5 for UpSteepSlope and
    /// 0.75 for UpGentleSlope, and any frame with the ground sensor reporting ground resets it to
    /// Unslope.
    /// </summary>
    public SlopeState slopeJumpState;
    /// <summary>
    /// Seconds of horizontal ground movement before dashing. Once it passes
    /// DefaultTopSpeedInterval, isDashing turns on. Until then FixedUpdate uses it to ramp walking
    /// speed from DefaultMaxSpeed toward DefaultMaxMoveSpeed.
    /// </summary>
    private float runningInterval = 0f;
    private bool isDashing = false;
    /// <summary>
    /// Speed penalty subtracted from horizontal speed. It grows by 0.25 per frame up to 2.5 while
    /// airborne near top speed and shrinks by 0.5 per frame otherwise. Starting from 0.25 it reads
    /// -0.25 for one frame, and the next frame sets it to 0.
    /// </summary>
    private float decayValue = 0f;
    /// <summary>
    /// Set by Death. It makes _ChangeAnime refuse every clip and keeps the timer check in Update
    /// from calling Death again.
    /// </summary>
    public bool isDied;
    public bool isUseTimeCount;
    /// <summary>
    /// While true, attacks are refused and _Animation_ skips clip selection. TakeDamage sets it for
    /// one second, and DamageContinue and DamageContinueGetAway let other code set and clear it.
    /// </summary>
    private bool isDamageContinue = false;
    private bool isCostumeChanged = false;
    /// <summary>
    /// Current horizontal input. Its integer value is multiplied into velocity and forces in
    /// FixedUpdate, BlownAway and Slipping, and CheckInput builds it by casting the raw Horizontal
    /// axis.
    /// </summary>
    private HorizontalState direction = HorizontalState.Neutral;

    /// <summary>
    /// Without Force, the same state does nothing; with Force, the same state only reapplies stats
    /// through UpdateStatus. A different state starts the swap: gravity, velocity, colliders and
    /// input are switched off, the body is pinned, and ChangeAnimation finishes the swap and calls
    /// UpdateStatus at its end.
    /// </summary>
    public void ChangeState(PlayerState nextState, bool Force = false)
    {
        // 同じステータスだったらなんもしない
        if (nextState == this.state && !Force) return;

        if (nextState != this.state)
        {
            // Stops every running coroutine on this object, including invincibility blinking,
            // braking and the wall-jump timer, so none of them can change flags during the swap;
            // the flags they would have cleared are cleared here.
            StopAllCoroutines();
            onBraking = isForcedRemoval = false;
            wallJumpState = WallJumpState.Nothing;
            // Re-enables the front-wall check. OnWallJumpingWait switches it off at the start of a
            // wall jump and may have been stopped before restoring it.
            playerFront.OnFrontWall(true);
            if (effectContainer != null)
                Destroy(effectContainer);
            // currentCharacter mirrors the PlayerState integer, so for example WINDUM stores 6.
            currentCharacter = (int)nextState;
            SoundManager.PlaySE("PlayerChange");
            SoundManager.PlaySE("Gimmick041");

            // すべてをキャンセル
            IsInvincible = false;

            ssPartsRoot.enabled = true;
            this.CheckPlayerInput = false;
            this.isChanging = true;

            float gravity = this.rigid.gravityScale;
            // Zero gravity and velocity keep the body from drifting while its colliders are off.
            // UpdateStatus sets gravityScale again at the end of the swap: 3, or 1.5 for
            // ZANDORIUS.
            this.rigid.gravityScale = 0f;
            this.rigid.velocity = Vector2.zero;

            // While isChanging is true, Update snaps the transform back to this position every
            // frame.
            this.changingPosition = this.transform.position;
            // Includes the object's own colliders as well as its children's. They stay off for the
            // whole swap, so the player neither collides nor gets hit, and ChangeAnimation
            // re-enables them before handing control back.
            foreach(Collider2D col in GetComponentsInChildren<Collider2D>()) col.enabled = false;
            StartCoroutine(ChangeAnimation(nextState));
            
        }
        else
            UpdateStatus(nextState);
    }

    /// <summary>
    /// Maps a state to its sprite root. A value outside the nine cases returns null, and
    /// ChangeAnimation then falls back to Agira.
    /// </summary>
    private Script_SpriteStudio_Root RootForState(PlayerState state)
    {
        switch (state)
        {
            case PlayerState.AGIRA:
                return Agira;
            case PlayerState.PIGUMON:
                return Pigumon;
            case PlayerState.ZANDORIUS:
                return Zandurius;
            case PlayerState.WINDUM:
                return Windum;
            case PlayerState.ZETTON:
                return Zetton;
            case PlayerState.MIKULAS:
                return Mikulas;
            case PlayerState.REDKING:
                return Redking;
            case PlayerState.ELEKING:
                return Eleking;
            case PlayerState.GOMORA:
                return Gomora;
        }

        return null;
    }

    /// <summary>
    /// 着せ替えアニメーション
    /// </summary>
    private IEnumerator ChangeAnimation(PlayerState nextState)
    {
        inputController.EnableButton(false);
        this.changingAnimation = true;
        this.ssPartsRoot.FlagHideForce = false;

        stageLogic.Black.SetActive(true);
        stageLogic.Black.GetComponent<TweenAlpha>().PlayForward();

        yield return 0;

        _ChangeAnime("Wait", 0);

        // state still names the outgoing character here, because UpdateStatus changes it only at
        // the end of this coroutine.
        SoundManager.PlayVoice("VoiceBatonTouchFrom_" + Config.CharaName[(int)this.state]);
        // The do-while always yields at least one frame before checking, then keeps waiting until
        // no voice is playing.
        do { yield return null; }
        while (SoundManager.IsPlayingVoice());

        var root = RootForState(nextState) ?? Agira;

        root.transform.parent.gameObject.SetActive(true);
        root.transform.localScale = new Vector3(-1f, 1f, 1f);
        // Starts the incoming root a quarter of the screen width to the side and a full screen
        // height above the player, mirrored by the -1 x scale.
        root.transform.parent.localPosition = new Vector3(this.transform.position.x + Screen.width / 4, this.transform.position.y + Screen.height);
      
        root.AnimationPlay(root.IndexGetAnimation("JumpLanding"), 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
        
        Vector3 targetPos = this.transform.position;
        targetPos.y = targetPos.y;
        // Landing spot is 1 unit left of the player, or 1 unit right when facing right (x - 1 +
        // 2).
        targetPos.x -= 1f;
        if (isFacingRight)
        {
            targetPos.x += 2f;
        }

        yield return null;

        // Moves at 15 units per second without going below the player's height, stops within 0.4
        // units, and then snaps exactly onto the target.
        while((root.transform.parent.position - targetPos).magnitude > 0.4f)
        {
            Vector3 pos = Vector3.MoveTowards(root.transform.parent.position, targetPos, Time.deltaTime * 15f);
            if(pos.y < this.transform.position.y)
            {
                pos.y = this.transform.position.y;
            }
            root.transform.parent.position = pos;
            yield return null;
        }
        root.transform.parent.position = targetPos;
        SoundManager.PlayVoice("VoiceBatonTouchTo_" + Config.CharaName[(int)nextState]);
        yield return new WaitForSeconds(.5f);
        root.AnimationPlay(root.IndexGetAnimation("Change"), 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
        _ChangeAnime("Change", 1);

        // 次のキャラクターに切り替え
        yield return new WaitForSeconds(1);
        _ChangeAnime("Jump", 1);

        // After the swap, ssPartsRoot is the incoming character's root, and the local root is the
        // outgoing one that the loop below moves away.
        var tmp = root;
        root = ssPartsRoot;
        ssPartsRoot = tmp;

        this.transform.position = root.transform.parent.position;
        // Exit point for the outgoing root: a quarter of the screen width behind the facing
        // direction and one screen height up.
        if (isFacingRight)
        {
            targetPos = new Vector3(this.transform.position.x - Screen.width / 4, this.transform.position.y + Screen.height);
        }
        else
        {
            targetPos = new Vector3(this.transform.position.x + Screen.width / 4, this.transform.position.y + Screen.height);
        }
        
        
        float time = Time.time;
        
        Vector3 moveTargetPos = Vector3.zero;

        _ChangeAnime("Walking", 0);

        // Ends only when the incoming root's parent reaches local zero, moving at 300 units per
        // second. The outgoing root moves at 15 per second and may still be short of targetPos, so
        // it is placed there right after.
        while ((this.ssPartsRoot.transform.parent.localPosition - moveTargetPos).magnitude > 0.01f)
        {
            root.transform.parent.position = Vector3.MoveTowards(root.transform.parent.position, targetPos, Time.deltaTime * 15f);
            this.ssPartsRoot.transform.parent.localPosition = Vector3.MoveTowards(this.ssPartsRoot.transform.parent.localPosition, moveTargetPos, Time.deltaTime * 300f);
            yield return null;
        }
        // The overlay fades back and is deactivated 0.3 seconds later through CoroutineCommon.
        stageLogic.Black.GetComponent<TweenAlpha>().PlayReverse();
        CoroutineCommon.CallWaitForSeconds(0.3f, () => stageLogic.Black.SetActive(false));


        root.transform.parent.localPosition = targetPos;
        this.transform.localScale = Vector3.one;
        this.ssPartsRoot.transform.localScale = Vector3.one;

        // The scales were just reset to one, which is the right-facing orientation, so the facing
        // flag is forced to match.
        isFacingRight = true;
        this.isChanging = false;

        foreach (Collider2D col in GetComponentsInChildren<Collider2D>()) col.enabled = true;
        this.CheckPlayerInput = true;

        this.changingAnimation = false;
        inputController.EnableButton(true);
        UpdateStatus(nextState);
        // ChangedInvisibleTime defaults to 3 seconds and can be changed in the inspector.
        StartCoroutine(OnInvincibleState(ChangedInvisibleTime));

        yield return 0;

        this.rigid.velocity = Vector2.zero;
    }

    /// <summary>
    /// Resets the shared baseline first: weapon lost, jump force DefaultJumpForce (600 unless
    /// changed in the inspector), gravity 3, dash speed 8 and a ramp of 1 second. Then each state
    /// overrides it: ZANDORIUS gets jump 970 and gravity 1.5, MIKULAS and REDKING get dash 12 with
    /// a 0.01 second ramp, and WINDUM, ZETTON, ELEKING and GOMORA get weapons. AGIRA and PIGUMON
    /// keep the baseline.
    /// </summary>
    public void UpdateStatus(PlayerState nextState)
    {
        // Dropping the weapon first lets AttackItemGet below succeed, since it ignores calls while
        // a weapon is held.
        AttackItemLost();
        
        CurrentJumpForce = DefaultJumpForce;
        rigid.gravityScale = 3f;
        DefaultMaxMoveSpeed = 8f;
        DefaultTopSpeedInterval = 1f;
        switch (nextState)
        {
            case PlayerState.AGIRA:
                this.ssPartsRoot = this.Agira;
                break;
            case PlayerState.PIGUMON:
                this.ssPartsRoot = this.Pigumon;
                break;
            case PlayerState.ZANDORIUS:
                CurrentJumpForce = HighJumpForce;
                // Takes the 1.5 held in DefaultInvincibleInterval as gravity. Jumping raises it to
                // 4 on takeoff, and StateUpdate sets 1.5 again once a ZANDORIUS jump starts
                // falling.
                rigid.gravityScale = DefaultInvincibleInterval;
                this.ssPartsRoot = this.Zandurius;
                break;
            case PlayerState.WINDUM:
                AttackItemGet(PlayerWeapon.Shuriken);
                this.ssPartsRoot = this.Windum;
                break;
            case PlayerState.ZETTON:
                AttackItemGet(PlayerWeapon.Zetton);
                this.ssPartsRoot = this.Zetton;
                break;
            case PlayerState.MIKULAS:
                DefaultMaxMoveSpeed = 12f;
                this.ssPartsRoot = this.Mikulas;
                // A 0.01 second ramp makes dashing begin almost as soon as the character moves on
                // the ground.
                this.DefaultTopSpeedInterval = 0.01f;
                break;
            case PlayerState.REDKING:
                DefaultMaxMoveSpeed = 12f;
                this.ssPartsRoot = this.Redking;
                this.DefaultTopSpeedInterval = 0.01f;
                break;
            case PlayerState.ELEKING:
                AttackItemGet(PlayerWeapon.Zangeki);
                this.ssPartsRoot = this.Eleking;
                break;
            case PlayerState.GOMORA:
                AttackItemGet(PlayerWeapon.Zangeki);
                this.ssPartsRoot = this.Gomora;
                break;
        }

        // Must follow the switch, because it shows only the parent of the root just assigned.
        ChangeAnimationRoot();
        state = nextState;
    }

    private void ChangeAnimationRoot()
    {
        // Hides all nine parents before reactivating ssPartsRoot's, so this also works when
        // ssPartsRoot is one of the nine; every root field must be assigned.
        this.Agira.gameObject.transform.parent.gameObject.SetActive(false);
        this.Eleking.gameObject.transform.parent.gameObject.SetActive(false);
        this.Mikulas.gameObject.transform.parent.gameObject.SetActive(false);
        this.Pigumon.gameObject.transform.parent.gameObject.SetActive(false);
        this.Zandurius.gameObject.transform.parent.gameObject.SetActive(false);
        this.Windum.gameObject.transform.parent.gameObject.SetActive(false);
        this.Redking.gameObject.transform.parent.gameObject.SetActive(false);
        this.Gomora.gameObject.transform.parent.gameObject.SetActive(false);
        this.Zetton.gameObject.transform.parent.gameObject.SetActive(false);
        ssPartsRoot.gameObject.transform.parent.gameObject.SetActive(true);
    }
    // Use this for initialization
    void Awake() {
        // rigid is public but is overwritten here with the attached Rigidbody2D, which
        // ChangeState, UpdateStatus and the physics code all use.
        animationUpdate = new VoidDelegate(_Animation_);

        // Prefab spawned by TakeDamage when the dummy item absorbs a hit; Resources.Load gives
        // null if no such asset exists.
        Dummy = Resources.Load<GameObject>("PlayItem/Dummy");
        CurrentJumpForce = DefaultJumpForce;
        rigid = GetComponent<Rigidbody2D>();
    }
    /// <summary>
    /// ゲーム開始時初期化する
    /// </summary>
    public void init()
    {
        // Must run once before play. It finds StageLogic and InputController, sets HP and routes
        // the touch buttons into isPressAttack and isPressJump.
        this.stageLogic = FindObjectOfType<StageLogic>();
        // HP starts at 2 plus the GameManager's ExtraHP; for example, an ExtraHP of 1 gives 3.
        HP = DefaultHP + SingletonMonoBehaviour<GameManager>.Instance.ExtraHP;
        stageLogic.statusHeader.SetLife(HP);
        GameManager.SetOneLifeUpDelegate(() => { });
        inputController = FindObjectOfType<InputController>();
        if (inputController != null)
        {
            // Attack stays off until AttackItemGet enables it.
            inputController.attackButtonEnable = false;
            inputController.SetInputHorizontalDelegate(InputHorizontal);
            inputController.inputAttackButton = (isInput) => isPressAttack = isInput;
            inputController.inputJumpButton = (isInput) => isPressJump = isInput;
        }
        // Only in the scene named Level: a set PlayItemState1 grants the shuriken at start, and a
        // set PlayItemState4 gives 10 seconds of starting invincibility instead of 1.5.
        if (Application.loadedLevelName == "Level")
        {
            if (GameManager.PlayItemState1 != PlayItem.State.UnSet) AttackItemGet(PlayerWeapon.Shuriken);
            if (GameManager.PlayItemState4 != PlayItem.State.UnSet)
            {
                StartCoroutine(OnInvincibleState(PlayItemInvincibleInterval));
            }
            else
            {
                StartCoroutine(OnInvincibleState(DefaultInvincibleInterval));
            }
            SoundManager.PlayVoice("VoiceGameStart_" + Config.CharaName[(int)FindObjectOfType<StageLogic>().selectedState]);
        }
        isDied = false;
    }

    // Update is called once per frame
    void Update()
    {
        // During a character swap the body is pinned in place, and input, state and animation
        // updates are all skipped.
        if(isChanging)
        {
            this.transform.position = changingPosition;
            this.rigid.velocity = Vector2.zero;
            return;
        }
        
        if (Input.GetMouseButton(0))
        {
            currentIdeleTime = 0;
        }

        StateUpdate();
        if (animationUpdate != null)
        {
            animationUpdate();
        }
        // With isUseTimeCount false, both the idle voice and the time-out death are skipped.
        if (!isUseTimeCount)
            return;
        if (GameManager.IsStartedWorld && Application.loadedLevelName != "StageEdit") 
        {
            currentIdeleTime += Time.deltaTime;
            // !isClearFlag keeps the idle voice silent once the goal has been reached.
            if (currentIdeleTime > idleTime && !isClearFlag)
            {
                // 主人公が寂しいよの声を出す
                SoundManager.PlayVoice("VoiceGameLeaveAlone_" + Config.CharaName[(int)state]);
                currentIdeleTime = float.MinValue;
            }
        }

        // Fires only once, because Death sets isDied and clears IsStartedWorld.
        if (GameManager.GetNewTimeScoreValue() <= 0f && GameManager.IsStartedWorld && !isDied)
        {
            Death();
        }
        
    }

    /// <summary>
    /// With no touches, keyboard or gamepad drives the flags directly, and the touch horizontal
    /// delegate is detached so it cannot override direction. Once a touch appears, the delegate is
    /// reattached. Jump state is passed on every frame so PressJumpButton can see releases, while
    /// attack is passed only on a press.
    /// </summary>
    private void CheckInput()
    {
        // 遷移中は無効
        if(isChanging)
        {
            return;
        }
        if (Input.touchCount == 0)
        {
            if (CheckPlayerInput)
            {
                isInputKeyboad = true;
                if (inputController != null)
                    inputController.SetInputHorizontalDelegate(null);
                if (!UseGamePad)
                    InputHorizontal((HorizontalState)(int)Input.GetAxisRaw("Horizontal"));
                // Desktop attacks on Fire1 and jumps on Jump. Mobile without a gamepad attacks on
                // Fire2 and jumps on Fire1.
                if (!GameMaster.isMobile())
                {
                    PressAttackButton(Input.GetButton("Fire1"));
                    isPressJump = Input.GetButton("Jump");
                }
                else if (!UseGamePad)
                {
                    PressAttackButton(Input.GetButton("Fire2"));
                    isPressJump = Input.GetButton("Fire1");
                }
            }
        }
        else
        {
            isInputKeyboad = false;
            if (inputController != null && inputController.inputHorizontalButton == null)
                inputController.SetInputHorizontalDelegate(InputHorizontal);
        }

        // Touch attack is forwarded on every frame it is held; keyboard presses already reached
        // PressAttackButton above.
        if (isPressAttack)
        {
            PressAttackButton(true);
        }
        PressJumpButton(isPressJump);
    }

    private void InputiOSGamePad()
    {

    }

    /// <summary>
    /// Runs in every Update after input. It refreshes the ground and front sensors, handles landing
    /// resets and the dash timer on the ground, and handles jump-to-fall changes and decayValue in
    /// the air. It then applies wall-slide speed and clears dash once horizontal motion stops.
    /// FixedUpdate and _Animation_ read the resulting flags.
    /// </summary>
    private void StateUpdate()
    {
        CheckInput();
        playerGround.StatusUpdate();
        playerFront.StatusUpdate(direction);

        // isFalling latches on any downward velocity and is cleared only on landing or by Jumping.
        if (this.rigid.velocity.y < 0)
        {
            isFalling = true;
        }
        if (playerGround.IsGround)
        {
            if (decayValue > 0)
                decayValue -= 0.5f;
            else
                decayValue = 0;
            //	踏みつけ時にジャンプしない様に対策
            if (isJumping && isFalling)
                isJumping = false;

            slopeJumpState = SlopeState.Unslope;
            isFalling = false;
            // Landing resets the hold-to-jump counter for the next jump.
            jumpUPCount = 0;

            // 何も入力が入ってない
            if (direction == HorizontalState.Neutral)
            {
                this.runningInterval = 0f;
                this.isDashing = false;
                this.isRunningStart = false;
                DashEffect(false);
            }
            else
            {
                // Dash builds only during play. While moving and not braking, runningInterval
                // accumulates, so with the default 1 second ramp dashing starts after just over a
                // second on the ground. While braking, the dash effect shows only when not
                // jumping. DashEffect itself acts only for REDKING and MIKULAS.
                if (GameManager.IsPlaying())
                {
                    if (!isDashing)
                    {
                        if (!onBraking)
                        {
                            DashEffect(false);
                            // The timer advances only while the body actually moves horizontally,
                            // not merely while input is held.
                            if (this.rigid.velocity.x != 0)
                            {
                                this.runningInterval += Time.deltaTime;
                                if (this.runningInterval > this.DefaultTopSpeedInterval)
                                {
                                    this.runningInterval = 0f;
                                    this.isDashing = true;
                                    DashEffect(true);
                                }
                            }
                        }
                        else
                        {
                            if (!isJumping)
                            {
                                DashEffect(true);
                            }
                            else{
                                DashEffect(false);
                            }
                        }
                    }
                    else
                    {
                        if ((state == PlayerState.MIKULAS || state == PlayerState.REDKING))
                        {
                            DashEffect(true);
                        }
                    }
                }
                else
                {
                    DashEffect(false);
                }


            }
        }
        else
        {

            //	踏みつけ時にジャンプしない様に対策
            if (isJumping && isFalling)
            {
                isJumping = false;
                // A falling ZANDORIUS returns from the takeoff gravity of 4 to 1.5.
                if (state == PlayerState.ZANDORIUS)
                {
                    rigid.gravityScale = DefaultInvincibleInterval;
                }
            }
            this.isRunningStart = false;
            playerGround.OnGrounder(!playerFront.IsFrontWall);
            //トップスピードまで加速済みの場合のみ持続する
            if (this.isDashing)
            {
                DashEffect(false);
                if (direction == HorizontalState.Neutral)
                {
                    this.runningInterval = 0f;
                    this.isDashing = false;
                }
            }
            if (wallJumpState == WallJumpState.Nothing)
            {
                // The threshold is the mean of walk and dash top speed, for example (6 + 12) / 2 =
                // 9 for MIKULAS after UpdateStatus. Above it the penalty grows by 0.25 per frame,
                // so after 10 frames a dash in the air runs at 12 - 2.5 = 9.5.
                if (Mathf.Abs(this.rigid.velocity.x) >= (DefaultMaxSpeed + DefaultMaxMoveSpeed) / 2)
                {
                    if (decayValue >= 2.5f)
                        decayValue = 2.5f;
                    else
                        decayValue += 0.25f;
                }
                else
                {
                    if (decayValue > 0)
                        decayValue -= 0.5f;
                    else
                        decayValue = 0;
                }
            }
        }
        // A wall slide limits the fall to 1 unit per second by overwriting vertical velocity with
        // -1 every frame.
        if (playerFront.IsWallSliding && isFalling)
        {
            rigid.velocity = new Vector2(rigid.velocity.x, -1f);
            SlipOffEffect(true);
        }
        else
        {
            SlipOffEffect(false);
        }
        // When not braking, a body with zero horizontal speed loses its dash state and effect
        // immediately.
        if (!onBraking)
        {
            if (rigid.velocity.x == 0)
            {
                this.runningInterval = 0f;
                this.isDashing = false;
                DashEffect(false);
            }
        }
        playerAttack.isDashing = isDashing;
    }


    /// <summary>
    /// Raises gravity to 30 at a slope edge for at most 0.1 seconds, ending early if a jump starts
    /// or ground is lost, then restores the previous scale. If gravity is already 30 because
    /// another run is active, it records and later restores 3 instead.
    /// </summary>
    private IEnumerator DoGravityLoad()
    {
        float before = 3f;
        if (rigid.gravityScale != 30)
            before = rigid.gravityScale;
        rigid.gravityScale = 30f;
        float timeInterval = 0f;
        while (timeInterval < 0.1f)
        {
            timeInterval += Time.deltaTime;
            if(isJumping || !playerGround.IsGround){
                break;
            }
            yield return null;
        }
        rigid.gravityScale = before;
    }

    /// <summary>
    /// Physics runs only in the Play state. On the ground it caps the jump rise at 12 (except for
    /// ZANDORIUS) or holds the body down, and in the air it adds the held-jump boost. It then sets
    /// horizontal speed from direction, dash, ramp, decay and slope, and pushes back against
    /// overspeed. Clear starts the goal sequence once. The -15 fall-speed cap applies in every
    /// state.
    /// </summary>
    private void FixedUpdate()
    {
        switch (GameManager.GetGamePlayState())
        {
            case GamePlayState.Play:
                if (this.playerGround.IsGround)
                {
                    if (isJumping)
                    {
                        if(12 < this.rigid.velocity.y &&  state != PlayerState.ZANDORIUS) // ザンダリアス以外はジャンプ上限をつける
                            this.rigid.velocity = new Vector2(this.rigid.velocity.x, 12f);
                    }
                    else
                    {
                        if (0 < this.rigid.velocity.y)
                            this.rigid.velocity = new Vector2(this.rigid.velocity.x, 0f);

                        if (this.playerGround.IsGround && this.playerGround.slopeState == SlopeState.Unslope)
                        {
                            // 坂を移動中でないのなら
                            if(state == PlayerState.ZANDORIUS){
                                if (this.isDashing)
                                {
                                    // 高速で移動中
                                    this.rigid.velocity = new Vector2(this.rigid.velocity.x, 0.25f);
                                }
                            }else{
                                if (this.isDashing)
                                {
                                    // 高速で移動中
                                    this.rigid.velocity = new Vector2(this.rigid.velocity.x, 0.5f);
                                }
                            }
                                
                            
                        }
                        else if (direction != HorizontalState.Neutral)
                        {

                            // 坂を移動中
                            switch (this.playerGround.slopeState)
                            {
                                // Up slopes trigger at the crest (front on ground, rear on slope)
                                // and down slopes at the top edge (front on slope, rear on
                                // ground). A new DoGravityLoad can start on every physics step
                                // while the condition holds.
                                case SlopeState.UpGentleSlope:
                                case SlopeState.UpSteepSlope:
                                    if (playerGround.frontState == GroundState.Ground && playerGround.rearState == GroundState.Slope)
                                    {
                                        StartCoroutine(DoGravityLoad());
                                    }
                                    break;
                                case SlopeState.DownGentleSlope:
                                case SlopeState.DownSteepSlope:
                                    if (playerGround.frontState == GroundState.Slope && playerGround.rearState == GroundState.Ground)
                                    {
                                        StartCoroutine(DoGravityLoad());
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Hold-to-jump: each physics step in the air with continueJump and jump held
                    // adds 35 upward, for up to 8 steps. The ninth step ends the boost for this
                    // jump.
                    if (this.continueJump && isPressJump)
                    {
                        if (8 <= jumpUPCount) {
                            continueJump = false;
                        }else {
                            rigid.AddForce(Vector2.up * 35);
                            jumpUPCount += 1;
                        }
                    }
                    // In the air, upward motion that did not come from a jump is cancelled. This
                    // includes a jump that has already turned into a fall, since StateUpdate then
                    // clears isJumping.
                    if (!isJumping)
                    {
                        if (0 < this.rigid.velocity.y)
                            this.rigid.velocity = new Vector2(this.rigid.velocity.x, 0f);
                    }
                }

                if (!onBraking)
                {
                    // Momentum is kept while input is forced off (braking, knockback, slipping,
                    // goal) or a wall jump is in progress. Otherwise neutral input stops
                    // horizontal motion at once.
                    if (!isForcedRemoval && direction == HorizontalState.Neutral && wallJumpState == WallJumpState.Nothing)
                    {
                        // 中立の場合はすぐに移動をやめる
                        rigid.velocity = new Vector2(0, rigid.velocity.y);
                    }
                    // direction's integer value scales the slope factor, so the factor also sets
                    // the sign of the horizontal speed.
                    float slopeSpeedFactor = slopeJumpState == SlopeState.UpSteepSlope ? 0.5f : slopeJumpState == SlopeState.UpGentleSlope ? 0.75f : 1f;
                    slopeSpeedFactor *= (int)direction;
                    if (this.isDashing)
                    {
                        // Dashing runs at DefaultMaxMoveSpeed minus decay: 12 for MIKULAS on flat
                        // ground with no decay, or 6 after a jump from a steep upslope.
                        this.rigid.velocity = new Vector2((DefaultMaxMoveSpeed - decayValue) * slopeSpeedFactor, rigid.velocity.y);
                    }
                    else if (direction != HorizontalState.Neutral && wallJumpState == WallJumpState.Nothing)
                    {
                        // Walking speed ramps linearly over DefaultTopSpeedInterval. With 6, 8 and
                        // 1, half a second of running gives 6 + (8 - 6) * 0.5 = 7. During a wall
                        // jump this is skipped, and the jump force alone moves the body sideways.
                        var addValue = (DefaultMaxMoveSpeed - DefaultMaxSpeed) * runningInterval / DefaultTopSpeedInterval;
                        this.rigid.velocity = new Vector2(((DefaultMaxSpeed - decayValue) + addValue) * slopeSpeedFactor, rigid.velocity.y);
                        
                    }
                }
                // A body rising faster than 30 (ZANDORIUS) or 20 (others) is pushed down with the
                // full jump force each physics step.
                if ((state == PlayerState.ZANDORIUS && this.rigid.velocity.y > 30) || state != PlayerState.ZANDORIUS && this.rigid.velocity.y > 20)
                {
                    rigid.AddForce(Vector2.up * -CurrentJumpForce);
                }
                // Horizontal overspeed is countered with CurrentJumpForce opposite to the motion;
                // for example, a leftward 600 while moving right faster than DefaultMaxMoveSpeed.
                if (Mathf.Abs(rigid.velocity.x) > DefaultMaxMoveSpeed)
                {
                    var movingRight = rigid.velocity.x > 0;
                    this.rigid.AddForce(Vector2.right * CurrentJumpForce * ( movingRight ? -1 : 1 ));
                }
                break;
            case GamePlayState.Clear:
                // isClearFlag makes this branch run once. It also forces input off and direction
                // to the right before the goal coroutine starts.
                if (isClearFlag) break;
                if(effectContainer != null)
                    Destroy(effectContainer);
                isClearFlag = true;
                isForcedRemoval = true;
                this.direction = HorizontalState.Right;
                StartCoroutine(WaitGoalAnimation(2));
                break;
            default:
                break;
        }

        if (this.rigid.velocity.y < FallSpeedLimiter)
        {
            this.rigid.velocity = new Vector2(this.rigid.velocity.x, FallSpeedLimiter);
        }
    }

    private bool isClearFlag = false;
    /// <summary>
    /// Faces right, locks animation and input, and waits 1.2 seconds before stopping the music. It
    /// then turns every collider into a trigger and glides gravity-free toward a point 1.2 above
    /// the Goal object, or 1.4 short of it when the goal lies to the left. It plays the clear voice
    /// and clip, then floats up while shrinking the x scale for one second before calling
    /// GoalCompletion. The time argument is not read.
    /// </summary>
    private IEnumerator WaitGoalAnimation(float time)
    {
        if (!isFacingRight)
        {
            HorizontalReversal();
        }
        this.CheckPlayerInput = false;
        isAnimationLocked = true;
        rigid.velocity = new Vector2(0f, rigid.velocity.y);
        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation("Wait"), -1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
        this.rigid.velocity = Vector2.zero;
        yield return new WaitForSeconds(1.2f);
        //ここからbgm消す
        SoundManager.StopBGM();

        SoundManager.PlaySE("Goal");
        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation("JumpStart"), 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);

        // The scene needs an object with the DefaultPartsKey.Goal name; GameObject.Find returns
        // null otherwise.
        GameObject go = GameObject.Find(DefaultPartsKey.Goal);
        bool isRight = false;
        Vector3 targetpos = go.transform.position;
        if(go.transform.position.x > this.transform.position.x)
        {
            isRight = true;
        }
        else
        {
            HorizontalReversal();
            targetpos.x -= 1.4f;
        }
        yield return new WaitForSeconds(0.3f);
        foreach(var collider in GetComponents<Collider2D>())
        {
            collider.isTrigger = true;
        }
        foreach (var collider in GetComponentsInChildren<Collider2D>())
        {
            collider.isTrigger = true;
        }

        this.rigid.gravityScale = 0;
        targetpos.y += 1.2f;
        while(true)
        {
            Vector3 pos = Vector3.MoveTowards(this.transform.position, targetpos, Time.deltaTime*7.5f);
            pos.z = this.transform.position.z;
            // Moving right, the glide ends once the target x is within 1.5 (the value of
            // DefaultInvincibleInterval). Moving left, it ends once the target x is reached or
            // passed.
            if(targetpos.x <= pos.x + DefaultInvincibleInterval && isRight)
            {
                pos.x = targetpos.x;
                break;
            }
            if(targetpos.x >= pos.x && !isRight)
            {
                pos.x = targetpos.x;
                break;
            }
            this.transform.position = pos;
            yield return 0;
        }

        _ChangeAnime("Wait");
        this.rigid.velocity = Vector2.zero;
        this.rigid.gravityScale = 0;
        this.rigid.isKinematic = true;
        if (!isRight)
        {
            this.HorizontalReversal();
        }
        SoundManager.PlayVoice("VoiceGameGameClear_" + Config.CharaName[(int)state]);
        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation("GameClear"), -1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
        yield return 0;

        while (SoundManager.IsPlayingVoice())
        {
            yield return 0;
        }

        float duration = 1;
        float timeCounter = 0;
        float yVel = 4;

        // For one second, upward speed falls from 4 by 3 per second to about 1, while x scale
        // shrinks by 1 per second, clamped at 0.
        while (timeCounter < duration) {
            timeCounter += Time.deltaTime;
            rigid.velocity = new Vector2(0, yVel);
            yVel -= 3 * Time.deltaTime;
            Vector3 scale = rigid.transform.localScale;
            scale.x -= 1 * Time.deltaTime;
            if (scale.x < 0)
                scale.x = 0;
            rigid.transform.localScale = scale;
            yield return null;

        }
        this.direction = HorizontalState.Right;
        stageLogic.GoalCompletion();
    }

    /// <summary>
    /// Death uses this to turn the character upside down.
    /// </summary>
    private void VerticalReversal()
    {
        Vector3 scale = this.transform.localScale;
        scale.y = -1 * scale.y;
        this.transform.localScale = scale;
    }

    /// <summary>
    /// Turning flips the x scale and, at high speed, may start braking. Every call cancels dash
    /// progress and both the dash and wall-slide effects.
    /// </summary>
    private void HorizontalReversal()
    {
        isFacingRight = !isFacingRight;
        Vector3 scale = this.transform.localScale;
        scale.x = -1 * scale.x;
        this.transform.localScale = scale;
        CheckBraking();
        this.isDashing = false;
        this.runningInterval = 0f;
        DashEffect(false);
        SlipOffEffect(false);
    }

    /// <summary>
    /// Starts braking only when not already braking: speed above 12 and up to 16 brakes for 0.25
    /// seconds, above 16 and up to 20 for 0.5 seconds. Speeds of 12 or less, or above 20, start
    /// nothing.
    /// </summary>
    private void CheckBraking()
    {
        if (!onBraking)
        {
            var speed = Mathf.Abs(rigid.velocity.x);
            if (speed > 12 && speed <= 16)
            {
                StartCoroutine(OnBraking(0.25f));
            }
            else if (speed > 16 && speed <= 20)
            {
                StartCoroutine(OnBraking(0.5f));
            }
        }
    }


    private bool onBraking = false;

    /// <summary>
    /// Multiplies horizontal velocity by 0.8 every frame while onBraking stays true, so 0.25
    /// seconds at 60 fps is about 15 frames and leaves roughly 0.8^15, about 3.5% of the speed.
    /// InputHorizontal can clear onBraking to end the loop early. FixedUpdate leaves horizontal
    /// speed alone until the flags drop one frame after the loop.
    /// </summary>
    private IEnumerator OnBraking(float brakeTime)
    {
        onBraking = true;
        isForcedRemoval = true;
        runningInterval = 0f;
        float timeCounter = 0;
        while (onBraking && timeCounter < brakeTime)
        {
            timeCounter += Time.deltaTime;
            this.rigid.velocity = new Vector2(this.rigid.velocity.x * 0.8f, this.rigid.velocity.y);
            yield return null;
        }
        yield return null;
        onBraking = false;
        isForcedRemoval = false;
    }

    /// <summary>
    /// 左右移動
    /// </summary>
    /// <param name="state">透過してコールする</param>
    private void InputHorizontal(HorizontalState state)
    {
        // Input is ignored outside play and during the Forced phase of a wall jump, which lasts up
        // to 0.2 seconds.
        if (GameManager.IsPlaying() && wallJumpState != WallJumpState.Forced)
        {
            direction = state;
            switch (direction)
            {
                case HorizontalState.Left:
                    if (this.isFacingRight)
                    {
                        HorizontalReversal();
                        this.isRunningStart = false;
                    }
                    if (onBraking)
                    {
                        if (rigid.velocity.x < 0)
                            onBraking = false; // もしも同じ側に入力したら制御をやめて走ろう
                    }
                    if (this.playerGround.IsGround)
                    {
                        if (!isRunningStart)
                        {
                            this.isRunningStart = true;
                        }
                    }
                    break;
                case HorizontalState.Right:
                    if (!this.isFacingRight)
                    {
                        HorizontalReversal();
                        this.isRunningStart = false;
                    }
                    if (onBraking)
                    {
                        if (rigid.velocity.x > 0)
                            onBraking = false; // もしも同じ側に入力したら制御をやめて走ろう
                    }
                    if (this.playerGround.IsGround)
                    {
                        if (!isRunningStart)
                        {
                            this.isRunningStart = true;
                        }
                    }
                    break;
                // Releasing to neutral may start braking if the body is moving fast enough.
                default:
                    CheckBraking();
                    break;
            }
        }
    }

    /// <summary>
    /// ATTACKボタン
    /// </summary>
    private void PressAttackButton(bool isPress)
    {
        // No new attack starts while one is running. Otherwise an attack needs play mode, a weapon
        // and no post-damage lock.
        if (playerAttack.isAttacking)
            return;
        if (GameManager.IsPlaying() && isAttackItemAcquired && !isDamageContinue)
        {
            if (isPress)
            {
                if (!SoundManager.IsPlayingVoice("VoiceGameAttack_" + Config.CharaName[(int)state]))
                    SoundManager.PlayVoice("VoiceGameAttack_" + Config.CharaName[(int)state]);
                // A ground attack stops horizontal motion, while an air attack keeps it. isJumping
                // is what decides which clip plays.
                if (!isJumping)
                {
                    rigid.velocity = new Vector2(0f, rigid.velocity.y);
                    _ChangeAnime("AttackingGround", 1, true);
                }
                else
                {
                    _ChangeAnime("AttackingAir", 1, true);
                }
                if (ShurikenDelegate != null) ShurikenDelegate(isFacingRight);
            }
        }
    }

    /// <summary>
    /// JUMPボタン
    /// </summary>
    private void PressJumpButton(bool isPress)
    {
        if (GameManager.IsPlaying())
        {
            // Mirrors the button state into the InputController every frame.
            inputController.isPressJump = isPress;
            if (isPress)
            {
                // Edge-triggered: the button must be released between jumps. Ground or
                // CanJumpForce gives a normal jump. Otherwise a wall jump happens when the front
                // sensor allows it and no Activate phase is running.
                if (isJumpButtonRelease)
                {
                    isJumpButtonRelease = false;
                    if (playerGround.IsGround || CanJumpForce)
                    {
                        Jumping(JumpPattern.Normal);
                    }
                    else if (playerFront.CanWallJumping)
                    {
                        if (wallJumpState != WallJumpState.Activate)
                            Jumping(JumpPattern.Wall);
                    }
                }
            }
            else
            {
                isJumpButtonRelease = true;
            }
        }
    }


    private bool isJumpButtonRelease = true;
    /// <summary>
    /// Lets a normal jump start while the ground sensor reports no ground.
    /// </summary>
    public bool CanJumpForce;
    /// <summary>
    /// Set by every Jumping call and cleared after 8 boosts; FixedUpdate reads it for hold-to-jump.
    /// </summary>
    private bool continueJump;
    /// <summary>
    /// 一定時間無敵にする
    /// </summary>
    private IEnumerator OnInvincibleState(float InvincibleInterval = DefaultInvincibleInterval, float wait = 0f)
    {
        // Waits wait seconds, then flips FlagHideForce every 5 frames until InvincibleInterval
        // seconds have passed; 1.5 seconds at 60 fps is about 90 frames, or 18 toggles. Debug
        // invincible mode resets the timer so the loop never ends. A run that completes leaves the
        // sprite shown.
        isInvincible = true;
        yield return new WaitForSeconds(wait);
        float timeCounter = 0;
        int invincibleCount = 0;
        while (timeCounter <= InvincibleInterval)
        {
            timeCounter += Time.deltaTime;
            invincibleCount++;
            if (invincibleCount >= 5)
            {
                invincibleCount = 0;
                ssPartsRoot.FlagHideForce = !ssPartsRoot.FlagHideForce;
            }
            yield return null;
            if (GameMaster.IsDebugInvincibleMode)
                timeCounter = 0;
        }
        isInvincible = false;
        ssPartsRoot.FlagHideForce = false;
    }

    /// <summary>
    /// 一定時間無操作にする
    /// </summary>
    private IEnumerator OnForcedRemovalState(float forceTime)
    {
        // Holds isForcedRemoval for forceTime seconds so FixedUpdate keeps momentum on neutral
        // input. With overlapping runs, the first one to finish clears the flag.
        isForcedRemoval = true;
        float timeCounter = 0;
        while (timeCounter <= forceTime)
        {
            timeCounter += Time.deltaTime;
            yield return null;
        }
        isForcedRemoval = false;
    }

    /// <summary>
    /// キャラクターのジャンプ
    /// </summary>
    public void Jumping(JumpPattern pattern = JumpPattern.Normal, float addForce = 5f)
    {
        // Applies the impulse for the pattern, then the state shared by every jump: slope start,
        // ZANDORIUS gravity 4, isJumping on, falling off, counter reset, sound, and continueJump
        // for hold-to-jump.
        switch (pattern)
        {
            case JumpPattern.Wall:
                SlipOffEffect(false);
                rigid.velocity = Vector2.zero;
                // Stops the body, then pushes away from the facing side with half the jump force
                // and upward with the full force; with 600 and facing right that is (-300, 600).
                // OnWallJumpingWait then turns the character around.
                this.rigid.AddForce(new Vector2(CurrentJumpForce / 2 * (isFacingRight ? -1 : 1), CurrentJumpForce));
                if (wallJumpState != WallJumpState.Nothing)
                {
                    StopCoroutine(wallJumpCoroutine);// 二重コール防止
                }
                wallJumpCoroutine = StartCoroutine(OnWallJumpingWait());
                break;
            case JumpPattern.JumpBlock:
                rigid.velocity = new Vector2(rigid.velocity.x, 0f);
                this.rigid.AddForce(Vector2.up * CurrentJumpForce * (GameMaster.GetGameMode() == GameMode.Play ? DefaultInvincibleInterval :DefaultInvincibleInterval));
                break;
            case JumpPattern.JumpBlockX:
                rigid.velocity = new Vector2(0f, rigid.velocity.y);
                // addForce multiplies the sideways push: with the defaults, 5 * 600 * 1.5 = 4500
                // to the left.
                this.rigid.AddForce( Vector2.left * addForce * CurrentJumpForce * (GameMaster.GetGameMode() == GameMode.Play ? DefaultInvincibleInterval :DefaultInvincibleInterval));
                break;
            case JumpPattern.JumpBlockXRight:
                rigid.velocity = new Vector2(0f, rigid.velocity.y);
                this.rigid.AddForce( Vector2.right * addForce * CurrentJumpForce * (GameMaster.GetGameMode() == GameMode.Play ? DefaultInvincibleInterval :DefaultInvincibleInterval));
                break;
            case JumpPattern.Normal:
            case JumpPattern.Enemy:
            case JumpPattern.JellyFoot:
                rigid.velocity = new Vector2(this.rigid.velocity.x, 0f);
                this.rigid.AddForce(Vector2.up * CurrentJumpForce);
                break;
            case JumpPattern.JellyHead:
                rigid.velocity = new Vector2(this.rigid.velocity.x, 0f);
                this.rigid.AddForce(-Vector2.up * CurrentJumpForce);
                break;
            case JumpPattern.JellyHorizontal:
                SlipOffEffect(false);
                // Pushes away from the facing side without clearing velocity: with 600, about 273
                // sideways and 150 up.
                this.rigid.AddForce(new Vector2(CurrentJumpForce / 2.2f * (isFacingRight ? -1 : 1), CurrentJumpForce / 4));
                if (wallJumpState != WallJumpState.Nothing)
                {
                    StopCoroutine(wallJumpCoroutine);// 二重コール防止
                }
                wallJumpCoroutine = StartCoroutine(OnWallJumpingWait());
                break;
        }
        if (playerGround.frontState == GroundState.Slope ||
                playerGround.rearState == GroundState.Slope)
        {
            slopeJumpState = playerGround.slopeState;
        }
        if (state == PlayerState.ZANDORIUS) rigid.gravityScale = 4f;
        isFalling = false;
        isJumping = true;
        jumpUPCount = 0;
        // An enemy stomp plays only the stamp sound, and JumpBlock plays the jump sound only in
        // Play mode. Every other pattern plays the character's jump voice and the jump sound.
        switch (pattern)
        {
            case JumpPattern.Enemy:
                SoundManager.PlaySE("PlayerStamp");
                break;
            case JumpPattern.JumpBlock:
                if (GameMaster.GetGameMode() == GameMode.Play){
                    SoundManager.PlaySE("PlayerJump");
                }
                break;
            default:
                SoundManager.PlayVoice("VoiceGameJump_" + Config.CharaName[(int)state]);
                SoundManager.PlaySE("PlayerJump");
                break;
        }
        continueJump = true;
    }


    private IEnumerator OnJumpUp()
    {
        while (isPressJump)
        {
            if (8 <= jumpUPCount)
            {
                break;
            }
            this.rigid.AddForce(Vector2.up * 35);
            jumpUPCount++;
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    /// <summary>
    /// Runs in two phases. Forced lasts up to 0.2 seconds, ignoring horizontal input with the front
    /// sensor off and the character already turned. Activate follows for up to 0.4 seconds, ending
    /// early on landing or touching a wall, and then the state returns to Nothing. In both phases
    /// FixedUpdate applies no walking speed, so the jump force carries the body.
    /// </summary>
    private IEnumerator OnWallJumpingWait()
    {
        float timeCounter = 0;
        playerFront.OnFrontWall(false);
        this.HorizontalReversal();
        this.wallJumpState = WallJumpState.Forced;
        while (timeCounter <= 0.2f)
        {
            if (playerGround.IsGround)
                break;
            timeCounter += Time.deltaTime;
            yield return null;
        }
        playerFront.OnFrontWall(true);
        wallJumpState = WallJumpState.Activate;
        timeCounter = 0;
        while (timeCounter <= 0.4f)
        {
            if (playerGround.IsGround || playerFront.IsFrontWall)
                break;
            timeCounter += Time.deltaTime;
            yield return null;
        }
        wallJumpState = WallJumpState.Nothing;
    }

    private bool isFootStamping = false;

    /// <summary>
    /// キャラクターの踏みつけ
    /// </summary>
    public void FeetStomping()
    {
        // The flag is set and cleared within the same call, so it guards only against re-entry
        // from inside Jumping.
        if (!isFootStamping)
        {
            isFootStamping = true;
            if (GameManager.IsPlaying())
                Jumping(JumpPattern.Enemy);
        }
        isFootStamping = false;
    }

    /// <summary>
    /// Knockback: clears velocity, then pushes half the jump force along the input direction and
    /// half upward (300 up with 600), and forces input off for 0.1 seconds.
    /// </summary>
    public void BlownAway()
    {
        isJumping = true;
        rigid.velocity = Vector2.zero;
        this.rigid.AddForce(new Vector2(CurrentJumpForce / 2 * (int)direction, CurrentJumpForce / 2));
        StartCoroutine(OnForcedRemovalState(.1f));

    }

    /// <summary>
    /// キャラクターのダメージ
    /// </summary>
    public void TakeDamage()
    {
        // Invincibility or fever ignores the hit. A held dummy item absorbs it with invincibility,
        // knockback and a Dummy spawned at the player, leaving HP untouched. Otherwise HP drops by
        // one: above zero brings invincibility, knockback, the Damage clip and a one-second lock
        // on attacks and clip selection, while zero calls Death.
        if (isInvincible || isFeaver)
        {
            return;
        }
        BlownAway();
        SoundManager.PlayVoice("VoiceGameDamage_" + Config.CharaName[(int)state]);
        if (GameManager.PlayItemState3 != PlayItem.State.UnSet)
        {
            // Stored so SetForciblyInvincible can stop this run.
            invincibleCoroutine = StartCoroutine(OnInvincibleState());
            BlownAway();
            Instantiate(Dummy, transform.position, Quaternion.identity);
            GameManager.PlayItemState3 = PlayItem.State.UnSet;
            return;
        }
        HP -= 1;


        stageLogic.statusHeader.SetLife(HP);
        if (HP > 0)
        {
            invincibleCoroutine = StartCoroutine(OnInvincibleState());
            BlownAway();
            _ChangeAnime("Damage", 0);
            ssPartsRoot.FrameOffsetStart = 10;
            ssPartsRoot.FrameOffsetEnd = 3;
            isDamageContinue = true;
            CoroutineCommon.CallWaitForSeconds(1f, () =>
            {
                isDamageContinue = false;
            });


        }
        else
        {
            isInvincible = false;
            Death();
        }
    }

    /// <summary>
    /// キャラクターの死亡
    /// </summary>
    public void Death()// ゲームオーバー情報を送るのはしねしねコルーチンの中
    {
        // Stops the world and disables the attack component. It makes every collider a trigger so
        // the body no longer collides with the stage, flips it upside down and pops it up with 200
        // force. The player is removed one second later.
        SoundManager.PlaySE("PlayerFailed");
        GameManager.IsStartedWorld = false;
        GetComponentInChildren<PlayerAttack>().enabled = false;
        foreach (var collider in GetComponents<Collider2D>())
        {
            collider.isTrigger = true;
        }
        foreach (var collider in GetComponentsInChildren<Collider2D>())
        {
            collider.isTrigger = true;
        }
        GameManager.StageDeadPlayer();
        direction = HorizontalState.Neutral;
        isJumping = true;
        this.rigid.fixedAngle = false;
        this.VerticalReversal();
        rigid.velocity = Vector2.zero;
        rigid.AddForce(Vector2.up * 200);
        // The GameOver clip must start before isDied is set, because _ChangeAnime refuses every
        // clip once isDied is true. Nulling animationUpdate keeps Update from replacing it.
        _Animation_Dead();
        isDied = true;
        CoroutineCommon.CallWaitForSeconds(1f, () => GameManager.StageRemovePlayer());
    }
    //スリップするジャンプブロック
    public void Slipping()
    {
        // Adds a sideways push of DefaultMaxSpeed along the input direction, then keeps momentum
        // for one second through forced removal.
        if (direction != HorizontalState.Neutral)
        {
            this.rigid.AddForce(Vector2.right * (int)direction * DefaultMaxSpeed);
        }
        StartCoroutine(OnForcedRemovalState(1f));
    }

    /// <summary>
    /// Only the first pickup counts until AttackItemLost. It enables the attack button, sets the
    /// weapon on the first PlayerAttack found in the scene and marks PlayItemState1 as StageGet.
    /// </summary>
    public void AttackItemGet(PlayerWeapon weapon)
    {
        if (!isAttackItemAcquired)
        {
            isAttackItemAcquired = true;
            inputController.attackButtonEnable = true;
            FindObjectOfType<PlayerAttack>().ChangeWeapon(weapon);
            GameManager.PlayItemState1 = PlayItem.State.StageGet;
        }
    }

    public void AttackItemLost()
    {
        isAttackItemAcquired = false;
        inputController.attackButtonEnable = false;
    }

    /// <summary>
    /// Arms the hit-absorbing dummy that TakeDamage consumes and clears.
    /// </summary>
    public void DummyItemGet()
    {
        GameManager.PlayItemState3 = PlayItem.State.StageGet;
    }

    /// <summary>
    /// ダッシュで発生するエフェクト
    /// </summary>
    private void DashEffect(bool isOn)
    {
        // Only REDKING and MIKULAS get dash effects; for any other state every call does nothing.
        // onDashEffect makes on and off act only on a change. Turning on spawns the particle
        // prefab as a child, rotated by plus or minus 90 degrees from the sign of the x scale,
        // plays RunStart and informs the ground sensor. Turning off stops the loop sound, detaches
        // the particle and destroys it after 0.5 seconds, and returns to Walking.
        if (state == PlayerState.REDKING || state == PlayerState.MIKULAS)
        {
            if (isOn)
            {
                if (!onDashEffect)
                {
                    onDashEffect = true;
                    var clone = Instantiate(dashEffectPref);
                    effectContainer = clone.GetComponentInChildren<ParticleSystem>();
                    clone.transform.localRotation = Quaternion.Euler(new Vector3(-20f, this.transform.localScale.x < 0f ? 90f : -90f, 0f));
                    clone.gameObject.SetParent(this.gameObject);
                    clone.gameObject.ResetScale();
                    effectContainer.Play();
                    clone.transform.localPosition = dashEffectPosition;
                    _ChangeAnime("RunStart");
                    playerGround.OnDashing(true);
                }
            }
            else
            {
                if (onDashEffect)
                {
                    onDashEffect = false;
                    SoundManager.StopLoopSE();
                    if (effectContainer != null && effectContainer.isPlaying)
                    {
                        effectContainer.Stop();
                        effectContainer.gameObject.transform.parent.SetParent(null);
                        Destroy(effectContainer.transform.parent.gameObject, .5f);
                    }
                    _ChangeAnime("Walking");
                    playerGround.OnDashing(false);
                }
            }
        }
    }

    private void SlipOffEffect(bool isOn)
    {
        // The Stcking clip starts only when a slide begins. Turning off hides kabeEffect whenever
        // it is assigned.
        if (isOn)
        {
            if (!onSlipOffEffect)
            {
                onSlipOffEffect = true;
                _ChangeAnime("Stcking");
                kabeEffect.SetActive(true);
            }
        }
        else
        {
            if (kabeEffect != null)
            {
                kabeEffect.SetActive(false);
                if (onSlipOffEffect)
                {
                    onSlipOffEffect = false;
                }
            }
        }
    }
    public void DamageContinueAnimation()
    {
    }

    /// <summary>
    /// プレイヤーのアニメーション
    /// </summary>
    private void _Animation_()
    {
        // Picks the looping clip from state each frame. When locked or in the post-damage lock it
        // does nothing. On the ground it plays Wait, Running (for a dashing REDKING or MIKULAS) or
        // Walking; in the air it plays Jumping unless wall-sliding. During an attack the attack
        // clip is left alone. Repeated calls cost little because _ChangeAnime skips the clip
        // already playing.
        if (isAnimationLocked)
            return;
        if (isDamageContinue)
        {
            DamageContinueAnimation();
            return;
        }
        if (playerGround.IsGround)
        {

            if (playerAttack.isAttacking)
            {
            }
            else
            {
                if (direction == HorizontalState.Neutral)
                {
                    _ChangeAnime("Wait");//プレイヤー立ち
                }
                else if (isDashing && (state == PlayerState.MIKULAS || state == PlayerState.REDKING))
                {
                    _ChangeAnime("Running");  //地上ダッシュ
                }
                else
                {
                    _ChangeAnime("Walking");
                    //地上駆け足
                }
            }
        }
        else
        {
            if (playerAttack.isAttacking)
            {
            }
            else if (playerFront.IsWallSliding)
            {
                //	滑り落ちるのでアニメ表示しない
            }
            else
            {
                _ChangeAnime("Jumping");//ジャンプ中
            }
        }
    }

    private bool _Animation_AttackFinished(GameObject ObjectControl)
    {
        // Restores the normal clip picker and clears the end-of-play callback; it returns true.
        animationUpdate = new VoidDelegate(_Animation_);

        ssPartsRoot.FunctionPlayEnd = null;

        return (true);
    }

    private void _Animation_Dead()
    {

        _ChangeAnime("GameOver", 1);
        animationUpdate = null;
    }


    private bool _ChangeAnime(string anime, int timesPlay = 0, bool force = false)
    {
        // Returns false without playing in PlayEdit mode, after death, while locked, without a
        // root, or when the clip is already current and force is false. Attacks pass force so a
        // repeated attack restarts its clip.
        if (GameMaster.GetGameMode() == GameMode.PlayEdit || isDied)
            return false;
        if (isAnimationLocked || ssPartsRoot == null)
            return (false);
        if (ssPartsRoot.IndexAnimation == ssPartsRoot.IndexGetAnimation(anime) && !force)
            return (false);

        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation(anime), timesPlay, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
        return (true);                  // アニメーション変更成功
    }

    public void DamageContinue() { isDamageContinue = true; }

    public void DamageContinueGetAway() { isDamageContinue = false; }

    /// <summary>
    /// 子供のCollider2Dをすべて切り替える
    /// </summary>
    /// <param name="status"></param>
    public void CollisionEnable(bool status)
    {
        // GetComponentsInChildren also returns colliders on this object itself, so these are
        // switched too.
        var childs = gameObject.GetComponentsInChildren<Collider2D>();
        foreach (var child in childs)
        {
            child.enabled = status;
        }
    }

    Coroutine invincibleCoroutine;
    /// <summary>
    /// Stops only the invincibility started by TakeDamage. The runs started by init and after a
    /// swap are not tracked, so they can still clear isInvincible when they end.
    /// </summary>
    public void SetForciblyInvincible(bool invincible)
    {
        if (invincibleCoroutine != null) StopCoroutine(invincibleCoroutine);
        IsInvincible = invincible;
    }

    bool isRunningStart = false;

    /// <summary>
    /// True from ChangeState until ChangeAnimation hands control back; meanwhile Update pins the
    /// body and CheckInput ignores input.
    /// </summary>
    bool isChanging = false;
    bool changingAnimation = false;

    public bool IsChangingAnimation
    {
        get { return this.changingAnimation; }
    }

    Vector3 changingPosition;

    /// <summary>
    /// True while no touch is active, as set by CheckInput.
    /// </summary>
    bool isInputKeyboad;

    public bool IsSelectMode;
    private bool UseGamePad;
    public Rigidbody2D rigid;

    private StageLogic stageLogic;

    public Vector3 dashEffectPosition;

    [Header("お着替えタイム")]
    public float ChangingTime = 2.5f;
    /// <summary>
    /// Seconds of invincibility granted at the end of ChangeAnimation.
    /// </summary>
    [Header("お着替え無敵時間")]
    public float ChangedInvisibleTime = 3f;

    /// <summary>
    /// Unlocks animation just long enough for _ChangeAnime to accept HappyAnime, then locks it
    /// again. It also plays WalkAnime with 100 plays on the object named GoalCaburin, which must
    /// exist in the scene.
    /// </summary>
    public bool PassFlagEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        isAnimationLocked = false;
        ssPartsRoot.FunctionPlayEnd = null;
        _ChangeAnime("HappyAnime", -1);
        Script_SpriteStudio_Root target = GameObject.Find("GoalCaburin").GetComponent<Script_SpriteStudio_Root>();
        target.AnimationPlay(target.IndexGetAnimation("WalkAnime"), 100, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
        isAnimationLocked = true;
        return true;
    }

    private IEnumerator moveGoalKaburin(Transform target)
    {
        while (true)
        {
            target.position += target.right * Time.deltaTime * 5f;
            yield return 0;
        }
    }

}
