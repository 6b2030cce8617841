// Part of the stand-in for a Xamarin.Forms platform: the one UI thread. Posted work is queued and
// run on the thread that pumps; async void handlers are counted while they run.
using System.Collections.Concurrent;
using System.Threading;

namespace FormsConsole
{
    class UiContext : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread = Thread.CurrentThread;
        int running;

        public bool IsUiThread => Thread.CurrentThread == thread;

        public bool Quitting { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
                d(state);
            else
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { d(s); done.Set(); }, state);
                    done.Wait();
                }
        }

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        public void Quit() => Quitting = true;

        /// <summary>
        /// Runs posted work until the queue is empty and no async handler is still running, or
        /// until waiting() says the user must answer first; stops waiting after idleMilliseconds
        /// in which nothing was posted.
        /// </summary>
        public void Pump(System.Func<bool> waiting, int idleMilliseconds)
        {
            while (true)
            {
                if (queue.TryTake(out var work))
                {
                    work.Item1(work.Item2);
                    continue;
                }
                if (Volatile.Read(ref running) <= 0 || waiting() || Quitting)
                    return;
                if (!queue.TryTake(out work, idleMilliseconds))
                    return;
                work.Item1(work.Item2);
            }
        }
    }
}
