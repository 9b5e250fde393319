/*
 * Adds FontSizeFactor and NamedFontSize bindable properties to CheckBox, with defaults of 1 and
 * Small. Their change callbacks call OnFontSizeChangedImpl, which does nothing here, so the values
 * are only stored unless a subclass overrides it.
 */
using Xamarin.Forms;

namespace com.zenmeno.prinono.UI
{
	public class CBTCheck : CheckBox
	{
		public CBTCheck ()
		{
			
		}

		public static readonly BindableProperty FontSizeFactorProperty = BindableProperty.Create (
			"FontSizeFactor",
			typeof(double),
			typeof(CBTCheck),
			defaultValue: (double)1,
			propertyChanged: OnFontSizeFactorChanged);

		public double FontSizeFactor {
			get { return (double)GetValue ( FontSizeFactorProperty); }
			set { SetValue ( FontSizeFactorProperty, value ); }
		}

		/// <summary>
		/// Unlike the button versions, a factor that returns to 1 resets nothing.
		/// </summary>
		private static void OnFontSizeFactorChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTCheck checkControl = (CBTCheck)bindable;
			checkControl.OnFontSizeChangedImpl ();
		}

		public static readonly BindableProperty NamedFontSizeProperty = BindableProperty.Create (
			"NamedFontSize",
			typeof(NamedSize),
			typeof(CBTCheck),
			defaultValue: NamedSize.Small,
			propertyChanged: OnNamedFontSizeChanged);

		public NamedSize NamedFontSize {
			get { return (NamedSize)GetValue ( NamedFontSizeProperty ); }
			set { SetValue ( NamedFontSizeProperty, value ); }
		}

		private static void OnNamedFontSizeChanged ( BindableObject bindable, object oldValue, object newValue )
		{
			CBTCheck checkControl = (CBTCheck)bindable;
			checkControl.OnFontSizeChangedImpl ();
		}

		/// <summary>
		/// Virtual hook; a subclass override sees both properties already updated when it is
		/// called.
		/// </summary>
		protected virtual void OnFontSizeChangedImpl ()
		{
		}
	}
}
