using System;
using UniRx;

namespace UniRxExtensions
{
    /// <summary>
    /// A subject whose input goes through a fixed pipeline: OnNext feeds the pipeline, and
    /// subscribers see what comes out of it once Connect has been called.
    /// </summary>
    public class SubjectEx<TIn, TOut> : IObserver<TIn>, IObservable<TOut>, IDisposable
    {
        private readonly Subject<TIn> input = new Subject<TIn>();
        private readonly IConnectableObservable<TOut> output;
        private IDisposable connection;

        public SubjectEx(Func<IObservable<TIn>, IObservable<TOut>> pipeline)
        {
            output = pipeline(input).Publish();
        }

        /// <summary>
        /// Starts the pipeline; calling it again keeps the first connection.
        /// </summary>
        public IDisposable Connect()
        {
            return connection ?? (connection = output.Connect());
        }

        public void OnNext(TIn value)
        {
            input.OnNext(value);
        }

        public void OnError(Exception error)
        {
            input.OnError(error);
        }

        public void OnCompleted()
        {
            input.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<TOut> observer)
        {
            return output.Subscribe(observer);
        }

        public void Dispose()
        {
            if (connection != null) connection.Dispose();
            input.Dispose();
        }
    }

    public static class SubjectEx
    {
        /// <summary>
        /// Values pushed with OnNext are merged with the source's values.
        /// </summary>
        public static SubjectEx<Unit, Unit> Merge(this IObservable<Unit> source)
        {
            return new SubjectEx<Unit, Unit>(input => input.Merge(source));
        }

        /// <summary>
        /// Each input selects an inner stream; inputs that arrive while one is running are ignored.
        /// </summary>
        public static SubjectEx<TIn, TOut> SelectSwitchFirst<TIn, TOut>(Func<TIn, IObservable<TOut>> selector)
        {
            return new SubjectEx<TIn, TOut>(input => input.Select(selector).SwitchFirst());
        }
    }
}
