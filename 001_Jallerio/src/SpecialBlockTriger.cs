/*
 * Filters 2D trigger events down to player colliders and forwards enter, stay and exit to
 * delegates set by the owning SpecialBlock, but only while the game is playing. Unset delegates
 * are skipped, and the virtual methods let subclasses change how enter and exit are handled.
 */
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// ブロックのトリガー。プレイヤー(isTrigerFootなら足だけ)が触れた時、触れている間、離れた時に、持ち主のブロックが渡したデリゲートを呼ぶ(プレイ中のみ)
/// </summary>
public class SpecialBlockTriger : MonoBehaviour {
	public bool isTrigerFoot;

	public VoidDelegate trigerOnDelegate;
	public VoidDelegate trigerStayDelegate;
	public VoidDelegate trigerOffDelegate;

	protected virtual void OnTriggerEnter2D(Collider2D col) {
		if (IsTarget(col)) TrigerOn(col);
	}

	protected virtual void OnTriggerStay2D(Collider2D col) {
		if (IsTarget(col) && GameManager.IsPlaying() && trigerStayDelegate != null) trigerStayDelegate();
	}

	protected virtual void OnTriggerExit2D(Collider2D col) {
		if (IsTarget(col)) TrigerOff(col);
	}

	protected virtual void TrigerOn(Collider2D col) {
		if (GameManager.IsPlaying() && trigerOnDelegate != null) trigerOnDelegate();
	}

	protected virtual void TrigerOff(Collider2D col) {
		if (GameManager.IsPlaying() && trigerOffDelegate != null) trigerOffDelegate();
	}

	bool IsTarget(Collider2D col) {
		// Foot mode needs the exact tag PlayerFoot; otherwise any tag containing Player matches,
		// PlayerFoot included.
		return isTrigerFoot ? col.tag == "PlayerFoot" : col.tag.Contains("Player");
	}
}
