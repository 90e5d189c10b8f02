// Part of the stand-in for the phone: its main thread. Every continuation and every
// BeginInvokeOnMainThread of the app runs here, in order; it counts the app's async void handlers
// still running, which tells when the app is idle.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Talnodex.Eta.Host
{
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _running;

        public Thread Thread { get; private set; }

        public event Action<Exception> Failed;

        /// <summary>True when no handler is running and nothing waits to run.</summary>
        public bool IsIdle => Volatile.Read(ref _running) == 0 && _queue.Count == 0;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref _running);

        public override void OperationCompleted() => Interlocked.Decrement(ref _running);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the work on the calling thread, made the main thread for its time.</summary>
        public T Run<T>(Func<T> work)
        {
            var previous = Current;
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            try
            {
                return work();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs the next piece of work, waiting for it at most the given time.</summary>
        public bool RunOne(TimeSpan wait)
        {
            if (!_queue.TryTake(out var work, wait))
                return false;
            try
            {
                work();
            }
            catch (Exception e)
            {
                Failed?.Invoke(e);
            }
            return true;
        }
    }
}
