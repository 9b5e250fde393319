using System;
using System.Globalization;
using System.Linq;
using CodeHollow.FeedReader;
using Xamarin.Essentials;

namespace com.zenmeno.prinono.Model
{
	public static class StringEx
	{
		public static string Left ( this string value, int maxLength )
		{
			// Check if the value is valid
			if ( string.IsNullOrEmpty ( value ) ) {
				// Null or empty values are returned unchanged
				return value;
			} else if ( value.Length > maxLength ) {
				// Only reached when Length exceeds maxLength, so a negative count is turned
				// positive: Left("abcdef", -2) gives "ab".
				maxLength = Math.Abs ( maxLength );

				return ( value.Length <= maxLength
					? value
					: value.Substring ( 0, maxLength )
					);
			}
			return value;
		}

		public static string Right ( this string value, int maxLength )
		{
			// Check if the value is valid
			if ( string.IsNullOrEmpty ( value ) ) {
				// Null or empty values are returned unchanged
				return value;
			} else if ( value.Length > maxLength ) {
				// Same sign handling as Left: Right("abcdef", -2) gives "ef".
				maxLength = Math.Abs ( maxLength );

				return ( value.Length <= maxLength
					? value
					: value.Substring ( value.Length - maxLength, maxLength )
					);
			}
			return value;
		}

		public static Int32 ToInt32 ( this string value )
		{
			//check for null or empty
			if ( String.IsNullOrEmpty ( value ) ) {
				return 0;
			}

			//check for int
			if ( IsNumeric ( value ) ) return Convert.ToInt32 ( value );

			//try hex
			return Int32.Parse ( value, System.Globalization.NumberStyles.HexNumber );
		}

		public static Int64 ToInt64 ( this string value )
		{
			//check for null or empty
			if ( String.IsNullOrEmpty ( value ) ) {
				return 0;
			}

			// Unlike ToInt32 there is no hex fallback, so non-numeric text throws.
			return Convert.ToInt64 ( value );
		}


		public static bool IsSet ( this string value )
		{
			if ( value == null ) return false;
			// False for null, blank, any integer zero such as "000", and "n" in any case.
			if ( IsEmptyOrZero ( value.Trim () ) || value.Trim ().ToLowerInvariant () == "n" ) return false;
			return true;
		}


		public static String SafePadLeft ( this string value, int totalWidth, char paddingChar )
		{
			if ( value == null )
				return new String ( string.Empty ).PadLeft ( totalWidth, paddingChar );
			return value.PadLeft ( totalWidth, paddingChar );
		}

		public static Boolean IsEmptyOrZero ( this string value )
		{
			if ( IsBlank ( value ) ) return true;
			int num;
			// Non-numeric text counts as set, not as empty or zero.
			if ( !int.TryParse ( value, out num ) ) return false;
			if ( num == 0 ) return true;
			return false;
		}

		public static Boolean IsBlank ( this String value )
		{
			return string.IsNullOrWhiteSpace ( value ) || string.IsNullOrEmpty ( value );
		}

		public static bool IsOk ( this String value )
		{
			return ( string.Compare ( value, "ok", StringComparison.InvariantCultureIgnoreCase ) == 0 );
		}

		public static Int32 ParseInt ( this String value, Int32 defaultValue = 0 )
		{
			Int32 intValue;
			return Int32.TryParse ( value, out intValue ) ? intValue : defaultValue;
		}

		public static Int64 ParseLong ( this String value, Int64 defaultValue = 0 )
		{
			Int64 intValue;
			return Int64.TryParse ( value, out intValue ) ? intValue : defaultValue;
		}

		public static Int32? ParseNullableInt ( this String value )
		{
			// Null is returned only for null or empty input; unparsable text gives 0.
			return string.IsNullOrEmpty ( value ) ? (Nullable<Int32>)null : new Nullable<Int32> ( ParseInt ( value ) );
		}

		public static String ToSQL ( this string value )
		{
			// Single quotes are removed rather than escaped, so "O'Neil" becomes "ONeil". Throws
			// on null.
			return value.Replace ( "'", "" );
		}

		/// <summary>
		/// A culture-aware DateTime.TryParse runs first. Numbers below 591231 are read as yyMMdd in
		/// the 2000s, e.g. "240315" gives 2024-03-15. Others are read as yyyyMMdd, e.g. "19991231".
		/// Zero, negative or invalid input gives default(DateTime).
		/// </summary>
		public static DateTime ToDate ( this string value )
		{
			try {
				DateTime orderDate;
				if ( DateTime.TryParse ( value, out orderDate ) ) return orderDate;
				if ( Convert.ToInt32 ( value ) > 0 ) {
					if ( Convert.ToInt32 ( value ) < 591231 ) {
						// Short values are left-padded, so "10101" becomes "010101", which is
						// 2001-01-01.
						if ( value.Length < 6 ) value = value.PadLeft ( 6, '0' );
						return new DateTime ( 2000 + Convert.ToInt16 ( value.Substring ( 0, 2 ) ),
											Convert.ToInt32 ( value.Substring ( 2, 2 ) ),
											Convert.ToInt32 ( value.Substring ( 4, 2 ) ) );
					}
					if ( value.Length < 8 ) value = value.PadLeft ( 8, '0' );
					return new DateTime ( Convert.ToInt16 ( value.Substring ( 0, 4 ) ),
											Convert.ToInt32 ( value.Substring ( 4, 2 ) ),
											Convert.ToInt32 ( value.Substring ( 6, 2 ) ) );
				}
			} catch ( Exception ) {
				return default ( DateTime );
			}
			return default ( DateTime );
		}

