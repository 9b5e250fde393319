/*
 * Extends Button with a FontSizeFactor that scales the platform's named font size chosen by
 * NamedFontSize. A change to either property runs OnFontSizeChangedImpl, which sets FontSize to
 * factor times named size whenever the factor is not 1. A factor of 1 leaves FontSize alone,
 * unless the factor is moving back to 1 from another value.
 */
using Xamarin.Forms;

namespace com.zenmeno.prinono.UI
{
	public class CBTButton : Button
	{
		public CBTButton ()
		{
			
		}

		/// <summary>
		/// Defaults to 1, which means the button keeps whatever FontSize it was given.
		/// </summary>
		public static readonly BindableProperty FontSizeFactorProperty = BindableProperty.Create (
			"FontSizeFactor",
			typeof(double),
			typeof(CBTButton),
			defaultValue: (double)1,
			propertyChanged: OnFontSizeFactorChanged);

		public double FontSizeFactor {
			get { return (double)GetValue ( FontSizeFactorProperty); }
			set { SetValue ( FontSizeFactorProperty, value ); }
		}

		private static void OnFontSizeFactorChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTButton buttonControl = (CBTButton)bindable;
			// Set back to 1 from another factor, the font returns to the named size.
			if ( (double)oldValue != 1 && (double)newValue == 1 )
				buttonControl.FontSize = Device.GetNamedSize ( buttonControl.NamedFontSize, typeof ( Button ) );
			buttonControl.OnFontSizeChangedImpl ();
		}

		public static readonly BindableProperty NamedFontSizeProperty = BindableProperty.Create (
			"NamedFontSize",
			typeof(NamedSize),
			typeof(CBTButton),
			defaultValue: NamedSize.Small,
			propertyChanged: OnNamedFontSizeChanged);

		public NamedSize NamedFontSize {
			get { return (NamedSize)GetValue ( NamedFontSizeProperty ); }
			set { SetValue ( NamedFontSizeProperty, value ); }
		}

		private static void OnNamedFontSizeChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTButton buttonControl = (CBTButton)bindable;
			// A new named size only takes effect while the factor is not 1.
			buttonControl.OnFontSizeChangedImpl ();
		}

		protected virtual void OnFontSizeChangedImpl ()
		{
			if (FontSizeFactor != 1) {
				// Example: factor 1.5 with a named size of 14 gives FontSize 21.
				FontSize = FontSizeFactor * Device.GetNamedSize ( NamedFontSize, typeof ( Button ) );
			}
		}
	}
}
