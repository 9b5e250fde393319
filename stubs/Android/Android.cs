// Stand-in for the phone: the Mono.Android members the Android head calls. There is no device
// here; what the phone did is done by these classes, and the device log is stdout.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Launcher;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        internal bool Finished { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// Only logs and sets Finished. On Android, finishing also takes the activity through
        /// onPause, onStop and onDestroy, and this method calls none of them.
        /// </summary>
        public void Finish()
        {
            Log.Write($"ActivityManager: {GetType().Name} finished");
            Finished = true;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // No one to ask: the manifest's permissions are granted, the others denied.
            var results = permissions.Select(CheckSelfPermission).ToArray();
            Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public string PackageName => Launcher.Launcher.PackageName;

        public PackageManager PackageManager { get; } = new PackageManager();

        public AssetManager Assets { get; } = new AssetManager();

        /// <summary>
        /// Answers from Launcher.Permissions, while Android reports what the user has granted on
        /// the device.
        /// </summary>
        public Permission CheckSelfPermission(string permission)
        {
            return Launcher.Launcher.Permissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>
        /// Only logs the intent. On Android the system starts the activity that handles it, and
        /// throws ActivityNotFoundException when none does; that exception never comes from here.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            Log.Write($"ActivityManager: START {intent}");
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ResetTaskIfNeeded = 0x200000,
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly string action;
        readonly Net.Uri data;
        ActivityFlags flags;

        public Intent(string action, Net.Uri uri)
        {
            this.action = action;
            data = uri;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            this.flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            this.flags |= flags;
            return this;
        }

        public override string ToString() => $"Intent {{ act={action} dat={data} flg=0x{(int)flags:x} }}";
    }

    public class ActivityNotFoundException : Exception
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
    }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>The device has this app and no other package: no store, no browser.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Launcher.Launcher.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>Reads the app's Assets/ folder, copied next to the built app.</summary>
    public class AssetManager
    {
        internal static string PathOf(string fileName) => Path.Combine(AppContext.BaseDirectory, "Assets", fileName);

        public Stream Open(string fileName)
        {
            return File.OpenRead(PathOf(fileName));
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = PathOf(fileName);
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path, fileName), 0, new FileInfo(path).Length);
        }
    }

    public class AssetFileDescriptor
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long startOffset, long length)
        {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long StartOffset { get; }
        public long Length { get; }

        /// <summary>The stand-in's descriptor only names the asset's file and holds nothing open.</summary>
        public void Close()
        {
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>The ids in Resource are the ones aapt gave; there is no library to renumber.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        /// <summary>
        /// Also writes the change to the log, which Android's Window does not do.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
            Log.Write($"WindowManager: {flags} set");
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
            Log.Write($"WindowManager: {flags} cleared");
        }
    }
}

namespace Java.IO
{
    public class FileDescriptor
    {
        internal FileDescriptor(string path, string name)
        {
            Path = path;
            Name = name;
        }

        internal string Path { get; }
        internal string Name { get; }
    }
}