		public static DateTime? ToDateNullable ( this string value )
		{
			try {
				DateTime orderDate;
				if ( string.IsNullOrWhiteSpace ( value ) ) return null;
				value = value.Trim ();
				if ( DateTime.TryParse ( value, out orderDate ) ) return orderDate;
				// Anything after the eighth character is dropped, so "20240315143000" yields the
				// date 2024-03-15 only.
				if ( value.Length > 8 ) value = value.Substring ( 0, 8 );
				// Padding happens before the 591231 test, unlike in ToDate.
				if ( value.Length < 6 ) value = value.PadLeft ( 6, '0' );
				if ( Convert.ToInt32 ( value ) > 0 ) {
					if ( Convert.ToInt32 ( value ) < 591231 ) {
						return new DateTime ( 2000 + Convert.ToInt16 ( value.Substring ( 0, 2 ) ),
											Convert.ToInt32 ( value.Substring ( 2, 2 ) ),
											Convert.ToInt32 ( value.Substring ( 4, 2 ) ) );
					}

					return new DateTime ( Convert.ToInt16 ( value.Substring ( 0, 4 ) ),
											Convert.ToInt32 ( value.Substring ( 4, 2 ) ),
											Convert.ToInt32 ( value.Substring ( 6, 2 ) ) );
				}
			} catch ( Exception ) {
				return null;
			}
			return null;
		}

		public static DateTime ToDateTime ( this string value )
		{
			var dt = ToDateTimeNullable ( value );
			if ( dt != null ) return dt.Value;
			return default ( DateTime );
		}

		public static DateTime? ToDateTimeNullable ( this string value )
		{
			// Throws on null. The first eight characters give the date and the rest the time, so
			// "20240315143000" gives 14:30:00 that day.
			value = value.Trim ();
			var dt = ToDateNullable ( value );
			if ( value.Length > 8 ) {
				var hr = ToTimeNullable ( value.Substring ( 8 ) );
				if ( hr != null ) return new DateTime ( dt.Value.Year, dt.Value.Month, dt.Value.Day, hr.Value.Hour, hr.Value.Minute, hr.Value.Second, hr.Value.Millisecond );
			}
			return dt;
		}

		public static DateTime? ToTimeNullable ( this string value )
		{
			// Accepted lengths are 6 (HHmmss), 4 (HHmm) and 3 (Hmm), e.g. "930" gives 9:30. The
			// result is a time on 0001-01-01, and any other integer length returns that date at
			// midnight.
			if ( Int32.TryParse ( value, out Int32 result ) ) {
				var dt = new DateTime ();
				try {
					switch ( value.Length ) {
						case 6:
							var hrs = $"{result,6:D6}";
							dt = dt.AddHours ( Convert.ToInt16 ( hrs.Substring ( 0, 2 ) ) );
							dt = dt.AddMinutes ( Convert.ToInt16 ( hrs.Substring ( 2, 2 ) ) );
							dt = dt.AddSeconds ( Convert.ToInt16 ( hrs.Substring ( 4, 2 ) ) );
							break;

						case 3:
							hrs = $"{result,3:D3}";
							dt = dt.AddHours ( Convert.ToInt16 ( hrs.Substring ( 0, 1 ) ) );
							dt = dt.AddMinutes ( Convert.ToInt16 ( hrs.Substring ( 1, 2 ) ) );
							break;

						case 4:
							hrs = $"{result,4:D4}";
							dt = dt.AddHours ( Convert.ToInt16 ( hrs.Substring ( 0, 2 ) ) );
							dt = dt.AddMinutes ( Convert.ToInt16 ( hrs.Substring ( 2, 2 ) ) );
							break;
					}
				} catch ( Exception ) {
				}
				return dt;
			} else if ( !string.IsNullOrEmpty ( value ) ) {
				// Dots and commas are stripped and the result parsed again, so "14.30" becomes
				// "1430", which is 14:30.
				if ( value.Contains ( "." ) || value.Contains ( "," ) ) {
					return value.Replace ( ".", string.Empty ).Trim ().Replace ( ",", string.Empty ).Trim ().ToTimeNullable ();
				}
			}
			return null;
		}

		public static bool IsIn<T> ( this T source, params T[] values )
		{
			return values.Contains ( source );
		}

