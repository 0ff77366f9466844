/*
 * Tells the stage editor whether the pointer is over this UI part. Hovering sets the flag at once,
 * and leaving clears it one frame later.
 */
using UnityEngine;
using System.Collections;

public class UIParts : MonoBehaviour
{
    private StageEditLogic mStageEditLogic;

    void Start()
    {
        mStageEditLogic = GameObject.Find ("Logic").GetComponent<StageEditLogic> ();
    }

    public void OnHover(bool isOver)
    {
        if (isOver) {
            mStageEditLogic.isTouchUIFrame = true;
        } else {
            StartCoroutine (waitTouchFrame ());
        }
    }

    /// <summary>
    /// Clearing after a frame lets code running later in this frame still see the pointer as over
    /// the UI.
    /// </summary>
    private IEnumerator waitTouchFrame()
    {
        // 1フレーム待つ
        yield return 0;

        mStageEditLogic.isTouchUIFrame = false;
    }

    public void OnRelease()
    {
    }

    public void OnPress(bool isPress)
    {
    }
}
