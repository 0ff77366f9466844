/*
 * Adds four UniRx operators: DoOnSubscribeFinally pairs a setup callback with a teardown that
 * receives its result, SwitchFirst stays on one inner stream at a time, TakeFirst stops at the
 * first element that matches a predicate, and Using ties a disposable resource to a subscription.
 * Each public extension method only builds a private observable that holds its arguments. That
 * observable's SubscribeCore creates a fresh observer for each subscriber, so no state is shared
 * between subscriptions. The observers pass values downstream, and after an error or completion
 * they call Dispose in a finally block.
 */
using System;
using UniRx;
using UniRx.Operators;

namespace UniRxExtensions
{
    public static class ObservableEx
    {
        /// <summary>
        /// Calls onSubscribe once per subscription and passes its return value to finallyAction
        /// when that subscription ends, so setup and teardown can share a value such as a handle.
        /// </summary>
        public static IObservable<T> DoOnSubscribeFinally<T, TState>(this IObservable<T> source, Func<TState> onSubscribe,
            Action<TState> finallyAction)
        {
            return new DoOnSubscribeFinallyObservable<T, TState>(source, onSubscribe, finallyAction);
        }

        public static IObservable<T> DoOnSubscribeFinally<T>(this IObservable<T> source, Action onSubscribe,
            Action finallyAction)
        {
            // Adapts the stateless callbacks to the stateful operator: setup returns a Unit
            // placeholder, and teardown ignores it.
            return new DoOnSubscribeFinallyObservable<T, Unit>(source, () =>
            {
                onSubscribe();
                return default(Unit);
            }, _ => finallyAction());
        }

        private class DoOnSubscribeFinallyObservable<T, TState> : OperatorObservableBase<T>
        {
            private readonly Func<TState> onSubscribe;
            private readonly Action<TState> finallyAction;
            private readonly IObservable<T> source;

            /// <summary>
            /// Takes over the source's current-thread subscribe requirement instead of fixing one.
            /// </summary>
            public DoOnSubscribeFinallyObservable(IObservable<T> source, Func<TState> onSubscribe,
                Action<TState> finallyAction)
                : base(source.IsRequiredSubscribeOnCurrentThread())
            {
                this.source = source;
                this.onSubscribe = onSubscribe;
                this.finallyAction = finallyAction;
            }

            protected override IDisposable SubscribeCore(IObserver<T> observer, IDisposable cancel)
            {
                // Each subscriber gets its own observer, so each one gets its own onSubscribe and
                // finallyAction pair.
                return new DoOnSubscribeFinally(this, observer, cancel).Run();
            }

            private class DoOnSubscribeFinally : OperatorObserverBase<T, T>
            {
                private readonly DoOnSubscribeFinallyObservable<T, TState> parent;

                public DoOnSubscribeFinally(DoOnSubscribeFinallyObservable<T, TState> parent,
                    IObserver<T> observer, IDisposable cancel) : base(observer, cancel)
                {
                    this.parent = parent;
                }

                /// <summary>
                /// Setup runs before the source is subscribed, so values emitted during Subscribe
                /// already see its effects. Teardown is set up only once a state value exists.
                /// </summary>
                public IDisposable Run()
                {
                    TState state;
                    try
                    {
                        state = parent.onSubscribe();
                    }
                    catch (Exception ex)
                    {
                        // When setup fails there is no state, so finallyAction is not called. The
                        // error goes to the observer and an empty disposable is returned.
                        try
                        {
                            observer.OnError(ex);
                        }
                        finally
                        {
                            Dispose();
                        }
                        return Disposable.Empty;
                    }

                    IDisposable subscription;
                    try
                    {
                        subscription = parent.source.Subscribe(this);
                    }
                    catch
                    {
                        // Setup has already run when subscribing throws, so its teardown runs here
                        // before the exception reaches the caller.
                        parent.finallyAction(state);
                        throw;
                    }

                    // Disposing this releases the source subscription first and then runs
                    // teardown, so teardown runs with the upstream already detached.
                    return new FinallyDisposable(subscription, parent.finallyAction, state);
                }

                public override void OnNext(T value)
                {
                    observer.OnNext(value);
                }

                /// <summary>
                /// The error is passed on first, and Dispose sits in finally so the subscription
                /// still ends if the downstream observer throws.
                /// </summary>
                public override void OnError(Exception error)
                {
                    try
                    {
                        observer.OnError(error);
                    }
                    finally
                    {
                        Dispose();
                    }
                }

                public override void OnCompleted()
                {
                    try
                    {
                        observer.OnCompleted();
                    }
                    finally
                    {
                        Dispose();
                    }
                }

                /// <summary>
                /// Runs teardown at most once per subscription. The disposed flag turns any later
                /// Dispose call into a no-op.
                /// </summary>
                private class FinallyDisposable : IDisposable
                {
                    private readonly Action<TState> finallyAction;
                    private readonly TState state;
                    private readonly IDisposable subscription;
                    private bool disposed;

