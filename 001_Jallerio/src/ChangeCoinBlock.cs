/*
 * Replaces the block with a coin prefab at the same position and parent, numbered -1, then
 * destroys the block.
 */
using UnityEngine;

/// <summary>
/// コインに変わるブロック。ChangeCoinGimmickが踏まれると、同じ場所のコイン(番号なし: リトライでは元のブロックに戻る)になる
/// </summary>
public class ChangeCoinBlock : MonoBehaviour {
	public void ChangeCoin() {
		var coin = (GameObject)Instantiate(Resources.Load<GameObject>("Parts/" + DefaultPartsKey.Coin), transform.position, Quaternion.identity, transform.parent);
		coin.name = DefaultPartsKey.Coin;
		coin.GetComponent<Coin>().CoinNo = -1;
		Destroy(gameObject);
	}
}
