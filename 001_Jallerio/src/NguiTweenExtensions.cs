/*
 * Plays an NGUI UITweener and exposes the end of playback as an IObservable<Unit> that fires once.
 * PlayObservable hooks the tweener's onFinished list through AsObservable on subscription. The
 * Play observer then forwards the first finish as one OnNext followed by OnCompleted and disposes
 * itself.
 */
using System;
using UniRx;
using UniRx.Operators;

/// <summary>
/// NGUIの便利メソッド
/// </summary>
public static class NguiTweenExtensions
{
    /// <summary>
    /// NGUIのトゥイーンを再生して、再生完了時に通知があるObservableを返す
    /// </summary>
    public static IObservable<Unit> PlayAsync(this UITweener tweener, bool forward)
    {
        return new PlayObservable(tweener, forward);
    }

    /// <summary>
    /// NGUIのトゥイーンを順再生して、再生完了時に通知があるObservableを返す
    /// </summary>
    public static IObservable<Unit> PlayForwardAsync(this UITweener tweener)
    {
        return tweener.PlayAsync(forward: true);
    }

    /// <summary>
    /// NGUIのトゥイーンを逆再生して、再生完了時に通知があるObservableを返す
    /// </summary>
    public static IObservable<Unit> PlayReverseAsync(this UITweener tweener)
    {
        return tweener.PlayAsync(forward: false);
    }

    private class PlayObservable : OperatorObservableBase<Unit>
    {
        private readonly UITweener tweener;
        private readonly bool forward;

        public PlayObservable(UITweener tweener, bool forward)
            : base(true)
        {
            this.tweener = tweener;
            this.forward = forward;
        }

        protected override IDisposable SubscribeCore(IObserver<Unit> observer, IDisposable cancel)
        {
            // The finish handler is added before Play starts the tween, so a tween that finishes
            // during Play still reaches the observer.
            var disposable = tweener.onFinished.AsObservable().Subscribe(new Play(observer, cancel));
            tweener.Play(forward: forward);
            return disposable;
        }

        private class Play : OperatorObserverBase<Unit, Unit>
        {
            /// <summary>
            /// Guards against further onFinished calls arriving before disposal has taken effect,
            /// so the observer sees exactly one value.
            /// </summary>
            private bool published;

            public Play(IObserver<Unit> observer, IDisposable cancel)
                : base(observer, cancel)
            {
            }

            public override void OnNext(Unit value)
            {
                if (!published)
                {
                    published = true;
                    observer.OnNext(Unit.Default);

                    try
                    {
                        observer.OnCompleted();
                    }
                    finally
                    {
                        // finally disposes even if the observer's OnCompleted throws.
                        Dispose();
                    }
                }
            }

            public override void OnError(Exception error)
            {
                try
                {
                    observer.OnError(error);
                }
                finally
                {
                    Dispose();
                }
            }

            /// <summary>
            /// Completion from the event source is ignored; this observer completes on its own
            /// after the first finish.
            /// </summary>
            public override void OnCompleted()
            {
            }
        }
    }
}
