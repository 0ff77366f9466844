/*
 * Turns an NGUI EventDelegate list into an IObservable<Unit>: each subscription adds a delegate
 * that calls the observer, and disposal passes that delegate to list.Remove.
 */
using System;
using UniRx;

/// <summary>
/// NGUIのイベント関連の便利メソッド
/// </summary>
public static class NguiEventExtensions
{
    /// <summary>
    /// 発生を監視できるObservableに変換
    /// </summary>
    public static IObservable<Unit> AsObservable(this System.Collections.Generic.List<EventDelegate> list)
    {
        return Observable.FromEvent<EventDelegate>(
            h => new EventDelegate(() => h()),
            h => list.Add(h),
            h => list.Remove(h));
    }
}
