using System;
using UniRx;

/// <summary>
/// 購読で表示し、閉じられたときに通知するインタースティシャル広告
/// </summary>
public interface IObservableInterstitialAd : IObservable<Unit>, IDisposable
{
}
