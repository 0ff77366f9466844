using System.Collections;
using UnityEngine;

/// <summary>
/// 爆発などの演出を、終わったら(1秒で)消す。spawnFragmentなら消える時にかけらを出す
/// </summary>
public class Destroyer : MonoBehaviour {
	public bool spawnFragment = true;
	public GameObject fragment;

	IEnumerator Start() {
		yield return new WaitForSeconds(1f);
		if (spawnFragment) Instantiate(fragment, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}
}
