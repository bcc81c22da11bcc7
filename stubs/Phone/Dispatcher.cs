// Stand-in for the phone's UI thread (System.Windows.Threading.Dispatcher): one thread of its
// own that runs queued work in order, with a SynchronizationContext so that an await started
// there continues there.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        internal Dispatcher()
        {
            this.thread = new Thread(this.Loop) { IsBackground = true, Name = "UI thread" };
            this.thread.Start();
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == this.thread;
        }

        public void BeginInvoke(Action a)
        {
            this.queue.Add(a);
        }

        /// <summary>
        /// These return nothing here, while the phone's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Delegate d, params object[] args)
        {
            this.queue.Add(() => d.DynamicInvoke(args));
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (var work in this.queue.GetConsumingEnumerable())
            {
                try
                {
                    // Only the error stream sees a thrown exception here; on the phone it goes to
                    // Application.UnhandledException, and the app ends unless a handler marks it
                    // handled.
                    work();
                }
                catch (Exception e)
                {
                    // The app's unhandled-exception handler reports it; the UI thread goes on.
                    Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
                }
            }
        }

        private class DispatcherSynchronizationContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public DispatcherSynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                this.dispatcher.BeginInvoke(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (this.dispatcher.CheckAccess())
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    this.dispatcher.BeginInvoke(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
