// Stand-in for UniRx.ObservableExtensions (Subscribe forms; an unhandled OnError is thrown, as in UniRx)
// OptimizedObservableExtensions, and UnityEventExtensions (a UnityEvent's invocations as a stream).
using System;
using Rx = System.ObservableExtensions;

namespace UniRx
{
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source) => Rx.Subscribe(source);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => Rx.Subscribe(source, onNext);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => Rx.Subscribe(source, onNext, onError);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => Rx.Subscribe(source, onNext, onCompleted);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => Rx.Subscribe(source, onNext, onError, onCompleted);
		public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext) => Rx.Subscribe(source, x => onNext(x, state));
	}

	public static class OptimizedObservableExtensions
	{
		/// <summary>
		/// Only OperatorObservableBase can answer false here; UniRx asks every
		/// IOptimizedObservable, its own operators included.
		/// </summary>
		public static bool IsRequiredSubscribeOnCurrentThread<T>(this IObservable<T> source)
			=> !(source is Operators.OperatorObservableBase<T> o) || o.IsRequiredSubscribeOnCurrentThread();
	}

	public static class UnityEventExtensions
	{
		public static IObservable<Unit> AsObservable(this UnityEngine.Events.UnityEvent unityEvent)
			=> Observable.FromEvent<UnityEngine.Events.UnityAction>(h => new UnityEngine.Events.UnityAction(h), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));
	}
}
