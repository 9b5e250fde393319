/*
 * Gives RadioButton a FontSizeFactor that multiplies the named font size picked by NamedFontSize,
 * which defaults to Small. A change to either property calls OnFontSizeChangedImpl, which applies
 * factor times named size whenever the factor is not 1. A factor of 1 leaves FontSize untouched,
 * except when the factor moves back to 1 from another value, which restores the plain named size.
 */
using Xamarin.Forms;

namespace com.zenmeno.prinono.UI
{
	public class CBTRadioButton : RadioButton
	{
		public CBTRadioButton ()
		{
			
		}

		public static readonly BindableProperty FontSizeFactorProperty = BindableProperty.Create (
			"FontSizeFactor",
			typeof(double),
			typeof(CBTRadioButton),
			defaultValue: (double)1,
			propertyChanged: OnFontSizeFactorChanged);

		public double FontSizeFactor {
			get { return (double)GetValue ( FontSizeFactorProperty); }
			set { SetValue ( FontSizeFactorProperty, value ); }
		}

		private static void OnFontSizeFactorChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTRadioButton buttonControl = (CBTRadioButton)bindable;
			// Set back to 1 from another factor, the font returns to the named size.
			if ( (double)oldValue != 1 && (double)newValue == 1 )
				buttonControl.FontSize = Device.GetNamedSize ( buttonControl.NamedFontSize, typeof ( RadioButton ) );
			buttonControl.OnFontSizeChangedImpl ();
		}

		public static readonly BindableProperty NamedFontSizeProperty = BindableProperty.Create (
			"NamedFontSize",
			typeof(NamedSize),
			typeof(CBTRadioButton),
			defaultValue: NamedSize.Small,
			propertyChanged: OnNamedFontSizeChanged);

		public NamedSize NamedFontSize {
			get { return (NamedSize)GetValue ( NamedFontSizeProperty ); }
			set { SetValue ( NamedFontSizeProperty, value ); }
		}

		private static void OnNamedFontSizeChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTRadioButton buttonControl = (CBTRadioButton)bindable;
			buttonControl.OnFontSizeChangedImpl ();
		}

		protected virtual void OnFontSizeChangedImpl ()
		{
			if (FontSizeFactor != 1) {
				// Named sizes are looked up for the RadioButton type; for example, factor 2 on a
				// named size of 12 gives 24.
				FontSize = FontSizeFactor * Device.GetNamedSize ( NamedFontSize, typeof ( RadioButton ) );
			}
		}
	}
}
