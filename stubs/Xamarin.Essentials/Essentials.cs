// Stand-in for Xamarin.Essentials on the phone: the members the app calls, done by the Android
// stand-in (its main thread, its data folder and its log). The real package's netstandard build
// throws off a phone.
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Launcher;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    /// <summary>Kept in the app's data folder, as Android keeps its shared preferences.</summary>
    public static class Preferences
    {
        public static int Get(string key, int defaultValue) => int.TryParse(PreferenceFile.Get(key), out var value) ? value : defaultValue;

        public static string Get(string key, string defaultValue) => PreferenceFile.Get(key) ?? defaultValue;

        public static void Set(string key, int value) => PreferenceFile.Set(key, value.ToString());

        public static void Set(string key, string value) => PreferenceFile.Set(key, value);
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Looper.MainLooper.IsCurrent)
                action();
            else
                Looper.MainLooper.Post(action);
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
        public Rectangle PresentationSourceBounds { get; set; }
    }

    /// <summary>The share sheet: it logs title, file and size; the file must exist.</summary>
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            var file = new FileInfo(request.File.FullPath);
            if (!file.Exists)
                throw new FileNotFoundException("nothing to share", file.FullName);
            Log.Write($"Share: \"{request.Title}\" {file.FullName} ({file.Length} bytes)");
            return Task.CompletedTask;
        }
    }

    public sealed class DevicePlatform
    {
        public static DevicePlatform Android { get; } = new DevicePlatform();
        public static DevicePlatform iOS { get; } = new DevicePlatform();
    }

    public sealed class DeviceIdiom
    {
        public static DeviceIdiom Phone { get; } = new DeviceIdiom();
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom();
    }

    /// <summary>An Android phone.</summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }
}
