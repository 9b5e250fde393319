/*
 * Lazily created singleton holding app data from embedded JSON, favorites stored as JSON in a
 * Library folder next to the documents folder, embedded live HTML and settings. It also writes
 * downloaded podcast bytes to disk. LoadAppData must run before AppData, Favorites or LiveHtml are
 * read, because they stay null until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using CodeHollow.FeedReader;

namespace com.zenmeno.prinono.Model
{
    public class Runtime
    {
        static Runtime _instance;

        /// <summary>
        /// Created on first access and kept for the life of the process.
        /// </summary>
        public static Runtime Instance => _instance ?? (_instance = new Runtime());

        public List<AppData> AppData { get; private set; }
        public List<AppData> Favorites { get; private set; }
        public string LiveHtml { get; private set; }
        public Settings Settings { get; private set; } = new Settings();

        public void LoadAppData()
        {
            var assembly = typeof(AppData).GetTypeInfo().Assembly;
            // Reads the embedded data.json from the assembly that defines AppData.
            Stream stream = assembly.GetManifestResourceStream("com.zenmeno.prinono.Resources.data.json");
            string data = "";
            using (var reader = new StreamReader(stream))
            {
                data = reader.ReadToEnd();
            }

            AppData = JsonConvert.DeserializeObject<List<AppData>>(data);

            // Any failure while reading favorites is swallowed. Favorites then keeps its previous
            // value, null on first load, and LiveHtml still loads.
            try
            {
                ReadFavorites();
            }
            catch (Exception e)
            {
            }

            using(var reader = new StreamReader(assembly.GetManifestResourceStream("com.zenmeno.prinono.Resources.live.html")))
            {
                LiveHtml = reader.ReadToEnd();
            }
        }

        public void SaveFavorites()
        {
            // MyDocuments/../Library points to a Library folder beside Documents, created when
            // absent. ReadFavorites builds the same path.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var path = Path.Combine(folder, "prinono_favorites.json");
            // Serialize
            var serialized = JsonConvert.SerializeObject(Favorites);

            // Write to disk
            File.WriteAllText(path, serialized);
        }

        /// <summary>
        /// Writes to the path from StringEx.GetOfflineFileName, replacing any existing file.
        /// OfflineFeedItem.Download passes the downloaded bytes.
        /// </summary>
        public void SavePodcast(FeedItem item, byte[] bytes)
        {
            File.WriteAllBytes(StringEx.GetOfflineFileName(item), bytes);
        }

        public void ReadFavorites()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var path = Path.Combine(folder, "prinono_favorites.json");
            // When no favorites file exists yet, Favorites starts as an empty list rather than
            // null.
            if (File.Exists(path))
            {
                // Read from disk
                var raw = File.ReadAllText(path);

                // Deserialize
                Favorites = JsonConvert.DeserializeObject<List<AppData>>(raw);
            }
            else
            {
                Favorites = new List<AppData>();
            }
        }
    }
}
