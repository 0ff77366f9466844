/*
 * Animates an integer shown in a UILabel from one value to another over a given number of seconds.
 * The work starts only when the observable from PlayTweenAsync is subscribed. Each subscription
 * first cancels any count still running on the same component, then drives ObservableTween.Timer
 * through Lerp and rounding and writes each new whole number using the caller's format. The latest
 * subscription is kept so OnDestroy can stop it.
 */
using System;
using UniRx;
using UnityEngine;

/// <summary>
/// 数字を変化させるUILabelコンポーネント
/// </summary>
[RequireComponent(typeof(UILabel))]
public class NumberLabelTweener : MonoBehaviour
{
    public UILabel label;

    private IDisposable tweenDisposable;

    void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so label is filled
        // from the UILabel that RequireComponent guarantees.
        label = GetComponent<UILabel>();
    }

    void OnDestroy()
    {
        if (tweenDisposable != null)
        {
            tweenDisposable.Dispose();
        }
    }

    /// <summary>
    /// 数字の書式を format で指定して変化させるトゥイーンを実行する
    /// </summary>
    public IObservable<Unit> PlayTweenAsync(string format, float duration, int from, int to)
    {
        return new PlayTweenObservable(this, format, duration, from, to);
    }

    private class PlayTweenObservable : IObservable<Unit>
    {
        private readonly NumberLabelTweener parent;
        private readonly string format;
        private readonly float duration;
        private readonly int from;
        private readonly int to;

        public PlayTweenObservable(NumberLabelTweener parent, string format, float duration, int from, int to)
        {
            this.parent = parent;
            this.format = format;
            this.duration = duration;
            this.from = from;
            this.to = to;
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            // Only one count runs per component; starting a new one stops the old one mid-way,
            // leaving the label at its last written number until the new count writes.
            if (parent.tweenDisposable != null)
            {
                parent.tweenDisposable.Dispose();
            }
            // Timer sends 0 first and exactly 1 last, so the label starts at from and ends at to.
            // DistinctUntilChanged skips frames whose rounded value has not changed: counting 0 to
            // 3 over many frames writes only 0, 1, 2 and 3.
            var disposable = ObservableTween.Timer(duration).
                Select(t => Mathf.RoundToInt(Mathf.Lerp(from, to, t))).
                DistinctUntilChanged().
                Subscribe(x => parent.label.text = string.Format(format, x), observer.OnError, () => { observer.OnNext(Unit.Default); observer.OnCompleted(); });
            parent.tweenDisposable = disposable;
            return disposable;
        }
    }
}
