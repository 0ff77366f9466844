/*
 * Enemy attack that runs the base start-up, then destroys itself after time seconds (1.5 by
 * default).
 */
using UnityEngine;

/// <summary>ボスが撃つパワー波の攻撃オブジェクト</summary>
public class PowerWave : EnemyAttackBase {

	/// <summary>生存時間</summary>
	public float time = 1.5f;

    #region 初期化処理
    /// <summary>初期化処理</summary>
    /// <remarks>生存時間だけ生存後に削除</remarks>
	protected override void Start () {
        base.Start();
		Destroy(this.gameObject, time);
	}
    #endregion
}