                    public FinallyDisposable(IDisposable subscription, Action<TState> finallyAction, TState state)
                    {
                        this.subscription = subscription;
                        this.finallyAction = finallyAction;
                        this.state = state;
                    }

                    public void Dispose()
                    {
                        if (disposed) return;
                        disposed = true;
                        subscription.Dispose();
                        finallyAction(state);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens a stream of streams by staying on the current inner stream: while one is
        /// active, newly arriving inner streams are dropped, not queued. For example, if B arrives
        /// while A is still running and C arrives after A completes, A and C are subscribed and B
        /// never is.
        /// </summary>
        public static IObservable<T> SwitchFirst<T>(this IObservable<IObservable<T>> sources)
        {
            return new SwitchFirstObservable<T>(sources);
        }

        private class SwitchFirstObservable<T> : OperatorObservableBase<T>
        {
            private readonly IObservable<IObservable<T>> sources;

            public SwitchFirstObservable(IObservable<IObservable<T>> sources) : base(true)
            {
                this.sources = sources;
            }

            protected override IDisposable SubscribeCore(IObserver<T> observer, IDisposable cancel)
            {
                return new SwitchFirstObserver(this, observer, cancel).Run();
            }

            private class SwitchFirstObserver : OperatorObserverBase<IObservable<T>, T>
            {
                /// <summary>
                /// Holds the active inner subscription. Assigning a new one disposes the previous
                /// one, which has already completed by then.
                /// </summary>
                private readonly SerialDisposable innerSubscription = new SerialDisposable();
                private readonly SwitchFirst switchFirst;
                private readonly SwitchFirstObservable<T> parent;
                /// <summary>
                /// True while an inner stream is subscribed. OnNext uses it to let only one inner
                /// stream run at a time.
                /// </summary>
                private bool hasLatest;
                /// <summary>
                /// Set when the outer stream completes. The inner observer reads it to decide
                /// whether its own completion should finish downstream.
                /// </summary>
                private bool stopped;

                public SwitchFirstObserver(SwitchFirstObservable<T> parent, IObserver<T> observer, IDisposable cancel)
                    : base(observer, cancel)
                {
                    this.parent = parent;
                    switchFirst = new SwitchFirst(this);
                }

                public IDisposable Run()
                {
                    // Disposing the result releases both the outer subscription and any active
                    // inner subscription.
                    return StableCompositeDisposable.Create(
                        parent.sources.Subscribe(this),
                        innerSubscription);
                }

                public override void OnNext(IObservable<T> value)
                {
                    // An inner stream that arrives while another is active is ignored entirely,
                    // and its Subscribe is never called.
                    if (hasLatest) return;

                    hasLatest = true;
                    innerSubscription.Disposable = value.Subscribe(switchFirst);
                }

                public override void OnError(Exception error)
                {
                    try
                    {
                        observer.OnError(error);
                    }
                    finally
                    {
                        Dispose();
                    }
                }

                /// <summary>
                /// Downstream completes here only when no inner stream is active. Otherwise
                /// completion waits for the inner stream, which checks stopped when it ends.
                /// </summary>
                public override void OnCompleted()
                {
                    stopped = true;
                    if (hasLatest)
                        return;

                    try
                    {
                        observer.OnCompleted();
                    }
                    finally
                    {
                        Dispose();
                    }
                }

                /// <summary>
                /// Receives the active inner stream's notifications and passes them to the
                /// enclosing operator's downstream observer.
                /// </summary>
                private class SwitchFirst : IObserver<T>
                {
                    private readonly SwitchFirstObserver parent;

                    public SwitchFirst(SwitchFirstObserver parent)
                    {
                        this.parent = parent;
                    }

                    public void OnNext(T value)
                    {
                        parent.observer.OnNext(value);
                    }

                    /// <summary>
                    /// An error from the inner stream ends the whole operator and releases the
                    /// outer subscription too.
                    /// </summary>
                    public void OnError(Exception error)
                    {
                        try
                        {
                            parent.observer.OnError(error);
                        }
                        finally
                        {
                            parent.Dispose();
                        }
                    }

                    public void OnCompleted()
                    {
                        // The outer stream has already completed, so the inner stream ending is
                        // the last event and downstream completes now.
                        if (parent.stopped)
                        {
                            try
                            {
                                parent.observer.OnCompleted();
                            }
                            finally
                            {
                                parent.Dispose();
                            }
                        }
                        else
                        {
                            // The outer stream is still running, so clearing the gate lets the
                            // next inner stream it emits be subscribed.
                            parent.hasLatest = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits the first element that satisfies predicate and completes right after it, dropping
        /// any elements before the match. With predicate x &gt; 2 and source 1, 3, 5, only 3 is
        /// emitted, followed by completion. If the source ends without a match, its completion or
        /// error is passed on unchanged.
        /// </summary>
        public static IObservable<TSource> TakeFirst<TSource>(this IObservable<TSource> source,
            Func<TSource, bool> predicate)
        {
            return new TakeFirstObservable<TSource>(source, predicate);
        }

        private class TakeFirstObservable<TSource> : OperatorObservableBase<TSource>
        {
            private readonly Func<TSource, bool> predicate;
            private readonly IObservable<TSource> source;

            public TakeFirstObservable(IObservable<TSource> source, Func<TSource, bool> predicate)
                : base(source.IsRequiredSubscribeOnCurrentThread())
            {
                this.source = source;
                this.predicate = predicate;
            }

            protected override IDisposable SubscribeCore(IObserver<TSource> observer, IDisposable cancel)
            {
                // Subscribes the source directly and returns that subscription, since this
                // operator has no setup step for each subscriber.
                return source.Subscribe(new TakeFirst(this, observer, cancel));
            }

            private class TakeFirst : OperatorObserverBase<TSource, TSource>
            {
                private readonly TakeFirstObservable<TSource> parent;

                public TakeFirst(TakeFirstObservable<TSource> parent, IObserver<TSource> observer,
                    IDisposable cancel)
                    : base(observer, cancel)
                {
                    this.parent = parent;
                }

                public override void OnNext(TSource value)
                {
                    bool result;
                    try
                    {
                        result = parent.predicate(value);
                    }
                    catch (Exception ex)
                    {
                        // A predicate that throws becomes OnError, and the subscription ends
                        // without the value being emitted.
                        try
                        {
                            observer.OnError(ex);
                        }
                        finally
                        {
                            Dispose();
                        }
                        return;
                    }
                    // On a match the value is sent, then completion. Dispose sits in finally, so
                    // the subscription ends even if completion throws.
                    if (result)
                    {
                        observer.OnNext(value);
                        try
                        {
                            observer.OnCompleted();
                        }
                        finally
                        {
                            Dispose();
                        }
                    }
                }

                public override void OnError(Exception error)
                {
                    try
                    {
                        observer.OnError(error);
                    }
                    finally
                    {
                        Dispose();
                    }
                }

                public override void OnCompleted()
                {
                    try
                    {
                        observer.OnCompleted();
                    }
                    finally
                    {
                        Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Calls resourceFactory for each subscription, builds the observable from that resource,
        /// and disposes the resource together with the subscription.
        /// </summary>
        public static IObservable<TSource> Using<TSource, TResource>(Func<TResource> resourceFactory,
            Func<TResource, IObservable<TSource>> observableFactory)
            where TResource : IDisposable
        {
            return new UsingObservable<TSource, TResource>(resourceFactory, observableFactory);
        }

        private class UsingObservable<TSource, TResource> : OperatorObservableBase<TSource>
            where TResource : IDisposable
        {
            private readonly Func<TResource> resourceFactory;
            private readonly Func<TResource, IObservable<TSource>> observableFactory;

            public UsingObservable(Func<TResource> resourceFactory,
                Func<TResource, IObservable<TSource>> observableFactory) : base(true)
            {
                this.resourceFactory = resourceFactory;
                this.observableFactory = observableFactory;
            }

            public UsingObservable(Func<TResource> resourceFactory,
                Func<TResource, IObservable<TSource>> observableFactory, bool isRequiredSubscribeOnCurrentThread)
                : base(isRequiredSubscribeOnCurrentThread)
            {
                this.resourceFactory = resourceFactory;
                this.observableFactory = observableFactory;
            }

            protected override IDisposable SubscribeCore(IObserver<TSource> observer, IDisposable cancel)
            {
                IObservable<TSource> source = null;
                TResource resource = default(TResource);
                // A throw from either factory reaches the observer as OnError, a resource already
                // made is disposed, and the returned subscription is empty.
                try
                {
                    resource = resourceFactory();
                    source = observableFactory(resource);
                }
                catch (Exception exception)
                {
                    // The null check also covers resourceFactory having thrown, because resource
                    // then still holds its default value.
                    if (resource != null) resource.Dispose();
                    observer.OnError(exception);
                    return Disposable.Empty;
                }

                var subscription = source.Subscribe(new Using(observer, resource, cancel));
                // With no resource only the subscription is returned. Otherwise both are combined,
                // so disposing the result releases the subscription and the resource.
                return resource == null
                    ? subscription
                    : StableCompositeDisposable.Create(subscription, resource);
            }

            /// <summary>
            /// Forwards every notification unchanged. The resource is disposed through the
            /// disposable built in SubscribeCore, not through this observer.
            /// </summary>
            private class Using : OperatorObserverBase<TSource, TSource>
            {
                public Using(IObserver<TSource> observer, TResource resource,
                    IDisposable cancel)
                    : base(observer, cancel)
                {
                }

                public override void OnNext(TSource value)
                {
                    observer.OnNext(value);
                }

                /// <summary>
                /// Errors pass straight through, then Dispose ends the subscription even if the
                /// downstream observer throws.
                /// </summary>
                public override void OnError(Exception error)
                {
                    try
                    {
                        observer.OnError(error);
                    }
                    finally
                    {
                        Dispose();
                    }
                }

                public override void OnCompleted()
                {
                    try
                    {
                        observer.OnCompleted();
                    }
                    finally
                    {
                        Dispose();
                    }
                }
            }
        }
    }
}
