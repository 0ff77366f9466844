using System;
using Jallerio.Remake.UI.Header;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// Header's part that the panels use: the present box and its gifts, the notice badge, and the gift count the missions add to.
/// </summary>
public class Header : BaseLogic
{
    public GameObject presentFrame;
    public PresentPanel presentPanel;

    public Notice Notice;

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

    public UILabel lblPresentCount;
    public int currentPresentCount = 0;

    public void AddPresentCount(int count)
    {
        // This adds to the stored count, and a negative value can decrement it; the badge hides
        // once the total reaches 0 or less.
        currentPresentCount += count;

        if (currentPresentCount > 0)
        {
            lblPresentCount.text = currentPresentCount.ToString("D");
            lblPresentCount.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            lblPresentCount.transform.parent.gameObject.SetActive(false);
        }
    }
}
