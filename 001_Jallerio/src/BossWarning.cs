/*
 * Pauses gameplay and raises the boss-warning flag while the sprite animation plays, then destroys
 * itself and clears both.
 */
using System;
using UnityEngine;
public class BossWarning : MonoBehaviour {
    public SsSprite ssSprite;
    void Start(){
		GameManager.GamePlayWaiting (true);
        GameManager.SetBossWarning(true);
		ssSprite.AnimationFinished = delegate(SsSprite sprite) {
			UnityEngine.Object.Destroy (gameObject);
			GameManager.GamePlayWaiting (false);
            GameManager.SetBossWarning(false);
		};
	}
}
