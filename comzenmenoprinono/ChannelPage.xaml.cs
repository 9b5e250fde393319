/*
 * Shows audio items in a flex layout and lets the user play, share and favorite them. When it
 * appears, the page lists either the ten items with the highest Id (news mode) or the items whose
 * Group matches, and clears the remembered selection. A tap highlights the item, remembers its
 * frame and data, and plays its audio; the share button works only after such a tap. Dragging an
 * item stores it under the key "item", and dropping it adds it to the favorites and saves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.zenmeno.prinono.Markups;
using com.zenmeno.prinono.Model;
using com.zenmeno.prinono.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.zenmeno.prinono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChannelPage : ContentPage
    {
        public ChannelPage()
        {
            this.InitializeComponent();
        }

        public string Image { get; set; }

        public string Group { get; set; }

        Frame LastPressedFrame { get; set; }

        AppData LastAppData { get; set; }

        public bool IsNewsChannel { get; set; }


        public List<AppData> AudioItems { get; set; }

        protected override void OnAppearing()
        {
            if (this.IsNewsChannel) {
                // Ordering by Id descending picks the ten highest Ids, so fewer than ten items
                // simply yields all of them.
                var top10 = Runtime.Instance.AppData.OrderByDescending(x => x.Id).Take(10).ToList();
                AudioItems = new List<AppData>(top10);
                BindableLayout.SetItemsSource(flexLayout, this.AudioItems);
            }else {
                var list = Runtime.Instance.AppData.Where(e => e.Group == this.Group);
                AudioItems = new List<AppData>(list);
                BindableLayout.SetItemsSource(flexLayout, this.AudioItems);
            }


            // Resetting here makes the share handler ignore taps until an item is tapped again
            // after the page reappears.
            LastAppData = null;
            LastPressedFrame = null;

            share_img.Source = "share.png";

            base.OnAppearing();

        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var main_frame = sender as Frame;
            // Only the first Frame child gets the yellow border; the break stops the loop there.
            foreach (var item in (main_frame.Content as StackLayout).Children)
            {
                if (item is Frame)
                {
                    (item as Frame).BorderColor = Color.Yellow;
                    // Comparing with the new frame keeps a repeat tap on the same item from
                    // turning its own border gray.
                    if (LastPressedFrame != null && LastPressedFrame != item)
                    {
                        LastPressedFrame.BorderColor = Color.Gray;
                    }
                    LastPressedFrame = item as Frame;
                    this.share_img.Source = "share_activated.png";
                    break;
                }
            }

            LastAppData = main_frame.BindingContext as AppData;

            await main_frame.ScaleTo(1.1, 100);

            await main_frame.ScaleTo(1, 100);

            try { DependencyService.Get<IAudio>().PlayAudioFile(LastAppData.AudioFile); } catch (Exception xx) { }
        }

        async void TapGestureRecognizer_TappedShare(object sender, EventArgs e)
        {
            // Both values are set together by the item tap handler, so either being null means
            // nothing is selected yet.
            if (LastPressedFrame == null || LastAppData == null) {
                return;
            }

            var main_frame = sender as Frame;

            await main_frame.ScaleTo(1.1, 100);

            await main_frame.ScaleTo(1, 100);

            try { DependencyService.Get<IShareService>().ShareAudio(LastAppData.AudioFile); } catch (Exception ex) { }

        }


        async void DropGestureRecognizer_Drop(object sender, DropEventArgs e)
        {
            // Look for an audio item in the drop data
            KeyValuePair<string, object> item = e.Data.Properties.FirstOrDefault();

            AppData data_item = item.Value as AppData;

            if (data_item==null) {
                return;
            }

            // Duplicates are detected by Title, so a second item with the same title is not added.
            if (Runtime.Instance.Favorites.Count(i => i.Title == data_item.Title) == 0) {
                Runtime.Instance.Favorites.Add(data_item);    
            }

            // Let the operating system know the drop has been handled
            e.Handled = true;

            var gesture = (DropGestureRecognizer)sender;

            await (gesture.Parent as Frame).ScaleTo(1.1, 100);

            try { DependencyService.Get<IAudio>().PlayAudioFile("app/favadd.mp3"); } catch (Exception ex) { }

            await (gesture.Parent as Frame).ScaleTo(1, 100);

            try { Runtime.Instance.SaveFavorites(); } catch (Exception ex) { }

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave this page.
            return true;
        }
        async void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
        {
            AppData obj = ((BindableObject)sender).BindingContext as AppData;

            e.Data.Properties["item"] = obj;
        }

    }
}
