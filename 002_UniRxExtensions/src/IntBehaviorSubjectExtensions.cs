/*
 * Changes an int BehaviorSubject by a delta, emitting the new value at once, and returns a handle
 * whose Dispose reverses that delta. Each extension calls OnNext, then wraps its signed delta in
 * Unadd. Undo subtracts from the current value rather than restoring the old one, so other changes
 * made meanwhile survive.
 */
using System;
using UniRx;

namespace UniRxExtensions {
    public static class IntBehaviorSubjectExtensions {
        public static IDisposable Add(this BehaviorSubject<int> subject, int value) {
            subject.OnNext(subject.Value + value);
            return new Unadd(subject, value);
        }

        public static IDisposable Subtract(this BehaviorSubject<int> subject, int value) {
            subject.OnNext(subject.Value - value);
            // Negated so Unadd's subtraction adds it back: 5, Subtract(2) gives 3, Dispose gives
            // 5.
            return new Unadd(subject, -value);
        }

        public static IDisposable Increment(this BehaviorSubject<int> subject) {
            subject.OnNext(subject.Value + 1);
            return new Unadd(subject, 1);
        }

        public static IDisposable Decrement(this BehaviorSubject<int> subject) {
            subject.OnNext(subject.Value - 1);
            return new Unadd(subject, -1);
        }
        #region Private
        private class Unadd : IDisposable {
            private readonly BehaviorSubject<int> subject;
            private readonly int value;
            private bool disposed = false;

            public Unadd(BehaviorSubject<int> subject, int value) {
                this.subject = subject;
                this.value = value;
            }

            public void Dispose() {
                // Repeated Dispose calls revert the delta only once.
                if (disposed)
                    return;
                disposed = true;
                subject.OnNext(subject.Value - value);
            }
        }
        #endregion Private
    }
}
