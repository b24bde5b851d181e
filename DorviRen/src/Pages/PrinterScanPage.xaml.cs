/*
 * Builds the printer scan page from its compiled XAML and binds it to the locator's view model.
 */
using DorviRen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrinterScanPage : BaseContentPage
    {
        public PrinterScanPage()
        {
            InitializeComponent();

            // Set after InitializeComponent so the controls created from XAML exist and inherit
            // this context.
            BindingContext = App.VMLocator.PrinterScanPageVM;
        }
    }
}
