/*
 * Slides the block one moveSize step, over moveTime seconds, away from a player or enemy collider
 * that touches it while it is idle. OnTriggerStay2D picks the axis and sign, can veto the push
 * with a Ground raycast, and calls one of the Move methods. Each Move method records
 * restartPosition and sets status. StatusUpdate, run by GimmickBase.Update, then advances the
 * position each frame until moveTimer reports completion. The timer's FireDelegate,
 * FinishedMovement, returns status to Static so the next push can be accepted.
 */
using UnityEngine;

public class ExtrudedBlock : GimmickBase {
    public float moveTime = 2f;
    public bool stopWall = true;
    public float moveSize = 1;
    public float rayCastDistance = 0.25f;

    Vector3 restartPosition;
    Status status;

    /// <summary>
    /// Its waitingTime is copied from moveTime in Start, so changing moveTime later alters the
    /// speed but not the duration.
    /// </summary>
    CommonLib.Timer moveTimer;
    protected override void Awake() {
        base.Awake();
        // Set before base.Start runs, because Start reads this flag to choose awakeDistance.
        isLongAwakeDistance = true;
    }
    protected override void Start() {
        base.Start();
        moveTimer = new CommonLib.Timer();
        moveTimer.waitingTime = moveTime;
        moveTimer.FireDelegate += FinishedMovement;
    }

    protected override void StatusUpdate() {
        base.StatusUpdate();
        // Speed is moveSize / moveTime per second; with the defaults 1 and 2 that is 0.5 units per
        // second. On the frame moveTimer.Update() returns true, the position is set to
        // restartPosition plus or minus the full step, which discards any drift accumulated from
        // deltaTime.
        switch(status) {
        // The MoveLeft and MoveDown states add to x and y; MoveRight and MoveUp subtract.
        case Status.MoveLeft:
            if(!moveTimer.Update()) {
                gameObject.transform.position += new Vector3(moveSize / moveTime, 0) * Time.deltaTime;
            } else {
                gameObject.transform.position = restartPosition + new Vector3(moveSize, 0);
            }
            break;
        case Status.MoveRight:
            if(!moveTimer.Update()) {
                gameObject.transform.position -= new Vector3(moveSize / moveTime, 0) * Time.deltaTime;
            } else {
                gameObject.transform.position = restartPosition - new Vector3(moveSize, 0);
            }
            break;
        case Status.MoveDown:
            if(!moveTimer.Update()) {
                gameObject.transform.position += new Vector3(0, moveSize / moveTime) * Time.deltaTime;
            } else {
                gameObject.transform.position = restartPosition + new Vector3(0, moveSize);
            }
            break;
        case Status.MoveUp:
            if(!moveTimer.Update()) {
                gameObject.transform.position -= new Vector3(0, moveSize / moveTime) * Time.deltaTime;
            } else {
                gameObject.transform.position = restartPosition - new Vector3(0, moveSize);
            }
            break;
        }
    }

    /// <summary>
    /// Every Move method records the start point that StatusUpdate uses for the final snap, so it
    /// must run before the movement frames.
    /// </summary>
    void MoveLeft() {
        SoundManager.PlaySE("Gimmick039");
        status = Status.MoveLeft;
        restartPosition = gameObject.transform.position;
    }
    void MoveRight() {
        SoundManager.PlaySE("Gimmick039");
        status = Status.MoveRight;
        restartPosition = gameObject.transform.position;
    }
    void MoveDown() {
        SoundManager.PlaySE("Gimmick039");
        status = Status.MoveDown;
        restartPosition = gameObject.transform.position;
    }
    void MoveUp() {
        SoundManager.PlaySE("Gimmick039");
        status = Status.MoveUp;
        restartPosition = gameObject.transform.position;
    }

    void FinishedMovement() {
        status = Status.Static;
    }

    /// <summary>
    /// Starts the ray one unit from the block's centre on the given side, a fixed offset not scaled
    /// by moveSize, and casts rayCastDistance along that side against the Ground layer only. For
    /// example, at (5,3) with direction -1, horizontal, the ray runs from (4,3) 0.25 units to the
    /// left; a hit converts to true.
    /// </summary>
    bool checkWall(int direction, bool isHorizontal) {
        Vector3 dir = isHorizontal ? Vector3.right * direction : Vector3.up * direction;
        Vector3 startPosition = gameObject.transform.position;

        if(isHorizontal) {
            startPosition = gameObject.transform.position + new Vector3(direction * 1, 0);
        }
        else {
            startPosition = gameObject.transform.position + new Vector3(0, direction * 1);
        }

        return Physics2D.Raycast(startPosition, dir, rayCastDistance, 1 << LayerMask.NameToLayer("Ground"));
    }

    void OnTriggerStay2D(Collider2D col) {
        // The Static check ignores contacts mid-move, but because this callback repeats while
        // contact lasts, a new push starts as soon as a move finishes.
        if(Playing && status == Status.Static)
            switch(col.tag) {
                case "PlayerHead":
                case "PlayerFoot":
                case "PlayerBody":
                case "EnemyBody":
                    Vector3 targetPosition = col.transform.position;
                    Vector3 myPosition = transform.position;
                    if(CommonLib.GetDirectionVertical(targetPosition, myPosition)) {
                        int direction = CommonLib.GetDirectionForY(targetPosition, myPosition);

                        // The wall is tested on the side opposite the returned direction; a hit
                        // cancels the push when stopWall is on.
                        if(stopWall && checkWall(direction * -1, false)) return;

                        if(direction == 1) {
                            MoveUp();
                        }
                        else {
                            MoveDown();
                        }
                    }
                    else {
                        int direction = CommonLib.GetDirectionForX(targetPosition, myPosition);
                        if(stopWall && checkWall(direction * -1, true)) return;

                        if(direction == -1) {
                            MoveLeft();
                        }
                        else {
                            MoveRight();
                        }
                    }
                    break;
            }
    }

    enum Status{
        /// <summary>
        /// Static is the default value, so a new block starts idle.
        /// </summary>
        Static,
        MoveLeft,
        MoveRight,
        MoveUp,
        MoveDown
    }
}
