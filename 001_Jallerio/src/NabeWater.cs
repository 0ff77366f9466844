/*
 * Water projectile that, while the game is playing, passes each trigger contact to its base class
 * first and then makes any touching player shuriken repel. Each frame it also raises a horizontal
 * speed below five to five in its travel direction.
 */
using UnityEngine;

/// <summary>うっかり爺さんのナベをひっくり返した時の攻撃オブジェクト</summary>
public class NabeWater : NoDamageAttack {
    /// <summary>速度計算用</summary>
    Vector2 calcVelocity;
    /// <summary>最小速度</summary>
    float minSpeed = 5f;

    #region 初期化処理
    /// <summary>初期化処理</summary>
    protected virtual void Start() {
        base.Start();
    }
    #endregion

    /// <summary>更新処理</summary>
    void Update() {
        base.Update();

        //速度が最小速度以下だったら最小速度にする
        if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < minSpeed) {
            calcVelocity.x = minSpeed * direction;
            calcVelocity.y = GetComponent<Rigidbody2D>().velocity.y;
            GetComponent<Rigidbody2D>().velocity = calcVelocity;

        }
    }

    #region トリガー
    /// <summary>トリガーに侵入時の処理</summary>
    /// <param name="col">衝突したオブジェクトのCollider2D</param>
    void OnTriggerEnter2D(Collider2D col) {
        if (GameManager.IsPlaying()) {
            base.OnTriggerEnter2D(col);
            switch (col.tag) {
                //「プレイヤーの弾」にあたれば相殺
                case "PlayerAttack":
                    Shuriken attackTemp = col.GetComponent<Shuriken>();
                    if (attackTemp != null) {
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
