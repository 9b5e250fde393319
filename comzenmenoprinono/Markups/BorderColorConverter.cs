/*
 * Maps a boolean binding value to a border colour, gray for true and transparent for false, for
 * one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.zenmeno.prinono.Markups
{
    public class BorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws when value is null or not a bool, so the bound source must supply a
            // bool.
            if(((bool)value)==true)
                return Color.Gray;
            else
                return Color.Transparent;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
