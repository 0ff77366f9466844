/*
 * Stage-failure panel. ObserveOK and ObserveCancel expose cached, shared click streams. Show
 * clones the player, pins the clone in place and plays its GameOver animation, hides the buttons
 * for 1.1 seconds, and then reveals the buttons that match the mode. After Show, Update hides the
 * clone each frame while an object named "DefaultDialog(Clone)" exists and shows it otherwise.
 */
using System;
using UniRx;
using UnityEngine;

public class StageFailurePanel : MonoBehaviour {
	public UIButton okButton;
	public UIButton cancelButton;
    public UIButton cancelButtonCenter;
    public UIBasicSprite movieIcon;

	private IObservable<Unit> ok;
	private IObservable<Unit> cancel;

	public IObservable<Unit> ObserveOK() {
		// Built once and shared, so every subscriber uses one click subscription; the stream
		// completes when the panel is destroyed.
		return ok ?? (ok = okButton.onClick.AsObservable().TakeUntilDestroy(this.gameObject).Share());
	}


	public IObservable<Unit> ObserveCancel() {
        // Either cancel button emits on the same stream.
        return cancel ?? (cancel = Observable.Merge(cancelButton.onClick.AsObservable(), cancelButtonCenter.onClick.AsObservable()).TakeUntilDestroy(this.gameObject).Share());
	}

	void OnDestroy() {
	}

    public GameObject clone;

    void Update () {
        
        // Until Show runs there is no clone, and Update does nothing.
        if (clone == null) return;


        // A name lookup runs every frame; the clone is hidden while such a dialog is in the scene.
        var diag = GameObject.Find("DefaultDialog(Clone)");
        if (diag == null) {
            clone.SetActive (true);
        } else {
            clone.SetActive (false);
        }
    }

    public void Show(StageFailurePanelMode mode)
    {
        var playerCont = GameObject.FindObjectOfType<PlayerControl>();
        var player = playerCont.gameObject;

        // The clone is a sibling of the live player under the same parent.
        clone = Instantiate(player, player.transform.parent);
        var cont = clone.GetComponent<PlayerControl>();
        // The clone draws through the draw manager on DialogManager's loading parent.
        cont.ssPartsRoot.InstanceManagerDraw = DialogManager.Instance.loadingParent.GetComponent<Script_SpriteStudio_ManagerDraw>();
        cont.transform.localPosition = new Vector3(-0.0f, -0.34f, 6);
        cont.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
        cont.ssPartsRoot.FrameOffsetStart = 25;
        // The clone is force-hidden for its first frame; the one-frame callback below unhides it.
        cont.ssPartsRoot.FlagHideForce = true;
        // Kinematic so physics cannot move the clone before the callback disables its controller.
        cont.rigid.isKinematic = true;
        player.tag = "Test7";

        cont.ssPartsRoot.AnimationPlay(
             cont.ssPartsRoot.IndexGetAnimation("GameOver"),
                 1,
                 -1,
                 0.0f,
                 Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                 string.Empty,
                 int.MinValue,
                 string.Empty,
                 int.MaxValue);

        // One frame later the clone is unhidden, the animation is restarted, and velocity, gravity
        // and position are reset; then PlayerControl is disabled so the clone stays put.
        CoroutineCommon.CallWaitForOneFrame(() => {
            cont.ssPartsRoot.FlagHideForce = false;
            cont.ssPartsRoot.AnimationPlay(
                cont.ssPartsRoot.IndexGetAnimation("GameOver"),
                1,
                -1,
                0.0f,
                Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                string.Empty,
                int.MinValue,
                string.Empty,
                int.MaxValue);
            cont.rigid.velocity = Vector2.zero;
            cont.transform.localPosition = new Vector3(-0.0f, -0.34f, 6);
            cont.rigid.gravityScale = 0.0f;
            cont.enabled = false;
        });

        // All buttons are hidden immediately so nothing can be pressed during the first 1.1
        // seconds.
        okButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        cancelButtonCenter.gameObject.SetActive(false);

        CoroutineCommon.CallWaitForSeconds(1.1f, () => {
            okButton.gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(true);
            cancelButtonCenter.gameObject.SetActive(true);

            // Any other mode leaves all three buttons visible and the movie icon unchanged.
            switch (mode) {
            case StageFailurePanelMode.DialogOkCancel:
                okButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
                cancelButtonCenter.gameObject.SetActive(false);
                movieIcon.gameObject.SetActive(false);
                break;
            // Same buttons as DialogOkCancel, plus the movie icon.
            case StageFailurePanelMode.VideoRetryOrCancel:
                okButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
                cancelButtonCenter.gameObject.SetActive(false);
                movieIcon.gameObject.SetActive(true);
                break;
            // Only the centered cancel button remains.
            case StageFailurePanelMode.CancelOnly:
                okButton.gameObject.SetActive(false);
                cancelButton.gameObject.SetActive(false);
                cancelButtonCenter.gameObject.SetActive(true);
                movieIcon.gameObject.SetActive(false);
                break;
            default:
                break;
            }
        });
    }
}
