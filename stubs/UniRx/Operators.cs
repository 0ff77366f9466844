// Stand-in for UniRx.Operators.OperatorObservableBase/OperatorObserverBase, the bases of the project's own
// operators: Subscribe hands SubscribeCore a cancel handle that the observer's Dispose releases.
using System;
using System.Threading;

namespace UniRx.Operators
{
	public abstract class OperatorObservableBase<T> : IObservable<T>
	{
		readonly bool isRequiredSubscribeOnCurrentThread;

		protected OperatorObservableBase(bool isRequiredSubscribeOnCurrentThread)
		{
			this.isRequiredSubscribeOnCurrentThread = isRequiredSubscribeOnCurrentThread;
		}

		public bool IsRequiredSubscribeOnCurrentThread() => isRequiredSubscribeOnCurrentThread;

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var subscription = new SingleAssignmentDisposable();
			// Subscribes at once even when the flag is set; UniRx then runs SubscribeCore on its
			// current-thread trampoline.
			subscription.Disposable = SubscribeCore(observer, subscription);
			return subscription;
		}

		protected abstract IDisposable SubscribeCore(IObserver<T> observer, IDisposable cancel);
	}

	public abstract class OperatorObserverBase<TSource, TResult> : IDisposable, IObserver<TSource>
	{
		sealed class Stopped : IObserver<TResult>
		{
			public static readonly Stopped Instance = new Stopped();
			public void OnNext(TResult value) { }
			public void OnError(Exception error) { }
			public void OnCompleted() { }
		}

		protected internal volatile IObserver<TResult> observer;
		IDisposable cancel;

		protected OperatorObserverBase(IObserver<TResult> observer, IDisposable cancel)
		{
			this.observer = observer;
			this.cancel = cancel;
		}

		public abstract void OnNext(TSource value);
		public abstract void OnError(Exception error);
		public abstract void OnCompleted();

		/// <summary>Stops forwarding and releases the subscription.</summary>
		public void Dispose()
		{
			observer = Stopped.Instance;
			Interlocked.Exchange(ref cancel, null)?.Dispose();
		}
	}
}
