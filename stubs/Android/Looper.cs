// Stand-in for the phone's main thread: one thread with a queue, like Android's looper. Forms,
// Essentials and the screen post to it; a SynchronizationContext on it brings awaits back to it.
// An exception nothing catches ends the app with its stack trace, as on a phone.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Android.Launcher;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Xamarin.Essentials")]

namespace Android.OS
{
    public sealed class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int busy;

        public static Looper MainLooper { get; private set; }

        /// <summary>
        /// Unlike Android, where a looper is prepared on the calling thread and loop() runs there,
        /// this one starts its own background thread, and MainLooper becomes whichever instance was
        /// built last.
        /// </summary>
        internal Looper()
        {
            thread = new Thread(Loop) { Name = "main", IsBackground = true };
            MainLooper = this;
            thread.Start();
        }

        internal bool IsCurrent => Thread.CurrentThread == thread;

        internal Exception Crash { get; private set; }

        internal bool IsIdle => queue.Count == 0 && Volatile.Read(ref busy) == 0;

        internal void Post(Action action)
        {
            if (!queue.IsAddingCompleted)
            {
                try { queue.Add(action); } catch (InvalidOperationException) { }
            }
        }

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        internal T Call<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception e) { done.SetException(e); }
            });
            while (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(100))
            {
                if (queue.IsCompleted)
                    throw new InvalidOperationException("the app has ended", Crash);
            }
            return done.Task.GetAwaiter().GetResult();
        }

        internal void Quit()
        {
            // Actions already queued still run after this, as with Android's quitSafely rather
            // than quit, which drops pending messages.
            queue.CompleteAdding();
        }

        internal void Join() => thread.Join();

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref busy, 1);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Write("FATAL EXCEPTION: main");
                    Log.Write(e.ToString());
                    Crash = e;
                    queue.CompleteAdding();
                }
                Interlocked.Exchange(ref busy, 0);
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Call(() => { d(state); return 0; });

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
