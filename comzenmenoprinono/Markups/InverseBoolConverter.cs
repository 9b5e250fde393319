/*
 * Negates a boolean binding value. ConvertBack passes the value through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.zenmeno.prinono.Markups
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            // Throws when value is null or not a bool.
            return !((bool)value);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
