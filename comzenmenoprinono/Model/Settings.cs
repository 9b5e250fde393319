using System;
using Xamarin.Essentials;

namespace com.zenmeno.prinono.Model
{
    /// <summary>
    /// Usage count persisted through Xamarin.Essentials Preferences. It reads 0 until first set.
    /// The podcast addresses are read from Preferences too, with the broadcaster's as defaults.
    /// </summary>
    public class Settings
    {
		public Int32 Usage
        {
            get
            {
                return Preferences.Get(nameof(Usage), 0);
            }
            set
            {
                Preferences.Set(nameof(Usage), value);
            }
        }

		public String FeedUrl
        {
            get
            {
                return Preferences.Get(nameof(FeedUrl), "https://backr24.ilsole24ore.com/podcast/prinono.xml");
            }
        }

		public String ArchiveUrl
        {
            get
            {
                return Preferences.Get(nameof(ArchiveUrl), "https://graphql-r24.ilsole24ore.com/graphql");
            }
        }

		public String AudioUrl
        {
            get
            {
                return Preferences.Get(nameof(AudioUrl), "https://podcast-radio24.ilsole24ore.com/radio24_audio/");
            }
        }
    }
}
