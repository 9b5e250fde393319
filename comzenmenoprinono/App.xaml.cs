/*
 * Loads saved app data, asks the platform service to block sleep mode and shows the tabbed main
 * page. Then it counts starts and requests a store review once the count reaches five.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Plugin.StoreReview;
namespace com.zenmeno.prinono
{
    public partial class App : Application
    {
        private TabbedPage mainPage;
        public App()
        {
            InitializeComponent();
        }

        protected override async void OnStart()
        {
            Model.Runtime.Instance.LoadAppData();
            DependencyService.Get<Model.ISleepModeHandler>().BlockSleepMode(true);
            mainPage = new MainTabbedPage();
            MainPage = mainPage;
            // Resetting a count at int.MaxValue to 5 keeps the next increment from overflowing
            // while staying above the review threshold.
            if (Model.Runtime.Instance.Settings.Usage == int.MaxValue)
            {
                Model.Runtime.Instance.Settings.Usage = 5;
            }
            Model.Runtime.Instance.Settings.Usage = Model.Runtime.Instance.Settings.Usage + 1;
            if (Model.Runtime.Instance.Settings.Usage >= 5)
            {
                try
                {
                    // Failed review requests are swallowed so startup goes on.
                    await CrossStoreReview.Current.RequestReview(false);
                }
                catch (Exception)
                {

                }
            }
        }

        protected override void OnSleep()
        {
        }

        protected override async void OnResume()
        {
            // Resume checks the count without raising it.
            if (Model.Runtime.Instance.Settings.Usage >= 5)
            {
                try
                {
                    await CrossStoreReview.Current.RequestReview(false);
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
