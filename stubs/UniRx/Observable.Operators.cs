// Stand-in for UniRx.Observable's operators: each hands on to System.Reactive's operator that does the same.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static partial class Observable
	{
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
		public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
		public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.SkipUntil(source, other);
		public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);
		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
		public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) => Rx.DistinctUntilChanged(source, keySelector);
		public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);
		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Merge(new[] { first }.Concat(seconds));
		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
		public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Concat(new[] { first }.Concat(seconds));
		public static IObservable<T> Single<T>(this IObservable<T> source) => Rx.SingleAsync(source);
		public static IObservable<T> SingleOrDefault<T>(this IObservable<T> source) => Rx.SingleOrDefaultAsync(source);
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
		public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
		public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) => Rx.Defer(() => { onSubscribe(); return source; });
		public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);
		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception
			=> Rx.Catch(source, errorHandler);

		/// <summary>On an error of TException: calls errorAction and completes.</summary>
		public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
			=> Rx.Catch(source, (TException e) => { errorAction(e); return Rx.Empty<T>(); });

		/// <summary>On an error of TException: calls onError and subscribes again.</summary>
		public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError) where TException : Exception
		{
			IObservable<T> retrying = null;
			retrying = Rx.Catch(source, (TException e) => { onError(e); return retrying; });
			return retrying;
		}

		/// <summary>When the source completes, subscribes to what its last value selects (nothing when it had none).</summary>
		public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
			=> Rx.SelectMany(Rx.TakeLast(source, 1), selector);

		/// <summary>Subscribes again after each completion, unless a round completed without a value.</summary>
		public static IObservable<T> RepeatSafe<T>(this IObservable<T> source)
		{
			return Create<T>(observer =>
			{
				var serial = new SerialDisposable();
				Action round = null;
				round = () =>
				{
					bool any = false;
					serial.Disposable = source.Subscribe(v => { any = true; observer.OnNext(v); }, observer.OnError,
						() => { if (any && !serial.IsDisposed) round(); else observer.OnCompleted(); });
				};
				round();
				return serial;
			});
		}

		public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source)
			=> Rx.Select(Rx.Where(Rx.Buffer(source, 2, 1), b => b.Count == 2), b => new Pair<T>(b[0], b[1]));

		public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
			=> Rx.Select(Rx.LastOrDefaultAsync(Rx.Merge(sources)), _ => Unit.Default);

		public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) => new ConnectableObservable<T>(Rx.Publish(source));
		public static IConnectableObservable<T> Multicast<T>(this IObservable<T> source, ISubject<T> subject)
			=> new ConnectableObservable<T>(Rx.Multicast(source, System.Reactive.Subjects.Subject.Create<T>(subject, subject)));
		public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));

		/// <summary>Delivers on the frame loop.</summary>
		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
		{
			return Create<T>(observer => source.Subscribe(
				v => Engine.Post(() => observer.OnNext(v)),
				e => Engine.Post(() => observer.OnError(e)),
				() => Engine.Post(observer.OnCompleted)));
		}

		/// <summary>Completes when the object is destroyed.</summary>
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) => Rx.TakeUntil(source, Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target));

		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source) => new ObservableYieldInstruction<T>(source);

		/// <summary>Gathers the values of one frame and delivers them together at the start of the next.</summary>
		public static IObservable<IList<T>> BatchFrame<T>(this IObservable<T> source)
		{
			return Create<IList<T>>(observer =>
			{
				List<T> batch = null;
				var subscription = new SingleAssignmentDisposable();
				subscription.Disposable = source.Subscribe(v =>
				{
					if (batch == null)
					{
						var gathered = batch = new List<T>();
						Engine.Post(() => { batch = null; if (!subscription.IsDisposed) observer.OnNext(gathered); });
					}
					batch.Add(v);
				}, observer.OnError, observer.OnCompleted);
				return subscription;
			});
		}
	}
}
