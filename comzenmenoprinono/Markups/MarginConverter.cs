/*
 * Chooses a margin from a boolean binding: an offset Thickness for true, zero for false. It
 * supports one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.zenmeno.prinono.Markups
{
    public class MarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Thickness takes left, top, right, bottom. Here -10 on both sides extends the element
            // 10 past each edge, top adds 10, and -20 pulls the bottom in.
            if(((bool)value)==true)
                return new Thickness(-10, 10, -10, -20);
            else
                return new Thickness(0,0,0,0);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
