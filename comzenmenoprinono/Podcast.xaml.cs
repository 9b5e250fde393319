/*
 * Loads the podcast feed from the configured URL and wraps each entry in an OfflineFeedItem. It
 * binds that list to stackLayout, loading on first appearance and again on pull-to-refresh, and
 * swallows load failures. Tap handlers take the OfflineFeedItem from the tapped view's
 * BindingContext and give it the row's Image and progress views. They then ask it to play,
 * download, cancel, delete, rewind, fast-forward or stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CodeHollow.FeedReader;
using com.zenmeno.prinono.Model;
using Plugin.StoreReview;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace com.zenmeno.prinono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Podcast : CarouselPage
    {
        public List<FeedItem> FeedItems { get; set; }
        /// <summary>
        /// Set while a pull-to-refresh load runs, so a second Refreshing event returns at once
        /// instead of starting an overlapping load.
        /// </summary>
        private volatile bool IsRefreshing;

        public Podcast()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
                textViewSettingsTitle.Margin = new Thickness(0, 50, 0, 0);
            IconImageSource = "podcast.png";
            
            // Added after InitializeComponent, so the archive page follows any pages the XAML
            // declares.
            Children.Add(new ArchivioPodcast());
        }


        private async Task LoadItems()
        {
            var feed = await FeedReader.ReadAsync(Runtime.Instance.Settings.FeedUrl);
            var feedItems = feed.Items.ToList();
            // If ReadAsync throws, this line is never reached and FeedItems keeps its previous
            // value, which is null on both the first-load and refresh paths.
            FeedItems = new List<FeedItem>();
            foreach (var f_item in feedItems)
                FeedItems.Add(new OfflineFeedItem(f_item));
            BindableLayout.SetItemsSource(stackLayout, FeedItems);
        }

        protected override async void OnAppearing()
        {

            // Null means the feed was never loaded or the last load failed, so the next appearance
            // retries it.
            if (FeedItems == null)
            {
                try
                {
                    await LoadItems();
                }
                catch (Exception)
                {
                }
                // Reached whether the load succeeded or threw, so the spinner never stays on after
                // a failure.
                progressFetch.IsRunning = false;
                progressFetch.IsVisible = false;
            }

            base.OnAppearing();

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back button, so it never navigates away from this page.
            return true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var main_frame = (Frame)sender;
            var item = main_frame.BindingContext as OfflineFeedItem;
            await main_frame.ScaleTo(0.9, 100);
            await main_frame.ScaleTo(1, 100);
            // Assumes the frame's content is a FlexLayout with an Image child; the first Image
            // found is handed to the item.
            var img = (Image)((FlexLayout)main_frame.Content).Children.Where(i => i is Image).FirstOrDefault();
            item.Image = img;
            try
            {
                item.Perform();

            }
            catch (Exception)
            {
                // If Perform throws, the item is stopped rather than left half-started.
                item.Stop();
            }
        }
        private async void TapGestureRecognizer_Tapped_Download(object sender, EventArgs e)
        {
            var main_frame = (Frame)sender;
            var item = main_frame.BindingContext as OfflineFeedItem;

            await main_frame.ScaleTo(0.9, 100);
            await main_frame.ScaleTo(1, 100);
            var selectedImage = (Image)((FlexLayout)main_frame.Content).Children.Where(i => i is Image).FirstOrDefault();
            selectedImage.IsVisible = false;
            var selectedProgress = (CircularProgressBar)((FlexLayout)main_frame.Content).Children.Where(i => i is CircularProgressBar).FirstOrDefault();
            selectedProgress.IsVisible = true;
            item.Image = selectedImage;
            item.Progress = selectedProgress;
            // Three cases: an offline item is deleted; a tap during a download cancels it;
            // otherwise the download is awaited and the item's StateImage is shown.
            if (!item.IsOffline)
            {
                if (item.IsDownloading)
                {
                    item.CancelDownload();
                    selectedImage.IsVisible = true;
                    selectedProgress.IsVisible = false;
                    selectedImage.Source = "download.png";

                    return;
                }
                await item.Download();
                selectedImage.IsVisible = true;
                selectedProgress.IsVisible = false;
                selectedImage.Source = item.StateImage;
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
        /// Rewind, forward and stop are tapped on the Image itself, whose BindingContext is the
        /// row's item.
        /// </summary>
        private void TapGestureRecognizer_Tapped_Rewind(object sender, EventArgs e)
        {
            var image = (Image)sender;
            var item = image.BindingContext as OfflineFeedItem;
            item.Rewind();
        }
        private void TapGestureRecognizer_Tapped_Forward(object sender, EventArgs e)
        {
            var image = (Image)sender;
            var item = image.BindingContext as OfflineFeedItem;
            item.FastForward();
        }
        private void TapGestureRecognizer_Tapped_Stop(object sender, EventArgs e)
        {
            var image = (Image)sender;
            var item = image.BindingContext as OfflineFeedItem;
            item.Stop();
        }

        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            if (IsRefreshing)
                return;
            FeedItems = null;
            // Clearing the items source empties the list on screen while the reload runs.
            BindableLayout.SetItemsSource(stackLayout, FeedItems);
            IsRefreshing = true;
            try
            {
                await LoadItems();
            }
            catch (Exception)
            {
            }
            // Reset even when loading failed, so the RefreshView's spinner always stops.
            IsRefreshing = false;
            refreshView.IsRefreshing = false;
        }
    }
}
