// Stand-in for UniRx's subjects (Subject, BehaviorSubject, ReplaySubject, AsyncSubject), ReactiveProperty and
// IConnectableObservable; each hands on to System.Reactive's subject of the same kind.
using System;
using Rx = System.Reactive.Subjects;

namespace UniRx
{
	public interface ISubject<T> : IObserver<T>, IObservable<T>
	{
	}

	public interface IConnectableObservable<T> : IObservable<T>
	{
		IDisposable Connect();
	}

	public abstract class SubjectBase<T> : ISubject<T>, IDisposable
	{
		internal abstract Rx.SubjectBase<T> Inner { get; }
		public void OnNext(T value) => Inner.OnNext(value);
		public void OnError(Exception error) => Inner.OnError(error);
		public void OnCompleted() => Inner.OnCompleted();
		public IDisposable Subscribe(IObserver<T> observer) => Inner.Subscribe(observer);
		public void Dispose() => Inner.Dispose();
	}

	public sealed class Subject<T> : SubjectBase<T>
	{
		readonly Rx.Subject<T> inner = new Rx.Subject<T>();
		internal override Rx.SubjectBase<T> Inner => inner;
	}

	public sealed class BehaviorSubject<T> : SubjectBase<T>
	{
		readonly Rx.BehaviorSubject<T> inner;
		public BehaviorSubject(T defaultValue) { inner = new Rx.BehaviorSubject<T>(defaultValue); }
		internal override Rx.SubjectBase<T> Inner => inner;
		public T Value => inner.Value;
	}

	public sealed class ReplaySubject<T> : SubjectBase<T>
	{
		readonly Rx.ReplaySubject<T> inner;
		public ReplaySubject(int bufferSize) { inner = new Rx.ReplaySubject<T>(bufferSize); }
		internal override Rx.SubjectBase<T> Inner => inner;
	}

	public sealed class AsyncSubject<T> : SubjectBase<T>
	{
		readonly Rx.AsyncSubject<T> inner = new Rx.AsyncSubject<T>();
		internal override Rx.SubjectBase<T> Inner => inner;
	}

	/// <summary>A value whose changes are observed; subscribers get the current value first.</summary>
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		readonly Rx.BehaviorSubject<T> subject;
		public ReactiveProperty(T initialValue) { subject = new Rx.BehaviorSubject<T>(initialValue); }

		public T Value
		{
			get => subject.Value;
			set { if (!Equals(subject.Value, value)) subject.OnNext(value); }
		}

		public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
		public void Dispose() => subject.Dispose();
	}

	sealed class ConnectableObservable<T> : IConnectableObservable<T>
	{
		readonly System.Reactive.Subjects.IConnectableObservable<T> inner;
		public ConnectableObservable(System.Reactive.Subjects.IConnectableObservable<T> inner) { this.inner = inner; }
		public IDisposable Connect() => inner.Connect();
		public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
	}
}
