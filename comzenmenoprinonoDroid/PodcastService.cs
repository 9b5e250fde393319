/*
 * Supplies a MediaPlayer wrapper for one file name or path, controlled through IPlayer. Play
 * resets the player, sets the source and prepares it. The Prepared handler then raises OnReady,
 * starts playback and clears IsPaused. Each seek pauses first, and the SeekComplete handler
 * resumes, so a completed seek ends up playing. Stop rewinds and resets the player, so only Play
 * can start it again. OnComplete is raised when a track finishes.
 */
using System;
using Android.Media;
using com.zenmeno.prinono.Model;
using Android.App;
using Android.Content.Res;

[assembly: Xamarin.Forms.Dependency(typeof(com.zenmeno.prinono.Droid.PodcastService))]
namespace com.zenmeno.prinono.Droid
{
    public class PodcastService : IPodcast
    {
        public PodcastService()
        {
        }

        public IPlayer GetPlayer(string fileName)
        {
            return new Player(fileName);
        }

        internal class Player : IPlayer
        {

            MediaPlayer podcastPlayer;
            string fileName;
            public Player(string fileName)
            {
                podcastPlayer = new MediaPlayer();
                this.fileName = fileName;

                // Every seek ends in Resume through this handler, including seeks that began while
                // paused.
                podcastPlayer.SeekComplete += PodcastPlayer_SeekComplete;
                podcastPlayer.Completion += PodcastPlayer_Completion;

                podcastPlayer.Prepared += (o, s) =>
                {
                    OnReady?.Invoke(this, new EventArgs());
                    podcastPlayer.Start();
                    IsPaused = false;
                };
            }

            private void PodcastPlayer_Completion(object sender, EventArgs e)
            {
                OnComplete?.Invoke(this, new EventArgs());
            }

            private void PodcastPlayer_SeekComplete(object sender, EventArgs e)
            {
                Resume();
            }

            public event EventHandler OnReady;
            public event EventHandler OnComplete;

            public TimeSpan TrackDuration
            {
                get
                {
                    try
                    {
                        // Duration is reported in milliseconds. Any exception from the player
                        // yields zero instead of propagating.
                        return TimeSpan.FromMilliseconds(podcastPlayer.Duration);
                    }
                    catch (Exception)
                    {
                        return TimeSpan.Zero;
                    }
                }
            }

            public double CurrentTime => podcastPlayer.CurrentPosition / 1000;

            public bool IsPlaying => podcastPlayer.IsPlaying;

            /// <summary>
            /// Changed by Pause, Resume and the Prepared handler. Completion and Stop leave the
            /// last value in place.
            /// </summary>
            public bool IsPaused { get; private set; }

            public void Play()
            {
                // Reset returns the player to idle, so SetDataSource is allowed even after an
                // earlier play or Stop.
                podcastPlayer.Reset();

                podcastPlayer.SetDataSource(fileName);
                // This call blocks until the source is ready, and playback then starts in the
                // Prepared handler set up in the constructor.
                podcastPlayer.Prepare();

            }

            public void Pause()
            {
                podcastPlayer.Pause();
                IsPaused = true;
            }

            public void Resume()
            {
                podcastPlayer.Start();
                IsPaused = false;
            }

            public void SeekForward(int millisdelta)
            {
                // Pausing first means playback resumes only once SeekComplete fires.
                Pause();
                var position = podcastPlayer.CurrentPosition + millisdelta;
                // ClosestSync lands on the nearest sync frame, so the final position may differ
                // from position.
                podcastPlayer.SeekTo(position, MediaPlayerSeekMode.ClosestSync);
            }

            public void SeekBack(int millisdelta)
            {
                Pause();
                var position = podcastPlayer.CurrentPosition - millisdelta;
                // For example, at 20000 ms a 5000 ms step back requests 15000, and Resume runs
                // after the seek lands.
                podcastPlayer.SeekTo(position, MediaPlayerSeekMode.ClosestSync);
            }

            public void Stop()
            {
                podcastPlayer.Stop();
                podcastPlayer.SeekTo(0);
                // After Reset the source is cleared, so playback restarts only through Play, which
                // sets it again.
                podcastPlayer.Reset();
            }
        }
    }
}
