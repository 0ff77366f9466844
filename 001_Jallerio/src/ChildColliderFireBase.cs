/*
 * Empty virtual receivers for trigger events forwarded from child colliders; subclasses override
 * only the ones they need.
 */
using UnityEngine;

/// <summary>
/// 子オブジェクトのコライダーのトリガーを受け取る基底クラス(子のトリガーは親のRedirected～に回される)
/// </summary>
public class ChildColliderFireBase : MonoBehaviour {
	public virtual void RedirectedOnTriggerEnter2D(Collider2D collider) {
	}

	public virtual void RedirectedOnTriggerStay2D(Collider2D collider) {
	}

	public virtual void RedirectedOnTriggerExit2D(Collider2D collider) {
	}
}
