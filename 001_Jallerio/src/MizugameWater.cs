/*
 * Water projectile that plays its sound on start and keeps its horizontal speed at five or more in
 * its travel direction. While the game is playing it destroys itself on touching a wall or special
 * block, and makes any player shuriken it touches repel.
 */
using UnityEngine;

/// <summary>水亀のみずてっぽうの攻撃オブジェクト</summary>
public class MizugameWater : NoDamageAttack {
	/// <summary>水激突エフェクト</summary>
	/// <remarks>未使用</remarks>
	public SsAnimation anime;

	/// <summary>速度計算用</summary>
	Vector2 calcVelocity;
	/// <summary>最小速度</summary>
	float minSpeed = 5f;

    #region 初期化処理
    /// <summary>初期化処理</summary>
    /// <remarks>音声</remarks>
	protected virtual void Start(){
		SoundManager.PlaySE ("se_mizu");
		base.Start ();
	}
    #endregion

	/// <summary>更新処理</summary>
	void Update(){
		base.Update();
		// Only x is raised to the minimum and the current vertical speed is kept; e.g. x velocity
		// 2 with direction -1 becomes -5.
		if(Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x)<minSpeed){
			calcVelocity.x = minSpeed * direction;
			calcVelocity.y = GetComponent<Rigidbody2D>().velocity.y;
			GetComponent<Rigidbody2D>().velocity = calcVelocity;
		}
	}

    #region トリガー
    /// <summary>トリガーに侵入時処理</summary>
	/// <param name="col">衝突したオブジェクトのCollider</param>
    protected override void OnTriggerEnter2D(Collider2D col){
		if(GameManager.IsPlaying()){
            switch (col.tag) {
				// 消滅条件
            //「ステージ背景」にあたれば消滅
				case "Wall":
				case "SpecialBlock":
                    Destroy(gameObject, 0.01f);
					break;
                //「プレイヤーの弾」にあたれば相殺
				case "PlayerAttack":
					Shuriken attackTemp = col.GetComponent<Shuriken> ();
					if(attackTemp!=null){
						attackTemp.Repel();
					}
					break;
				//=========================
				default:
					break;
				
			}
		}
    }  
    #endregion
}
