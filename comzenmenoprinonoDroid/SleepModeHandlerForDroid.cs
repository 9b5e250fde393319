/*
 * Keeps the Android screen awake or lets it sleep again, on request from shared Xamarin.Forms code
 * that resolves this class through the Dependency registration.
 */
using Android.App;
using Android.Views;
using Xamarin.Forms;
using com.zenmeno.prinono.Droid;
using com.zenmeno.prinono.Model;
using Xamarin.Essentials;

[assembly: Dependency(typeof(SleepModeHandlerForDroid))]
namespace com.zenmeno.prinono.Droid
{
    public class SleepModeHandlerForDroid : ISleepModeHandler
    {
        #region ISleepModeHandler implementation
        public void BlockSleepMode(bool blockSleepMode)
        {
            // Window flags must be changed on the UI thread, so the call returns before the flag
            // is actually applied.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The window comes from whichever activity is current when the queued action runs.
                var mainActivity = (MainActivity)Platform.CurrentActivity;
                if (blockSleepMode)
                {
                    mainActivity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
                }
                else
                {
                    mainActivity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
                }
            });
        }
        #endregion
    }
}
