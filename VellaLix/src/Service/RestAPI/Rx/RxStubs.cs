/*
 * Rx helpers used with the RestAPI observables. SubscribeOnTaskPool moves subscription onto the
 * task pool, which for the Observable.Create sources in RxRestAPI also moves the blocking HTTP
 * call off the caller's thread. Each XySubscribe overload funnels into the four-argument form,
 * which replaces every null handler with a default from RxStubs. Completion then does nothing,
 * errors are logged through RxRestAPI.Log instead of being rethrown, and each value is logged at
 * error level.
 */
using System;
using VellaLix.Service.RestAPI.Rx;


namespace VellaLix.Service.RestAPI.Rx
{
    public static class XyObservableExtensions
    {
        /// <summary>
        /// 在线程池中运行
        /// </summary>
        public static IObservable<TSource> SubscribeOnTaskPool<TSource>(this IObservable<TSource> source)
        {
            if (source == null) throw new ArgumentNullException("source");

            // SubscribeOn changes where Subscribe runs, not where notifications are observed; for
            // a source that emits inside Subscribe, both happen on a task-pool thread.
            return System.Reactive.Linq.Observable.SubscribeOn(source, System.Reactive.Concurrency.TaskPoolScheduler.Default);
        }

        public static IDisposable XySubscribe<T>(this IObservable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.XySubscribe(null, null, null);
        }

        public static IDisposable XySubscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.XySubscribe(onNext, null, null);
        }

        public static IDisposable XySubscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.XySubscribe(onNext, onError, null);
        }

        /// <summary>
        /// Rx's own Subscribe rethrows an OnError exception when no error handler is given;
        /// substituting DefaultOnError keeps such failures from escaping and records them in the
        /// log instead.
        /// </summary>
        public static IDisposable XySubscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onComplete)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (onNext == null)
            {
                // The default OnNext formats the value with string.Format and logs it at error
                // level.
                onNext = RxStubs<T>.DefaultOnNext;
            }

            if (onError == null)
            {
                onError = RxStubs.DefaultOnError;
            }

            if (onComplete == null)
            {
                onComplete = RxStubs.DefaultOnComplete;
            }

            return source.Subscribe(System.Reactive.Observer.Create(onNext, onError, onComplete));
        }
    }
}



namespace VellaLix.Service.RestAPI.Rx
{
    public static class RxStubs
    {
        /// <summary>
        /// <see cref="Rx.NET"/>中<see cref="Action{T}"/>的默认空实现
        /// </summary>
        public static readonly Action DefaultOnComplete = () => { };

        /// <summary>
        /// <see cref="Rx.NET"/>中<see cref="Action{T}"/>的默认空实现
        /// </summary>
        public static readonly Action<Exception> DefaultOnError = ex => RxRestAPI.Log.Error("Rx Default OnError", ex);
    }

    // http://stackoverflow.com/questions/12637975/using-an-unnamed-type-as-a-type-argument-in-a-generic-declaration/12638888#12638888
    public static class RxStubs<T>
    {
        /// <summary>
        /// Identity function that returns its argument unchanged.
        /// </summary>
        public static readonly Func<T, T> I = t => t;

        /// <summary>
        /// <see cref="Rx.NET"/>中<see cref="Action{T}"/>的默认空实现
        /// </summary>
        public static readonly Action<T> DefaultOnNext = t => RxRestAPI.Log.Error(string.Format("Rx Default OnNext: {0}", t));
    }
}
