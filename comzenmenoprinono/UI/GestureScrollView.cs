/*
 * Exposes SwipeLeft and SwipeRight events that fire only when something calls OnSwipeLeft or
 * OnSwipeRight, with null event args.
 */
using System;
using Xamarin.Forms;

namespace com.zenmeno.prinono.UI
{
	public class GestureScrollView : ScrollView
	{
		public event EventHandler SwipeLeft;
		public event EventHandler SwipeRight;

		public void OnSwipeLeft ()
		{
			SwipeLeft?.Invoke ( this, null );
		}

		public void OnSwipeRight ()
		{
			SwipeRight?.Invoke ( this, null );
		}
	}
}
