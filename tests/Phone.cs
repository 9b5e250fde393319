/*
 * Runs the app for one test and reads back what it prints. All console output of the test process
 * goes into one shared buffer, which each new Phone clears before starting the app through the
 * launcher with its data folder and settings. The wait helpers re-read the screen or the buffer
 * every 100 ms until a condition holds or the time runs out, and then fail with what was last
 * seen. Dispose quits the app if it still runs and fails the test if it crashed. Test
 * parallelization is turned off, so tests run one at a time over the single buffer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Launcher;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the app through the launcher, as the example does, and reads the device log.</summary>
    sealed class Phone : IDisposable
    {
        static readonly StringBuilder log = new StringBuilder();

        static Phone()
        {
            // Runs once per process, so everything the app, the launcher and an in-process server
            // write lands in one buffer; Synchronized serializes writes coming from several
            // threads.
            Console.SetOut(TextWriter.Synchronized(new StringWriter(log)));
        }

        public Phone(string data = null, params string[] settings)
        {
            // Passing an earlier phone's Data starts the app again on the same files.
            Data = data ?? NewFolder();
            // Cleared so Log shows only what was printed since this app started.
            lock (log)
                log.Clear();
            Screen = Launcher.Start(typeof(com.zenmeno.prinono.Droid.MainActivity).Assembly, Data, settings);
        }

        public string Data { get; }

        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "prinono-tests", Guid.NewGuid().ToString("N"));

        public Screen Screen { get; }

        public static string Log
        {
            get { lock (log) return log.ToString(); }
        }

        public string Do(string command) => Screen.Do(command);

        /// <summary>Shows the screen until it holds the text, for what the app loads in the background.</summary>
        public string WaitFor(string text, int seconds = 10) => WaitFor(s => s.Contains(text), seconds, text);

        public string WaitFor(Func<string, bool> done, int seconds = 10, string what = "the screen to change")
        {
            string screen = null;
            // screen is assigned inside the check, so the failure message and the return value
            // both hold the last screen shown.
            Poll(() => done(screen = Screen.Show()), seconds, () => $"waited for {what}; the screen shows:\n{screen}");
            return screen;
        }

        public static void WaitForLog(string text, int seconds = 10) =>
            Poll(() => Log.Contains(text), seconds, () => $"waited for '{text}' in the device log:\n{Log}");

        static void Poll(Func<bool> done, int seconds, Func<string> failure)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                // A failed assertion throws and ends the loop; the condition is always tried once
                // before the first sleep.
                Assert.True(DateTime.UtcNow < end, failure());
                Thread.Sleep(100);
            }
        }

        /// <summary>The number the screen gives the n-th element on the line that holds the text.</summary>
        public static string Number(string screen, string text, int n = 0)
        {
            // First throws if no line holds the text.
            var line = screen.Split('\n').First(l => l.Contains(text));
            // For the line "#12 [play.png] Prima #13 [download.png]" with n = 1 this gives 13.
            return Regex.Matches(line, @"#(\d+)")[n].Groups[1].Value;
        }

        public void Dispose()
        {
            if (Screen.IsRunning)
                Screen.Do("quit");
            Assert.False(Screen.Crashed, "the app crashed:\n" + Log);
        }
    }
}
