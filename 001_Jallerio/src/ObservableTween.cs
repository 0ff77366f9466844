using System;
using UniRx;
using UnityEngine;

public static class ObservableTween
{
    /// <summary>
    /// Emits values from <paramref name="from"/> to <paramref name="to"/> once per frame over
    /// duration seconds, then completes. The first value is always from and the last is always to.
    /// </summary>
    public static IObservable<float> Timer(float duration, float from = 0f, float to = 1f)
    {
        return new TimerObservable(duration, from, to);
    }

    private class TimerObservable : IObservable<float>
    {
        private readonly float duration;
        private readonly float from;
        private readonly float to;

        public TimerObservable(float duration, float from, float to)
        {
            this.duration = duration;
            this.from = from;
            this.to = to;
        }

        public IDisposable Subscribe(IObserver<float> observer)
        {
            return new Timer(this, observer).Run();
        }

        private class Timer : IObserver<long>
        {
            private readonly TimerObservable parent;
            private readonly IObserver<float> observer;
            private float t;
            private IDisposable subscription;

            public Timer(TimerObservable parent, IObserver<float> observer)
            {
                this.parent = parent;
                this.observer = observer;
            }

            public IDisposable Run()
            {
                // Sends from at once so subscribers get a starting value before the first frame
                // passes.
                this.observer.OnNext(this.parent.from);
                this.t = 0f;
                return this.subscription = Observable.EveryUpdate().Subscribe(this);
            }

            public void OnNext(long value)
            {
                // With duration 0.5 at 60 frames per second, each frame adds about 0.033, so the
                // end comes after about 30 frames.
                this.t += Time.deltaTime / this.parent.duration;
                if (this.t < 1f)
                {
                    this.observer.OnNext(Mathf.Lerp(this.parent.from, this.parent.to, this.t));
                }
                else
                {
                    // The last value is exactly to so callers can rely on reaching the
                    // end state.
                    this.subscription.Dispose();
                    this.observer.OnNext(this.parent.to);
                    this.observer.OnCompleted();
                }
            }

            public void OnError(Exception error)
            {
                this.observer.OnError(error);
            }

            public void OnCompleted()
            {
            }
        }
    }
}
