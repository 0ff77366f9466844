// Stand-in for UniRx.ObservableExtensions (Subscribe forms; an unhandled OnError is thrown, as in UniRx)
// and OptimizedObservableExtensions.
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
		public static bool IsRequiredSubscribeOnCurrentThread<T>(this IObservable<T> source)
			=> !(source is Operators.OperatorObservableBase<T> o) || o.IsRequiredSubscribeOnCurrentThread();
	}
}
