/*
 * Turns rotationObject in fixed steps through a timer-driven cycle. Static waits staticTime, Alert
 * waits alertTime, then Rotate turns the object over rotateTime while waitTimer counts waitTime
 * and sends it back to Static. Each timer's FireDelegate moves status on to the next phase, and
 * Update only ticks the timers of the current phase.
 */
using UnityEngine;
using Utilities.Jallerio;

[ItemDictionaryAnimatorAttribute]
public class DictionarySwordBlockAnimator : MonoBehaviour
{
    public GameObject rotationObject;
    public float staticTime = 2.0f;
    public float alertTime = 1.0f;
    public float rotateTime = 0.5f;
    public float waitTime = 1.0f;
    public float rotateNumber = 90.0f;
    public float startNumber = 180.0f;
    public bool isRotateRight = true;
    int rotateDirection;
    float rotateFixDiff;
    private enum Status
    {
        Static,
        Alert,
        Rotate,
        Wait
    }
    Status status;
    CommonLib.Timer staticTimer;
    CommonLib.Timer alertTimer;
    CommonLib.Timer rotateTimer;
    CommonLib.Timer waitTimer;
    void Start()
    {
        staticTimer = new CommonLib.Timer();
        alertTimer = new CommonLib.Timer();
        rotateTimer = new CommonLib.Timer();
        waitTimer = new CommonLib.Timer();

        // Right turns use a negative z angle, so with rotateNumber 90 a right turn subtracts 90
        // degrees.
        rotateDirection = isRotateRight ? -1 : 1;

        staticTimer.waitingTime = staticTime;
        alertTimer.waitingTime = alertTime;
        rotateTimer.waitingTime = rotateTime;
        waitTimer.waitingTime = waitTime;

        staticTimer.FireDelegate += ChangeAlert;
        alertTimer.FireDelegate += ChangeRotate;
        waitTimer.FireDelegate += ChangeStatic;

        rotationObject.transform.eulerAngles = new Vector3(0f, 0f, startNumber);
        // Read back from the transform so that the running target starts from the angle Unity
        // actually stores for startNumber.
        rotateFixDiff = rotationObject.transform.eulerAngles.z;
    }
    void Update()
    {
        switch (status)
        {
            case Status.Static:
                staticTimer.Update();
                break;
            case Status.Alert:
                alertTimer.Update();
                break;
            case Status.Rotate:
                waitTimer.Update();
                // While rotateTimer runs, the object turns at rotateNumber / rotateTime degrees
                // per second. For example, 90 / 0.5 = 180 degrees per second, so the whole step
                // takes rotateTime.
                if (rotateTimer.Enable && !rotateTimer.Update())
                {
                    float rotatePower = rotateNumber / rotateTime;
                    rotationObject.transform.Rotate((Vector3.forward * rotatePower) * Time.deltaTime * rotateDirection);
                }
                else if (rotateTimer.Enable)
                {
                    // When the timer fires, the angle snaps to the exact target, for example 180 -
                    // 90 = 90, so per-frame steps never add up to drift. Disabling the timer keeps
                    // this block from running again until ChangeRotate re-enables it.
                    rotateFixDiff = rotateFixDiff + rotateNumber * rotateDirection;
                    rotateFixDiff = CommonLib.ModifyAngle(rotateFixDiff);
                    rotationObject.transform.eulerAngles = Vector3.forward * rotateFixDiff;
                    rotateTimer.Enable = false;
                }
                break;
        }
    }
    void ChangeStatic()
    {
        status = Status.Static;
    }
    void ChangeAlert()
    {
        status = Status.Alert;
    }
    void ChangeRotate()
    {
        status = Status.Rotate;
        rotateTimer.Enable = true;
    }
}
