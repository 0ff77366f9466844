/*
 * Forwards each 2D trigger event from a child collider to the nearest ChildColliderFireBase up the
 * hierarchy by SendMessage, so a parent can react to colliders on its children.
 */
using UnityEngine;

/// <summary>
/// 子オブジェクトのコライダーのトリガーを親(ChildColliderFireBase)のRedirected～に回す
/// (SendMessageなので、GimmickBaseがnewで隠した先の、子クラスのoverrideに届く)
/// </summary>
public class ChildColliderFire : MonoBehaviour {
	void OnTriggerEnter2D(Collider2D collider) {
		GetComponentInParent<ChildColliderFireBase>().SendMessage("RedirectedOnTriggerEnter2D", collider);
	}

	void OnTriggerStay2D(Collider2D collider) {
		GetComponentInParent<ChildColliderFireBase>().SendMessage("RedirectedOnTriggerStay2D", collider);
	}

	void OnTriggerExit2D(Collider2D collider) {
		GetComponentInParent<ChildColliderFireBase>().SendMessage("RedirectedOnTriggerExit2D", collider);
	}
}
