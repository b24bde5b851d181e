/*
 * Builds the page from its compiled XAML and binds it to the gas safety record view model held by
 * the app's view model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasSafetyRecordReportTitleContentPage : BaseContentPage
    {
        public GasSafetyRecordReportTitleContentPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.GasSafetyRecordVM;
        }
    }
}
