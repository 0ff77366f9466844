using System;
using Jallerio.Remake.UI.Header;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// Header's part that the panels use: the present box and its gifts, and the notice badge.
/// </summary>
public class Header : BaseLogic
{
    public GameObject presentFrame;
    public PresentPanel presentPanel;

    public Notice Notice;

    public UILabel lblCoin;

    public void ResetStatus()
    {
        // メニュー用にコインを再表示させる
        this.lblCoin.text = GameMaster.Coin.ToString("#,0");
    }

    public void OnClickPresent()
    {
        SoundManager.PlaySE("ButtonPositive", 1f);
        this.presentFrame.SetActive(true);
        this.presentPanel.Show();
    }

    public IObservable<Dictionary<string, object>> FetchAllGiftsAsync()
    {
        return ObservableApis.FetchAllGifts(SingletonMonoBehaviour<GameMaster>.Instance)
            .CatchIgnore((ApiErrorException e) => { });
    }
}
