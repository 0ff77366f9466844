/*
 * Sideways spring block that pushes the player left or right with AddPower when they touch it from
 * low enough, and squashes on its x scale. Both contact handlers start the AddForce coroutine,
 * which uses isHit as a lock so that only one runs at a time. The coroutine compresses the block
 * each frame until the scale falls below 0.6 and then releases the lock. StatusUpdate then grows
 * the x scale back and slides the block toward its start position.
 */
using UnityEngine;
using System.Collections;

public class JumpBlockX : GimmickBase {

	public int jumpStatus = 1;

	public float springPower = 0.03f;

	public float AddPower = 5f;

	private Vector3 initScale;

	private Vector3 initPosition;

	public bool isHit;
	public float offset = -0.7f;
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
		if ( scale.x < 1f && !isHit ){
			scale.x += springPower;
			// The block moves toward its start x from either side, because the squash may have
			// shifted it left or right.
			position.x += position.x < initPosition.x ? springPower : -springPower;
			jumpStatus = 1;
			if ( scale.x >= 1f ){
				scale = initScale;
				position = initPosition;
			}
		}
		transform.localPosition = position;
		transform.localScale = scale;
	}

	void OnTriggerExit2D(Collider2D col){
		if ( GameManager.IsPlaying() ) {
			if (col.tag.Contains("Player") && !col.tag.Contains("foot") ){
			}
		}
	}

	IEnumerator AddForce(){

		if (isHit)
			yield break;

		// isRight is true when the player is to the right of the block. power then turns negative,
		// so the squash shifts the block away from the player.
		bool isRight = transform.position.x < playerControl.transform.position.x;
		var power = springPower * (isRight ? -1 : 1);
		// Set before the loop, so further contact calls leave at the guard above while this
		// coroutine runs.
		isHit = true;
		if (isRight) {
			playerControl.Jumping (JumpPattern.JumpBlockXRight, AddPower);
		} else {
			playerControl.Jumping (JumpPattern.JumpBlockX, AddPower);
		}
		while (isHit) {
			Vector3 scale = transform.localScale;
			Vector3 position = transform.localPosition;
			if (jumpStatus == 2) {
				scale.x += springPower;
				position.x -= power;
				if (scale.x > 0.9f) {
					if (isHit) {
						jumpStatus = 1;
					}
					scale = initScale;
					position = initPosition;
				}
			} else if (jumpStatus == 1 && isHit) {
				scale.x -= springPower;
				position.x += power;
				if (scale.x < 0.6f) {
					// Clearing isHit ends the loop after this frame and lets StatusUpdate start
					// relaxing the block.
					isHit = false;
					jumpStatus = 2;
					SoundManager.PlaySE ("Gimmick049");
				}
			}
			transform.localPosition = position;
			transform.localScale = scale;
			yield return 0;
		}
	}

	void OnCollisionEnter2D(Collision2D col){
		if ( GameManager.IsPlaying() ) {
			if ( !IsOutSideScreen && col.gameObject.tag.Contains ("Player") ) {
				// With the default offset of -0.7 and the block at y 0, a foot at y -0.5 gives 0.2
				// > 0 and is ignored, while a foot at y -1 gives -0.3 and triggers the push.
				if ( playerControl.playerFoot.transform.position.y - offset > transform.position.y){
					return;
				}
				StartCoroutine (AddForce ());
			}
		}
	}

	void OnTriggerStay2D(Collider2D col){
		if ( GameManager.IsPlaying() ) {
			if (!IsOutSideScreen && col.tag.Contains ("Player")) {
				if (playerControl.playerFoot.transform.position.y - offset > transform.position.y) {
					return;
				}
				StartCoroutine (AddForce ());
			}
		}
	}
}
