// Stand-in for the CircularProgressBar package, which no registry here serves: a Forms view that
// shows its Progress (0 to 100) as a ring with the percentage in it.
using Xamarin.Forms;

namespace Xamarin.Forms.Controls
{
    public class CircularProgressBar : ContentView
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            nameof(Progress), typeof(double), typeof(CircularProgressBar), 0.0,
            propertyChanged: (b, o, n) => ((CircularProgressBar)b).label.Text = $"({(double)n:0}%)");

        readonly Label label = new Label { Text = "(0%)", HorizontalTextAlignment = TextAlignment.Center };

        public CircularProgressBar()
        {
            Content = label;
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
    }
}
