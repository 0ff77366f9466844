/*
 * Springboard block that squashes while the player's foot stays on it and launches them when it
 * springs back. OnTriggerStay2D steps a two-phase cycle through jumpStatus: phase 1 shrinks the y
 * scale and lowers the block by springPower per call until the scale drops below 0.6. Phase 2
 * grows it back and, past 0.9, plays the hit animation, launches the player and restores the start
 * transform. StatusUpdate relaxes a part-squashed block once the foot has left.
 */
using UnityEngine;

public class JumpBlock : GimmickBase {

	public int jumpStatus = 1;

	public float springPower = 0.03f;

	private Vector3 initScale;

	private Vector3 initPosition;

	public bool isHit;
	public Script_SpriteStudio_Root ssPartsRoot;
	override protected void Start() {
		base.Start();
		initScale = transform.localScale;
		initPosition = transform.localPosition;
	}

	override protected void StatusUpdate() {
		base.StatusUpdate();
		Vector3 scale = transform.localScale;
		Vector3 position = transform.localPosition;
		// Example with springPower 0.03: a scale of 0.6 climbs back to 1 in about 14 updates, and
		// then the stored start scale and position are restored exactly.
		if ( scale.y < 1f && !isHit ){
			scale.y += springPower;
			position.y += springPower;
			jumpStatus = 1;
			if ( scale.y >= 1f ){
				scale = initScale;
				position = initPosition;
			}
		}
		transform.localPosition = position;
		transform.localScale = scale;
	}

	void OnTriggerExit2D(Collider2D col){
		if ( GameManager.IsPlaying() ) {
			// Only the foot leaving clears isHit, which lets StatusUpdate relax the spring.
			if ( col.tag == "PlayerFoot" ){
				isHit = false;
			}
		}
	}

	void OnTriggerStay2D(Collider2D col){
		if ( GameManager.IsPlaying() ) {
			if ( !IsOutSideScreen && col.tag == "PlayerFoot" ){
				// Set before the phase checks, so the isHit tests below always pass within this
				// call.
				isHit = true;
				Vector3 scale = transform.localScale;
				Vector3 position = transform.localPosition;
				if ( jumpStatus == 2 ){
					scale.y += springPower;
					position.y += springPower;
					if ( scale.y > 0.9f ){
						if ( isHit ){
							ssPartsRoot.AnimationPlay(
								/* anime       = */ ssPartsRoot.IndexGetAnimation(/* name = */ "Tach"),
								/* count       = */ 1,
								/* start_frame = */ - 1,
								/* button_rate = */ 0.0f,
								/* play_style  = */ Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
							);
							playerControl.Jumping(JumpPattern.JumpBlock, 5f);
							jumpStatus = 1;
						}
						scale = initScale;
						position = initPosition;
					}
				} else if ( jumpStatus == 1 && isHit ){
					scale.y -= springPower;
					position.y -= springPower;
					// Example: starting from scale 1 with springPower 0.03, about 14 stay calls
					// push the scale below 0.6 and switch to the rebound phase.
					if ( scale.y < 0.6f ){
						jumpStatus = 2;
						SoundManager.PlaySE ("Gimmick049");
					}
				}
				transform.localPosition = position;
				transform.localScale = scale;
			}
		}
	}
}
