// Stand-in for the Forms Android platform (Xamarin.Forms.Platform.Android): Forms.Init gives Forms
// what a phone's platform gives it, and FormsAppCompatActivity runs the app's lifecycle and shows
// Application.MainPage, sending Appearing and Disappearing as pages are shown and left.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Launcher;
using Android.OS;
using Xamarin.Forms.Internals;
using Log = Android.Launcher.Log;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>True while an animation runs, so the screen waits for it to end.</summary>
        internal static bool Animating { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
        }

        sealed class PhoneResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>A 1080 x 1920 phone at 420 dpi.</summary>
        sealed class PhoneDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
            public override double ScalingFactor => 2.625;
        }

        /// <summary>Runs Forms' animations off the main thread's clock, about sixty frames a second.</summary>
        sealed class PhoneTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                Animating = true;
                timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
                Animating = false;
            }
        }

        sealed class PhonePlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrent;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here. Forms on Android reads the device's night-mode setting, so a dark
            /// theme is never reported by this stub.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new PhoneTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>The named sizes of Forms on Android, in device-independent units.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await http.GetAsync(uri, cancellationToken);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken) : null;
            }

            /// <summary>
            /// Throws, while Forms on Android returns the app's isolated storage store.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on this device");

            /// <summary>
            /// Only logs. Forms on Android starts an activity with a view intent for the address,
            /// so no browser or other app opens here.
            /// </summary>
            public void OpenUriAction(Uri uri) => Log.Write($"ActivityManager: START Intent {{ act=android.intent.action.VIEW dat={uri} }}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() => Log.Write("Forms: QuitApplication");

            /// <summary>Nothing is drawn, so native views take no room.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        Page shown;
        bool paused;
        readonly Dictionary<Page, Page> leaving = new Dictionary<Page, Page>();

        internal Page MainPage => shown;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            if (application.MainPage != null)
                Show(application.MainPage);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (!paused)
                application?.SendStart();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                paused = false;
                application?.SendResume();
            }
        }

        protected internal override void OnPause()
        {
            paused = true;
            application?.SendSleep();
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            if (shown != null && shown.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        void Show(Page page)
        {
            shown?.SendDisappearing();
            shown = page;
            Watch(page);
            page?.SendAppearing();
        }

        /// <summary>
        /// As the phone's TabbedPage and CarouselPage do: the page left disappears and the page
        /// shown appears, while the multi-page itself is on screen.
        /// </summary>
        void Watch(Page page)
        {
            if (!(page is IPageContainer<Page>) || leaving.ContainsKey(page))
                return;
            leaving[page] = null;
            page.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == "CurrentPage")
                    leaving[page] = ((IPageContainer<Page>)page).CurrentPage;
            };
            page.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "CurrentPage")
                    return;
                var now = ((IPageContainer<Page>)page).CurrentPage;
                if (now != null)
                    Watch(now);
                if (!OnScreen(page) || leaving[page] == now)
                    return;
                leaving[page]?.SendDisappearing();
                now?.SendAppearing();
            };
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                Watch(child);
        }

        bool OnScreen(Page page)
        {
            for (var p = shown; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
                if (p == page)
                    return true;
            return false;
        }
    }
}
