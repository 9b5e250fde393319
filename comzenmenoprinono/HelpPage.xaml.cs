/*
 * Shows a help screen that is left only by a right swipe on its scroll view, which pops the page,
 * while the hardware back button is ignored.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.zenmeno.prinono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            InitializeComponent();

            // The scroll element is created by InitializeComponent, so it must be subscribed to
            // after that call.
            scroll.SwipeRight += Scroll_SwipeRight; 

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page stays open.
            return true;
        }

        private async void Scroll_SwipeRight(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
