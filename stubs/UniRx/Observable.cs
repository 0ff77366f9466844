// Stand-in for UniRx.Observable's factories that need the engine: coroutines, frames and engine time run
// on the frame loop (MainThreadDispatcher), as UniRx's main-thread scheduler does.
using System;
using System.Collections;
using UnityEngine;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static partial class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => RxObservable.Create(subscribe);
		public static IObservable<T> Return<T>(T value) => RxObservable.Return(value, System.Reactive.Concurrency.ImmediateScheduler.Instance);
		public static IObservable<T> Empty<T>() => RxObservable.Empty<T>(System.Reactive.Concurrency.ImmediateScheduler.Instance);
		public static IObservable<T> Never<T>() => RxObservable.Never<T>();

		public static IObservable<Unit> Start(Action action, IScheduler scheduler)
		{
			return Create<Unit>(observer => scheduler.Schedule(() =>
			{
				action();
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
			}));
		}

		/// <summary>Fires once after dueTime of engine time (scaled, as Time.time).</summary>
		public static IObservable<long> Timer(TimeSpan dueTime) => FromCoroutine<long>((observer, cancel) => TimerCore(observer, dueTime, null));
		public static IObservable<long> Interval(TimeSpan period) => FromCoroutine<long>((observer, cancel) => TimerCore(observer, period, period));

		static IEnumerator TimerCore(IObserver<long> observer, TimeSpan dueTime, TimeSpan? period)
		{
			yield return new WaitForSeconds((float)dueTime.TotalSeconds);
			observer.OnNext(0);
			if (period == null) { observer.OnCompleted(); yield break; }
			for (long count = 1; ; count++)
			{
				yield return new WaitForSeconds((float)period.Value.TotalSeconds);
				observer.OnNext(count);
			}
		}

		/// <summary>The frame count after each Update, from the next frame on.</summary>
		public static IObservable<long> EveryUpdate() => FromCoroutine<long>((observer, cancel) => EveryUpdateCore(observer));

		static IEnumerator EveryUpdateCore(IObserver<long> observer)
		{
			for (long count = 0; ; count++)
			{
				yield return null;
				observer.OnNext(count);
			}
		}

		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
			=> FromCoroutine<Unit>((observer, cancel) => Completing(coroutine(), observer));

		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
			=> FromCoroutine<T>((observer, cancel) => coroutine(observer));

		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
		{
			return Create<T>(observer =>
			{
				var cancel = new BooleanDisposable();
				MainThreadDispatcher.StartCoroutine(Guard(coroutine(observer, new CancellationToken(cancel)), cancel, observer));
				return cancel;
			});
		}

		/// <summary>
		/// This runs as an ordinary coroutine, so yields such as WaitForSeconds are honoured here;
		/// UniRx's micro coroutine supports only null and nested IEnumerator yields.
		/// </summary>
		public static IObservable<Unit> FromMicroCoroutine(Func<IEnumerator> coroutine)
			=> FromCoroutine(coroutine);

		public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
			=> FromCoroutine(coroutine);

		public static IObservable<Unit> ToObservable(this IEnumerator coroutine)
			=> FromCoroutine(() => coroutine);

		static IEnumerator Completing(IEnumerator routine, IObserver<Unit> observer)
		{
			yield return routine;
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		/// <summary>Runs the routine until it ends or the subscription is disposed; an exception goes to OnError.</summary>
		static IEnumerator Guard<T>(IEnumerator routine, BooleanDisposable cancel, IObserver<T> observer)
		{
			var stack = new System.Collections.Generic.Stack<IEnumerator>();
			stack.Push(routine);
			while (stack.Count > 0 && !cancel.IsDisposed)
			{
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { if (!cancel.IsDisposed) observer.OnError(e); yield break; }
				if (!moved) { stack.Pop(); continue; }
				if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
				yield return top.Current;
			}
		}

		public static IObservable<Unit> FromEvent<TDelegate>(Func<Action, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
		{
			return Create<Unit>(observer =>
			{
				var handler = conversion(() => observer.OnNext(Unit.Default));
				addHandler(handler);
				return Disposable.Create(() => removeHandler(handler));
			});
		}

		public static IObservable<EventPattern<TEventArgs>> FromEventPattern<TDelegate, TEventArgs>(Func<EventHandler<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
		{
			return Create<EventPattern<TEventArgs>>(observer =>
			{
				var handler = conversion((sender, e) => observer.OnNext(new EventPattern<TEventArgs>(sender, e)));
				addHandler(handler);
				return Disposable.Create(() => removeHandler(handler));
			});
		}
	}

	public static class ObserveExtensions
	{
		/// <summary>The value now, then each change of it, looked at after every Update; ends when the source object is destroyed.</summary>
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
			=> Observable.FromCoroutine<TProperty>(observer => EveryValueChanged(source, propertySelector, observer));

		static IEnumerator EveryValueChanged<TSource, TProperty>(TSource source, Func<TSource, TProperty> selector, IObserver<TProperty> observer)
		{
			var last = selector(source);
			observer.OnNext(last);
			while (true)
			{
				yield return null;
				// A source that is not a UnityEngine.Object is held strongly here and never ends
				// the stream; UniRx holds such a source weakly and completes once it is collected.
				if (source is UnityEngine.Object o && o == null) { observer.OnCompleted(); yield break; }
				var value = selector(source);
				if (System.Collections.Generic.EqualityComparer<TProperty>.Default.Equals(value, last)) continue;
				last = value;
				observer.OnNext(value);
			}
		}
	}
}
