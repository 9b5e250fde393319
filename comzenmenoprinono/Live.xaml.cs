/*
 * Shows the app's live HTML in a web view only while this page is visible, and swaps in a
 * near-empty document when it disappears; the hardware back button is swallowed.
 */
using System.Collections.Generic;
using CodeHollow.FeedReader;
using com.zenmeno.prinono.Model;
using com.zenmeno.prinono.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.zenmeno.prinono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Live : CarouselPage
    {

        HtmlWebViewSource liveSource;
        HtmlWebViewSource emptySource;
        public List<FeedItem> LiveItems { get; set; }

        public Live()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
            {
                textViewSettingsTitle.Margin = new Thickness(0, 50, 0, 0);
            }
            this.IconImageSource = "live.png";
            // The live HTML is read once here, so later changes to Runtime.Instance.LiveHtml only
            // show up on a new page instance.
            liveSource = new HtmlWebViewSource
            {
                Html = Runtime.Instance.LiveHtml
            };
            emptySource = new HtmlWebViewSource
            {
                Html = @"<html\>"
            };
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }

        protected override async void OnAppearing()
        {
            webview.Source = liveSource;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Replacing the source unloads the live content while hidden; OnAppearing loads it
            // again from liveSource.
            webview.Source = emptySource;
            base.OnDisappearing();
        }
    }
}
