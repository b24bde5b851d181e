/*
 * Code-behind for a XAML-compiled page that builds its controls, then binds them to a view model
 * supplied by the application-wide locator.
 */
using DorviRen.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP341ScanPage : BaseContentPage
    {
        public SP341ScanPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP341ScanPageVM;
        }
    }
}
