// Stand-in for Android's MediaPlayer. There is no sound device: it opens its source (a file, an
// http URL, an asset's descriptor), takes the duration from the MP3 data, keeps a position that runs
// while started, follows Android's state rules (an invalid call logs an error and does nothing
// else) and fires its events on the main thread.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Android.Launcher;
using Android.OS;

namespace Android.Media
{
    public enum MediaPlayerSeekMode
    {
        PreviousSync = 0,
        NextSync = 1,
        ClosestSync = 2,
        Closest = 3,
    }

    public class MediaPlayer
    {
        enum State { Idle, Initialized, Prepared, Started, Paused, Stopped, PlaybackCompleted, End }

        static readonly HttpClient http = new HttpClient();

        State state = State.Idle;
        string source;
        Func<byte[]> open;
        int duration;
        int position;
        readonly Stopwatch running = new Stopwatch();
        Timer completion;

        public event EventHandler Prepared;
        public event EventHandler SeekComplete;
        public event EventHandler Completion;

        public bool IsPlaying => state == State.Started;

        public int CurrentPosition => Math.Min(duration, position + (int)running.ElapsedMilliseconds);

        public int Duration => Allowed("getDuration", State.Prepared, State.Started, State.Paused, State.Stopped, State.PlaybackCompleted) ? duration : 0;

        public void SetDataSource(string path)
        {
            if (!Allowed("setDataSource", State.Idle))
                return;
            source = path;
            // An http or https source is downloaded whole, and only when Prepare calls open, where
            // Android streams it.
            open = path.StartsWith("http://") || path.StartsWith("https://")
                ? () => http.GetByteArrayAsync(path).GetAwaiter().GetResult()
                : () => File.ReadAllBytes(path);
            state = State.Initialized;
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            if (!Allowed("setDataSource", State.Idle))
                return;
            source = fd.Name;
            open = () =>
            {
                using var file = File.OpenRead(fd.Path);
                var bytes = new byte[length];
                file.Seek(offset, SeekOrigin.Begin);
                file.ReadExactly(bytes);
                return bytes;
            };
            state = State.Initialized;
        }

        public void Prepare()
        {
            if (!Allowed("prepare", State.Initialized, State.Stopped))
                return;
            try
            {
                // Only MPEG audio decodes here (through NLayer), so a source Android would play in
                // another format, such as AAC or Ogg, makes Prepare throw.
                using var mp3 = new NLayer.MpegFile(new MemoryStream(open()));
                duration = (int)mp3.Duration.TotalMilliseconds;
            }
            catch (Exception e)
            {
                throw new IOException($"Prepare failed.: {source}: {e.Message}", e);
            }
            position = 0;
            state = State.Prepared;
            Log.Write($"MediaPlayer: prepared {source} ({duration} ms)");
            Fire(Prepared);
        }

        public void Start()
        {
            if (!Allowed("start", State.Prepared, State.Started, State.Paused, State.PlaybackCompleted))
                return;
            if (state == State.PlaybackCompleted)
                position = 0;
            if (state != State.Started)
                Run();
            Log.Write($"MediaPlayer: start {source} at {position} ms");
        }

        public void Pause()
        {
            if (!Allowed("pause", State.Started, State.Paused, State.PlaybackCompleted))
                return;
            Halt(State.Paused);
            Log.Write($"MediaPlayer: pause {source} at {position} ms");
        }

        public void Stop()
        {
            if (!Allowed("stop", State.Prepared, State.Started, State.Stopped, State.Paused, State.PlaybackCompleted))
                return;
            Halt(State.Stopped);
            Log.Write($"MediaPlayer: stop {source}");
        }

        public void SeekTo(int msec)
        {
            SeekTo(msec, MediaPlayerSeekMode.PreviousSync);
        }

        /// <summary>
        /// The mode is ignored: the position lands exactly on msec, clamped to the duration,
        /// whereas Android moves to a sync frame chosen by the mode unless it is Closest.
        /// </summary>
        public void SeekTo(long msec, MediaPlayerSeekMode mode)
        {
            if (!Allowed("seekTo", State.Prepared, State.Started, State.Paused, State.PlaybackCompleted))
                return;
            var started = state == State.Started;
            Halt(state);
            position = (int)Math.Clamp(msec, 0, duration);
            if (started)
                Run();
            Log.Write($"MediaPlayer: seek {source} to {position} ms");
            Fire(SeekComplete);
        }

        public void Reset()
        {
            Halt(State.Idle);
            source = null;
            open = null;
            duration = position = 0;
        }

        public void Release()
        {
            Halt(State.End);
            Log.Write($"MediaPlayer: release {source}");
        }

        bool Allowed(string call, params State[] states)
        {
            if (Array.IndexOf(states, state) >= 0)
                return true;
            Log.Write($"MediaPlayer: error: {call} called in state {state}");
            return false;
        }

        void Run()
        {
            state = State.Started;
            running.Restart();
            Timer ending = null;
            ending = completion = new Timer(_ => Looper.MainLooper.Post(() => Complete(ending)));
            completion.Change(Math.Max(0, duration - position), Timeout.Infinite);
        }

        void Halt(State next)
        {
            position = CurrentPosition;
            running.Reset();
            completion?.Dispose();
            completion = null;
            state = next;
        }

        void Complete(Timer ending)
        {
            if (ending != completion)
                return;
            Halt(State.PlaybackCompleted);
            Log.Write($"MediaPlayer: completed {source}");
            Completion?.Invoke(this, EventArgs.Empty);
        }

        void Fire(EventHandler handler)
        {
            Looper.MainLooper.Post(() => handler?.Invoke(this, EventArgs.Empty));
        }
    }
}
