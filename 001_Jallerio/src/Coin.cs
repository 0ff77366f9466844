/*
 * On touching the player body during play, removes its number from the stage coin list, counts a
 * coin, spawns the pickup effect and destroys itself.
 */
using UnityEngine;

/// <summary>
/// ステージのコイン。取るとコインが増え、リトライしても出てこない(StageCoinListに残っている番号だけが出る)
/// </summary>
public class Coin : MonoBehaviour {
	public int CoinNo;

	void OnTriggerEnter2D(Collider2D col) {
		if (col.CompareTag("PlayerBody") && GameManager.IsPlaying()) {
			GameManager.InstanceReference.StageCoinList.Remove(CoinNo);
			GameManager.CoinCountUp();
			Instantiate(GameManager.Effect.GetCoinEffect, transform.position, Quaternion.identity);
			Destroy(gameObject);
		}
	}
}
