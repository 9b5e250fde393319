/*
 * Shows an Italian-localised calendar page that lists archived podcast episodes for a tapped day
 * and wires per-episode play, download, seek and stop gestures. The page registers itself as the
 * calendar's DayTappedCommand, so a day tap runs Execute. Execute posts a GraphQL episodeArchive
 * query for that day's 24-hour window and rebinds the stack layout to the resulting
 * OfflineFeedItem list. Tap handlers read the OfflineFeedItem from the tapped view's
 * BindingContext and pass it the Image or progress bar it should update. CurrentItem holds the
 * listed item so it can be stopped before the next day's results replace it.
 */
namespace com.zenmeno.prinono
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using CodeHollow.FeedReader;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Plugin.Calendar.Controls;
    using System.Windows.Input;
    using com.zenmeno.prinono.Resources;
    using com.zenmeno.prinono.Model;
    using com.zenmeno.prinono.UI;
    using com.zenmeno.prinono.Markups;

    /// <summary>
    /// Archivio podcast page view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArchivioPodcast : ContentPage, ICommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ArchivioPodcast()
        {
            // InitializeComponent must run first because it creates the calendar, progressFetch
            // and stackLayout fields used in the rest of the constructor and handlers.
            this.InitializeComponent();
            Style dayLabelStyle = new Style(typeof(Label))
            {
                Setters = { new Setter() { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold }, new Setter() { Property = Button.FontSizeProperty, Value = 20 } }
            };
            // Only Android gets the it-IT culture; other platforms keep the calendar's default
            // culture.
            if (Device.RuntimePlatform == Device.Android) {
                this.calendar.Culture = new System.Globalization.CultureInfo("it-IT");
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                // iOS alone gets a 50-unit top margin.
                this.calendar.Margin = new Thickness(0, 50, 0, 0);
            }

            this.calendar.ShowYearPicker = false;
            this.calendar.FooterSectionVisible = false;
            // Opens the calendar on today's day, month and year.
            this.calendar.Day = DateTime.Now.Day;
            this.calendar.Month = DateTime.Now.Month;
            this.calendar.Year = DateTime.Now.Year;
            this.calendar.DaysTitleColor = Color.White;
            this.calendar.DeselectedDayTextColor = Color.White;
            this.calendar.SelectedDayTextColor = Color.Cyan;
            this.calendar.SelectedTodayTextColor = Color.Green;
            this.calendar.TodayFillColor = Color.Blue;
            this.calendar.TodayTextColor = Color.Yellow;
            this.calendar.MonthLabelColor = Color.White;
            this.calendar.DaysTitleHeight = 30;
            this.calendar.DayViewCornerRadius = 3;
            this.calendar.DayViewSize = 30;
            this.calendar.DaysLabelStyle = dayLabelStyle;
            // The page is its own command, so a day tap calls Execute with the tapped DateTime as
            // the parameter.
            this.calendar.DayTappedCommand = this;
            this.FeedItems = new List<FeedItem>();
        }

        /// <summary>
        /// Disable back button
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page is not popped.
            return true;
        }

        /// <summary>
        /// On page appering
        /// </summary>
        protected override async void OnAppearing()
        {
            // Hides the fetch spinner each time the page appears.
            this.progressFetch.IsVisible = false;
            this.progressFetch.IsRunning = false;
            base.OnAppearing();
        }

        /// <summary>
        /// Start playing if click on player
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The gesture is attached to a Frame whose BindingContext is the OfflineFeedItem; a
            // different sender type makes the cast throw.
            Frame main_frame = (Frame)sender;
            OfflineFeedItem item = main_frame.BindingContext as OfflineFeedItem;

            // Shrinks the frame to 90% over 100 ms and then restores it, as tap feedback.
            await main_frame.ScaleTo(0.9, 100);
            await main_frame.ScaleTo(1, 100);

            // Takes the first Image inside the frame's FlexLayout and hands it to the item before
            // playback.
            Image image = (Image)(main_frame.Content as FlexLayout).Children.Where(i => i is Image).FirstOrDefault();
            item.Image = image;

            try
            {
                // If Perform throws, the item is stopped instead.
                item.Perform();
            }
            catch (Exception)
            {
                item.Stop();
            }
        }

        /// <summary>
        /// Start download
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TapGestureRecognizer_Tapped_Download(object sender, EventArgs e)
        {
            Frame main_frame = (Frame)sender;
            OfflineFeedItem item = main_frame.BindingContext as OfflineFeedItem;

            await main_frame.ScaleTo(0.9, 100);
            await main_frame.ScaleTo(1, 100);

            // The download icon is hidden and the first CircularProgressBar in the same FlexLayout
            // is shown while the action runs; both are given to the item.
            Image selectedImage = (Image)(main_frame.Content as FlexLayout).Children.Where(i => i is Image).FirstOrDefault();
            selectedImage.IsVisible = false;
            Xamarin.Forms.Controls.CircularProgressBar selectedProgress = (Xamarin.Forms.Controls.CircularProgressBar)(main_frame.Content as FlexLayout).Children.Where(i => i is Xamarin.Forms.Controls.CircularProgressBar).FirstOrDefault();
            selectedProgress.IsVisible = true;
            item.Image = selectedImage;
            item.Progress = selectedProgress;

            // Three outcomes: an offline copy is deleted; a running download is cancelled;
            // otherwise a download starts and is awaited. Each ends with the icon visible and the
            // progress bar hidden.
            if (!item.IsOffline)
            {
                if (item.IsDownloading)
                {
                    item.CancelDownload();
                    selectedImage.IsVisible = true;
                    selectedProgress.IsVisible = false;
                    selectedImage.Source = "download.png";
                }
                else
                {
                    await item.Download();
                    selectedImage.IsVisible = true;
                    selectedProgress.IsVisible = false;
                    // After a finished download the icon comes from the item's StateImage rather
                    // than the fixed download.png.
                    selectedImage.Source = item.StateImage;
                }
            }
            else
            {
                item.DeleteOffline();
                selectedImage.IsVisible = true;
                selectedProgress.IsVisible = false;
                selectedImage.Source = "download.png";
            }
        }

        /// <summary>
        /// Tap on rewind button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TapGestureRecognizer_Tapped_Rewind(object sender, EventArgs e)
        {
            // Unlike the play and download handlers, these gestures sit on the Image itself, whose
            // BindingContext is the item.
            Image image = (Image)sender;
            OfflineFeedItem item = image.BindingContext as OfflineFeedItem;

            item.Rewind();
        }

        /// <summary>
        /// Tap on forward button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TapGestureRecognizer_Tapped_Forward(object sender, EventArgs e)
        {
            Image image = (Image)sender;
            OfflineFeedItem item = image.BindingContext as OfflineFeedItem;

            item.FastForward();
        }

        /// <summary>
        /// Stop playing item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TapGestureRecognizer_Tapped_Stop(object sender, EventArgs e)
        {
            Image image = (Image)sender;
            OfflineFeedItem item = image.BindingContext as OfflineFeedItem;

            item.Stop();
        }

        /// <summary>
        /// FeedItems list
        /// </summary>
        public List<FeedItem> FeedItems { get; set; }

        /// <summary>
        /// Keep selected feeditem
        /// </summary>
        OfflineFeedItem CurrentItem { get; set; }

        /// <summary>
        /// Change day
        /// </summary>
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Always true, so day taps are never disabled; CanExecuteChanged is not raised anywhere on
        /// this page.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            DateTime selectedDateTime = (DateTime)parameter;
            // Converts the tapped date to UTC and counts seconds since 1970-01-01. Example: a
            // value that becomes 1970-01-02 00:00 UTC gives 86400, and the next line gives 172800.
            Int32 selectedDateInSeconds = (Int32)(selectedDateTime.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            Int32 selectedDateNextInSeconds = selectedDateInSeconds + 24 * 60 * 60;
            ArchivePodcastQuery arch = new ArchivePodcastQuery();
            arch.variables = new Variables();
            arch.variables.from = selectedDateInSeconds.ToString();
            arch.variables.to = selectedDateNextInSeconds.ToString();
            arch.variables.skip = 0;
            // Requests at most 12 episodes from offset 0, with summaries of size 100, for program
            // prinono.
            arch.variables.limit = 12;
            arch.variables.summarysize = 100;
            arch.variables.programId = "prinono";
            arch.operationName = "episodeArchive";
            arch.query = "query episodeArchive($limit: Int!, $skip: Int!, $programId: String, $from: String!, $to: String) {\n  episodeArchive(limit: $limit, skip: $skip, programId: $programId, from: $from, to: $to) {\nuuid\ndate\nsummary\ndownloadLink\nslug\ntitle\nmultimediaSrc\n}}\"";
            // FeedItems is replaced before the request, but the layout is only rebound on success,
            // so after a failure the previous day's list stays on screen.
            this.FeedItems = new List<FeedItem>();

            try
            {
                using HttpClient client = new HttpClient();
                StringContent dataToSend = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(arch), Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await client.PostAsync(Runtime.Instance.Settings.ArchiveUrl, dataToSend);

                if (response.IsSuccessStatusCode)
                {
                    // Reads the body by blocking on Result, even though the method is async.
                    var str = response.Content.ReadAsStringAsync().Result;
                    if (str != null)
                    {
                        ArchivePodcastResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<ArchivePodcastResult>(str);
                        if (result != null && result.data != null)
                        {
                            // Stops the previous day's item so its playback does not go on after
                            // the list is replaced.
                            if (CurrentItem != null)
                            {
                                CurrentItem.Stop();
                            }
                            foreach (var item in result.data?.episodeArchive)
                            {
                                CurrentItem = new OfflineFeedItem(item);
                                this.FeedItems.Add(CurrentItem);
                                // The break leaves the loop after the first episode, so at most
                                // one item is listed and CurrentItem is that item.
                                break;
                            }
                            // Rebinding the layout to the new list makes the UI show the new
                            // items.
                            BindableLayout.SetItemsSource(this.stackLayout, this.FeedItems);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Runs after both success and swallowed exceptions, so the spinner is always hidden
            // when the fetch ends.
            this.progressFetch.IsVisible = false;
            this.progressFetch.IsRunning = false;
        }
    }
}
