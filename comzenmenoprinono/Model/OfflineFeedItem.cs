/*
 * Wraps a feed episode as a bindable item that can download its audio for offline use and play it
 * through a player obtained from IPodcast. State drives Perform and the image names. Play creates
 * the player on first use, choosing the saved file when offline and the link otherwise, and starts
 * a one-second timer that pushes CurrentTime, EndTime and PlayPercentageProgress to bindings.
 * Download saves the bytes through Runtime and reports progress on the Progress and Image
 * controls, which callers must assign beforehand. PropertyChanged is raised for the time strings
 * and some derived properties, but not for State.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Timers;
using CodeHollow.FeedReader;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace com.zenmeno.prinono.Model
{
    public class OfflineFeedItem : FeedItem, INotifyPropertyChanged
    {
        string _endtime;
        /// <summary>
        /// The timer thread writes this and bindings read it; volatile keeps each read current.
        /// </summary>
        volatile string _currentTime;
        /// <summary>
        /// Image and Progress are view controls that the item updates directly, and they are
        /// assigned from outside.
        /// </summary>
        public Image Image { get; set; }
        public CircularProgressBar Progress { get; set; }
        /// <summary>
        /// player stays null until the first Play; before that, Pause, Resume, FastForward and
        /// Rewind return without doing anything.
        /// </summary>
        IPlayer player { get; set; }
        IPodcast service { get; set; }
        /// <summary>
        /// Holds the WebClient of the latest Download, which CancelDownload uses.
        /// </summary>
        WebClient client { get; set; }
        /// <summary>
        /// One timer per item. Play attaches its Elapsed handler only while player is still null.
        /// </summary>
        Timer timer = new Timer();

        /// <summary>
        /// Resolves IPodcast through DependencyService and zeroes both time strings. The timer tick
        /// relies on EndTime being zero to fill it in once.
        /// </summary>
        public OfflineFeedItem()
        {
            service = DependencyService.Get<IPodcast>();

            EndTime = "00:00:00";
            CurrentTime = "00:00:00";
        }

        /// <summary>
        /// Builds an item from an archive entry, copying the id, summary and title.
        /// </summary>
        public OfflineFeedItem(EpisodeArchive ep) : this()
        {
            Id = ep.uuid;
            Description = ep.summary;
            Title = ep.title;
            // The archive entry holds only a relative download path, which is appended to the
            // audio base URL of the settings.
            Link = Runtime.Instance.Settings.AudioUrl + ep.downloadLink;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the show name is replaced in titles. The longer two-word phrase goes
                // first, so it becomes one replacement word and its leading article is not kept.
                Title = Title.Replace("La Zanzara", "Puntata").Replace("Zanzara", "Puntata");

                Description = Description?.Replace("La Zanzara", "Puntata").Replace("Zanzara", "Puntata");
            }
        }

        /// <summary>
        /// Copies a parsed feed item field by field and applies the same iOS renaming to title and
        /// description.
        /// </summary>
        public OfflineFeedItem(FeedItem item) : this()
        {
            Description = item.Description;
            Title = item.Title;

            if (Device.RuntimePlatform == Device.iOS)
            {
                Title = Title.Replace("La Zanzara", "Puntata").Replace("Zanzara", "Puntata");
                Description = Description?.Replace("La Zanzara", "Puntata").Replace("Zanzara", "Puntata");
            }
            
            Author = item.Author;
            Categories = item.Categories;
            Content = item.Content;
            Id = item.Id;
            PublishingDate = item.PublishingDate;
            PublishingDateString = item.PublishingDateString;
            SpecificItem = item.SpecificItem;
            Link = item.Link;
        }

        /// <summary>
        /// StringEx derives FileName and IsOffline from this item on every read.
        /// </summary>
        public string FileName
        {
            get
            {
                return StringEx.GetOfflineFileName(this);
            }
        }

        public bool IsOffline
        {
            get
            {
                return StringEx.IsOffline(this);
            }
        }

        public bool IsPlaying
        {
            get
            {
                return State == PodcastState.Playing;
            }
        }

        public bool IsDownloading
        {
            get
            {
                return State == PodcastState.Downloading;
            }
        }

        public PodcastState State { get; set; }

        /// <summary>
        /// Fraction of the track played. For example, 90 s of a 360 s track gives 0.25. It returns
        /// 0 without a player or while the duration is not yet positive.
        /// </summary>
        public double PlayPercentageProgress
        {
            get
            {
                if (player == null)
                    return 0;

                if (player.TrackDuration.TotalSeconds <= 0)
                    return 0;

                return player.CurrentTime / player.TrackDuration.TotalSeconds;
            }
        }

        /// <summary>
        /// EndTime and CurrentTime hold hh:mm:ss strings and raise PropertyChanged on every set,
        /// even when the value is unchanged.
        /// </summary>
        public string EndTime
        {
            get
            {
                return _endtime;
            }
            set
            {
                _endtime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EndTime)));
            }
        }

        public string CurrentTime
        {
            get
            {
                return _currentTime;
            }
            set
            {
                _currentTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentTime)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only acts if a download was ever started. It sets Idle and notifies IsOffline and
        /// StateImage; the cancelled task then ends in one of Download's catches, which also sets
        /// Idle.
        /// </summary>
        public void CancelDownload()
        {
            if (client != null)
            {
                client.CancelAsync();

                State = PodcastState.Idle;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOffline"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StateImage"));
            }
        }

        public async System.Threading.Tasks.Task Download()
        {
            // Each call creates a new client and replaces the previous one, so CancelDownload
            // reaches only the latest.
            client = new WebClient();

            var uri = new Uri(Link);

            // The progress handler is attached before the request starts, so the first reports
            // reach the UI.
            client.DownloadProgressChanged += Client_DownloadProgressChanged;
            try
            {
                State = PodcastState.Downloading;
                var bytes = await client.DownloadDataTaskAsync(uri);
                // Bytes are written only once the whole response has arrived, so a failed or
                // cancelled download writes nothing.
                Runtime.Instance.SavePodcast(this, bytes);

                State = PodcastState.Idle;
            }
            catch(System.Threading.Tasks.TaskCanceledException ex)
            {
                // Errors are not rethrown; the item simply returns to Idle.
                State = PodcastState.Idle;
            }
            catch(Exception ex)
            {
                State = PodcastState.Idle;
            }
            finally
            {
                // IsOffline is announced on every outcome so bindings recheck whether the file now
                // exists.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOffline"));
            }
        }

        /// <summary>
        /// Progress events may arrive off the UI thread, so control updates are posted to the main
        /// thread. At 100 percent the progress ring is hidden and the play image shown.
        /// </summary>
        void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(()=>
            {
                Progress.Progress = e.ProgressPercentage;
            });

            if(e.ProgressPercentage == 100)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Progress.IsVisible = false;
                    Image.IsVisible = true;
                    Image.Source = "play.png";
                });
            }
        }


        /// <summary>
        /// Toggles playback by State: Idle or Downloading starts Play, Playing pauses, Paused
        /// resumes.
        /// </summary>
        public void Perform()
        {
            switch (State)
            {
                case PodcastState.Idle:
                case PodcastState.Downloading:
                    Play();
                    break;
                case PodcastState.Playing:
                    Pause();
                    break;
                case PodcastState.Paused:
                    Resume();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Image name for the play button: pause while playing, play when idle or paused, empty
        /// while downloading.
        /// </summary>
        public string PlayStateImage
        {
            get
            {
                if (IsPlaying)
                    return "pause.png";

                switch (State)
                {
                    case PodcastState.Idle:
                        return "play.png";
                    case PodcastState.Playing:
                        return "pause.png";
                    case PodcastState.Paused:
                        return "play.png";
                    case PodcastState.Downloading:
                        return "";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Offline items show a trash image for deletion, others a download image.
        /// </summary>
        public string StateImage
        {
            get
            {
                if (IsOffline)
                    return "trash.png";

                return "download.png";
            }
        }

        /// <summary>
        /// Every call restarts the timer. The Elapsed handler and player events are attached only
        /// on the first call, while player is null, so repeated plays add no duplicate handlers.
        /// </summary>
        public void Play()
        {
            State = PodcastState.Playing;

            timer.Interval = 1000;
            // The tick and the player's handlers are added once, with the player.
            if (player == null)
                timer.Elapsed += (s, e) =>
                {
                    // Each tick formats the player's seconds as hh:mm:ss; for example, 3725 gives
                    // 01:02:05.
                    CurrentTime = TimeSpan.FromSeconds(player.CurrentTime).ToString(@"hh\:mm\:ss");

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PlayPercentageProgress)));

                    // EndTime still at its initial 00:00:00 means no duration has been shown yet,
                    // so the tick takes it from the player.
                    if (EndTime == "00:00:00" && player != null)
                    {
                        EndTime = player.TrackDuration.ToString(@"hh\:mm\:ss");
                    }
                };
            timer.Start();

            if (player == null)
            {
                // An offline item plays its saved file; otherwise the remote link is used.
                if (IsOffline)
                    player = service.GetPlayer(FileName);
                else
                    player = service.GetPlayer(Link);

                // Completion calls Stop, returning the item to Idle with the play image.
                player.OnComplete += (o, s) =>
                {
                    Stop();
                };

                player.OnReady += (o, s) => {
                    EndTime = player.TrackDuration.ToString(@"hh\:mm\:ss");
                };
            }

            // Image must already be assigned here; it is set directly, not through a binding.
            Image.Source = "pause.png";

            player.Play();
        }

        /// <summary>
        /// Pausing disables the timer so CurrentTime stops advancing while the player is paused.
        /// </summary>
        public void Pause()
        {
            if (player == null)
                return;

            State = PodcastState.Paused;
            timer.Enabled = false;
            Image.Source = "play.png";
            player.Pause();
        }

        /// <summary>
        /// Re-enables the timer after the player resumes, so ticks read the resumed position.
        /// </summary>
        public void Resume()
        {
            if (player == null)
                return;

            State = PodcastState.Playing;
            Image.Source = "pause.png";
            player.Resume();
            timer.Enabled = true;
        }

        /// <summary>
        /// Shows the current time, then seeks forward by 5000 with the timer off so no tick
        /// overlaps the seek.
        /// </summary>
        public void FastForward()
        {
            if (player == null)
                return;

            timer.Enabled = false;
            CurrentTime = TimeSpan.FromSeconds(player.CurrentTime).ToString(@"hh\:mm\:ss");
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PlayPercentageProgress)));
            player.SeekForward(5000);
            timer.Enabled = true;
        }

        /// <summary>
        /// Mirrors FastForward, seeking back by 5000.
        /// </summary>
        public void Rewind()
        {
            if (player == null)
                return;

            timer.Enabled = false;
            CurrentTime = TimeSpan.FromSeconds(player.CurrentTime).ToString(@"hh\:mm\:ss");
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PlayPercentageProgress)));
            player.SeekBack(5000);
            timer.Enabled = true;
        }

        /// <summary>
        /// The player instance is kept, so a later Play reuses it without attaching handlers again.
        /// Only a playing or paused player is stopped, after its final position is shown.
        /// </summary>
        public void Stop()
        {
            if (timer != null)
                timer.Stop();

            if (player != null)
            {
                CurrentTime = TimeSpan.FromSeconds(player.CurrentTime).ToString(@"hh\:mm\:ss");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PlayPercentageProgress)));
                
                if(player.IsPlaying || player.IsPaused)
                    player.Stop();
            }

            if (Image != null)
            {
                Image.Source = "play.png";
            }

            State = PodcastState.Idle;
        }

        /// <summary>
        /// Deletes the saved audio file if it exists and announces IsOffline so bindings update.
        /// </summary>
        public void DeleteOffline()
        {
            var file = StringEx.GetOfflineFileName(this);

            if (System.IO.File.Exists(file))
            {
                System.IO.File.Delete(file);

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOffline"));
            }
        }
    }
}
