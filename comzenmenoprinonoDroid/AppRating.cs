/*
 * Opens this app's store listing so the user can rate it. It first checks that the store package
 * is installed, then opens a market-scheme view intent for the app's package. If no activity can
 * handle that intent, it opens the web listing instead.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using com.zenmeno.prinono.Model;

[assembly: Xamarin.Forms.Dependency(typeof(com.zenmeno.prinono.Droid.AppRating))]
namespace com.zenmeno.prinono.Droid
{
    public class AppRating : IAppRating
    {
        public void RateApp()
        {
            Context context = Application.Context;
            string url = $"market://details?id=" + context?.PackageName;
            try
            {
                // If the store package is absent this throws NameNotFoundException, so nothing is
                // launched and only the message is logged.
                context.PackageManager.GetPackageInfo("com.android.vending", PackageInfoFlags.Activities);
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                // NewTask is needed because an application context, not an activity, starts the
                // activity.
                intent.SetFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
            catch (PackageManager.NameNotFoundException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (ActivityNotFoundException)
            {
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.zenmeno.prinono");
                var intent = new Intent(Intent.ActionView, uri);
                intent.AddFlags(ActivityFlags.ResetTaskIfNeeded | ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
        }
    }
}
