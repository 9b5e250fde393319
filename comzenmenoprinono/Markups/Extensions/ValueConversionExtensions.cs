/*
 * Converts a markup string into a target type. It tries cached Xamarin.Forms type converters
 * first, then enums, then the converter named by a Xamarin.Forms type's TypeConverterAttribute. It
 * then applies a FontSize special case and finally falls back to Convert.ChangeType with the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace com.zenmeno.prinono.Markups.Extensions
{
    public static class ValueConversionExtensions
    {

        /// <summary>
        /// Converter instances keyed by target type, shared by all calls. Only the attribute branch
        /// below fills it, so enums and other types never enter it.
        /// </summary>
        static Dictionary<Type, TypeConverter> _converter = new Dictionary<Type, TypeConverter>();

        /// <summary>
        /// Every branch except the last casts value to string and needs a string input. The final
        /// Convert.ChangeType takes any convertible value.
        /// </summary>
        public static object ConvertTo(this object value, Type toType, BindableProperty bindableProperty)
        {
            TypeConverter converter;

            // try to get converter from cache
            if (_converter.TryGetValue(toType, out converter))
                return converter.ConvertFromInvariantString((string)value);

            // handle enums
            if (toType.IsEnum)
                return Enum.Parse(toType, (string)value);

            // find out if the type has a TypeConverter from Xamarin.Forms namespace
            // if the type has no TypeConvert, we use the regular Convert.ChangeType method
            if (toType.Namespace.StartsWith("Xamarin.Forms"))
            {
                var attribute = toType.GetTypeInfo().GetCustomAttribute<TypeConverterAttribute>(true);
                if (attribute?.ConverterTypeName != null)
                {
                    converter = (TypeConverter)Activator.CreateInstance(Type.GetType(attribute.ConverterTypeName));
                    // This runs only after the cache lookup above missed, so each type is stored
                    // once.
                    _converter.Add(toType, converter);
                    return converter.ConvertFromInvariantString((string)value);
                }
            }

            // Device specific work around
            if (bindableProperty != null && toType == typeof(double) && bindableProperty.PropertyName.Equals("FontSize", StringComparison.InvariantCultureIgnoreCase))
            {
                // A double bound to FontSize is parsed by FontSizeConverter instead of plain
                // numeric conversion. A new converter is built on each call and not cached.
                var fontConverter = new FontSizeConverter();
                return fontConverter.ConvertFromInvariantString((string)value);
            }

            // Invariant culture makes a value such as "1.5" parse the same under every device
            // locale.
            return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
        }
    }
}
