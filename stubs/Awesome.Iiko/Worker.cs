// Replacement of Awesome.Iiko.Worker, a library of the plug-in's maker that is not to be had:
// a background worker that calls Elapsed() every interval until it is disposed.
using System;
using System.Threading;

namespace Awesome.Iiko.Worker
{
    public abstract class BaseWorker : IDisposable
    {
        private readonly Timer _timer;

        /// <param name="name">The worker's name.</param>
        /// <param name="interval">The time between two calls of Elapsed().</param>
        /// <param name="isRun">Whether it runs from the start.</param>
        /// <param name="onError">Gets an exception thrown by Elapsed(); the next tick comes all the same.</param>
        protected BaseWorker(string name, TimeSpan interval, bool isRun, Action<Exception> onError)
        {
            this._timer = new Timer(
                state =>
                {
                    try
                    {
                        this.Elapsed();
                    }
                    catch (Exception ex)
                    {
                        onError?.Invoke(ex);
                    }
                },
                null,
                isRun ? interval : Timeout.InfiniteTimeSpan,
                interval);
        }

        public abstract void Elapsed();

        public void Dispose() => this._timer.Dispose();
    }
}
