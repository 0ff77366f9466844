/*
 * Shows the stage result panels: the failure panel turns each OK or cancel press into true or
 * false on an observable, and the clear panel passes the pressed button's GRPBIndex to a callback
 * that ShowStatus stores.
 */
using System;
using UniRx;
using UnityEngine;

/// <summary>
/// ステージのリザルト(失敗パネル、テストプレイのクリアパネル)
/// </summary>
public class GameResultPanels : MonoBehaviour
{
    public StageFailurePanel failurePanel;
    public GameObject statusPanel;

    /// <summary>
    /// Set by ShowStatus; until then button clicks do nothing, and a later ShowStatus replaces it.
    /// </summary>
    private Action<GRPBIndex> statusSelected;

    /// <summary>
    /// 失敗パネルを出す。OK(リトライ、動画でコンティニュー)でtrue、キャンセル(やめる)でfalseが押されるたびに流れる
    /// </summary>
    public IObservable<bool> ShowStageFailure(StageFailurePanelMode mode)
    {
        failurePanel.gameObject.SetActive(true);
        failurePanel.Show(mode);
        return Observable.Merge(failurePanel.ObserveOK().Select(_ => true), failurePanel.ObserveCancel().Select(_ => false));
    }

    /// <summary>
    /// クリアパネルを出す。ボタンが押されるとselectedに渡す
    /// </summary>
    public void ShowStatus(PanelStyle style, Action<GRPBIndex> selected)
    {
        statusSelected = selected;
        statusPanel.SetActive(true);
    }

    /// <summary>
    /// クリアパネルのボタン(GRPBIndexの名前)
    /// </summary>
    public void OnClickStatusButton(string index)
    {
        if (statusSelected != null)
        {
            // The button's string must be an exact GRPBIndex member name, or Enum.Parse throws.
            statusSelected((GRPBIndex)Enum.Parse(typeof(GRPBIndex), index));
        }
    }
}
