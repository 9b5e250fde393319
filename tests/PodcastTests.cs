/*
 * Drives the podcast tab against a new podcast server on a free loopback port for each test, with
 * the app's settings pointed at it. The server runs in the test process, so its request lines such
 * as GET /feed.xml reach the same captured log as the app's media and share messages, and tests
 * check both that log and the text screen. Elements are tapped by the numbers the screen shows,
 * read off an episode's three-line row. Dispose closes the phone before the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>The podcast tab against the podcast server on a free loopback port.</summary>
    public sealed class PodcastTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the server is already listening and
        /// AppSettings is known when the phone starts.
        /// </summary>
        readonly PodcastServer.Server server = new PodcastServer.Server();
        readonly Phone phone;

        public PodcastTests()
        {
            phone = new Phone(null, server.AppSettings);
        }

        public void Dispose()
        {
            phone.Dispose();
            server.Dispose();
        }

        /// <summary>The three lines of an episode's row: title with play and download, the buttons, the clocks.</summary>
        static string[] Row(string screen, string title)
        {
            var lines = screen.Split('\n');
            var at = Array.FindIndex(lines, l => l.Contains(title));
            Assert.True(at >= 0, $"no row for {title} on the screen:\n{screen}");
            // An episode row is the title line followed by the next two lines; near the end of the
            // screen fewer may come back.
            return lines.Skip(at).Take(3).ToArray();
        }

        string Latest()
        {
            phone.Do("tab 3");
            // The oldest episode comes last in a newest-first list, so its title signals that the
            // whole feed has loaded.
            return phone.WaitFor("Quarta puntata");
        }

        /// <summary>
        /// The clock line begins with the elapsed time: "00:00:03 [===-------] 00:00:20" gives 3
        /// seconds.
        /// </summary>
        static TimeSpan Clock(string[] row) => TimeSpan.Parse(row[2].Substring(0, 8));

        [Fact]
        public void LatestShowsARowPerFeedItemAndRefreshReloadsIt()
        {
            var screen = Latest();
            foreach (var episode in server.Catalogue)
            {
                var row = Row(screen, episode.Title);
                Assert.Matches($@"^#\d+ \[play.png\] {episode.Title} #\d+ \[download.png\]$", row[0]);
                Assert.Matches(@"^#\d+ \[rew.png\] #\d+ \[stop.png\] #\d+ \[ffw.png\]$", row[1]);
                Assert.Equal("00:00:00 [----------] 00:00:00", row[2]);
            }
            phone.Do("refresh");
            phone.WaitFor(s => !s.Contains("(refreshing)") && s.Contains("Quarta puntata"));
            // Two requests: one for the first load and one for the refresh. They can be counted
            // because the server prints to the captured console.
            Assert.Equal(2, Regex.Matches(Phone.Log, "GET /feed.xml").Count);

            // With the server closed, neither a refresh nor reopening the tab may leave the page
            // busy or crash the app.
            server.Dispose();
            phone.Do("refresh");
            phone.WaitFor(s => !s.Contains("(refreshing)"));
            phone.Do("tab 1");
            phone.Do("tab 3");
            phone.WaitFor(s => s.Contains("Ultimi Podcast") && !s.Contains("(busy)"));
        }

        [Fact]
        public void PlaybackStreamsPausesResumesSeeksStopsAndEndsIdle()
        {
            var screen = Latest();
            var play = Phone.Number(screen, "Seconda puntata");
            phone.Do($"tap {play}");
            // The expected line includes "(20", the second episode's 20 seconds.
            Phone.WaitForLog($"prepared {server.BaseUrl}audio/{server.Catalogue[1].File} (20");
            // Waiting for the clock to reach 2 s shows that the audio, sent over about two
            // seconds, is already playing.
            var row = Row(phone.WaitFor(s => Clock(Row(s, "Seconda")) >= TimeSpan.FromSeconds(2)), "Seconda");
            Assert.StartsWith($"#{play} [pause.png]", row[0]);
            Assert.EndsWith("00:00:20", row[2]);
            Assert.Contains("=", row[2]);

            row = Row(phone.Do($"tap {play}"), "Seconda");
            Assert.StartsWith($"#{play} [play.png]", row[0]);
            var paused = Clock(row);
            Thread.Sleep(1500);
            // Paused, the clock must not move in 1.5 s.
            Assert.Equal(paused, Clock(Row(phone.Do("show"), "Seconda")));

            phone.Do($"tap {play}");
            // The button line holds rewind, stop and forward in that order, so index 2 is forward
            // and 0 is rewind.
            var buttons = Regex.Matches(row[1], @"#(\d+)").Select(m => m.Groups[1].Value).ToArray();
            phone.Do($"tap {buttons[2]}");
            var forward = int.Parse(Regex.Match(Phone.Log, @"seek \S+ to (\d+) ms").Groups[1].Value);
            // The range leaves room for the time played between resuming and tapping forward.
            Assert.InRange(forward, paused.TotalMilliseconds + 5000, paused.TotalMilliseconds + 8000);
            phone.Do($"tap {buttons[0]}");
            var back = int.Parse(Regex.Matches(Phone.Log, @"seek \S+ to (\d+) ms").Last().Groups[1].Value);
            Assert.InRange(back, forward - 5000, forward - 3000);

            row = Row(phone.Do($"tap {buttons[1]}"), "Seconda");
            Assert.StartsWith($"#{play} [play.png]", row[0]);
            Assert.Contains("MediaPlayer: stop", Phone.Log);
            var url = $"{server.BaseUrl}audio/{server.Catalogue[1].File}";
            phone.Do($"tap {play}");
            // Three pieces mean two prepared lines: after a stop, playing again prepares the
            // stream anew.
            phone.WaitFor(_ => Phone.Log.Split($"prepared {url}").Length == 3);
            phone.Do("show");
            // Both starts are at 0 ms, so playing after a stop begins at the start rather than
            // where it stopped.
            Assert.Equal(2, Phone.Log.Split($"start {url} at 0 ms").Length - 1);

            phone.Do($"tap {Phone.Number(screen, "Prima puntata")}");
            // The first episode lasts 5 s, so 15 s allows for preparing and the slow transfer
            // before it completes.
            Phone.WaitForLog($"completed {server.BaseUrl}audio/{server.Catalogue[0].File}", 15);
            phone.WaitFor(s => Row(s, "Prima")[0].Contains("[play.png]"));
        }

        [Fact]
        public void DownloadShowsProgressSavesTheFileWhichPlaysAndTrashDeletesIt()
        {
            var screen = Latest();
            // Downloads go to Library under the app's data folder.
            var file = Path.Combine(phone.Data, "Library", server.Catalogue[0].File);
            var download = Phone.Number(screen, "Prima puntata", 1);
            // While downloading, the title line ends with the progress ring's "(n%)".
            Assert.Matches(@"\(\d+%\)$", Row(phone.Do($"tap {download}"), "Prima")[0]);
            phone.WaitFor(s => Row(s, "Prima")[0].EndsWith("[trash.png]"));
            // The saved file must equal the server's body byte for byte.
            Assert.Equal(PodcastServer.Server.SilentMp3(server.Catalogue[0].Seconds), File.ReadAllBytes(file));

            phone.Do($"tap {Phone.Number(screen, "Prima puntata")}");
            // A downloaded episode plays from its local path, reached here from the files folder.
            Phone.WaitForLog($"prepared {Path.Combine(phone.Data, "files", "..", "Library", server.Catalogue[0].File)}");

            // Once downloaded the same button shows the trash icon; a tap deletes the file and
            // brings the download icon back.
            Assert.EndsWith("[download.png]", Row(phone.Do($"tap {download}"), "Prima")[0]);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ATapWhileDownloadingCancelsTheDownload()
        {
            var screen = Latest();
            var download = Phone.Number(screen, "Quarta puntata", 1);
            // The 60 s episode is 1667 frames of 144 bytes, 240048 bytes sent in 20 parts 100 ms
            // apart, about 2 s. The second tap comes at once, before it finishes.
            phone.Do($"tap {download}");
            phone.Do($"tap {download}");
            // 2.5 s outlasts the transfer, so a download that was not cancelled would have saved
            // the file by now.
            Thread.Sleep(2500);
            Assert.EndsWith("[download.png]", Row(phone.Do("show"), "Quarta")[0]);
            Assert.False(File.Exists(Path.Combine(phone.Data, "Library", server.Catalogue[3].File)));
        }

        [Fact]
        public void ArchiveShowsTheEpisodeOfTheTappedDayWhichPlaysAndDownloads()
        {
            phone.Do("tab 3");
            // The second page holds the calendar, which opens on the current month.
            var calendar = phone.Do("page 2");
            var episode = server.Catalogue[0];
            // Yesterday may fall in the month before, so the calendar is stepped back once.
            if (episode.Date.Month != DateTime.Today.Month)
                calendar = phone.Do("tap <");
            // \b keeps day 1 from matching the cell for 14 and the like.
            var day = Regex.Match(calendar, $@"#(\d+) {episode.Date.Day}\b").Groups[1].Value;
            phone.Do($"tap {day}");
            var screen = phone.WaitFor(episode.Title);
            Assert.Contains("POST /graphql", Phone.Log);
            var row = Row(screen, episode.Title);
            Assert.Matches(@"\[play.png\] Prima puntata #\d+ \[download.png\]$", row[0]);

            phone.Do($"tap {Phone.Number(screen, episode.Title)}");
            Phone.WaitForLog($"prepared {server.BaseUrl}audio/{episode.File}");
            phone.Do($"tap {Phone.Number(screen, episode.Title, 1)}");
            phone.WaitFor(s => Row(s, episode.Title)[0].EndsWith("[trash.png]"));
            Assert.True(File.Exists(Path.Combine(phone.Data, "Library", episode.File)));

            // No episode is dated today, as the newest is yesterday, so tapping today must empty
            // the list.
            var empty = Regex.Match(screen, $@"#(\d+) {DateTime.Today.Day}\b").Groups[1].Value;
            phone.Do($"tap {empty}");
            phone.WaitFor(s => !s.Contains("puntata"));
            Assert.Equal(2, Regex.Matches(Phone.Log, "POST /graphql").Count);

            // With the server gone, tapping a day must still leave the app running.
            server.Dispose();
            phone.Do($"tap {day}");
            Thread.Sleep(1000);
            Assert.True(phone.Screen.IsRunning);
        }
    }
}
