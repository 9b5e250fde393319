/*
 * Tests drive the soundboard app through the Phone harness: text commands such as "show", "tap",
 * "tab", "page", "drag", "sleep", "resume" and "back" return the screen as text. Assertions then
 * read the static Phone.Log and the files the app writes under phone.Data, such as the
 * shared-preferences JSON and the Library folder. Persistence is checked by building a second
 * Phone on the same data folder. The assertions expect the log to start empty for each new Phone
 * and to grow while that Phone runs.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class SoundboardTests
    {
        /// <summary>
        /// Reads the app's shared-preferences JSON from the phone's data folder, so tests can check
        /// stored values such as the Usage counter.
        /// </summary>
        static string Prefs(Phone phone) => File.ReadAllText(Path.Combine(phone.Data, "shared_prefs", "com.zenmeno.prinono.json"));

        [Fact]
        public void StartShowsTheTabsKeepsTheScreenOnAndAsksForAReviewFromTheFifthStart()
        {
            // One data folder serves all five starts, so Usage carries over. Each Phone is
            // disposed at the end of its loop pass.
            var data = Phone.NewFolder();
            for (int start = 1; start <= 5; start++)
            {
                using var phone = new Phone(data);
                Assert.StartsWith("| *Home* | Preferiti | Podcast | Live |", phone.Do("show"));
                Assert.Contains("KeepScreenOn set", Phone.Log);
                Assert.Contains($"\"Usage\":\"{start}\"", Prefs(phone));
                // A review is expected on the fifth start only, never on starts one to four.
                Assert.Equal(start == 5, Phone.Log.Contains("StoreReview: review requested"));
                // On the fourth start a sleep and resume must still not ask for a review.
                if (start == 4)
                {
                    phone.Do("sleep");
                    phone.Do("resume");
                    Assert.DoesNotContain("StoreReview", Phone.Log);
                }
                if (start == 5)
                {
                    phone.Do("sleep");
                    phone.Do("resume");
                    // On the fifth start the resume asks again. Splitting on the message gives one
                    // more piece than there are matches, so 2 means two requests.
                    Assert.Equal(2, Phone.Log.Split("StoreReview: review requested").Length - 1);
                }
            }
        }

        [Fact]
        public void UsageAtItsLargestStartsAgainAtFive()
        {
            // The counter is seeded at int.MaxValue. The test expects 6 to be stored after this
            // start rather than an overflowed value, and a review to be requested.
            using var phone = new Phone(null, $"Usage={int.MaxValue}");
            Assert.Contains("\"Usage\":\"6\"", Prefs(phone));
            Assert.Contains("StoreReview: review requested", Phone.Log);
        }

        [Fact]
        public void HomeListsNewEntriesTheGroupsWithVariLastAndTheCredits()
        {
            using var phone = new Phone();
            // List entries are the lines starting with "#"; the home screen is expected to have
            // exactly six.
            var rows = phone.Do("show").Split('\n').Where(l => l.StartsWith("#")).ToArray();
            Assert.Equal(6, rows.Length);
            string[] expected = { "[news.png] Alcune delle New Entries!", "[canale_rosso.png] Canale Rosso", "[canale_verde.png] Canale Verde",
                "[canale_blu.png] Canale Blu", "[vari.png] Vari", "[credits.png] Crediti e Disclaimer" };
            // EndsWith is used because each row begins with a prefix before the icon and title.
            for (int i = 0; i < rows.Length; i++)
                Assert.EndsWith(expected[i], rows[i]);
        }

        [Fact]
        public void AChannelShowsItsClipsAndNewEntriesTheTenHighestIds()
        {
            using var phone = new Phone();
            var channel = phone.Do("tap Canale Verde");
            // The opened channel is the second page of the tab's carousel. Canale Verde holds
            // clips 08 to 11.
            Assert.Contains("< page 2 of 2 >", channel);
            Assert.Equal(new[] { "08", "09", "10", "11" }, Clips(channel));

            // Goes back to the home page so New Entries can be tapped.
            phone.Do("page 1");
            var news = phone.Do("tap New Entries");
            Assert.Equal(new[] { "15", "14", "13", "12", "11", "10", "09", "08", "07", "06" }, Clips(news));
        }

        /// <summary>
        /// Keeps the last two characters of each line that contains "Clip ", for example "Clip 02"
        /// gives "02".
        /// </summary>
        static string[] Clips(string screen) => screen.Split('\n').Where(l => l.Contains("Clip ")).Select(l => l.Substring(l.Length - 2)).ToArray();

        [Fact]
        public void TappingAClipPlaysItMarksItAndActivatesShare()
        {
            using var phone = new Phone();
            phone.Do("tap Canale Rosso");
            var first = phone.Do("tap Clip 02");
            // Playback runs asynchronously, so the test waits for the player to start and then be
            // released.
            Phone.WaitForLog("MediaPlayer: start app/clip02.mp3");
            Phone.WaitForLog("MediaPlayer: release app/clip02.mp3");
            Assert.Contains("{yellow} [canale_rosso.png] Clip 02", first);
            Assert.Contains("[share_activated.png]", first);

            var second = phone.Do("tap Clip 03");
            // The yellow mark moves to the newly tapped clip, and the earlier clip turns gray.
            Assert.Contains("{gray} [canale_rosso.png] Clip 02", second);
            Assert.Contains("{yellow} [canale_rosso.png] Clip 03", second);
        }

        [Fact]
        public void ShareCopiesTheTappedClipAndOpensTheShareSheetButNeedsAClip()
        {
            using var phone = new Phone();
            var channel = phone.Do("tap Vari");
            // With no clip tapped yet, the inactive share icon must not log any share.
            phone.Do("tap share.png");
            Assert.DoesNotContain("Share:", Phone.Log);

            phone.Do("tap Clip 05");
            phone.Do("tap share_activated.png");
            var copy = Path.Combine(phone.Data, "Library", "app", "clip05.mp3");
            // The clip is copied into Library/app before sharing, and the log reports its size.
            Phone.WaitForLog($"{copy} (4032 bytes)");
            Assert.True(File.Exists(copy));
        }

        [Fact]
        public void FavouritesAreAddedOncePerTitleKeptAcrossStartsAndRemovedOnTheTrash()
        {
            string data;
            // Declared outside the using blocks so the second start can check the same file.
            var file = "";
            using (var phone = new Phone())
            {
                data = phone.Data;
                file = Path.Combine(data, "Library", "prinono_favorites.json");
                var channel = phone.Do("tap Canale Blu");
                // Phone.Number finds the on-screen number of an element; drag commands take these
                // numbers.
                var clip = Phone.Number(channel, "Clip 12");
                var bar = Phone.Number(channel, "aggiungere ai preferiti");
                phone.Do($"drag {clip} {bar}");
                // The same clip is dropped twice, yet the file must hold a single entry for its
                // title.
                phone.Do($"drag {clip} {bar}");
                Phone.WaitForLog("MediaPlayer: start app/favadd.mp3");
                Assert.Single(Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(file)));
                Assert.Contains("\"Title\":\"Clip 12\"", File.ReadAllText(file));
            }

            using (var phone = new Phone(data))
            {
                // Tab 2 is Preferiti; the favourite must survive the restart with its channel
                // icon.
                var favourites = phone.Do("tab 2");
                Assert.Contains("[canale_blu.png] Clip 12", favourites);
                phone.Do("tap Clip 12");
                Phone.WaitForLog("MediaPlayer: start app/clip12.mp3");
                phone.Do("tap share_activated.png");
                Phone.WaitForLog("Share:");

                favourites = phone.Do($"drag {Phone.Number(favourites, "Clip 12")} {Phone.Number(favourites, "rimuovere dai preferiti")}");
                Phone.WaitForLog("MediaPlayer: start app/favrem.mp3");
                // WaitFor polls the screen until Clip 12 disappears, and the file is left as an
                // empty JSON array.
                Assert.DoesNotContain("Clip 12", phone.WaitFor(s => !s.Contains("Clip 12")));
                Assert.Equal("[]", File.ReadAllText(file));
            }
        }

        [Fact]
        public void CreditsShowTheHelpPageTexts()
        {
            using var phone = new Phone();
            var credits = phone.Do("tap Crediti e Disclaimer");
            Assert.Contains("< page 2 of 2 >", credits);
            Assert.Contains("Disclaimer e Crediti", credits);
            Assert.Contains("Ringrazio i curatori dei rispettivi siti", credits);
        }

        [Fact]
        public void LiveShowsTheLivePageAndBlanksItWhenLeft()
        {
            using var phone = new Phone();
            Assert.Contains("In diretta", phone.Do("tab 4"));
            phone.Do("tab 1");
            // Live is the fourth tab. Its WebView is the third child of the grid on the carousel's
            // first page. Leaving the tab must clear the HTML, and returning must restore it.
            var live = ((Xamarin.Forms.TabbedPage)Xamarin.Forms.Application.Current.MainPage).Children[3];
            var web = (Xamarin.Forms.WebView)((Xamarin.Forms.Grid)((Xamarin.Forms.ContentPage)((Xamarin.Forms.CarouselPage)live).Children[0]).Content).Children[2];
            Assert.DoesNotContain("diretta", ((Xamarin.Forms.HtmlWebViewSource)web.Source).Html);
            Assert.Contains("In diretta", phone.Do("tab 4"));
        }

        [Fact]
        public void BackIsIgnoredOnEveryPage()
        {
            // The local podcast server's settings let the Podcast tab load during the walk through
            // the pages.
            using var server = new PodcastServer.Server();
            using var phone = new Phone(null, server.AppSettings);
            foreach (var go in new[] { "show", "tap Canale Rosso", "tab 2", "tab 3", "page 2", "tab 4" })
            {
                var screen = phone.Do(go);
                // Back must return the same screen and leave the app running on every page tried.
                Assert.Equal(screen, phone.Do("back"));
                Assert.True(phone.Screen.IsRunning);
            }
            phone.Do("tab 1");
            Assert.Equal(phone.Do("show"), phone.Do("back"));
        }

        [Fact]
        public void RatingTheAppFindsNoStoreAndOpensNothing()
        {
            using var phone = new Phone();
            // Asks for the platform's app-rating service directly. The test expects the store
            // package to be looked up and no activity to be started.
            Xamarin.Forms.DependencyService.Get<com.zenmeno.prinono.Model.IAppRating>().RateApp();
            Assert.Contains("com.android.vending", Phone.Log);
            Assert.DoesNotContain("ActivityManager: START", Phone.Log);
        }
    }
}
