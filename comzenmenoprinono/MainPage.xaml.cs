/*
 * Builds, once, a carousel of group tiles from the runtime app data, and opens a second page when
 * a tile is tapped. Load fills the bound list on first appearance; the tap handler resets the
 * children to the main content, appends a channel or help page and shows it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace com.zenmeno.prinono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : CarouselPage
    {
        /// <summary>
        /// Set after the first Load so later appearances keep the existing children and list.
        /// </summary>
        private volatile bool _initialized;

        public List<Model.AppData> Gruppi { get; set; }
        
        public MainPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back button.
            return true;
        }

        public void Load()
        {
            if (_initialized)
                return;

            Children.Clear();

            // Each group takes the first GroupImage among its entries.
            var gruppi = Model.Runtime.Instance.AppData.GroupBy(gruppo => gruppo.Group, gruppo => gruppo.GroupImage, (titolo, immagine) => new Model.AppData() { Group = titolo, Image = immagine.FirstOrDefault() }).ToList();
            // Ordering by a bool descending moves "Vari" last; the stable sort keeps the other
            // groups in order.
            gruppi = gruppi.OrderByDescending(e => e.Group != "Vari").ToList();
            gruppi.Add(new Model.AppData { Image = "credits.png", Group = "Crediti e Disclaimer", IsChannel = false });
            gruppi.Insert(0, new Model.AppData { Image = "news.png", Group = "Alcune delle New Entries!", IsNewsChannel = true });

            Gruppi = new List<Model.AppData>(gruppi);
            BindableLayout.SetItemsSource(stackLayout, Gruppi);

            Children.Add(mainContent);

            _initialized = true;
        }

        protected override void OnAppearing()
        {
            Load();
            base.OnAppearing();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var main_frame = (Frame)sender;
            var item = main_frame.BindingContext as Model.AppData;

            await main_frame.ScaleTo(1.1, 100);
            await main_frame.ScaleTo(1, 100);

            ContentPage secondo_content = null;

            // Re-adding mainContent drops any earlier second page, so at most two pages exist.
            Children.Clear();
            Children.Add(mainContent);

            // Tiles without IsChannel, such as the credits tile, open the help page.
            if (item.IsChannel)
                secondo_content = new ChannelPage { Group = item.Group, IsNewsChannel = item.IsNewsChannel };
            else
                secondo_content = new HelpPage();

            Children.Add(secondo_content);
            CurrentPage = secondo_content;
        }
    }
}
