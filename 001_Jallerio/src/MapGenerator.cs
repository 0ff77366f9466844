/*
 * Builds the stage in Awake: on a retry with a stage cache it copies cached parts back under the
 * container, and otherwise it parses the current stage data, places the parts and replaces the
 * cache with the new container. Rows are laid out bottom-up so the first text row lands on top,
 * and coins are numbered in placement order into StageCoinList, which the retry path checks to
 * decide which coins come back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージデータ(StageData.data)からステージのパーツをstageContainerの下に並べる
/// データはパーツキーの格子：上の行から改行区切り、行の中はカンマ区切り。"0"(消しゴム)と空は何も置かない
/// パーツは Resources の Parts/パーツキー から作り、名前はパーツキーにする
/// リトライの時はキャッシュしたステージから、取っていないコインだけを戻して作る
/// </summary>
public class MapGenerator : MonoBehaviour
{
    public const float CellSize = 1f;

    public GameObject stageContainer;

    [HideInInspector] public float xMax;
    [HideInInspector] public float yMax;

    void Awake()
    {
        var manager = GameManager.InstanceReference;
        // Both must hold; LoadingStageCache is only called on a retry, and if it returns false the
        // stage is built fresh.
        if (manager.Retry && GameManager.LoadingStageCache(stageContainer))
        {
            foreach (Transform part in GameManager.GetStageCache().transform)
            {
                var coin = part.GetComponent<Coin>();
                // Non-coin parts always come back; a coin part comes back only if it has a Coin
                // component whose number is still in StageCoinList.
                if (part.name != DefaultPartsKey.Coin || (coin != null && manager.StageCoinList.Contains(coin.CoinNo)))
                {
                    Place(part.gameObject, part.name, part.localPosition);
                }
            }
        }
        else
        {
            Generate(WorldManager.GetStageData());
            GameManager.RemoveStageCache();
            GameManager.SetStageCache(stageContainer);
        }
    }

    /// <summary>
    /// データからパーツを並べる。コインには並べた順に番号をつけ、StageCoinListに入れる
    /// </summary>
    public void Generate(StageData stageData)
    {
        var coins = new List<int>();
        // Carriage returns are dropped and blank lines skipped; a null stage gives no rows, so
        // yMax becomes 0 and nothing is placed.
        string[] rows = stageData == null ? new string[0] : stageData.data.Replace("\r", "").Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        yMax = rows.Length * CellSize;
        for (int row = 0; row < rows.Length; row++)
        {
            string[] keys = rows[row].Split(',');
            // xMax keeps the widest row seen and only grows from its current value.
            xMax = Mathf.Max(xMax, keys.Length * CellSize);
            for (int column = 0; column < keys.Length; column++)
            {
                string key = keys[column].Trim();
                if (key == "" || key == DefaultPartsKey.Eraser) continue;
                // Example: with 3 rows, row 0 column 2 goes to (2, 2, 0) and row 2 column 0 to (0,
                // 0, 0).
                var part = Place(Resources.Load<GameObject>("Parts/" + key), key, new Vector3(column * CellSize, (rows.Length - 1 - row) * CellSize, 0f));
                var coin = part.GetComponent<Coin>();
                if (coin != null)
                {
                    // Numbers run 0, 1, 2 in the order coins are met, left to right within a row
                    // and top row first.
                    coin.CoinNo = coins.Count;
                    coins.Add(coin.CoinNo);
                }
            }
        }
        // The new list replaces any previous one.
        GameManager.InstanceReference.StageCoinList = coins;
    }

    GameObject Place(GameObject original, string key, Vector3 localPosition)
    {
        var part = Instantiate(original, stageContainer.transform);
        part.name = key;
        part.transform.localPosition = localPosition;
        return part;
    }
}
