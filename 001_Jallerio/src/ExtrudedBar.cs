/*
 * A bar gimmick that the player or an enemy pushes one step at a time. While the bar is Static, a
 * touching body picks a direction from the side it is on; if stopWall is set and a Ground raycast
 * finds a wall on the far side, the push is refused. A move plays a sound and sets status.
 * StatusUpdate then slides moveObject for moveTime until the timer's FinishedMovement returns it
 * to Static, changing barPosition on the last frame. barPosition starts at 3 and stays within 1 to
 * 5.
 */
using UnityEngine;
using Utilities.Jallerio;

public class ExtrudedBar : GimmickBase
{
    public GameObject moveObject;

    public Transform gear;

    public float moveTime = 2f;

    public float barBoxCollider2dXSize = 8.6f;

    public bool isHorizontal = true;

    public bool stopWall = true;

    float moveValue;

    float barSize;

    int maxBarSize = 5;

    int minBarSize = 1;

    int barPosition = 3;

    float restartPosition;

    float rayCastDistance = 0.25f;

    enum Status
    {
        Static,
        MoveLeft,
        MoveRight,
        MoveUp,
        MoveDown
    }

    Status status;
    
    CommonLib.Timer moveTimer;

    protected override void Awake()
    {
        base.Awake();
        isLongAwakeDistance = true;
    }

    protected override void Start()
    {
        base.Start();
        moveTimer = new CommonLib.Timer();
        moveTimer.waitingTime = moveTime;
        moveTimer.FireDelegate += FinishedMovement;
        // One step is barBoxCollider2dXSize / ((5 - 1) * 2). With 8.6 that is 8.6 / 8 = 1.075
        // units, so the four steps from end to end cover 4.3, half the collider width.
        moveValue = barBoxCollider2dXSize / ((maxBarSize - minBarSize) * 2);
    }

    protected override void StatusUpdate()
    {
        base.StatusUpdate();
        switch (status)
        {
            // MoveLeft slides toward +x and lowers barPosition, while MoveRight slides toward -x
            // and raises it. The speed is moveValue / moveTime, for example 1.075 / 2 = 0.5375
            // units per second, so one step takes moveTime.
            case Status.MoveLeft:
                // barPosition changes only on the frame the timer reports done, and the bar does
                // not move on that frame.
                if (moveTimer.Update())
                {
                    barPosition--;
                }
                else
                {
                    moveObject.transform.position += new Vector3(moveValue / moveTime, 0f, 0f) * Time.deltaTime;
                }
                break;
            case Status.MoveRight:
                if (moveTimer.Update())
                {
                    barPosition++;
                }
                else
                {
                    moveObject.transform.position -= new Vector3(moveValue / moveTime, 0f, 0f) * Time.deltaTime;
                }
                break;
            // Vertical moves follow the same pattern: MoveDown slides toward +y and lowers
            // barPosition, and MoveUp slides toward -y and raises it.
            case Status.MoveDown:
                if (moveTimer.Update())
                {
                    barPosition--;
                }
                else
                {
                    moveObject.transform.position += new Vector3(0f, moveValue / moveTime, 0f) * Time.deltaTime;
                }
                break;
            case Status.MoveUp:
                if (moveTimer.Update())
                {
                    barPosition++;
                }
                else
                {
                    moveObject.transform.position -= new Vector3(0f, moveValue / moveTime, 0f) * Time.deltaTime;
                }
                break;
        }
    }
    void MoveLeft()
    {
        // From the start value of 3, the bar can take two steps each way before these guards
        // refuse.
        if (minBarSize < barPosition)
        {
            SoundManager.PlaySE("Gimmick084");
            status = Status.MoveLeft;
            restartPosition = moveObject.transform.position.x;
        }
    }
    void MoveRight()
    {
        if (barPosition < maxBarSize)
        {
            SoundManager.PlaySE("Gimmick084");
            status = Status.MoveRight;
            restartPosition = moveObject.transform.position.x;
        }
    }
    void MoveDown()
    {
        if (minBarSize < barPosition)
        {
            SoundManager.PlaySE("Gimmick084");
            status = Status.MoveDown;
            restartPosition = moveObject.transform.position.y;
        }
    }
    void MoveUp()
    {
        if (barPosition < maxBarSize)
        {
            SoundManager.PlaySE("Gimmick084");
            status = Status.MoveUp;
            restartPosition = moveObject.transform.position.y;
        }
    }
    void FinishedMovement()
    {
        status = Status.Static;
    }

    bool checkWall(int direction)
    {
        Vector3 ray = isHorizontal ? Vector3.right * direction : Vector3.up * direction;
        Vector3 rayPosition;
        if (isHorizontal)
        {
            // The ray starts 3 units from the bar centre on the checked side and reaches 0.25
            // units further, hitting only the Ground layer. A hit converts to true.
            rayPosition = moveObject.transform.position + new Vector3(direction * 6f / 2f, 0f, 0f);
        }
        else
        {
            rayPosition = moveObject.transform.position + new Vector3(0f, direction * 6f / 2f, 0f);
        }
        return Physics2D.Raycast(rayPosition, ray, rayCastDistance, 1 << LayerMask.NameToLayer("Ground"));
    }

    protected override void RedirectedOnTriggerStay2D(Collider2D col)
    {
        // Contacts during a move are ignored. A body still touching when the move ends can start
        // the next step.
        if (Playing && status == Status.Static)
        {
            switch (col.tag)
            {
                case ("PlayerBody"):
                case ("EnemyBody"):
                    if (isHorizontal)
                    {
                        int direction = CommonLib.GetDirectionForX(col.transform.position, transform.position);
                        // checkWall(-direction) looks on the side the bar will move toward. For
                        // example, direction -1 picks MoveLeft, which slides toward +x, and
                        // checkWall(1) casts toward +x.
                        if (stopWall && checkWall(-direction))
                        {
                            return;
                        }
                        if (direction == -1)
                        {
                            MoveLeft();
                        }
                        else
                        {
                            MoveRight();
                        }
                    }
                    else
                    {
                        int direction = CommonLib.GetDirectionForY(col.transform.position, transform.position);
                        if (stopWall && checkWall(-direction))
                        {
                            return;
                        }
                        // Direction 1 picks MoveUp, which slides toward -y, the side checkWall(-1)
                        // just tested.
                        if (direction == 1)
                        {
                            MoveUp();
                        }
                        else
                        {
                            MoveDown();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
