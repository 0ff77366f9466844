/*
 * Seal that spins around z when the player's body trigger enters or leaves it while the game is
 * playing. Each status update lowers the spin rate by one until it reaches zero. Then rotation
 * stops and the rate resets to 500. A touch during a spin restarts the rate at full value.
 */
using UnityEngine;

/// <summary>回転封印</summary>
public class RotateSeal : SealBase {

	bool isRotating; //回転してるかどうか
	float DefaultRotateSpeed = 500; // 初期回転スピード
	float RotateSpeed = 500; // 回転スピード

    #region 状態更新
    /// <summary>状態更新</summary>
    protected override void StatusUpdate() {
		//回転してたら
		if (isRotating) {
			// The rate falls by 1 per update, not per second, so an untouched spin lasts 500
			// updates, about 8.3 s at 60 updates a second.
			transform.Rotate(0f,0f, Time.deltaTime * RotateSpeed);

			//回転してたら減らしていく
			RotateSpeed -= 1;

			if( RotateSpeed <= 0){
				isRotating = false;
				RotateSpeed = DefaultRotateSpeed;
			}
		}
	}
    #endregion

    #region トリガー
    /// <summary>トリガーに侵入時の処理</summary>
    /// <param name="col">衝突したオブジェクトのCollider2D</param>
	/// <remarks>トリガー条件が厳重</remarks>
    void OnTriggerEnter2D(Collider2D col) {
		if (GameManager.IsPlaying()) {
            switch (col.tag) {
				case "PlayerBody":
					if (!isRotating) {
						isRotating = true;
					} else {
						// 回転スピードのみリセットして続行
						RotateSpeed = DefaultRotateSpeed;
					}

					break;
				default:
					break;
			}
		}
    }  

    /// <summary>トリガーから退出時の処理</summary>
    /// <param name="col">衝突したオブジェクトのCollider2D</param>
	/// <remarks>トリガー条件が厳重</remarks>
    void OnTriggerExit2D(Collider2D col) {
		if (GameManager.IsPlaying()) {
            switch (col.tag) {
				case "PlayerBody":
						if (!isRotating) {
							isRotating = true;
						} else {
							// 回転スピードのみリセットして続行
							RotateSpeed = DefaultRotateSpeed;
						}
					
					break;
				default:
					break;
			}
		}
    }  
    #endregion
}
