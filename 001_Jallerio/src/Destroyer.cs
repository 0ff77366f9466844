/*
 * Destroys its object one second after it starts, using a coroutine Start.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 爆発などの演出を、終わったら(1秒で)消す
/// </summary>
public class Destroyer : MonoBehaviour {
	public bool spawnFragment = true;

	IEnumerator Start() {
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
}
