// Stand-in for the broadcaster's servers, out of reach here: one small program on 127.0.0.1 with its
// own catalogue of episodes, serving the RSS feed the Podcast tab reads (/feed.xml), the archive
// endpoint ArchivioPodcast posts to (/graphql) and the MP3 files (/audio/NAME.mp3).
// dotnet run --project stubs/podcast-server -- [--port N]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PodcastServer
{
    public record Episode(string Title, DateTime Date, string Summary, int Seconds)
    {
        public string File => $"puntata-{Date:yyyyMMdd}.mp3";
        public string Uuid => $"ep-{Date:yyyyMMdd}";
        public long UnixTime => new DateTimeOffset(Date).ToUnixTimeSeconds();
    }

    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        /// <summary>Four episodes of the days before the server's start, each with its own length.</summary>
        public Episode[] Catalogue { get; }

        public string BaseUrl { get; }

        public Server(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var today = DateTime.UtcNow.Date;
            Catalogue = new[]
            {
                new Episode("Prima puntata", today.AddDays(-1).AddHours(8), "La puntata di ieri.", 5),
                new Episode("Seconda puntata", today.AddDays(-2).AddHours(8), "La puntata di due giorni fa.", 20),
                new Episode("Terza puntata", today.AddDays(-4).AddHours(8), "La puntata di quattro giorni fa.", 45),
                new Episode("Quarta puntata", today.AddDays(-8).AddHours(8), "La puntata di otto giorni fa.", 60),
            };
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The launcher's --set options that point the app at this server.</summary>
        public string[] AppSettings => new[]
        {
            $"FeedUrl={BaseUrl}feed.xml",
            $"ArchiveUrl={BaseUrl}graphql",
            $"AudioUrl={BaseUrl}audio/",
        };

        public void Dispose() => listener.Close();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        async Task Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.Url.AbsolutePath;
            Console.WriteLine($"podcast-server: {request.HttpMethod} {path}");
            try
            {
                if (request.HttpMethod == "GET" && path == "/feed.xml")
                    await Send(response, "application/rss+xml", Encoding.UTF8.GetBytes(Feed()));
                else if (request.HttpMethod == "POST" && path == "/graphql")
                {
                    using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                    var answer = Archive(await reader.ReadToEndAsync());
                    if (answer == null)
                        response.StatusCode = 400;
                    else
                        await Send(response, "application/json", Encoding.UTF8.GetBytes(answer));
                }
                else if (request.HttpMethod == "GET" && path.StartsWith("/audio/")
                    && Catalogue.FirstOrDefault(e => "/audio/" + e.File == path) is Episode episode)
                    await Send(response, "audio/mpeg", SilentMp3(episode.Seconds), slowly: true);
                else
                    response.StatusCode = 404;
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException)
            {
                // The app went away mid-answer, as a cancelled download does.
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        string Feed()
        {
            var items = Catalogue.OrderByDescending(e => e.Date).Select(e => new XElement("item",
                new XElement("title", e.Title),
                new XElement("description", e.Summary),
                new XElement("pubDate", e.Date.ToString("r", CultureInfo.InvariantCulture)),
                new XElement("guid", e.Uuid),
                new XElement("link", $"{BaseUrl}audio/{e.File}")));
            return new XDocument(new XElement("rss", new XAttribute("version", "2.0"),
                new XElement("channel", new XElement("title", "Podcast"), new XElement("link", BaseUrl), items))).ToString();
        }

        /// <summary>
        /// The episodeArchive query: the episodes dated from variables.from up to variables.to
        /// (Unix seconds), newest first, after skip and at most limit of them. Null for a bad request.
        /// </summary>
        string Archive(string body)
        {
            JsonNode variables;
            long from, to;
            try
            {
                // Only the variables are read: the query text is ignored and the answer always
                // carries every episodeArchive field, whereas a GraphQL server answers just the
                // fields its query selects.
                variables = JsonNode.Parse(body)?["variables"];
                if (variables == null || !long.TryParse((string)variables["from"], out from))
                    return null;
                if (!long.TryParse((string)variables["to"], out to))
                    to = long.MaxValue;
            }
            catch (JsonException)
            {
                return null;
            }
            var skip = (int?)variables["skip"] ?? 0;
            var limit = (int?)variables["limit"] ?? int.MaxValue;
            var found = Catalogue.Where(e => e.UnixTime >= from && e.UnixTime < to).OrderByDescending(e => e.Date).Skip(skip).Take(limit)
                .Select(e => new
                {
                    uuid = e.Uuid,
                    date = e.Date.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                    summary = e.Summary,
                    downloadLink = e.File,
                    slug = e.File.Replace(".mp3", ""),
                    title = e.Title,
                    multimediaSrc = $"{BaseUrl}audio/{e.File}",
                });
            return JsonSerializer.Serialize(new { data = new { episodeArchive = found } });
        }

        /// <summary>MPEG-1 Layer III, 32 kbit/s, 32 kHz mono: silent frames of 144 bytes, 36 ms each.</summary>
        public static byte[] SilentMp3(int seconds)
        {
            var frame = new byte[144];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x18; frame[3] = 0xC0;
            var frames = (int)Math.Round(seconds * 32000 / 1152.0);
            var mp3 = new byte[frames * frame.Length];
            for (int i = 0; i < frames; i++)
                frame.CopyTo(mp3, i * frame.Length);
            return mp3;
        }

        /// <summary>Audio goes out in twenty parts over about two seconds, as on a phone's network.</summary>
        static async Task Send(HttpListenerResponse response, string type, byte[] body, bool slowly = false)
        {
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            var part = slowly ? (body.Length + 19) / 20 : body.Length;
            for (int at = 0; at < body.Length; at += part)
            {
                await response.OutputStream.WriteAsync(body, at, Math.Min(part, body.Length - at));
                if (slowly)
                {
                    await response.OutputStream.FlushAsync();
                    await Task.Delay(100);
                }
            }
        }

        public static void Main(string[] args)
        {
            int port = 8024;
            if (args.Length == 2 && args[0] == "--port" && int.TryParse(args[1], out var given))
                port = given;
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("usage: podcast-server [--port N]");
                Environment.Exit(2);
            }
            using var server = new Server(port);
            Console.WriteLine($"podcast-server: listening on {server.BaseUrl}");
            Console.WriteLine("start the app with: " + string.Join(" ", server.AppSettings.Select(s => "--set " + s)));
            new ManualResetEvent(false).WaitOne();
        }
    }
}
