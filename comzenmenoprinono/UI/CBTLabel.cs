using Xamarin.Forms;

namespace com.zenmeno.prinono.UI
{
	/// <summary>
	/// Label whose font size is FontSizeFactor times the platform's named size for NamedFontSize.
	/// It is recalculated whenever either property changes.
	/// </summary>
	public class CBTLabel : Label
	{
		public CBTLabel ()
		{
			
		}

		public static readonly BindableProperty FontSizeFactorProperty = BindableProperty.Create (
			"FontSizeFactor",
			typeof(double),
			typeof(CBTLabel),
			defaultValue: (double)1,
			propertyChanged: OnFontSizeFactorChanged);

		public double FontSizeFactor {
			get { return (double)GetValue ( FontSizeFactorProperty); }
			set { SetValue ( FontSizeFactorProperty, value ); }
		}

		private static void OnFontSizeFactorChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTLabel labelControl = (CBTLabel)bindable;
			// Set back to 1 from another factor, the font returns to the named size.
			if ( (double)oldValue != 1 && (double)newValue == 1 )
				labelControl.FontSize = Device.GetNamedSize ( labelControl.NamedFontSize, typeof ( Label ) );
			labelControl.OnFontSizeChangedImpl ();
		}

		public static readonly BindableProperty NamedFontSizeProperty = BindableProperty.Create (
			"NamedFontSize",
			typeof(NamedSize),
			typeof(CBTLabel),
			defaultValue: NamedSize.Small,
			propertyChanged: OnNamedFontSizeChanged);

		public NamedSize NamedFontSize {
			get { return (NamedSize)GetValue ( NamedFontSizeProperty ); }
			set { SetValue ( NamedFontSizeProperty, value ); }
		}

		private static void OnNamedFontSizeChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTLabel labelControl = (CBTLabel)bindable;
			labelControl.OnFontSizeChangedImpl ();
		}

		protected virtual void OnFontSizeChangedImpl ()
		{
			// As in CBTButton, a factor of exactly 1 leaves FontSize as it is.
			if (FontSizeFactor != 1) {
				FontSize = FontSizeFactor * Device.GetNamedSize ( NamedFontSize, typeof ( Label ) );
			}
		}
	}
}
