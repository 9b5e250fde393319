// Stand-in for what Android does to start an app: it gives the app a data folder and points HOME at
// its files/ (so Personal, MyDocuments and ../Library land inside it), reads the package name from
// the manifest, writes the preferences given with --set, creates the activity marked MainLauncher
// and runs its lifecycle. Then it reads the screen's commands from stdin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using Android.App;
using Android.OS;

namespace Android.Launcher
{
    public static class Log
    {
        public static void Write(string line) => Console.WriteLine(line);
    }

    public static class Launcher
    {
        public static string PackageName { get; private set; }
        public static string DataFolder { get; private set; }
        internal static string[] Permissions { get; private set; } = new string[0];

        static readonly string UserHome = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        static readonly string Usage = "options: --data FOLDER (the app's data folder), --set KEY=VALUE (a preference, before start)";

        /// <summary>Starts the app of the given assembly and hands stdin's commands to its screen.</summary>
        public static int Run(Assembly app, string[] args)
        {
            string data = null;
            var settings = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else if (args[i] == "--set" && i + 1 < args.Length && args[i + 1].Contains('='))
                    settings.Add(args[++i]);
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }
            var screen = Start(app, data, settings.ToArray());
            Console.WriteLine(screen.Show());
            string line;
            while (screen.IsRunning && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                try
                {
                    Console.WriteLine(screen.Do(line.Trim()));
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            if (screen.IsRunning)
                screen.Do("quit");
            return screen.Crashed ? 1 : 0;
        }

        /// <summary>
        /// Starts the app: data folder (default under the user's home), HOME, manifest, preferences
        /// (KEY=VALUE), then MainLauncher's OnCreate, OnStart and OnResume on the main thread.
        /// </summary>
        public static Screen Start(Assembly app, string dataFolder, params string[] settings)
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
            XNamespace android = "http://schemas.android.com/apk/res/android";
            PackageName = (string)manifest.Root.Attribute("package");
            Permissions = manifest.Root.Elements("uses-permission").Select(p => (string)p.Attribute(android + "name")).ToArray();

            DataFolder = Path.GetFullPath(dataFolder ?? Path.Combine(UserHome, ".android-data", PackageName));
            var files = Directory.CreateDirectory(Path.Combine(DataFolder, "files")).FullName;
            Environment.SetEnvironmentVariable("HOME", files);
            // Personal and MyDocuments are the XDG documents folder here: files/, as on Android.
            var config = Directory.CreateDirectory(Path.Combine(files, ".config")).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), $"XDG_DOCUMENTS_DIR=\"{files}\"\n");

            foreach (var setting in settings)
            {
                var split = setting.IndexOf('=');
                PreferenceFile.Set(setting.Substring(0, split), setting.Substring(split + 1));
            }

            var activityType = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var looper = new Looper();
            var activity = looper.Call(() =>
            {
                Application.Context = new Application();
                return (Activity)Activator.CreateInstance(activityType);
            });
            looper.Post(() =>
            {
                Log.Write($"ActivityManager: Start proc {PackageName}, activity {activityType.Name}");
                activity.OnCreate(null);
                activity.OnStart();
                activity.OnResume();
            });
            var screen = new Screen(looper, activity);
            screen.Settle();
            return screen;
        }
    }

    /// <summary>The app's preferences, kept in its data folder under shared_prefs/.</summary>
    public static class PreferenceFile
    {
        static readonly object guard = new object();

        static string PathOf => Path.Combine(Launcher.DataFolder, "shared_prefs", Launcher.PackageName + ".json");

        public static string Get(string key)
        {
            lock (guard)
                return Read().TryGetValue(key, out var value) ? value : null;
        }

        public static void Set(string key, string value)
        {
            lock (guard)
            {
                var all = Read();
                all[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(PathOf));
                File.WriteAllText(PathOf, JsonSerializer.Serialize(all));
            }
        }

        static Dictionary<string, string> Read()
        {
            return File.Exists(PathOf)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PathOf))
                : new Dictionary<string, string>();
        }
    }
}
