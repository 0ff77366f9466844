/*
 * Runs an enemy whose moving part slides up and down to follow the player's height, with a line
 * drawn between a box object and the moving part. StatusUpdate redraws the line every frame. At
 * the interval set by checkTimer, it calls CheckStatus, which picks Stand, Up or Down, and then
 * the chosen status is applied to MoveObject. TetsuminoBox forwards hits to this object's Damage.
 * Death hands the body over to physics.
 */
using UnityEngine;
using Utilities;

public class Tetsumino : EnemyBase
{
    public GameObject MoveObject = null;
    public GameObject BoxObject= null;
    public LineRenderer lineRenderer = null;

    public SsSprite BoxSsSprite = null;

    public SsAnimation UpCharactorAnimation;
    public SsAnimation StandCharactorAnimation;
    public SsAnimation UpBoxAnimation;
    public SsAnimation StandBoxAnimation;

    private Vector3 calcPosition;
    /// <summary>
    /// Written only by CheckStatus and Start; nothing in this class sets Dead.
    /// </summary>
    private Status status = Status.Stand;
    public float UpSpeed = 1.0f;
    public float DownSpeed = 2.0f;
    private enum Status
    {
        Stand,
        Up,
        Down,
        Dead
    }

    PlayerControl playerControl = null;
    /// <summary>
    /// Seconds between status checks, 0.1 by default, copied into checkTimer in Start.
    /// </summary>
    public float CheckIntarval = 1.0f / 10.0f;
    private CommonLib.Timer checkTimer = new CommonLib.Timer();

    override protected void Start()
    {
        base.Start();
        if(playerObj != null)
            playerControl = playerObj.GetComponent<PlayerControl>();

        if (null != FindObjectOfType<GameMaster>())
        {
            // In PlayEdit game mode, the box sprite is hidden, and only when a GameMaster exists
            // in the scene.
            if (GameMaster.GetGameMode() == GameMode.PlayEdit)
            {
                if(BoxSsSprite != null)
                {
                    BoxSsSprite.gameObject.SetActive(false);
                }
            }
        }

        status = Status.Stand;
        checkTimer.waitingTime = CheckIntarval;
        lineRenderer.GetComponent<Renderer>().sortingLayerName = "Default";
        lineRenderer.GetComponent<Renderer>().sortingOrder = 0;
    }
    protected override bool StatusUpdate()
    {
        // The line endpoints are set before the base check, so the line keeps following the two
        // objects even on frames the base class skips.
        lineRenderer.SetPosition(0, BoxObject.transform.position);
        lineRenderer.SetPosition(1, MoveObject.transform.position);

        if (!base.StatusUpdate())
        {
            return false;
        }

        // Status is re-evaluated only while alive and only when the timer reports its interval has
        // passed. Between checks, the last chosen status keeps moving the object.
        if (!IsDead())
        {
            if (checkTimer.Update())
            {
                CheckStatus();
            }
        }

        switch (status)
        {
            case Status.Stand: //待機
                ChangeAnime("Wait", 0, false);
                break;
            case Status.Up: //上昇
                // Rises at UpSpeed units per second. The startPos.y cap means it can never climb
                // above where it started.
                calcPosition = MoveObject.transform.position;
                calcPosition.y += UpSpeed * Time.deltaTime;
                MoveObject.transform.position = calcPosition;
                if (MoveObject.transform.position.y > startPos.y)
                {
                    // The clamp assigns all of startPos, so it also resets x and z to the starting
                    // position.
                    MoveObject.transform.position = startPos;
                }
                ChangeAnime("Wait", 0, false);
                break;
            case Status.Down: //下降
                // Down has no lower limit here; it keeps sinking at DownSpeed for as long as
                // CheckStatus leaves it in Down.
                calcPosition = MoveObject.transform.position;
                calcPosition.y -= DownSpeed * Time.deltaTime;
                MoveObject.transform.position = calcPosition;

                ChangeAnime("Wait", 0, false);
                break;
            case Status.Dead: //死亡
                break;
        }


        return true;
    }

    /// <summary>
    /// Picks a status from the vertical gap between the player and MoveObject, with a dead zone of
    /// ±0.5. Example: player at y=5, MoveObject at y=2, startPos.y=4 gives a gap of 3, and because
    /// 4 &gt; 2 the status is Up. With the player at y=2.3 the gap is 0.3, so the status is Stand.
    /// </summary>
    private void CheckStatus()
    {
        Vector3 vecDir = playerControl.transform.position - MoveObject.transform.position;

        // Exact float equality only catches identical heights; any other gap within 0.5 falls
        // through to the final Stand.
        if(playerControl.transform.position.y == MoveObject.transform.position.y)
        {
            status = Status.Stand;
        }
        else if(vecDir.y > 0.5f)
        {
            // Rising is allowed only while MoveObject is below its start height; at or above it,
            // the enemy stands.
            if(startPos.y > MoveObject.transform.position.y)
            {
                status = Status.Up;
            }
            else
            {
                status = Status.Stand;
            }
        }
        else if(vecDir.y < -0.5f)
        {
            status = Status.Down;
        }
        else
        {
            status = Status.Stand;
        }
    }

    /// <summary>
    /// Sets "wait" before the enemy has started and "dead" once it is dead; otherwise it leaves the
    /// current animation alone.
    /// </summary>
    protected override void _Animation_Idling()
    {
        if (!isStarted)
        {
            ChangeAnime("wait");
            return;
        }

        if (isDead)
        {
            ChangeAnime("dead");
            return;
        }
    }
    protected override void Death()
    {
        base.Death();
        // The Rigidbody2D is looked up again each time and is switched to non-kinematic only if
        // one exists on this object.
        if(gameObject.GetComponent<Rigidbody2D>() != null)
            gameObject.GetComponent<Rigidbody2D>().isKinematic = false;

        if(BoxObject != null)
            BoxObject.SetParent(gameObject);
    }

    /// <summary>
    /// Restarts the box's animation only when a different clip is requested or the current one has
    /// reached its end frame. A null sprite or clip does nothing. It returns true in every case.
    /// </summary>
    bool ChangeAnimeBox(SsAnimation anime, int timesPlay)
    {
        if(BoxSsSprite == null || anime == null)
        {
            return true;
        }

        if (BoxSsSprite.Animation != anime)
        {
            //一応初期化
            BoxSsSprite.ResetAnimationStatus();

            // 初期化時に1回アニメーションを再構築してそのまま再生したときに
            // 正常に動かないオブジェクトは以下の処理を使う
            if (isRebuildAnimationObject)
            {
                BoxSsSprite.Animation = anime;
            }
            else
            {
                BoxSsSprite.ChangeAnimation(anime);
            }

            BoxSsSprite.PlayCount = timesPlay;
            BoxSsSprite.Play();
        }
        else if (BoxSsSprite._animeFrame == BoxSsSprite._endAnimeFrame)
        {
            // 初期化時に1回アニメーションを再構築してそのまま再生したときに
            // 正常に動かないオブジェクトは以下の処理を使う
            if (isRebuildAnimationObject)
            {
                BoxSsSprite.Animation = anime;
            }
            else
            {
                BoxSsSprite.ChangeAnimation(anime);
            }

            BoxSsSprite.PlayCount = timesPlay;
            BoxSsSprite.Play();
        }

        return true;
    }
}
