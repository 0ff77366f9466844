// Stand-in for UniRx.Disposable.
using System;

namespace UniRx
{
	public static class Disposable
	{
		public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;
		public static IDisposable Create(Action disposeAction) => System.Reactive.Disposables.Disposable.Create(disposeAction);
	}
}
