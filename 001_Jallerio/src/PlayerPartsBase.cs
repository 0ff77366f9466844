/*
 * Child parts cache the nearest PlayerControl above them in Awake; overrides call base to keep it
 * set.
 */
using UnityEngine;

/// <summary>
/// プレイヤーの子オブジェクト(体、攻撃判定)の基底クラス
/// </summary>
public class PlayerPartsBase : MonoBehaviour {
	protected PlayerControl playerControl;

	protected virtual void Awake() {
		playerControl = GetComponentInParent<PlayerControl>();
	}
}
