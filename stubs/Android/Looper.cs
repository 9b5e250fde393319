// Stand-in for the phone's main thread: one thread with a queue, like Android's looper. Forms,
// Essentials and the screen post to it; a SynchronizationContext on it brings awaits back to it.
// An exception nothing catches ends the app with its stack trace, as on a phone.
using System;
using System.Collections.Concurrent;
using System.Threading;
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
            var done = new TaskCompletionSourceWithResult<T>();
            Post(() => done.Set(function));
            return done.Wait(this);
        }

        internal void Quit()
        {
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

        sealed class TaskCompletionSourceWithResult<T>
        {
            readonly ManualResetEventSlim set = new ManualResetEventSlim();
            T result;
            Exception error;

            public void Set(Func<T> function)
            {
                try { result = function(); }
                catch (Exception e) { error = e; }
                finally { set.Set(); }
            }

            public T Wait(Looper looper)
            {
                while (!set.Wait(100))
                {
                    if (looper.queue.IsCompleted)
                        throw new InvalidOperationException("the app has ended", looper.Crash);
                }
                if (error != null)
                    throw new InvalidOperationException(error.Message, error);
                return result;
            }
        }
    }
}
