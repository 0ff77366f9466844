// Stand-in for UniRx.Observable: factories that need the engine (coroutines, frames) are written here;
// the operators hand on to System.Reactive.
using System;
using System.Collections;

namespace UniRx
{
	public static partial class Observable
	{
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
		{
			return System.Reactive.Linq.Observable.Create<Unit>(observer =>
			{
				bool cancelled = false;
				MainThreadDispatcher.StartCoroutine(Run(coroutine(), observer, () => cancelled));
				return () => cancelled = true;
			});
		}

		static IEnumerator Run(IEnumerator routine, IObserver<Unit> observer, Func<bool> cancelled)
		{
			while (!cancelled())
			{
				bool moved;
				try { moved = routine.MoveNext(); }
				catch (Exception e) { observer.OnError(e); yield break; }
				if (!moved) break;
				yield return routine.Current;
			}
			if (cancelled()) yield break;
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}
	}

	public static class ObserverExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source) => source.Subscribe(System.Reactive.Observer.Create<T>(_ => { }));
	}
}
