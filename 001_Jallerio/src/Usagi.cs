/*
 * Seal that plays its escape animation once while the player's body stays in its trigger during
 * play, then goes back to its stand animation.
 */
using UnityEngine;

/// <summary>ウサギ封印</summary>
public class Usagi : SealBase {
    ///<summary>飛びを待つアニメーション</summary>
    public SsAnimation StandAnimation;
    /// <summary>跳ねるアニメーション</summary>
    public SsAnimation EscapeAnimation;
    /// <summary>逃げる状態か</summary>
    bool isEscaping;

    #region トリガー
    /// <summary>トリガーに停滞中の処理</summary>
    /// <param name="col">衝突したオブジェクトのCollider2D</param>
	/// <remarks>トリガー条件が厳重</remarks>
    void OnTriggerStay2D(Collider2D col) {
		if (GameManager.IsPlaying()) {
            switch (col.tag) {
				case "PlayerBody":

					if(!isEscaping){
						
						isEscaping = true;
						
						// The finish callback removes itself and clears isEscaping before
						// switching animation, so a later stay can start another escape.
						ssSprite.AnimationFinished = delegate(SsSprite Sprite) {
							ssSprite.AnimationFinished = null;
							
							isEscaping = false;
							
							ChangeAnime(StandAnimation,0);
						};
						
						ChangeAnime(EscapeAnimation,1);

					}
					
					break;
				default:
					break;
			}
		}
    }
    #endregion
}
