// Stand-in for the phone's screen and touch. It prints the page shown as text: tab titles with the
// current one marked, then labels, images as [name] (or [name missing] where no drawable has it),
// frame borders as {colour}, a WebView's content as text, progress and busy indicators; each element
// with a tap, drag or drop recognizer gets a number #N. It takes the commands a person would give:
// tab N, page N, tap N|TEXT, drag N M, refresh, back, sleep, resume, show, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Launcher
{
    public sealed class Screen
    {
        readonly Looper looper;
        readonly Activity activity;
        List<View> numbered = new List<View>();
        bool quit;

        static readonly Dictionary<Color, string> colourNames = typeof(Color)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(Color))
            .GroupBy(f => (Color)f.GetValue(null))
            .ToDictionary(g => g.Key, g => g.First().Name.ToLowerInvariant());

        internal Screen(Looper looper, Activity activity)
        {
            this.looper = looper;
            this.activity = activity;
        }

        public bool Crashed => looper.Crash != null;

        public bool IsRunning => !quit && !Crashed && !activity.Finished;

        /// <summary>Carries out one command and returns the screen as it then stands.</summary>
        public string Do(string command)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var arg = string.Join(" ", words.Skip(1));
            if (!IsRunning)
                throw new ArgumentException("the app is not running");
            switch (words[0])
            {
                case "show":
                    break;
                case "tab":
                    var tabs = looper.Call(Tabs);
                    Act(() => Select(tabs, arg));
                    break;
                case "page":
                    var carousel = looper.Call(Carousel);
                    Act(() => Select(carousel, arg));
                    break;
                case "tap":
                    var tapped = Find(arg);
                    Act(() => Tap(tapped));
                    break;
                case "drag" when words.Length == 3:
                    var from = Find(words[1]);
                    var to = Find(words[2]);
                    Act(() => Drag(from, to));
                    break;
                case "refresh":
                    Act(() => Refresh());
                    break;
                case "back":
                    Act(() => activity.OnBackPressed());
                    break;
                case "sleep":
                    Act(() => { activity.OnPause(); activity.OnStop(); });
                    break;
                case "resume":
                    Act(() => { activity.OnRestart(); activity.OnStart(); activity.OnResume(); });
                    break;
                case "quit":
                    Act(() => { activity.OnPause(); activity.OnStop(); activity.OnDestroy(); });
                    Settle();
                    quit = true;
                    looper.Quit();
                    looper.Join();
                    return "(the app has ended)";
                default:
                    throw new ArgumentException($"unknown command: {command} (tab N, page N, tap N|TEXT, drag N M, refresh, back, sleep, resume, show, quit)");
            }
            Settle();
            return Show();
        }

        /// <summary>The screen as text; the numbers it gives are the ones tap and drag take.</summary>
        public string Show()
        {
            if (Crashed)
                return "(the app has stopped)";
            if (activity.Finished)
                return "(the app has ended)";
            return looper.Call(() =>
            {
                var text = new Text();
                Page(Shown, text);
                numbered = text.Numbered;
                return text.ToString();
            });
        }

        /// <summary>Waits until the main thread has had nothing to do for a moment.</summary>
        public void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            int quiet = 0;
            while (quiet < 3 && DateTime.UtcNow < end && looper.Crash == null)
            {
                Thread.Sleep(50);
                quiet = looper.IsIdle && !Forms.Animating ? quiet + 1 : 0;
            }
        }

        void Act(Action action)
        {
            looper.Post(action);
        }

        View Find(string which)
        {
            if (numbered.Count == 0)
                Show();
            if (int.TryParse(which, out var n))
            {
                if (n < 1 || n > numbered.Count)
                    throw new ArgumentException($"no element #{which} on the screen");
                return numbered[n - 1];
            }
            foreach (var line in Show().Split('\n'))
            {
                var at = line.IndexOf(which, StringComparison.Ordinal);
                var number = Regex.Matches(line, @"#(\d+) ").LastOrDefault(m => m.Index < at);
                if (at >= 0 && number != null)
                    return numbered[int.Parse(number.Groups[1].Value) - 1];
            }
            throw new ArgumentException($"nothing on the screen to tap reads '{which}'");
        }

        Page Shown => ((FormsAppCompatActivity)activity).MainPage;

        TabbedPage Tabs() => Shown as TabbedPage ?? throw new ArgumentException("no tabs on this screen");

        CarouselPage Carousel()
        {
            for (Page p = Shown; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
                if (p is CarouselPage carousel)
                    return carousel;
            throw new ArgumentException("no pages to swipe on this screen");
        }

        static void Select<T>(MultiPage<T> pages, string which) where T : Page
        {
            if (!int.TryParse(which, out var n) || n < 1 || n > pages.Children.Count)
            {
                Log.Write($"Screen: no {which} among {pages.Children.Count}");
                return;
            }
            pages.CurrentPage = pages.Children[n - 1];
        }

        static void Tap(View view)
        {
            // One tap command fires every tap recognizer whatever its NumberOfTapsRequired, where
            // the Android renderer fires only those whose count the taps match.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        static void Drag(View from, View to)
        {
            var drag = from.GestureRecognizers.OfType<DragGestureRecognizer>().FirstOrDefault();
            var drop = to.GestureRecognizers.OfType<DropGestureRecognizer>().FirstOrDefault();
            if (drag == null || drop == null)
            {
                Log.Write("Screen: nothing to drag there, or nowhere to drop");
                return;
            }
            var starting = drag.SendDragStarting(from);
            if (starting.Cancel)
                return;
            // The DragEventArgs handed to DragOver are not kept, so the drop goes ahead even if a
            // handler sets AcceptedOperation to None, which on a device refuses the drop.
            drop.SendDragOver(new DragEventArgs(starting.Data));
            drop.SendDrop(new DropEventArgs(starting.Data.View));
            drag.SendDropCompleted(new DropCompletedEventArgs());
        }

        void Refresh()
        {
            var refresh = Descendants(Shown).OfType<RefreshView>().FirstOrDefault(r => r.IsVisible);
            if (refresh == null)
                Log.Write("Screen: nothing to refresh here");
            else
                refresh.IsRefreshing = true;
        }

        /// <summary>The views of the page shown, following each multi-page's current page.</summary>
        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null)
                yield break;
            yield return element;
            IEnumerable<Element> children = element is IPageContainer<Page> container
                ? new Element[] { container.CurrentPage }
                : ((IElementController)element).LogicalChildren;
            foreach (var child in children)
                foreach (var descendant in Descendants(child))
                    yield return descendant;
        }

        static void Page(Page page, Text text)
        {
            switch (page)
            {
                case null:
                    text.Add("(blank screen)");
                    break;
                case TabbedPage tabs:
                    text.Add("| " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"*{c.Title}*" : c.Title)) + " |");
                    text.NewLine();
                    Page(tabs.CurrentPage, text);
                    break;
                case CarouselPage carousel:
                    if (carousel.Children.Count > 1)
                    {
                        text.Add($"< page {carousel.Children.IndexOf(carousel.CurrentPage) + 1} of {carousel.Children.Count} >");
                        text.NewLine();
                    }
                    Page(carousel.CurrentPage, text);
                    break;
                case ContentPage content:
                    View(content.Content, text, false);
                    break;
            }
        }

        static void View(View view, Text text, bool inline)
        {
            if (view == null || !view.IsVisible)
                return;
            if (view.GestureRecognizers.Any(g => g is TapGestureRecognizer || g is DragGestureRecognizer || g is DropGestureRecognizer))
            {
                if (!inline)
                    text.NewLine();
                text.Number(view);
                inline = true;
            }
            switch (view)
            {
                case Label label:
                    text.Add(label.FormattedText?.ToString() ?? label.Text);
                    break;
                case Image image:
                    text.Add(ImageName(image.Source));
                    break;
                case Frame frame:
                    if (frame.BorderColor != Color.Default && frame.BorderColor != Color.Transparent)
                        text.Add("{" + (colourNames.TryGetValue(frame.BorderColor, out var name) ? name : frame.BorderColor.ToHex()) + "}");
                    View(frame.Content, text, inline);
                    break;
                case RefreshView refresh:
                    if (refresh.IsRefreshing)
                        text.Add("(refreshing)");
                    View(refresh.Content, text, inline);
                    break;
                case ScrollView scroll:
                    View(scroll.Content, text, inline);
                    break;
                case ContentView content:
                    View(content.Content, text, inline);
                    break;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                        text.Add(HtmlText(html.Html));
                    else if (web.Source is UrlWebViewSource url)
                        text.Add(url.Url);
                    break;
                case ProgressBar bar:
                    var filled = (int)Math.Round(Math.Clamp(bar.Progress, 0, 1) * 10);
                    text.Add($"[{new string('=', filled)}{new string('-', 10 - filled)}]");
                    break;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        text.Add("(busy)");
                    break;
                case Button button:
                    text.Add(button.Text);
                    break;
                case Layout<View> layout:
                    var across = layout is StackLayout stack && stack.Orientation == StackOrientation.Horizontal
                        || layout is FlexLayout flex && flex.Direction == FlexDirection.Row && flex.Wrap == FlexWrap.NoWrap;
                    foreach (var child in layout.Children)
                    {
                        if (!(across || inline))
                            text.NewLine();
                        View(child, text, across || inline);
                    }
                    if (!inline)
                        text.NewLine();
                    break;
            }
        }

        static string ImageName(ImageSource source)
        {
            if (!(source is FileImageSource file) || string.IsNullOrEmpty(file.File))
                return null;
            var drawable = Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", file.File);
            return File.Exists(drawable) ? $"[{file.File}]" : $"[{file.File} missing]";
        }

        static string HtmlText(string html)
        {
            if (html == null)
                return null;
            html = Regex.Replace(html, @"<(head|script|style)[\s\S]*?</\1>", " ", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<[^>]*>", " ");
            return Regex.Replace(System.Net.WebUtility.HtmlDecode(html), @"\s+", " ").Trim();
        }

        sealed class Text
        {
            readonly StringBuilder done = new StringBuilder();
            readonly List<string> line = new List<string>();

            public List<View> Numbered { get; } = new List<View>();

            public void Add(string token)
            {
                if (!string.IsNullOrWhiteSpace(token))
                    line.Add(token.Trim());
            }

            public void Number(View view)
            {
                Numbered.Add(view);
                line.Add("#" + Numbered.Count);
            }

            public void NewLine()
            {
                if (line.Count > 0)
                    done.AppendLine(string.Join(" ", line));
                line.Clear();
            }

            public override string ToString()
            {
                NewLine();
                return done.ToString().TrimEnd();
            }
        }
    }
}
