// Stand-in for UniRx's disposables (Disposable, BooleanDisposable, SerialDisposable,
// SingleAssignmentDisposable, StableCompositeDisposable, ICancelable) and AddTo.
using System;
using UnityEngine;

namespace UniRx
{
	public interface ICancelable : IDisposable
	{
		bool IsDisposed { get; }
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = new BooleanDisposable();

		public static IDisposable Create(Action disposeAction) => new AnonymousDisposable(disposeAction);

		sealed class AnonymousDisposable : IDisposable
		{
			Action action;
			public AnonymousDisposable(Action action) { this.action = action; }
			public void Dispose()
			{
				var a = action;
				action = null;
				a?.Invoke();
			}
		}
	}

	public sealed class BooleanDisposable : ICancelable
	{
		public bool IsDisposed { get; private set; }
		public void Dispose() => IsDisposed = true;
	}

	/// <summary>Holds one disposable; setting another disposes the one before.</summary>
	public sealed class SerialDisposable : ICancelable
	{
		IDisposable current;
		public bool IsDisposed { get; private set; }

		public IDisposable Disposable
		{
			get => current;
			set
			{
				if (IsDisposed) { value?.Dispose(); return; }
				var old = current;
				current = value;
				old?.Dispose();
			}
		}

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			var old = current;
			current = null;
			old?.Dispose();
		}
	}

	/// <summary>Set once; a value set after Dispose is disposed at once.</summary>
	public sealed class SingleAssignmentDisposable : ICancelable
	{
		IDisposable current;
		public bool IsDisposed { get; private set; }

		public IDisposable Disposable
		{
			get => current;
			set
			{
				// A null value is stored here, leaving the slot open; UniRx ignores a null set.
				if (current != null) throw new InvalidOperationException("Disposable is already set");
				current = value;
				if (IsDisposed) value?.Dispose();
			}
		}

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			current?.Dispose();
		}
	}

	public static class StableCompositeDisposable
	{
		/// <summary>
		/// Null arguments pass here and fail only at Dispose; UniRx's Create throws
		/// ArgumentNullException.
		/// </summary>
		public static ICancelable Create(IDisposable disposable1, IDisposable disposable2) => new Composite(disposable1, disposable2);
		public static ICancelable Create(IDisposable disposable1, IDisposable disposable2, IDisposable disposable3, IDisposable disposable4)
			=> new Composite(disposable1, disposable2, disposable3, disposable4);

		sealed class Composite : ICancelable
		{
			readonly IDisposable[] items;
			public Composite(params IDisposable[] items) { this.items = items; }
			public bool IsDisposed { get; private set; }
			public void Dispose()
			{
				if (IsDisposed) return;
				IsDisposed = true;
				foreach (var d in items) d.Dispose();
			}
		}
	}

	public static class DisposableExtensions
	{
		/// <summary>Disposes when the object is destroyed.</summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null) { disposable.Dispose(); return disposable; }
			gameObject.Destroyed += () => disposable.Dispose();
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
			=> AddTo(disposable, gameObjectComponent == null ? null : gameObjectComponent.gameObject);
	}
}
