/*
 * Builds the compiled XAML page and binds it to the sub-readings view model supplied by the app's
 * view-model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Command;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewReportSubReadingsPage : BaseContentPage
    {
        public ViewReportSubReadingsPage()
        {
            // Loads the XAML-defined controls first, so they exist when the binding context is
            // assigned below.
            InitializeComponent();

            // Set VM to bind to
            BindingContext = App.VMLocator.ViewReportSubReadingsVM;
        }
    }
}