		public static bool IsNumeric ( this string value, long? check_value = null )
		{
			if ( value.IsBlank () ) return false;
			var result = long.TryParse ( value, out long value_num );
			if ( !check_value.HasValue ) return result;
			return value_num == check_value.Value;
		}

		public static bool IsPositiveNumeric ( this string value, bool acceptNullOrWhiteSpace = false )
		{
			if ( string.IsNullOrWhiteSpace ( value ) ) return acceptNullOrWhiteSpace;
			return ( long.TryParse ( value, out long value_num ) && value_num > 0 );
		}

		public static string[] Multiple ( this string value )
		{
			// Splits on single spaces, so repeated spaces yield empty entries. Throws on null.
			return value.Split ( ' ' );
		}

		/// <summary>
		/// The dot becomes a comma before parsing, and the comma is read as the decimal separator
		/// in every culture. ".5" becomes "0,5" and "3." becomes "3,0". Unparsable text gives 0.
		/// </summary>
		public static double ToDouble ( this string value )
		{
			if ( String.IsNullOrEmpty ( value ) ) return 0;
			if ( value.StartsWith ( "." ) ) {
				value = "0" + value.Trim ();
				value = value.Replace ( ".", "," );
			} else {
				value = value.Replace ( ".", "," );
			}
			if ( value.EndsWith ( "," ) ) {
				value += "0";
			}
			double.TryParse ( value, NumberStyles.Float, new NumberFormatInfo { NumberDecimalSeparator = "," }, out double result );
			return result;
		}

		public static Decimal ToDecimal ( this string value )
		{
			if ( String.IsNullOrEmpty ( value ) ) return 0.0m;
			if ( value.StartsWith ( "." ) ) {
				value = "0" + value.Trim ();
				value = value.Replace ( ".", "," );
			} else {
				value = value.Replace ( ".", "," );
			}

			if ( value.EndsWith ( "," ) ) {
				value += "0";
			}
			decimal.TryParse ( value, NumberStyles.Float, new NumberFormatInfo { NumberDecimalSeparator = "," }, out decimal result );
			return result;
		}

		public static String ToSafeString ( this Object obj, String default_value = null )
		{
			// With no default_value, null gives an empty string.
			if ( obj == null ) return default_value ?? string.Empty;
			return obj.ToString ();
		}

		public static bool ToSafeBool ( this Object obj )
		{
			if ( obj == null ) return false;
			var result = false;
			try {
				var value = obj.ToSafeString ();
				// Numeric values, such as an int 1 or the text "1", give true when not zero.
				// Other text must read True or False, and any conversion failure gives false.
				if ( value.IsNumeric () ) {
					result = Convert.ToBoolean ( Convert.ToInt64 ( value ) );
				} else {
					result = Convert.ToBoolean ( value );
				}
				return result;
			} catch ( Exception ) {
				result = false;
			}
			return result;
		}

		/// <summary>
		///	 This method removes any table name off the input field name.
		/// This allows us to safely, dynamically aliasing input field names without having to worry about checking
		/// and or updating related code that dynamically retrieves the field from the dataset.
		///
		/// Consider the following query.
		/// SELECT *
		/// FROM CUSTOMERS C
		/// JOIN ORDERS O on C.NO = O.COSTUMER_NO
		/// 
		/// Coincidentally both CUSTOMERS AND ORDERS tables has a "NO" field - which can cause issues when generating dynamic
		/// data reports. What you can do with this method is:
		/// s.GetUnAliasedField Name("[dbo].[CUSTOMERS].NO). = returns "NO"
		/// </summary>
		/// <param name="fieldName">input field name that needs to be unalized from its tablename</param>

		public static String GetUnaliasedFieldName ( this string fieldName )
		{
			// Null gives an empty string. A trailing dot gives an empty name.
			var result = fieldName.ToSafeString ();

			if ( result.Contains ( "." ) ) {
				// clearly the name contains aliasing.
				// remove the table name if any.

				string[] unconfigured_field_name = result.Split ( '.' );
				return unconfigured_field_name[ unconfigured_field_name.Length - 1 ];
			}

			// nothing to do ..
			return result;
		}

		public static string GetOfflineFileName ( this FeedItem item )
		{
			// The Library folder is taken as a sibling of MyDocuments and is created on first use.
			var path = System.IO.Path.Combine ( Environment.GetFolderPath ( Environment.SpecialFolder.MyDocuments ), "..", "Library" );

			if ( !System.IO.Directory.Exists ( path ) ) {
				System.IO.Directory.CreateDirectory ( path );
			}

			var u = new Uri ( item.Link );

			// Only the last segment of the link's path is kept, without the query, so a link
			// ending in /audio/show.mp3?x=1 maps to show.mp3. Links sharing that segment share one
			// file. A null or relative Link throws.
			return System.IO.Path.Combine ( path, System.IO.Path.GetFileName ( u.AbsolutePath ) );
		}

		public static bool IsOffline ( this FeedItem item )
		{
			// Also creates the Library folder as a side effect.
			return ( System.IO.File.Exists ( item.GetOfflineFileName () ) );
		}
	}
}
