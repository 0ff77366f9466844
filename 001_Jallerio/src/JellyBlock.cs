/*
 * Bounces the player off a jelly block. Trigger contacts from the player's foot, head or body
 * colliders only set flags, and the canFootCollision, canHeadCollision and canBodyCollision
 * switches decide which contacts count. On a later fixed step where CheckFixedUpdate passes, each
 * set flag zeroes the player's velocity, starts the matching jelly jump pattern and replays the
 * hit animation. All three flags are then cleared together.
 */
using UnityEngine;

public class JellyBlock : GimmickBase {

	public bool canFootCollision;

	public bool canBodyCollision;

	public bool canHeadCollision;

	public float footVelocityPower = 10f;

	public float headVelocityPower = 10f;

	public SsAnimation hitAnimation;

	public SsAnimation standAnimation;
	public Script_SpriteStudio_Root ssPartsRoot;
	private bool footFlag;

	private bool headFlag;

	private bool bodyFlag;

	public int loopHitAnimationCount = 2;

	/**
	 *	初期化
	 */
	override protected void Awake() {
		base.Awake ();
	}

	/**
	 *	初期化
	 */
	override protected void Start() {
		base.Start ();
	}
		
	void FixedUpdate() {
		FixedStatusUpdate ();
	}

	/**
	 *	ステータスアップデート
	 */
	override protected void FixedStatusUpdate() {
		
		// Each flag is handled in turn, but the sound plays once per pass: the head and body
		// branches play it only when no earlier flag was set.
		if ( CheckFixedUpdate() ) {
			if ( footFlag ) {
				SoundManager.PlaySE ("Gimmick040");
				playerControl.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
				playerControl.Jumping (JumpPattern.JellyFoot, 5f);
				playHitAnimation();
			}
			if ( headFlag ) {
				if ( !footFlag ){
					SoundManager.PlaySE ("Gimmick040");
				}
				playerControl.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
				playerControl.Jumping (JumpPattern.JellyHead, 5f);
				playHitAnimation();
			}
			if ( bodyFlag ) {
				if ( !footFlag && !headFlag ){
					SoundManager.PlaySE ("Gimmick040");
				}
				playerControl.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
				playerControl.Jumping (JumpPattern.JellyHorizontal, 5f);
				playHitAnimation();
			}

			// Flags are cleared only inside the check, so contacts made on a step where it fails
			// are kept for the next passing step.
			footFlag = headFlag = bodyFlag = false;
		}
	}

	/**
	 *	プレイヤーに触れたときの処理
	 */
	void OnTriggerEnter2D(Collider2D col){
		if ( GameManager.IsPlaying() ) {
			// When the player has died, the reference is cleared and the contact sets no flag.
			if(playerControl.isDied){
				playerControl = null;
				return;
			}
			// The else-if chain records at most one flag per trigger event, and a contact whose
			// side is switched off sets nothing.
			if (col.tag == "PlayerFoot" && canFootCollision) {
				footFlag = true;
			} else if (col.tag == "PlayerHead" && canHeadCollision) {
				headFlag = true;
			} else if (col.tag == "PlayerBody" && canBodyCollision) {
				bodyFlag = true;
			}

		}
	}

	private void playHitAnimation() {
		ssPartsRoot.AnimationPlay (
			/* anime       = */ ssPartsRoot.IndexGetAnimation (/* name = */ "Tach"),
			/* count       = */ 1,
			/* start_frame = */ - 1,
			/* button_rate = */ 0.0f,
			/* play_style  = */ Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
		);
	}

	private void stopAnimation() {
	}

	private void stopAnimationCallBack(SsSprite ss) {
	}
}
