/*
 * Runs a rotating electric stick gimmick. Each status update turns the rotating object around this
 * position and tracks whether the player is within 5 units. Entering that range starts a loop that
 * plays an ambient electric sound every 3 seconds until the player leaves. Player body contact
 * during play deals damage, and the trigger hooks pass to the base only while the game is playing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ゼラチン棒ギミック
/// </summary>
public class ZzztStick : GimmickBase{

    [SerializeField]
    public GameObject rotateObject;
    [SerializeField]
    public bool isRotateRightDirection = true;
    [SerializeField]
    public float rotateSpeed = 10.0f;
    private float nearDistance = 5.0f;

    private int direction;
    private bool isNear;
    private bool nowPlayingSound;
    private bool isEditMode;

    protected override void Awake()
    {
        base.Awake();
        isLongAwakeDistance = true;
    }

    protected override void Start()
    {
        base.Start();

        isEditMode = Application.loadedLevelName.Contains("Editor");

        // Right maps to -1: a negative angle about the forward axis turns clockwise as seen by a
        // default camera looking down +z.
        direction = isRotateRightDirection ? -1 : 1;
    }

    protected override void StatusUpdate()
    {
        base.StatusUpdate();

        // ギミックの回転
        direction = isRotateRightDirection ? -1 : 1;
        // Example: a speed of 10 at 60 fps turns about 0.17 degrees per frame.
        rotateObject.transform.RotateAround(transform.position, Vector3.forward, Time.deltaTime * rotateSpeed * direction);

        // プレイヤーが一定範囲に近づいたら音を鳴らす
        if (!isNear)
        {
            // Distance is measured in 2D, and isNear flips only when crossing 5 units, so the
            // sound loop starts once per approach.
            if (Vector2.Distance(playerObject.transform.position, transform.position) <= nearDistance)
            {
                isNear = true;
                // 音を鳴らす
                if (!nowPlayingSound)
                {
                    // The playing flag stops a second loop from starting when the player leaves
                    // and returns within one 3-second wait.
                    StartCoroutine(ElectricitySE());
                }
            }
        }
        else
        {
            if (Vector2.Distance(playerObject.transform.position, transform.position) > nearDistance)
            {
                isNear = false;
            }
        }
    }

    /// <summary>
    /// 通電時の音発生
    /// </summary>
    /// <returns></returns>
    IEnumerator ElectricitySE()
    {
        // isNear is checked only after each 3-second wait, so the loop ends within 3 seconds of
        // the player leaving.
        while (isNear)
        {
            nowPlayingSound = true;
            SoundManager.PlaySE("se_electric_amb");
            yield return new WaitForSeconds(3);
            nowPlayingSound = false;
        }

        nowPlayingSound = false;
    }

    protected override void RedirectedOnTriggerEnter2D(Collider2D collider)
    {
        if (GameManager.IsPlaying())
        {
            base.RedirectedOnTriggerEnter2D(collider);

            // プレイヤーが当たったら死ぬ
            if (collider.tag == "PlayerBody" && !playerControl.isDied)
            {
                playerControl.TakeDamage();
                SoundManager.PlaySE("se_electric");
            }
        }
    }

    protected override void RedirectedOnTriggerStay2D(Collider2D collider)
    {
        if (GameManager.IsPlaying())
        {
            base.RedirectedOnTriggerStay2D(collider);
        }
    }

    protected override void RedirectedOnTriggerExit2D(Collider2D collider)
    {
        if (GameManager.IsPlaying())
        {
            base.RedirectedOnTriggerExit2D(collider);
        }
    }
}
