/*
 * Tabbed page whose tabs are declared in compiled XAML markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.zenmeno.prinono
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : TabbedPage
    {
        public MainTabbedPage()
        {
            // Creates the tabs and named elements declared in the XAML.
            InitializeComponent();
        }
    }
}
