/*
 * Exercises the project's UniRx extensions against Subjects driven by hand: subscribe and finally
 * hooks that pass state between them, SwitchFirst and TakeFirst, a Using that makes a resource per
 * subscription, a connectable Merge wrapper, and disposable add and subtract helpers on an int
 * BehaviorSubject. Each test records its callbacks in order into a list or a counter and compares
 * the whole sequence, so the order of events is asserted as well as their content.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRxExtensions;
using Xunit;

namespace Jallerio.Tests
{
	public class UniRxExtensionsTests : Game
	{
		[Fact]
		public void DoOnSubscribeFinallyHandsTheSubscribeStateToTheFinallyActionOnce()
		{
			var seen = new List<string>();
			int next = 0;
			var source = new Subject<int>();
			// The subscribe action's result becomes the state of that subscription, so the first
			// subscriber's finally receives 1 and the second subscriber's receives 2.
			var stream = source.DoOnSubscribeFinally(() => ++next, state => seen.Add("finally " + state));

			var first = stream.Subscribe(x => seen.Add("value " + x));
			stream.Subscribe(_ => { }, () => seen.Add("completed"));
			source.OnNext(7);
			first.Dispose();
			// Disposing a second time must not run the finally action again.
			first.Dispose();
			source.OnCompleted();

			// Finally runs after the completion handler, so "completed" comes before "finally 2".
			Assert.Equal(new[] { "value 7", "finally 1", "completed", "finally 2" }, seen);
		}

		[Fact]
		public void DoOnSubscribeFinallyWithoutStateRunsBothActionsAndAThrowingSubscribeSkipsFinally()
		{
			var seen = new List<string>();
			Observable.Return(1).DoOnSubscribeFinally(() => seen.Add("subscribe"), () => seen.Add("finally")).Subscribe();
			Assert.Equal(new[] { "subscribe", "finally" }, seen);

			Exception error = null;
			Observable.Return(1).DoOnSubscribeFinally<int, int>(() => throw new InvalidOperationException("no state"), _ => seen.Add("finally again"))
				.Subscribe(_ => { }, e => error = e);
			Assert.IsType<InvalidOperationException>(error);
			// The throwing subscribe action reaches OnError and its finally is skipped, so only
			// the two entries from the first stream remain.
			Assert.Equal(2, seen.Count);
		}

		[Fact]
		public void SwitchFirstIgnoresInnerSequencesWhileOneRunsAndHoldsCompletionForIt()
		{
			var outer = new Subject<IObservable<string>>();
			var a = new Subject<string>();
			var b = new Subject<string>();
			var c = new Subject<string>();
			var seen = new List<string>();
			outer.SwitchFirst().Subscribe(seen.Add, () => seen.Add("completed"));

			outer.OnNext(a);
			// b arrives while a is still running, so it is dropped and b1 never shows.
			outer.OnNext(b);
			a.OnNext("a1");
			b.OnNext("b1");
			a.OnCompleted();
			outer.OnNext(c);
			// Completion of the outer sequence is held while the running inner c is live, so
			// "completed" appears only after c completes.
			outer.OnCompleted();
			c.OnNext("c1");
			Assert.Equal(new[] { "a1", "c1" }, seen);
			c.OnCompleted();
			Assert.Equal(new[] { "a1", "c1", "completed" }, seen);
		}

		[Fact]
		public void TakeFirstEmitsTheFirstMatchOnlyAndEndsWithThePredicatesError()
		{
			var seen = new List<string>();
			var source = new Subject<int>();
			source.TakeFirst(x => x > 2).Subscribe(x => seen.Add("value " + x), () => seen.Add("completed"));
			source.OnNext(1);
			source.OnNext(3);
			source.OnNext(4);
			Assert.Equal(new[] { "value 3", "completed" }, seen);

			Exception error = null;
			// A predicate that throws ends the stream through OnError rather than letting the
			// exception escape.
			Observable.Return(1).TakeFirst(_ => throw new FormatException()).Subscribe(_ => { }, e => error = e);
			Assert.IsType<FormatException>(error);

			bool completedEmpty = false;
			Observable.Empty<int>().TakeFirst(_ => true).Subscribe(_ => { }, () => completedEmpty = true);
			Assert.True(completedEmpty);
		}

		sealed class Resource : IDisposable
		{
			public int Disposed;
			public void Dispose() => Disposed++;
		}

		[Fact]
		public void UsingMakesAResourcePerSubscriptionAndDisposesItWithTheSubscription()
		{
			var made = new List<Resource>();
			var source = new Subject<int>();
			var stream = ObservableEx.Using(() => { var r = new Resource(); made.Add(r); return r; }, r => source);
			var subscription = stream.Subscribe();
			stream.Subscribe();
			Assert.Equal(2, made.Count);
			subscription.Dispose();
			Assert.Equal(new[] { 1, 0 }, new[] { made[0].Disposed, made[1].Disposed });

			Exception error = null;
			ObservableEx.Using<int, Resource>(() => throw new InvalidOperationException(), r => source).Subscribe(_ => { }, e => error = e);
			Assert.IsType<InvalidOperationException>(error);
		}

		[Fact]
		public void SubjectExMergePassesTheSourceAndPushedValuesOnlyOnceConnected()
		{
			var clicks = new Subject<Unit>();
			// Nothing from the source passes before Connect; after it, both source values and
			// values pushed into tab arrive, and Dispose cuts the source off again.
			var tab = clicks.Merge();
			int count = 0;
			tab.Subscribe(_ => count++);
			clicks.OnNext(Unit.Default);
			Assert.Equal(0, count);

			tab.Connect();
			clicks.OnNext(Unit.Default);
			tab.OnNext(Unit.Default);
			Assert.Equal(2, count);
			tab.Dispose();
			clicks.OnNext(Unit.Default);
			Assert.Equal(2, count);
		}

		[Fact]
		public void IntBehaviorSubjectChangesAreUndoneOnceAgainstTheCurrentValue()
		{
			var subject = new BehaviorSubject<int>(5);
			var add = subject.Add(3);
			subject.Increment();
			Assert.Equal(9, subject.Value);
			add.Dispose();
			add.Dispose();
			// The undo applies the inverse change to the current value: 9 minus 3 gives 6, and the
			// repeated Dispose does nothing. Below, 6 - 4 - 1 gives 1, then adding the 4 and the 1
			// back gives 6.
			Assert.Equal(6, subject.Value);

			var subtract = subject.Subtract(4);
			var decrement = subject.Decrement();
			Assert.Equal(1, subject.Value);
			subtract.Dispose();
			decrement.Dispose();
			Assert.Equal(6, subject.Value);
		}
	}
}
