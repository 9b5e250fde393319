/*
 * Shows the saved favourites in a bindable flex layout. Tapping an item plays its clip, and the
 * share button shares the last tapped item's audio. Dragging an item onto a drop target removes it
 * from Runtime.Instance.Favorites, saves the list and reloads the layout. Tapping records the
 * highlighted inner frame and its AppData, and sharing needs both. OnAppearing reloads the list
 * and clears both each time the page shows.
 */
using com.zenmeno.prinono.Model;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace com.zenmeno.prinono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesPage : ContentPage
    {
        public List<AppData> AudioItems { get; set; }
        Frame LastPressedFrame { get; set; }
        AppData LastAppData { get; set; }

        public FavoritesPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Load();

            LastAppData = null;
            LastPressedFrame = null;

            share_img.Source = "share.png";

            base.OnAppearing();
        }
		public void Load()
		{
            var items = Runtime.Instance.Favorites;
            // The favourites are copied into a new list, so later changes to Favorites only show
            // after Load runs again.
            AudioItems = new List<AppData>(items);
            BindableLayout.SetItemsSource(flexLayout, AudioItems);
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Frame main_frame = (Frame)sender;

            // Only the first Frame child is highlighted, because the loop breaks after it.
            foreach (var child in (main_frame.Content as StackLayout).Children)
            {
                if (child is Frame)
                {
                    (child as Frame).BorderColor = Color.Yellow;
                    if(LastPressedFrame != null)
                    {
                        // The previous frame is only greyed when it differs, so tapping the same
                        // item twice keeps it yellow.
                        if (LastPressedFrame != child)
                        {
                            LastPressedFrame.BorderColor = Color.Gray;
                        }
                    }
                    LastPressedFrame = (Frame)child;
                    share_img.Source = "share_activated.png";
                    break;
                }
            }

            LastAppData = main_frame.BindingContext as AppData;

            await main_frame.ScaleTo(1.1, 100);
            await main_frame.ScaleTo(1.0, 100);

            try
            {
                // Playback errors are ignored, so a clip that fails to play leaves the selection
                // in place.
                DependencyService.Get<IAudio>().PlayAudioFile(LastAppData.AudioFile);
            }
            catch (Exception)
            {
            }
        }

        private async void TapGestureRecognizer_TappedShare(object sender, EventArgs e)
        {
            // Nothing is shared until an item has been tapped since the page last appeared.
            if (LastPressedFrame == null)
                return;
            if (LastAppData == null)
                return;

            Frame main_frame = (Frame)sender;
            await main_frame.ScaleTo(1.1, 100);
            await main_frame.ScaleTo(1.0, 100);

            try
            {
                DependencyService.Get<IShareService>().ShareAudio(LastAppData.AudioFile);
            }
            catch (Exception)
            {
            }
        }

        private async void DropGestureRecognizer_Drop(object sender, DropEventArgs e)
        {
            // Only the first drag property is read, and any payload that is not AppData is
            // ignored.
            var item = e.Data.Properties.FirstOrDefault();

            AppData recv = item.Value as AppData;
            if (recv == null)
                return;

            Runtime.Instance.Favorites.Remove(recv);
            e.Handled = true;
            
            var recog = (DropGestureRecognizer)sender;
            var frame = recog.Parent as Frame;

            await frame.ScaleTo(1.1, 100);                      
            try
            {
                DependencyService.Get<IAudio>().PlayAudioFile("app/favrem.mp3");
            }
            catch (Exception)
            {
            }
            await frame.ScaleTo(1.0, 100);

            try
            {
                Runtime.Instance.SaveFavorites();
            }
            catch (Exception)
            {
                // Not saved: the favourite stays, as in the file.
                Runtime.Instance.Favorites.Add(recv);
            }

            // Rebinding removes the dropped item from the view, or keeps it when the save failed.
            Load();

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so it does not leave this page.
            return true;
        }

        void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
        {
            var recog = (DragGestureRecognizer)sender;
            AppData recv = recog.BindingContext as AppData;
            // The drop handler reads this AppData as the first drag property.
            e.Data.Properties["item"] = recv;
        }
    }
}
