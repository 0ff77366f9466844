/*
 * Shows the world detail panel only on a world's first stage and not on a retry. The start button
 * hides both panels, then calls gameStartFunc if one has been set.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージ開始前のパネル(ワールド詳細、スキン選択、スタートボタン)
/// </summary>
public class StageLoading : MonoBehaviour
{
    /// <summary>
    /// ワールドの最初のステージでだけ出すワールド詳細
    /// </summary>
    public GameObject worldDetailPanel;

    /// <summary>
    /// スタートボタンが押された時の処理(StageLogicが設定する)
    /// </summary>
    public Action gameStartFunc;

    void Start()
    {
        worldDetailPanel.SetActive(WorldManager.GetStageIndex() == 0 && !GameManager.InstanceReference.Retry);
    }

    /// <summary>
    /// スタートボタン
    /// </summary>
    public void OnClickStart()
    {
        gameObject.SetActive(false);
        worldDetailPanel.SetActive(false);
        if (gameStartFunc != null)
        {
            gameStartFunc();
        }
    }
}
