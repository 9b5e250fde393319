using System;
using Xamarin.Essentials;

namespace com.zenmeno.prinono.Model
{
    /// <summary>
    /// Usage count persisted through Xamarin.Essentials Preferences. It reads 0 until first set.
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
    }
}
