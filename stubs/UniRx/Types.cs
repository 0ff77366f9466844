// Stand-in for UniRx's small types (System.Tuple serves, as in UniRx on .NET 4.x): Pair, EventPattern,
// CancellationToken, IScheduler and Scheduler.MainThread (work runs on the engine's frame loop),
// ObservableYieldInstruction.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UniRx
{
	public struct Pair<T>
	{
		public Pair(T previous, T current) { Previous = previous; Current = current; }
		public T Previous { get; }
		public T Current { get; }
	}

	public class EventPattern<TSender, TEventArgs>
	{
		public EventPattern(TSender sender, TEventArgs e) { Sender = sender; EventArgs = e; }
		public TSender Sender { get; }
		public TEventArgs EventArgs { get; }
	}

	public class EventPattern<TEventArgs> : EventPattern<object, TEventArgs>
	{
		public EventPattern(object sender, TEventArgs e) : base(sender, e) { }
	}

	public struct CancellationToken
	{
		readonly ICancelable source;
		internal CancellationToken(ICancelable source) { this.source = source; }
		public bool IsCancellationRequested => source != null && source.IsDisposed;
	}

	public interface IScheduler
	{
		IDisposable Schedule(Action action);
	}

	public static class Scheduler
	{
		sealed class MainThreadScheduler : IScheduler
		{
			public IDisposable Schedule(Action action)
			{
				var cancel = new BooleanDisposable();
				Engine.Post(() => { if (!cancel.IsDisposed) action(); });
				return cancel;
			}
		}

		public static IScheduler MainThread { get; } = new MainThreadScheduler();
	}

	/// <summary>Waits in a coroutine until the observable ends; an error is thrown there.</summary>
	public class ObservableYieldInstruction<T> : IEnumerator, IDisposable
	{
		readonly IDisposable subscription;
		bool done;
		Exception error;

		public ObservableYieldInstruction(IObservable<T> source)
		{
			subscription = source.Subscribe(_ => { }, e => { error = e; done = true; }, () => done = true);
		}

		public object Current => null;
		public bool MoveNext()
		{
			if (error != null) throw error;
			return !done;
		}
		public void Reset() { }
		public void Dispose() => subscription.Dispose();
	}
}
