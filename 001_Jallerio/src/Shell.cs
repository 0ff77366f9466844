/*
 * Cannon shell that plays a firing sound and destroys itself after seven seconds. PlayerDamage
 * removes it at once with an explosion sound. Damage instead stops it, raises its gravity and
 * turns every collider on it and its children into a trigger, so it falls through. The isDead flag
 * lets either path run only once.
 */
using System;
using UnityEngine;

public class Shell : MonoBehaviour {
    #region 公開フィールド変数
    /// <summary>死亡したか</summary>
	[HideInInspector]
	public bool isDead;
    #endregion

    /// <summary>爆発エフェクト</summary>
    GameObject explosion;

    /// <summary>初期処理</summary>
    private void Awake() {
		//爆発エフェクトはResourcesから参照します
		explosion = GameManager.Effect.Explosion;
	}

    /// <summary>初期化処理</summary>
    /// <remarks>発射音再生と時間で消滅設定</remarks>
	void Start () {
		SoundManager.PlaySE("se_cannon",1.0f,0,false);
		Destroy(gameObject,7f);
		isDead = false;
	}

    /// <summary>爆発処理</summary>
    void OnExplode() {
		Quaternion rot = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 359f));
	}

	/// <summary>プレイヤーにダメージを負わせる</summary>
	public void PlayerDamage(){
		if(!isDead){
			isDead = true;
			OnExplode ();
			Destroy (gameObject);
			SoundManager.PlaySE("se_bakuhatsu",1.0f,0,false);
		}
	}

	/// <summary>ダメージ処理</summary>
	public void Damage(){
		// isDead is set inside Death, so Damage after PlayerDamage, or a second Damage, does
		// nothing.
		if(!isDead){
			OnExplode ();

			Death (); //死亡処理
		}
	}

	/// <summary>死亡処理</summary>
	void Death(){
		isDead = true;
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		GetComponent<Rigidbody2D>().gravityScale = 3f;
		
		//砲弾をオバケ化
		var allColliders = GetComponents<Collider2D>();
		foreach(var collider in allColliders){
			collider.isTrigger = true;
		}
		
		var childAllColliders = GetComponentsInChildren<Collider2D>();
		foreach(var collider in childAllColliders){
			collider.isTrigger = true;
		}
		
	}
}
