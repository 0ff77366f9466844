using System;
using UniRx;
using UnityEngine;

public static class ObservableTween
{
    /// <summary>
    /// Emits progress from 0 to 1 once per frame over duration seconds, then completes. The first
    /// value is always 0 and the last is always 1, whatever from and to are.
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

            public Timer(TimerObservable parent, IObserver<float> observer)
            {
                this.parent = parent;
                this.observer = observer;
            }

            public IDisposable Run()
            {
                // Sends 0 at once so subscribers get a starting value before the first frame
                // passes.
                this.observer.OnNext(0f);
                this.t = this.parent.from;
                return Observable.EveryUpdate().Subscribe(this);
            }

            public void OnNext(long value)
            {
                // With duration 0.5 at 60 frames per second, each frame adds about 0.033, so the
                // end comes after about 30 frames.
                this.t += Time.deltaTime / this.parent.duration;
                if (this.t < this.parent.to)
                {
                    this.observer.OnNext(this.t);
                }
                else
                {
                    // The last value is clamped to exactly 1 so callers can rely on reaching the
                    // end state.
                    this.observer.OnNext(1f);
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
