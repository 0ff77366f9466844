/*
 * Forwards trigger stay and exit events to the parent tub, looking it up on each call.
 */
using UnityEngine;

/// <summary>
/// たらいの子オブジェクトのトリガー(足が乗っているかの判定)を親のProperaTubのFireStay2D/FireExit2Dに回す
/// </summary>
public class ProperaTubFire : MonoBehaviour {
	void OnTriggerStay2D(Collider2D collider) {
		GetComponentInParent<ProperaTub>().FireStay2D(collider);
	}

	void OnTriggerExit2D(Collider2D collider) {
		GetComponentInParent<ProperaTub>().FireExit2D(collider);
	}
}
