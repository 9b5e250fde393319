/*
 * Pins down the app's string, date and number helpers, its value converters and its font sizing by
 * asserting fixed inputs against expected outputs. The first test runs under the invariant culture
 * and then Italian, and always restores the caller's culture. The font test starts the app through
 * Phone, because named sizes are asked of the running platform.
 */
using System;
using System.Globalization;
using com.zenmeno.prinono.Markups;
using com.zenmeno.prinono.Markups.Extensions;
using com.zenmeno.prinono.Model;
using com.zenmeno.prinono.UI;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        [Fact]
        public void StringExConverts()
        {
            var culture = CultureInfo.CurrentCulture;
            // Invariant culture first, so the expected dates and numbers do not depend on the
            // machine that runs the tests.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // A negative count is expected to take as many characters as its absolute value:
                // Left(-2) of abcdef gives ab and Right(-2) gives ef, while a count past the
                // length returns the whole string.
                Assert.Equal("ab", "abcdef".Left(-2));
                Assert.Equal("ef", "abcdef".Right(-2));
                Assert.Equal("abc", "abc".Left(5));
                Assert.Equal(12, "12".ToInt32());
                // ToInt32 reads 12 as twelve yet ff as 255, while ToInt64 throws FormatException
                // on ff and gives 0 for an empty string.
                Assert.Equal(255, "ff".ToInt32());
                Assert.Equal(0, "".ToInt64());
                Assert.Throws<FormatException>(() => "ff".ToInt64());
                // All zeros and a blank-padded n both count as not set.
                Assert.False("000".IsSet());
                Assert.False(" n ".IsSet());
                Assert.True("abc".IsSet());
                Assert.Equal("000", ((string)null).SafePadLeft(3, '0'));
                Assert.Equal(0, "x".ParseInt());
                Assert.Equal(7L, "x".ParseLong(7));
                // Empty text gives null, but text that does not parse gives 0.
                Assert.Null("".ParseNullableInt());
                Assert.Equal(0, "x".ParseNullableInt());
                Assert.Equal("ONeil", "O'Neil".ToSQL());

                // Six digits read as yyMMdd, five digits give 1 January 2001 and eight read as
                // yyyyMMdd; an impossible month 13 gives default(DateTime) instead of throwing.
                Assert.Equal(new DateTime(2024, 3, 15), "240315".ToDate());
                Assert.Equal(new DateTime(2001, 1, 1), "10101".ToDate());
                Assert.Equal(new DateTime(1999, 12, 31), "19991231".ToDate());
                Assert.Equal(default, "20241399".ToDate());
                // From a yyyyMMddHHmmss value ToDateNullable keeps only the date, while ToDateTime
                // keeps the 14:30 as well.
                Assert.Equal(new DateTime(2024, 3, 15), "20240315143000".ToDateNullable());
                Assert.Null(" ".ToDateNullable());
                Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 0), "20240315143000".ToDateTime());
                // Times land on day 1 of year 1: 930 becomes 9:30 and 14.30 becomes 14:30.
                Assert.Equal(new DateTime(1, 1, 1, 9, 30, 0), "930".ToTimeNullable());
                Assert.Equal(new DateTime(1, 1, 1, 14, 30, 0), "14.30".ToTimeNullable());
                Assert.Null("ab".ToTimeNullable());

                Assert.True(3.IsIn(1, 3));
                Assert.True("5".IsNumeric(5));
                Assert.False("5".IsNumeric(6));
                Assert.False("0".IsPositiveNumeric());
                Assert.True(" ".IsPositiveNumeric(true));
                // Two spaces give an empty piece between a and b, so each space splits.
                Assert.Equal(new[] { "a", "", "b" }, "a  b".Multiple());
                Assert.True(((object)1).ToSafeBool());
                Assert.True("True".ToSafeBool());
                Assert.False("maybe".ToSafeBool());
                Assert.Equal("", ((object)null).ToSafeString());
                // Only the part after the last dot is kept.
                Assert.Equal("NO", "[dbo].[CUSTOMERS].NO".GetUnaliasedFieldName());
                Assert.True("OK".IsOk());
                Assert.Equal(3.5, "3.5".ToDouble());
                Assert.Equal(3.5m, "3.5".ToDecimal());

                // Italian writes a comma as its decimal separator, yet these inputs are expected
                // to read the dot as the decimal point.
                CultureInfo.CurrentCulture = new CultureInfo("it-IT");
                Assert.Equal(0.5, ".5".ToDouble());
                Assert.Equal(3.0, "3.".ToDouble());
                Assert.Equal(1.25m, "1.25".ToDecimal());
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is put back even when an assertion
                // fails, or later tests on the same thread would parse under it.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ConvertersAndValueConversion()
        {
            Assert.Equal(Color.Gray, new BorderColorConverter().Convert(true, typeof(Color), null, null));
            Assert.Equal(Color.Transparent, new BorderColorConverter().Convert(false, typeof(Color), null, null));
            // true gives the fixed negative-sided margin and false gives none.
            Assert.Equal(new Thickness(-10, 10, -10, -20), new MarginConverter().Convert(true, typeof(Thickness), null, null));
            Assert.Equal(new Thickness(0), new MarginConverter().Convert(false, typeof(Thickness), null, null));
            Assert.Equal(false, new InverseBoolConverter().Convert(true, typeof(bool), null, null));
            Assert.Equal(true, new InverseBoolConverter().ConvertBack(true, typeof(bool), null, null));
            Assert.Throws<NullReferenceException>(() => new InverseBoolConverter().Convert(null, typeof(bool), null, null));

            // With no target property, strings go to enums, colours and numbers by type alone, and
            // a long is narrowed to an int.
            Assert.Equal(TextAlignment.Center, "Center".ConvertTo(typeof(TextAlignment), null));
            Assert.Equal(Color.Red, "Red".ConvertTo(typeof(Color), null));
            Assert.Equal(Color.Blue, "Blue".ConvertTo(typeof(Color), null));
            Assert.Equal(1.5, "1.5".ConvertTo(typeof(double), null));
            Assert.Equal(7, 7L.ConvertTo(typeof(int), null));
        }

        [Fact]
        public void FontSizeIsTheFactorTimesThePhonesNamedSize()
        {
            // Disposing the phone quits the app and fails the test if the app crashed.
            using var phone = new Phone();
            // Label.FontSizeProperty as the target makes Large convert to the platform's named
            // size, 22 here.
            Assert.Equal(22.0, "Large".ConvertTo(typeof(double), Label.FontSizeProperty));

            // FontSize is the factor times the named size: Title 24 × 1.2 = 28.8. Comparing to 6
            // decimals allows for floating-point rounding.
            Assert.Equal(1.2 * 24, new CBTLabel { NamedFontSize = NamedSize.Title, FontSizeFactor = 1.2 }.FontSize, 6);
            Assert.Equal(1.5 * 14, new CBTButton { FontSizeFactor = 1.5 }.FontSize, 6);
            Assert.Equal(0.5 * 16, new CBTRadioButton { NamedFontSize = NamedSize.Body, FontSizeFactor = 0.5 }.FontSize, 6);
            // FontSize is set first in the initializer; a later named size with factor 1 leaves
            // the explicit 30 in place.
            Assert.Equal(30, new CBTLabel { FontSize = 30, NamedFontSize = NamedSize.Large, FontSizeFactor = 1 }.FontSize);
        }
    }
}
