/*
 * Builds the compiled XAML layout and binds the page to the report view model from App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewReportPage : BaseContentPage
    {
        public ViewReportPage()
        {
            this.InitializeComponent();

            this.BindingContext = App.VMLocator.ViewReportVM;
        }
    }
}
